/*
 * Turns an icon setting into a glyph code in the Unicode private use area (0xE000 to 0xF8FF) and
 * offers the same names to a property-grid dropdown. Resolve first looks the trimmed text up in
 * the case-insensitive name table. Failing that, it reads a hex value with an optional "U+" or
 * "0x" prefix, and returns 0 for blank, unreadable or out-of-range input.
 */
using System.ComponentModel;

namespace MailChecker.Core.Skins;

/// <summary>
/// Friendly names for the icon glyphs that skins can use.
/// </summary>
public static class SkinGlyphs
{
	public static readonly IReadOnlyDictionary<string, int> Names = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
	{
		["mail"] = 0xE715,
		["person"] = 0xE77B,
		["refresh"] = 0xE72C,
		["clock"] = 0xE823,
		["check"] = 0xE73E,
		["close"] = 0xE711,
		["info"] = 0xE946,
		["warning"] = 0xE7BA,
		["bell"] = 0xE7ED,
		["chevron"] = 0xE76C,
	};

	public static int Resolve(string? icon)
	{
		if (string.IsNullOrWhiteSpace(icon))
			return 0;

		string key = icon.Trim();
		if (Names.TryGetValue(key, out int glyph))
			return glyph;

		if (key.StartsWith("U+", StringComparison.OrdinalIgnoreCase))
			key = key[2..];
		else if (key.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
			key = key[2..];

		// HexNumber does not accept a prefix, which is why it is stripped above. For example
		// "U+E715" parses to 0xE715, while "41" parses to 0x41, falls outside the range and gives
		// 0.
		return int.TryParse(key, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int code)
			&& code is >= 0xE000 and <= 0xF8FF
				? code
				: 0;
	}
}

/// <summary>Offers the friendly glyph names as a dropdown in the properties panel.</summary>
public sealed class GlyphNameConverter : StringConverter
{
	public override bool GetStandardValuesSupported(ITypeDescriptorContext? context) => true;

	public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context) => false;

	/// <summary>
	/// The leading empty entry lets a user clear the icon, which Resolve turns into 0; since the
	/// list is not exclusive, typed hex codes are still allowed.
	/// </summary>
	public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext? context)
		=> new(SkinGlyphs.Names.Keys.Prepend(string.Empty).ToArray());
}
