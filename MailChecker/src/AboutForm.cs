namespace MailChecker.Forms;

/// <summary>Venster "Over Mail Checker": logo, versie, makers en licenties.</summary>
internal sealed class AboutForm : Form
{
    public AboutForm()
    {
        // string.Format puts the app name into the {0} of AboutTitle, giving "Over Mail Checker".
        UiKit.SetupDialog(this, string.Format(UiText.AboutTitle, BuildInfo.AppName));

        // Zoom scales the logo into the 64 by 64 box and keeps its aspect ratio.
        var logo = new PictureBox
        {
            Image = UiKit.LoadLogo(256),
            SizeMode = PictureBoxSizeMode.Zoom,
            Size = new Size(64, 64),
            Margin = new Padding(0, 0, 18, 0),
            AccessibleName = UiText.AboutLogoAlt,
        };
        var name = new Label
        {
            Text = BuildInfo.AppName,
            AutoSize = true,
            Font = new Font(UiKit.BaseFont.FontFamily, 14f, FontStyle.Bold),
            Margin = new Padding(0, 0, 0, 4),
        };
        // A MaximumSize height of 0 means no height limit, so this auto-sized label wraps at 380
        // pixels and grows downward.
        var description = new Label { Text = UiText.AboutDescription, AutoSize = true, MaximumSize = new Size(380, 0) };
        var heading = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
        heading.Controls.AddRange(new Control[] { name, description });
        var top = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0, 0, 0, 12) };
        top.Controls.AddRange(new Control[] { logo, heading });

        // With two columns, each pair of Adds in the loop fills one row, label first, value
        // second. Keep the adds in pairs.
        var facts = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Margin = new Padding(0, 0, 0, 12) };
        // The build moment is when this program file was written.
        var built = File.GetLastWriteTime(Application.ExecutablePath).ToString("d-M-yyyy HH:mm");
        foreach (var (label, value) in new[]
                 {
                     (UiText.AboutVersion, BuildInfo.VisibleVersion),
                     (UiText.AboutDevelopedBy, UiText.AboutDeveloperName),
                     (UiText.AboutHelpFrom, UiText.AboutClaudeName),
                     (UiText.AboutBuildDate, built),
                 })
        {
            facts.Controls.Add(new Label { Text = label, AutoSize = true, Font = new Font(UiKit.BaseFont, FontStyle.Bold), Margin = new Padding(0, 2, 16, 2) });
            // UseMnemonic = false makes an & in a value show as written instead of turning into an
            // access key.
            facts.Controls.Add(new Label { Text = value, AutoSize = true, UseMnemonic = false, Margin = new Padding(0, 2, 0, 2) });
        }

        var licenses = new Label { Text = UiText.AboutLicenses, AutoSize = true, MaximumSize = new Size(470, 0), ForeColor = SystemColors.GrayText };
        var close = UiKit.MakeButton(UiText.Close, DialogResult.OK);
        var buttons = UiKit.ButtonRow(close);
        buttons.Anchor = AnchorStyles.Right;
        buttons.Margin = new Padding(0, 16, 0, 0);

        var root = UiKit.NewRoot();
        UiKit.AddControl(root, top);
        UiKit.AddControl(root, facts);
        UiKit.AddControl(root, licenses);
        UiKit.AddControl(root, buttons);
        UiKit.Finish(this, root);
        // The same button handles both Enter and Escape, and both close the dialog with OK.
        AcceptButton = close;
        CancelButton = close;
    }
}
