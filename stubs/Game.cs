// Stand-in for the game's own classes that the plug-in calls: only those members. It is not the
// game; the example builds the scene from them.
using System;
using System.Collections.Generic;

using Photon.Pun;
using Photon.Realtime;

using TMPro;

using UnityEngine;
using UnityEngine.Audio;

using Zorro.Core;

namespace Zorro.Core
{
    public static class GameHandler
    {
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        /// <summary>
        /// One service of each type, made on first ask.
        /// </summary>
        public static T GetService<T>() where T : new()
        {
            if (!Services.TryGetValue(typeof(T), out object service))
            {
                service = new T();
                Services[typeof(T)] = service;
            }

            return (T)service;
        }
    }
}

public class PersistentPlayerDataService
{
    private readonly Dictionary<Player, PersistentPlayerData> players = new Dictionary<Player, PersistentPlayerData>();

    public PersistentPlayerData GetPlayerData(Player player)
    {
        if (!players.TryGetValue(player, out PersistentPlayerData data))
        {
            data = new PersistentPlayerData();
            players[player] = data;
        }

        return data;
    }
}

public class PersistentPlayerData
{
    public CharacterCustomizationData customizationData = new CharacterCustomizationData();
}

public class CharacterCustomizationData
{
    public int currentSkin;
    public int currentAccessory;
    public int currentEyes;
    public int currentMouth;
    public int currentOutfit;
    public int currentHat;
    public int currentSash;
}

public class CustomizationOption : UnityEngine.Object
{
}

public class Customization : MonoBehaviour
{
    public static Customization Instance;

    public CustomizationOption[] skins;
    public CustomizationOption[] accessories;
    public CustomizationOption[] eyes;
    public CustomizationOption[] mouths;
    public CustomizationOption[] fits;
    public CustomizationOption[] hats;
    public CustomizationOption[] sashes;
}

public class PassportManager : MonoBehaviour
{
    public static PassportManager instance;

    public bool isOpen;
    public bool inputActive;
    public GameObject uiObject;

    /// <summary>
    /// What the passport's arrow buttons do: the part whose option list holds the option takes the
    /// index, on the local player's customization.
    /// </summary>
    public void SetOption(CustomizationOption option, int index)
    {
        Customization customization = Customization.Instance;
        CharacterCustomizationData data = GameHandler.GetService<PersistentPlayerDataService>().GetPlayerData(PhotonNetwork.LocalPlayer).customizationData;

        if (Array.IndexOf(customization.skins, option) >= 0)
        {
            data.currentSkin = index;
        }
        else if (Array.IndexOf(customization.accessories, option) >= 0)
        {
            data.currentAccessory = index;
        }
        else if (Array.IndexOf(customization.eyes, option) >= 0)
        {
            data.currentEyes = index;
        }
        else if (Array.IndexOf(customization.mouths, option) >= 0)
        {
            data.currentMouth = index;
        }
        else if (Array.IndexOf(customization.fits, option) >= 0)
        {
            data.currentOutfit = index;
        }
        else if (Array.IndexOf(customization.hats, option) >= 0)
        {
            data.currentHat = index;
        }
        else if (Array.IndexOf(customization.sashes, option) >= 0)
        {
            data.currentSash = index;
        }
    }

    /// <summary>
    /// Refreshes the passport's display, which the stand-in does not have.
    /// </summary>
    public void SetButtons(bool interactable)
    {
    }
}

public class PlayerConnectionLog : MonoBehaviour
{
    public TextMeshProUGUI text;
    public SFX_Instance sfxJoin;
}

public class SFX_Instance
{
    public AudioClip[] clips;
    public SFX_Settings settings;

    public AudioClip GetClip()
    {
        int index = (int)UnityEngine.Random.Range(0f, clips.Length);
        return clips[Math.Min(index, clips.Length - 1)];
    }
}

public class SFX_Settings
{
    public float volume = 1f;
    public float volume_Variation;
    public float pitch = 1f;
    public float pitch_Variation;
}

public class SFX_Player : MonoBehaviour
{
    public static SFX_Player instance;

    public AudioMixerGroup defaultMixerGroup;
}

public static class LocalizedText
{
    public static Language CURRENT_LANGUAGE;

    public enum Language
    {
        ENGLISH,
        FRENCH,
        ITALIAN,
        GERMAN,
        SPANISH_SPAIN,
        SPANISH_LATAM,
        PORTUGUESE_BR,
        RUSSIAN,
        UKRAINIAN,
        CHINESE_SIMPLIFIED,
        CHINESE_TRADITIONAL,
        JAPANESE,
        KOREAN,
        POLISH,
        TURKISH
    }
}
