using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace MailChecker.Core.Protocol;

/// <summary>
/// Geparseerde reactie van het API-eindpunt. Het eindpunt geeft <c>code|deel1|deel2...</c> terug;
/// bij <see cref="ReplyCode.LinkInvalid"/> kan deel 1 de markering <c>KOPPELING</c> zijn.
/// </summary>
public sealed class ApiReply
{
    public ReplyCode Code { get; }
    public IReadOnlyList<string> Parts { get; }

    private ApiReply(ReplyCode code, IReadOnlyList<string> parts)
    {
        Code = code;
        Parts = parts;
    }

    /// <summary>De onderdelen opnieuw aan elkaar geplakt met verticale streepjes, zonder de markering <c>KOPPELING</c>.</summary>
    public string Text => Code == ReplyCode.LinkInvalid && Parts.Count >= 2 && Parts[0] == "KOPPELING"
        ? string.Join("|", Parts.Skip(1))
        : string.Join("|", Parts);

    /// <summary>
    /// Parseert het lichaam van het antwoord. Een reactie zonder geldige code levert <c>null</c>.
    /// </summary>
    public static ApiReply? TryParse(string? body)
    {
        if (string.IsNullOrWhiteSpace(body))
            return null;
        // Eerst de byte-order-markering, spaties en regeleinden wegstrippen; anders begint de reactie niet met de code.
        var trimmed = body.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
        // Only codes 0 to 3 are valid.
        if (trimmed.Length == 0 || trimmed[0] < '0' || trimmed[0] > '3')
        {
            // Een waarschuwing van PHP of een proxy kan vóór het antwoord staan; dan begint het antwoord op
            // een nieuwe regel met codecijfer|onderdelen. Houd alleen dat stuk over.
            var hit = Regex.Match(trimmed, @"(?m)^[0-3]\|");
            if (!hit.Success)
                return null;
            trimmed = trimmed[hit.Index..];
        }
        var bar = trimmed.IndexOf('|');
        // A bar in position 0 means there is no code, so the reply is refused.
        if (bar < 1)
            return null;
        if (!int.TryParse(trimmed[..bar].Trim(), out var code) || code is < 0 or > 3)
            return null;

        var rest = trimmed[(bar + 1)..];
        // Code 2 is split into all of its parts; other codes keep the rest as one trimmed part.
        // Code 3 splits at most once, so "3|KOPPELING|a|b" gives ["KOPPELING", "a|b"].
        var parts = code == 2
            ? rest.TrimEnd().Split('|')
            : new[] { rest.Trim() };
        if (code == 3)
            parts = rest.Trim().Split('|', 2);
        return new ApiReply((ReplyCode)code, parts);
    }

    /// <summary>
    /// Zet HTML-entiteiten terug naar gewone tekens.
    /// </summary>
    public static string? Decode(string? value)
    {
        // Null in gives null out.
        return WebUtility.HtmlDecode(value);
    }
}
