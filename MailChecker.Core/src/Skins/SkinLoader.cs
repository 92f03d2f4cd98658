/*
 * Turns a skin folder's settings.ini into a SkinDefinition, choosing the classic or modern key
 * layout from the [skin] version number. Both readers start from built-in defaults and pass each
 * current value as the fallback, and numeric values are clamped to fixed ranges. Load then cuts
 * every referenced file name down to a bare name with an allowed extension, and it rejects the
 * skin unless its background image exists. SkinWriter writes the same sections and keys, and
 * SkinStore reuses the extension lists when it copies skin files.
 */
using System;
using System.IO;
using System.Linq;
using MailChecker.Core.Util;

namespace MailChecker.Core.Skins;

/// <summary>
/// Leest een skin uit een map (<c>settings.ini</c>). Zowel het modern formaat (versie 2) als het
/// oude formaat van het PHP-launch-e-mail script van VelbeVel (versie 1) worden ondersteund.
/// </summary>
public static class SkinLoader
{
    /// <summary>
    /// SkinStore.CreateCopy also uses these lists to choose which files of a skin folder it copies.
    /// SafeFile compares names against them without regard to case.
    /// </summary>
    public static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
    public static readonly string[] SoundExtensions = { ".wav", ".mp3" };

    /// <summary>
    /// The failures handled here (no settings.ini, an IOException while reading, a missing
    /// background) all surface as SkinException, so SkinStore.LoadOrFallback can catch that one
    /// type and move on to another skin.
    /// </summary>
    public static SkinDefinition Load(string folder, bool builtIn)
    {
        var iniPath = Path.Combine(folder, "settings.ini");
        if (!File.Exists(iniPath))
            throw new SkinException("In de skinmap ontbreekt het bestand settings.ini.");

        IniFile ini;
        try
        {
            ini = IniFile.Load(iniPath);
        }
        catch (IOException ex)
        {
            throw new SkinException("settings.ini kon niet worden gelezen: " + ex.Message);
        }

        // A missing version key yields 1 and the classic reader. Any value of 2 or more selects
        // the modern reader.
        var version = ini.GetInt("skin", "version", 1);
        SkinDefinition skin = version >= 2 ? LoadModern(ini) : LoadClassic(ini);
        skin.FolderPath = folder;
        skin.IsBuiltIn = builtIn;
        // Trailing separators are trimmed because Path.GetFileName returns an empty string for a
        // path ending in one. For example, "skins\Groen\" becomes "skins\Groen" and then "Groen".
        if (string.IsNullOrWhiteSpace(skin.Name))
            skin.Name = Path.GetFileName(folder.TrimEnd('\\', '/'));

        // Sanitizing runs after either reader, so classic and modern skins get the same check. A
        // rejected name becomes an empty string instead of an error.
        skin.BackgroundFile = SafeFile(skin.BackgroundFile, ImageExtensions);
        skin.Toad.BackgroundFile = SafeFile(skin.Toad.BackgroundFile, ImageExtensions);
        skin.SoundFile = SafeFile(skin.SoundFile, SoundExtensions);

        // Only the main background has to exist, while the sound and toad background may end up
        // empty. The length test comes first, so an empty name is never resolved through FilePath.
        if (skin.BackgroundFile.Length == 0 || !File.Exists(skin.FilePath(skin.BackgroundFile)))
            throw new SkinException("De achtergrondafbeelding van de skin ontbreekt.");

        return skin;
    }

    /// <summary>settings.ini in het oude formaat (zoals <c>skins/Rood/settings.ini</c> van de PHP client).</summary>
    private static SkinDefinition LoadClassic(IniFile ini)
    {
        // Classic files supply only label and button positions under the old section names. Each
        // number pair is the value used when its key is absent.
        var skin = SkinDefaults.CreateClassic(
            ini.GetInt("ongelezentxt", "left", 35), ini.GetInt("ongelezentxt", "top", 74),
            ini.GetInt("infolabel", "left", 35), ini.GetInt("infolabel", "top", 102),
            ini.GetInt("laatstebericht", "left", 35), ini.GetInt("laatstebericht", "top", 129),
            ini.GetInt("toadbutton", "left", 165), ini.GetInt("toadbutton", "top", 205));
        // No author or description is read here, so those fields keep CreateClassic's values.
        skin.Name = ini.Get("general", "name", "");
        skin.Mail = ini.Get("general", "mail", "");
        skin.Website = ini.Get("general", "website", "");
        return skin;
    }

    private static SkinDefinition LoadModern(IniFile ini)
    {
        // Each key below passes the current default as its fallback. For example, a [window] width
        // of 5000 is clamped to 1200, and a width of 50 becomes 200.
        var skin = SkinDefaults.CreateModernRed();
        skin.Name = ini.Get("skin", "name", "");
        skin.Author = ini.Get("skin", "author", "");
        skin.Mail = ini.Get("skin", "mail", "");
        skin.Website = ini.Get("skin", "website", "");
        skin.Description = ini.Get("skin", "description", "");

        skin.WindowWidth = Clamp(ini.GetInt("window", "width", skin.WindowWidth), 200, 1200);
        skin.WindowHeight = Clamp(ini.GetInt("window", "height", skin.WindowHeight), 120, 900);
        skin.BackgroundFile = ini.Get("window", "background", skin.BackgroundFile);
        skin.SoundFile = ini.Get("sound", "file", skin.SoundFile);
        skin.FontName = ini.Get("font", "name", skin.FontName);

        skin.TextColor = SkinColors.Parse(ini.Get("colors", "text"), skin.TextColor);
        skin.SubTextColor = SkinColors.Parse(ini.Get("colors", "subtext"), skin.SubTextColor);
        skin.AccentColor = SkinColors.Parse(ini.Get("colors", "accent"), skin.AccentColor);
        skin.LineColor = SkinColors.Parse(ini.Get("colors", "line"), skin.LineColor);
        skin.HoverColor = SkinColors.Parse(ini.Get("colors", "hover"), skin.HoverColor);
        skin.ErrorColor = SkinColors.Parse(ini.Get("colors", "error"), skin.ErrorColor);

        // NamedElements supplies the section names, and SkinWriter walks the same list, so a saved
        // skin reads back into the same elements.
        foreach (var (section, element) in skin.NamedElements())
            ReadElement(ini, section, element);

        // The toad is clamped like the window. For example, seconds=0 becomes 2 and margin=500
        // becomes 200.
        skin.Toad.Mode = ParseEnum(ini.Get("toad", "mode"), skin.Toad.Mode);
        skin.Toad.Width = Clamp(ini.GetInt("toad", "width", skin.Toad.Width), 100, 800);
        skin.Toad.Height = Clamp(ini.GetInt("toad", "height", skin.Toad.Height), 50, 600);
        skin.Toad.BackgroundFile = ini.Get("toad", "background", skin.Toad.BackgroundFile);
        skin.Toad.Seconds = Clamp(ini.GetInt("toad", "seconds", skin.Toad.Seconds), 2, 60);
        skin.Toad.Margin = Clamp(ini.GetInt("toad", "margin", skin.Toad.Margin), 0, 200);
        ReadElement(ini, "toad.title", skin.Toad.Title);
        ReadElement(ini, "toad.text", skin.Toad.Text);
        ReadElement(ini, "toad.close", skin.Toad.Close);
        return skin;
    }

    internal static void ReadElement(IniFile ini, string section, SkinElement element)
    {
        // If the section is missing, the element keeps all of its defaults, so a skin only needs
        // to list the elements it changes.
        if (!ini.HasSection(section))
            return;
        element.Visible = ini.GetBool(section, "visible", element.Visible);
        element.X = ini.GetInt(section, "x", element.X);
        element.Y = ini.GetInt(section, "y", element.Y);
        element.Width = Clamp(ini.GetInt(section, "width", element.Width), 1, 2000);
        element.Height = Clamp(ini.GetInt(section, "height", element.Height), 1, 2000);
        element.Anchor = ini.Get(section, "anchor", element.Anchor);
        element.AnchorGap = ini.GetInt(section, "anchorgap", element.AnchorGap);
        element.FontName = ini.Get(section, "font", element.FontName);
        element.FontSize = Math.Clamp(ini.GetFloat(section, "size", element.FontSize), 6f, 120f);
        element.Bold = ini.GetBool(section, "bold", element.Bold);
        element.Italic = ini.GetBool(section, "italic", element.Italic);
        element.Underline = ini.GetBool(section, "underline", element.Underline);
        // A role name, matched without regard to case, sets the role. Any other text, including
        // "Custom" itself, switches the element to a custom colour, parsed with the previous
        // custom colour as the fallback.
        var color = ini.Get(section, "color");
        if (!string.IsNullOrWhiteSpace(color))
        {
            var trimmed = color.Trim();
            if (Enum.TryParse<SkinColorRole>(trimmed, true, out var role) && role != SkinColorRole.Custom)
                element.ColorRole = role;
            else
            {
                element.ColorRole = SkinColorRole.Custom;
                element.CustomColor = SkinColors.Parse(trimmed, element.CustomColor);
            }
        }
        element.Align = ParseEnum(ini.Get(section, "align"), element.Align);
        element.VAlign = ParseEnum(ini.Get(section, "valign"), element.VAlign);
        element.Text = ini.Get(section, "text", element.Text);
        element.Lines = Clamp(ini.GetInt(section, "lines", element.Lines), 1, 10);
        element.Indent = Clamp(ini.GetInt(section, "indent", element.Indent), 0, 500);
        element.Icon = ini.Get(section, "icon", element.Icon);
        element.IconSize = Clamp(ini.GetInt(section, "iconsize", element.IconSize), 6, 100);
        element.IconGap = Clamp(ini.GetInt(section, "icongap", element.IconGap), 0, 100);
        element.AccentBar = ini.GetBool(section, "accentbar", element.AccentBar);
        element.AccentBarWidth = Math.Clamp(ini.GetFloat(section, "accentbarwidth", element.AccentBarWidth), 0.5f, 20f);
        element.ButtonStyle = ParseEnum(ini.Get(section, "buttonstyle"), element.ButtonStyle);
    }

    /// <summary>
    /// A numeric string such as "99" parses but names no member, so Enum.IsDefined rejects it and
    /// the fallback is returned, just as for a blank value.
    /// </summary>
    private static T ParseEnum<T>(string? value, T fallback) where T : struct, Enum
    {
        if (string.IsNullOrWhiteSpace(value))
            return fallback;
        return Enum.TryParse<T>(value.Trim(), true, out var result) && Enum.IsDefined(result) ? result : fallback;
    }

    private static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);

    /// <summary>
    /// Bestandsnamen in een skin mogen nooit buiten de skinmap vallen of een programma starten:
    /// namen met padonderdelen worden tot de bestandsnaam teruggebracht en alleen beelden of geluid zijn toegestaan.
    /// </summary>
    public static string SafeFile(string? name, string[] extensions)
    {
        // For example, "..\img\bg.PNG" keeps "bg.PNG", while "sub/run.exe" and a name without an
        // extension both give "". When there is no separator, LastIndexOfAny returns -1 and the
        // slice takes the whole name.
        if (string.IsNullOrWhiteSpace(name))
            return "";
        var trimmed = name.Trim();
        var slash = trimmed.LastIndexOfAny(new[] { '\\', '/' });
        var file = trimmed[(slash + 1)..];
        var ext = Path.GetExtension(file);
        return extensions.Contains(ext, StringComparer.OrdinalIgnoreCase) ? file : "";
    }
}
