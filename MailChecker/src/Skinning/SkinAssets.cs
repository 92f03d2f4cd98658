using MailChecker.Core.Skins;
using MailChecker.Core.Util;

namespace MailChecker.Skinning;

/// <summary>De afbeeldingen van een skin, in het geheugen geladen.</summary>
internal sealed class SkinAssets : IDisposable
{
    public Image? Background { get; private set; }

    /// <summary>Null when the skin has no (readable) pop-up image.</summary>
    public Image? ToadBackground { get; private set; }

    public static SkinAssets Load(SkinDefinition skin) => new()
    {
        Background = LoadImage(skin.FilePath(skin.BackgroundFile)),
        ToadBackground = LoadImage(skin.FilePath(skin.Toad.BackgroundFile)),
    };

    /// <summary>
    /// Read through a memory copy, so the file stays unlocked and can be replaced in the editor.
    /// </summary>
    private static Image? LoadImage(string path)
    {
        if (path.Length == 0 || !File.Exists(path))
            return null;
        try
        {
            using var stream = new MemoryStream(File.ReadAllBytes(path));
            using var image = Image.FromStream(stream);
            // A copy no longer needs the stream, which GDI+ otherwise keeps reading from.
            return new Bitmap(image);
        }
        catch (Exception ex) when (ex is ArgumentException or IOException or UnauthorizedAccessException or OutOfMemoryException)
        {
            Log.Error("Afbeelding van de skin kon niet worden geladen: " + path, ex);
            return null;
        }
    }

    public void Dispose()
    {
        Background?.Dispose();
        ToadBackground?.Dispose();
        Background = null;
        ToadBackground = null;
    }
}
