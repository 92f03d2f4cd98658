/*
 * Checks for a new version through AppController, shows the outcome and lets the user download and
 * start the installer, view the changelog, or open the settings when an error message points
 * there. A preset result passed in is displayed when the form is first shown, instead of running a
 * fresh check. The async actions share _busy, which disables the buttons, blocks user closing and
 * guards against re-entry. Each controller call gets the _cts token, which is cancelled when the
 * form closes, so pending work ends in OperationCanceledException. _result keeps the last shown
 * result for DownloadAsync.
 */
using System.Diagnostics;
using MailChecker.Core;
using MailChecker.Core.Updates;
using MailChecker.Core.Util;

namespace MailChecker.Forms;

/// <summary>
/// Venster dat op nieuwe versies controleert en de update aanbiedt.
/// </summary>
internal sealed class UpdateForm : Form
{
    private readonly AppController _controller;
    private readonly IAppActions _actions;
    /// <summary>
    /// Result supplied by the caller; when non-null, Shown displays it and skips the automatic
    /// check.
    /// </summary>
    private readonly UpdateCheckResult? _preset;
    /// <summary>
    /// Cancelled on FormClosed and disposed in Dispose.
    /// </summary>
    private readonly CancellationTokenSource _cts = new();
    /// <summary>
    /// Last result passed to ShowResult; DownloadAsync reads its Kind and DownloadUrl.
    /// </summary>
    private UpdateCheckResult? _result;
    /// <summary>
    /// True while a check, changelog fetch or download runs; OnClosing, the check handler and
    /// DownloadAsync all consult it.
    /// </summary>
    private bool _busy;

    private readonly PictureBox _statusIcon = new() { Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.Zoom, Margin = new Padding(0, 0, 14, 0) };
    /// <summary>
    /// Fixed 430x88 area with AutoSize off, so message length does not change the layout.
    /// </summary>
    private readonly Label _message = new() { AutoSize = false, Size = new Size(430, 88), UseMnemonic = false };
    private readonly ProgressBar _progress = new()
    {
        Style = ProgressBarStyle.Continuous,
        Minimum = 0,
        Maximum = 100,
        Height = 16,
        Width = 360,
        Margin = new Padding(0, 0, 8, 0),
    };
    private readonly Label _percent = new()
    {
        Text = "0%",
        AutoSize = false,
        Size = new Size(48, 20),
        TextAlign = ContentAlignment.MiddleRight,
        Margin = Padding.Empty,
    };
    /// <summary>
    /// Shown only after the user declines to start the downloaded installer; its Tag then holds the
    /// installer path.
    /// </summary>
    private readonly LinkLabel _folderLink = new()
    {
        AutoSize = true,
        MaximumSize = new Size(430, 0),
        Visible = false,
        UseMnemonic = false,
        Margin = new Padding(0, 0, 0, 12),
    };
    private readonly Button _check = UiKit.MakeButton("Controleren");
    private readonly Button _download = UiKit.MakeButton("Download");
    private readonly Button _changelog = UiKit.MakeButton("Changelog");
    private readonly Button _settings = UiKit.MakeButton("Instellingen...");
    private readonly Button _close = UiKit.MakeButton("Sluiten", DialogResult.Cancel);

    public UpdateForm(AppController controller, IAppActions actions, UpdateCheckResult? preset)
    {
        _controller = controller;
        _actions = actions;
        _preset = preset;

        UiKit.SetupDialog(this, "Controleren op updates");

        // Opbouw: logo links, daarnaast tekst, status, melding en voortgang;
        // daaronder de knoppen.
        SetIcon(UpdateIcon.None);
        _message.Text = "Klik op 'Controleren' om te bekijken of er een nieuwere versie beschikbaar is.";

        // Action buttons stay hidden until a result decides which apply.
        SetButtons(download: false, changelog: false, settings: false);

        var logo = new PictureBox
        {
            Image = UiKit.LoadLogo(256),
            SizeMode = PictureBoxSizeMode.Zoom,
            Size = new Size(64, 64),
            Margin = new Padding(0, 0, 18, 0),
            Anchor = AnchorStyles.Top | AnchorStyles.Left,
        };
        var current = new Label
        {
            Text = $"De versie die je nu gebruikt is {BuildInfo.VisibleVersion}.",
            AutoSize = true,
            UseMnemonic = false,
            Margin = new Padding(0, 0, 0, 12),
        };

        var statusRow = new TableLayoutPanel
        {
            ColumnCount = 2,
            RowCount = 1,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Margin = new Padding(0, 0, 0, 12),
        };
        statusRow.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        statusRow.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        _statusIcon.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        _message.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        statusRow.Controls.Add(_statusIcon, 0, 0);
        statusRow.Controls.Add(_message, 1, 0);

        var progressRow = new FlowLayoutPanel
        {
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            WrapContents = false,
            Margin = Padding.Empty,
        };
        progressRow.Controls.Add(_progress);
        progressRow.Controls.Add(_percent);

        _folderLink.LinkClicked += (_, _) =>
        {
            if (_folderLink.Tag is string path) RevealFile(path);
        };

        var column = new TableLayoutPanel
        {
            ColumnCount = 1,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Margin = Padding.Empty,
        };
        column.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        UiKit.AddControl(column, current);
        UiKit.AddControl(column, statusRow);
        UiKit.AddControl(column, _folderLink);
        // The warning row appears only when beta or alpha updates are enabled in the settings.
        if (controller.Settings.UpdateBeta || controller.Settings.UpdateAlpha)
        {
            UiKit.AddControl(column, UiKit.WarningRow(
                "Let op: dit is een alpha- of betaversie. Zulke testversies kunnen onstabiel zijn.", 420));
        }
        UiKit.AddControl(column, progressRow);

        var top = new TableLayoutPanel
        {
            ColumnCount = 2,
            RowCount = 1,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Margin = Padding.Empty,
        };
        top.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        top.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        top.Controls.Add(logo, 0, 0);
        top.Controls.Add(column, 1, 0);

        var buttons = new FlowLayoutPanel
        {
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            FlowDirection = FlowDirection.LeftToRight,
            WrapContents = false,
            Anchor = AnchorStyles.Left,
            Margin = new Padding(0, 16, 0, 0),
        };
        _close.Margin = Padding.Empty;
        // Buttons flow left to right in this order; hidden ones take no space.
        buttons.Controls.AddRange(new Control[] { _close, _check, _settings, _download, _changelog });

        var root = UiKit.NewRoot();
        UiKit.AddControl(root, top);
        UiKit.AddControl(root, buttons);
        UiKit.Finish(this, root);
        CancelButton = _close;
        // Enter starts a new check.
        AcceptButton = _check;

        _download.Click += async (_, _) => await DownloadAsync();
        _changelog.Click += async (_, _) => await ShowChangelogAsync();
        _settings.Click += async (_, _) => await OpenSettingsAsync();
        // The guard keeps a second check from starting while another action is running.
        _check.Click += async (_, _) => { if (!_busy) await CheckAsync(); };
        FormClosing += OnClosing;
        // Cancelling here ends any awaited controller call; the continuations then test IsDisposed
        // before touching controls.
        FormClosed += (_, _) => _cts.Cancel();
        Shown += async (_, _) =>
        {
            // With a preset the result is shown directly; otherwise a check starts as soon as the
            // form appears.
            if (_preset is not null) ShowResult(_preset);
            else await CheckAsync();
        };
    }

    // ----- UI-hulpmiddelen -------------------------------------------------------------

    private void OnClosing(object? sender, FormClosingEventArgs e)
    {
        // Only user-initiated closing is refused while busy; other close reasons such as a Windows
        // shutdown go through.
        if (_busy && e.CloseReason == CloseReason.UserClosing)
        {
            e.Cancel = true;
        }
    }

    /// <summary>
    /// Only sets visibility; enabling is handled separately by SetBusy.
    /// </summary>
    private void SetButtons(bool download, bool changelog, bool settings)
    {
        _download.Visible = download;
        _changelog.Visible = changelog;
        _settings.Visible = settings;
    }

    /// <summary>
    /// Disables every button, including Close, and shows the wait cursor for the duration of an
    /// action.
    /// </summary>
    private void SetBusy(bool busy)
    {
        _busy = busy;
        _check.Enabled = !busy;
        _download.Enabled = !busy;
        _changelog.Enabled = !busy;
        _settings.Enabled = !busy;
        _close.Enabled = !busy;
        UseWaitCursor = busy;
    }

    private void SetProgress(int percent, bool marquee)
    {
        // ProgressBar.Value throws outside Minimum..Maximum (0 to 100), so the value is clamped
        // first.
        percent = Math.Clamp(percent, 0, 100);
        _progress.Style = marquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
        // In marquee mode the bar's Value is left untouched and the percentage label is cleared.
        if (!marquee)
        {
            _progress.Value = percent;
        }
        _percent.Text = marquee ? "" : percent + "%";
    }

    private void SetIcon(UpdateIcon kind)
    {
        // The previous bitmap is disposed only after the new one is assigned, because every
        // SetIcon call creates a fresh image that this form owns.
        Image? old = _statusIcon.Image;
        _statusIcon.Image = kind switch
        {
            UpdateIcon.CheckMark => MakeCheckImage(32),
            UpdateIcon.Error => SystemIcons.Error.ToBitmap(),
            _ => SystemIcons.Information.ToBitmap(),
        };
        old?.Dispose();
    }

    /// <summary>Een groen vinkje in een ronde markering.</summary>
    private static Bitmap MakeCheckImage(int size)
    {
        // For size 32: the circle is inset by 1 px with a diameter of 29, the pen is 32/9 ≈ 3.56
        // px wide (at least 2), and the tick runs through (8.64, 16.64), (14.08, 22.08) and
        // (23.68, 10.56).
        var bmp = new Bitmap(size, size);
        using var g = Graphics.FromImage(bmp);
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        using var fill = new SolidBrush(Color.FromArgb(46, 160, 67));
        g.FillEllipse(fill, 1, 1, size - 3, size - 3);
        using var pen = new Pen(Color.White, Math.Max(2.0f, size / 9f))
        {
            StartCap = System.Drawing.Drawing2D.LineCap.Round,
            EndCap = System.Drawing.Drawing2D.LineCap.Round,
            LineJoin = System.Drawing.Drawing2D.LineJoin.Round,
        };
        g.DrawLines(pen, new[]
        {
            new PointF(size * 0.27f, size * 0.52f),
            new PointF(size * 0.44f, size * 0.69f),
            new PointF(size * 0.74f, size * 0.33f),
        });
        return bmp;
    }

    // ----- Acties ----------------------------------------------------------------------

    private async Task CheckAsync()
    {
        // The UI is reset before awaiting: link hidden, action buttons hidden, neutral icon and a
        // marquee bar while the controller fetches.
        SetBusy(true);
        _folderLink.Visible = false;
        SetButtons(false, false, false);
        SetIcon(UpdateIcon.None);
        _message.Text = "Een moment geduld alstublieft.\nEr worden gegevens van de website opgehaald.";
        SetProgress(0, marquee: true);

        try
        {
            UpdateCheckResult result = await _controller.CheckUpdatesAsync(_cts.Token);
            // The form may have been disposed during the await, so the result is displayed only
            // while it still exists.
            if (!IsDisposed) ShowResult(result);
        }
        catch (OperationCanceledException)
        {
            // Venster gesloten tijdens de controle.
        }
        catch (Exception ex)
        {
            Log.Error("Versiecontrole mislukt", ex);
            if (!IsDisposed)
            {
                SetIcon(UpdateIcon.Error);
                _message.Text = "Er is een onverwachte fout opgetreden.";
                SetProgress(0, marquee: false);
            }
        }
        finally
        {
            if (!IsDisposed) SetBusy(false);
        }
    }

    /// <summary>
    /// Stores the result for DownloadAsync and maps its Kind to buttons: Download shows download
    /// and changelog, while the settings button appears only for an Error whose message contains
    /// "Instellingen" (case-sensitive ordinal match).
    /// </summary>
    private void ShowResult(UpdateCheckResult result)
    {
        _result = result;
        SetProgress(0, marquee: false);
        SetIcon(result.Icon);
        _message.Text = result.Message.Replace("\r\n", "\n");
        bool available = result.Kind == UpdateKind.Download;
        bool needsSettings = result.Kind == UpdateKind.Error
                             && result.Message.Contains("Instellingen", StringComparison.Ordinal);
        SetButtons(download: available, changelog: available, settings: needsSettings);
        // Forces a relayout because button visibility and message text have changed.
        PerformLayout();
    }

    private async Task OpenSettingsAsync()
    {
        using var settings = new SettingsForm(_controller, _actions);
        settings.ShowDialog(this);
        // A new check runs after the settings dialog closes, so the result reflects any changed
        // update settings.
        await CheckAsync();
    }

    private async Task ShowChangelogAsync()
    {
        SetBusy(true);
        try
        {
            (string? text, string? error) = await _controller.GetChangelogAsync(_cts.Token);
            // A null text means the fetch failed; the controller's error is shown, or a generic
            // message when that is also null.
            if (text is null)
            {
                MessageBox.Show(this, error ?? "Er is een onverwachte fout opgetreden.",
                    BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            using var changelog = new ChangelogForm(text);
            changelog.ShowDialog(this);
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            if (!IsDisposed) SetBusy(false);
        }
    }

    private async Task DownloadAsync()
    {
        // Nothing happens unless the last result offers a download and no other action is running.
        if (_result is null || _result.Kind != UpdateKind.Download || _busy) return;

        SetBusy(true);
        SetButtons(false, false, false);
        _folderLink.Visible = false;
        SetProgress(0, marquee: false);
        _message.Text = "Downloaden wordt gestart...";

        // Progress<T> created here reports on the UI thread. With a known total, for example
        // 5,242,880 of 20,971,520 bytes, it gives 5242880*100/20971520 = 25%, with Math.Min
        // capping overshoot at 100; a total of 0 or less only updates the byte count.
        var progress = new Progress<(long Done, long Total)>(p =>
        {
            if (IsDisposed) return;
            if (p.Total > 0)
            {
                SetProgress((int)Math.Min(100, p.Done * 100 / p.Total), marquee: false);
                _message.Text = $"Bezig met downloaden: {FormatBytes(p.Done)} van {FormatBytes(p.Total)}";
            }
            else
            {
                _message.Text = $"Bezig met downloaden: {FormatBytes(p.Done)}";
            }
        });

        string path;
        try
        {
            path = await _controller.DownloadInstallerAsync(_result.DownloadUrl, progress, _cts.Token);
        }
        catch (OperationCanceledException)
        {
            // Cancellation means the form is closing, so the UI is not updated.
            return;
        }
        catch (Exception ex) when (ex is InvalidDataException or HttpRequestException or IOException or UnauthorizedAccessException)
        {
            Log.Error("Update downloaden mislukt", ex);
            if (!IsDisposed)
            {
                SetIcon(UpdateIcon.Error);
                _message.Text = $"Het downloaden of starten van het installatieprogramma is mislukt:\n{ex.Message}";
                SetProgress(0, marquee: false);
                SetButtons(download: true, changelog: true, settings: false);
                SetBusy(false);
            }
            return;
        }
        if (IsDisposed) return;

        SetProgress(100, marquee: false);
        // Busy is cleared before the question, so the buttons work again if the user declines.
        SetBusy(false);
        DialogResult answer = MessageBox.Show(this,
            "De update is gedownload. Wil je het installatieprogramma nu starten?\n\n" +
            "Mail Checker wordt daarbij afgesloten en na de installatie opnieuw gestart.",
            BuildInfo.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        // The form may have closed while the message box was open.
        if (IsDisposed) return;

        // When declined, the downloaded file's path is shown as a link that reveals it in
        // Explorer.
        if (answer != DialogResult.Yes)
        {
            SetIcon(UpdateIcon.CheckMark);
            _message.Text = "Het installatieprogramma is niet gestart. Je vindt het hier (klik om de map te openen):";
            _folderLink.Text = path;
            _folderLink.Tag = path;
            _folderLink.Visible = true;
            SetButtons(false, false, false);
            return;
        }

        try
        {
            // Runs the installer through the shell with fixed command-line arguments.
            Process.Start(new ProcessStartInfo(path, "/LANG=dutch /UPDATE=1")
                { UseShellExecute = true });
        }
        catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            Log.Error("Installatieprogramma starten mislukt", ex);
            SetIcon(UpdateIcon.Error);
            _message.Text = $"Het downloaden of starten van het installatieprogramma is mislukt:\n{ex.Message}";
            SetButtons(download: true, changelog: true, settings: false);
            return;
        }

        // The message stays visible for 1.5 seconds before the form closes itself.
        _message.Text = "Downloaden voltooid. Het installatieprogramma wordt gestart...";
        SetIcon(UpdateIcon.None);
        await Task.Delay(1500);
        if (!IsDisposed) Close();
    }

    /// <summary>
    /// Opens Explorer with the file selected; the path is quoted so spaces survive, and launch
    /// failures are only logged.
    /// </summary>
    private static void RevealFile(string path)
    {
        try
        {
            Process.Start(new ProcessStartInfo("explorer.exe", $"/select,\"{path}\"")
                { UseShellExecute = true });
        }
        catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            Log.Error("Map openen mislukt", ex);
        }
    }

    /// <summary>
    /// From 1 MiB (1L &lt;&lt; 20 = 1,048,576) upward it shows one decimal in MB, e.g. 1,572,864 →
    /// 1.5 MB with the current culture's separator. Below that it shows whole kB, at least 1, e.g.
    /// 500 → 1 kB and 10,240 → 10 kB.
    /// </summary>
    private static string FormatBytes(long bytes)
        => bytes >= 1L << 20 ? (bytes / 1048576.0).ToString("0.0") + " MB" : Math.Max(1, bytes / 1024) + " kB";

    /// <summary>
    /// Also disposes the token source and the last status bitmap, both created and owned by this
    /// form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _cts.Dispose();
            _statusIcon.Image?.Dispose();
        }
        base.Dispose(disposing);
    }
}
