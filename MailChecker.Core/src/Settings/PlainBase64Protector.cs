using System;
using System.Text;

namespace MailChecker.Core.Settings;

/// <summary>
/// Codeert een geheim alleen als Base64; dit is geen versleuteling.
/// </summary>
public sealed class PlainBase64Protector : ISecretProtector
{
    public string Protect(string secret) => Convert.ToBase64String(Encoding.UTF8.GetBytes(secret));

    /// <summary>
    /// Invalid Base64 gives null instead of an exception, so GetToken returns null rather than
    /// throwing.
    /// </summary>
    public string? Unprotect(string protectedValue)
    {
        try
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(protectedValue));
        }
        catch (FormatException)
        {
            return null;
        }
    }
}
