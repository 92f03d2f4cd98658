/*
 * Edits a user-made skin. A categorized PropertyGrid on the left is bound directly to the skin
 * object, and a preview canvas on the right shows sample data. Buttons pick a window background, a
 * notification background or a sound, and each picked file is copied into the skin folder under a
 * fixed name. Every grid edit or pick marks the form dirty, reloads the image set when an image
 * file name changed, and redraws the preview. The skin definition itself is written only by Save,
 * which also reloads the running skin when the edited folder is the active one. Closing with
 * unsaved changes asks first.
 */
using System.ComponentModel;
using MailChecker.Core.Skins;
using MailChecker.Core.Util;
using MailChecker.Native;
using MailChecker.Skinning;

namespace MailChecker.Forms;

/// <summary>Editor voor het uiterlijk van de eigen skin.</summary>
/// <remarks>
/// Een PropertyGrid voor alle getallen, en een knop per afbeelding. De
/// afbeeldingen worden bij het kiezen direct naar de skin-map gekopieerd,
/// zodat er geen losse verwijzingen naar hun oude plek achterblijven.
/// </remarks>
internal sealed class SkinEditorForm : Form
{
    private readonly AppController _controller;
    private readonly SkinDefinition _skin;
    /// <summary>
    /// The image set the preview draws with. ReloadAssets replaces and disposes it, and Dispose
    /// frees it with the form.
    /// </summary>
    private SkinAssets _assets;
    private readonly SkinCanvas _preview = new();
    private readonly PropertyGrid _grid = new();
    private readonly Panel _previewHost = new();
    /// <summary>
    /// Set by any grid edit or file pick and cleared only by a successful save. OnFormClosing reads
    /// it to decide whether to ask.
    /// </summary>
    private bool _dirty;
    /// <summary>
    /// File names that _assets was loaded from. After a grid edit they are compared with the skin
    /// to tell whether the images must be loaded again.
    /// </summary>
    private string _loadedBackground = "";
    private string _loadedToadBackground = "";

    public SkinEditorForm(AppController controller, SkinDefinition skin)
    {
        // Only user skins can be edited. The check runs before anything is loaded or built.
        if (skin.IsBuiltIn)
        {
            throw new ArgumentException("Een meegeleverde skin kan niet bewerkt worden; maak eerst een kopie.", nameof(skin));
        }

        _controller = controller;
        _skin = skin;
        // The loaded names are recorded straight away, so the first grid edit does not trigger a
        // needless reload.
        _assets = SkinAssets.Load(_skin);
        _loadedBackground = _skin.BackgroundFile;
        _loadedToadBackground = _skin.Toad.BackgroundFile;

        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScaleDimensions = new SizeF(96f, 96f);
        Text = $"Skin-editor - {skin.Name}";
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        ClientSize = new Size(1080, 640);
        MinimumSize = new Size(900, 520);
        Icon = TrayIconFactory.LoadAppIcon(SystemInformation.SmallIconSize.Width);
        Font = UiKit.BaseFont;

        ModernColorEditor.Register();
        BuildLayout();
        RefreshPreview();
    }

    private void BuildLayout()
    {
        _grid.Dock = DockStyle.Fill;
        _grid.PropertySort = PropertySort.Categorized;
        _grid.ToolbarVisible = false;
        _grid.HelpVisible = true;
        // The grid edits the skin object in place, so the preview, the file pickers and Save all
        // see the same changes without copying.
        _grid.SelectedObject = _skin;
        // Every accepted grid edit marks the form dirty, reloads images only if a background file
        // name changed, and then redraws the preview.
        _grid.PropertyValueChanged += (_, _) =>
        {
            _dirty = true;
            ReloadAssetsIfNeeded();
            RefreshPreview();
        };

        _previewHost.Dock = DockStyle.Fill;
        _previewHost.AutoScroll = true;
        _previewHost.BackColor = SystemColors.AppWorkspace;
        _previewHost.Controls.Add(_preview);
        // The canvas sits in an auto-scrolling host at a 12-pixel offset, so a skin larger than
        // the visible area can still be scrolled into view.
        _preview.Location = new Point(12, 12);

        var bgButton = MakeButton("Achtergrond kiezen...", (_, _) => PickImage(toad: false));
        var toadButton = MakeButton("Achtergrond van de melding kiezen...", (_, _) => PickImage(toad: true));
        var soundButton = MakeButton("Geluid kiezen...", (_, _) => PickSound());
        // Plays whatever sound file the skin points to at that moment, including one picked but
        // not yet saved.
        var playButton = MakeButton("Geluid afspelen", (_, _) => SoundService.Play(_skin.FilePath(_skin.SoundFile)));
        var testButton = MakeButton("Melding bekijken", (_, _) => ShowToadPreview());

        var fileButtons = new FlowLayoutPanel
        {
            Dock = DockStyle.Fill,
            AutoSize = true,
            FlowDirection = FlowDirection.LeftToRight,
            WrapContents = true
        };
        fileButtons.Controls.AddRange([bgButton, toadButton, soundButton, playButton, testButton]);

        var previewPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 3 };
        previewPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
        previewPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        previewPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        previewPanel.Controls.Add(_previewHost, 0, 0);
        previewPanel.Controls.Add(new Label
        {
            Text = "Het voorbeeld toont voorbeeldgegevens en past zich direct aan. "
                 + "Wijzigingen worden pas bewaard met Opslaan.",
            AutoSize = true,
            MaximumSize = new Size(560, 0),
            Margin = new Padding(3, 6, 3, 3)
        }, 0, 1);
        previewPanel.Controls.Add(fileButtons, 0, 2);

        var split = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1 };
        // The grid gets a fixed 430-pixel column, and the preview takes the rest of the width.
        split.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 430f));
        split.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        split.Controls.Add(_grid, 0, 0);
        split.Controls.Add(previewPanel, 1, 0);

        var saveButton = MakeButton("Opslaan", (_, _) => SaveSkin());
        var closeButton = MakeButton("Sluiten", (_, _) => Close());
        var bottom = new FlowLayoutPanel
        {
            Dock = DockStyle.Bottom,
            FlowDirection = FlowDirection.RightToLeft,
            AutoSize = true,
            Padding = new Padding(8)
        };
        // With right-to-left flow the first-added button sits at the far right, so Close ends up
        // to the right of Save.
        bottom.Controls.Add(closeButton);
        bottom.Controls.Add(saveButton);

        Controls.Add(split);
        Controls.Add(bottom);
        // Docking is laid out from the back of the z-order forward. Bringing the fill panel to the
        // front makes it take only the space left after the bottom bar docks.
        split.BringToFront();
        // Escape triggers Close, which goes through OnFormClosing and its unsaved-changes prompt.
        CancelButton = closeButton;
    }

    private static Button MakeButton(string text, EventHandler click)
    {
        var button = new Button
        {
            Text = text,
            AutoSize = true,
            MinimumSize = new Size(90, 28),
            Margin = new Padding(3, 3, 6, 3)
        };
        button.Click += click;
        return button;
    }

    private void ReloadAssetsIfNeeded()
    {
        // Only a changed background file name needs new images. Other properties just redraw with
        // the current set.
        if (_loadedBackground != _skin.BackgroundFile || _loadedToadBackground != _skin.Toad.BackgroundFile)
        {
            ReloadAssets();
        }
    }

    private void ReloadAssets()
    {
        // The new set is loaded before the old one is disposed. If loading throws, the preview
        // keeps its current images.
        var old = _assets;
        _assets = SkinAssets.Load(_skin);
        old.Dispose();
        _loadedBackground = _skin.BackgroundFile;
        _loadedToadBackground = _skin.Toad.BackgroundFile;
    }

    private void RefreshPreview()
    {
        _preview.Skin = _skin;
        _preview.Assets = _assets;
        // The preview always shows sample mail state, not the user's real mailbox.
        _preview.State = MailState.Sample();
        // Resizing the canvas to the size it wants lets the scrolling host show scrollbars when
        // the skin is larger than the panel.
        _preview.Size = _preview.DesiredSize;
        _preview.Invalidate();
    }

    private void ShowToadPreview()
    {
        // Classic mode puts the whole message in the title and leaves the body empty. Other modes
        // use a short title and a two-line sample body.
        var classic = _skin.Toad.Mode == ToadMode.Classic;
        var title = classic ? "Je hebt 2 nieuwe berichten ontvangen." : "Nieuwe berichten";
        var text = classic ? "" : "Je hebt 2 nieuwe berichten ontvangen.\nLaatste: bob - Voorbeeld van een melding";
        // The open action does nothing, so clicking the preview notification only closes it. It
        // gets its own images: the editor disposes its set on a new pick and when it closes.
        var form = new ToadForm(_skin, SkinAssets.Load(_skin), title, text, open: () => { });
        // The preview is shown modeless, so it disposes itself when closed, and its Dispose also
        // frees the image set loaded for it here.
        form.FormClosed += (_, _) => form.Dispose();
        form.Show();
    }

    /// <summary>Kies een afbeelding en kopieer die in de skin-map.</summary>
    private void PickImage(bool toad)
    {
        using var dialog = new OpenFileDialog
        {
            Title = toad ? "Achtergrond van de melding kiezen..." : "Achtergrond kiezen...",
            Filter = "Afbeeldingen (*.png;*.jpg;*.jpeg;*.bmp;*.gif)|*.png;*.jpg;*.jpeg;*.bmp;*.gif",
            CheckFileExists = true
        };
        if (dialog.ShowDialog(this) != DialogResult.OK)
        {
            return;
        }

        // Lower-casing lets ".PNG" match the allowed list. The extension is also kept for the
        // fixed target name, so a picked "photo.JPG" is stored as "background.jpg".
        var extension = Path.GetExtension(dialog.FileName).ToLowerInvariant();
        // The extension is checked against the loader's own list, not only against the dialog
        // filter.
        if (!SkinLoader.ImageExtensions.Contains(extension))
        {
            MessageBox.Show(this, "Dit bestandstype wordt niet ondersteund.", BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // Fixed target names mean a new pick of the same kind and extension overwrites the earlier
        // file.
        var targetName = (toad ? "toad" : "background") + extension;
        if (!CopyIntoSkin(dialog.FileName, targetName))
        {
            return;
        }

        // The skin's file name is updated only after the copy succeeded, so a failed copy leaves
        // the skin pointing at its old file.
        if (toad)
        {
            _skin.Toad.BackgroundFile = targetName;
        }
        else
        {
            _skin.BackgroundFile = targetName;
            // De nieuwe achtergrond heeft vaak een ander formaat dan het
            // venster. Bied aan het venster erop af te stemmen.
            try
            {
                // Reading the bytes into memory first keeps the Bitmap from holding the copied
                // file open.
                using var stream = new MemoryStream(File.ReadAllBytes(_skin.FilePath(targetName)));
                using var bitmap = new Bitmap(stream);
                if (MessageBox.Show(
                        this,
                        $"De afbeelding is {bitmap.Width} x {bitmap.Height} pixels. "
                            + "Wil je de venstergrootte van de skin daarop afstemmen?",
                        BuildInfo.AppName,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The window size is clamped to 200–1200 by 120–900. For example, a 1600 × 100
                    // image gives 1200 × 120.
                    _skin.WindowWidth = Math.Clamp(bitmap.Width, 200, 1200);
                    _skin.WindowHeight = Math.Clamp(bitmap.Height, 120, 900);
                }
            }
            catch (Exception ex) when (ex is ArgumentException or IOException)
            {
                // De afbeelding kon niet gelezen worden; de afmetingen blijven
                // zoals ze zijn.
            }
        }

        // Images are reloaded even when the file name is unchanged, because a new file may have
        // replaced the old one under the same name. The grid refresh shows the new file name and
        // any new window size.
        _dirty = true;
        ReloadAssets();
        _grid.Refresh();
        RefreshPreview();
    }

    private void PickSound()
    {
        using var dialog = new OpenFileDialog
        {
            Title = "Geluid kiezen...",
            Filter = "Geluid (*.wav;*.mp3)|*.wav;*.mp3",
            CheckFileExists = true
        };
        if (dialog.ShowDialog(this) != DialogResult.OK)
        {
            return;
        }

        var extension = Path.GetExtension(dialog.FileName).ToLowerInvariant();
        if (!SkinLoader.SoundExtensions.Contains(extension))
        {
            MessageBox.Show(this, "Dit bestandstype wordt niet ondersteund.", BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // The sound is always stored as "newmsg" plus the picked extension, so "alert.WAV" becomes
        // "newmsg.wav".
        var targetName = "newmsg" + extension;
        if (!CopyIntoSkin(dialog.FileName, targetName))
        {
            return;
        }

        _skin.SoundFile = targetName;
        _dirty = true;
        _grid.Refresh();
        // Plays the new sound right away so the choice can be heard.
        SoundService.Play(_skin.FilePath(targetName));
    }

    /// <summary>Kopieer een bestand naar de skin-map, met een verstandige grootte-eis.</summary>
    private bool CopyIntoSkin(string source, string targetName)
    {
        try
        {
            var target = _skin.FilePath(targetName);
            // Picking the file that is already in the skin folder skips the copy and simply
            // succeeds. The paths are compared without regard to case, as Windows does.
            if (!string.Equals(Path.GetFullPath(source), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
            {
                // The limit is 8 × 1024 × 1024 = 8,388,608 bytes. It is checked only when a copy
                // is actually needed.
                if (new FileInfo(source).Length > 8L * 1024 * 1024)
                {
                    MessageBox.Show(this, "Het bestand is te groot (maximaal 8 MB).", BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }

                File.Copy(source, target, overwrite: true);
            }

            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Log.Error("Bestand in de skin zetten mislukt", ex);
            MessageBox.Show(this, ex.Message, BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }
    }

    /// <summary>Sla de skin op. Geeft <c>true</c> als het gelukt is.</summary>
    private bool SaveSkin()
    {
        // Save needs a non-blank name and an existing background file. Either failure shows a
        // warning and returns false without writing anything.
        if (string.IsNullOrWhiteSpace(_skin.Name))
        {
            MessageBox.Show(this, "Geef de skin een naam.", BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        if (!File.Exists(_skin.FilePath(_skin.BackgroundFile)))
        {
            MessageBox.Show(this, "De achtergrondafbeelding van de skin ontbreekt. Kies een afbeelding.", BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        try
        {
            _controller.Skins.Save(_skin);
            _dirty = false;
            // The folder's last path segment is compared with the active skin name. For example, a
            // folder ending in "\Blue\" is trimmed to "Blue", and only a match makes the
            // controller reload the skin.
            if (string.Equals(Path.GetFileName(_skin.FolderPath.TrimEnd('\\', '/')), _controller.Settings.SkinName, StringComparison.OrdinalIgnoreCase))
            {
                _controller.ReloadSkin();
            }

            // The title is refreshed because the name may have been changed in the grid.
            Text = $"Skin-editor - {_skin.Name}";
            return true;
        }
        catch (Exception ex) when (ex is SkinException or IOException or UnauthorizedAccessException)
        {
            Log.Error("Skin opslaan mislukt", ex);
            MessageBox.Show(this, ex.Message, BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        if (_dirty)
        {
            var result = MessageBox.Show(
                this,
                "Wil je de wijzigingen in deze skin opslaan?",
                BuildInfo.AppName,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question);
            // Cancel keeps the form open. Yes also keeps it open when the save fails, so no edits
            // are lost. No closes without saving.
            if (result == DialogResult.Cancel || (result == DialogResult.Yes && !SaveSkin()))
            {
                e.Cancel = true;
                return;
            }
        }

        base.OnFormClosing(e);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Frees the editor's own image set. Each notification preview holds a separate set of
            // its own.
            _assets.Dispose();
        }

        base.Dispose(disposing);
    }
}
