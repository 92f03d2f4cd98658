using MailChecker.Core.Util;

namespace MailChecker;

/// <summary>Naam, versie en webadressen van deze build.</summary>
internal static class BuildInfo
{
    public const string AppName = "Mail Checker";

    /// <summary>Semantisch versienummer; <see cref="Stage"/> staat er los van.</summary>
    public const string Version = "1.1.0";

    /// <summary>alpha of beta voor een testversie, null voor een gewone release.</summary>
    public const string? Stage = null;

    public static string VisibleVersion => VersionText.Format(Version, Stage);

    /// <summary>The program's number at notemplate.php.</summary>
    public const int ProgId = 3;

    /// <summary>The build number that notemplate.php compares with its releases.</summary>
    public const int VersionId = 110;

    /// <summary>
    /// Het adres van de website. The environment variable MAILCHECKER_SITE points it elsewhere,
    /// for example at a test site on this computer.
    /// </summary>
    public static string SiteUrl =>
        (Environment.GetEnvironmentVariable("MAILCHECKER_SITE") is { Length: > 0 } site ? site : "https://www.example.com").TrimEnd('/');

    public static string InboxUrl => SiteUrl + "/mail.php";
    public static string MailSettingsUrl => SiteUrl + "/mail.php?actie=instellingen";
    public static string DocumentationUrl => SiteUrl + "/mailchecker/documentatie";
    public static string ProductPageUrl => SiteUrl + "/mailchecker";
    public static string SiteHomeUrl => SiteUrl + "/";
}
