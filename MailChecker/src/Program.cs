using MailChecker.Core;
using MailChecker.Core.Settings;
using MailChecker.Core.Util;
using MailChecker.Forms;

namespace MailChecker;

internal static class Program
{
    /// <summary>
    /// Windows Forms and the common file dialogs need a single-threaded apartment.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // Een onverwachte fout in een venster wordt gelogd en gemeld; het programma draait door.
        Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
        // The user sees a fixed message; the exception's details go only to the log.
        Application.ThreadException += (_, e) =>
        {
            Log.Error("Onverwachte fout", e.Exception);
            MessageBox.Show(UiText.CrashMessage, BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        };

        var store = new SettingsStore(SettingsStore.DefaultFolder());
        // The log file lives under the settings folder, so the store is created before logging
        // starts.
        Log.Init(store.LogPath);
        Log.Info($"{BuildInfo.AppName} {BuildInfo.VisibleVersion} gestart");
        var config = new ServerConfig(BuildInfo.SiteUrl, BuildInfo.ProgId, BuildInfo.VersionId, BuildInfo.Version, BuildInfo.Stage);
        using var controller = new AppController(store, config, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "skins"));
        using var main = new MainForm(controller);
        main.Start();
        // Run gets no form, so closing the main window doesn't end the message loop; it runs until
        // Application.Exit is called.
        Application.Run();
    }
}
