using MailChecker.Core;
using MailChecker.Core.Protocol;
using MailChecker.Core.Settings;
using MailChecker.Core.Skins;
using MailChecker.Core.Updates;
using MailChecker.Core.Util;
using MailChecker.Skinning;

namespace MailChecker;

/// <summary>
/// Het hart van het programma: instellingen, skin, koppeling, het controleren op berichten en de
/// updates. De vensters tonen wat hier staat en roepen de acties aan.
/// </summary>
internal sealed class AppController : IDisposable
{
    /// <summary>After a failed check the next one comes sooner than the normal interval.</summary>
    private static readonly TimeSpan RetryDelay = TimeSpan.FromMinutes(1);

    private readonly SettingsStore _store;
    private readonly ISecretProtector _protector = new PlainBase64Protector();
    private readonly MailCheckerClient _mail;
    private readonly UpdateClient _updates;
    private bool _checking;

    public AppController(SettingsStore store, ServerConfig config, string builtInSkinsRoot, HttpMessageHandler? handler = null)
    {
        _store = store;
        Settings = store.Load(BuildInfo.Stage ?? "");
        Skins = new SkinStore(builtInSkinsRoot, store.UserSkinsFolder);
        _mail = new MailCheckerClient(config, handler);
        _updates = new UpdateClient(config, handler);
        ReloadSkin();
    }

    public AppSettings Settings { get; private set; }
    public SkinStore Skins { get; }
    public SkinDefinition Skin { get; private set; } = null!;
    public SkinAssets Assets { get; private set; } = null!;
    public MailState State { get; } = new();

    /// <summary>Wanneer de volgende controle komt; <see cref="DateTime.MaxValue"/> zolang er niet gekoppeld is.</summary>
    public DateTime NextCheckAt { get; private set; } = DateTime.MaxValue;

    /// <summary>De volledige foutmelding van de laatste mislukte controle, of null.</summary>
    public string? LastError { get; private set; }

    /// <summary>De skin, de instellingen of wat het venster toont is veranderd.</summary>
    public event EventHandler? Changed;

    /// <summary>Een controle vond nieuwe berichten; het argument is hoeveel.</summary>
    public event Action<int>? NewMessages;

    /// <summary>De website kent het token niet meer (code 3); het token is al weggegooid.</summary>
    public event EventHandler? LinkLost;

    public void SaveSettings()
    {
        try
        {
            _store.Save(Settings);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Log.Error("Instellingen opslaan mislukt", ex);
        }
    }

    /// <summary>
    /// Neemt de instellingen van het instellingenvenster over, slaat ze op en past ze direct toe. The
    /// link itself is kept from the live settings, since pairing acts at once and not on OK.
    /// </summary>
    public void ApplySettings(AppSettings changed)
    {
        var old = Settings;
        changed.ProtectedToken = old.ProtectedToken;
        changed.UserName = old.UserName;
        changed.DeviceName = old.DeviceName;
        changed.Normalize();
        Settings = changed;
        SaveSettings();
        if (changed.CheckIntervalMinutes != old.CheckIntervalMinutes && LastError is null && Settings.IsLinked)
            NextCheckAt = DateTime.Now.AddMinutes(changed.CheckIntervalMinutes);
        if (!string.Equals(changed.SkinName, old.SkinName, StringComparison.OrdinalIgnoreCase))
            ReloadSkin();
        else
            OnChanged();
    }

    /// <summary>Laadt de gekozen skin opnieuw, of de eerste bruikbare als die niet laadt.</summary>
    public void ReloadSkin()
    {
        var skin = Skins.LoadOrFallback(Settings.SkinName, out var warning);
        if (warning is not null)
            Log.Error("Skin '" + Settings.SkinName + "' niet geladen: " + warning);
        var old = Assets;
        Skin = skin;
        Assets = SkinAssets.Load(skin);
        old?.Dispose();
        OnChanged();
    }

    /// <summary>Plant de eerste controle na het opstarten: direct, of na één interval.</summary>
    public void ScheduleFirstCheck()
    {
        NextCheckAt = !Settings.IsLinked ? DateTime.MaxValue
            : Settings.CheckOnStart ? DateTime.Now
            : DateTime.Now.AddMinutes(Settings.CheckIntervalMinutes);
        UpdateStatus(DateTime.Now);
    }

    public async Task<PairResult> PairAsync(string code)
    {
        var result = await _mail.PairAsync(code, Environment.MachineName);
        if (result.IsOk)
        {
            Settings.SetToken(result.Token, _protector);
            Settings.UserName = result.UserName;
            Settings.DeviceName = Environment.MachineName;
            SaveSettings();
            LastError = null;
            NextCheckAt = DateTime.Now;
            OnChanged();
        }
        return result;
    }

    /// <summary>Trekt het token in op de website (als dat lukt) en vergeet het hier in elk geval.</summary>
    public async Task UnpairAsync()
    {
        var result = await _mail.UnpairAsync(Settings.GetToken(_protector));
        if (!result.IsOk)
            Log.Error("Ontkoppelen op de website mislukt: " + result.Message);
        DropLink();
    }

    /// <summary>Vraagt de website naar nieuwe berichten en werkt de status bij.</summary>
    public async Task CheckMailAsync()
    {
        var token = Settings.GetToken(_protector);
        if (_checking || token is null)
        {
            UpdateStatus(DateTime.Now);
            return;
        }
        _checking = true;
        OnChanged();
        CheckResult result;
        try
        {
            result = await _mail.CheckAsync(token);
        }
        finally
        {
            _checking = false;
        }

        if (result.IsOk)
        {
            var previous = State.Unread;
            LastError = null;
            State.Unread = result.Unread;
            State.HasMessage = result.HasMessage;
            State.Subject = result.Subject;
            State.Sender = result.Sender;
            State.Date = result.Date;
            NextCheckAt = DateTime.Now.AddMinutes(Settings.CheckIntervalMinutes);
            OnChanged();
            if (result.Unread > previous)
                NewMessages?.Invoke(result.Unread - previous);
        }
        else if (result.LinkInvalid)
        {
            Log.Error("Koppeling niet meer geldig: " + result.Message);
            DropLink();
            LinkLost?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            LastError = result.Message;
            NextCheckAt = DateTime.Now + RetryDelay;
            OnChanged();
        }
    }

    /// <summary>Zet de tekst van de statusregel voor dit moment.</summary>
    public void UpdateStatus(DateTime now)
    {
        var left = NextCheckAt - now;
        var countdown = left <= TimeSpan.Zero ? "0:00" : $"{(int)left.TotalMinutes}:{left.Seconds:00}";
        State.StatusClickable = !Settings.IsLinked;
        State.StatusIsError = Settings.IsLinked && !_checking && LastError is not null;
        State.Status = !Settings.IsLinked ? UiText.NotLinkedClick
            : _checking ? UiText.Checking
            : LastError is null ? string.Format(UiText.NextCheckIn, countdown)
            : (LastError is Teksten.GeenVerbinding or Teksten.TijdOverschreden or Teksten.HttpsFout
                ? UiText.NoConnection
                : UiText.ErrorShort) + ", " + string.Format(UiText.RetryIn, countdown);
    }

    public Task<UpdateCheckResult> CheckUpdatesAsync(CancellationToken ct) =>
        _updates.CheckAsync(Settings.UpdateAlpha, Settings.UpdateBeta, ct);

    public Task<(string? Text, string? Error)> GetChangelogAsync(CancellationToken ct) =>
        _updates.GetChangelogAsync(Settings.UpdateAlpha, Settings.UpdateBeta, ct);

    public Task<string> DownloadInstallerAsync(string url, IProgress<(long Done, long Total)> progress, CancellationToken ct) =>
        _updates.DownloadInstallerAsync(url, Path.Combine(Path.GetTempPath(), "MailChecker-update"), progress, ct);

    private void DropLink()
    {
        Settings.SetToken(null, _protector);
        Settings.UserName = "";
        Settings.DeviceName = "";
        SaveSettings();
        LastError = null;
        NextCheckAt = DateTime.MaxValue;
        State.Unread = 0;
        State.HasMessage = false;
        OnChanged();
    }

    /// <summary>Brings the status line up to date, then tells the window.</summary>
    private void OnChanged()
    {
        UpdateStatus(DateTime.Now);
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose()
    {
        _mail.Dispose();
        _updates.Dispose();
        Assets?.Dispose();
    }
}
