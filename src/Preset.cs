/*
 * Keeps ten character-appearance presets in the BepInEx config and lets the player save or apply
 * them with the number keys while the passport customization screen is open. Update records a
 * digit press, treating Shift as save, and carries it out on a later frame after checking again
 * that the passport is still usable. Saving copies the local player's stored customization indices
 * into that slot's config entries and writes the file. Loading pushes the stored indices back
 * through the passport's SetOption. Slots run from 1 to 10, where the 0 key means slot 10 and
 * every array is indexed by slot minus one.
 */
using BepInEx;
using BepInEx.Configuration;

using Photon.Pun;

using UnityEngine;
using Zorro.Core;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public sealed class Preset : BaseUnityPlugin
{
    public const string PluginGuid = "Calnovio.Preset";
    public const string PluginName = "Passport Preset";
    public const string PluginVersion = "1.0.2";

    /// <summary>
    /// Sizes the Awake loop and all eight config arrays, but GetPressedSlot maps only ten keys, so
    /// any slot past 10 could never be reached by a key.
    /// </summary>
    private const int PresetCount = 10;

    private PresetLog presetLog;

    /// <summary>
    /// A pendingSlot of 0 means nothing is queued. pendingFrame holds the frame of the key press,
    /// or -1 when idle.
    /// </summary>
    private int pendingSlot;
    private bool pendingSave;
    private int pendingFrame = -1;

    /// <summary>
    /// The arrays run in parallel, so index i belongs to slot i + 1. hasPreset tells an empty slot
    /// apart from a saved preset whose values are all 0, since every default is 0.
    /// </summary>
    private readonly ConfigEntry<bool>[] hasPreset = new ConfigEntry<bool>[PresetCount];
    private readonly ConfigEntry<int>[] skin = new ConfigEntry<int>[PresetCount];
    private readonly ConfigEntry<int>[] accessory = new ConfigEntry<int>[PresetCount];
    private readonly ConfigEntry<int>[] eyes = new ConfigEntry<int>[PresetCount];
    private readonly ConfigEntry<int>[] mouth = new ConfigEntry<int>[PresetCount];
    private readonly ConfigEntry<int>[] outfit = new ConfigEntry<int>[PresetCount];
    private readonly ConfigEntry<int>[] hat = new ConfigEntry<int>[PresetCount];
    private readonly ConfigEntry<int>[] sash = new ConfigEntry<int>[PresetCount];

    private void Awake()
    {
        for (int i = 0; i < PresetCount; i++)
        {
            int slot = i + 1;

            // Gives sections Preset1 through Preset10, each with the same keys. Bind returns the
            // value already in the file, or the default if there is none.
            string section = $"Preset{slot}";

            hasPreset[i] = Config.Bind(section, "HasPreset", false);
            skin[i] = Config.Bind(section, "Skin", 0);
            accessory[i] = Config.Bind(section, "Accessory", 0);
            eyes[i] = Config.Bind(section, "Eyes", 0);
            mouth[i] = Config.Bind(section, "Mouth", 0);
            outfit[i] = Config.Bind(section, "Outfit", 0);
            hat[i] = Config.Bind(section, "Hat", 0);
            sash[i] = Config.Bind(section, "Sash", 0);
        }


        // Created after binding. Its constructor adds an AudioSource to this plugin's GameObject
        // for the notification sound.
        presetLog = new PresetLog(this);

        Logger.LogInfo("[Preset] PresetLog initialized.");

        Logger.LogInfo("[Preset] Loaded | Passport only | 1-0 Load | Shift+1-0 Save");
    }

    private void Update()
    {
        // Complete the delayed game-menu action one frame later.
        if (pendingSlot != 0 && Time.frameCount > pendingFrame)
        {
            // The request is copied and cleared before anything else, so it runs at most once even
            // if the passport check below fails. For example, a press on frame 100 runs on frame
            // 101, because 101 > 100.
            int slot = pendingSlot;
            bool save = pendingSave;

            pendingSlot = 0;
            pendingSave = false;
            pendingFrame = -1;

            // The passport may have closed since the key press. In that case the request is
            // dropped without a message.
            if (!IsPassportOpen())
            {
                return;
            }

            if (save)
            {
                SavePreset(slot);
            }
            else
            {
                LoadPreset(slot);
            }

            return;
        }

        // Closing the passport cancels any queued request.
        if (!IsPassportOpen())
        {
            pendingSlot = 0;
            pendingSave = false;
            pendingFrame = -1;
            return;
        }

        // Digits are tested 1 through 9 and then 0. If several are pressed in the same frame, the
        // first one in that order wins.
        int pressedSlot = GetPressedSlot();

        if (pressedSlot == 0)
        {
            return;
        }

        // Shift is read on the frame of the digit press, not when the request runs.
        bool shiftDown =
            Input.GetKey(KeyCode.LeftShift) ||
            Input.GetKey(KeyCode.RightShift);

        pendingSlot = pressedSlot;
        pendingSave = shiftDown;
        pendingFrame = Time.frameCount;
    }

    /// <summary>
    /// Every condition must hold: the player is in a Photon room with a local player, the passport
    /// exists and is open and accepting input, its UI object is active in the hierarchy, and a
    /// Customization instance exists.
    /// </summary>
    private bool IsPassportOpen()
    {
        if (!PhotonNetwork.InRoom)
        {
            return false;
        }

        if (PhotonNetwork.LocalPlayer == null)
        {
            return false;
        }

        PassportManager passport = PassportManager.instance;

        if (passport == null)
        {
            return false;
        }

        if (!passport.isOpen)
        {
            return false;
        }

        if (!passport.inputActive)
        {
            return false;
        }

        if (passport.uiObject == null)
        {
            return false;
        }

        if (!passport.uiObject.activeInHierarchy)
        {
            return false;
        }

        if (Customization.Instance == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Top-row and keypad digits both count. GetKeyDown is true only on the frame a key goes down,
    /// so holding a key queues a single request.
    /// </summary>
    private int GetPressedSlot()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
        {
            return 1;
        }

        if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
        {
            return 2;
        }

        if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
        {
            return 3;
        }

        if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
        {
            return 4;
        }

        if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
        {
            return 5;
        }

        if (Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6))
        {
            return 6;
        }

        if (Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7))
        {
            return 7;
        }

        if (Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8))
        {
            return 8;
        }

        if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
        {
            return 9;
        }

        if (Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.Keypad0))
        {
            return 10;
        }

        return 0;
    }

    private void SavePreset(int slot)
    {
        // The values come from the persistent player data for the local player, not from the
        // passport widgets.
        PersistentPlayerDataService dataService = GameHandler.GetService<PersistentPlayerDataService>();

        if (dataService == null)
        {
            return;
        }

        PersistentPlayerData data = dataService.GetPlayerData(PhotonNetwork.LocalPlayer);

        if (data == null || data.customizationData == null)
        {
            return;
        }

        // Slot 10 (the 0 key) maps to index 9.
        int index = slot - 1;

        CharacterCustomizationData customization = data.customizationData;

        skin[index].Value = customization.currentSkin;
        accessory[index].Value = customization.currentAccessory;
        eyes[index].Value = customization.currentEyes;
        mouth[index].Value = customization.currentMouth;
        outfit[index].Value = customization.currentOutfit;
        hat[index].Value = customization.currentHat;
        sash[index].Value = customization.currentSash;

        // Set only after all seven values are assigned, which marks the slot as usable for
        // LoadPreset.
        hasPreset[index].Value = true;

        // Writes the config file right away, so the preset survives a restart.
        Config.Save();

        Logger.LogInfo("[Preset] Calling PresetLog.ShowSaved.");

        if (presetLog != null)
        {
            // Plays the join sound and adds a green, localized line to the connection log, which
            // is removed after four seconds.
            presetLog.ShowSaved(slot);
        }
        else
        {
            Logger.LogError("[Preset] presetLog is NULL.");
        }

        Logger.LogInfo($"[Preset] Preset {GetDisplayKey(slot)} saved.");
    }

    private void LoadPreset(int slot)
    {
        int index = slot - 1;

        // An empty slot is only logged. No notification is shown.
        if (!hasPreset[index].Value)
        {
            Logger.LogInfo($"[Preset] Preset {GetDisplayKey(slot)} is empty.");
            return;
        }

        PassportManager passport = PassportManager.instance;
        Customization customization = Customization.Instance;

        if (passport == null || customization == null)
        {
            return;
        }

        // Directly apply the game's native customization options instead of
        // simulating every left/right button click.
        ApplyPassportOption(passport, customization.skins, skin[index].Value);
        ApplyPassportOption(passport, customization.eyes, eyes[index].Value);
        ApplyPassportOption(passport, customization.mouths, mouth[index].Value);
        ApplyPassportOption(passport, customization.accessories, accessory[index].Value);
        // The saved outfit value is applied from the fits array.
        ApplyPassportOption(passport, customization.fits, outfit[index].Value);
        ApplyPassportOption(passport, customization.hats, hat[index].Value);
        ApplyPassportOption(passport, customization.sashes, sash[index].Value);

        // Refresh the passport display.
        passport.SetButtons(false);

        Logger.LogInfo("[Preset] Calling PresetLog.ShowLoaded.");

        if (presetLog != null)
        {
            presetLog.ShowLoaded(slot);
        }
        else
        {
            Logger.LogError("[Preset] presetLog is NULL.");
        }

        Logger.LogInfo($"[Preset] Preset {GetDisplayKey(slot)} loaded.");
    }

    /// <summary>
    /// Each option is applied on its own. A missing array or an out-of-range index skips only that
    /// part: a stored 12 against 10 hats leaves the hat unchanged while the other parts still load.
    /// </summary>
    private void ApplyPassportOption(PassportManager passport, CustomizationOption[] options, int optionIndex)
    {
        if (passport == null)
        {
            return;
        }

        if (options == null || options.Length == 0)
        {
            return;
        }

        if (optionIndex < 0 || optionIndex >= options.Length)
        {
            return;
        }

        CustomizationOption option = options[optionIndex];

        if (option == null)
        {
            return;
        }

        // Both the option object and its index are passed.
        passport.SetOption(option, optionIndex);
    }

    private string GetDisplayKey(int slot)
    {
        // Slot 10 shows as "0" to match the key that selects it, the same as
        // PresetLog.GetDisplaySlot.
        if (slot == 10)
        {
            return "0";
        }

        return slot.ToString();
    }
}
