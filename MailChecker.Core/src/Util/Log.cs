/*
 * Appends timestamped lines to one log file under a shared lock; Init must run first, since until
 * it sets a path every write is ignored.
 */
using System;
using System.Globalization;
using System.IO;

namespace MailChecker.Core.Util;

/// <summary>
/// File logger. Resilient: logging failures never break the app, and the file is rotated
/// when it grows past the limit.
/// </summary>
public static class Log
{
    private static readonly object Lock = new();
    private static string? _path;
    private const long MaxBytes = 262144;

    public static void Init(string path)
    {
        lock (Lock)
        {
            _path = path;
            // Any failure while creating the directory or rotating clears the path, turning all
            // later writes into no-ops.
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                var info = new FileInfo(path);
                // Rotation happens only here: a file over 256 KiB is moved to path + ".old",
                // replacing any earlier copy, and logging starts in a fresh file.
                if (info.Exists && info.Length > MaxBytes)
                {
                    var old = path + ".old";
                    if (File.Exists(old)) File.Delete(old);
                    File.Move(path, old);
                }
            }
            catch { _path = null; }
        }
    }

    public static void Info(string message) => Write("INFO", message);
    public static void Error(string message) => Write("FOUT", message);
    /// <summary>
    /// Only the exception type name and message are logged, not its stack trace or inner
    /// exceptions.
    /// </summary>
    public static void Error(string message, Exception ex) =>
        Write("FOUT", message + ": " + ex.GetType().Name + ": " + ex.Message);

    private static void Write(string level, string message)
    {
        lock (Lock)
        {
            if (_path is null) return;
            try
            {
                var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                    + " " + level + " " + message + Environment.NewLine;
                File.AppendAllText(_path, line);
            }
            catch { /* logging must never break the app */ }
        }
    }
}
