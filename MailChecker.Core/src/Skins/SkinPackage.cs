using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace MailChecker.Core.Skins;

/// <summary>
/// Een skinbestand (<c>.mcskin</c>) is een gewoon zip-bestand met het skinformaat: een <c>settings.ini</c>
/// en de bijbehorende afbeeldingen en geluiden. Het is bewust geen programmabestand maar uitsluitend data.
/// </summary>
public static class SkinPackage
{
    public const string Extension = ".mcskin";

    /// <summary>Grenzen voor een skinbestand: een skin hoort klein te zijn, geen archief vol troep.</summary>
    private const long MaxFileBytes = 8 * 1024 * 1024;
    private const long MaxTotalBytes = 24 * 1024 * 1024;
    private const int MaxFiles = 20;

    /// <summary>
    /// Uses the same image and sound list as the loader, plus settings.ini and note.txt.
    /// </summary>
    private static bool IsAllowed(string fileName)
    {
        var ext = Path.GetExtension(fileName);
        return string.Equals(fileName, "settings.ini", StringComparison.OrdinalIgnoreCase)
            || string.Equals(fileName, "note.txt", StringComparison.OrdinalIgnoreCase)
            || SkinLoader.ImageExtensions.Contains(ext, StringComparer.OrdinalIgnoreCase)
            || SkinLoader.SoundExtensions.Contains(ext, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>Exporteert een skinmap als <c>.mcskin</c>. Alleen herkende bestanden gaan mee, nooit submappen.</summary>
    public static void Export(string skinFolder, string packagePath)
    {
        // Create mode fails on an existing file, so any old package is removed first.
        if (File.Exists(packagePath))
            File.Delete(packagePath);
        using var zip = ZipFile.Open(packagePath, ZipArchiveMode.Create);
        // GetFiles returns only the top level, so subfolders never end up in the package.
        foreach (var file in Directory.GetFiles(skinFolder))
        {
            var name = Path.GetFileName(file);
            if (IsAllowed(name))
                zip.CreateEntryFromFile(file, name, CompressionLevel.Optimal);
        }
    }

    /// <summary>Pakt een skinbestand uit in de gebruikersmap. De bestanden komen zo plat dat geen enkele
    /// entrynaam buiten de skinmap kan uitkomen (zip-slip).</summary>
    public static SkinDefinition Import(string packagePath, SkinStore store)
    {
        using var zip = ZipFile.OpenRead(packagePath);
        // An empty archive, or one with more than 20 entries, is refused before any entry is read.
        if (zip.Entries.Count == 0 || zip.Entries.Count > MaxFiles)
            throw new SkinException("Het skinbestand bevat een ongeldig aantal bestanden.");
        long total = 0;
        foreach (var entry in zip.Entries)
        {
            var name = entry.FullName;
            // Directory entries end in "/" and are refused too, so only a flat archive passes.
            if (name.Contains('/') || name.Contains('\\') || name.Contains("..") || name != Path.GetFileName(name))
                throw new SkinException("Het skinbestand bevat een bestand in een map of met een ongeldige naam en is geweigerd.");
            if (!IsAllowed(name))
                throw new SkinException("Het skinbestand bevat een bestandstype dat niet is toegestaan: " + name);
            // Length is the uncompressed size taken from the archive header.
            if (entry.Length > MaxFileBytes)
                throw new SkinException("Een bestand in het skinbestand is te groot: " + name);
            total += entry.Length;
        }
        // The total must stay within 24 MB, and a settings.ini in any letter case is required.
        if (total > MaxTotalBytes || !zip.Entries.Any(e => string.Equals(e.FullName, "settings.ini", StringComparison.OrdinalIgnoreCase)))
            throw new SkinException("Het skinbestand is te groot of bevat geen settings.ini.");

        // Extraction goes to a unique temp folder, so a skin that fails to load never appears in
        // the user folder.
        var temp = Path.Combine(Path.GetTempPath(), "mailchecker-skin-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(temp);
        try
        {
            foreach (var entry in zip.Entries)
                entry.ExtractToFile(Path.Combine(temp, Path.GetFileName(entry.FullName)), true);
            // The skin is validated before it is copied. If this throws, the finally block removes
            // the temp folder.
            var skin = SkinLoader.Load(temp, false);
            var folderName = store.UniqueFolderName(string.IsNullOrWhiteSpace(skin.Name) ? "Skin" : skin.Name);
            var destination = Path.Combine(store.UserRoot, folderName);
            // The files are copied, not moved: the temp folder may lie on another volume. The
            // finally block then removes the temp folder.
            Directory.CreateDirectory(destination);
            foreach (var file in Directory.GetFiles(temp))
                File.Copy(file, Path.Combine(destination, Path.GetFileName(file)));
            // Loading again makes FolderPath point at the final destination.
            return SkinLoader.Load(destination, false);
        }
        finally
        {
            if (Directory.Exists(temp))
                Directory.Delete(temp, true);
        }
    }
}
