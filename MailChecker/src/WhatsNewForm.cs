/*
 * Builds release notes from a static table for the versions installed since the last run and shows
 * them in a scrollable dialog with a "don't show again" checkbox that the caller reads through
 * DontShowAgain after closing. HasContent lets the caller skip the dialog when BuildText returns
 * nothing.
 */
using MailChecker.Core;

namespace MailChecker.Forms;

/// <summary>
/// Venster "Wat is er nieuw", getoond na een update op de eerstvolgende start.
/// Per versie voeg je hieronder een entry toe, oudste eerst.
/// </summary>
internal sealed class WhatsNewForm : Form
{
    /// <summary>
    /// Entries must parse with Version.TryParse, otherwise they are skipped; Reverse in BuildText
    /// turns oldest-first into newest-first.
    /// </summary>
    private static readonly (string Version, string Notes)[] Versions =
    {
        ("1.1.0",
         "- De menu's zijn kleiner en hebben het normale formaat. Het eerste menu heet nu Bestand.\n" +
         "- Instellingen openen kan nu ook met Ctrl+, .\n" +
         "- Het venster Over Mail Checker heeft een nieuwe indeling.\n" +
         "- De instellingen zijn vernieuwd: een lichter scherm met links de onderdelen.\n" +
         "- De skin-editor heeft een moderne kleurkiezer.\n" +
         "- Het updatevenster is vernieuwd. Mail Checker meldt het nu met een ballon bij het systeemvak als er een update is.\n" +
         "- Het installatieprogramma start Mail Checker na een update vanzelf opnieuw."),
    };

    /// <summary>Wijzigingen sinds de laatst gebruikte versie, nieuwste eerst.</summary>
    internal static string BuildText(string? lastRunVersion)
    {
        // Entries newer than the current build are skipped. With a parsable last version, the
        // entries above it are included, e.g. last 1.0.0 and current 1.1.0 give the 1.1.0 section.
        // Without one, only the entry equal to the current version is included. An unparsable
        // build version becomes 0.0.0, which skips every entry. Version compares components, so a
        // current "1.1" is lower than the entry "1.1.0" and not equal to it.
        bool hadPreviousRun = Version.TryParse(lastRunVersion, out Version? last);
        Version current = Version.TryParse(BuildInfo.Version, out Version? cur) ? cur : new Version(0, 0, 0);

        var sections = new List<string>();
        foreach ((string version, string notes) in Enumerable.Reverse(Versions)) // nieuwste eerst
        {
            if (!Version.TryParse(version, out Version? entry) || entry > current) continue;
            // last is non-null whenever hadPreviousRun is true.
            bool include = hadPreviousRun ? entry > last! : entry == current;
            if (!include) continue;
            // The current version's section is labelled with VisibleVersion, and older ones with
            // their table string.
            string label = entry == current ? BuildInfo.VisibleVersion : version;
            sections.Add($"Nieuw in {label}\n{notes}");
        }
        return string.Join("\n\n", sections);
    }

    /// <summary>Of er na deze versie iets te melden is.</summary>
    internal static bool HasContent(string? lastRunVersion) => BuildText(lastRunVersion).Length > 0;

    private readonly CheckBox _dontShow = new()
    {
        AutoSize = true,
        Text = "Dit venster niet meer tonen na een update",
        Anchor = AnchorStyles.Left,
    };

    public WhatsNewForm(bool dontShowAgain, string? lastRunVersion)
    {
        UiKit.SetupDialog(this, $"Wat is er nieuw in {BuildInfo.AppName}?");

        var inner = new Label
        {
            Text = BuildText(lastRunVersion).Replace("\n", Environment.NewLine),
            AutoSize = true,
            MaximumSize = new Size(500, 0),
            UseMnemonic = false,
            Margin = Padding.Empty,
        };
        var area = new Panel
        {
            AutoScroll = true,
            Size = new Size(540, 280),
            BackColor = SystemColors.Window,
            BorderStyle = BorderStyle.FixedSingle,
            Padding = new Padding(10),
            Margin = new Padding(0, 0, 0, 12),
        };
        // The label is placed by hand to match the panel's 10 px padding.
        inner.Location = new Point(10, 10);
        area.Controls.Add(inner);

        _dontShow.Checked = dontShowAgain;
        Button ok = UiKit.MakeButton("Sluiten", DialogResult.OK);
        ok.Anchor = AnchorStyles.Right;

        var options = new TableLayoutPanel
        {
            ColumnCount = 2,
            RowCount = 1,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Dock = DockStyle.Fill,
            Margin = Padding.Empty,
        };
        options.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        options.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        options.Controls.Add(_dontShow, 0, 0);
        options.Controls.Add(ok, 1, 0);

        var root = UiKit.NewRoot();
        UiKit.AddControl(root, area);
        UiKit.AddControl(root, options);
        UiKit.Finish(this, root);
        AcceptButton = ok;
        // Both Enter and Escape close the dialog with OK.
        CancelButton = ok;
    }

    /// <summary>
    /// Meant to be read after the dialog closes; starts from the value passed to the constructor.
    /// </summary>
    public bool DontShowAgain => _dontShow.Checked;
}
