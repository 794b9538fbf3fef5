using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text;
using System;
using Rewired;
using Rewired.Data.Mapping;

public class GlobalManager : MonoBehaviour {

    public bool SinglePlayer = true; //For UI

    private bool DisableRefreshControllerGlyphsNextFrame;
    [HideInInspector]
    public bool RefreshControllerGlyphs = true;

    public enum eControllerIconType
    {
        autodetected = 0,
        ms_xbox = 1,
        sony_ps4 = 2,
        nintendo_switch_pro = 3,
        nintendo_switch_joycon_dual = 4,
        nintendo_switch_joycon_left = 5,
        nintendo_switch_joycon_right = 6
    };

    public enum eDisplayMode
    {
        fullscreen = 0,
        window_1920x1080 = 1,
        window_1600x900 = 2,
        window_1280x720 = 3,
        window_960x540 = 4,
        window_640x360 = 5
    };

    public static GlobalManager _Instance = null;
    public HardwareJoystickMap Joystick_MicrosoftXbox360;
    public HardwareJoystickMap Joystick_SonyDualShock4;
    public HardwareJoystickMap Joystick_NintendoSwitchProController;
    public HardwareJoystickMap Joystick_NintendoSwitchJoyCon_Dual;
    public HardwareJoystickMap Joystick_NintendoSwitchJoyCon_Left;
    public HardwareJoystickMap Joystick_NintendoSwitchJoyCon_Right;

    private Controller[] ActiveControllers;

    [Serializable]
    public class GlyphEntry
    {
        public string ElementIdentifierName;
        public string ControllerTemplateDescriptiveName;
        public Sprite Glyph;
        public Sprite GlyphInverse;
        public eAxisRange AxisRange;

        public enum eAxisRange
        {
            not_important = 0,
            full = 1,
            positive = 2,
            negative = 3
        }

        /// <summary>
        /// Returns null when the chosen sprite is unassigned.
        /// </summary>
        public Sprite GetGlyph(bool inverse)
        {
            if (inverse)
            {
                return GlyphInverse;
            }
            return Glyph;
        }
    }

    [Serializable]
    public class ControllerEntry
    {
        public string Name;
        public HardwareJoystickMap Joystick;
        public GlyphEntry[] Glyphs;

        /// <summary>
        /// The first non-null entry with this element name wins, whatever its AxisRange.
        /// </summary>
        public Sprite GetGlyphByElementIdentifierName(string elementIdentifierName, bool inverse, GlyphEntry.eAxisRange axisRange)
        {
            if (Glyphs == null)
            {
                return null;
            }
            for (int i = 0; i < Glyphs.Length; i++)
            {
                if (Glyphs[i] == null)
                {
                    continue;
                }
                if (Glyphs[i].ElementIdentifierName != elementIdentifierName)
                {
                    continue;
                }
                return Glyphs[i].GetGlyph(inverse);
            }
            return null;
        }

        /// <summary>
        /// An entry marked not_important matches any requested range, so entry order matters.
        /// Example: with (X, not_important) listed before (X, positive), a request for positive
        /// returns the first entry.
        /// </summary>
        public Sprite GetGlyphByControllerTemplateDescriptiveName(string controllerTemplateDescriptiveName, bool inverse, GlyphEntry.eAxisRange axisRange)
        {
            if (Glyphs == null)
            {
                return null;
            }
            for (int i = 0; i < Glyphs.Length; i++)
            {
                if (Glyphs[i] == null)
                {
                    continue;
                }
                if (Glyphs[i].ControllerTemplateDescriptiveName != controllerTemplateDescriptiveName)
                {
                    continue;
                }
                if (Glyphs[i].AxisRange != GlyphEntry.eAxisRange.not_important)
                {
                    if (Glyphs[i].AxisRange != axisRange)
                    {
                        continue;
                    }
                }
                return Glyphs[i].GetGlyph(inverse);
            }
            return null;
        }
    }

    public ControllerEntry[] Controllers;
    public GlyphEntry[] KeyboardGlyphs;
    public GlyphEntry[] MouseGlyphs;
    public GlyphEntry UnknownControllerGlyph;
    public GlyphEntry UnknownKeyboardGlyph;

    /// <summary>
    /// These are PlayerPrefs keys, and the suffix names the stored type. Changing a value orphans
    /// settings already saved under the old key. The volume keys are also passed as mixer parameter
    /// names.
    /// </summary>
    public const string LANGUAGE_STRING = "language";
    public const string CAMERA_SHAKE_INT = "camera_shake";
    public const string CONTROLLER_ICONS_INT = "controller_icons";

    public const string DISPLAY_MODE_INT = "display_mode";
    public const string ANISOTROPIC_FILTERING_INT = "anisotropic_filtering";
    public const string ANTI_ALIASING_INT = "anti_aliasing";
    public const string VSYNC_INT = "vsync";

    public const string MUTE_INT = "mute";
    public const string MAIN_VOLUME_F = "main_volume";
    public const string MUSIC_VOLUME_F = "music_volume";
    public const string SFX_VOLUME_F = "sfx_volume";
    public const string PLAYER_VOICE_VOLUME_F = "player_voice_volume";
    public const string ENEMY_VOICE_VOLUME_F = "enemy_voice_volume";

    [HideInInspector]
    public eControllerIconType ControllerIconType;

    private string Language = "en";
    private bool CameraShake = true;

    /// <summary>
    /// The first instance is kept and survives scene loads. Any later copy destroys itself, so
    /// settings live in one object.
    /// </summary>
    private void Awake()
    {
        if (_Instance == null)
        {
            _Instance = this;
            DontDestroyOnLoad(gameObject);
        } else if (_Instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Gameplay and video settings are applied on start; audio settings are not loaded here.
        LoadGameplayOptionValuesFromPlayerPrefs();
        LoadVideoOptionValuesFromPlayerPrefs();
        SceneManager.sceneLoaded += OnSceneLoaded;

        if (ActiveControllers == null)
        {
            // One slot per Rewired player, indexed the same way as ReInput.players.GetPlayer.
            ActiveControllers = new Controller[ReInput.players.playerCount];
        }

        // Slots start null, so any player who already has a last active controller counts as
        // changed on the first Update and triggers a refresh.
        for (int i = 0; i < ActiveControllers.Length; i++)
        {
            ActiveControllers[i] = null;
        }

        if (SteamManager.Initialized)
        {
            // The Steam name is only logged.
            string steamUsername = Steamworks.SteamFriends.GetPersonaName();
            Debug.Log("Steam Profile Name: " + steamUsername);
        }
    }

    void Update()
    {
        for (int i = 0; i < ActiveControllers.Length; i++)
        {
            Player p = ReInput.players.GetPlayer(i);
            if (p == null)
            {
                continue;
            }
            // Compared by reference with the player's last active controller. A change requests a
            // glyph repaint, which LateUpdate clears a frame later.
            if (ActiveControllers[i] != p.controllers.GetLastActiveController())
            {
                ActiveControllers[i] = p.controllers.GetLastActiveController();
                RefreshControllerGlyphs = true;
            }
        }
    }

    /// <summary>
    /// Keeps RefreshControllerGlyphs true for one extra frame, so every reader's Update sees it
    /// whatever the script order. Example: if it is set during frame 5, this arms the clear in
    /// frame 5 and drops both flags in the LateUpdate of frame 6. A request raised during frame 6
    /// is absorbed into the same pulse.
    /// </summary>
    private void LateUpdate()
    {
        if (DisableRefreshControllerGlyphsNextFrame)
        {
            DisableRefreshControllerGlyphsNextFrame = false;
            RefreshControllerGlyphs = false;
        }

        if (RefreshControllerGlyphs)
        {
            if (!DisableRefreshControllerGlyphsNextFrame)
            {
                DisableRefreshControllerGlyphsNextFrame = true;
            }
        }
    }

    public bool HaveGlyphsForThisController(Guid joystickGuid)
    {
        if (_Instance == null)
        {
            return false;
        }

        for (int i = 0; i < Controllers.Length; i++)
        {
            if (_Instance.Controllers[i].Joystick.Guid == joystickGuid)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only the first entry whose hardware map GUID matches is searched. A later entry with the
    /// same GUID is never reached, even when the first yields null.
    /// </summary>
    public Sprite GetGlyphByElementIdentifierName(Guid joystickGuid, string elementIdentifierName, bool inverse, GlyphEntry.eAxisRange axisRange)
    {
        if (_Instance == null)
        {
            return null;
        }
        if (_Instance.Controllers == null)
        {
            return null;
        }
        for (int i = 0; i < Controllers.Length; i++)
        {
            if (_Instance.Controllers[i] == null)
            {
                continue;
            }
            if (_Instance.Controllers[i].Joystick == null)
            {
                continue;
            }
            if (_Instance.Controllers[i].Joystick.Guid != joystickGuid)
            {
                continue;
            }
            return _Instance.Controllers[i].GetGlyphByElementIdentifierName(elementIdentifierName, inverse, axisRange);
        }
        return null;
    }

    public Sprite GetGlyphByControllerTemplateDescriptiveName(Guid joystickGuid, string controllerTemplateDescriptiveName, bool inverse, GlyphEntry.eAxisRange axisRange)
    {
        if (_Instance == null)
        {
            return null;
        }
        if (_Instance.Controllers == null)
        {
            return null;
        }
        for (int i = 0; i < Controllers.Length; i++)
        {
            if (_Instance.Controllers[i] == null)
            {
                continue;
            }
            if (_Instance.Controllers[i].Joystick == null)
            {
                continue;
            }
            if (_Instance.Controllers[i].Joystick.Guid != joystickGuid)
            {
                continue;
            }
            return _Instance.Controllers[i].GetGlyphByControllerTemplateDescriptiveName(controllerTemplateDescriptiveName, inverse, axisRange);
        }
        return null;
    }

    /// <summary>
    /// The first entry with this element name wins, and null is returned when none matches. The
    /// mouse lookup follows the same rule.
    /// </summary>
    public Sprite GetKeyboardGlyph(string elementIdentifierName, bool inverse)
    {
        if (_Instance == null)
        {
            return null;
        }
        if (_Instance.KeyboardGlyphs == null)
        {
            return null;
        }
        for (int i = 0; i < KeyboardGlyphs.Length; i++)
        {
            if (KeyboardGlyphs[i] == null)
            {
                continue;
            }
            if (KeyboardGlyphs[i].ElementIdentifierName != elementIdentifierName)
            {
                continue;
            }
            return KeyboardGlyphs[i].GetGlyph(inverse);
        }
        return null;
    }

    public Sprite GetMouseGlyph(string elementIdentifierName, bool inverse)
    {
        if (_Instance == null)
        {
            return null;
        }
        if (_Instance.MouseGlyphs == null)
        {
            return null;
        }
        for (int i = 0; i < MouseGlyphs.Length; i++)
        {
            if (MouseGlyphs[i] == null)
            {
                continue;
            }
            if (MouseGlyphs[i].ElementIdentifierName != elementIdentifierName)
            {
                continue;
            }
            return MouseGlyphs[i].GetGlyph(inverse);
        }
        return null;
    }

    /// <summary>
    /// Returns the lowest-indexed player with at least one joystick assigned, or null when no
    /// player has one.
    /// </summary>
    private Player FindFirstPlayerWithJoystick()
    {
        IList<Player> list = ReInput.players.Players;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].controllers.joystickCount > 0)
            {
                return list[i];
            }
        }
        return null;
    }

    public Controller GetActiveController(int playerControllerID, ShowControllerGlyph.eForcedGlyphType forcedGlyphType, out Player p)
    {
        // playerControllerID is 1-based: ID 1 reads Rewired player 0.
        p = ReInput.players.GetPlayer(playerControllerID - 1);
        Controller activeController = p.controllers.GetLastActiveController();

        // p may be switched to another player here, the first one in the list with a joystick,
        // when this player's last active controller is not a joystick. Callers must use the
        // returned p. This branch returns null only when no player has a joystick.
        if (forcedGlyphType == ShowControllerGlyph.eForcedGlyphType.controller)
        {
            if (activeController == null || activeController.type != ControllerType.Joystick)
            {
                p = FindFirstPlayerWithJoystick();
                if (p == null)
                {
                    return null;
                }
                activeController = p.controllers.Joysticks[0];
            }
        }
        else if (forcedGlyphType == ShowControllerGlyph.eForcedGlyphType.keyboard_or_mouse)
        {
            // Keyboard is returned whatever this player last used.
            activeController = p.controllers.Keyboard;
        }
        else
        {
            // With no recent input, a joystick is preferred over the keyboard.
            if (activeController == null)
            {
                if (p.controllers.joystickCount > 0)
                {
                    activeController = p.controllers.Joysticks[0];
                }
                else
                {
                    activeController = p.controllers.Keyboard;
                }
            }
            // Mouse input is reported as the keyboard so one glyph set covers both.
            if (activeController == p.controllers.Mouse)
            {
                activeController = p.controllers.Keyboard;
            }
        }

        return activeController;
    }

    public bool IsKeyboardControllerActive(int playerControllerID)
    {
        Player p;
        Controller activeController = GetActiveController(playerControllerID, ShowControllerGlyph.eForcedGlyphType.nothing, out p);
        if (activeController != null)
        {
            // Keyboard, mouse and any other non-joystick controller count as keyboard. Returns
            // false when nothing resolves.
            return activeController.type != ControllerType.Joystick;
        }
        return false;
    }

    public void LoadGameplayOptionValuesFromPlayerPrefs()
    {
        SetLanguage(GetLanguage());
        SetCameraShake(GetCameraShake(true));
        SetControllerIcons(GetControllerIcons());
    }

    public void LoadVideoOptionValuesFromPlayerPrefs()
    {
        SetDisplayMode(GetDisplayMode());
        SetAnisotropicFiltering(GetAnisotropicFiltering());
        SetAntiAliasing(GetAntiAliasing());
        SetVSync(GetVSync());
    }

    /// <summary>
    /// Main volume is applied before mute, so a stored mute leaves the mixer at zero instead of
    /// being overwritten by the main volume.
    /// </summary>
    public void LoadAudioOptionValuesFromPlayerPrefs()
    {
        SetMainVolume(GetMainVolume());
        SetMuted(GetIsMuted());
        SetMusicVolume(GetMusicVolume());
        SetSfxVolume(GetSfxVolume());
        SetPlayerVoiceVolume(GetPlayerVoiceVolume());
        SetEnemyVoiceVolume(GetEnemyVoiceVolume());
    }

    /// <summary>
    /// Only stores the code; this method does not reload localized text.
    /// </summary>
    public void SetLanguage(string value)
    {
        PlayerPrefs.SetString(LANGUAGE_STRING, value);
        Language = value;
    }

    public string GetLanguage()
    {
        return PlayerPrefs.GetString(LANGUAGE_STRING, "en");
    }

    public void SetCameraShake(bool value)
    {
        PlayerPrefs.SetInt(CAMERA_SHAKE_INT, value ? 1 : 0);
        CameraShake = value;
    }

    /// <summary>
    /// false returns the cached value. true reads PlayerPrefs, where a missing key means on and any
    /// stored value other than 1 means off.
    /// </summary>
    public bool GetCameraShake(bool fromPlayerPrefs)
    {
        if (!fromPlayerPrefs)
        {
            return CameraShake;
        }
        return PlayerPrefs.GetInt(CAMERA_SHAKE_INT, 1) == 1;
    }

    /// <summary>
    /// value follows the eControllerIconType numbering. A value outside 0 to 6 is still saved but
    /// leaves ControllerIconType unchanged.
    /// </summary>
    public void SetControllerIcons(int value)
    {
        PlayerPrefs.SetInt(CONTROLLER_ICONS_INT, value);
        switch (value)
        {
            case 0: ControllerIconType = eControllerIconType.autodetected; break;
            case 1: ControllerIconType = eControllerIconType.ms_xbox; break;
            case 2: ControllerIconType = eControllerIconType.sony_ps4; break;
            case 3: ControllerIconType = eControllerIconType.nintendo_switch_pro; break;
            case 4: ControllerIconType = eControllerIconType.nintendo_switch_joycon_dual; break;
            case 5: ControllerIconType = eControllerIconType.nintendo_switch_joycon_left; break;
            case 6: ControllerIconType = eControllerIconType.nintendo_switch_joycon_right; break;
        }
        RefreshControllerGlyphs = true; //This will force a repaint for all elements that handle this
    }

    public int GetControllerIcons()
    {
        return PlayerPrefs.GetInt(CONTROLLER_ICONS_INT, 0);
    }

    /// <summary>
    /// value follows the eDisplayMode numbering, and mode 0 is fullscreen at 1920x1080. A value
    /// outside 0 to 5 is saved but changes nothing.
    /// </summary>
    public void SetDisplayMode(int value)
    {
        PlayerPrefs.SetInt(DISPLAY_MODE_INT, value);
        switch (value)
        {
            case 0: Screen.SetResolution(1920, 1080, true); Screen.fullScreen = true; break;
            case 1: Screen.fullScreen = false; Screen.SetResolution(1920, 1080, false); break;
            case 2: Screen.fullScreen = false; Screen.SetResolution(1600, 900, false); break;
            case 3: Screen.fullScreen = false; Screen.SetResolution(1280, 720, false); break;
            case 4: Screen.fullScreen = false; Screen.SetResolution(960, 540, false); break;
            case 5: Screen.fullScreen = false; Screen.SetResolution(640, 360, false); break;
        }
    }

    public int GetDisplayMode()
    {
        return PlayerPrefs.GetInt(DISPLAY_MODE_INT, 0);
    }

    public void SetAnisotropicFiltering(bool value)
    {
        PlayerPrefs.SetInt(ANISOTROPIC_FILTERING_INT, value ? 1 : 0);
        QualitySettings.anisotropicFiltering = value ? AnisotropicFiltering.ForceEnable : AnisotropicFiltering.Disable;
    }

    /// <summary>
    /// A missing key defaults to on. Anti-aliasing and vsync use the same default.
    /// </summary>
    public bool GetAnisotropicFiltering()
    {
        return PlayerPrefs.GetInt(ANISOTROPIC_FILTERING_INT, 1) == 1;
    }

    public void SetAntiAliasing(bool value)
    {
        PlayerPrefs.SetInt(ANTI_ALIASING_INT, value ? 1 : 0);
        // 2 is the MSAA sample count; 0 turns anti-aliasing off.
        QualitySettings.antiAliasing = value ? 2 : 0;
    }

    public bool GetAntiAliasing()
    {
        return PlayerPrefs.GetInt(ANTI_ALIASING_INT, 1) == 1;
    }

    public void SetVSync(bool value)
    {
        PlayerPrefs.SetInt(VSYNC_INT, value ? 1 : 0);
        // 1 syncs to every vertical blank; 0 disables vsync.
        QualitySettings.vSyncCount = value ? 1 : 0;
    }

    public bool GetVSync()
    {
        return PlayerPrefs.GetInt(VSYNC_INT, 1) == 1;
    }

    /// <summary>
    /// Muting writes zero to the mixer but leaves the stored main volume, so unmuting restores it.
    /// SoundManager._Instance must exist.
    /// </summary>
    public void SetMuted(bool muted)
    {
        PlayerPrefs.SetInt(MUTE_INT, muted ? 1 : 0);
        if (muted)
        {
            SoundManager._Instance.SetMasterMixerVolume(MAIN_VOLUME_F, 0f);
        }
        else
        {
            SoundManager._Instance.SetMasterMixerVolume(MAIN_VOLUME_F, GetMainVolume());
        }
    }

    public bool GetIsMuted()
    {
        return PlayerPrefs.GetInt(MUTE_INT, 0) == 1;
    }

    /// <summary>
    /// Volumes are clamped to 0 to 1 on both set and get, so a stored value outside that range
    /// still reads back in range. The default is 0.9.
    /// </summary>
    public void SetMainVolume(float volume)
    {
        volume = Mathf.Clamp(volume, 0f, 1f);
        PlayerPrefs.SetFloat(MAIN_VOLUME_F, volume);
        SoundManager._Instance.SetMasterMixerVolume(MAIN_VOLUME_F, volume);
    }

    public float GetMainVolume()
    {
        return Mathf.Clamp(PlayerPrefs.GetFloat(MAIN_VOLUME_F, 0.9f), 0f, 1f);
    }

    public void SetMusicVolume(float volume)
    {
        volume = Mathf.Clamp(volume, 0f, 1f);
        PlayerPrefs.SetFloat(MUSIC_VOLUME_F, volume);
        SoundManager._Instance.SetMasterMixerVolume(MUSIC_VOLUME_F, volume);
    }

    public float GetMusicVolume()
    {
        return Mathf.Clamp(PlayerPrefs.GetFloat(MUSIC_VOLUME_F, 0.9f), 0f, 1f);
    }

    public void SetSfxVolume(float volume)
    {
        volume = Mathf.Clamp(volume, 0f, 1f);
        PlayerPrefs.SetFloat(SFX_VOLUME_F, volume);
        SoundManager._Instance.SetMasterMixerVolume(SFX_VOLUME_F, volume);
    }

    public float GetSfxVolume()
    {
        return Mathf.Clamp(PlayerPrefs.GetFloat(SFX_VOLUME_F, 0.9f), 0f, 1f);
    }

    /// <summary>
    /// Voice volumes go to the SFX mixer; the other volumes go to the master mixer.
    /// </summary>
    public void SetPlayerVoiceVolume(float volume)
    {
        volume = Mathf.Clamp(volume, 0f, 1f);
        PlayerPrefs.SetFloat(PLAYER_VOICE_VOLUME_F, volume);
        SoundManager._Instance.SetSfxMixerVolume(PLAYER_VOICE_VOLUME_F, volume);
    }

    public float GetPlayerVoiceVolume()
    {
        return Mathf.Clamp(PlayerPrefs.GetFloat(PLAYER_VOICE_VOLUME_F, 0.9f), 0f, 1f);
    }

    public void SetEnemyVoiceVolume(float volume)
    {
        volume = Mathf.Clamp(volume, 0f, 1f);
        PlayerPrefs.SetFloat(ENEMY_VOICE_VOLUME_F, volume);
        SoundManager._Instance.SetSfxMixerVolume(ENEMY_VOICE_VOLUME_F, volume);
    }

    public float GetEnemyVoiceVolume()
    {
        return Mathf.Clamp(PlayerPrefs.GetFloat(ENEMY_VOICE_VOLUME_F, 0.9f), 0f, 1f);
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        
    }
}
