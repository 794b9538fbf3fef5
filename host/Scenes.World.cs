// The world's objects: GameManager's item catalogues (stand items, pickups, food, drinks, pendants, relics, active items,
// weapons and throwables, pets, blueprints), the NPCs and prisoners, chests and smashables, and what each room holds of
// them (stands, NPCs, chests, cages, the camp's objects, the blueprint book BluePrintUI, the tutorial sign).
using System;
using System.Collections.Generic;
using UnityEngine;
using Item = ItemEntity.eItemType;
using BP = ItemEntity.eBluePrintType;
using Category = ItemEntity.eBluePrintCategory;
using Phase = GameManager.BluePrintProperty.eBluePrintPhase;
using Rarity = GameManager.eItemRarity;
using Weapon = ItemEntity.eWeaponType;
using Smash = SmashableEntity.eType;
using Person = CampObject.eType;

public static partial class Scenes
{
    // ------------------------------------------------ ITEM CATALOGUES ------------------------------------------------------

    // Weapons and throwables: type, item type, level (1..5 the stand and drop levels, 0 the remaining ones that only
    // enemies and the world hand out), damage. Level 1 is unlocked from the start, the others are blueprints to find.
    static readonly (Weapon weapon, Item type, int level, float damage)[] s_Weapons =
    {
        (Weapon.melee_1handed_blade_meat_cleaver, Item.melee_1handed, 1, 12f), (Weapon.melee_2handed_shovel, Item.melee_2handed, 1, 16f),
        (Weapon.melee_1handed_tomahawk_short, Item.melee_1handed, 1, 12f), (Weapon.pistol, Item.pistol, 1, 10f),
        (Weapon.molotov, Item.molotov, 1, 15f), (Weapon.frag_grenade, Item.frag_grenade, 1, 25f),
        (Weapon.sword_katana, Item.sword, 2, 20f), (Weapon.melee_2handed_mace, Item.melee_2handed, 2, 22f), (Weapon.shotgun, Item.shotgun, 2, 18f),
        (Weapon.crossbow, Item.crossbow, 2, 16f), (Weapon.acid_bottle, Item.acid_bottle, 2, 15f), (Weapon.tear_gas_grenade, Item.gas_grenade, 2, 10f),
        (Weapon.chainsaw, Item.chainsaw, 3, 25f), (Weapon.assault_rifle, Item.assault_rifle, 3, 14f), (Weapon.flare_gun, Item.flare_gun, 3, 20f),
        (Weapon.melee_2handed_tomahawk_long, Item.melee_2handed, 3, 24f),
        (Weapon.shock_gun, Item.shock_gun, 4, 22f), (Weapon.rpg_rocket_launcher, Item.rpg, 4, 40f), (Weapon.flamethrower, Item.flamethrower, 4, 8f),
        (Weapon.pistol_commando, Item.pistol, 5, 18f),
        (Weapon.barrel_poison, Item.throwable_heavy, 0, 20f), (Weapon.nitrogen_cylinder, Item.throwable_heavy, 0, 20f),
        (Weapon.grenade_launcher, Item.grenade_launcher, 0, 30f),
    };

    // Relics (passive items): the first three are unlocked from the start, the others are blueprints to find.
    static readonly (ItemEntity.ePassiveType type, Rarity rarity)[] s_Relics =
    {
        (ItemEntity.ePassiveType.golden_idol, Rarity.common), (ItemEntity.ePassiveType.spiky_ring, Rarity.common),
        (ItemEntity.ePassiveType.ring_of_the_hero, Rarity.common), (ItemEntity.ePassiveType.medic_badge, Rarity.common),
        (ItemEntity.ePassiveType.boxing_gloves, Rarity.rare), (ItemEntity.ePassiveType.money_bag, Rarity.rare),
    };

    // Pendants and the primary statistic each one raises.
    static readonly (ItemEntity.ePassiveType type, Entity.ePrimaryStatistic stat, float value)[] s_Pendants =
    {
        (ItemEntity.ePassiveType.pendant_life, Entity.ePrimaryStatistic.hp, 10f), (ItemEntity.ePassiveType.pendant_damage, Entity.ePrimaryStatistic.unarmed_damage, 2f),
        (ItemEntity.ePassiveType.pendant_crit_chance, Entity.ePrimaryStatistic.critical, 5f), (ItemEntity.ePassiveType.pendant_recharge, Entity.ePrimaryStatistic.recharge, 10f),
        (ItemEntity.ePassiveType.pendant_luck, Entity.ePrimaryStatistic.luck, 10f),
    };

    /// <summary>
    /// Active items in catalogue order; WorldCatalogues turns each into an active_inventory_item
    /// prefab, and every one is listed as common.
    /// </summary>
    static readonly ItemEntity.eActiveType[] s_ActiveItems =
    {
        ItemEntity.eActiveType.first_aid_kit, ItemEntity.eActiveType.coffee, ItemEntity.eActiveType.steroid_arm,
        ItemEntity.eActiveType.rage_mask, ItemEntity.eActiveType.shield_generator_pin, ItemEntity.eActiveType.badge_rain_medal,
    };

    /// <summary>
    /// Pets offered as level-1 pet items; each one gets both an inventory item prefab and its own
    /// pet prefab.
    /// </summary>
    static readonly PetEntity.ePetType[] s_Pets = { PetEntity.ePetType.cat, PetEntity.ePetType.labrador_dog, PetEntity.ePetType.attack_dog, PetEntity.ePetType.pig };

    // Drinks by the table that holds them.
    static readonly ItemEntity.eDrinkType[] s_DrinksGoodBetter = { ItemEntity.eDrinkType.healing_large, ItemEntity.eDrinkType.serendipity_large };
    /// <summary>
    /// Each drink becomes one prefab whose object name is "drink_" plus the type name, for example
    /// "drink_healing_medium".
    /// </summary>
    static readonly ItemEntity.eDrinkType[] s_DrinksGood = { ItemEntity.eDrinkType.healing_medium, ItemEntity.eDrinkType.healing_small, ItemEntity.eDrinkType.endurance_medium };
    static readonly ItemEntity.eDrinkType[] s_DrinksBad = { ItemEntity.eDrinkType.poison_medium, ItemEntity.eDrinkType.clumsiness_medium };

    /// <summary>
    /// Fills GameManager's item, weapon, spell and chest fields from the tables above, then builds
    /// the blueprint book from what it has just set. Every call creates new prefabs.
    /// </summary>
    static void WorldCatalogues(GameManager gm)
    {
        // Money, energy cells and healing crosses each get a one-element array holding a single
        // prefab.
        gm._Items_autopick_money = new[] { ItemPrefab("money", Item.money).gameObject };
        gm._Items_autopick_cell = new[] { ItemPrefab("energy_cell", Item.energy_cell).gameObject };
        gm._Items_autopick_heal = new[] { ItemPrefab("healing_cross", Item.healing_cross).gameObject };
        // Makes one food prefab named after its food type. Each hp tier holds exactly that one
        // prefab.
        Func<ItemEntity.eFoodType, GameObject[]> food = type =>
        {
            ItemEntity item = ItemPrefab(type.ToString(), Item.food);
            item.FoodType = type;
            return new[] { item.gameObject };
        };
        gm._Items_food_small_hp = food(ItemEntity.eFoodType.pear);
        gm._Items_food_medium_hp = food(ItemEntity.eFoodType.donut);
        gm._Items_food_big_hp = food(ItemEntity.eFoodType.duck_leg);
        Func<ItemEntity.eDrinkType, GameObject> drink = type =>
        {
            ItemEntity item = ItemPrefab("drink_" + type, Item.drink);
            item.DrinkType = type;
            return item.gameObject;
        };
        // The three drink tables are kept apart, so good, better and bad drinks stay in separate
        // GameManager arrays.
        gm._Items_drink_good_better = Array.ConvertAll(s_DrinksGoodBetter, t => drink(t));
        gm._Items_drink_good = Array.ConvertAll(s_DrinksGood, t => drink(t));
        gm._Items_drink_bad = Array.ConvertAll(s_DrinksBad, t => drink(t));

        gm._Items_pendant = Array.ConvertAll(s_Pendants, p =>
        {
            ItemEntity item = ItemPrefab(p.type.ToString(), Item.pendant_inventory_item);
            item.PassiveType = p.type;
            // Each pendant carries exactly one primary-statistic modifier. For example,
            // pendant_life gives hp +10 and pendant_crit_chance gives critical +5.
            item._PlayerStatisticsModifiers.PrimaryStatisticsModifiers = new[] { new ItemEntity.PrimaryStatisticsModifierWithValue { ID = p.stat, Value = p.value } };
            return new GameManager.PendantTypeProperty { PendantType = p.type, Rarity = Rarity.common, GameObject = item.gameObject };
        });
        // Relics keep their rarity from s_Relics and can stack only once (MaxStackUp 1).
        gm._Items_relic = Array.ConvertAll(s_Relics, r =>
        {
            ItemEntity item = ItemPrefab(r.type.ToString(), Item.passive_inventory_item);
            item.PassiveType = r.type;
            // Enum.Parse requires a blueprint type with exactly the relic's passive-type name. A
            // relic without one throws ArgumentException and stops the whole catalogue build.
            item.BluePrintType = Enum.Parse<BP>(r.type.ToString());
            return new GameManager.RelicTypeProperty { Rarity = r.rarity, GameObject = item.gameObject, BluePrintType = item.BluePrintType, MaxStackUp = 1 };
        });
        gm._Items_active = Array.ConvertAll(s_ActiveItems, type =>
        {
            ItemEntity item = ItemPrefab(type.ToString(), Item.active_inventory_item);
            item.ActiveType = type;
            return new GameManager.ActiveItemTypeProperty { Rarity = Rarity.common, GameObject = item.gameObject };
        });
        gm._Items_pet_level_1 = Array.ConvertAll(s_Pets, type =>
        {
            ItemEntity item = ItemPrefab(type.ToString(), Item.pet_item);
            item.PetType = type;
            // The inventory item points at a separate pet prefab, which is the creature that
            // appears once the item is used.
            item.PetPrefab = PetPrefab(type);
            return new GameManager.PetTypeProperty { PetType = type, Rarity = Rarity.common, GameObject = item.gameObject };
        });

        // The weapons by level; the levels above 1 and the remaining ones are blueprints or enemy-only.
        List<GameManager.WeaponTypeProperty>[] weapons = new List<GameManager.WeaponTypeProperty>[6];
        // Six lists, indexed by the level in s_Weapons. Index 0 holds the remaining weapons and
        // 1..5 hold the stand levels. A level outside 0..5 would throw IndexOutOfRangeException at
        // the Add below.
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i] = new List<GameManager.WeaponTypeProperty>();
        }
        foreach (var w in s_Weapons)
        {
            ItemEntity item = ItemPrefab(w.weapon.ToString(), w.type);
            // A weapon gets a blueprint only if its weapon-type name is also a blueprint-type name
            // and its level is above 0. Level-0 weapons such as grenade_launcher therefore always
            // end up with BP.invalid.
            item.BluePrintType = Enum.TryParse(w.weapon.ToString(), out BP bp) && w.level > 0 ? bp : BP.invalid;
            item.Damages = new[] { new DamageableEntity.DamageProperty { DamageType = DamageableEntity.eDamageType.normal, Damage = w.damage } };
            // Melee reach is 1 and everything else reaches 6. Every weapon, whatever its kind,
            // gets the same damage radius of 1 below.
            item.AttackDistance = ItemEntity.IsMelee(w.type) ? 1f : 6f;
            if (ItemEntity.IsMelee(w.type))
            {
                // Melee weapons have a broken clip, and the code tells them from ranged weapons by it.
                item.GetComponent<Animator>().controllerName = "melee_weapon";
            }
            item.DamageAreaRadius = 1f;
            // Uses before breaking: melee 10; firearms, the crossbow and the flamethrower 12; any
            // type that none of these checks accept gets 1.
            item.NumUseBeforeBreak = ItemEntity.IsMelee(w.type) ? 10 : ItemEntity.IsFireArm(w.type) || w.type == Item.crossbow || w.type == Item.flamethrower ? 12 : 1;
            // Levels 4 and 5 are rare and the rest are common. From the table, that makes
            // shock_gun, rpg_rocket_launcher, flamethrower and pistol_commando rare.
            weapons[w.level].Add(new GameManager.WeaponTypeProperty { WeaponType = w.weapon, Rarity = w.level >= 4 ? Rarity.rare : Rarity.common, GameObject = item.gameObject, BluePrintType = item.BluePrintType });
        }
        // The fields mirror the list indices, with level 0 going to _Items_weapon_remaining.
        gm._Items_weapon_remaining = weapons[0].ToArray();
        gm._Items_weapon_level_1 = weapons[1].ToArray();
        gm._Items_weapon_level_2 = weapons[2].ToArray();
        gm._Items_weapon_level_3 = weapons[3].ToArray();
        gm._Items_weapon_level_4 = weapons[4].ToArray();
        gm._Items_weapon_level_5 = weapons[5].ToArray();

        // Two more spells to find; the clothes and spells of the characters' starting kits are unlocked.
        gm._Items_spell_level_2 = Array.ConvertAll(new[] { GameManager.eSpellID.meteor_shower, GameManager.eSpellID.drone_attack }, id =>
        {
            // Each spell item gets only its spell ID. BlueprintCatalogues later matches that ID
            // against blueprint names.
            ItemEntity spell = ItemPrefab("spell_" + id, Item.spell_item);
            spell.SpellParameters = new ItemEntity.SpellCollectionProperty { SpellID = id };
            return new GameManager.SpellTypeProperty { GameObject = spell.gameObject };
        });
        // Must run after the weapon and level-2 spell fields are set, because BlueprintCatalogues
        // reads them. It also reads the cloth fields and _Items_spell_level_1, which are not set
        // here.
        BlueprintCatalogues(gm);

        // Chest prefabs for drops, with hp 30, 50 and 80 from small to big. The camp chest shares
        // the small chest's 30.
        gm.ChestSmallPrefab = SmashablePrefab("chest_small", Smash.chest_small, 30f);
        gm.ChestMediumPrefab = SmashablePrefab("chest_medium", Smash.chest_medium, 50f);
        gm.ChestBigPrefab = SmashablePrefab("chest_big", Smash.chest_big, 80f);
        gm.ChestCampPrefab = SmashablePrefab("chest_camp", Smash.chest_camp, 30f);
    }

    // The blueprint book: one entry for each weapon, cloth, spell and relic with a blueprint type, and for each ability.
    static void BlueprintCatalogues(GameManager gm)
    {
        // GlobalNumCellsToUpgrade has five steps, rising by 10 from 10 to 50.
        gm.GlobalNumCellsToUnlock = 10;
        gm.GlobalNumCellsToUpgrade = new[] { 10, 20, 30, 40, 50 };
        List<GameManager.BluePrintProperty> weapons = new List<GameManager.BluePrintProperty>(), clothes = new List<GameManager.BluePrintProperty>();
        List<GameManager.BluePrintProperty> spells = new List<GameManager.BluePrintProperty>();
        // Level 0 is left out here, and those weapons carry BP.invalid anyway, so they never get a
        // blueprint.
        GameManager.WeaponTypeProperty[][] weaponLevels = { gm._Items_weapon_level_1, gm._Items_weapon_level_2, gm._Items_weapon_level_3, gm._Items_weapon_level_4, gm._Items_weapon_level_5 };
        for (int level = 1; level <= 5; level++)
        {
            foreach (GameManager.WeaponTypeProperty w in weaponLevels[level - 1])
            {
                if (w.BluePrintType != BP.invalid)
                {
                    // Only level-1 weapons start unlocked. Higher levels start as not_known until
                    // a blueprint is found.
                    weapons.Add(Blueprint(Category.weapons, w.BluePrintType, "blueprint_weapon_" + w.GameObject.name, w.GameObject, level == 1 ? Phase.unlocked : Phase.not_known));
                }
            }
        }
        GameManager.ClothTypeProperty[][] clothLevels = { gm._Items_cloth_level_1, gm._Items_cloth_level_2, gm._Items_cloth_level_3 };
        for (int level = 1; level <= clothLevels.Length; level++)
        {
            foreach (GameManager.ClothTypeProperty c in clothLevels[level - 1])
            {
                // Cloth blueprint types come from the cloth object's name. Enum.Parse throws if
                // that name is not a blueprint type. The type is written both to the catalogue
                // entry and to the item component.
                c.BluePrintType = Enum.Parse<BP>(c.GameObject.name);
                c.GameObject.GetComponent<ItemEntity>().BluePrintType = c.BluePrintType;
                clothes.Add(Blueprint(Category.clothes, c.BluePrintType, "blueprint_" + c.GameObject.name, c.GameObject, level == 1 ? Phase.unlocked : Phase.not_known));
            }
        }
        GameManager.SpellTypeProperty[][] spellLevels = { gm._Items_spell_level_1, gm._Items_spell_level_2 };
        for (int level = 1; level <= spellLevels.Length; level++)
        {
            foreach (GameManager.SpellTypeProperty s in spellLevels[level - 1])
            {
                ItemEntity spell = s.GameObject.GetComponent<ItemEntity>();
                // A spell whose ID has no blueprint type of the same name gets no blueprint, and
                // its BluePrintType is left as it was.
                if (Enum.TryParse(spell.SpellParameters.SpellID.ToString(), out BP bp))
                {
                    s.BluePrintType = spell.BluePrintType = bp;
                    spells.Add(Blueprint(Category.spells, bp, "blueprint_spell_" + bp, s.GameObject, level == 1 ? Phase.unlocked : Phase.not_known));
                }
            }
        }
        gm._BluePrintCatalogueWeapons = weapons.ToArray();
        gm._BluePrintCatalogueClothes = clothes.ToArray();
        gm._BluePrintCatalogueSpells = spells.ToArray();
        // Relics are numbered by their place in _Items_relic. Positions 0..2 (golden_idol,
        // spiky_ring, ring_of_the_hero) start unlocked. medic_badge, boxing_gloves and money_bag
        // start not_known.
        gm._BluePrintCatalogueRelics = Array.ConvertAll(gm._Items_relic, r =>
            Blueprint(Category.relics, r.BluePrintType, "blueprint_passive_" + r.GameObject.name, r.GameObject, Array.IndexOf(gm._Items_relic, r) < 3 ? Phase.unlocked : Phase.not_known));

        // The abilities: a higher level of an ability needs the level below it; the camp specialists' abilities need the
        // rescued person (the code checks those by type).
        List<GameManager.BluePrintProperty> abilities = new List<GameManager.BluePrintProperty>();
        // Walks every blueprint type and keeps only those whose name begins with "ability_". The
        // result is in the enum's value order.
        foreach (BP bp in Enum.GetValues<BP>())
        {
            string name = bp.ToString();
            if (!name.StartsWith("ability_"))
            {
                continue;
            }
            GameManager.BluePrintProperty ability = Blueprint(Category.abilities, bp, "blueprint_" + name, null, Phase.not_known);
            // The last character is read as a digit. For "ability_x_3" this gives level 3, so the
            // condition becomes "ability_x_2". A name ending "_1", or one whose last character is
            // not a digit, does not take this branch.
            int level = name[name.Length - 1] - '0';
            // The '_' check makes sure the digit is a separate suffix. Enum.Parse throws if the
            // level below has no blueprint type.
            if (level >= 2 && level <= 4 && name[name.Length - 2] == '_')
            {
                ability.ConditionBluePrint = Enum.Parse<BP>(name.Substring(0, name.Length - 1) + (level - 1));
                ability.PhaseDefault = Phase.condition_not_met;
            }
            else if (bp == BP.ability_gunsmith || bp == BP.ability_medic || bp == BP.ability_supply_specialist || bp == BP.ability_vr_specialist || bp == BP.ability_trait_modification)
            {
                // Listed specialist abilities that are not levelled also start as
                // condition_not_met. Their condition is checked by type, not through
                // ConditionBluePrint.
                ability.PhaseDefault = Phase.condition_not_met;
            }
            abilities.Add(ability);
        }
        gm._BluePrintCatalogueAbilities = abilities.ToArray();
    }

    /// <summary>
    /// Creates a new blueprint_item prefab named name, and returns the catalogue entry that ties it
    /// to the item object.
    /// </summary>
    static GameManager.BluePrintProperty Blueprint(Category category, BP type, string name, GameObject itemObject, Phase phase)
    {
        ItemEntity blueprint = ItemPrefab(name, Item.blueprint_item);
        blueprint.BluePrintCategory = category;
        blueprint.BluePrintType = type;
        return new GameManager.BluePrintProperty
        {
            Category = category,
            Type = type,
            PhaseDefault = phase,
            BluePrintObject = blueprint.gameObject,
            ItemObject = itemObject,
            IconSprite = Placeholder(itemObject != null ? itemObject.name : type.ToString()),
            BluePrintItemSprite = Placeholder(name),
        };
    }

    // ------------------------------------------------ PETS, NPCS, SMASHABLES ------------------------------------------------------

    static GameObject PetPrefab(PetEntity.ePetType type)
    {
        // Each call builds a new prefab named "pet_" plus the type, with 50 hp and speed 3.
        GameObject go = GameObject.CreatePrefab("pet_" + type);
        Art(Tree(go, "_anim( sprite:S ) _projectile"), "pet_" + type);
        AddAnimator(go, "pet");
        PetEntity pet = go.AddComponent<PetEntity>();
        pet._Type = type;
        pet._MaxHP = 50f;
        pet.MoveSpeed = 3f;
        pet.ShadowPrefab = ShadowPrefab();
        // Serialized is called last, after every component and field has been set.
        Serialized(go);
        return go;
    }

    // An NPC by name (its code picks its behaviour by the name), with its number of lines; a person of the camp carries
    // the CampObject that says who it is.
    static NPCEntity NPC(GameObject go, int speechNum, Person person = Person.undefined)
    {
        // The art is looked up by the object's own name, so the NPC's name chooses its look as
        // well as its behaviour.
        Art(Tree(go, "_anim( _pelvis:S( _chest( _head ) ) )"), go.name);
        AddAnimator(go, "npc");
        NPCEntity npc = go.AddComponent<NPCEntity>();
        npc._MaxHP = 100f;
        npc.MoveSpeed = 1f;
        npc.SpeechNum = speechNum;
        npc.ShadowPrefab = ShadowPrefab();
        // Only camp people get a CampObject. Other NPCs such as the chief or the gate guard have
        // none.
        if (person != Person.undefined)
        {
            go.AddComponent<CampObject>().Type = person;
        }
        Serialized(go);
        return npc;
    }

    // The people the players rescue from cages, who then live in the camp: their CampObject type, name and lines.
    static readonly (Person type, string name, int speechNum)[] s_Prisoners =
    {
        (Person.medic, "doctor", 2), (Person.vr_specialist, "rc_gamer", 2), (Person.supply_specialist, "veteran", 1),
        (Person.gunsmith, "weapon_expert", 1), (Person.camp_trader, "camp_trader", 2),
    };

    /// <summary>
    /// Same setup as Smashable, but on a new prefab that belongs to no scene, for GameManager to
    /// spawn.
    /// </summary>
    static GameObject SmashablePrefab(string name, Smash type, float hp) => Smashable(GameObject.CreatePrefab(name), type, hp).gameObject;

    static SmashableEntity Smashable(GameObject go, Smash type, float hp)
    {
        Art(Tree(go, "_anim( sprite:S )"), go.name);
        AddAnimator(go, "smashable");
        SmashableEntity smashable = go.AddComponent<SmashableEntity>();
        smashable._Type = type;
        smashable._MaxHP = hp;
        // Defaults for every smashable: wood, blocking for all, 0.8 × 0.5 × 0.8 in size. Callers
        // change the material afterwards, for example to pot or metal.
        smashable._MaterialType = SmashableEntity.eMaterialType.wood;
        smashable.BlockMapCategory = MapData.eBlockMapCategory.block_for_all;
        smashable._Width = 0.8f;
        smashable._Depth = 0.5f;
        smashable._Height = 0.8f;
        smashable.ShadowPrefab = ShadowPrefab();
        Serialized(go);
        return smashable;
    }

    /// <summary>
    /// A new cage prefab on every call, with 15 hp and metal as its material.
    /// </summary>
    static GameObject CagePrefab()
    {
        SmashableEntity cage = Smashable(GameObject.CreatePrefab("cage"), Smash.cage, 15f);
        cage._MaterialType = SmashableEntity.eMaterialType.metal;
        return cage.gameObject;
    }

    // ------------------------------------------------ ROOMS ------------------------------------------------------

    // What a room holds of the world's objects, at (x, z) on its floor: the camp its people, stands, chest and blueprint
    // book; the shops their stands and trader; the rooms outside chests, pots and cages.
    static void WorldObjects(string scene, MapData mapData)
    {
        // Everything placed here is a child of the map object.
        GameObject map = mapData.gameObject;
        // Child puts the object at the parent's origin; this helper then moves it to (x, 0, z) on
        // the floor.
        Func<string, float, float, GameObject> at = (name, x, z) =>
        {
            GameObject go = Child(map, name);
            go.transform.localPosition = new Vector3(x, 0f, z);
            return go;
        };
        // A stand is only a named object with a sprite; the kind of stand lives in its name, for
        // example "_item_stand_money".
        Action<string, float, float> stand = (type, x, z) => at("_item_stand_" + type, x, z).AddComponent<SpriteRenderer>().sprite = Placeholder("item_stand");
        // Every scene except the shop gets the background, including scenes that match no case
        // below.
        if (scene != "camp_main_shop")
        {
            // The far background scrolls at a quarter of the camera's travel.
            ParallaxScroll background = at("background", 0f, 0f).AddComponent<ParallaxScroll>();
            // The same offset is used on both axes.
            background._OffsetX = background._OffsetY = 4f;
            background.gameObject.AddComponent<SpriteRenderer>().sprite = Placeholder(scene + "_background");
        }
        // A scene name without a case gets only the background.
        switch (scene)
        {
            case "camp_main":
                NPC(at("chief", -3f, 2f), 9);
                NPC(at("gate_guard", 8f, -2f), 1);
                NPC(at("campfire_girl", 3.5f, -2f), 1);
                Smashable(at("chest_camp", -6f, -2f), Smash.chest_camp, 30f);
                // Two pots with the same name, mirrored across the floor at z ±2.4. They drop
                // money only and are softer than the camp chest.
                Smashable(at("money_pot", -9f, 2.4f), Smash.small_smashable_money_only, 10f)._MaterialType = SmashableEntity.eMaterialType.pot;
                Smashable(at("money_pot", -9f, -2.4f), Smash.small_smashable_money_only, 10f)._MaterialType = SmashableEntity.eMaterialType.pot;
                // AddAnimator returns the Animator, so .gameObject is needed to reach the sign
                // object for TutorialSign.
                AddAnimator(Art(Tree(at("tutorial_sign", 8.5f, 2f), "sprite:S"), "tutorial_sign"), "tutorial_sign").gameObject.AddComponent<TutorialSign>();
                // Prisoner i stands at x = -8 + 3i, so the five stand at -8, -5, -2, 1 and 4. Each
                // person is at z -2.6, with their structures behind them at z 2.8.
                for (int i = 0; i < s_Prisoners.Length; i++)
                {
                    // The rescued people, and their places in the camp, whole once they are back and damaged until then.
                    NPC(at(s_Prisoners[i].name, -8f + 3f * i, -2.6f), s_Prisoners[i].speechNum, s_Prisoners[i].type);
                    foreach (string state in new[] { "_structure", "_structure_damaged" })
                    {
                        // The structure's name is the person type plus the state, for example
                        // "medic_structure_damaged". Both states sit at the same spot.
                        GameObject structure = at(s_Prisoners[i].type + state, -8f + 3f * i, 2.8f);
                        structure.AddComponent<SpriteRenderer>().sprite = Placeholder(structure.name);
                        // Enum.Parse reads the type back from the object name, so CampObject.eType
                        // must have a member with each of these names or it throws.
                        structure.AddComponent<CampObject>().Type = Enum.Parse<Person>(structure.name);
                    }
                }
                // The book is created as a scene root, not under the map.
                BluePrintUIObject();
                break;
            case "camp_main_shop":
                // Three columns at x -7, -5 and -3, each with a money stand in front (z 1.5) and a
                // free stand behind (z -2).
                foreach (float x in new[] { -7f, -5f, -3f })
                {
                    stand("money", x, 1.5f);
                    stand("free", x, -2f);
                }
                stand("weapon", 3f, 1.5f);
                stand("weapon", 5f, 1.5f);
                stand("free_drink", 5f, -2f);
                stand("free_spell", 7f, -2f);
                NPC(at("trader", 0f, 2f), 2);
                break;
            case "camp_after_mission":
                NPC(at("chief", -3f, 2f), 9);
                // Here the trader carries a camp_trader CampObject, unlike the shop's plain
                // "trader" NPC.
                NPC(at("camp_trader", 2f, 2f), 2, Person.camp_trader);
                stand("money", 4f, -2f);
                stand("money", 6f, -2f);
                stand("free_drink", 8f, -2f);
                Smashable(at("chest_camp", -6f, -2f), Smash.chest_camp, 30f);
                BluePrintUIObject();
                break;
            case "aboveground_tutorial":
            case "aboveground_1":
            case "aboveground_2":
                // In all three aboveground scenes, the small chest drops a blueprint when it is
                // destroyed.
                Smashable(at("chest_small", -3.5f, -2.2f), Smash.chest_small, 30f).DropBluePrintWhenDestroyed = true;
                Smashable(at("pot", 6f, -2f), Smash.small_smashable, 10f)._MaterialType = SmashableEntity.eMaterialType.pot;
                // The tutorial has no cage.
                if (scene != "aboveground_tutorial")
                {
                    SpawnPointCage cage = at("SpawnPointCage", 3f, 2f).AddComponent<SpawnPointCage>();
                    cage.CagePrefab = CagePrefab();
                    // The cage gets one prisoner entry per s_Prisoners row, and each entry has a
                    // freshly built NPC prefab.
                    cage._Prisoners = Array.ConvertAll(s_Prisoners, p => new SpawnPointCage.PrisonerProperty
                    {
                        Type = p.type,
                        GameObject = NPC(GameObject.CreatePrefab(p.name), p.speechNum, p.type).gameObject,
                    });
                }
                break;
        }
    }

    // ------------------------------------------------ BLUEPRINT BOOK ------------------------------------------------------

    // The blueprint book that the chief opens: a canvas with one panel a player, each with a grid of 20 blueprints, the
    // five category tabs, the info and top bars, the arrows and the popup. It waits inactive until it is opened.
    static void BluePrintUIObject()
    {
        // A root of its own, with no parent.
        GameObject root = new GameObject("blueprint_ui");
        // Deactivated before anything is added, so none of its children are active until the book
        // is opened.
        root.SetActive(false);
        GameObject canvas = AddCanvas(root, "full_screen_canvas");
        AddAnimator(canvas, "blueprint_ui");
        Tree(canvas, "info_bar:U");
        // One blueprint cell's subtree: backgrounds for each state, five no-star/star pairs, the
        // cell bar, lock, check mark, counter and effects. It is reused for the popup's bp_item
        // and for all 20 grid cells.
        string blueprint = "( blueprint_selected:I blueprint_back:I blueprint_back_locked:I blueprint_back_maxed:I blueprint_back_na:I blueprint_item:I star:U(";
        for (int i = 1; i <= 5; i++)
        {
            blueprint += " blueprint_nostar_" + i + ":I blueprint_star_" + i + ":I";
        }
        blueprint += " ) e_cell_spent_bar_back:I( e_cell_spent_bar:I ) lock:I check_mark:I e_cell_spent_number:T new:I effect_e_cell_in:U )";
        // popup_panel's bracket stays open here. The popup texts, rows and effects are added below
        // and close it before the grid cells start.
        string panel = "top:U( e_cell_number:T effect_e_cell_out:U ) info:U( item_name:T item_description:T more_info_button_image:I more_info_text:T"
            + " free_item_button_image:I free_item_text:T ) ability_tab:U( new_blueprint:I ) weapons_tab:U( new_blueprint:I ) clothes_tab:U( new_blueprint:I )"
            + " spells_tab:U( new_blueprint:I ) items_tab:U( new_blueprint:I ) arrows:U( arrow_up:A arrow_down:A ) -ready_border:I"
            + " player_pointer:U( pointer_color:I ) popup_panel:UA( bp_item:UA" + blueprint + " popup_header:T item_name:T item_description:T";
        // Eight two-field description/value rows (0..7), followed by two one-field rows.
        for (int i = 0; i < 8; i++)
        {
            panel += " scalable_2field_" + i + ":U( 2field_complex_item_description_" + i + ":T 2field_complex_item_value_" + i + ":T )";
        }
        panel += " scalable_1field_0:U( 1field_complex_item_description_0:T ) scalable_1field_1:U( 1field_complex_item_description_1:T )"
            + " effect_new:U effect_unlocked:U effect_upgraded:U )";
        // The grid's 20 cells, bp_item_0 to bp_item_19, each with a full copy of the cell subtree.
        for (int i = 0; i < 20; i++)
        {
            panel += " bp_item_" + i + ":UA" + blueprint;
        }
        // Four identical player panels, p1_canvas to p4_canvas, each with its own panel animator.
        for (int p = 1; p <= 4; p++)
        {
            GameObject playerPanel = UI(canvas, "p" + p + "_canvas");
            AddAnimator(playerPanel, "blueprint_ui_panel");
            Tree(playerPanel, panel);
        }
        // The true argument is needed because the root is inactive; without it nothing under it
        // would be found.
        foreach (Transform t in canvas.GetComponentsInChildren<Transform>(true))
        {
            Animator animator = t.GetComponent<Animator>();
            // The canvas and the p*_canvas panels keep the controllers set above. Every other
            // animator in the tree is reassigned.
            if (animator != null && t.gameObject != canvas && !t.name.EndsWith("_canvas"))
            {
                // Arrows use the character-selection arrow controller, the popup uses its own, and
                // every other animated part uses the item controller.
                animator.controllerName = t.name.StartsWith("arrow_") ? "character_selection_arrow" : t.name == "popup_panel" ? "blueprint_ui_popup" : "blueprint_ui_item";
            }
            if (t.name.StartsWith("effect_"))
            {
                // Every object whose name begins with "effect_" gets a ParticleSystem.
                t.gameObject.AddComponent<ParticleSystem>();
            }
            if (t.name.StartsWith("scalable_"))
            {
                // All the popup's description rows get the same 200 × 21 size.
                t.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 21f);
            }
        }
        // BluePrintUI sits on the inactive root, not on the canvas.
        BluePrintUI ui = root.AddComponent<BluePrintUI>();
        ui._EmptyInventoryIcon = Placeholder("empty_inventory_icon");
        Serialized(root);
    }
}
