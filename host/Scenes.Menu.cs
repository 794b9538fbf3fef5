// The "menu" scene: MenuManager with its pages, the EventSystem and Rewired's ControlMapper.
using System;
using System.Collections.Generic;
using Rewired.UI.ControlMapper;
using UnityEngine;
using Type = MenuManager.eMenuType;

public static partial class Scenes
{
    /// <summary>
    /// Builds the menu scene: the event system, then a MenuManager with its camera and fade image,
    /// then every page in turn. Each page is registered with its eMenuType in the menus list, which
    /// becomes the manager's _Menus at the end.
    /// </summary>
    static void Menu()
    {
        AddEventSystem();
        MenuManager manager = new GameObject("MenuManager").AddComponent<MenuManager>();
        manager.MenuCamera = Child(manager.gameObject, "menu_camera").AddComponent<Camera>();
        manager.FadeImage = AddImage(AddCanvas(manager.gameObject, "fade_canvas"), "fade_image", null);
        List<MenuManager.MenuTypeProperty> menus = new List<MenuManager.MenuTypeProperty>();
        // Enum.Parse turns the page's type string into an eMenuType, so each type name passed to
        // Page must match an enum member exactly, or the parse throws. The same delegate is handed
        // to AddOptionsPages, so the options pages land in this list too.
        Action<string, MenuPage> menu = (type, page) => menus.Add(new MenuManager.MenuTypeProperty { Type = (Type)Enum.Parse(typeof(Type), type), Page = page });

        // This page gets no buttons; its return value is dropped, and the manager reaches it only
        // through menus.
        Page<PressAButtonMenu>(menu, "press_a_button_menu", "menu_press_any_button");
        // A null title makes Page skip the localized title. With six buttons at 150 - 60 * i, the
        // column runs from y 150 down to -150, so the empty version text at -400 sits below it.
        MainMenu main = Page<MainMenu>(menu, "main_menu", null);
        AddText(main.gameObject, "version_text", "", 0f, -400f);
        main._Buttons = Buttons(main, false, (t, b) => new MainMenu.ButtonTypeProperty { Type = t, Button = b },
            MainMenu.eButtonType.play_button, MainMenu.eButtonType.multiplayer_button, MainMenu.eButtonType.options_button,
            MainMenu.eButtonType.credits_button, MainMenu.eButtonType.early_access_button, MainMenu.eButtonType.exit_button);
        MultiplayerMenu multi = Page<MultiplayerMenu>(menu, "multiplayer_menu", "menu_multiplayer");
        multi._Buttons = Buttons(multi, false, (t, b) => new MultiplayerMenu.ButtonTypeProperty { Type = t, Button = b },
            MultiplayerMenu.eButtonType.local_coop_button, MultiplayerMenu.eButtonType.local_arena_button,
            MultiplayerMenu.eButtonType.online_coop_button, MultiplayerMenu.eButtonType.online_arena_button);
        Page<CreditsMenu>(menu, "credits_menu", "menu_credits");
        EarlyAccessMenu early = Page<EarlyAccessMenu>(menu, "early_access_menu", "menu_early_access");
        early._Buttons = Buttons(early, false, (t, b) => new EarlyAccessMenu.ButtonTypeProperty { Type = t, Button = b },
            EarlyAccessMenu.eButtonType.early_access_forum_button, EarlyAccessMenu.eButtonType.patch_notes_button);
        ExitMenu exit = Page<ExitMenu>(menu, "exit_menu", "menu_quit_question");
        exit._Buttons = Buttons(exit, false, (t, b) => new ExitMenu.ButtonTypeProperty { Type = t, Button = b },
            ExitMenu.eButtonType.yes_button, ExitMenu.eButtonType.no_button);
        // IngameMenuPages calls these same two helpers, so the pause menu gets the same options
        // pages and remapping screen.
        AddOptionsPages(menu);
        AddControlMapper();
        // ToArray takes the list as it is now, so every page must be registered above this line to
        // reach the manager.
        manager._Menus = menus.ToArray();
    }

    // Rewired's remapping screen, inactive until the controls page opens it; UI_Cancel closes it.
    public static ControlMapper AddControlMapper()
    {
        GameObject mapper = new GameObject("ControlMapper");
        AddText(AddCanvas(mapper, "canvas"), "title", "Control mapper: keyboard (UI_Cancel closes)");
        // The object is deactivated before the ControlMapper is added, so Unity delays the
        // component's Awake until something activates the object.
        mapper.SetActive(false);
        return mapper.AddComponent<ControlMapper>();
    }

    // The options hub and its four pages, each given to menu with its eMenuType name.
    public static void AddOptionsPages(Action<string, MenuPage> menu)
    {
        // The hub's buttons are plain rows; the three pages after it pass true to Buttons, so each
        // of their rows also gets a setting child with its own animator and text.
        OptionsMenu options = Page<OptionsMenu>(menu, "options_menu", "menu_options");
        options._Buttons = Buttons(options, false, (t, b) => new OptionsMenu.ButtonTypeProperty { Type = t, Button = b },
            OptionsMenu.eButtonType.gameplay_button, OptionsMenu.eButtonType.controls_button,
            OptionsMenu.eButtonType.video_button, OptionsMenu.eButtonType.audio_button);
        OptionsGameplayMenu gameplay = Page<OptionsGameplayMenu>(menu, "gameplay_menu", "menu_gameplay");
        gameplay._Buttons = Buttons(gameplay, true, (t, b) => new OptionsGameplayMenu.ButtonTypeProperty { Type = t, Button = b },
            OptionsGameplayMenu.eButtonType.language_button, OptionsGameplayMenu.eButtonType.camera_shake_button,
            OptionsGameplayMenu.eButtonType.controller_icons_button);
        OptionsVideoMenu video = Page<OptionsVideoMenu>(menu, "video_menu", "menu_video");
        video._Buttons = Buttons(video, true, (t, b) => new OptionsVideoMenu.ButtonTypeProperty { Type = t, Button = b },
            OptionsVideoMenu.eButtonType.display_mode_button, OptionsVideoMenu.eButtonType.aniso_filtering_button,
            OptionsVideoMenu.eButtonType.anti_aliasing_button, OptionsVideoMenu.eButtonType.v_sync_button);
        OptionsAudioMenu audio = Page<OptionsAudioMenu>(menu, "audio_menu", "menu_audio");
        audio._Buttons = Buttons(audio, true, (t, b) => new OptionsAudioMenu.ButtonTypeProperty { Type = t, Button = b },
            OptionsAudioMenu.eButtonType.mute_button, OptionsAudioMenu.eButtonType.main_volume_button,
            OptionsAudioMenu.eButtonType.music_volume_button, OptionsAudioMenu.eButtonType.sfx_volume_button,
            OptionsAudioMenu.eButtonType.player_voice_volume_button, OptionsAudioMenu.eButtonType.enemy_voice_volume_button);
        // The controls page gets an empty array rather than a Buttons call, so it has no rows, and
        // no _FirstSelectedButton is set for it here.
        Page<OptionsControlsMenu>(menu, "controls_menu", "menu_controls")._Buttons = new OptionsControlsMenu.ButtonTypeProperty[0];
    }

    // A root page: Canvas, Animator ("start" and "end" call OnStartAnimFinished and OnEndAnimFinished, in
    // unscaled time for the pause menu), a title (its localization id); inactive until its menu manager shows it.
    static T Page<T>(Action<string, MenuPage> menu, string type, string title) where T : MenuPage
    {
        // With a null parent, AddCanvas makes the page a root object of the scene.
        GameObject go = AddCanvas(null, type);
        AddAnimator(go, "menu_page", true);
        if (title != null)
        {
            AddLocalizedText(go, "title", title, 0f, 300f);
        }
        // The object is deactivated before AddComponent<T>, so the page's Awake and OnEnable wait
        // until its manager activates it.
        go.SetActive(false);
        T page = go.AddComponent<T>();
        menu(type, page);
        return page;
    }

    // A column of buttons named after their types, labelled "menu_<row>", the first one selected; an options row also has
    // "<row>_setting" (Animator normal/selected/pressed_left/pressed_right) and "<row>_setting_text".
    static TProp[] Buttons<TEnum, TProp>(MenuPage page, bool rows, Func<TEnum, ButtonExt, TProp> make, params TEnum[] types)
    {
        TProp[] result = new TProp[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            // Replace strips every "_button" from the type name. For example, camera_shake_button
            // gives the row camera_shake, the label menu_camera_shake, and the children
            // camera_shake_setting and camera_shake_setting_text.
            string row = types[i].ToString().Replace("_button", "");
            // Buttons are spaced 60 units apart from y 150: i = 3 puts the fourth button at 150 -
            // 180 = -30.
            ButtonExt button = AddButton(page.gameObject, types[i].ToString(), "menu_" + row, 0f, 150f - 60f * i);
            if (rows)
            {
                // The setting sits 300 units to the right of its button, as a child of it.
                GameObject setting = UI(button.gameObject, row + "_setting", 300f, 0f);
                AddAnimator(setting, "menu_setting", true);
                AddText(setting, row + "_setting_text", "");
            }
            result[i] = make(types[i], button);
            // Only the first button is selected. If types is empty, the result is empty and
            // _FirstSelectedButton is left as it was.
            if (i == 0)
            {
                page._FirstSelectedButton = button;
            }
        }
        return result;
    }
}
