using MailChecker.Core.Settings;
using MailChecker.Core.Updates;

namespace MailChecker.Forms;

/// <summary>
/// De acties die uit meerdere schermen worden aangeroepen.
/// </summary>
internal interface IAppActions
{
    /// <summary>
    /// These members are defined once, so every window can start the same app-wide actions without
    /// a reference to the other windows.
    /// </summary>
    void ShowMainWindow();
    void CheckNow();
    void OpenSettings();
    void OpenPairDialog();
    void OpenAbout();

    /// <summary>Opent het updatevenster.</summary>
    void OpenUpdates(UpdateCheckResult? preset);

    /// <summary>Toont een meldings-voorbeeld.</summary>
    void ShowSampleNotification(NotificationKind kind);
    void Exit();
}
