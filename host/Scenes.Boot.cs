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
    /// <summary>
    /// Builds the boot scene's objects in this order: the Loader, the LoadingScreen with its UI,
    /// then the splash, which Splash gives the splash_screen animator and a canvas showing
    /// logo_studio.
    /// </summary>
    static void Boot()
    {
        AddLoader(null);
        AddLoadingScreen();
        // SplashScreen is added to a fresh object, and Splash attaches the animator and canvas to
        // that same object.
        Splash(new GameObject("SplashScreen").AddComponent<SplashScreen>(), "splash_screen", "logo_studio");
    }

    static void SplashScreenControllerScene()
    {
        // Same shape as the boot splash with another component, controller and sprite; this method
        // adds nothing else.
        Splash(new GameObject("SplashScreenController").AddComponent<SplashScreenController>(), "splash_screen_controller", "controller_recommended");
    }

    // The splash's animation ends with the End event.
    static void Splash(MonoBehaviour splash, string controller, string sprite)
    {
        // The animator sits on the splash's own object, next to its component; the canvas is a
        // child of that object and holds one image named image.
        AddAnimator(splash.gameObject, controller);
        AddImage(AddCanvas(splash.gameObject, "canvas"), "image", sprite);
    }

    // Kept across scene loads (DontDestroyOnLoad in its Awake); the copy in a later scene destroys itself.
    public static LoadingScreen AddLoadingScreen()
    {
        LoadingScreen loading = new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
        // The text and the bar are built under LoadingUI, the canvas on the LoadingScreen's own
        // object, and the component keeps references to both LoadingUI and ProgressBar.
        loading.LoadingUI = AddCanvas(loading.gameObject, "LoadingUI");
        AddLocalizedText(loading.LoadingUI, "loading_text", "loading_screen_text");
        // ProgressBar holds what AddImage returns; its object name and sprite are both
        // progress_bar.
        loading.ProgressBar = AddImage(loading.LoadingUI, "progress_bar", "progress_bar", 0f, -100f);
        return loading;
    }

    // Its animation plays the intro's sound and ends with OnIntroEnd; cancel skips it. Both load "mission".
    static void IntroScene()
    {
        // The component, animator and canvas share one root object, as for the splashes, and the
        // image shows intro_story.
        GameObject intro = new GameObject("Intro");
        intro.AddComponent<Intro>();
        AddAnimator(intro, "intro");
        AddImage(AddCanvas(intro, "canvas"), "image", "intro_story");
    }

    /// <summary>
    /// Builds the GlobalManager prefab's input data: six hardware joystick maps, each given a fresh
    /// Guid on every call, one ControllerEntry per name, and the keyboard, mouse and fallback
    /// glyphs.
    /// </summary>
    static GameObject GlobalManagerPrefab()
    {
        GlobalManager global = Prefab<GlobalManager>("GlobalManager");
        HardwareJoystickMap[] joysticks = new HardwareJoystickMap[6];
        // names and joysticks are index-aligned, and the six named fields below take the maps by
        // position, so reordering names changes which map each field holds.
        string[] names = { "Microsoft Xbox 360", "Sony DualShock 4", "Nintendo Switch Pro Controller", "Nintendo Switch Joy-Con (Dual)", "Nintendo Switch Joy-Con (L)", "Nintendo Switch Joy-Con (R)" };
        global.Controllers = new GlobalManager.ControllerEntry[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            joysticks[i] = new HardwareJoystickMap { name = names[i], Guid = Guid.NewGuid() };
            // Every controller entry starts with an empty glyph array, not null.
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
            // For every action of the mapping, the element maps bound to it on player 0's keyboard
            // are requested into maps; no other player or device is read.
            ReInput.players.GetPlayer(0).controllers.maps.GetElementMapsWithAction(ReInput.players.GetPlayer(0).controllers.Keyboard, action.id, false, maps);
        }
        foreach (ActionElementMap map in maps)
        {
            // A key bound to several actions gets one glyph: Glyph keeps the text after the first
            // '_', so key_Space stores Space, which is the value this check compares.
            if (!keys.Exists(k => k.ElementIdentifierName == map.elementIdentifierName))
            {
                keys.Add(Glyph("key_" + map.elementIdentifierName));
            }
        }
        // The glyphs keep the order in which their keys were first met.
        global.KeyboardGlyphs = keys.ToArray();
        // Glyph("mouse_Left Mouse Button") stores Left Mouse Button and the sprites
        // glyph_mouse_Left Mouse Button and glyph_mouse_Left Mouse Button_inverse; the kind before
        // the first '_' must itself have no '_'.
        global.MouseGlyphs = new[] { Glyph("mouse_Left Mouse Button"), Glyph("mouse_Right Mouse Button") };
        // These two store controller and key as their element names.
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

    /// <summary>
    /// Builds the SoundManager prefab: two mixers, the groups routed into them, the pause and
    /// reverb snapshots, and one SoundProto table for each kind of sound.
    /// </summary>
    static GameObject SoundManagerPrefab()
    {
        SoundManager sound = Prefab<SoundManager>("SoundManager");
        // These are the names Host.Screen prints on its mixer lines, before each snapshot name and
        // weight.
        sound.MasterMixer = new AudioMixer { name = "MasterMixer" };
        sound.SfxMixer = new AudioMixer { name = "SfxMixer" };
        // Music and Ambient route into MasterMixer; Character, PlayerVoice, EnemyVoice and Other
        // route into SfxMixer.
        sound.MusicMixerGroup = new AudioMixerGroup(sound.MasterMixer, "Music");
        sound.AmbientMixerGroup = new AudioMixerGroup(sound.MasterMixer, "Ambient");
        sound.CharacterSfxMixerGroup = new AudioMixerGroup(sound.SfxMixer, "Character");
        sound.PlayerVoiceSfxMixerGroup = new AudioMixerGroup(sound.SfxMixer, "PlayerVoice");
        sound.EnemyVoiceSfxMixerGroup = new AudioMixerGroup(sound.SfxMixer, "EnemyVoice");
        sound.OtherSfxMixerGroup = new AudioMixerGroup(sound.SfxMixer, "Other");
        // Both pause snapshots belong to MasterMixer, while the reverb pair below belongs to
        // SfxMixer.
        sound.PausedSnapshot = new AudioMixerSnapshot(sound.MasterMixer, "Paused");
        sound.UnpausedSnapshot = new AudioMixerSnapshot(sound.MasterMixer, "Unpaused");
        // The reverb blends weigh two snapshots: the default one and the reverb.
        sound.SfxMixerSnapshots = new[] { new AudioMixerSnapshot(sound.SfxMixer, "snapshot_default"), new AudioMixerSnapshot(sound.SfxMixer, "reverb") };
        // Music: the first track plays during the boss UI, a random one in the mission, the last one in the menu.
        sound.MusicSoundProtos = Sounds(30f, "music_boss music_mission_1 music_mission_2 music_menu");
        // Weather thunder (CameraScript.DoLightning) and the rain weathers' loops (CameraScript.SetWeather).
        sound.AmbientSoundProtos = Sounds(3f, "thunder_outdoor_01 thunder_outdoor_02 thunder_outdoor_03")
            .Concat(Looped(Sounds(60f, "ambient_outside_day_rain_light ambient_outside_day_rain ambient_outside_midnight_rain"))).ToArray();
        // Character, player-voice and enemy-voice sfx share one table.
        sound.CharacterSfxSoundProtos = new[]
        {
            Sounds(0.5f, "unarmed_attack_1..6 hit_1..4 knock_1..3 break_away_1..2 grab_enemy twirl_enemy throw_enemy throw_item",
                "step_1..3 roll_1..2 jump_up_1..2 jump_landing_1..2 eat_1..2 drink_1..2 poo_1..4 use_inventory_item",
                "damage_dot_1..3 damage_special_1..2 player_die player_revive electric_defibrillator drone_die earthquake",
                "acid flame smoke electricity melee_1..2 shovel_1..2 sword_1..3 chainsaw chainsaw_pre_idle gun_empty",
                "assault_rifle crossbow flare_gun flamethrower grenade_launcher pistol rpg shock_gun shotgun",
                "turret_fire turret_machinegun turret_shock"),
            Sounds(1f, "punk_girl_attack_1..6 punk_girl_attack_long_1..3 punk_girl_hit_1..3 punk_girl_laugh_1..2",
                "punk_girl_create_spell punk_girl_hiccup punk_girl_standup punk_girl_zero_hp",
                "wheelchaired_attack_1..3 wheelchaired_attack_long_1..3 wheelchaired_attack_male_1..3 wheelchaired_attack_male_long_1..3",
                "wheelchaired_create_spell_1..5 wheelchaired_hit_1..4 wheelchaired_laugh_1..2 wheelchaired_hiccup wheelchaired_standup",
                "wheelchaired_zero_hp cough_man cough_woman enemy_die_1..5 enrage enraged_infected_male_1..5 enraged_infected_woman",
                "army_commando_attack army_commando_h_attack army_flametrooper_attack army_flametrooper_h_attack army_hazmat_attack",
                "army_hazmat_h_attack army_officer_attack army_officer_h_attack army_soldier_attack army_soldier_h_attack",
                "army_soldier_rpg_attack army_soldier_rpg_h_attack army_woman_attack army_woman_h_attack infected_bat_attack",
                "infected_bulldog_attack infected_businessman_attack infected_businessman_h_attack infected_businessman_s_attack",
                "infected_dustman_attack infected_dustman_h_attack infected_farmer_attack infected_farmer_h_attack infected_gorilla_attack",
                "infected_holidaymaker_attack infected_holidaymaker_h_attack infected_holidaymaker_s_attack infected_owl_attack",
                "infected_rocker_attack infected_rocker_h_attack infected_rocker_run infected_security_attack infected_security_h_attack",
                "infected_security_run infected_tiger_attack infected_vulture_attack infected_warthog_attack infected_woman_attack",
                "infected_woman_h_attack elite_infected_bladearm_attack elite_infected_bladearm_attack_spin elite_infected_bladearm_h_attack",
                "elite_infected_woodcutter_attack elite_infected_woodcutter_attack_charge elite_infected_woodcutter_attack_throw"),
            Sounds(2f, "boss_start_army_heli boss_start_desert_warrior boss_start_mutant_bison boss_start_walker_droid",
                "boss_army_heli_attack_airstrike boss_army_heli_attack_bomb_1..2 boss_army_heli_attack_guided_rocket",
                "boss_army_heli_attack_machinegun boss_army_heli_attack_machinegun_lvl1 boss_army_heli_attack_machinegun_lvl2",
                "boss_army_heli_attack_machinegun_lvl3 boss_army_heli_attack_small_rocket boss_walker_droid_attack_lightning",
                "boss_walker_droid_attack_plasma boss_walker_droid_call_drones boss_walker_droid_call_explosives_1..2",
                "boss_walker_droid_drop_mine elite_army_tracked_robot_attack"),
            Looped(Sounds(2f, "boss_army_heli_rotor_loop")),
            Sounds(20f, "campfire_girl_guitar_1..3"),
        }.SelectMany(p => p).ToArray();
        // Each group is its own array, and SelectMany joins the groups in the listed order. An id
        // with '..' expands: hit_metal_1..4 gives hit_metal_1 to hit_metal_4, the count being the
        // number after '..' and the prefix the id up to its last '_'. Every other id makes one
        // proto. Clip lengths follow the group: 0.5 s, 2 s for the loops, 5 s for music_box and 12
        // s for intro_story.
        sound.OtherSfxSoundProtos = new[]
        {
            Sounds(0.5f, "break_car break_cloth break_metal_1..2 break_pot_1..2 break_stone break_wood_1..3",
                "hit_cloth hit_metal_1..4 hit_pot hit_stone_1..2 hit_undefined_1..2 hit_wood_1..4 landing_chest_1..2 open_cage",
                "impact_acid impact_barrel impact_bodypart impact_electric impact_glass explosion_1..2 explosion_small_1..2",
                "fallen_arrows item_buy panel_left_right panel_on_off music_box_end",
                "pick_up_blueprint pick_up_cell pick_up_cloth pick_up_coin pick_up_heal pick_up_item",
                "attack_dog bee cat dog dragon eagle elephant magpie pig polar_bear ram ray sardine snake"),
            Looped(Sounds(2f, "loop_acid loop_fire loop_smoke")),
            Sounds(5f, "music_box"),
            Sounds(12f, "intro_story"),
        }.SelectMany(p => p).ToArray();
        // The prefab root, which carries the SoundManager and every table set above.
        return sound.gameObject;
    }

    // Placeholder clips of that length, one for each id of the space-separated lists; "name_1..3" stands for
    // name_1, name_2 and name_3, as the code builds them with Random.Range(1, 4).
    public static SoundProto[] Sounds(float length, params string[] ids) => ids
        .SelectMany(list => list.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        .SelectMany(id => id.Contains("..")
            ? Enumerable.Range(1, int.Parse(id.Substring(id.IndexOf("..") + 2))).Select(n => id.Substring(0, id.LastIndexOf('_') + 1) + n)
            : new[] { id })
        .Select(id => new SoundProto { SoundID = id, SoundClip = AudioClip.Create(id, length) })
        .ToArray();

    /// <summary>
    /// Sets Loop on each proto of the array in place and returns that same array, so it can wrap a
    /// Sounds call inside an expression.
    /// </summary>
    static SoundProto[] Looped(SoundProto[] protos)
    {
        foreach (SoundProto proto in protos)
        {
            proto.Loop = true;
        }
        return protos;
    }
}
