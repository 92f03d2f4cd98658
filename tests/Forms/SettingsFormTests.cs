/*
 * Opens the real settings, skin editor and prompt windows on the test thread and works them by
 * finding controls through their captions. Each test owns a temporary settings folder and a
 * controller built on the shipped skins. Changes are made by setting control values and clicking
 * buttons, and the results are checked on the controller, in settings.json and in the current
 * user's Run registry key. Dialogs that block a click are answered from a WinForms timer, which
 * ticks on the same thread while they are open.
 */
using MailChecker.Core.Settings;
using MailChecker.Core.Updates;
using MailChecker.Forms;
using Microsoft.Win32;

namespace MailChecker.Tests.Forms;

public class SettingsFormTests : IDisposable
{
    private readonly TempFolder _temp = new();
    private readonly AppController _controller;

    public SettingsFormTests()
    {
        // Stops WinForms from installing its own synchronization context when the first control is
        // created, so the test thread keeps the context it already has.
        WindowsFormsSynchronizationContext.AutoInstall = false;
        _controller = new AppController(new SettingsStore(_temp.Path), TestConfig.Server(), TestConfig.BuiltInSkins);
    }

    public void Dispose()
    {
        _controller.Dispose();
        _temp.Dispose();
    }

    /// <summary>
    /// An empty string when nothing has been saved, so the Contains asserts fail instead of
    /// throwing.
    /// </summary>
    private string SavedJson => File.Exists(Path.Combine(_temp.Path, "settings.json")) ? File.ReadAllText(Path.Combine(_temp.Path, "settings.json")) : "";

    /// <summary>
    /// Matches the caption exactly. First throws when no control has that text.
    /// </summary>
    private static T Find<T>(Control root, string text) where T : Control =>
        All(root).OfType<T>().First(c => c.Text == text);

    /// <summary>
    /// Walks the whole tree depth-first, listing each control before its children.
    /// </summary>
    private static IEnumerable<Control> All(Control root) =>
        root.Controls.Cast<Control>().SelectMany(c => All(c).Prepend(c));

    private SettingsForm Open()
    {
        // NoActions turns any app action a button triggers into a no-op.
        var form = new SettingsForm(_controller, new NoActions());
        form.Show();
        return form;
    }

    private static void Page(SettingsForm form, string tab)
    {
        var navigation = All(form).OfType<NavigationList>().Single();
        // Tabs are picked by their caption's position in the navigation list.
        navigation.SelectedIndex = navigation.Items.IndexOf(tab);
    }

    [Fact]
    public void OkSavesAndAppliesTheChoicesAndCancelDoesNot()
    {
        using (var form = Open())
        {
            Find<RadioButton>(form, UiText.NotifyAsBalloon).Checked = true;
            Find<CheckBox>(form, UiText.StartHidden).Checked = true;
            // 15 has to be one of the interval items for this selection to take effect.
            All(form).OfType<ComboBox>().Single().SelectedItem = 15;
            var skins = All(form).OfType<ListBox>().Single(l => l is not NavigationList);
            // Index 0 of the skin list is the skin the asserts expect, "Grijs".
            skins.SelectedIndex = 0;
            Find<Button>(form, UiText.Ok).PerformClick();
        }
        using (var form = Open())
        {
            Find<CheckBox>(form, UiText.NotifySound).Checked = false;
            // Only the first form's choices may stick, so SoundEnabled stays true after this
            // cancelled change.
            Find<Button>(form, UiText.Cancel).PerformClick();
        }

        var settings = _controller.Settings;
        Assert.Equal((NotificationKind.Balloon, true, 15, "Grijs", true), (settings.NotificationType, settings.StartHidden, settings.CheckIntervalMinutes, settings.SkinName, settings.SoundEnabled));
        Assert.Equal("Grijs", _controller.Skin.Name);
        // The saved JSON writes the notification type as its name, not as a number.
        Assert.Contains("\"NotificationType\": \"Balloon\"", SavedJson);
        Assert.Contains("\"SoundEnabled\": true", SavedJson);
    }

    [Fact]
    public void StartWithWindowsWritesAndRemovesTheRunValue()
    {
        string? RunValue()
        {
            // Reads the real Run key of the current user.
            using var run = Registry.CurrentUser.OpenSubKey(SettingsForm.RunKeyPath);
            return run?.GetValue(BuildInfo.AppName) as string;
        }

        // On first, then off, so the run ends with the value removed again. When off, RunValue is
        // null and the comparison gives false.
        foreach (var on in new[] { true, false })
        {
            using var form = Open();
            Find<CheckBox>(form, UiText.StartWithWindows).Checked = on;
            Find<Button>(form, UiText.Ok).PerformClick();
            Assert.Equal(on, _controller.Settings.StartWithWindows);
            // When on, the stored command is expected to contain a quoted path.
            Assert.Equal(on, RunValue()?.Contains("\"") == true);
        }
    }

    [Fact]
    public void EditingABuiltInSkinGoesThroughANamedCopy()
    {
        var original = File.ReadAllText(Path.Combine(TestConfig.BuiltInSkins, "Rood", "settings.ini"));
        var seen = new List<string>();
        using var answer = new System.Windows.Forms.Timer { Interval = 100 };
        // The edit click does not return until its dialogs close, so this timer answers them while
        // the click is still running.
        answer.Tick += (_, _) =>
        {
            foreach (var open in Application.OpenForms.Cast<Form>().ToArray())
            {
                // Each form type is handled once, so a form that is slow to close is not handled a
                // second time.
                if (open is SettingsForm || seen.Contains(open.GetType().Name)) continue;
                seen.Add(open.GetType().Name);
                if (open is SkinEditorForm)
                    open.Close();
                else
                {
                    // The prompt has one text box, which takes the name of the copy.
                    All(open).OfType<TextBox>().Single().Text = "Mijn kopie";
                    Find<Button>(open, "OK").PerformClick();
                }
            }
        };
        answer.Start();

        using (var form = Open())
        {
            Page(form, UiText.TabSkin);
            Find<Button>(form, UiText.SkinEdit).PerformClick();
        }

        Assert.Equal(new[] { "PromptForm", "SkinEditorForm" }, seen);
        var copy = _controller.Skins.Load("Mijn kopie");
        Assert.False(copy.IsBuiltIn);
        Assert.Equal("Mijn kopie", copy.Name);
        // The built-in skin's file on disk must stay byte for byte the same.
        Assert.Equal(original, File.ReadAllText(Path.Combine(TestConfig.BuiltInSkins, "Rood", "settings.ini")));
    }

    [Fact]
    public void TheEditorsNotificationPreviewOutlivesTheEditor()
    {
        // A user copy, so the editor never works on a built-in skin.
        var skin = _controller.Skins.CreateCopy(_controller.Skins.Load("Klassiek"), "Oud");
        var editor = new SkinEditorForm(_controller, skin);
        editor.Show();
        Find<Button>(editor, "Melding bekijken").PerformClick();
        using var preview = Application.OpenForms.OfType<ToadForm>().Single();
        editor.Close();

        Assert.True(editor.IsDisposed);
        // A disposed image throws on any use, the next repaint too.
        Assert.Equal(200, All(preview).OfType<PictureBox>().Single().Image.Width);
    }

    /// <summary>
    /// Implements every app action as a no-op, so buttons that call them have no side effects.
    /// </summary>
    private sealed class NoActions : IAppActions
    {
        public void ShowMainWindow() { }
        public void CheckNow() { }
        public void OpenSettings() { }
        public void OpenPairDialog() { }
        public void OpenAbout() { }
        public void OpenUpdates(UpdateCheckResult? preset) { }
        public void ShowSampleNotification(NotificationKind kind) { }
        public void Exit() { }
    }
}
