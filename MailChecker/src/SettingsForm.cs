using MailChecker.Core.Settings;
using MailChecker.Core.Skins;
using MailChecker.Core.Util;
using Microsoft.Win32;

namespace MailChecker.Forms;

/// <summary>
/// Het instellingenvenster: links de onderdelen, rechts per onderdeel een pagina. OK slaat alles
/// op en past het direct toe; Annuleren laat de instellingen zoals ze waren. Koppelen en de
/// acties op skins gebeuren direct.
/// </summary>
internal sealed class SettingsForm : Form
{
    /// <summary>The current user's programs that Windows starts at sign-in.</summary>
    internal const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

    private readonly AppController _controller;
    private readonly IAppActions _actions;
    private readonly AppSettings _draft;
    private readonly NavigationList _navigation = new();
    private readonly Panel _pages = new() { Dock = DockStyle.Fill, BackColor = SystemColors.Window, Padding = new Padding(20, 16, 20, 8) };

    private readonly Label _linkStatus = new() { AutoSize = true, Margin = new Padding(0, 12, 0, 8), UseMnemonic = false };
    private readonly Button _pair = UiKit.MakeButton("");
    private readonly Button _unpair = UiKit.MakeButton(UiText.Unpair);

    private readonly CheckBox _notify = Check(UiText.NotifyEnabled);
    private readonly RadioButton _asToad = new() { Text = UiText.NotifyAsToad, AutoSize = true, Margin = new Padding(20, 2, 0, 2) };
    private readonly RadioButton _asBalloon = new() { Text = UiText.NotifyAsBalloon, AutoSize = true, Margin = new Padding(20, 2, 0, 2) };
    private readonly CheckBox _sound = Check(UiText.NotifySound);
    private readonly ComboBox _interval = new() { DropDownStyle = ComboBoxStyle.DropDownList, Width = 60 };

    private readonly ListBox _skinList = new() { Width = 240, Height = 150, FormattingEnabled = true, IntegralHeight = false };
    private readonly Label _skinInfo = new() { AutoSize = true, MaximumSize = new Size(440, 0), UseMnemonic = false, Margin = new Padding(0, 8, 0, 8) };
    private readonly Button _skinEdit = UiKit.MakeButton(UiText.SkinEdit);
    private readonly Button _skinExport = UiKit.MakeButton(UiText.SkinExport);
    private readonly Button _skinDelete = UiKit.MakeButton(UiText.SkinDelete);

    private readonly CheckBox _startWithWindows = Check(UiText.StartWithWindows);
    private readonly CheckBox _startHidden = Check(UiText.StartHidden);
    private readonly CheckBox _checkOnStart = Check(UiText.CheckOnStart);
    private readonly CheckBox _minimizeToTray = Check(UiText.MinimizeToTray);
    private readonly CheckBox _closeToTray = Check(UiText.CloseToTray);

    private readonly CheckBox _updatesOnStartup = Check(UiText.UpdatesOnStartup);
    private readonly CheckBox _beta = Check(UiText.UpdatesBeta);
    private readonly CheckBox _alpha = Check(UiText.UpdatesAlpha);
    private readonly Control _unstable = UiKit.WarningRow(UiText.UpdatesUnstableWarning, 420);
    private readonly CheckBox _whatsNew = Check(UiText.UpdatesWhatsNew);

    public SettingsForm(AppController controller, IAppActions actions)
    {
        _controller = controller;
        _actions = actions;
        // All pages edit this copy. The live settings change only in Accept through ApplySettings,
        // so Cancel discards every change. Pairing and the skin file actions are the exception and
        // act at once.
        _draft = controller.Settings.Clone();

        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScaleDimensions = new SizeF(96f, 96f);
        Font = UiKit.BaseFont;
        Text = UiText.SettingsTitle;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(800, 470);
        Icon = Native.TrayIconFactory.LoadAppIcon(SystemInformation.SmallIconSize.Width);

        AddPage(UiText.TabLink, UiText.SettingsHeaderLink, BuildLinkPage());
        AddPage(UiText.TabNotifications, UiText.SettingsHeaderNotify, BuildNotifyPage());
        AddPage(UiText.TabSkin, UiText.SettingsHeaderSkin, BuildSkinPage());
        AddPage(UiText.TabStartup, UiText.SettingsHeaderStartup, BuildStartupPage());
        AddPage(UiText.TabUpdates, UiText.SettingsHeaderUpdates, BuildUpdatesPage());
        _navigation.Dock = DockStyle.Left;
        _navigation.Width = 190;
        // AddPage adds a page and its navigation item together, so index i in both refers to the
        // same page.
        _navigation.SelectedIndexChanged += (_, _) =>
        {
            for (var i = 0; i < _pages.Controls.Count; i++)
                _pages.Controls[i].Visible = i == _navigation.SelectedIndex;
        };

        var ok = UiKit.MakeButton(UiText.Ok);
        ok.Click += (_, _) => Accept();
        // Only Cancel carries a DialogResult. OK has none, so its click runs Accept, which sets
        // the result and closes.
        var cancel = UiKit.MakeButton(UiText.Cancel, DialogResult.Cancel);
        var buttons = UiKit.ButtonRow(cancel, ok);
        buttons.Dock = DockStyle.Bottom;
        buttons.Padding = new Padding(10, 8, 10, 10);

        // Docking lays out the last added control first: the button row takes the bottom, then the
        // navigation the left, and the page panel fills what is left, so the fill panel must be
        // added first.
        Controls.Add(_pages);
        Controls.Add(_navigation);
        Controls.Add(buttons);
        AcceptButton = ok;
        CancelButton = cancel;
        // Set after the handler is attached, so the first page becomes visible; every page starts
        // hidden.
        _navigation.SelectedIndex = 0;
    }

    private static CheckBox Check(string text) => new() { Text = text, AutoSize = true, Margin = new Padding(0, 3, 0, 3) };

    private static Label Explain(string text) =>
        new() { Text = text, AutoSize = true, MaximumSize = new Size(460, 0), Margin = new Padding(0, 0, 0, 12) };

    private void AddPage(string tab, string header, Control[] controls)
    {
        // Hidden until the navigation selects it.
        var page = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, Visible = false };
        page.Controls.Add(new Label
        {
            Text = header,
            AutoSize = true,
            Font = new Font(UiKit.BaseFont.FontFamily, 13f),
            Margin = new Padding(0, 0, 0, 12),
        });
        page.Controls.AddRange(controls);
        _pages.Controls.Add(page);
        _navigation.Items.Add(tab);
    }

    private static FlowLayoutPanel Row(params Control[] controls)
    {
        var row = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0, 4, 0, 4) };
        row.Controls.AddRange(controls);
        return row;
    }

    // ----- Pagina's ---------------------------------------------------------------------

    private Control[] BuildLinkPage()
    {
        _pair.Margin = Padding.Empty;
        // Pairing changes the live settings directly, so the status is read again from the
        // controller, not from the draft.
        _pair.Click += (_, _) =>
        {
            _actions.OpenPairDialog();
            ShowLink();
        };
        _unpair.Click += async (_, _) =>
        {
            if (MessageBox.Show(this, UiText.UnpairConfirm, BuildInfo.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // Disabled while unpairing so a second click can't start another call; ShowLink
            // enables it again.
            _unpair.Enabled = false;
            await _controller.UnpairAsync();
            // The form may have been closed while the unpair call was running.
            if (!IsDisposed)
                ShowLink();
        };
        ShowLink();
        return new Control[] { Explain(UiText.LinkExplanation), _linkStatus, Row(_pair, _unpair) };
    }

    private void ShowLink()
    {
        var settings = _controller.Settings;
        _linkStatus.Text = settings.IsLinked ? string.Format(UiText.LinkedAs, settings.UserName, settings.DeviceName) : UiText.NotLinked;
        _pair.Text = settings.IsLinked ? UiText.PairAgainButtonDots : UiText.PairButtonDots;
        _unpair.Visible = settings.IsLinked;
        _unpair.Enabled = true;
    }

    private Control[] BuildNotifyPage()
    {
        _notify.Checked = _draft.NotificationsEnabled;
        _asToad.Checked = _draft.NotificationType == NotificationKind.Toad;
        _asBalloon.Checked = _draft.NotificationType == NotificationKind.Balloon;
        _sound.Checked = _draft.SoundEnabled;
        foreach (var minutes in AppSettings.AllowedIntervals)
            _interval.Items.Add(minutes);
        // Matched by value against the boxed list items. A stored interval that is not in
        // AllowedIntervals leaves nothing selected, and Accept then keeps the stored value.
        _interval.SelectedItem = _draft.CheckIntervalMinutes;
        _notify.CheckedChanged += (_, _) => _asToad.Enabled = _asBalloon.Enabled = _notify.Checked;
        // Sets the initial state; the handler above only reacts to later changes.
        _asToad.Enabled = _asBalloon.Enabled = _notify.Checked;

        var preview = UiKit.MakeButton(UiText.NotifyPreview);
        preview.Margin = new Padding(0, 12, 0, 0);
        // Uses the unsaved radio choice, so the preview matches what OK would store.
        preview.Click += (_, _) => _actions.ShowSampleNotification(_asBalloon.Checked ? NotificationKind.Balloon : NotificationKind.Toad);
        var every = new Label { Text = UiText.CheckEvery, AutoSize = true, Margin = new Padding(0, 6, 6, 0) };
        var minutesLabel = new Label { Text = UiText.Minutes, AutoSize = true, Margin = new Padding(6, 6, 0, 0) };
        return new Control[] { Explain(UiText.NotifyExplanation), _notify, _asToad, _asBalloon, _sound, Row(every, _interval, minutesLabel), preview };
    }

    private Control[] BuildSkinPage()
    {
        _skinList.Format += (_, e) =>
        {
            // Only the displayed text changes. The items stay SkinInfo objects, which SelectedSkin
            // relies on.
            if (e.ListItem is SkinInfo info)
                e.Value = info.IsBuiltIn ? info.Name : info.Name + UiText.SkinOwnSuffix;
        };
        _skinList.SelectedIndexChanged += (_, _) => ShowSkin();
        _skinEdit.Click += (_, _) => EditSkin();
        _skinExport.Click += (_, _) => ExportSkin();
        _skinDelete.Click += (_, _) => DeleteSkin();
        var import = UiKit.MakeButton(UiText.SkinImport);
        import.Click += (_, _) => ImportSkin();
        _skinEdit.Margin = Padding.Empty;
        FillSkins(_draft.SkinName);
        return new Control[] { _skinList, _skinInfo, Row(_skinEdit, import, _skinExport, _skinDelete) };
    }

    private SkinInfo? SelectedSkin => _skinList.SelectedItem as SkinInfo;

    /// <summary>Vult de lijst met skins en kiest die met de gegeven mapnaam.</summary>
    private void FillSkins(string key)
    {
        var skins = _controller.Skins.List();
        _skinList.Items.Clear();
        foreach (var info in skins)
            _skinList.Items.Add(info);
        // A user skin wins over a built-in one with the same folder name, as SkinStore.Load does.
        var chosen = skins.LastOrDefault(s => string.Equals(s.Key, key, StringComparison.OrdinalIgnoreCase)) ?? skins.FirstOrDefault();
        _skinList.SelectedItem = chosen;
        ShowSkin();
    }

    private void ShowSkin()
    {
        var info = SelectedSkin;
        // Edit and export need a selection; only user skins can be deleted.
        _skinEdit.Enabled = _skinExport.Enabled = info is not null;
        _skinDelete.Enabled = info is { IsBuiltIn: false };
        if (info is null)
        {
            _skinInfo.Text = "";
            return;
        }
        // Selecting a skin writes into the draft, so a different skin takes effect only on OK and
        // Cancel keeps the old one.
        _draft.SkinName = info.Key;
        try
        {
            var skin = SkinLoader.Load(info.Folder, info.IsBuiltIn);
            var lines = new List<string>();
            if (skin.Author.Length > 0)
                lines.Add(string.Format(UiText.SkinBy, skin.Author));
            if (skin.Description.Length > 0)
                lines.Add(skin.Description);
            // A blank line separates author and description from the note, and is added only when
            // either is present.
            if (lines.Count > 0)
                lines.Add("");
            lines.Add(UiText.SkinNote);
            lines.Add(ReadNote(info.Folder));
            _skinInfo.Text = string.Join(Environment.NewLine, lines);
        }
        catch (SkinException ex)
        {
            _skinInfo.Text = string.Format(UiText.SkinBroken, ex.Message);
            // A skin that fails to load can't be edited, but it can still be exported or, if it is
            // a user skin, deleted.
            _skinEdit.Enabled = false;
        }
    }

    private static string ReadNote(string folder)
    {
        var path = Path.Combine(folder, "note.txt");
        if (!File.Exists(path))
            return UiText.SkinNoNote;
        try
        {
            var note = File.ReadAllText(path).Trim();
            // A note of only whitespace counts as no note.
            return note.Length > 0 ? note : UiText.SkinNoNote;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return UiText.SkinNoteUnreadable;
        }
    }

    /// <summary>
    /// Opent de skin-editor. A built-in skin can't be overwritten, so a named copy in the user
    /// folder is made first and edited instead.
    /// </summary>
    private void EditSkin()
    {
        if (SelectedSkin is not { } info)
            return;
        try
        {
            var skin = SkinLoader.Load(info.Folder, info.IsBuiltIn);
            if (skin.IsBuiltIn)
            {
                var name = PromptForm.Ask(this, UiText.SkinCopyTitle, string.Format(UiText.SkinCopyPrompt, skin.Name), skin.Name + UiText.SkinCopySuffix);
                // Ask returns null when the prompt is cancelled, and then no copy is made.
                if (name is null)
                    return;
                skin = _controller.Skins.CreateCopy(skin, name);
                // Refilled at once so the new copy shows up and is selected, even if the editor is
                // then closed without saving.
                FillSkins(Path.GetFileName(skin.FolderPath));
            }
            using (var editor = new SkinEditorForm(_controller, skin))
                editor.ShowDialog(this);
            // Refilled after the editor closes because the skin's name may have been changed and
            // saved there.
            FillSkins(Path.GetFileName(skin.FolderPath));
        }
        catch (Exception ex) when (ex is SkinException or IOException or UnauthorizedAccessException)
        {
            Log.Error("Skin bewerken mislukt", ex);
            MessageBox.Show(this, ex.Message, BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    private void ImportSkin()
    {
        using var dialog = new OpenFileDialog { Title = UiText.SkinImportTitle, Filter = UiText.SkinFileFilter, CheckFileExists = true };
        if (dialog.ShowDialog(this) != DialogResult.OK)
            return;
        try
        {
            var skin = SkinPackage.Import(dialog.FileName, _controller.Skins);
            FillSkins(Path.GetFileName(skin.FolderPath));
        }
        catch (Exception ex) when (ex is SkinException or IOException or InvalidDataException or UnauthorizedAccessException)
        {
            Log.Error("Skin importeren mislukt", ex);
            MessageBox.Show(this, ex.Message, BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    private void ExportSkin()
    {
        if (SelectedSkin is not { } info)
            return;
        using var dialog = new SaveFileDialog
        {
            Title = UiText.SkinExportTitle,
            Filter = UiText.SkinFileFilter,
            FileName = info.Key + SkinPackage.Extension,
            OverwritePrompt = true,
        };
        if (dialog.ShowDialog(this) != DialogResult.OK)
            return;
        try
        {
            SkinPackage.Export(info.Folder, dialog.FileName);
            MessageBox.Show(this, string.Format(UiText.SkinExported, dialog.FileName), BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Log.Error("Skin exporteren mislukt", ex);
            MessageBox.Show(this, ex.Message, BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    private void DeleteSkin()
    {
        if (SelectedSkin is not { IsBuiltIn: false } info
            || MessageBox.Show(this, string.Format(UiText.SkinDeleteConfirm, info.Name), BuildInfo.AppName,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            return;
        try
        {
            _controller.Skins.Delete(info);
            // Reselects the saved active skin. If no skin has that folder name any more, FillSkins
            // falls back to the first skin in the list.
            FillSkins(_controller.Settings.SkinName);
        }
        catch (Exception ex) when (ex is SkinException or IOException or UnauthorizedAccessException)
        {
            Log.Error("Skin verwijderen mislukt", ex);
            MessageBox.Show(this, ex.Message, BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    private Control[] BuildStartupPage()
    {
        _startWithWindows.Checked = _draft.StartWithWindows;
        _startHidden.Checked = _draft.StartHidden;
        _checkOnStart.Checked = _draft.CheckOnStart;
        _minimizeToTray.Checked = _draft.MinimizeToTray;
        _closeToTray.Checked = _draft.CloseToTray;
        return new Control[] { Explain(UiText.StartupExplanation), _startWithWindows, _startHidden, _checkOnStart, _minimizeToTray, _closeToTray };
    }

    private Control[] BuildUpdatesPage()
    {
        _updatesOnStartup.Checked = _draft.CheckUpdatesOnStartup;
        _beta.Checked = _draft.UpdateBeta;
        _alpha.Checked = _draft.UpdateAlpha;
        _whatsNew.Checked = _draft.ShowWhatsNew;
        var channels = new GroupBox { Text = UiText.UpdatesChannelsGroup, Size = new Size(470, 120), Padding = new Padding(10), Margin = new Padding(0, 8, 0, 8) };
        var inner = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, Dock = DockStyle.Fill };
        inner.Controls.AddRange(new[] { _beta, _alpha, _unstable });
        channels.Controls.Add(inner);
        // The warning shows when either unstable channel is on; the call below sets its initial
        // state.
        void ShowWarning() => _unstable.Visible = _beta.Checked || _alpha.Checked;
        _beta.CheckedChanged += (_, _) => ShowWarning();
        _alpha.CheckedChanged += (_, _) => ShowWarning();
        ShowWarning();

        var checkNow = UiKit.MakeButton(UiText.UpdatesCheckNow);
        checkNow.Margin = new Padding(0, 12, 0, 0);
        checkNow.Click += (_, _) => _actions.OpenUpdates(null);
        return new Control[] { Explain(UiText.UpdatesExplanation), _updatesOnStartup, channels, _whatsNew, checkNow };
    }

    // ----- Opslaan ----------------------------------------------------------------------

    /// <summary>OK: de keuzes in de instellingen zetten, opslaan en direct toepassen.</summary>
    private void Accept()
    {
        _draft.NotificationsEnabled = _notify.Checked;
        _draft.NotificationType = _asBalloon.Checked ? NotificationKind.Balloon : NotificationKind.Toad;
        _draft.SoundEnabled = _sound.Checked;
        // Left unchanged when no interval is selected.
        if (_interval.SelectedItem is int minutes)
            _draft.CheckIntervalMinutes = minutes;
        _draft.StartHidden = _startHidden.Checked;
        _draft.CheckOnStart = _checkOnStart.Checked;
        _draft.MinimizeToTray = _minimizeToTray.Checked;
        _draft.CloseToTray = _closeToTray.Checked;
        _draft.CheckUpdatesOnStartup = _updatesOnStartup.Checked;
        _draft.UpdateBeta = _beta.Checked;
        _draft.UpdateAlpha = _alpha.Checked;
        _draft.ShowWhatsNew = _whatsNew.Checked;
        // Starts from the saved value and is switched only after the registry write succeeds, so
        // on failure the setting still describes the Run entry as it was.
        _draft.StartWithWindows = _controller.Settings.StartWithWindows;
        // The registry is touched only when the check box differs from the saved value.
        if (_startWithWindows.Checked != _draft.StartWithWindows)
        {
            try
            {
                SetAutoStart(_startWithWindows.Checked);
                _draft.StartWithWindows = _startWithWindows.Checked;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.Security.SecurityException)
            {
                Log.Error("Automatisch starten aanpassen mislukt", ex);
                MessageBox.Show(this, UiText.AutoStartFailed, BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        // Applied even when the autostart change failed, so the other choices still take effect.
        _controller.ApplySettings(_draft);
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>Zet het programma in de lijst die Windows bij het aanmelden start, of haalt het eruit.</summary>
    private static void SetAutoStart(bool enabled)
    {
        // Opens the key writable, creating it if needed, under the current user only.
        using var run = Registry.CurrentUser.CreateSubKey(RunKeyPath);
        if (enabled)
            run.SetValue(BuildInfo.AppName, "\"" + Application.ExecutablePath + "\"");
        else
            run.DeleteValue(BuildInfo.AppName, throwOnMissingValue: false);
    }
}
