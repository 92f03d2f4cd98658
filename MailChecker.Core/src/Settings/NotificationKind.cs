namespace MailChecker.Core.Settings;

/// <summary>Hoe een nieuw bericht gemeld wordt.</summary>
public enum NotificationKind
{
    /// <summary>Een eigen venster in de skin rechtsonder in beeld.</summary>
    Toad,

    /// <summary>Een ballon bij het systeemvak.</summary>
    Balloon,
}
