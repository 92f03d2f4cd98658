/*
 * Keeps INI data in three structures that must stay in step: the section list and per-section key
 * lists fix the write order, and the nested dictionaries hold the values, all compared ordinally
 * without case. Parse and Load build an instance, typed Get and Set convert values as
 * invariant-culture text, and ToString or Save write everything back in first-seen order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace MailChecker.Core.Util;

/// <summary>
/// Small, order-preserving INI reader and writer.
/// Section and key names are matched case-insensitively, values are kept verbatim (trimmed).
/// </summary>
public sealed class IniFile
{
    private readonly List<string> _sectionOrder = [];
    /// <summary>
    /// Key lists keep the spelling a key had when first added, and that spelling is what ToString
    /// writes.
    /// </summary>
    private readonly Dictionary<string, List<string>> _keyOrder = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, Dictionary<string, string>> _data = new(StringComparer.OrdinalIgnoreCase);

    public IEnumerable<string> Sections => _sectionOrder;

    public bool HasSection(string section) => _data.ContainsKey(section);

    public IEnumerable<string> Keys(string section) =>
        _keyOrder.TryGetValue(section, out var keys) ? keys : [];

    /// <summary>Returns the raw value, or null when the section or key does not exist.</summary>
    public string? Get(string section, string key) =>
        _data.TryGetValue(section, out var entries) && entries.TryGetValue(key, out var value)
            ? value
            : null;

    public string Get(string section, string key, string defaultValue) =>
        Get(section, key) ?? defaultValue;

    /// <summary>
    /// A missing key or text that is not a whole number, such as "12abc", returns defaultValue.
    /// </summary>
    public int GetInt(string section, string key, int defaultValue) =>
        int.TryParse(Get(section, key)?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v)
            ? v : defaultValue;

    public float GetFloat(string section, string key, float defaultValue) =>
        float.TryParse(Get(section, key)?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var v)
            ? v : defaultValue;

    /// <summary>
    /// Accepts both Dutch (aan/uit/ja/nee) and English (yes/no/on/off/true/false) forms.
    /// </summary>
    public bool GetBool(string section, string key, bool defaultValue) =>
        Get(section, key)?.Trim().ToLowerInvariant() switch
        {
            "yes" or "aan" or "ja" or "on" or "true" or "1" => true,
            "no" or "uit" or "nee" or "off" or "false" or "0" => false,
            _ => defaultValue,
        };

    /// <summary>
    /// Creates a section on first use and appends a new key to its order list; setting an existing
    /// key, in any casing, only replaces its value and keeps its position.
    /// </summary>
    public void Set(string section, string key, string value)
    {
        if (!_data.TryGetValue(section, out var entries))
        {
            entries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _data[section] = entries;
            _keyOrder[section] = [];
            _sectionOrder.Add(section);
        }
        if (!entries.ContainsKey(key))
            _keyOrder[section].Add(key);
        entries[key] = value;
    }

    public void Set(string section, string key, int value) =>
        Set(section, key, value.ToString(CultureInfo.InvariantCulture));

    /// <summary>
    /// At most two decimals and no trailing zeros: 2.5f is written as "2.5" and 3f as "3".
    /// </summary>
    public void Set(string section, string key, float value) =>
        Set(section, key, value.ToString("0.##", CultureInfo.InvariantCulture));

    public void Set(string section, string key, bool value) =>
        Set(section, key, value ? "yes" : "no");

    /// <summary>Parses INI text. Tolerates a UTF-8 BOM, both CRLF and LF line endings.</summary>
    public static IniFile Parse(string text)
    {
        var ini = new IniFile();
        string? current = null;

        foreach (var rawLine in text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
        {
            // Trim does not treat U+FEFF as white space, so a leading BOM is stripped separately.
            var line = rawLine.Trim().TrimStart('\uFEFF');
            if (line.Length == 0 || line[0] == ';' || line[0] == '#') continue;

            if (line[0] == '[')
            {
                var end = line.IndexOf(']');
                // end > 1 needs at least one character between the brackets, so "[]" and a line
                // without ']' are skipped and the current section stays as it was.
                if (end > 1)
                {
                    current = line[1..end].Trim();
                    // A repeated header reopens the existing section, so its keys merge and later
                    // duplicates overwrite earlier values.
                    if (!ini._data.ContainsKey(current))
                    {
                        ini._data[current] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        ini._keyOrder[current] = [];
                        ini._sectionOrder.Add(current);
                    }
                }
                continue;
            }

            // Key lines before the first valid header are dropped.
            if (current is null) continue;

            var eq = line.IndexOf('=');
            // Lines without '=' or with an empty key are skipped; only the first '=' splits, so
            // "url=a=b" stores "a=b".
            if (eq <= 0) continue;
            ini.Set(current, line[..eq].Trim(), line[(eq + 1)..].Trim());
        }
        return ini;
    }

    /// <summary>Reads a file, trying UTF-8 first and falling back to Latin-1.</summary>
    public static IniFile Load(string path)
    {
        var bytes = File.ReadAllBytes(path);
        string text;
        try
        {
            // throwOnInvalidBytes makes malformed UTF-8 raise an exception instead of becoming
            // replacement characters, which is what triggers the Latin-1 fallback.
            text = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true)
                .GetString(bytes);
        }
        catch (DecoderFallbackException)
        {
            // Latin-1 round-trips every byte losslessly.
            text = Encoding.Latin1.GetString(bytes);
        }
        return Parse(text);
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        foreach (var section in _sectionOrder)
        {
            sb.Append('[').Append(section).Append("]\r\n");
            foreach (var key in _keyOrder[section])
                sb.Append(key).Append('=').Append(_data[section][key]).Append("\r\n");
            // Each section ends with a blank line, and every line uses CRLF.
            sb.Append("\r\n");
        }
        return sb.ToString();
    }

    /// <summary>
    /// Written as UTF-8 with a BOM, which Parse strips on the next load.
    /// </summary>
    public void Save(string path) =>
        File.WriteAllText(path, ToString(), new UTF8Encoding(encoderShouldEmitUTF8Identifier: true));
}
