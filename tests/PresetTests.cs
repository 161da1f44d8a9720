/*
 * Drives the preset plug-in end to end through GameHost: each test starts a game on its own
 * temporary folder, feeds it text commands such as set, press, open, close, language and wait,
 * then checks the config file, the connection log's text, the plug-in's audio source and the local
 * player's customization parts. The console is redirected into a StringWriter so log lines can be
 * checked, and Dispose restores it and deletes the folder. Calling StartGame again on the same
 * folder restarts the game, so a later load must come from what the earlier run wrote to disk.
 */
using System;
using System.IO;

using Xunit;

// The engine stand-in is static, so one game runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class PresetTests : IDisposable
{
    /// <summary>
    /// Every notice is wrapped in this rich-text colour tag and closed with &lt;/color&gt;, as the
    /// expected strings below show.
    /// </summary>
    private const string Green = "<color=#00FF00>";

    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder and config file.
    /// </summary>
    private readonly string gameFolder = Path.Combine(Path.GetTempPath(), "preset-tests-" + Guid.NewGuid().ToString("N"));
    private readonly StringWriter console = new StringWriter();
    private readonly TextWriter standardOut = Console.Out;
    private GameHost host;

    public PresetTests()
    {
        LocalizedText.CURRENT_LANGUAGE = LocalizedText.Language.ENGLISH;
        Console.SetOut(console);
    }

    private string ConfigFile
    {
        get { return Path.Combine(gameFolder, "BepInEx", "config", Preset.PluginGuid + ".cfg"); }
    }

    public void Dispose()
    {
        host.Dispose();
        Console.SetOut(standardOut);

        if (Directory.Exists(gameFolder))
        {
            Directory.Delete(gameFolder, true);
        }
    }

    /// <summary>
    /// Starts the game on the test's folder; a second call is a restart.
    /// </summary>
    private void StartGame()
    {
        if (host != null)
        {
            host.Dispose();
        }

        host = new GameHost(gameFolder);
    }

    private void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            host.Run(command);
        }
    }

    [Fact]
    public void SaveWritesTheSlotAndShowsTheNoticeWithTheJoinSound()
    {
        StartGame();
        Run("set skin 2", "set hat 4", "set sash 7", "press shift+1");

        // Parts that were never set are written as 0, and each part is written on its own Key =
        // Value line under the slot's section.
        Assert.Contains("[Preset1]\nHasPreset = True\nSkin = 2\nAccessory = 0\nEyes = 0\nMouth = 0\nOutfit = 0\nHat = 4\nSash = 7\n", File.ReadAllText(ConfigFile));
        Assert.Equal(GameHost.GameLine + Green + "Preset 1 saved.</color>\n", host.ConnectionLog.text.text);
        Assert.True(host.PluginAudio.isPlaying);
        Assert.Contains(host.PluginAudio.clip, host.ConnectionLog.sfxJoin.clips);
        Assert.Equal(SFX_Player.instance.defaultMixerGroup, host.PluginAudio.outputAudioMixerGroup);
        // Volume and pitch are checked only against bounds, not exact values.
        Assert.InRange(host.PluginAudio.volume, 0.64f, 0.8f);
        Assert.InRange(host.PluginAudio.pitch, 0.9f, 1.1f);
    }

    [Fact]
    public void LoadAfterARestartRestoresEveryPartAndShowsSlotTenAsZero()
    {
        StartGame();
        Run("set skin 1", "set accessory 2", "set eyes 3", "set mouth 4", "set outfit 5", "set hat 6", "set sash 7", "press shift+0");
        // The restart reads the slot from the config file, and setting skin 7 first shows that
        // loading overwrites the current parts; kp0 reaches the slot that shift+0 saved, and its
        // notice reads Preset 0.
        StartGame();
        Run("set skin 7", "press kp0");

        CharacterCustomizationData parts = host.Parts;
        Assert.Equal(new int[] { 1, 2, 3, 4, 5, 6, 7 }, new int[] { parts.currentSkin, parts.currentAccessory, parts.currentEyes, parts.currentMouth, parts.currentOutfit, parts.currentHat, parts.currentSash });
        Assert.Equal(GameHost.GameLine + Green + "Preset 0 loaded.</color>\n", host.ConnectionLog.text.text);
        Assert.True(host.PluginAudio.isPlaying);
    }

    [Fact]
    public void AnEmptySlotOnlyLogsThatItIsEmpty()
    {
        StartGame();
        // Loading a slot that was never saved leaves the hat at 3, adds no notice and plays no
        // sound; only the console log reports it.
        Run("set hat 3", "press 5");

        Assert.Equal(3, host.Parts.currentHat);
        Assert.Equal(GameHost.GameLine, host.ConnectionLog.text.text);
        Assert.False(host.PluginAudio.isPlaying);
        Assert.Contains("[Info   :Passport Preset] [Preset] Preset 5 is empty.", console.ToString());
    }

    [Fact]
    public void KeysDoNothingWhileThePassportIsClosedAndAKeyIsDroppedWhenItClosesBeforeTheAction()
    {
        StartGame();
        Run("close");
        // A key pressed while the passport is closed does nothing, even after the passport opens
        // again and another frame runs.
        host.KeyDown("shift+1");
        Run("open");
        UnityEngine.PlayerLoop.RunFrame();

        Assert.False(File.Exists(ConfigFile));

        // Here the key is pressed while the passport is open, but it closes before the next frame,
        // so the action is dropped and does not run when the passport reopens.
        host.KeyDown("shift+1");
        Run("close");
        UnityEngine.PlayerLoop.RunFrame();
        Run("open");
        UnityEngine.PlayerLoop.RunFrame();

        Assert.False(File.Exists(ConfigFile));
        Assert.Equal(GameHost.GameLine, host.ConnectionLog.text.text);
    }

    [Fact]
    public void AStoredIndexOutOfRangeLeavesThatPartAndAppliesTheOthers()
    {
        StartGame();
        Run("set skin 2", "set hat 4", "press shift+3");
        // The edited file stores a hat index that is out of range, so the load keeps the 5 set
        // after the restart and still applies skin 2.
        File.WriteAllText(ConfigFile, File.ReadAllText(ConfigFile).Replace("Hat = 4", "Hat = 12"));
        StartGame();
        Run("set hat 5", "press 3");

        Assert.Equal(2, host.Parts.currentSkin);
        Assert.Equal(5, host.Parts.currentHat);
        Assert.Equal(GameHost.GameLine + Green + "Preset 3 loaded.</color>\n", host.ConnectionLog.text.text);
    }

    [Fact]
    public void TheNoticeIsInFrenchAndInEnglishForALanguageTheTextsLack()
    {
        StartGame();
        Run("language FRENCH", "press shift+1");

        Assert.Equal(GameHost.GameLine + Green + "Préréglage 1 enregistré.</color>\n", host.ConnectionLog.text.text);

        // 15 is one past the last Language value, so it names a language the notice texts lack,
        // and the notice falls back to English.
        LocalizedText.CURRENT_LANGUAGE = (LocalizedText.Language)15;
        Run("press 1");

        Assert.Equal(GameHost.GameLine + Green + "Preset 1 loaded.</color>\n", host.ConnectionLog.text.text);
    }

    [Fact]
    public void ASecondNoticeReplacesTheFirstAndTheNoticeGoesAfterFourSeconds()
    {
        StartGame();
        Run("press shift+2", "press 2");

        Assert.Equal(GameHost.GameLine + Green + "Preset 2 loaded.</color>\n", host.ConnectionLog.text.text);

        // After four seconds the notice is gone and only the game's own line remains.
        Run("wait 4");

        Assert.Equal(GameHost.GameLine, host.ConnectionLog.text.text);
    }
}
