using System.Collections;

using Photon.Pun;

using TMPro;

using UnityEngine;

/// <summary>
/// Handles localized success messages for Passport Preset.
/// Uses the game's native PlayerConnectionLog UI so it visually matches
/// friend join / leave notifications.
/// </summary>
public sealed class PresetLog
{
    private const string LogColor = "#00FF00";
    private const float LogDuration = 4f;

    private readonly MonoBehaviour owner;
    private float nativeLogExpireTime;
    private Coroutine nativeLogCoroutine;
    private AudioSource uiAudioSource;

    // Track the exact Preset message line displayed by this class so we can remove it later.
    private string currentDisplayedColoredText = "";

    /// <summary>
    /// The owner hosts both the AudioSource and the timeout coroutine. With a null owner, messages
    /// still appear but get no sound, and are only removed when the next message replaces them.
    /// </summary>
    public PresetLog(MonoBehaviour owner)
    {
        this.owner = owner;
        CreateAudioSource();
    }

    public void ShowSaved(int slot)
    {
        ShowNativeGameLog(GetLocalizedSavedMessage(GetDisplaySlot(slot)));
    }

    public void ShowLoaded(int slot)
    {
        ShowNativeGameLog(GetLocalizedLoadedMessage(GetDisplaySlot(slot)));
    }

    private void CreateAudioSource()
    {
        if (owner == null)
        {
            return;
        }

        // Created once on the owner's GameObject; PlayNotificationSound only recreates it if the
        // reference is gone.
        uiAudioSource = owner.gameObject.AddComponent<AudioSource>();

        if (uiAudioSource == null)
        {
            return;
        }

        uiAudioSource.playOnAwake = false;
        uiAudioSource.loop = false;

        // Important:
        // If spatialBlend is 1, the sound becomes a 3D world sound
        // attached to the passport/plugin object. Since this plugin's
        // GameObject is a bare custom GameObject, it likely has no
        // positional falloff setup, so the sound can become quiet/silent.
        uiAudioSource.spatialBlend = 0f;

        // Reduce weird Doppler behavior if spatialBlend is ever increased later.
        uiAudioSource.dopplerLevel = 0f;

        // Match the game's feel:
        // the player hears the notification while actively playing.
        uiAudioSource.ignoreListenerPause = true;
        uiAudioSource.ignoreListenerVolume = false;

        // Make sure this plugin sound can be heard.
        uiAudioSource.priority = 32;
        uiAudioSource.bypassEffects = false;
        uiAudioSource.bypassListenerEffects = false;
        uiAudioSource.bypassReverbZones = true;

        ApplyGameMixer();
    }

    /// <summary>
    /// Called again before every play, so the game's mixer group is picked up once
    /// SFX_Player.instance exists, even if it did not when this object was built.
    /// </summary>
    private void ApplyGameMixer()
    {
        if (uiAudioSource == null)
        {
            return;
        }

        if (SFX_Player.instance == null)
        {
            return;
        }

        if (SFX_Player.instance.defaultMixerGroup == null)
        {
            return;
        }

        uiAudioSource.outputAudioMixerGroup = SFX_Player.instance.defaultMixerGroup;
    }

    /// <summary>
    /// Plays the game's stock friend-joined clip through a normal Unity UI-style AudioSource.
    ///
    /// Keeps:
    /// - sfxJoin.clips
    /// - volume
    /// - volume_Variation
    /// - pitch
    /// - pitch_Variation
    ///
    /// Removes:
    /// - SFX_Instance world-space spawning
    /// - 3D spatial blend
    /// </summary>
    private void PlayNotificationSound(PlayerConnectionLog playerLog)
    {
        if (playerLog == null)
        {
            return;
        }

        if (playerLog.sfxJoin == null)
        {
            return;
        }

        // The sound holder uses clips as the actual AudioClip source.
        if (playerLog.sfxJoin.clips == null || playerLog.sfxJoin.clips.Length == 0)
        {
            return;
        }

        if (uiAudioSource == null)
        {
            CreateAudioSource();
        }

        if (uiAudioSource == null)
        {
            return;
        }

        ApplyGameMixer();

        AudioClip clip = playerLog.sfxJoin.GetClip();

        if (clip == null)
        {
            return;
        }

        // Without settings the clip plays at unit volume and pitch.
        float finalVolume = 1f;
        float finalPitch = 1f;

        if (playerLog.sfxJoin.settings != null)
        {
            SFX_Settings settings = playerLog.sfxJoin.settings;

            // Variation only ever lowers volume. For example, volume 0.8 with variation 0.2 gives
            // 0.8 × (0.8 to 1.0), so 0.64 to 0.8.
            finalVolume = settings.volume * Random.Range(1f - settings.volume_Variation, 1f);
            // Pitch varies evenly around the base. For example, pitch 1 with variation 0.2 gives
            // 0.9 to 1.1.
            finalPitch = settings.pitch + Random.Range(-settings.pitch_Variation * 0.5f, settings.pitch_Variation * 0.5f);
        }

        uiAudioSource.Stop();
        uiAudioSource.clip = clip;

        uiAudioSource.volume = finalVolume;
        uiAudioSource.pitch = finalPitch;

        uiAudioSource.mute = false;

        // Keep this sound 2D so it can never fail because the invisible
        // Preset plugin object is far away from the AudioListener.
        uiAudioSource.spatialBlend = 0f;
        uiAudioSource.ignoreListenerPause = true;

        uiAudioSource.Play();
    }


    /// <summary>
    /// Slot 10 is bound to the 0 key, so it is shown as "0" to match the key the player pressed.
    /// </summary>
    private string GetDisplaySlot(int slot)
    {
        if (slot == 10)
        {
            return "0";
        }

        return slot.ToString();
    }

    private string GetLocalizedSavedMessage(string slot)
    {
        // Languages not listed fall back to English.
        switch (LocalizedText.CURRENT_LANGUAGE)
        {
            case LocalizedText.Language.ENGLISH:
                return $"Preset {slot} saved.";

            case LocalizedText.Language.FRENCH:
                return $"Préréglage {slot} enregistré.";

            case LocalizedText.Language.ITALIAN:
                return $"Preset {slot} salvato.";

            case LocalizedText.Language.GERMAN:
                return $"Preset {slot} gespeichert.";

            case LocalizedText.Language.SPANISH_SPAIN:
                return $"Preajuste {slot} guardado.";

            case LocalizedText.Language.SPANISH_LATAM:
                return $"Preajuste {slot} guardado.";

            case LocalizedText.Language.PORTUGUESE_BR:
                return $"Predefinição {slot} salva.";

            case LocalizedText.Language.RUSSIAN:
                return $"Пресет {slot} сохранён.";

            case LocalizedText.Language.UKRAINIAN:
                return $"Пресет {slot} збережено.";

            case LocalizedText.Language.CHINESE_SIMPLIFIED:
                return $"预设 {slot} 已保存。";

            case LocalizedText.Language.CHINESE_TRADITIONAL:
                return $"預設 {slot} 已儲存。";

            case LocalizedText.Language.JAPANESE:
                return $"プリセット {slot} を保存しました。";

            case LocalizedText.Language.KOREAN:
                return $"프리셋 {slot}이 저장되었습니다.";

            case LocalizedText.Language.POLISH:
                return $"Preset {slot} zapisany.";

            case LocalizedText.Language.TURKISH:
                return $"Ön ayar {slot} kaydedildi.";

            default:
                return $"Preset {slot} saved.";
        }
    }

    private string GetLocalizedLoadedMessage(string slot)
    {
        switch (LocalizedText.CURRENT_LANGUAGE)
        {
            case LocalizedText.Language.ENGLISH:
                return $"Preset {slot} loaded.";

            case LocalizedText.Language.FRENCH:
                return $"Préréglage {slot} chargé.";

            case LocalizedText.Language.ITALIAN:
                return $"Preset {slot} caricato.";

            case LocalizedText.Language.GERMAN:
                return $"Preset {slot} geladen.";

            case LocalizedText.Language.SPANISH_SPAIN:
                return $"Preajuste {slot} cargado.";

            case LocalizedText.Language.SPANISH_LATAM:
                return $"Preajuste {slot} cargado.";

            case LocalizedText.Language.PORTUGUESE_BR:
                return $"Predefinição {slot} carregada.";

            case LocalizedText.Language.RUSSIAN:
                return $"Пресет {slot} загружен.";

            case LocalizedText.Language.UKRAINIAN:
                return $"Пресет {slot} завантажено.";

            case LocalizedText.Language.CHINESE_SIMPLIFIED:
                return $"预设 {slot} 已加载。";

            case LocalizedText.Language.CHINESE_TRADITIONAL:
                return $"預設 {slot} 已載入。";

            case LocalizedText.Language.JAPANESE:
                return $"プリセット {slot} を読み込みました。";

            case LocalizedText.Language.KOREAN:
                return $"프리셋 {slot}을 불러왔습니다.";

            case LocalizedText.Language.POLISH:
                return $"Preset {slot} wczytany.";

            case LocalizedText.Language.TURKISH:
                return $"Ön ayar {slot} yüklendi.";

            default:
                return $"Preset {slot} loaded.";
        }
    }

    /// <summary>
    /// Shows the Preset message as a normal line in the game's native PlayerConnectionLog.
    ///
    /// This intentionally routes through the same visible UI as friend
    /// join / leave notifications instead of drawing a separate OnGUI banner,
    /// so Preset notifications look and time out like native game notifications.
    /// </summary>
    private void ShowNativeGameLog(string message)
    {
        PlayerConnectionLog playerLog = Object.FindFirstObjectByType<PlayerConnectionLog>();

        if (playerLog == null)
        {
            return;
        }

        // Play the native sfxJoin clip through this class's own AudioSource.
        PlayNotificationSound(playerLog);

        if (playerLog.text == null)
        {
            return;
        }

        // Removing the previous line first keeps at most one Preset line in the log, so a quick
        // second save replaces the first notice instead of stacking.
        RemoveCurrentLogMessage(playerLog);

        // This exact string, with the newline appended below, is remembered so
        // RemoveCurrentLogMessage can cut just this line and leave the game's own lines in place.
        currentDisplayedColoredText = $"<color={LogColor}>{message}</color>";

        playerLog.text.text += $"{currentDisplayedColoredText}\n";

        // Realtime ignores time scale, so the notice still expires while the game is paused or
        // slowed. Each new message pushes the deadline to 4 s after that message.
        nativeLogExpireTime = Time.realtimeSinceStartup + LogDuration;

        // Only one timeout coroutine runs at a time. A message shown while it waits just moves the
        // deadline it polls.
        if (nativeLogCoroutine == null && owner != null)
        {
            nativeLogCoroutine = owner.StartCoroutine(NativeLogTimeoutRoutine());
        }
    }

    private void RemoveCurrentLogMessage(PlayerConnectionLog playerLog)
    {
        if (playerLog == null || playerLog.text == null || string.IsNullOrEmpty(currentDisplayedColoredText))
        {
            return;
        }

        // Replace removes every exact copy of the line plus its trailing newline.
        playerLog.text.text = playerLog.text.text.Replace($"{currentDisplayedColoredText}\n", "");
    }

    private IEnumerator NativeLogTimeoutRoutine()
    {
        while (Time.realtimeSinceStartup < nativeLogExpireTime)
        {
            yield return null;
        }

        // Looked up again because the log object may have been destroyed or replaced during the
        // wait.
        PlayerConnectionLog playerLog = Object.FindFirstObjectByType<PlayerConnectionLog>();

        if (playerLog != null && playerLog.text != null)
        {
            RemoveCurrentLogMessage(playerLog);
        }

        // Cleared so the next message starts a fresh coroutine and no stale text is searched for.
        currentDisplayedColoredText = "";
        nativeLogCoroutine = null;
    }
}
