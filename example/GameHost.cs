using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

using BepInEx;

using Photon.Pun;
using Photon.Realtime;

using TMPro;

using UnityEngine;
using UnityEngine.Audio;

using Zorro.Core;

/// <summary>
/// Plays the game's and the mod loader's part: builds the scene that the plug-in looks for and loads
/// the plug-in as the loader does. Disposing it ends the game, so a new host on the same folder is
/// a restart.
/// </summary>
public sealed class GameHost : IDisposable
{
    /// <summary>
    /// The game's own line in the connection log, which the plug-in's notices must leave in place.
    /// </summary>
    public const string GameLine = "<color=#FFFF00>A friend joined the room.</color>\n";

    private const int OptionCount = 8;

    private readonly List<GameObject> scene = new List<GameObject>();
    private readonly Customization customization;
    private readonly PassportManager passport;

    public GameHost(string gameFolder)
    {
        Paths.ConfigPath = Path.Combine(gameFolder, "BepInEx", "config");
        PhotonNetwork.InRoom = true;
        PhotonNetwork.LocalPlayer = new Player();

        customization = Add<Customization>("Customization");
        Customization.Instance = customization;
        customization.skins = MakeOptions("Skin");
        customization.accessories = MakeOptions("Accessory");
        customization.eyes = MakeOptions("Eyes");
        customization.mouths = MakeOptions("Mouth");
        customization.fits = MakeOptions("Outfit");
        customization.hats = MakeOptions("Hat");
        customization.sashes = MakeOptions("Sash");

        passport = Add<PassportManager>("Passport");
        PassportManager.instance = passport;
        passport.uiObject = new GameObject("Passport UI");
        scene.Add(passport.uiObject);
        passport.inputActive = true;
        SetPassportOpen(true);

        ConnectionLog = Add<PlayerConnectionLog>("Player Connection Log");
        ConnectionLog.text = ConnectionLog.gameObject.AddComponent<TextMeshProUGUI>();
        ConnectionLog.text.text = GameLine;
        ConnectionLog.sfxJoin = new SFX_Instance();
        ConnectionLog.sfxJoin.clips = new AudioClip[] { new AudioClip { name = "Join A" }, new AudioClip { name = "Join B" } };
        ConnectionLog.sfxJoin.settings = new SFX_Settings { volume = 0.8f, volume_Variation = 0.2f, pitch = 1f, pitch_Variation = 0.2f };

        SFX_Player.instance = Add<SFX_Player>("SFX Player");
        SFX_Player.instance.defaultMixerGroup = new AudioMixerGroup { name = "SFX" };

        // The loader's part: the plug-in gets a GameObject of its own, and Awake runs in AddComponent.
        Preset plugin = Add<Preset>("Preset");
        PluginAudio = plugin.gameObject.GetComponent<AudioSource>();
    }

    public PlayerConnectionLog ConnectionLog { get; }

    public AudioSource PluginAudio { get; }

    public CharacterCustomizationData Parts
    {
        get { return GameHandler.GetService<PersistentPlayerDataService>().GetPlayerData(PhotonNetwork.LocalPlayer).customizationData; }
    }

    /// <summary>
    /// Runs one command of the example: press KEY, set PART INDEX, open, close, language NAME or
    /// wait SECONDS.
    /// </summary>
    public void Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        switch (words[0])
        {
            case "press":
                KeyDown(words[1]);
                PlayerLoop.RunFrame();
                break;
            case "set":
                CustomizationOption[] options = GetOptions(words[1]);
                int index = int.Parse(words[2], CultureInfo.InvariantCulture);
                passport.SetOption(options[index], index);
                break;
            case "open":
                SetPassportOpen(true);
                break;
            case "close":
                SetPassportOpen(false);
                break;
            case "language":
                LocalizedText.CURRENT_LANGUAGE = Enum.Parse<LocalizedText.Language>(words[1]);
                break;
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            default:
                throw new ArgumentException($"Unknown command: {command}");
        }
    }

    /// <summary>
    /// Runs the frame on which KEY (1..0, shift+1..shift+0 or kp1..kp0) goes down; the plug-in acts
    /// on the frame after.
    /// </summary>
    public void KeyDown(string key)
    {
        List<KeyCode> keys = new List<KeyCode>();

        if (key.StartsWith("shift+"))
        {
            keys.Add(KeyCode.LeftShift);
            key = key.Substring("shift+".Length);
        }

        if (key.StartsWith("kp"))
        {
            keys.Add(Enum.Parse<KeyCode>("Keypad" + key.Substring(2)));
        }
        else
        {
            keys.Add(Enum.Parse<KeyCode>("Alpha" + key));
        }

        foreach (KeyCode code in keys)
        {
            Input.Press(code);
        }

        PlayerLoop.RunFrame();

        foreach (KeyCode code in keys)
        {
            Input.Release(code);
        }
    }

    /// <summary>
    /// The player's parts, the connection log and the plug-in's sound, as the example prints them.
    /// </summary>
    public string Describe()
    {
        CharacterCustomizationData parts = Parts;
        string log = string.Join(" | ", ConnectionLog.text.text.Split('\n', StringSplitOptions.RemoveEmptyEntries));
        string clip = PluginAudio.clip == null ? "none" : PluginAudio.clip.name;

        return string.Format(
            CultureInfo.InvariantCulture,
            "parts: skin {0}, accessory {1}, eyes {2}, mouth {3}, outfit {4}, hat {5}, sash {6}\nlog: {7}\nsound: clip {8}, volume {9:0.00}, pitch {10:0.00}, playing {11}",
            parts.currentSkin, parts.currentAccessory, parts.currentEyes, parts.currentMouth, parts.currentOutfit, parts.currentHat, parts.currentSash,
            log, clip, PluginAudio.volume, PluginAudio.pitch, PluginAudio.isPlaying);
    }

    public void Dispose()
    {
        foreach (GameObject gameObject in scene)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    private T Add<T>(string name) where T : Component, new()
    {
        GameObject gameObject = new GameObject(name);
        scene.Add(gameObject);
        return gameObject.AddComponent<T>();
    }

    private static CustomizationOption[] MakeOptions(string part)
    {
        CustomizationOption[] options = new CustomizationOption[OptionCount];

        for (int i = 0; i < OptionCount; i++)
        {
            options[i] = new CustomizationOption { name = $"{part} {i}" };
        }

        return options;
    }

    private CustomizationOption[] GetOptions(string part)
    {
        switch (part)
        {
            case "skin":
                return customization.skins;
            case "accessory":
                return customization.accessories;
            case "eyes":
                return customization.eyes;
            case "mouth":
                return customization.mouths;
            case "outfit":
                return customization.fits;
            case "hat":
                return customization.hats;
            case "sash":
                return customization.sashes;
            default:
                throw new ArgumentException($"Unknown part: {part}");
        }
    }

    private void SetPassportOpen(bool open)
    {
        passport.isOpen = open;
        passport.uiObject.SetActive(open);
    }

    /// <summary>
    /// Runs frames until that much real time has passed, the last one after it.
    /// </summary>
    private static void Wait(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        bool done;

        do
        {
            Thread.Sleep(10);
            done = Time.realtimeSinceStartup >= end;
            PlayerLoop.RunFrame();
        }
        while (!done);
    }
}
