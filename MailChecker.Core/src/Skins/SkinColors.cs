/*
 * Converts skin colour text to and from colours: Parse accepts six or eight hex digits with an
 * optional '#', and Format writes text that Parse reads back.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace MailChecker.Core.Skins;

/// <summary>Parsing and formatting of legacy skin colour fields.</summary>
public static class SkinColors
{
    public static Color Parse(string value, Color fallback)
    {
        if (string.IsNullOrWhiteSpace(value)) return fallback;

        var hex = value.Trim();
        if (hex.StartsWith('#')) hex = hex[1..];
        if ((hex.Length is 6 or 8) && uint.TryParse(hex, NumberStyles.HexNumber,
                CultureInfo.InvariantCulture, out var rgba))
        {
            // Six digits are opaque RRGGBB; eight put alpha first, so "#80FF0000" gives A=128,
            // R=255, G=0, B=0.
            return hex.Length == 6
                ? Color.FromArgb(255, (int)(rgba >> 16) & 0xFF, (int)(rgba >> 8) & 0xFF, (int)rgba & 0xFF)
                : Color.FromArgb((int)rgba >> 24 & 0xFF, (int)(rgba >> 16) & 0xFF,
                    (int)(rgba >> 8) & 0xFF, (int)rgba & 0xFF);
        }
        return fallback;
    }

    /// <summary>
    /// Opaque colours drop the alpha pair, so opaque red formats as "#FF0000".
    /// </summary>
    public static string Format(Color c) =>
        c.A != 255 ? $"#{c.A:X2}{c.R:X2}{c.G:X2}{c.B:X2}" : $"#{c.R:X2}{c.G:X2}{c.B:X2}";
}
