namespace MailChecker.Forms;

/// <summary>Gedeelde opmaak van de gewone vensters: lettertype, knoppen en een kolom om in op te bouwen.</summary>
internal static class UiKit
{
    public static readonly Font BaseFont = new("Segoe UI", 9f);
    public static readonly Color AccentColor = Color.FromArgb(196, 43, 28);

    public static Button MakeButton(string text, DialogResult result = DialogResult.None) => new()
    {
        Text = text,
        AutoSize = true,
        MinimumSize = new Size(90, 28),
        DialogResult = result,
        Margin = new Padding(6, 0, 0, 0),
    };

    /// <summary>Buttons right-aligned; the first one given stands rightmost.</summary>
    public static FlowLayoutPanel ButtonRow(params Button[] buttons)
    {
        var row = new FlowLayoutPanel
        {
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            FlowDirection = FlowDirection.RightToLeft,
            WrapContents = false,
        };
        row.Controls.AddRange(buttons);
        return row;
    }

    /// <summary>Een vast dialoogvenster met de titel, het programmapictogram en het standaardlettertype.</summary>
    public static void SetupDialog(Form form, string title)
    {
        form.AutoScaleMode = AutoScaleMode.Dpi;
        form.AutoScaleDimensions = new SizeF(96f, 96f);
        form.Font = BaseFont;
        form.Text = title;
        form.FormBorderStyle = FormBorderStyle.FixedDialog;
        form.MaximizeBox = false;
        form.MinimizeBox = false;
        form.ShowInTaskbar = false;
        form.StartPosition = FormStartPosition.CenterParent;
        form.Icon = Native.TrayIconFactory.LoadAppIcon(SystemInformation.SmallIconSize.Width);
    }

    /// <summary>Een kolom waarin elk onderdeel een eigen rij krijgt.</summary>
    public static TableLayoutPanel NewRoot() => new()
    {
        ColumnCount = 1,
        AutoSize = true,
        AutoSizeMode = AutoSizeMode.GrowAndShrink,
        Padding = new Padding(16),
    };

    public static void AddControl(TableLayoutPanel column, Control control)
    {
        column.RowCount++;
        column.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        column.Controls.Add(control, 0, column.RowCount - 1);
    }

    /// <summary>Zet de kolom in het venster; het venster krijgt de grootte van de inhoud.</summary>
    public static void Finish(Form form, TableLayoutPanel root)
    {
        root.Dock = DockStyle.Fill;
        form.Controls.Add(root);
        form.AutoSize = true;
        form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
    }

    /// <summary>Het logo: het programmapictogram in de gevraagde grootte.</summary>
    public static Image LoadLogo(int size)
    {
        using var icon = Native.TrayIconFactory.LoadAppIcon(size);
        return icon.ToBitmap();
    }

    /// <summary>Een waarschuwing met pictogram, die binnen de gegeven breedte afbreekt.</summary>
    public static Control WarningRow(string text, int width)
    {
        var row = new FlowLayoutPanel
        {
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            WrapContents = false,
            Margin = new Padding(0, 0, 0, 12),
        };
        row.Controls.Add(new PictureBox
        {
            Image = SystemIcons.Warning.ToBitmap(),
            SizeMode = PictureBoxSizeMode.Zoom,
            Size = new Size(20, 20),
            Margin = new Padding(0, 0, 8, 0),
        });
        row.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(width - 28, 0), Margin = Padding.Empty });
        return row;
    }
}
