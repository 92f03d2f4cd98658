/*
 * Shows a modal dialog that takes a pairing code and passes it to the controller's PairAsync. The
 * OK button has no DialogResult, so clicking it or pressing Enter only runs OnPairClicked and
 * leaves the dialog open while the request is pending. A successful result shows a confirmation
 * and closes the dialog with OK. A failed result or an exception writes a message into the inline
 * error label and unlocks the input for another try. Cancel closes the dialog through its own
 * DialogResult.
 */
using MailChecker.Core.Protocol;
using MailChecker.Native;

namespace MailChecker.Forms;

/// <summary>Modal koppel-popup (code + resultaattekst).</summary>
internal sealed class PairForm : Form
{
    private readonly AppController _controller;
    /// <summary>
    /// Typed input is uppercased and capped at 12 characters, so PairAsync receives the code in
    /// uppercase.
    /// </summary>
    private readonly TextBox _code = new()
    {
        CharacterCasing = CharacterCasing.Upper,
        MaxLength = 12,
        Width = 160,
    };
    /// <summary>
    /// A zero height in MaximumSize means only the width is capped, so long messages wrap at 420 px
    /// and the label grows downwards.
    /// </summary>
    private readonly Label _error = new()
    {
        AutoSize = true,
        ForeColor = Color.FromArgb(180, 0, 0),
        MaximumSize = new Size(420, 0),
        Margin = new Padding(3, 6, 3, 3),
    };
    /// <summary>
    /// With no DialogResult set, the dialog closes only in OnPairClicked after a successful
    /// pairing.
    /// </summary>
    private readonly Button _ok = new()
    {
        Text = "Koppelen",
        AutoSize = true,
        MinimumSize = new Size(90, 28),
    };
    /// <summary>
    /// SetBusy never disables this button, so the dialog can still be closed while pairing is
    /// pending.
    /// </summary>
    private readonly Button _cancel = new()
    {
        Text = "Annuleren",
        AutoSize = true,
        MinimumSize = new Size(90, 28),
        DialogResult = DialogResult.Cancel,
    };

    public PairForm(AppController controller)
    {
        _controller = controller;

        // Sizes are written for 96 DPI and scaled up on higher-DPI screens.
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScaleDimensions = new SizeF(96, 96);
        Text = "Mail Checker koppelen";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        Icon = TrayIconFactory.LoadAppIcon(SystemInformation.SmallIconSize.Width);
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Padding = new Padding(12);

        var intro = new Label
        {
            Text = "Mail Checker moet gekoppeld worden aan je account op Example Hub. " +
                   "Maak op de website een koppelcode aan (bij je Mail instellingen) en voer die hier in. " +
                   "De code is 10 minuten geldig en kan één keer gebruikt worden.",
            AutoSize = true,
            MaximumSize = new Size(420, 0),
            Margin = new Padding(3, 3, 3, 10),
        };
        var codeLabel = new Label
        {
            Text = "Koppelcode:",
            AutoSize = true,
            Margin = new Padding(3, 3, 3, 3),
        };
        var link = new LinkLabel
        {
            Text = "Koppelcode aanmaken op de website",
            AutoSize = true,
            Margin = new Padding(3, 10, 3, 3),
        };
        link.LinkClicked += (_, _) => UrlHelper.Open(BuildInfo.MailSettingsUrl);

        var buttons = new FlowLayoutPanel
        {
            AutoSize = true,
            FlowDirection = FlowDirection.RightToLeft,
            Dock = DockStyle.Top,
            Margin = new Padding(0, 14, 0, 0),
        };
        buttons.Controls.Add(_cancel);
        buttons.Controls.Add(_ok);

        var column = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoSize = true,
            Dock = DockStyle.Fill,
        };
        column.Controls.AddRange(new Control[] { intro, codeLabel, _code, _error, link, buttons });
        buttons.Width = 420; // zodat de knopreeks naar rechts wordt uitgelijnd
        Controls.Add(column);

        AcceptButton = _ok;
        CancelButton = _cancel;

        _ok.Click += OnPairClicked;
    }

    /// <summary>
    /// Only the OK button and the code box are locked; the wait cursor shows that work is pending.
    /// </summary>
    private void SetBusy(bool busy)
    {
        _ok.Enabled = !busy;
        _code.Enabled = !busy;
        UseWaitCursor = busy;
    }

    /// <summary>
    /// The handler is async void, so every exception must be caught here. After the await, the code
    /// resumes on the UI thread and updates the controls directly.
    /// </summary>
    private async void OnPairClicked(object? sender, EventArgs e)
    {
        _error.Text = "";
        SetBusy(true);
        try
        {
            var result = await _controller.PairAsync(_code.Text);
            if (result.IsOk)
            {
                MessageBox.Show(this,
                    $"Mail Checker is gekoppeld aan je account ({result.UserName}).",
                    BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Setting DialogResult marks the modal result. The return skips re-enabling
                // controls on a form that is closing.
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            // CRLF line breaks in the server message become plain LF before display.
            _error.Text = result.Message.Replace("\r\n", "\n");
        }
        catch (Exception ex)
        {
            Core.Util.Log.Error("Koppelen mislukt", ex);
            _error.Text = "Er is een onverwachte fout opgetreden.";
        }

        // The form may have been disposed while the request was pending, for example after Cancel;
        // this check keeps the code from touching disposed controls.
        if (!IsDisposed)
        {
            SetBusy(false);
            _code.Focus();
            // Selecting the whole code lets the next keystroke replace a rejected code.
            _code.SelectAll();
        }
    }
}
