namespace MailChecker.Core.Protocol;

/// <summary>De code vóór het eerste verticale streepje in een antwoord van het API-eindpunt.</summary>
public enum ReplyCode
{
    Error = 0,
    Ok = 1,
    Data = 2,
    LinkInvalid = 3,
}
