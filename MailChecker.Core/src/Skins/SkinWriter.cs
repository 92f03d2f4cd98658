/*
 * Turns a SkinDefinition into settings.ini text using the sections and keys that SkinLoader's
 * modern reader expects, and Save writes that text into a skin folder. ToIni always sets version
 * 2, so a skin read in the classic layout is saved in the modern one. Every key of every element
 * is written, so a reload takes these stored values instead of the built-in defaults.
 */
using System;
using System.IO;
using MailChecker.Core.Util;

namespace MailChecker.Core.Skins;

/// <summary>Schrijft een skin terug als <c>settings.ini</c> (modern formaat, versie 2).</summary>
public static class SkinWriter
{
    public static string ToIniText(SkinDefinition skin)
    {
        return ToIni(skin).ToString();
    }

    public static void Save(SkinDefinition skin, string folder)
    {
        Directory.CreateDirectory(folder);
        // Creating the folder first lets this write into a new copy's folder. UTF8Encoding(true)
        // writes a byte order mark, and any existing settings.ini is overwritten.
        File.WriteAllText(Path.Combine(folder, "settings.ini"), ToIniText(skin), new System.Text.UTF8Encoding(true));
    }

    public static IniFile ToIni(SkinDefinition skin)
    {
        var ini = new IniFile();
        // Version 2 makes SkinLoader.Load choose the modern reader when this file is read back.
        ini.Set("skin", "version", 2);
        ini.Set("skin", "name", skin.Name);
        ini.Set("skin", "author", skin.Author);
        ini.Set("skin", "mail", skin.Mail);
        ini.Set("skin", "website", skin.Website);
        ini.Set("skin", "description", skin.Description);

        ini.Set("window", "width", skin.WindowWidth);
        ini.Set("window", "height", skin.WindowHeight);
        ini.Set("window", "background", skin.BackgroundFile);

        ini.Set("sound", "file", skin.SoundFile);

        ini.Set("font", "name", skin.FontName);

        ini.Set("colors", "text", SkinColors.Format(skin.TextColor));
        ini.Set("colors", "subtext", SkinColors.Format(skin.SubTextColor));
        ini.Set("colors", "accent", SkinColors.Format(skin.AccentColor));
        ini.Set("colors", "line", SkinColors.Format(skin.LineColor));
        ini.Set("colors", "hover", SkinColors.Format(skin.HoverColor));
        ini.Set("colors", "error", SkinColors.Format(skin.ErrorColor));

        // This uses the same NamedElements list and section names as SkinLoader.LoadModern, which
        // keeps saving and loading symmetric.
        foreach (var (section, element) in skin.NamedElements())
            WriteElement(ini, section, element);

        // Enum values are written in lower case, and the loader's case-insensitive ParseEnum reads
        // them back.
        ini.Set("toad", "mode", skin.Toad.Mode.ToString().ToLowerInvariant());
        ini.Set("toad", "width", skin.Toad.Width);
        ini.Set("toad", "height", skin.Toad.Height);
        ini.Set("toad", "background", skin.Toad.BackgroundFile);
        ini.Set("toad", "seconds", skin.Toad.Seconds);
        ini.Set("toad", "margin", skin.Toad.Margin);
        WriteElement(ini, "toad.title", skin.Toad.Title);
        WriteElement(ini, "toad.text", skin.Toad.Text);
        WriteElement(ini, "toad.close", skin.Toad.Close);
        return ini;
    }

    private static void WriteElement(IniFile ini, string section, SkinElement element)
    {
        // All keys are written even when they equal the defaults, so ReadElement finds this
        // section and reads every value on reload.
        ini.Set(section, "visible", element.Visible);
        ini.Set(section, "x", element.X);
        ini.Set(section, "y", element.Y);
        ini.Set(section, "width", element.Width);
        ini.Set(section, "height", element.Height);
        ini.Set(section, "anchor", element.Anchor);
        ini.Set(section, "anchorgap", element.AnchorGap);
        ini.Set(section, "font", element.FontName);
        ini.Set(section, "size", element.FontSize);
        ini.Set(section, "bold", element.Bold);
        ini.Set(section, "italic", element.Italic);
        ini.Set(section, "underline", element.Underline);
        // A custom colour is written as its formatted value and a role as its lower-case name.
        // ReadElement tells the two apart by trying the text as a role name first.
        ini.Set(section, "color", element.ColorRole == SkinColorRole.Custom
            ? SkinColors.Format(element.CustomColor)
            : element.ColorRole.ToString().ToLowerInvariant());
        ini.Set(section, "align", element.Align.ToString().ToLowerInvariant());
        ini.Set(section, "valign", element.VAlign.ToString().ToLowerInvariant());
        ini.Set(section, "text", element.Text);
        ini.Set(section, "lines", element.Lines);
        ini.Set(section, "indent", element.Indent);
        ini.Set(section, "icon", element.Icon);
        ini.Set(section, "iconsize", element.IconSize);
        ini.Set(section, "icongap", element.IconGap);
        ini.Set(section, "accentbar", element.AccentBar);
        ini.Set(section, "accentbarwidth", element.AccentBarWidth);
        ini.Set(section, "buttonstyle", element.ButtonStyle.ToString().ToLowerInvariant());
    }
}
