using System;

namespace MailChecker.Core.Util;

/// <summary>Formatting for the semantic version plus the independent update stage.</summary>
public static class VersionText
{
    /// <summary>Human-facing version without changing the semantic version value.</summary>
    public static string Format(string version, string? stage) =>
        string.IsNullOrWhiteSpace(stage)
            ? version
            : version + " " + stage.Trim().ToLowerInvariant();

    /// <summary>User-Agent-safe stage form.</summary>
    public static string ForUserAgent(string version, string? stage) =>
        string.IsNullOrWhiteSpace(stage)
            ? version
            : version + "-" + stage.Trim().ToLowerInvariant();
}
