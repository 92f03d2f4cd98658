namespace MailChecker.Native;

/// <summary>Het programmapictogram, uit de resources van het programma.</summary>
internal static class TrayIconFactory
{
    /// <summary>Het pictogram in de gevraagde grootte (in pixels), bijvoorbeeld 16 voor het systeemvak.</summary>
    public static Icon LoadAppIcon(int size)
    {
        using var stream = typeof(TrayIconFactory).Assembly.GetManifestResourceStream("MailChecker.app.ico")!;
        return new Icon(stream, size, size);
    }
}
