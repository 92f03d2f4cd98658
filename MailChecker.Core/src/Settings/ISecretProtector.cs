namespace MailChecker.Core.Settings;

/// <summary>Beschermt een geheim (het API-token) voordat het in settings.json komt.</summary>
public interface ISecretProtector
{
    string Protect(string secret);

    /// <summary>Geeft null als de bewaarde waarde niet te lezen is.</summary>
    string? Unprotect(string protectedValue);
}
