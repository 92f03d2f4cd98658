using System;
using MailChecker.Core.Util;

namespace MailChecker.Core;

/// <summary>Where a Mail Checker installation talks to: one small bit of config
/// per project.</summary>
public sealed class ServerConfig
{
    public ServerConfig(string baseUrl, int progId, int versionId, string version,
        string? stage, string? updateBaseUrl = null)
    {
        // Trailing slashes are stripped so the paths appended below never produce a double slash.
        BaseUrl = baseUrl.TrimEnd('/');
        // A null or blank update URL falls back to BaseUrl, so both endpoints share one host
        // unless set apart.
        UpdateBaseUrl = string.IsNullOrWhiteSpace(updateBaseUrl) ? BaseUrl : updateBaseUrl.Trim().TrimEnd('/');
        ProgId = progId;
        VersionId = versionId;
        Version = version;
        // A whitespace-only stage becomes null and counts as a plain release everywhere.
        Stage = string.IsNullOrWhiteSpace(stage) ? null : stage.Trim();
    }

    /// <summary>Voor mailchecker.php: geen trailing slash.</summary>
    public string BaseUrl { get; }

    /// <summary>Voor notemplate.php: eigen host kan apart geconfigureerd worden.</summary>
    public string UpdateBaseUrl { get; }
    public int ProgId { get; }
    public int VersionId { get; }

    /// <summary>Semantisch versienummer, onafhankelijk van update-stage.</summary>
    public string Version { get; }

    /// <summary>Bijvoorbeeld alpha/beta, of null voor een gewone release.</summary>
    public string? Stage { get; }

    public string VisibleVersion => VersionText.Format(Version, Stage);

    public string MailCheckerUserAgent => "Example Portal Mailchecker/" + VersionText.ForUserAgent(Version, Stage);
    public string UpdateUserAgent => "Mail Checker/" + VersionText.ForUserAgent(Version, Stage);

    /// <summary>
    /// The Uri is built on every read and throws if BaseUrl is not absolute.
    /// </summary>
    public Uri MailCheckerUri => new(BaseUrl + "/mailchecker.php");
    public Uri UpdateBaseUri => new(UpdateBaseUrl + "/notemplate.php");
}
