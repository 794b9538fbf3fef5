/*
 * Picks random loot for drops and sets up spawned objects, camera calls and the mission biome.
 * Each loot draw builds a weight per candidate from its rarity scaled by the luck percent. It then
 * zeroes candidates that are barred by blueprint phase or by per-run drop counts, and hands the
 * weight array to RandomChoose. Tiered pools are chosen from the active mission and walked down
 * one tier at a time when a draw fails. Draws change shared run state as they go: item draws raise
 * NumDroppedInThisRun and blueprint draws set the phase to dropped_in_this_run, and both feed the
 * filters of later draws in the same run.
 */
using UnityEngine;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Starts from the mission tier: mission_1 uses level 2, mission_2 uses 3, mission_3 uses 4,
    /// and anything else uses 5. It steps down only when a draw returns null. Each fallback test
    /// compares against the array just assigned, so a miss at level 5 tries 4, 3 and 2 in turn,
    /// while a start at level 3 tries only 2. Level 1 is never used, and the result is null when
    /// every tried tier gives nothing.
    /// </summary>
    public GameObject GetRandomSpellBluePrintPrefab(float luckPercent)
    {
        GameObject prefab = null;
        SpellTypeProperty[] spells = _Items_spell_level_2;
        switch (ActiveMissionType)
        {
            case eMissionType.mission_1: spells = _Items_spell_level_2; break;
            case eMissionType.mission_2: spells = _Items_spell_level_3; break;
            case eMissionType.mission_3: spells = _Items_spell_level_4; break;
            default: spells = _Items_spell_level_5; break;
        }

        // The test flag overrides the mission tier, so the draw starts at the top tier and every
        // lower tier stays reachable through the fallbacks.
        if (ChiefDropsLotOfBluePrintsTest)
        {
            spells = _Items_spell_level_5;
        }

        // An empty starting array skips the draw but leaves prefab null, so the fallback chain
        // below still runs.
        if (spells.Length > 0)
        {
            prefab = GetRandomSpellBluePrintPrefabInternal(luckPercent, spells);
        }

        if (prefab == null && spells == _Items_spell_level_5)
        {
            spells = _Items_spell_level_4;
            prefab = GetRandomSpellBluePrintPrefabInternal(luckPercent, spells);
        }

        if (prefab == null && spells == _Items_spell_level_4)
        {
            spells = _Items_spell_level_3;
            prefab = GetRandomSpellBluePrintPrefabInternal(luckPercent, spells);
        }

        if (prefab == null && spells == _Items_spell_level_3)
        {
            spells = _Items_spell_level_2;
            prefab = GetRandomSpellBluePrintPrefabInternal(luckPercent, spells);
        }

        return prefab;
    }

    /// <summary>
    /// Returns a weapon from the given tier whose blueprint is unlocked, picked by rarity weight,
    /// or null when no entry has a positive weight. The weight array runs parallel to weapons, so
    /// the index from RandomChoose maps straight back to the weapon.
    /// </summary>
    private GameObject GetRandomWeaponPrefabInternal(float luckPercent, WeaponTypeProperty[] weapons)
    {
        float[] w = new float[weapons.Length];
        // Luck is a percentage: luckPercent 100 gives a scale of 1, so the three chances equal the
        // constants, and 200 doubles them.
        float rarityScale = 0.01f * luckPercent;
        float legendaryChance = Constants.ItemLegendaryPercent * rarityScale;
        float epicChance = Constants.ItemEpicPercent * rarityScale;
        float rareChance = Constants.ItemRarePercent * rarityScale;

        // Common entries get whatever is left of 100, with a floor of 1. If high luck pushes rare,
        // epic and legendary past 100 combined, commons keep a weight of 1 instead of going to
        // zero or below. For example, a remainder of -20 becomes 1.
        float extra = Mathf.Max(1, 100 - legendaryChance - epicChance - rareChance);

        // fill the weights
        for (int i = 0; i < weapons.Length; i++)
        {
            // A rarity outside these four cases leaves the weight at the array default of 0, so
            // that entry can't be picked.
            switch (weapons[i].Rarity)
            {
                case eItemRarity.common: w[i] = extra; break;
                case eItemRarity.rare: w[i] = rareChance; break;
                case eItemRarity.epic: w[i] = epicChance; break;
                case eItemRarity.legendary: w[i] = legendaryChance; break;
            }
            // This relies on the declared order of eBluePrintPhase, since any phase before
            // unlocked counts as locked. Because it uses the highest phase across records, one
            // unlocked record is enough. The test flag skips this filter.
            if (!AllBluePrintUnlockedTest && GetBluePrintPhaseHighest(ItemEntity.eBluePrintCategory.weapons, weapons[i].BluePrintType) < BluePrintProperty.eBluePrintPhase.unlocked)
            {
                w[i] = 0;
            }
        }

        int numAble = 0;
        for (int i = 0; i < w.Length; i++)
        {
            if (w[i] > 0)
            {
                numAble++;
            }
        }

        // RandomChoose is reached only when at least one weight is positive.
        if (numAble > 0)
        {
            int idx = RandomChoose(w);

            // The counter goes up on every pick, including picks that GetRandomWeaponPrefab later
            // replaces when it steps down a tier.
            weapons[idx].NumDroppedInThisRun++;

            return weapons[idx].GameObject;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The first pass picks a starting tier, then may step down a tier on a miss or on a random
    /// roll. If that ends with null, a second pass restarts from the plain mission tier and steps
    /// down only on misses.
    /// </summary>
    public GameObject GetRandomWeaponPrefab(float luckPercent)
    {
        GameObject prefab = null;
        // mission_1 through mission_4 map to levels 1 to 4, and any other mission maps to level 5.
        WeaponTypeProperty[] weapons = _Items_weapon_level_1;
        switch (ActiveMissionType)
        {
            case eMissionType.mission_1: weapons = _Items_weapon_level_1; break;
            case eMissionType.mission_2: weapons = _Items_weapon_level_2; break;
            case eMissionType.mission_3: weapons = _Items_weapon_level_3; break;
            case eMissionType.mission_4: weapons = _Items_weapon_level_4; break;
            default: weapons = _Items_weapon_level_5; break;
        }

        // Half of all draws start from the top tier whatever the mission is.
        if (Random.value < 0.5f)
        {
            weapons = _Items_weapon_level_5;
        }

        // This is the chance of stepping down a tier even after a successful draw. The camp with a
        // gunsmith lowers it to 0.1.
        float changeFactor = 0.3f;
        // In the camp room the mission tier and the top-tier jump are both replaced: level 1 by
        // default, or level 5 if any player has the gunsmith ability unlocked.
        if (IsMissionRoomActiveCamp())
        {
            weapons = _Items_weapon_level_1;
            for (int i = 0; i < ActiveMapData._Players.Count; i++)
            {
                if (ActiveMapData._Players[i].IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_gunsmith))
                {
                    weapons = _Items_weapon_level_5;
                    changeFactor = 0.1f;
                    break;
                }
            }            
        }

        if (weapons.Length > 0)
        {
            prefab = GetRandomWeaponPrefabInternal(luckPercent, weapons);
        }
        
        // Each step redraws from the next lower tier when the draw missed, or with chance
        // changeFactor when it hit. A redraw replaces a found prefab and can come back null. The
        // tier check makes steps chain only from the array just used. Because || short-circuits,
        // Random.value is read only when a prefab exists. With a factor of 0.3, a hit at level 5
        // stays there 70% of the time.
        if (prefab == null || Random.value < changeFactor)
        {
            if (weapons == _Items_weapon_level_5)
            {
                weapons = _Items_weapon_level_4;
                prefab = GetRandomWeaponPrefabInternal(luckPercent, weapons);
            }
        }

        if (prefab == null || Random.value < changeFactor)
        {
            if (weapons == _Items_weapon_level_4)
            {
                weapons = _Items_weapon_level_3;
                prefab = GetRandomWeaponPrefabInternal(luckPercent, weapons);
            }
        }

        if (prefab == null || Random.value < changeFactor)
        {
            if (weapons == _Items_weapon_level_3)
            {
                weapons = _Items_weapon_level_2;
                prefab = GetRandomWeaponPrefabInternal(luckPercent, weapons);
            }
        }

        if (prefab == null || Random.value < changeFactor)
        {
            if (weapons == _Items_weapon_level_2)
            {
                weapons = _Items_weapon_level_1;
                prefab = GetRandomWeaponPrefabInternal(luckPercent, weapons);
            }
        }

        // The retry ignores the top-tier jump, the camp override and the random step-downs. From
        // mission_1 it retries level 1 only.
        if (prefab == null)
        {
            switch (ActiveMissionType)
            {
                case eMissionType.mission_1: weapons = _Items_weapon_level_1; break;
                case eMissionType.mission_2: weapons = _Items_weapon_level_2; break;
                case eMissionType.mission_3: weapons = _Items_weapon_level_3; break;
                case eMissionType.mission_4: weapons = _Items_weapon_level_4; break;
                default: weapons = _Items_weapon_level_5; break;
            }

            // An empty mission tier skips the draw here, and the null checks below walk down the
            // tiers.
            if (weapons.Length > 0)
            {
                prefab = GetRandomWeaponPrefabInternal(luckPercent, weapons);
            }

            if (prefab == null)
            {
                if (weapons == _Items_weapon_level_5)
                {
                    weapons = _Items_weapon_level_4;
                    prefab = GetRandomWeaponPrefabInternal(luckPercent, weapons);
                }
            }

            if (prefab == null)
            {
                if (weapons == _Items_weapon_level_4)
                {
                    weapons = _Items_weapon_level_3;
                    prefab = GetRandomWeaponPrefabInternal(luckPercent, weapons);
                }
            }

            if (prefab == null)
            {
                if (weapons == _Items_weapon_level_3)
                {
                    weapons = _Items_weapon_level_2;
                    prefab = GetRandomWeaponPrefabInternal(luckPercent, weapons);
                }
            }

            if (prefab == null)
            {
                if (weapons == _Items_weapon_level_2)
                {
                    weapons = _Items_weapon_level_1;
                    prefab = GetRandomWeaponPrefabInternal(luckPercent, weapons);
                }
            }
        }

        return prefab;
    }

    /// <summary>
    /// Same weighting as the weapon draw, but only blueprints still in the not_known phase in every
    /// record qualify. The chosen one is marked dropped_in_this_run, so it cannot be drawn again
    /// this run. The method returns the blueprint pickup, not the weapon itself.
    /// </summary>
    private GameObject GetRandomWeaponBluePrintPrefabInternal(float luckPercent, WeaponTypeProperty[] blueprints)
    {
        float[] w = new float[blueprints.Length];
        float rarityScale = 0.01f * luckPercent;
        float legendaryChance = Constants.ItemLegendaryPercent * rarityScale;
        float epicChance = Constants.ItemEpicPercent * rarityScale;
        float rareChance = Constants.ItemRarePercent * rarityScale;

        float extra = Mathf.Max(1, 100 - legendaryChance - epicChance - rareChance);

        // fill the weights
        for (int i = 0; i < blueprints.Length; i++)
        {
            switch (blueprints[i].Rarity)
            {
                case eItemRarity.common: w[i] = extra; break;
                case eItemRarity.rare: w[i] = rareChance; break;
                case eItemRarity.epic: w[i] = epicChance; break;
                case eItemRarity.legendary: w[i] = legendaryChance; break;
            }
            // This uses the lowest phase across records, where the weapon draw uses the highest. A
            // single record past not_known removes the blueprint.
            if (GetBluePrintPhaseLowest(ItemEntity.eBluePrintCategory.weapons, blueprints[i].BluePrintType) != BluePrintProperty.eBluePrintPhase.not_known)
            {
                w[i] = 0;
            }
        }

        bool foundAtleastOne = false;
        for (int i = 0; i < w.Length; i++)
        {
            if (w[i] > 0)
            {
                foundAtleastOne = true;
                break;
            }
        }

        if (foundAtleastOne)
        {
            // The flag check above guarantees a positive weight, and w is parallel to blueprints.
            int idx = RandomChoose(w);

            SetBluePrintPhase(ItemEntity.eBluePrintCategory.weapons, blueprints[idx].BluePrintType, BluePrintProperty.eBluePrintPhase.dropped_in_this_run);
            return GetBluePrintItem(ItemEntity.eBluePrintCategory.weapons, blueprints[idx].BluePrintType);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The tier mapping is one level above the weapon item draw: mission_1 uses level 2, mission_2
    /// uses 3, mission_3 uses 4, and mission_4 and any other mission use 5. The test flag forces
    /// level 5. Fallbacks work like the spell blueprint draw, stepping down only on null and never
    /// to level 1.
    /// </summary>
    public GameObject GetRandomWeaponBluePrintPrefab(float luckPercent)
    {
        GameObject prefab = null;
        WeaponTypeProperty[] weapons = _Items_weapon_level_2;
        switch (ActiveMissionType)
        {
            case eMissionType.mission_1: weapons = _Items_weapon_level_2; break;
            case eMissionType.mission_2: weapons = _Items_weapon_level_3; break;
            case eMissionType.mission_3: weapons = _Items_weapon_level_4; break;
            default: weapons = _Items_weapon_level_5; break;
        }

        if (ChiefDropsLotOfBluePrintsTest)
        {
            weapons = _Items_weapon_level_5;
        }

        if (weapons.Length > 0)
        {
            prefab = GetRandomWeaponBluePrintPrefabInternal(luckPercent, weapons);
        }

        if (prefab == null && weapons == _Items_weapon_level_5)
        {
            weapons = _Items_weapon_level_4;
            prefab = GetRandomWeaponBluePrintPrefabInternal(luckPercent, weapons);
        }

        if (prefab == null && weapons == _Items_weapon_level_4)
        {
            weapons = _Items_weapon_level_3;
            prefab = GetRandomWeaponBluePrintPrefabInternal(luckPercent, weapons);
        }

        if (prefab == null && weapons == _Items_weapon_level_3)
        {
            weapons = _Items_weapon_level_2;
            prefab = GetRandomWeaponBluePrintPrefabInternal(luckPercent, weapons);
        }

        return prefab;
    }

    /// <summary>
    /// Runs three rolls, and every category call after a result is guarded by a null check, so the
    /// first non-null blueprint wins and later categories are not drawn. Null comes back only when
    /// every category tried gives nothing.
    /// </summary>
    public GameObject GetRandomBluePrintPrefab(float luckPercent)
    {
        GameObject randomBluePrintPrefab = null;

        // First roll: relic with chance 0.3, ability with chance 0.4, and nothing yet otherwise.
        float random = UnityEngine.Random.value;
        if (random < 0.3f)
        {
            randomBluePrintPrefab = GetRandomRelicBluePrintPrefab(luckPercent);
        }
        else if (random < 0.7f)
        {
            randomBluePrintPrefab = GetRandomAbilityBluePrintPrefab(luckPercent);
        }

        // Second roll sets the order of the weapon, cloth and spell draws. The bands are 0.2, 0.2
        // and four bands of 0.15, each with its own order of the three draws.
        random = UnityEngine.Random.value;
        if (random < 0.2f)
        {
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomWeaponBluePrintPrefab(luckPercent);
            }
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomClothBluePrintPrefab(luckPercent);
            }
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomSpellBluePrintPrefab(luckPercent);
            }
        }
        else if (random < 0.4f)
        {
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomWeaponBluePrintPrefab(luckPercent);
            }
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomSpellBluePrintPrefab(luckPercent);
            }
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomClothBluePrintPrefab(luckPercent);
            }
        }
        else if (random < 0.55f)
        {
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomClothBluePrintPrefab(luckPercent);
            }
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomWeaponBluePrintPrefab(luckPercent);
            }
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomSpellBluePrintPrefab(luckPercent);
            }
        }
        else if (random < 0.7f)
        {
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomClothBluePrintPrefab(luckPercent);
            }
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomSpellBluePrintPrefab(luckPercent);
            }
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomWeaponBluePrintPrefab(luckPercent);
            }
        }
        else if (random < 0.85f)
        {
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomSpellBluePrintPrefab(luckPercent);
            }
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomClothBluePrintPrefab(luckPercent);
            }
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomWeaponBluePrintPrefab(luckPercent);
            }
        }
        else
        {
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomSpellBluePrintPrefab(luckPercent);
            }
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomWeaponBluePrintPrefab(luckPercent);
            }
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomClothBluePrintPrefab(luckPercent);
            }
        }

        // Last roll: relic and ability are tried a final time in a random order, so those
        // categories still get a chance after the others miss.
        random = UnityEngine.Random.value;
        if (random < 0.5f)
        {
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomRelicBluePrintPrefab(luckPercent);
            }

            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomAbilityBluePrintPrefab(luckPercent);
            }
        }
        else
        {
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomAbilityBluePrintPrefab(luckPercent);
            }
            if (randomBluePrintPrefab == null)
            {
                randomBluePrintPrefab = GetRandomRelicBluePrintPrefab(luckPercent);
            }
        }

        return randomBluePrintPrefab;
    }

    /// <summary>
    /// Every ability has an equal weight of 100, and luck has no effect. Only not_known abilities
    /// qualify, plus those in condition_not_met whose condition is now satisfied. The winner is
    /// marked dropped_in_this_run.
    /// </summary>
    public GameObject GetRandomAbilityBluePrintPrefab(float luckPercent)
    {
        // Weights are indexed parallel to _BluePrintCatalogueAbilities.
        float[] w = new float[_BluePrintCatalogueAbilities.Length];
        for (int i = 0; i < _BluePrintCatalogueAbilities.Length; i++)
        {
            w[i] = 100;

            BluePrintProperty.eBluePrintPhase phase = GetBluePrintPhaseLowest(ItemEntity.eBluePrintCategory.abilities, _BluePrintCatalogueAbilities[i].Type);
            if (phase != BluePrintProperty.eBluePrintPhase.not_known)
            {
                // The base weight is kept so it can be restored if the ability's condition turns
                // out to be met.
                float w_save = w[i];
                w[i] = 0;

                // The weight is restored only for condition_not_met. Any other phase than not_known
                // stays at 0.
                if (phase == BluePrintProperty.eBluePrintPhase.condition_not_met)
                {
                    if (_BluePrintCatalogueAbilities[i].ConditionBluePrint != ItemEntity.eBluePrintType.invalid)
                    {
                        BluePrintProperty.eBluePrintPhase conditionPhase = GetBluePrintPhaseLowest(ItemEntity.eBluePrintCategory.abilities, _BluePrintCatalogueAbilities[i].ConditionBluePrint);
                        // A condition blueprint counts as met at unlocked or any later phase in
                        // the enum order, checked across all records through the lowest phase.
                        if (conditionPhase >= BluePrintProperty.eBluePrintPhase.unlocked)
                        {
                            w[i] = w_save;
                        }
                    }
                    else
                    {
                        // With no condition blueprint, the condition is having the matching camp
                        // person saved. An ability not listed here keeps weight 0.
                        switch (_BluePrintCatalogueAbilities[i].Type)
                        {
                            case ItemEntity.eBluePrintType.ability_gunsmith:
                                if (IsPersonSaved(CampObject.eType.gunsmith))
                                {
                                    w[i] = w_save;
                                }
                                break;

                            case ItemEntity.eBluePrintType.ability_medic:
                                if (IsPersonSaved(CampObject.eType.medic))
                                {
                                    w[i] = w_save;
                                }
                                break;

                            case ItemEntity.eBluePrintType.ability_supply_specialist:
                                if (IsPersonSaved(CampObject.eType.supply_specialist))
                                {
                                    w[i] = w_save;
                                }
                                break;

                            case ItemEntity.eBluePrintType.ability_vr_specialist:
                                if (IsPersonSaved(CampObject.eType.vr_specialist))
                                {
                                    w[i] = w_save;
                                }
                                break;

                            // trait_modification needs all five camp persons saved, or the test
                            // flag.
                            case ItemEntity.eBluePrintType.ability_trait_modification:
                                if ((IsPersonSaved(CampObject.eType.gunsmith) &&
                                    IsPersonSaved(CampObject.eType.medic) &&
                                    IsPersonSaved(CampObject.eType.supply_specialist) &&
                                    IsPersonSaved(CampObject.eType.vr_specialist) &&
                                    IsPersonSaved(CampObject.eType.camp_trader)) ||
                                    ChiefDropsLotOfBluePrintsTest)
                                {
                                    w[i] = w_save;
                                }
                                break;
                        }
                    }
                }
            }
        }

        bool foundAtleastOne = false;
        for (int i = 0; i < w.Length; i++)
        {
            if (w[i] > 0)
            {
                foundAtleastOne = true;
                break;
            }
        }

        if (foundAtleastOne)
        {
            // The ability is marked dropped_in_this_run, so the phase check above zeroes it on
            // later calls.
            int idx = RandomChoose(w);
            SetBluePrintPhase(ItemEntity.eBluePrintCategory.abilities, _BluePrintCatalogueAbilities[idx].Type, BluePrintProperty.eBluePrintPhase.dropped_in_this_run);
            return GetBluePrintItem(ItemEntity.eBluePrintCategory.abilities, _BluePrintCatalogueAbilities[idx].Type);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Draws a pendant by rarity weight with the same luck scaling as the weapon draw. It has no
    /// blueprint filter and no per-run cap, so each pendant with one of the four rarities can drop
    /// any number of times. The counter is still raised on each pick.
    /// </summary>
    public GameObject GetRandomPendantPrefab(float luckPercent)
    {
        float[] w = new float[_Items_pendant.Length];
        float rarityScale = 0.01f * luckPercent;
        float legendaryChance = Constants.ItemLegendaryPercent * rarityScale;
        float epicChance = Constants.ItemEpicPercent * rarityScale;
        float rareChance = Constants.ItemRarePercent * rarityScale;

        float extra = Mathf.Max(1, 100 - legendaryChance - epicChance - rareChance);

        // fill the weights
        for (int i = 0; i < _Items_pendant.Length; i++)
        {
            switch (_Items_pendant[i].Rarity)
            {
                case eItemRarity.common: w[i] = extra; break;
                case eItemRarity.rare: w[i] = rareChance; break;
                case eItemRarity.epic: w[i] = epicChance; break;
                case eItemRarity.legendary: w[i] = legendaryChance; break;
            }
        }

        bool foundAtleastOne = false;
        for (int i = 0; i < w.Length; i++)
        {
            if (w[i] > 0)
            {
                foundAtleastOne = true;
                break;
            }
        }

        if (foundAtleastOne)
        {
            int idx = RandomChoose(w);

            _Items_pendant[idx].NumDroppedInThisRun++;
            return _Items_pendant[idx].GameObject;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Uses the same luck-scaled rarity weights, with two filters: the blueprint must be unlocked,
    /// and single-stack relics drop at most once per run.
    /// </summary>
    public GameObject GetRandomRelicPrefab(float luckPercent)
    {
        float[] w = new float[_Items_relic.Length];
        float rarityScale = 0.01f * luckPercent;
        float legendaryChance = Constants.ItemLegendaryPercent * rarityScale;
        float epicChance = Constants.ItemEpicPercent * rarityScale;
        float rareChance = Constants.ItemRarePercent * rarityScale;

        float extra = Mathf.Max(1, 100 - legendaryChance - epicChance - rareChance);

        // fill the weights
        for (int i = 0; i < _Items_relic.Length; i++)
        {
            switch (_Items_relic[i].Rarity)
            {
                case eItemRarity.common: w[i] = extra; break;
                case eItemRarity.rare: w[i] = rareChance; break;
                case eItemRarity.epic: w[i] = epicChance; break;
                case eItemRarity.legendary: w[i] = legendaryChance; break;
            }
            // The test flag skips only the unlock check. The stack check below it is an else
            // branch, so it applies whether or not the flag is set.
            if (!AllBluePrintUnlockedTest && GetBluePrintPhaseHighest(ItemEntity.eBluePrintCategory.relics, _Items_relic[i].BluePrintType) < BluePrintProperty.eBluePrintPhase.unlocked)
            {
                w[i] = 0;
            }
            else if (_Items_relic[i].MaxStackUp == 1 && _Items_relic[i].NumDroppedInThisRun >= 1)
            {
                // When MaxStackUp is 1, one pick this run is enough to exclude the relic. Relics
                // with a larger MaxStackUp have no cap here.
                w[i] = 0;
            }
        }

        bool foundAtleastOne = false;
        for (int i = 0; i < w.Length; i++)
        {
            if (w[i] > 0)
            {
                foundAtleastOne = true;
                break;
            }
        }

        if (foundAtleastOne)
        {
            int idx = RandomChoose(w);

            _Items_relic[idx].NumDroppedInThisRun++;
            return _Items_relic[idx].GameObject;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Relic blueprints are drawn from the same relic array. Only those still not_known in every record
    /// can drop.
    /// </summary>
    public GameObject GetRandomRelicBluePrintPrefab(float luckPercent)
    {
        RelicTypeProperty[] blueprints = _Items_relic;

        float[] w = new float[blueprints.Length];
        float rarityScale = 0.01f * luckPercent;
        float legendaryChance = Constants.ItemLegendaryPercent * rarityScale;
        float epicChance = Constants.ItemEpicPercent * rarityScale;
        float rareChance = Constants.ItemRarePercent * rarityScale;

        float extra = Mathf.Max(1, 100 - legendaryChance - epicChance - rareChance);

        // fill the weights
        for (int i = 0; i < blueprints.Length; i++)
        {
            switch (blueprints[i].Rarity)
            {
                case eItemRarity.common: w[i] = extra; break;
                case eItemRarity.rare: w[i] = rareChance; break;
                case eItemRarity.epic: w[i] = epicChance; break;
                case eItemRarity.legendary: w[i] = legendaryChance; break;
            }
            // Relic items need an unlocked highest phase, while relic blueprints need every record
            // still at not_known. The two draws use the same array but different phase tests.
            if (GetBluePrintPhaseLowest(ItemEntity.eBluePrintCategory.relics, blueprints[i].BluePrintType) != BluePrintProperty.eBluePrintPhase.not_known)
            {
                w[i] = 0;
            }
        }

        bool foundAtleastOne = false;
        for (int i = 0; i < w.Length; i++)
        {
            if (w[i] > 0)
            {
                foundAtleastOne = true;
                break;
            }
        }

        if (foundAtleastOne)
        {
            int idx = RandomChoose(w);

            SetBluePrintPhase(ItemEntity.eBluePrintCategory.relics, blueprints[idx].BluePrintType, BluePrintProperty.eBluePrintPhase.dropped_in_this_run);
            return GetBluePrintItem(ItemEntity.eBluePrintCategory.relics, blueprints[idx].BluePrintType);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Same weighting as the pendant draw. Every active item with one of the four rarities
    /// competes, and each pick raises its counter.
    /// </summary>
    public GameObject GetRandomActiveItemPrefab(float luckPercent)
    {
        float[] w = new float[_Items_active.Length];
        float rarityScale = 0.01f * luckPercent;
        float legendaryChance = Constants.ItemLegendaryPercent * rarityScale;
        float epicChance = Constants.ItemEpicPercent * rarityScale;
        float rareChance = Constants.ItemRarePercent * rarityScale;

        float extra = Mathf.Max(1, 100 - legendaryChance - epicChance - rareChance);

        // fill the weights
        for (int i = 0; i < _Items_active.Length; i++)
        {
            switch (_Items_active[i].Rarity)
            {
                case eItemRarity.common: w[i] = extra; break;
                case eItemRarity.rare: w[i] = rareChance; break;
                case eItemRarity.epic: w[i] = epicChance; break;
                case eItemRarity.legendary: w[i] = legendaryChance; break;
            }
        }

        bool foundAtleastOne = false;
        for (int i = 0; i < w.Length; i++)
        {
            if (w[i] > 0)
            {
                foundAtleastOne = true;
                break;
            }
        }

        if (foundAtleastOne)
        {
            int idx = RandomChoose(w);

            _Items_active[idx].NumDroppedInThisRun++;
            return _Items_active[idx].GameObject;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Works like the weapon draw, but a pet is filtered by how many times it has dropped this run
    /// instead of by blueprint phase.
    /// </summary>
    private GameObject GetRandomPetPrefabInternal(float luckPercent, PetTypeProperty[] pets)
    {
        float[] w = new float[pets.Length];
        float rarityScale = 0.01f * luckPercent;
        float legendaryChance = Constants.ItemLegendaryPercent * rarityScale;
        float epicChance = Constants.ItemEpicPercent * rarityScale;
        float rareChance = Constants.ItemRarePercent * rarityScale;

        float extra = Mathf.Max(1, 100 - legendaryChance - epicChance - rareChance);

        // fill the weights
        for (int i = 0; i < pets.Length; i++)
        {
            switch (pets[i].Rarity)
            {
                case eItemRarity.common: w[i] = extra; break;
                case eItemRarity.rare: w[i] = rareChance; break;
                case eItemRarity.epic: w[i] = epicChance; break;
                case eItemRarity.legendary: w[i] = legendaryChance; break;
            }

            // The per-pet cap is the player count but never below 2: one player gives a cap of 2,
            // and three players give 3.
            if (pets[i].NumDroppedInThisRun >= Mathf.Max(2, ActiveMapData._Players.Count))
            {
                w[i] = 0;
            }
        }

        int numAble = 0;
        for (int i = 0; i < w.Length; i++)
        {
            if (w[i] > 0)
            {
                numAble++;
            }
        }

        if (numAble > 0)
        {
            int idx = RandomChoose(w);

            pets[idx].NumDroppedInThisRun++;

            return pets[idx].GameObject;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Same tier walk as the first pass of GetRandomWeaponPrefab, with a fixed step-down chance of
    /// 0.3. There is no camp override and no second pass, so a null at the end is returned as is.
    /// </summary>
    public GameObject GetRandomPetPrefab(float luckPercent)
    {
        GameObject prefab = null;
        PetTypeProperty[] pets = _Items_pet_level_1;
        switch (ActiveMissionType)
        {
            case eMissionType.mission_1: pets = _Items_pet_level_1; break;
            case eMissionType.mission_2: pets = _Items_pet_level_2; break;
            case eMissionType.mission_3: pets = _Items_pet_level_3; break;
            case eMissionType.mission_4: pets = _Items_pet_level_4; break;
            default: pets = _Items_pet_level_5; break;
        }

        if (Random.value < 0.5f)
        {
            pets = _Items_pet_level_5;
        }

        if (pets.Length > 0)
        {
            prefab = GetRandomPetPrefabInternal(luckPercent, pets);
        }

        if (prefab == null || Random.value < 0.3f)
        {
            if (pets == _Items_pet_level_5)
            {
                pets = _Items_pet_level_4;
                prefab = GetRandomPetPrefabInternal(luckPercent, pets);
            }
        }

        if (prefab == null || Random.value < 0.3f)
        {
            if (pets == _Items_pet_level_4)
            {
                pets = _Items_pet_level_3;
                prefab = GetRandomPetPrefabInternal(luckPercent, pets);
            }
        }

        if (prefab == null || Random.value < 0.3f)
        {
            if (pets == _Items_pet_level_3)
            {
                pets = _Items_pet_level_2;
                prefab = GetRandomPetPrefabInternal(luckPercent, pets);
            }
        }

        if (prefab == null || Random.value < 0.3f)
        {
            if (pets == _Items_pet_level_2)
            {
                pets = _Items_pet_level_1;
                prefab = GetRandomPetPrefabInternal(luckPercent, pets);
            }
        }

        return prefab;
    }

    /// <summary>
    /// Instantiates the prefab and trims the clone name. It then parents the object by parent type
    /// and links any Entity component back to its prefab and map. With parent set to mapdata,
    /// parentMapData must be non-null. Parent types other than mapdata and game_manager leave the
    /// object at the scene root.
    /// </summary>
    public GameObject CreateGameObject(GameObject prefab, Vector3 position, Quaternion rotation, eParentType parent, MapData parentMapData = null)
    {
        if (prefab == null)
        {
            // Pauses the editor so a null prefab can be inspected. Execution still goes on to
            // Instantiate in this call.
            Debug.Break();
        }

        GameObject generatedObject = GameObject.Instantiate(prefab, position, rotation);

        // Cuts from the first '(' on, which removes the clone suffix. For example, "Goblin
        // (1)(Clone)" becomes "Goblin ". A '(' at index 0 is left alone.
        int openParanthesis = generatedObject.name.IndexOf('(');
        if (openParanthesis > 0)
        {
            generatedObject.name = generatedObject.name.Substring(0, openParanthesis);
        }

        // Removes one trailing space left by the cut, so "Goblin " becomes "Goblin".
        if (generatedObject.name.LastIndexOf(" ") == generatedObject.name.Length - 1)
        {
            generatedObject.name = generatedObject.name.Substring(0, generatedObject.name.Length - 1);
        }

        if (parent == eParentType.mapdata)
        {
            generatedObject.transform.parent = parentMapData.transform;
        }
        else if (parent == eParentType.game_manager)
        {
            generatedObject.transform.parent = transform;
        }

        // This uses Unity's bool test on the component, so the block runs only when an Entity
        // exists.
        Entity generatedEntity = generatedObject.GetComponent<Entity>();
        if (generatedEntity)
        {
            generatedEntity.Prefab = prefab;
            // Seeds Position_After_Update with the spawn position.
            generatedEntity.Position_After_Update = generatedEntity.transform.position;

            // Without an explicit map, the entity joins ActiveMapData.
            if (parentMapData)
            {
                generatedEntity.SetMapData(parentMapData);
            }
            else
            {
                generatedEntity.SetMapData(ActiveMapData);
            }
        }

        return generatedObject;
    }

    /// <summary>
    /// Linear search that returns the first entry whose SpellID matches. When nothing matches, a
    /// newly constructed SpellProperty is returned instead of null.
    /// </summary>
    public SpellProperty GetSpellProperty(eSpellID spellID)
    {
        SpellProperty spellProperty = new SpellProperty();

        for (int i = 0; i < Spells.Length; i++)
        {
            if (Spells[i].SpellID == spellID)
            {
                spellProperty = Spells[i];
                break;
            }
        }

        return spellProperty;
    }

    /// <summary>
    /// Requests from entities on a map other than ActiveMapData are dropped.
    /// </summary>
    public void DoCameraAnimation(Entity entity, CameraScript.eCameraAnimationPriority priority, string animationID, Vector3 zoomPos = default(Vector3))
    {
        if (entity.GetMapData() != ActiveMapData)
        {
            return;
        }

        // When NumCreatedEnemies is exactly 1 and this entity is a dead enemy whose category
        // counts toward that number, the requested animation is replaced. The last_enemy_die
        // animation plays at the manager's position and time slows. The passed priority, ID and
        // zoomPos are ignored in that case.
        if (ActiveMapData.NumCreatedEnemies == 1 &&
            entity is EnemyEntity &&
            (entity as EnemyEntity)._CurrentHP <= 0 &&
            ActiveMapData.IsThisEnemyCategoryCountToNumCreatedEnemies((entity as EnemyEntity)._EnemyCategory))
        {
            _CameraScript.DoCameraAnimation(CameraScript.eCameraAnimationPriority.last_enemy_die, "last_enemy_die", transform.position);
            SetTimeScale(Constants.LastEnemyDieAnimationSlowTimeScale);
        }
        else
        {
            _CameraScript.DoCameraAnimation(priority, animationID, zoomPos);
        }        
    }

    /// <summary>
    /// Plays an effect only for entities on ActiveMapData, and ignores requests from any other map.
    /// </summary>
    public void DoCameraPlayEffect(Entity entity, string effectID, Vector3 worldPos)
    {
        if (entity.GetMapData() != ActiveMapData)
        {
            return;
        }

        _CameraScript.PlayEffect(effectID, worldPos);
    }

    public bool IsPVPEnabled()
    {
        return PVPEnabled;
    }

    /// <summary>
    /// Picks a random biome variation and logs its biome sequence. MissionBiomeVariations must have
    /// at least one entry, because the picked index is used right away.
    /// </summary>
    private void SetMissionBiomeVariaton()
    {
        // The int overload of Random.Range excludes the upper bound, so the index stays in range.
        MissionBiomeVariatonIdx = Random.Range(0, MissionBiomeVariations.Length);

        // A test index of 0 or more replaces the random pick and must itself be a valid index.
        if (TestMissionBiomeVariatonIdx >= 0)
        {
            MissionBiomeVariatonIdx = TestMissionBiomeVariatonIdx;
        }

        string debugLog = string.Empty;

        debugLog += "MissionBiomeVariatonIdx = " + MissionBiomeVariatonIdx + "      ";

        // Positions are logged starting at 1. Index 2 with forest then city logs
        // "MissionBiomeVariatonIdx = 2" followed by "1_forest > 2_city > ".
        for (int i = 0; i < MissionBiomeVariations[MissionBiomeVariatonIdx].BiomeTypes.Length; i++)
        {
            switch (MissionBiomeVariations[MissionBiomeVariatonIdx].BiomeTypes[i])
            {
                case eBiomeType.forest: debugLog += (i + 1) + "_forest > "; break;
                case eBiomeType.city: debugLog += (i + 1) + "_city > "; break;
                case eBiomeType.mountain: debugLog += (i + 1) + "_mountain > "; break;
                case eBiomeType.desert: debugLog += (i + 1) + "_desert > "; break;
                default: debugLog += (i + 1) + "_invalid > "; break;
            }
        }

        Debug.Log(debugLog);
    }
}
