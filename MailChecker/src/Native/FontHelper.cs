namespace MailChecker.Native;

/// <summary>Lettertypen voor de skins; groottes zijn in pixels.</summary>
internal static class FontHelper
{
    /// <summary>
    /// An unknown font name gives the default font of the system, as GDI+ does for any missing
    /// family.
    /// </summary>
    public static Font Create(string name, float sizePx, bool bold, bool italic, bool underline)
    {
        var style = FontStyle.Regular;
        if (bold) style |= FontStyle.Bold;
        if (italic) style |= FontStyle.Italic;
        if (underline) style |= FontStyle.Underline;
        return new Font(string.IsNullOrWhiteSpace(name) ? "Segoe UI" : name, Math.Max(1f, sizePx), style, GraphicsUnit.Pixel);
    }
}
