/*
 * Prompts for one line of text, and can only be opened through the static Ask. Ask shows the
 * dialog modally over its owner and returns the trimmed text. It returns null when the dialog is
 * cancelled or the text is empty or only whitespace. Both buttons close the dialog through their
 * DialogResult, and Enter and Escape trigger them.
 */
namespace MailChecker.Forms;

/// <summary>Eenvoudige één-regel-input.</summary>
internal sealed class PromptForm : Form
{
    private readonly TextBox _text = new() { Width = 340 };

    /// <summary>
    /// Because the constructor is private, every caller goes through Ask.
    /// </summary>
    private PromptForm(string title, string label, string defaultText)
    {
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScaleDimensions = new SizeF(96, 96);
        Text = title;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Padding = new Padding(12);

        _text.Text = defaultText;

        var ok = new Button
        {
            Text = "OK", AutoSize = true, MinimumSize = new Size(90, 28), DialogResult = DialogResult.OK,
        };
        var cancel = new Button
        {
            Text = "Annuleren", AutoSize = true, MinimumSize = new Size(90, 28), DialogResult = DialogResult.Cancel,
        };

        // The panel is as wide as the text box, so the right-to-left flow puts the buttons against
        // its right edge.
        var buttons = new FlowLayoutPanel
        {
            AutoSize = true,
            FlowDirection = FlowDirection.RightToLeft,
            Width = 340,
            Margin = new Padding(0, 12, 0, 0),
        };
        buttons.Controls.Add(cancel);
        buttons.Controls.Add(ok);

        var layout = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoSize = true,
            Dock = DockStyle.Fill,
        };
        layout.Controls.Add(new Label { Text = label, AutoSize = true, MaximumSize = new Size(340, 0) });
        layout.Controls.Add(_text);
        layout.Controls.Add(buttons);
        Controls.Add(layout);

        AcceptButton = ok;
        CancelButton = cancel;
    }

    public static string? Ask(IWin32Window owner, string title, string label, string defaultText)
    {
        // The dialog is disposed at the end of Ask, after its text has been read.
        using var dlg = new PromptForm(title, label, defaultText);
        if (dlg.ShowDialog(owner) != DialogResult.OK) return null;
        var value = dlg._text.Text.Trim();
        // For example, "  abc " returns "abc", while "   " trims to length 0 and returns null, the
        // same as cancelling.
        return value.Length == 0 ? null : value;
    }
}
