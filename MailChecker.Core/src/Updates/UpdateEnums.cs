namespace MailChecker.Core.Updates;

/// <summary>Wat de versiecontrole teruggaf.</summary>
public enum UpdateKind
{
    Error,
    Text,
    Download,
}

/// <summary>Het pictogram dat bij een antwoord van de versiecontrole hoort.</summary>
public enum UpdateIcon
{
    None,
    Info,
    CheckMark,
    Error,
}
