// The boot scene (Loader, LoadingScreen, splash), the second splash scene, the intro, and the manager prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Rewired.Data.Mapping;
using UnityEngine;
using UnityEngine.Audio;

public static partial class Scenes
{
    static void Boot()
    {
        AddLoader(null);
        AddLoadingScreen();
        Splash(new GameObject("SplashScreen").AddComponent<SplashScreen>(), "splash_screen", "logo_studio");
    }

    static void SplashScreenControllerScene()
    {
        Splash(new GameObject("SplashScreenController").AddComponent<SplashScreenController>(), "splash_screen_controller", "controller_recommended");
    }

    // The splash's animation ends with the End event.
    static void Splash(MonoBehaviour splash, string controller, string sprite)
    {
        AddAnimator(splash.gameObject, controller);
        AddImage(AddCanvas(splash.gameObject, "canvas"), "image", sprite);
    }

    // Kept across scene loads (DontDestroyOnLoad in its Awake); the copy in a later scene destroys itself.
    public static LoadingScreen AddLoadingScreen()
    {
        LoadingScreen loading = new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
        loading.LoadingUI = AddCanvas(loading.gameObject, "LoadingUI");
        AddText(loading.LoadingUI, "loading_text", "Loading...");
        loading.ProgressBar = AddImage(loading.LoadingUI, "progress_bar", "progress_bar", 0f, -100f);
        return loading;
    }

    // Its animation plays the intro's sound and ends with OnIntroEnd; cancel skips it. Both load "mission".
    static void IntroScene()
    {
        GameObject intro = new GameObject("Intro");
        intro.AddComponent<Intro>();
        AddAnimator(intro, "intro");
        AddImage(AddCanvas(intro, "canvas"), "image", "intro_story");
    }

    static GameObject GlobalManagerPrefab()
    {
        GlobalManager global = Prefab<GlobalManager>("GlobalManager");
        HardwareJoystickMap[] joysticks = new HardwareJoystickMap[6];
        string[] names = { "Microsoft Xbox 360", "Sony DualShock 4", "Nintendo Switch Pro Controller", "Nintendo Switch Joy-Con (Dual)", "Nintendo Switch Joy-Con (L)", "Nintendo Switch Joy-Con (R)" };
        global.Controllers = new GlobalManager.ControllerEntry[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            joysticks[i] = new HardwareJoystickMap { name = names[i], Guid = Guid.NewGuid() };
            global.Controllers[i] = new GlobalManager.ControllerEntry { Name = names[i], Joystick = joysticks[i], Glyphs = new GlobalManager.GlyphEntry[0] };
        }
        global.Joystick_MicrosoftXbox360 = joysticks[0];
        global.Joystick_SonyDualShock4 = joysticks[1];
        global.Joystick_NintendoSwitchProController = joysticks[2];
        global.Joystick_NintendoSwitchJoyCon_Dual = joysticks[3];
        global.Joystick_NintendoSwitchJoyCon_Left = joysticks[4];
        global.Joystick_NintendoSwitchJoyCon_Right = joysticks[5];

        // One glyph for each keyboard key of the action table, and the mouse buttons.
        List<GlobalManager.GlyphEntry> keys = new List<GlobalManager.GlyphEntry>();
        List<ActionElementMap> maps = new List<ActionElementMap>();
        foreach (InputAction action in ReInput.mapping.Actions)
        {
            ReInput.players.GetPlayer(0).controllers.maps.GetElementMapsWithAction(ReInput.players.GetPlayer(0).controllers.Keyboard, action.id, false, maps);
        }
        foreach (ActionElementMap map in maps)
        {
            if (!keys.Exists(k => k.ElementIdentifierName == map.elementIdentifierName))
            {
                keys.Add(Glyph("key_" + map.elementIdentifierName));
            }
        }
        global.KeyboardGlyphs = keys.ToArray();
        global.MouseGlyphs = new[] { Glyph("mouse_Left Mouse Button"), Glyph("mouse_Right Mouse Button") };
        global.UnknownControllerGlyph = Glyph("unknown_controller");
        global.UnknownKeyboardGlyph = Glyph("unknown_key");
        return global.gameObject;
    }

    // The glyph of "<kind>_<element>": sprites of that name, and "_inverse".
    static GlobalManager.GlyphEntry Glyph(string sprite) => new GlobalManager.GlyphEntry
    {
        ElementIdentifierName = sprite.Substring(sprite.IndexOf('_') + 1),
        Glyph = Placeholder("glyph_" + sprite),
        GlyphInverse = Placeholder("glyph_" + sprite + "_inverse"),
    };

    static GameObject SoundManagerPrefab()
    {
        SoundManager sound = Prefab<SoundManager>("SoundManager");
        sound.MasterMixer = new AudioMixer { name = "MasterMixer" };
        sound.SfxMixer = new AudioMixer { name = "SfxMixer" };
        sound.MusicMixerGroup = new AudioMixerGroup(sound.MasterMixer, "Music");
        sound.AmbientMixerGroup = new AudioMixerGroup(sound.MasterMixer, "Ambient");
        sound.CharacterSfxMixerGroup = new AudioMixerGroup(sound.SfxMixer, "Character");
        sound.PlayerVoiceSfxMixerGroup = new AudioMixerGroup(sound.SfxMixer, "PlayerVoice");
        sound.EnemyVoiceSfxMixerGroup = new AudioMixerGroup(sound.SfxMixer, "EnemyVoice");
        sound.OtherSfxMixerGroup = new AudioMixerGroup(sound.SfxMixer, "Other");
        sound.PausedSnapshot = new AudioMixerSnapshot(sound.MasterMixer, "Paused");
        sound.UnpausedSnapshot = new AudioMixerSnapshot(sound.MasterMixer, "Unpaused");
        sound.SfxMixerSnapshots = new AudioMixerSnapshot[4];
        foreach (SoundManager.eSfxMixerSnapshots s in Enum.GetValues(typeof(SoundManager.eSfxMixerSnapshots)))
        {
            sound.SfxMixerSnapshots[(int)s] = new AudioMixerSnapshot(sound.SfxMixer, s.ToString());
        }
        // Music: the first track plays during the boss UI, a random one in the mission, the last one in the menu.
        sound.MusicSoundProtos = Sounds(120f, "music_boss", "music_mission_1", "music_mission_2", "music_menu");
        sound.AmbientSoundProtos = new SoundProto[0];
        sound.CharacterSfxSoundProtos = Sounds(0.5f, "wheelchaired_attack_1", "army_commando_h_attack");
        sound.OtherSfxSoundProtos = Sounds(0.5f, "break_pot_2").Concat(Sounds(10f, "intro_story")).ToArray();
        return sound.gameObject;
    }

    // Placeholder clips of that length, one for each id.
    public static SoundProto[] Sounds(float length, params string[] ids) =>
        Array.ConvertAll(ids, id => new SoundProto { SoundID = id, SoundClip = AudioClip.Create(id, length) });
}
