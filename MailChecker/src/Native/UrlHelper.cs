using System.ComponentModel;
using System.Diagnostics;
using MailChecker.Core.Util;

namespace MailChecker.Native;

/// <summary>Opent een webadres in de standaardbrowser.</summary>
internal static class UrlHelper
{
    public static void Open(string url)
    {
        try
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch (Exception ex) when (ex is Win32Exception or InvalidOperationException or FileNotFoundException)
        {
            // No browser is not a reason to stop the app.
            Log.Error("Webadres openen mislukt: " + url, ex);
        }
    }
}
