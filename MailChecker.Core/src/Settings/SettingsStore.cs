using System;
using System.IO;
using System.Text.Json;
using MailChecker.Core.Util;

namespace MailChecker.Core.Settings;

/// <summary>
/// Leest en schrijft de instellingen in <c>settings.json</c> en gebruikt bij fouten de standaardinstellingen.
/// </summary>
public sealed class SettingsStore
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true,
        Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
    };

    public string Folder { get; }
    public string FilePath => Path.Combine(Folder, "settings.json");
    public string UserSkinsFolder => Path.Combine(Folder, "skins");
    public string LogPath => Path.Combine(Folder, "mailchecker.log");

    public SettingsStore(string folder)
    {
        Folder = folder;
    }

    /// <summary>Standaardmap: de map VelbeVel\Mail Checker in de toepassingsgegevens van de gebruiker.</summary>
    public static string DefaultFolder()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "VelbeVel", "Mail Checker");
    }

    /// <summary>
    /// A missing file, or a file holding "null", also returns the defaults.
    /// </summary>
    public AppSettings Load(string stage)
    {
        try
        {
            if (File.Exists(FilePath))
            {
                var loaded = JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(FilePath), JsonOptions);
                if (loaded != null)
                {
                    loaded.Normalize();
                    return loaded;
                }
            }
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException)
        {
            // Een stuk kapotte instellingen mag het programma niet tegenhouden: neem de standaardwaarden,
            // maar bewaar het kapotte bestand voor de zekerheid.
            Log.Error("settings.json kon niet worden gelezen; standaardinstellingen worden gebruikt", ex);
            // The copy overwrites any earlier .kapot file. A failure to copy is ignored so loading
            // can still go on.
            try { File.Copy(FilePath, FilePath + ".kapot", true); } catch { /* laatste redmiddel */ }
        }
        return AppSettings.CreateDefault(stage);
    }

    /// <summary>Schrijft eerst een tijdelijk bestand en verwisselt het van plaats, zodat een crash tijdens het opslaan geen half bestand achterlaat.</summary>
    public void Save(AppSettings settings)
    {
        Directory.CreateDirectory(Folder);
        var temp = FilePath + ".tmp";
        File.WriteAllText(temp, JsonSerializer.Serialize(settings, JsonOptions));
        // File.Replace needs an existing target, so the very first save uses Move instead.
        if (File.Exists(FilePath))
            File.Replace(temp, FilePath, null);
        else
            File.Move(temp, FilePath);
    }
}
