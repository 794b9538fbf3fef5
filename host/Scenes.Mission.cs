// The "mission" scene: the GameManager prefab with its catalogues, the playable characters and their UI prefabs,
// the main camera, the character selection and the in-game menu. The rooms are in Scenes.Rooms.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    static void RegisterMission()
    {
        SceneManager.RegisterSceneBuilder("mission", Mission);
        RegisterRooms();
    }

    /// <summary>
    /// Builds the mission scene's roots in order: the camera tree, the GameManager prefab, the
    /// loading screen, the inactive character selection, the event system and the in-game menu.
    /// Each root runs Serialized only after its components exist, so fields added late are filled
    /// too.
    /// </summary>
    static void Mission()
    {
        GameObject camera = new GameObject("main_camera");
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.transform.rotation = Quaternion.Euler(Constants.AnimRotationX, 0f, 0f);
        camera.AddComponent<Camera>();
        AddAnimator(camera, "main_camera");
        camera.AddComponent<CameraScript>();
        // Both nodes sit directly under the camera because there are no parentheses. sub_camera
        // gets an Animator, a Camera and an AmplifyColorEffect, and night_camera gets only a
        // Camera.
        Tree(camera, "sub_camera:AKX night_camera:K");
        // Comes after CameraScript and both child cameras exist, so null serialized fields of
        // every game component under the camera get filled.
        Serialized(camera);

        // GameManagerPrefab returns the finished GameManager object with every catalogue set, and
        // AddLoader receives it.
        AddLoader(GameManagerPrefab());
        AddLoadingScreen();
        CharacterSelectionObject();
        AddEventSystem();

        IngameMenuManager ingameMenu = new GameObject("IngameMenuManager").AddComponent<IngameMenuManager>();
        ingameMenu.FadeImage = AddImage(AddCanvas(ingameMenu.gameObject, "canvas"), "FadeImage", "fade");
        // The Image made by AddImage is recoloured afterwards to black at half alpha.
        ingameMenu.FadeImage.color = new Color(0f, 0f, 0f, 0.5f);
        IngameMenuPages(ingameMenu);
        // Runs after IngameMenuPages, so the page components it adds are filled as well.
        Serialized(ingameMenu.gameObject);
    }

    // ------------------------------------------------ GAME MANAGER ------------------------------------------------------

    static readonly string[] s_Characters = { "punk_girl", "wheelchaired", "redneck", "one_legged" };

    static GameObject GameManagerPrefab()
    {
        GameManager gm = Prefab<GameManager>("GameManager");
        gm.DoNotGenerateMission = false;
        // Makes one player prefab per name in s_Characters, in the same order. Each name must also
        // be a PlayerEntity.ePlayerStringID value, or PlayerPrefab throws.
        gm._PlayableCharacters = Array.ConvertAll(s_Characters, PlayerPrefab);
        // Five colours wrapped in PlayerColorProperty entries: index 0 is red and index 4 is
        // white.
        gm._PlayerColors = Array.ConvertAll(new[] { Color.red, Color.blue, new Color(0f, 1f, 0f), Color.yellow, Color.white },
            c => new GameManager.PlayerColorProperty { Color = c });

        // Each catalogue gets one entry per enum value through Table, so adding an enum member
        // adds an entry with its own placeholder icon.
        gm.Traits = Table<Entity.eTrait, GameManager.TraitProperty>((id, icon) => new GameManager.TraitProperty { TraitID = id, Icon = icon });
        gm.Buffs = Table<DamageableEntity.eBuffType, GameManager.BuffProperty>((id, icon) => new GameManager.BuffProperty { BuffID = id, Icon = icon });
        gm.DOTs = Table<DamageableEntity.eDamageType, GameManager.DOTProperty>((id, icon) => new GameManager.DOTProperty { DOTID = id, Icon = icon });
        gm.Spells = Table<GameManager.eSpellID, GameManager.SpellProperty>((id, icon) => new GameManager.SpellProperty { SpellID = id, Icon = icon });
        // Weather entries follow the enum name. A name starting with "outside" gets Outside true,
        // and a name containing "rain" gets SoundID "ambient_" plus the name. Others get "", so
        // the string is never null. Each entry gets its own 1x1 texture named id + "_lut".
        gm.Weathers = Table<GameManager.eWeatherID, GameManager.WeatherProperty>((id, icon) => new GameManager.WeatherProperty
        {
            WeatherID = id,
            Outside = id.ToString().StartsWith("outside"),
            AmplifyColorLutTexture = new Texture2D(1, 1) { name = id + "_lut" },
            WeatherObjectName = id.ToString(),
            SoundID = id.ToString().Contains("rain") ? "ambient_" + id : "",
        });

        // The characters' starting items: their default item, cloth and spells.
        gm._Items_guitar_level_1 = Items("guitar", 2, ItemEntity.eItemType.default_player_item_guitar, go => new GameManager.DefaultPlayerItemProperty { GameObject = go });
        // Items appends 1..count to the base name, so this yields wheelchair1 and wheelchair2.
        gm._Items_wheelchair_level_1 = Items("wheelchair", 2, ItemEntity.eItemType.default_player_item_wheelchair, go => new GameManager.DefaultPlayerItemProperty { GameObject = go });
        gm._Items_belt_level_1 = Items("belt", 1, ItemEntity.eItemType.default_player_item_belt, go => new GameManager.DefaultPlayerItemProperty { GameObject = go });
        gm._Items_crutch_level_1 = Items("crutch", 1, ItemEntity.eItemType.default_player_item_crutch, go => new GameManager.DefaultPlayerItemProperty { GameObject = go });
        // The base names end in "_" so the items read cloth_1_1, cloth_1_2 and cloth_1_3. Levels 2
        // and 3 add cloth_2_1 and cloth_3_1.
        gm._Items_cloth_level_1 = Items("cloth_1_", 3, ItemEntity.eItemType.cloth, go => new GameManager.ClothTypeProperty { GameObject = go });
        gm._Items_cloth_level_2 = Items("cloth_2_", 1, ItemEntity.eItemType.cloth, go => new GameManager.ClothTypeProperty { GameObject = go });
        gm._Items_cloth_level_3 = Items("cloth_3_", 1, ItemEntity.eItemType.cloth, go => new GameManager.ClothTypeProperty { GameObject = go });
        // Each cloth carries one extra statistic, whose text shows its number.
        Entity.eExtraStatistic[] extras = { Entity.eExtraStatistic.fast_food, Entity.eExtraStatistic.firecracker_shoes,
            Entity.eExtraStatistic.low_wind_resistance, Entity.eExtraStatistic.vengeance, Entity.eExtraStatistic.sprint };
        // Level order matters: the 3 + 1 + 1 = 5 cloths pair by index with the 5 entries of
        // extras, so cloth_3_1 gets sprint. A cloth added without a matching extra makes extras[i]
        // throw IndexOutOfRangeException.
        GameManager.ClothTypeProperty[] cloths = gm._Items_cloth_level_1.Concat(gm._Items_cloth_level_2).Concat(gm._Items_cloth_level_3).ToArray();
        for (int i = 0; i < cloths.Length; i++)
        {
            // Writes into _PlayerStatisticsModifiers in place, so that field must be non-null
            // here. ItemPrefab already ran Serialized on the item, and Serialized creates missing
            // fields of serialized game classes.
            cloths[i].GameObject.GetComponent<ItemEntity>()._PlayerStatisticsModifiers.ExtraStatisticModifiers = new[] { new ItemEntity.ExtraStatisticModifier { ID = extras[i] } };
        }
        GameManager.eSpellID[] spells = { GameManager.eSpellID.barbed_wire, GameManager.eSpellID.eagle_attack, GameManager.eSpellID.acid_cyclone,
            GameManager.eSpellID.electric_aura, GameManager.eSpellID.lightning, GameManager.eSpellID.shield, GameManager.eSpellID.fallen_arrows };
        // Makes seven spell items named spell_ plus the enum name, e.g. spell_barbed_wire. Each
        // SpellParameters is a new object carrying its SpellID, assigned after ItemPrefab's
        // Serialized pass.
        gm._Items_spell_level_1 = Array.ConvertAll(spells, id =>
        {
            ItemEntity spell = ItemPrefab("spell_" + id, ItemEntity.eItemType.spell_item);
            spell.SpellParameters = new ItemEntity.SpellCollectionProperty { SpellID = id };
            return new GameManager.SpellTypeProperty { GameObject = spell.gameObject };
        });

        PlayerUIPrefabs(gm);
        CombatPrefabs(gm);
        MissionCatalogues(gm);
        EnemyCatalogue(gm);
        WorldCatalogues(gm);
        // This is the last step, so every catalogue set above, including those from the helper
        // calls, is in place before null serialized fields on the GameManager's object tree are
        // filled.
        Serialized(gm.gameObject);
        return gm.gameObject;
    }

    // One entry for each value of the enum, with a placeholder icon named after it.
    static TEntry[] Table<TEnum, TEntry>(Func<TEnum, Sprite, TEntry> make) where TEnum : struct, Enum =>
        Array.ConvertAll(Enum.GetValues<TEnum>(), id => make(id, Placeholder(id.ToString())));

    /// <summary>
    /// Builds count prefabs named name1 through namecount and wraps each with make. A count of 0
    /// returns an empty array.
    /// </summary>
    static TEntry[] Items<TEntry>(string name, int count, ItemEntity.eItemType type, Func<GameObject, TEntry> make)
    {
        TEntry[] entries = new TEntry[count];
        for (int i = 0; i < count; i++)
        {
            // i + 1 keeps names one-based: with name "belt" and count 1, the only item is belt1.
            entries[i] = make(ItemPrefab(name + (i + 1), type).gameObject);
        }
        return entries;
    }

    // An item on placeholder art: its anim node with one sprite named after it.
    static ItemEntity ItemPrefab(string name, ItemEntity.eItemType type)
    {
        // Tree gives _anim a single child named sprite with a SpriteRenderer. Art then swaps that
        // sprite's placeholder for one named after the item.
        GameObject go = GameObject.CreatePrefab(name);
        Art(Tree(go, "_anim( sprite:S )"), name);
        AddAnimator(go, "item");
        ItemEntity item = go.AddComponent<ItemEntity>();
        item._ItemType = type;
        item.InventoryIcon = Placeholder(name);
        // Runs before returning, so fields a caller assigns afterwards, such as SpellParameters or
        // ActiveType, do not pass through this Serialized call.
        Serialized(go);
        return item;
    }

    // ------------------------------------------------ PLAYERS ------------------------------------------------------

    static GameObject PlayerPrefab(string name)
    {
        // The character name also selects the player's ePlayerStringID, its UI head sprite and its
        // active item.
        GameObject go = GameObject.CreatePrefab(name);
        go.tag = "Player";
        // Art renames the first SpriteRenderer found, which is _pelvis because it comes before
        // headtop_1 in the hierarchy, and headtop_1 keeps its own placeholder. The five nodes
        // after "_head( ... )" are siblings of _head under _chest.
        Art(Tree(go, "_anim( _pelvis:S( _chest( _head( headtop_1:S ) _n_head _g_head _right_hand_weapon_z _g_right_hand_weapon_z ) ) )"), name);
        // The weapon hand at chest height, where thrown weapons leave it.
        go.GetComponentsInChildren<Transform>(true).First(t => t.name == "_right_hand_weapon_z").localPosition = new Vector3(0.3f, 1f, 0f);
        AddAnimator(go, "player");
        PlayerEntity player = go.AddComponent<PlayerEntity>();
        player._PlayerStringID = Enum.Parse<PlayerEntity.ePlayerStringID>(name);
        player._MaxHP = 100f;
        player.MoveSpeed = 3f;
        player.RunSpeed = 5f;
        // There is a single head set, "head_1". Its in-game sprite has the same name as headtop_1
        // in the tree, and its UI sprite is named after the character, e.g. punk_girl_head.
        player._HeadSprites = new[] { new CharacterEntity.HeadSpriteProperty { ID = "head_1", Sprites = new[] { Placeholder("headtop_1") }, UISprite = Placeholder(name + "_head") } };
        // Each call makes a separate prefab, so the four players get four shadow prefabs, all
        // named shadow.
        player.ShadowPrefab = ShadowPrefab();
        // Each character gets its own first-aid-kit item, e.g. active_item_redneck. ActiveType is
        // set after ItemPrefab has already run Serialized.
        ItemEntity activeItem = ItemPrefab("active_item_" + name, ItemEntity.eItemType.active_inventory_item);
        activeItem.ActiveType = ItemEntity.eActiveType.first_aid_kit;
        player.DefaultActiveItemPrefab = activeItem.gameObject;
        Serialized(go);
        return go;
    }

    static GameObject ShadowPrefab()
    {
        GameObject go = GameObject.CreatePrefab("shadow");
        Art(Tree(go, "_anim( sprite:S )"), "shadow");
        go.AddComponent<Entity>();
        Serialized(go);
        return go;
    }

    /// <summary>
    /// Adds T to the root after the spec's children exist, so the Serialized pass that follows
    /// fills T's fields.
    /// </summary>
    static GameObject UIPrefab<T>(string name, string tree) where T : Component
    {
        GameObject go = GameObject.CreatePrefab(name);
        Tree(go, tree);
        go.AddComponent<T>();
        Serialized(go);
        return go;
    }

    // ------------------------------------------------ CHARACTER SELECTION ------------------------------------------------------

    // The CharacterSelection object tree with the children its Awake finds by name; it waits inactive until
    // GameManager activates it.
    static void CharacterSelectionObject()
    {
        // Deactivated before anything is added, so CharacterSelection, added last, gets no Awake
        // until activation. By then every named child exists.
        GameObject root = new GameObject("character_selection");
        root.SetActive(false);
        GameObject menu = Child(root, "character_selection_menu");
        GameObject canvas = AddCanvas(menu, "full_screen_canvas");
        AddAnimator(canvas, "character_selection");
        Tree(canvas, "info_bar:U");
        // These spec fragments are built once and appended to all four panels, each under its own
        // canvas.
        string slots = "", fields = "";
        for (int i = 1; i <= 8; i++)
        {
            // For slot 3 this adds "-selected_save_3:UP save_slot_3:T -save_lock_3:UP": the
            // highlight and the lock start inactive and the slot text starts active.
            slots += " -selected_save_" + i + ":UP save_slot_" + i + ":T -save_lock_" + i + ":UP";
        }
        for (int i = 0; i < 5; i++)
        {
            // Five rows (0..4) of four Text fields each. Names that begin with a digit are plain
            // names to Tree.
            fields += " 2field_complex_item_description_" + i + ":T 2field_complex_item_value_" + i + ":T save_2field_description_" + i + ":T save_2field_value_" + i + ":T";
        }
        for (int p = 1; p <= 4; p++)
        {
            GameObject panel = UI(canvas, "p" + p + "_canvas");
            AddAnimator(panel, "character_selection_panel");
            Tree(panel, "character_name:T class_name:T trait_icon:I traits_disabled_text:T trait_lr_lt_buttons:UP -na_in_this_build:UP -press_to_ready:UP"
                + " -pointer:U( pointer_color:I ) 1field_complex_item_description_0:T 1field_complex_item_description_1:T"
                + " arrows:U( arrow_up:A arrow_down:A arrow_left:A arrow_right:A ) -save_popup_window:UP save_bottom:UP save_duplicate_text:T"
                + " doctor_icon:UP gamer_icon:UP veteran_icon:UP weapon_expert_icon:UP trader_icon:UP researcher_icon:UP" + slots + fields);
            // Passing true includes inactive children. The panel's own Animator keeps the panel
            // controller, and the four arrow_* nodes get the arrow controller, since no other node
            // in the spec has an A.
            foreach (Animator arrow in panel.GetComponentsInChildren<Animator>(true))
            {
                arrow.controllerName = arrow.gameObject == panel ? "character_selection_panel" : "character_selection_arrow";
            }
        }
        // The characters stand in rows (one a playable character) of three variants, seen by each panel's camera.
        GameObject characters = Child(root, "character_selection_characters");
        for (int p = 1; p <= 4; p++)
        {
            // Cameras and characters are all direct children of character_selection_characters,
            // not of each other.
            GameObject panelCamera = Child(characters, "p" + p + "_camera");
            AddAnimator(panelCamera, "character_selection_camera");
            for (int j = 1; j <= s_Characters.Length; j++)
            {
                for (int k = 1; k <= 3; k++)
                {
                    // Names follow p<panel>_0<row>_0<variant>. For p=2, j=1, k=3, p2_01_03 stands
                    // at x = -30 + 30 + 6 = 6 and z = 3. Panels are 15 apart in x and variants 2
                    // apart, so a panel's three variants span only 4.
                    Child(characters, "p" + p + "_0" + j + "_0" + k).transform.position = new Vector3(-30f + 15f * p + 2f * k, 0f, 3f * j);
                }
            }
        }
        // Added last, while root is still inactive.
        root.AddComponent<CharacterSelection>();
    }

    // ------------------------------------------------ BUILDING HELPERS ------------------------------------------------------

    // Makes children of parent from a spec: names split by spaces, "( ... )" after a name holds its children, ":" then letters
    // adds components (U RectTransform, C Canvas, A Animator, T Text, I Image, P Image and S SpriteRenderer with a placeholder
    // picture named after the object,
    // K Camera, X AmplifyColorEffect), and a leading "-" leaves the object inactive.
    static GameObject Tree(GameObject parent, string spec)
    {
        // The stack keeps the parents to return to, and last is the newest object, which "(" makes
        // the current parent. For "_anim( sprite:S )" the words are _anim, (, sprite:S and ).
        // _anim goes under parent, "(" pushes parent and descends, sprite is made in _anim, and
        // ")" pops back.
        Stack<GameObject> stack = new Stack<GameObject>();
        GameObject last = parent, current = parent;
        // Padding the parentheses with spaces lets "name(" split into separate words, and
        // RemoveEmptyEntries drops the gaps from repeated spaces.
        foreach (string word in spec.Replace("(", " ( ").Replace(")", " ) ").Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            if (word == "(")
            {
                stack.Push(current);
                current = last;
                continue;
            }
            if (word == ")")
            {
                // An unmatched ")" pops an empty Stack, which throws InvalidOperationException. A
                // missing ")" is simply never popped.
                current = stack.Pop();
                continue;
            }
            // Leading dashes are stripped from the name. The letters after ":" are read one at a
            // time, and unknown letters add nothing.
            string[] parts = word.TrimStart('-').Split(':');
            GameObject go = Child(current, parts[0]);
            foreach (char c in parts.Length > 1 ? parts[1] : "")
            {
                switch (c)
                {
                    case 'U': go.AddComponent<RectTransform>(); break;
                    case 'C': go.AddComponent<RectTransform>(); go.AddComponent<Canvas>(); break;
                    case 'A': go.AddComponent<Animator>(); break;
                    case 'T': go.AddComponent<Text>(); break;
                    case 'I': go.AddComponent<Image>(); break;
                    case 'P': go.AddComponent<Image>().sprite = Placeholder(parts[0]); break;
                    case 'S': go.AddComponent<SpriteRenderer>().sprite = Placeholder(parts[0]); break;
                    case 'K': go.AddComponent<Camera>(); break;
                    case 'X': go.AddComponent<AmplifyColorEffect>(); break;
                }
            }
            // An inactive object also keeps inactive every child created under it later.
            go.SetActive(!word.StartsWith("-"));
            last = go;
        }
        // Returns the parent rather than a child, so calls chain into Art.
        return parent;
    }

    // Names the first sprite under go after what it shows.
    static GameObject Art(GameObject go, string name)
    {
        // Passing true includes inactive children. With no SpriteRenderer under go, this throws
        // NullReferenceException.
        go.GetComponentInChildren<SpriteRenderer>(true).sprite = Placeholder(name);
        return go;
    }

    // What Unity's serializer does for an object saved in a scene or a prefab: none of the serialized fields of the game's
    // components stays null (arrays and Lists empty, strings "", [Serializable] classes made), to 10 levels deep.
    static void Serialized(GameObject go)
    {
        // Only components from GameManager's assembly are filled, so UI components such as Text
        // and Image keep their own values.
        foreach (MonoBehaviour c in go.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (c.GetType().Assembly == typeof(GameManager).Assembly)
            {
                FillSerialized(c, 0);
            }
        }
    }

    static void FillSerialized(object o, int depth)
    {
        // Walks the class and its bases, stopping before MonoBehaviour or object. DeclaredOnly
        // visits each level's fields once.
        for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Skips readonly fields, [NonSerialized] fields, and non-public fields without
                // [SerializeField].
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                {
                    continue;
                }
                Type ft = f.FieldType;
                object value = f.GetValue(o);
                if (ft == typeof(string))
                {
                    f.SetValue(o, value ?? "");
                }
                else if (ft.IsArray && ft.GetArrayRank() == 1 && IsSerializedClass(ft.GetElementType(), true))
                {
                    // A null array becomes an empty one of its element type. Arrays of primitives,
                    // enums, structs, strings or Unity objects are kept, or emptied if null, but
                    // never walked.
                    Array array = (Array)value ?? Array.CreateInstance(ft.GetElementType(), 0);
                    // Elements are filled only below depth 10, and an empty array does nothing
                    // here.
                    for (int i = 0; i < array.Length && depth < 10; i++)
                    {
                        if (IsSerializedClass(ft.GetElementType(), false))
                        {
                            // A null slot gets a new instance, with non-public constructors
                            // allowed, which is then filled one level deeper.
                            array.SetValue(array.GetValue(i) ?? Activator.CreateInstance(ft.GetElementType(), true), i);
                            FillSerialized(array.GetValue(i), depth + 1);
                        }
                    }
                    f.SetValue(o, array);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsSerializedClass(ft.GetGenericArguments()[0], true))
                {
                    // A null List becomes a new empty list, and the elements of an existing list
                    // are not walked.
                    f.SetValue(o, value ?? Activator.CreateInstance(ft));
                }
                else if (IsSerializedClass(ft, false) && depth < 10)
                {
                    value = value ?? Activator.CreateInstance(ft, true);
                    FillSerialized(value, depth + 1);
                    f.SetValue(o, value);
                }
            }
        }
    }

    // A [Serializable] class of the game (or, with values, any type the serializer keeps in an array or List).
    static bool IsSerializedClass(Type t, bool orValue)
    {
        // With orValue, any value type (primitives and enums included), string or
        // UnityEngine.Object element type also counts.
        if (orValue && (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(UnityEngine.Object).IsAssignableFrom(t)))
        {
            return true;
        }
        // Otherwise only concrete classes of the game's assembly marked [Serializable] on
        // themselves qualify. Unity objects never qualify, so they are never created by Activator.
        return t.IsClass && !t.IsAbstract && !typeof(UnityEngine.Object).IsAssignableFrom(t) && t.Assembly == typeof(GameManager).Assembly
            && t.IsDefined(typeof(SerializableAttribute), false);
    }
}
