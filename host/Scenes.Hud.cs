// The mission scene's in-game menu pages and the HUD prefabs: the players' panels, pointers, bubbles, bars and signs,
// the buff icons, the damage numbers, the popups (blueprint acquired, death screen) and the room's score panel.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // ------------------------------------------------ IN-GAME MENU ------------------------------------------------------

    // The pause menu's pages (resume, options, exit and its question) with the front-end's options pages and a ControlMapper.
    static void IngameMenuPages(IngameMenuManager manager)
    {
        List<IngameMenuManager.MenuTypeProperty> menus = new List<IngameMenuManager.MenuTypeProperty>();
        Action<string, MenuPage> menu = (type, page) => menus.Add(new IngameMenuManager.MenuTypeProperty { Type = Enum.Parse<IngameMenuManager.eMenuType>(type), Page = page });
        IngameMainMenu main = Page<IngameMainMenu>(menu, "main_menu", "menu_paused");
        main._Buttons = Buttons(main, false, (t, b) => new IngameMainMenu.ButtonTypeProperty { Type = t, Button = b },
            IngameMainMenu.eButtonType.resume_button, IngameMainMenu.eButtonType.options_button, IngameMainMenu.eButtonType.exit_button);
        IngameExitMenu exit = Page<IngameExitMenu>(menu, "exit_menu", "menu_exit_to_main_menu_question");
        exit._Buttons = Buttons(exit, false, (t, b) => new IngameExitMenu.ButtonTypeProperty { Type = t, Button = b },
            IngameExitMenu.eButtonType.yes_button, IngameExitMenu.eButtonType.no_button);
        AddOptionsPages(menu);
        AddControlMapper();
        manager._Menus = menus.ToArray();
    }

    // ------------------------------------------------ PLAYER HUD ------------------------------------------------------

    // The player's panels, pointers, bubbles and buttons (PlayerEntity.Initialize makes one of each), the buff icons,
    // the damage numbers and the popups.
    static void PlayerUIPrefabs(GameManager gm)
    {
        gm.PlayerTopPanelUIPrefab = PlayerPanelPrefab("player_top_panel", "full_screen_canvas:C( panel_canvas:UA( hp_bar:U( hp_bar_strip:P ) hp_number:T"
            + " badge_number:T e_cell_number:T item_name:TA player_head:I trait_icon:I item_0_icon:I item_0_number:T item_1_icon:I item_1_number:T"
            + " item_2_icon:I item_2_number:T item_3_icon:I item_3_number:T item_4_icon:I item_4_number:T" + Spells(false) + " ) )");
        gm.PlayerSpellPanelUIPrefab = PlayerPanelPrefab("player_spell_panel", "canvas:C(" + Spells(true) + " spell_button:A )");
        gm.PlayerStatusPanelUIPrefab = StatusPanelPrefab();
        gm.InventoryPickUpBottomPanelUIPrefab = ItemBottomPanelPrefab();
        gm.PlayerPointerUIPrefab = UIPrefab<PlayerPointer>("player_pointer", "player_pointer_sprite:S player_pointer_number:S");
        gm.PlayerPointerUIMultiPrefabs = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            gm.PlayerPointerUIMultiPrefabs[i] = UIPrefab<PlayerPointer>("player_pointer_p" + (i + 1), "player_pointer_sprite:S player_pointer_number:S");
        }
        gm.SpeechBubbleUIPrefab = UIPrefab<SpeechBubble>("speech_bubble", "canvas:C( speech_text:T )");
        AddAnimator(gm.SpeechBubbleUIPrefab, "speech_bubble");
        gm.ButtonBarUIPrefab = UIPrefab<ButtonBar>("button_bar", "canvas:C( bar:P )");
        // The prompts: a sign, and the keyboard glyph of the action it asks for (the CPR and special attack ones ask
        // for the skill button of their index).
        gm._SpecialAttackButtonUIPrefabs = new[] { Sign("special_attack_button_1", "SkillButton1"), Sign("special_attack_button_2", "SkillButton2"),
            Sign("special_attack_button_3", "SkillButton3"), Sign("special_attack_button_4", "SkillButton4") };
        gm.CPRSignUIPrefab = Sign("cpr_sign", null);
        gm.CPRButtonUIPrefabs = new[] { Sign("cpr_button_1", "SkillButton1"), Sign("cpr_button_2", "SkillButton2"), Sign("cpr_button_3", "SkillButton3") };
        gm.CPRReadyButtonUIPrefabs = new[] { Sign("cpr_ready_button_1", "SkillButton1"), Sign("cpr_ready_button_2", "SkillButton2") };
        gm.CounterAttackButtonUIPrefab = Sign("counter_attack_button", "LightAttack");
        gm.NPCTalkButtonUIPrefab = Sign("npc_talk_button", "NPCTalk");
        gm.InventoryPickUpButtonUIPrefab = Sign("inventory_pick_up_button", "PickUpItem");
        gm.InventoryNotPickableSignUIPrefab = Sign("inventory_not_pickable_sign", null);
        gm.InventoryBuyButtonUIPrefab = Sign("inventory_buy_button", "BuyItem");
        gm.InventoryNotBuyableSignUIPrefab = Sign("inventory_not_buyable_sign", null);
        gm.WeaponPickUpButtonUIPrefab = Sign("weapon_pick_up_button", "HeavyAttack");
        gm.ExecutionButtonUIPrefab = Sign("execution_button", "LightAttack");

        gm.BuffIconUIPrefab = GameObject.CreatePrefab("buff_icon");
        gm.BuffIconUIPrefab.AddComponent<SpriteRenderer>();
        GameObject number = UIPrefab<DamageNumber>("damage_number_item", "_anim( canvas:C( damage_number:T ) )");
        AddAnimator(number, "damage_number_item");
        number.AddComponent<ItemEntity>()._ItemType = ItemEntity.eItemType.ui;
        Serialized(number);
        gm.DamageNumberUIPrefab = number;
        gm.DamageNumberAnimatedUIPrefab = UIPrefab<DamageNumber>("damage_number", "_anim( canvas:C( damage_number:T ) )");
        AddAnimator(gm.DamageNumberAnimatedUIPrefab, "damage_number");
        gm.DamageNumberAnimatedUIPrefab.AddComponent<Entity>();
        Serialized(gm.DamageNumberAnimatedUIPrefab);
        gm.DamageCriticalUIPrefab = Sign("damage_critical", null);
        gm.BluePrintAcquiredUIPrefab = UIPrefab<BluePrintAcquired>("blueprint_acquired", "full_screen_canvas:C( item_title:T item_name:T item_icon:I )");
        AddAnimator(gm.BluePrintAcquiredUIPrefab, "blueprint_acquired");
        gm.DeathUIPrefab = DeathUIPrefab();
    }

    static readonly string[] s_SpellSlots = { "spell_left", "spell_top", "spell_right", "spell_bottom" };

    // The four spell slots around the skill button: icon, ready icon and recharge bar; around the player also the key of
    // the skill button that casts the spell of the slot.
    static string Spells(bool glyphs)
    {
        string spells = "";
        foreach (string spell in s_SpellSlots)
        {
            spells += " " + spell + ":UA( " + spell + "_icon:I " + spell + "_icon_ready:IA " + spell + "_bar:P" + (glyphs ? " " + spell + "_glyph:I" : "") + " )";
        }
        return spells;
    }

    // A PlayerPanel: its empty slot icons, and the controllers of its animators (panel slides, item name fade,
    // spell slots and the skill button).
    static GameObject PlayerPanelPrefab(string name, string tree)
    {
        GameObject go = UIPrefab<PlayerPanel>(name, tree);
        PlayerPanel panel = go.GetComponent<PlayerPanel>();
        panel._EmptyInventoryIcon = Placeholder("empty_inventory_slot");
        panel._EmptySpellIcon = Placeholder("empty_spell_slot");
        foreach (Animator animator in go.GetComponentsInChildren<Animator>(true))
        {
            string n = animator.gameObject.name;
            animator.controllerName = n == "panel_canvas" ? "player_panel" : n.EndsWith("_ready") ? "spell_icon_ready" : n == "spell_button" || n == "item_name" ? n
                : name == "player_top_panel" ? "spell_slot" : "spell_icon";
        }
        Labels(go, false, "badge_number", "0", "e_cell_number", "0");
        foreach (Image glyph in go.GetComponentsInChildren<Image>(true).Where(i => i.name.EndsWith("_glyph")))
        {
            glyph.gameObject.AddComponent<ShowControllerGlyph>().RewiredActionID = "SkillButton" + (Array.IndexOf(s_SpellSlots, glyph.transform.parent.name) + 1);
        }
        return go;
    }

    // The status panel: a tab for each page that PrevPage/NextPage cycles through, with its title and the parts its
    // code fills (item tabs: the item and its modifier rows; inventory tabs: seven slots; statistics and traits: rows).
    static GameObject StatusPanelPrefab()
    {
        string tabs = "";
        foreach (PlayerStatusPanel.eStatusPanel tab in Enum.GetValues<PlayerStatusPanel.eStatusPanel>())
        {
            bool slots = tab >= PlayerStatusPanel.eStatusPanel.inventory_items && tab <= PlayerStatusPanel.eStatusPanel.blueprints;
            if (tab < PlayerStatusPanel.eStatusPanel.default_item)
            {
                continue;
            }
            tabs += " tab_" + tab + ":UA( title:T icon:I name:T description:T" + (tab == PlayerStatusPanel.eStatusPanel.traits ? " class:T" : "");
            for (int i = 0; i < 16 && !slots; i++)
            {
                tabs += " row_" + i + "_id:T row_" + i + "_value:T";
            }
            for (int i = 0; i < 7 && slots; i++)
            {
                tabs += " slot_" + i + "_icon:I slot_" + i + "_number:T" + (tab == PlayerStatusPanel.eStatusPanel.spells ? " slot_" + i + "_bar:P" : "");
            }
            if (tab == PlayerStatusPanel.eStatusPanel.spells)
            {
                tabs += " selected_spell_0_icon:I selected_spell_1_icon:I selected_spell_2_icon:I selected_spell_3_icon:I spell_selection_mode:U( text:T )";
            }
            tabs += " )";
        }
        GameObject go = UIPrefab<PlayerStatusPanel>("player_status_panel", "full_screen_canvas:C( panel_canvas:U(" + tabs + " ) )");
        PlayerStatusPanel panel = go.GetComponent<PlayerStatusPanel>();
        panel._EmptyInventoryIcon = Placeholder("empty_inventory_slot");
        panel._EmptySpellIcon = Placeholder("empty_spell_slot");
        foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
        {
            if (t.name == "title")
            {
                t.GetComponent<Text>().text = "status_panel_" + t.parent.name.Substring(4);
                t.gameObject.AddComponent<TextLocalized>();
            }
            else if (t.name.StartsWith("tab_"))
            {
                t.GetComponent<Animator>().controllerName = "status_tab";
            }
        }
        Labels(go, true, "text", "status_panel_spell_selection_mode");
        return go;
    }

    // The bottom panel that tells what the player stands at: the item, its modifier rows, and the button to press.
    static GameObject ItemBottomPanelPrefab()
    {
        string rows = "";
        for (int i = 0; i < 8; i++)
        {
            rows += " scalable_2field_" + i + ":U( 2field_complex_item_description_" + i + ":T 2field_complex_item_value_" + i + ":T )";
        }
        rows += " scalable_1field_0:U( 1field_complex_item_description_0:T ) scalable_1field_1:U( 1field_complex_item_description_1:T )";
        GameObject go = UIPrefab<ItemBottomPanel>("item_bottom_panel", "full_screen_canvas:C( panel_canvas:U( pointer_color:P top:U bottom:U"
            + " scalable:U( item_description:T ) item_name:T compare:U( compare_text:T ) press_text:T hold_text:T a_button_image:I"
            + " a_button_npctalk_image:I y_button_image:I x_button_image:I pick_up_text:T buy_text:T interact_text:T cannot_pick_up_text:T"
            + " cannot_buy_1_text:T badge_image:P cannot_buy_2_text:T" + rows + " ) )");
        Labels(go, true, "compare_text", "item_bottom_panel_compare", "press_text", "item_bottom_panel_press", "hold_text", "item_bottom_panel_hold",
            "pick_up_text", "item_bottom_panel_pick_up", "buy_text", "item_bottom_panel_buy", "interact_text", "item_bottom_panel_interact",
            "cannot_pick_up_text", "item_bottom_panel_cannot_pick_up", "cannot_buy_1_text", "item_bottom_panel_cannot_buy_1",
            "cannot_buy_2_text", "item_bottom_panel_cannot_buy_2");
        string[] glyphs = { "a_button_image", "PickUpItem", "a_button_npctalk_image", "NPCTalk", "y_button_image", "HeavyAttack", "x_button_image", "BuyItem" };
        for (int i = 0; i < glyphs.Length; i += 2)
        {
            go.GetComponentsInChildren<Image>(true).First(image => image.name == glyphs[i]).gameObject.AddComponent<ShowControllerGlyph>().RewiredActionID = glyphs[i + 1];
        }
        Serialized(go);
        return go;
    }

    // A world sign (an Entity, hidden by its material's alpha) with the glyph of the action it asks for, if any.
    static GameObject Sign(string name, string action)
    {
        GameObject go = Art(UIPrefab<Entity>(name, "_anim( sprite:S" + (action != null ? " glyph:S" : "") + " )"), name);
        if (action != null)
        {
            go.GetComponentsInChildren<SpriteRenderer>(true)[1].gameObject.AddComponent<ShowControllerGlyph>().RewiredActionID = action;
            Serialized(go);
        }
        return go;
    }

    // The death screen: play time, energy cells, and the rows of the mission's blueprints and killed enemies that its
    // animation's events reveal one by one.
    static GameObject DeathUIPrefab()
    {
        GameObject go = UIPrefab<DeathUI>("death_ui", "canvas:C( title:T playtime_text:T playtime_time:T samples_text:T samples_number:T blueprints:U enemies:U )");
        AddAnimator(go, "death_ui");
        Labels(go, true, "title", "death_ui_title", "playtime_text", "death_ui_playtime", "samples_text", "death_ui_energy_cells");
        DeathUI death = go.GetComponent<DeathUI>();
        death.BluePrintIconUIPrefab = UIPrefab<RectTransform>("blueprint_icon", "effect");
        death.EnemyIconUIPrefab = UIPrefab<RectTransform>("enemy_icon", "effect");
        foreach (GameObject icon in new[] { death.BluePrintIconUIPrefab, death.EnemyIconUIPrefab })
        {
            icon.AddComponent<Image>();
            icon.transform.GetChild(0).gameObject.AddComponent<ParticleSystem>();
        }
        return go;
    }

    // The room's score panel: MapData sets it as the room's enemies die.
    static void HudObjects(MapData mapData)
    {
        GameObject panel = Tree(Child(mapData.gameObject, "num_killed_enemies_panel"), "canvas:C( text:T )");
        mapData.NumKilledEnemiesPanel = panel.AddComponent<NumKilledEnemiesPanel>();
    }

    // Sets the texts of the Texts named so (name, text, name, text...); localized ones are fixed labels whose texts are
    // localization ids, turned into the localized texts by TextLocalized.
    static void Labels(GameObject go, bool localized, params string[] labels)
    {
        foreach (Text text in go.GetComponentsInChildren<Text>(true))
        {
            int i = Array.IndexOf(labels, text.name);
            if (i >= 0 && i % 2 == 0)
            {
                text.text = labels[i + 1];
                if (localized)
                {
                    text.gameObject.AddComponent<TextLocalized>();
                }
            }
        }
    }
}
