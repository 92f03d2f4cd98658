using System;
using System.Text.Json.Serialization;

namespace MailChecker.Core.Settings;

/// <summary>
/// Alle instellingen van het programma (settings.json). Het API-token wordt alleen beschermd bewaard:
/// <see cref="ProtectedToken"/> bevat het token zoals een <see cref="ISecretProtector"/> het heeft beschermd.
/// </summary>
public sealed class AppSettings
{
    public string ProtectedToken { get; set; } = "";

    public string UserName { get; set; } = "";
    public string DeviceName { get; set; } = "";

    public bool NotificationsEnabled { get; set; } = true;
    public bool SoundEnabled { get; set; } = true;

    /// <summary>Hoe de meldingen worden getoond.</summary>
    public NotificationKind NotificationType { get; set; }

    /// <summary>Ongeldige waarden (die door handmatig aanpassen ontstaan) vallen terug op vijf minuten.</summary>
    [JsonIgnore]
    public static readonly int[] AllowedIntervals = { 1, 5, 10, 15, 30 };
    /// <summary>
    /// 5 is both the default and the value used by Normalize for anything not in AllowedIntervals.
    /// </summary>
    public int CheckIntervalMinutes { get; set; } = 5;

    public bool CheckUpdatesOnStartup { get; set; } = true;
    public bool UpdateBeta { get; set; }
    public bool UpdateAlpha { get; set; }

    public string SkinName { get; set; } = "Rood";
    public bool MinimizeToTray { get; set; }
    public bool CloseToTray { get; set; } = true;
    public bool StartHidden { get; set; }
    public bool StartWithWindows { get; set; }
    public bool CheckOnStart { get; set; } = true;
    public bool ShowWhatsNew { get; set; } = true;
    public string LastRunVersion { get; set; } = "";

    /// <summary>Waar als er een (beschermd) token bewaard is.</summary>
    [JsonIgnore]
    public bool IsLinked => !string.IsNullOrEmpty(ProtectedToken);

    /// <summary>Standaardinstellingen; bij een alpha- of bètaversie staan de bijbehorende updatekanalen aan.</summary>
    public static AppSettings CreateDefault(string stage) => new()
    {
        UpdateAlpha = string.Equals(stage, "alpha", StringComparison.OrdinalIgnoreCase),
        UpdateBeta = string.Equals(stage, "alpha", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(stage, "beta", StringComparison.OrdinalIgnoreCase)
    };

    /// <summary>Corrigeert ingrijpend aangepaste waarden zodat het programma altijd kan opstarten.</summary>
    public void Normalize()
    {
        if (Array.IndexOf(AllowedIntervals, CheckIntervalMinutes) < 0)
            CheckIntervalMinutes = 5;
        if (string.IsNullOrWhiteSpace(SkinName))
            SkinName = "Rood";
        // JSON can hold an explicit null for these strings, which overrides the initializers.
        ProtectedToken ??= "";
        UserName ??= "";
        DeviceName ??= "";
        LastRunVersion ??= "";
    }

    public string? GetToken(ISecretProtector protector)
    {
        // Returns null when no token is stored, and passes on whatever Unprotect returns for an
        // unreadable value.
        return string.IsNullOrEmpty(ProtectedToken) ? null : protector.Unprotect(ProtectedToken);
    }

    public void SetToken(string? token, ISecretProtector protector)
    {
        ProtectedToken = string.IsNullOrEmpty(token) ? "" : protector.Protect(token);
    }

    /// <summary>
    /// A shallow copy. All instance members are strings, booleans, numbers or enums.
    /// </summary>
    public AppSettings Clone() => (AppSettings)MemberwiseClone();
}
