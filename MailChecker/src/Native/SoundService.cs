using System.Media;
using System.Runtime.InteropServices;
using System.Text;
using MailChecker.Core.Util;

namespace MailChecker.Native;

/// <summary>Speelt het meldingsgeluid van een skin af (WAV of MP3).</summary>
internal static class SoundService
{
    private const string Alias = "mailcheckersound";

    /// <summary>Kept alive while it plays: SoundPlayer plays from its own copy of the file.</summary>
    private static SoundPlayer? _player;

    [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
    private static extern int mciSendString(string command, StringBuilder? returnValue, int returnLength, IntPtr callback);

    /// <summary>Een geluid dat niet af te spelen is, wordt gelogd; er komt nooit een fout uit.</summary>
    public static void Play(string path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            return;
        try
        {
            if (string.Equals(Path.GetExtension(path), ".mp3", StringComparison.OrdinalIgnoreCase))
            {
                // MP3 goes through the Windows media control interface; WAV needs nothing more than SoundPlayer.
                mciSendString("close " + Alias, null, 0, IntPtr.Zero);
                var error = mciSendString($"open \"{path}\" type mpegvideo alias {Alias}", null, 0, IntPtr.Zero);
                if (error == 0)
                    error = mciSendString("play " + Alias, null, 0, IntPtr.Zero);
                if (error != 0)
                    Log.Error($"Geluid afspelen mislukt ({error}): {path}");
                return;
            }
            _player = new SoundPlayer(path);
            _player.Play();
        }
        catch (Exception ex)
        {
            Log.Error("Geluid afspelen mislukt: " + path, ex);
        }
    }
}
