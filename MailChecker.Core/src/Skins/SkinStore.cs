using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MailChecker.Core.Util;

namespace MailChecker.Core.Skins;

/// <summary>
/// Vindt skins: meegeleverde skins naast het programma en skins in de gebruikersmap.
/// Gebruikersskins hebben voorrang wanneer twee skins dezelfde mapnaam hebben.
/// </summary>
public sealed class SkinStore
{
    public string BuiltInRoot { get; }
    public string UserRoot { get; }

    public SkinStore(string builtInRoot, string userRoot)
    {
        BuiltInRoot = builtInRoot;
        UserRoot = userRoot;
    }

    /// <summary>
    /// Built-in skins come first, then user skins, each group sorted. Skins with the same folder
    /// name both appear, and this order decides the fallback in LoadOrFallback.
    /// </summary>
    public IReadOnlyList<SkinInfo> List()
    {
        var result = new List<SkinInfo>();
        AddFrom(result, BuiltInRoot, true);
        AddFrom(result, UserRoot, false);
        return result;
    }

    private static void AddFrom(List<SkinInfo> list, string root, bool builtIn)
    {
        if (!Directory.Exists(root))
            return;
        foreach (var dir in Directory.GetDirectories(root).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
        {
            var iniPath = Path.Combine(dir, "settings.ini");
            if (!File.Exists(iniPath))
                continue;
            string name;
            try
            {
                var ini = IniFile.Load(iniPath);
                // The modern name is preferred, then the classic name, then the folder name.
                name = ini.Get("skin", "name") ?? ini.Get("general", "name") ?? Path.GetFileName(dir);
            }
            catch (IOException)
            {
                name = Path.GetFileName(dir);
            }
            list.Add(new SkinInfo { Name = name, Folder = dir, IsBuiltIn = builtIn });
        }
    }

    /// <summary>Laadt de skin met de bewaarde naam (de mapnaam).</summary>
    public SkinDefinition Load(string key)
    {
        // GetFileName strips path parts, so a key cannot reach outside the two roots. The user
        // root is checked first, so a user skin wins over a built-in skin of the same name.
        var safe = Path.GetFileName(key ?? "");
        foreach (var (root, builtIn) in new[] { (UserRoot, false), (BuiltInRoot, true) })
        {
            var folder = Path.Combine(root, safe);
            if (safe.Length > 0 && Directory.Exists(folder) && File.Exists(Path.Combine(folder, "settings.ini")))
                return SkinLoader.Load(folder, builtIn);
        }
        throw new SkinException($"De skin '{key}' is niet gevonden.");
    }

    /// <summary>Laadt de gevraagde skin; valt bij problemen terug op de eerste bruikbare skin.</summary>
    public SkinDefinition LoadOrFallback(string key, out string? warning)
    {
        warning = null;
        try
        {
            return Load(key);
        }
        catch (SkinException ex)
        {
            warning = ex.Message;
        }
        // Tries the skins in list order, built-in first. Failing skins are skipped, and the
        // warning only holds the error for the requested skin.
        foreach (var info in List())
        {
            try { return SkinLoader.Load(info.Folder, info.IsBuiltIn); } catch (SkinException) { }
        }
        throw new SkinException("Er is geen bruikbare skin gevonden.");
    }

    // ---------- acties vanuit de skinstudio ----------

    /// <summary>Maakt van een naam een bruikbare mapnaam, zonder rare tekens (geen padtruc of vreemde bestandsnaam).</summary>
    public static string SafeFolderName(string name)
    {
        // Invalid characters become "_", and dots and spaces are trimmed from both ends. A name
        // such as "..." therefore becomes "Skin".
        var safe = new string((name ?? "").Trim().Select(c =>
            Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray()).Trim('.', ' ');
        // Capped at 60 characters.
        return safe.Length == 0 ? "Skin" : safe[..Math.Min(safe.Length, 60)];
    }

    /// <summary>Een mapnaam die nog niet bestaat in de gebruikersmap of bij de meegeleverde skins.</summary>
    public string UniqueFolderName(string wanted)
    {
        var baseName = SafeFolderName(wanted);
        var candidate = baseName;
        var n = 2;
        // Both roots are checked so a new folder never shares a key with a built-in skin. Suffixes
        // run "Rood (2)", "Rood (3)" and so on.
        while (Directory.Exists(Path.Combine(UserRoot, candidate))
            || Directory.Exists(Path.Combine(BuiltInRoot, candidate)))
            candidate = $"{baseName} ({n++})";
        return candidate;
    }

    /// <summary>Maakt een kopie van een skin in de gebruikersmap, inclusief alle bijbehorende bestanden.</summary>
    public SkinDefinition CreateCopy(SkinDefinition source, string newName)
    {
        var folder = UniqueFolderName(newName);
        var dir = Path.Combine(UserRoot, folder);
        Directory.CreateDirectory(dir);
        // settings.ini is not copied; it is written fresh below in format 2.
        foreach (var file in Directory.GetFiles(source.FolderPath))
        {
            var ext = Path.GetExtension(file);
            if (SkinLoader.ImageExtensions.Contains(ext, StringComparer.OrdinalIgnoreCase)
                || SkinLoader.SoundExtensions.Contains(ext, StringComparer.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileName(file), "note.txt", StringComparison.OrdinalIgnoreCase))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);
        }
        var copy = source.Clone();
        copy.Name = newName;
        copy.FolderPath = dir;
        copy.IsBuiltIn = false;
        // The copy is always saved as format 2, even when the source was classic.
        copy.FormatVersion = 2;
        SkinWriter.Save(copy, dir);
        return copy;
    }

    /// <summary>Slaat het uiterlijk en de toads op in de bestaande map van de skin.</summary>
    public void Save(SkinDefinition skin)
    {
        if (skin.IsBuiltIn)
            throw new SkinException("Een meegeleverde skin kan niet worden overschreven. Maak eerst een kopie.");
        skin.FormatVersion = 2;
        SkinWriter.Save(skin, skin.FolderPath);
    }

    /// <summary>Verwijdert een gebruikersskin. De map moet in de gebruikersmap liggen (veiligheid).</summary>
    public void Delete(SkinInfo info)
    {
        if (info.IsBuiltIn)
            throw new SkinException("Een meegeleverde skin kan niet worden verwijderd.");
        var full = Path.GetFullPath(info.Folder);
        // Appending the separator stops a sibling folder such as "skins2" from matching the root
        // "skins".
        var root = Path.GetFullPath(UserRoot).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
        if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            throw new SkinException("Deze map hoort niet bij de skins van de gebruiker.");
        Directory.Delete(full, true);
    }
}
