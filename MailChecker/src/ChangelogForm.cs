/*
 * Shows a given changelog text in a resizable, read-only, word-wrapped text box with a button that
 * copies the text to the clipboard and a close button that cancels the dialog; UpdateForm opens it
 * modally.
 */
using System.Runtime.InteropServices;
using MailChecker.Native;

namespace MailChecker.Forms;

/// <summary>
/// Venster met de changelog uit het update-archief, in oplopende volgorde.
/// </summary>
internal sealed class ChangelogForm : Form
{
    public ChangelogForm(string text)
    {
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        Font = UiKit.BaseFont;

        Text = "Changelog";
        ShowInTaskbar = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        MinimumSize = new Size(420, 300);
        ClientSize = new Size(560, 400);
        Icon = TrayIconFactory.LoadAppIcon(SystemInformation.SmallIconSize.Width);

        // Line endings are first collapsed to LF and then all expanded to CRLF, so mixed input
        // such as "a\r\nb\nc" becomes "a\r\nb\r\nc" without doubled CRs, as a multiline TextBox
        // breaks lines on CRLF.
        var box = new TextBox
        {
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Vertical,
            Dock = DockStyle.Fill,
            Font = new Font("Consolas", 9.5f),
            Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n"),
            BackColor = SystemColors.Window,
            WordWrap = true,
        };

        var copy = UiKit.MakeButton("Kopiëren");
        copy.Click += (_, _) =>
        {
            // If Clipboard.SetText throws ExternalException, the error is swallowed and no
            // confirmation is shown.
            try
            {
                Clipboard.SetText(box.Text);
                MessageBox.Show(this, "De changelog is naar het klembord gekopieerd.",
                    BuildInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (ExternalException)
            {
            }
        };

        var close = UiKit.MakeButton("Sluiten", DialogResult.Cancel);
        FlowLayoutPanel buttons = UiKit.ButtonRow(close, copy);
        buttons.Dock = DockStyle.Bottom;
        buttons.Padding = new Padding(10, 8, 10, 10);
        buttons.Margin = Padding.Empty;

        Controls.Add(box);
        Controls.Add(buttons);
        // Docked controls are laid out in reverse z-order, so putting the Fill box in front lets
        // the bottom button row claim its strip first and the box fills the rest.
        box.BringToFront();
        CancelButton = close;
        // Puts the caret at the start with nothing selected.
        box.Select(0, 0);
    }
}
