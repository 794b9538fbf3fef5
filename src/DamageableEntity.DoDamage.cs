/*
 * Computes and applies the damage of one attack to a DamageableEntity, then shows it as a floating
 * number and blood effects. DoDamage checks IsDamageable and hands off to DoDamageBase.
 * DoDamageBase calls DoOneDamage for each of damage1–3 whose Damage is above zero and for every
 * entry of damage4AndMore, then picks a blood effect tier and refreshes the HP bar. DoOneDamage
 * multiplies the base value through attacker, target, damage-over-time and resistance modifiers.
 * It then applies block, random spread, critical (rolled by IsCriticalDamage on the attacker) and
 * level scaling, subtracts HP, and calls CreateDamageNumberItem or an animated number. The
 * DOT_color fields are scratch state that DoOneDamage sets and then reads within a single call.
 */
using System;
using Rewired;
using UnityEngine;

public partial class DamageableEntity : Entity
{
    /// <summary>
    /// Applies a single DamageProperty. Most modifiers are plain multiplications, so their order
    /// among themselves does not change the result. The steps that assign instead of multiply (the
    /// invulnerability zeroing, resistance, block cap, random spread) are order-sensitive.
    /// startDOTEnabled only gates the StartDOT call near the end.
    /// </summary>
    private void DoOneDamage(bool startDOTEnabled, DamageableEntity.DamageProperty damageProperty, bool successfulBlock, DamageableEntity entityWhoAttack, ItemEntity.eItemType itemType)
    {
        if (this.IsDamageable(entityWhoAttack) == false)
        {
            return;
        }

        // An entity already at or below zero HP takes no more damage. It also gets no damage
        // number and no new damage-over-time effect.
        if (_CurrentHP <= 0f)
        {
            return;
        }

        float damage = damageProperty.Damage;

        // Attacker-side modifiers are read from damageableEntity, which is replaced by the team
        // leader when one is found. StartDOT further down still receives the original
        // entityWhoAttack.
        DamageableEntity damageableEntity = entityWhoAttack;
        // Unity's bool conversion treats a destroyed object like null, so attacks without a living
        // attacker skip every attacker-side modifier.
        if (damageableEntity)
        {
            PlayerEntity playerEntity = damageableEntity.GetTeamLeaderIfPlayerEntity();
            if (playerEntity)
            {
                damageableEntity = playerEntity;

                // The test value replaces the base damage before the multipliers below, so it is
                // still scaled by them.
                if (GameManager._Instance.BigPlayerDamageTest) // test
                {
                    damage = 9999999;
                }
            }

            // trait
            if (damageableEntity.GetTrait(Entity.eTrait.glass))
            {
                damage *= Constants.eTrait_glass_damage_multiplier;
            }
            if (damageableEntity.GetTrait(Entity.eTrait.berserker))
            {
                damage *= Constants.eTrait_berserker_damage_deal_multiplier;
            }
            if (damageableEntity.GetTrait(Entity.eTrait.lunatic))
            {
                damage *= Constants.eTrait_lunatic_damage_deal_multiplier;
            }
            if (damageableEntity.GetTrait(Entity.eTrait.bruiser))
            {
                // eItemType.unarmed here stands for an unarmed attack with no item.
                if (itemType == ItemEntity.eItemType.unarmed || ItemEntity.IsMelee(itemType))
                {
                    damage *= Constants.eTrait_bruiser_damage_multiplier;
                }
            }
            if (damageableEntity.GetTrait(Entity.eTrait.finesse))
            {
                damage *= Constants.eTrait_finesse_damage_multiplier;
            }
            if (damageableEntity.GetTrait(Entity.eTrait.one_hander))
            {
                if (ItemEntity.IsOneHanded(itemType))
                {
                    // The one_hander constants are percentage deltas, not factors. A value of 20
                    // would give 0.01 × 120 = ×1.2, and −20 would give ×0.8.
                    damage *= 0.01f * (100f + Constants.eTrait_one_hander_1);
                }
                else if (ItemEntity.IsTwoHanded(itemType))
                {
                    damage *= 0.01f * (100f + Constants.eTrait_one_hander_2);
                }
            }
            if (damageableEntity.GetTrait(Entity.eTrait.firearm))
            {
                if (ItemEntity.IsFireArm(itemType))
                {
                    damage *= Constants.eTrait_firearm_firearms_damage_multiplier;
                }
                else if (itemType == ItemEntity.eItemType.unarmed)
                {
                    damage *= Constants.eTrait_firearm_unarmed_damage_multiplier;
                }
            }
            if (damageableEntity.GetTrait(Entity.eTrait.hot_blooded))
            {
                // hot_blooded reads the attacker's own HP. At or below 50% it gives ×1.3 (10
                // becomes 13); above 50% it gives ×0.9 (10 becomes 9).
                if (damageableEntity.GetCurrentHPInPercent() <= 50f)
                {
                    damage *= 1.3f;
                }
                else
                {
                    damage *= 0.9f;
                }
            }
            if (damageableEntity.GetTrait(Entity.eTrait.optimistic))
            {
                if (itemType == ItemEntity.eItemType.unarmed)
                {
                    // optimistic triples only unarmed hits, and only while the attacker is at or
                    // below 30% HP.
                    if (damageableEntity.GetCurrentHPInPercent() <= 30f)
                    {
                        damage *= 3.0f;
                    }
                }
            }

            // buff
            if (damageableEntity.HasBuff(DamageableEntity.eBuffType.steroid))
            {
                // An attacker with steroid triples only unarmed hits. A target with steroid halves
                // incoming damage further down.
                if (itemType == ItemEntity.eItemType.unarmed)
                {
                    damage *= 3.0f;
                }
            }

            // trait 2
            if (damageableEntity.GetTrait(Entity.eTrait.pyromaniac))
            {
                if (ItemEntity.IsFireDamageWeapon(itemType))
                {
                    damage *= Constants.eTrait_pyromaniac_firebased_damage_multiplier;
                }
                else if (itemType == ItemEntity.eItemType.unarmed || ItemEntity.IsMelee(itemType))
                {
                    damage *= Constants.eTrait_pyromaniac_unarmed_and_melee_damage_multiplier;
                }
            }
            if (damageableEntity.GetTrait(Entity.eTrait.iron_fist))
            {
                if (itemType == ItemEntity.eItemType.unarmed)
                {
                    damage *= Constants.eTrait_iron_fist_unarmed_damage_multiplier;
                }
                else if (ItemEntity.IsFireArm(itemType))
                {
                    damage *= Constants.eTrait_iron_fist_firearms_damage_multiplier;
                }
            }
            // knight gives ×2 for melee and ×0.8 for firearms. Other item types are unchanged.
            if (damageableEntity.GetTrait(Entity.eTrait.knight))
            {
                if (ItemEntity.IsMelee(itemType))
                {
                    damage *= 2f;
                }
                else if (ItemEntity.IsFireArm(itemType))
                {
                    damage *= 80f * 0.01f;
                }
            }
            if (damageableEntity.GetTrait(Entity.eTrait.flower_lover))
            {
                if (itemType == ItemEntity.eItemType.unarmed)
                {
                    damage *= Constants.eTrait_flower_lover_unarmed_damage_multiplier;
                }
            }
            if (damageableEntity.GetTrait(Entity.eTrait.shaman))
            {
                if (itemType == ItemEntity.eItemType.unarmed)
                {
                    damage *= Constants.eTrait_shaman_unarmed_damage_multiplier;
                }
            }

            if (damageableEntity.HasPassiveItem(ItemEntity.ePassiveType.infected_bear_claw))
            {
                // Unlike most checks here, this reads the target's HP (this), not the attacker's.
                // Damage doubles while the target is at or above 80%.
                if (this.GetCurrentHPInPercent() >= 80f)
                {
                    damage *= 2f;
                }
            }
            if (damageableEntity.HasPassiveItem(ItemEntity.ePassiveType.ring_of_the_hero))
            {
                // Exact float comparison, so the bonus applies only when the attacker's percentage
                // is exactly 100.
                if (damageableEntity.GetCurrentHPInPercent() == 100f)
                {
                    damage *= 1.5f;
                }
            }

            if (damageableEntity.AutoComboAttack > 0)
            {
                // AutoComboAttack also forces a critical in IsCriticalDamage. A combo hit
                // therefore gets ×3, then ×1.5 (or ×2 with martial art master).
                damage *= 3.0f;
            }

            if (damageableEntity.GetTrait(Entity.eTrait.claustrophobia))
            {
                // The claustrophobia damage change applies only inside rooms. Outside, the same
                // trait instead adds critical chance in IsCriticalDamage.
                if (GameManager._Instance.IsOutsideRoom() == false)
                {
                    damage *= 0.01f * (100f + Constants.eTrait_claustrophobia_damage_inside);
                }
            }

            // buff
            if (damageableEntity.HasBuff(DamageableEntity.eBuffType.flow))
            {
                damage *= 1.2f;
            }
            if (damageableEntity.HasBuff(DamageableEntity.eBuffType.vengeance))
            {
                // Same percentage-delta form as one_hander: the constant is the extra percent
                // added to 100.
                damage *= 0.01f * (100.0f + Constants.eExtraStatistic_vengeance);
            }
            if (damageableEntity.HasBuff(DamageableEntity.eBuffType.weak))
            {
                damage *= 0.75f;
            }

            // item
            if (damageableEntity.HasPassiveItem(ItemEntity.ePassiveType.barbell))
            {
                if (damageableEntity.GetCurrentHPInPercent() < 30f)
                {
                    damage *= 1.2f;
                }
            }
            if (damageableEntity.HasPassiveItem(ItemEntity.ePassiveType.golden_fist))
            {
                if (itemType == ItemEntity.eItemType.unarmed)
                {
                    // Money is capped at 500, and each unit adds 0.1%. For example, 300 money
                    // gives 100 + 30 = ×1.3, and 800 money gives the cap of ×1.5.
                    damage *= 0.01f * (100.0f + (0.1f * Mathf.Min(damageableEntity.GetMoney(), 500.0f)));
                }
            }
            if (damageableEntity.HasPassiveItem(ItemEntity.ePassiveType.golden_bullet))
            {
                if (ItemEntity.IsFireArm(itemType))
                {
                    damage *= 0.01f * (100.0f + (0.1f * Mathf.Min(damageableEntity.GetMoney(), 500.0f)));
                }
            }

            // ability
            if (damageableEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_elite_fighter))
            {
                // The three 5% ability bonuses below check the target's category or type. They
                // stack with each other when several match.
                if (this is EnemyEntity)
                {
                    if ((this as EnemyEntity)._EnemyCategory == EnemyEntity.eEnemyCategory.elite)
                    {
                        damage *= 1.05f;
                    }
                }
            }
            if (damageableEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_infection_expert))
            {
                if (this is EnemyEntity)
                {
                    switch ((this as EnemyEntity)._EnemyType)
                    {
                        case GameManager.eEnemyType.infected_businessman:
                        case GameManager.eEnemyType.infected_dustman:
                        case GameManager.eEnemyType.infected_farmer:
                        case GameManager.eEnemyType.infected_holidaymaker:
                        case GameManager.eEnemyType.infected_rocker:
                        case GameManager.eEnemyType.infected_security:
                        case GameManager.eEnemyType.infected_woman:

                        case GameManager.eEnemyType.infected_bulldog:
                        case GameManager.eEnemyType.infected_gorilla:
                        case GameManager.eEnemyType.infected_owl:
                        case GameManager.eEnemyType.infected_bat:
                        case GameManager.eEnemyType.infected_tiger:
                        case GameManager.eEnemyType.infected_vulture:
                        case GameManager.eEnemyType.infected_warthog:

                        case GameManager.eEnemyType.elite_infected_woodcutter:
                        case GameManager.eEnemyType.elite_infected_bladearm:
                            damage *= 1.05f;
                            break;
                    }
                }
            }
            if (damageableEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_military_tactics))
            {
                if (this is EnemyEntity)
                {
                    switch ((this as EnemyEntity)._EnemyType)
                    {
                        case GameManager.eEnemyType.army_commando:
                        case GameManager.eEnemyType.army_flametrooper:
                        case GameManager.eEnemyType.army_hazmat:
                        case GameManager.eEnemyType.army_officer:
                        case GameManager.eEnemyType.army_soldier:
                        case GameManager.eEnemyType.army_soldier_rpg:
                        case GameManager.eEnemyType.army_woman:

                        case GameManager.eEnemyType.army_drone_darkfire:
                        case GameManager.eEnemyType.army_drone_electric:

                        case GameManager.eEnemyType.elite_army_tracked_robot:
                        case GameManager.eEnemyType.boss_walker_droid:
                            damage *= 1.05f;
                            break;
                    }
                }
            }
            if (damageableEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_worlds_best_boss))
            {
                if (this is EnemyEntity)
                {
                    if ((this as EnemyEntity)._EnemyCategory == EnemyEntity.eEnemyCategory.boss)
                    {
                        damage *= 1.05f;
                    }
                }
            }
        }

        // target trait
        if (GetTrait(Entity.eTrait.berserker))
        {
            damage *= Constants.eTrait_berserker_damage_receive_multiplier;
        }
        if (GetTrait(Entity.eTrait.lunatic))
        {
            damage *= Constants.eTrait_lunatic_damage_receive_multiplier;
        }
        if (GetTrait(Entity.eTrait.sadist))
        {
            damage *= 2f;
        }
        // target buff
        if (HasBuff(DamageableEntity.eBuffType.enraged))
        {
            // enraged cuts only direct hits by 20%. Hits whose property has the DOT flag set are
            // not reduced.
            if (damageProperty.DOT == false)
            {
                damage *= 0.8f;
            }
        }
        if (HasBuff(DamageableEntity.eBuffType.shield))
        {
            damage *= 0.5f;
        }
        if (HasBuff(DamageableEntity.eBuffType.invulnerability))
        {
            // Once zeroed, damage stays zero through the later steps. Multipliers keep it zero,
            // and the sub-1 random branch adds nothing because Random.value < 0 never holds.
            damage = 0f;
        }
        if (HasBuff(DamageableEntity.eBuffType.invulnerability_boss))
        {
            damage = 0f;
        }
        // target trait 2
        if (GetTrait(Entity.eTrait.slow_metabolism))
        {
            // The slow_metabolism constant is an extra percentage. A value of 25 would give ×1.25.
            damage *= 0.01f * (100f + Constants.eTrait_slow_metabolism_extra_damage);
        }
        // target buff 2
        if (HasBuff(DamageableEntity.eBuffType.steroid))
        {
            damage *= 0.5f;
        }
        if (HasBuff(DamageableEntity.eBuffType.vulnerable))
        {
            damage *= 1.5f;
        }

        // check counter DOTs of damageProperty
        bool hasBleedDOT = false;
        bool hasPoisonDOT = false;
        bool hasOilDOT = false;
        bool hasWaterDOT = false;
        // Scans the target's active damage-over-time effects only to set presence flags. How many
        // of each type are active does not matter.
        for (int i = DOTs.Count - 1; i >= 0; --i)
        {
            DamageableEntity.DOTProperty DOT = DOTs[i];
            switch (DOT.damageProperty.DamageType)
            {
                case DamageableEntity.eDamageType.bleed:
                    hasBleedDOT = true;
                    break;
                case DamageableEntity.eDamageType.poison:
                    hasPoisonDOT = true;
                    break;
                case DamageableEntity.eDamageType.oil:
                    hasOilDOT = true;
                    break;
                case DamageableEntity.eDamageType.water:
                    hasWaterDOT = true;
                    break;
            }
        }

        // Elemental combos: bleed on a poisoned target or poison on a bleeding one ×1.5, fire on
        // oil ×2, dark fire on oil ×3, electricity on water ×2. The attacker's matching damage-up
        // ability adds ×1.2 on top, so fire on oil with the ability is ×2.4.
        switch (damageProperty.DamageType)
        {
            case DamageableEntity.eDamageType.bleed:
                if (hasPoisonDOT)
                {
                    damage *= 1.5f;
                }
                if (damageableEntity)
                {
                    if (damageableEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_bleed_damage_up))
                    {
                        damage *= 1.2f;
                    }
                }
                break;
            case DamageableEntity.eDamageType.poison:
                if (hasBleedDOT)
                {
                    damage *= 1.5f;
                }
                if (damageableEntity)
                {
                    if (damageableEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_poison_damage_up))
                    {
                        damage *= 1.2f;
                    }
                }
                break;
            case DamageableEntity.eDamageType.fire:
                if (hasOilDOT)
                {
                    damage *= 2f;
                }
                if (damageableEntity)
                {
                    if (damageableEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_fire_damage_up))
                    {
                        damage *= 1.2f;
                    }
                }
                break;
            case DamageableEntity.eDamageType.dark_fire:
                if (hasOilDOT)
                {
                    damage *= 3f;
                }
                if (damageableEntity)
                {
                    if (damageableEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_dark_fire_damage_up))
                    {
                        damage *= 1.2f;
                    }
                }
                break;
            case DamageableEntity.eDamageType.electricity:
                if (hasWaterDOT)
                {
                    damage *= 2f;
                }
                if (damageableEntity)
                {
                    if (damageableEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_electricity_damage_up))
                    {
                        damage *= 1.2f;
                    }
                }
                break;
            case DamageableEntity.eDamageType.ice:
                if (damageableEntity)
                {
                    if (damageableEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_ice_damage_up))
                    {
                        damage *= 1.2f;
                    }
                }
                break;
            case DamageableEntity.eDamageType.acid:
                if (damageableEntity)
                {
                    if (damageableEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_acid_damage_up))
                    {
                        damage *= 1.2f;
                    }
                }
                break;
            case DamageableEntity.eDamageType.smoke:
                if (damageableEntity)
                {
                    if (damageableEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_smoke_damage_up))
                    {
                        damage *= 1.2f;
                    }
                }
                break;
        }

        // A single random t in [0,1] is shared by all three channels, so each hit's color lies on
        // the straight line between the min and max colors. Each case also applies the matching
        // resistance.
        DOT_color_Range = UnityEngine.Random.Range(0f, 1f);
        switch (damageProperty.DamageType)
        {
            case DamageableEntity.eDamageType.bleed:
                // Worked example for bleed with t = 0.5: r = 0.714 + 0.5 × 0.208 = 0.818, and g
                // and b stay 0.
                DOT_color_RMin = 0.714f; DOT_color_RMax = 0.922f;
                DOT_color_GMin = 0f; DOT_color_GMax = 0f;
                DOT_color_BMin = 0f; DOT_color_BMax = 0f;
                damage = GetDamageModifiedByResistance(Entity.eResistance.bleed, damage);
                break;

            case DamageableEntity.eDamageType.fire:
                DOT_color_RMin = 0.839f; DOT_color_RMax = 0.988f;
                DOT_color_GMin = 0.494f; DOT_color_GMax = 0.576f;
                DOT_color_BMin = 0f; DOT_color_BMax = 0f;
                damage = GetDamageModifiedByResistance(Entity.eResistance.fire, damage);
                break;
            case DamageableEntity.eDamageType.dark_fire:
                DOT_color_RMin = 0.839f; DOT_color_RMax = 0.988f;
                DOT_color_GMin = 0.494f; DOT_color_GMax = 0.576f;
                DOT_color_BMin = 0f; DOT_color_BMax = 0f;
                damage = GetDamageModifiedByResistance(Entity.eResistance.dark_fire, damage);
                break;

            case DamageableEntity.eDamageType.ice:
                DOT_color_RMin = 0.078f; DOT_color_RMax = 0.176f;
                DOT_color_GMin = 0.439f; DOT_color_GMax = 0.655f;
                DOT_color_BMin = 0.439f; DOT_color_BMax = 0.655f;
                damage = GetDamageModifiedByResistance(Entity.eResistance.ice, damage);
                break;
            case DamageableEntity.eDamageType.acid:
                DOT_color_RMin = 0.4f; DOT_color_RMax = 0.584f;
                DOT_color_GMin = 0.4f; DOT_color_GMax = 0.584f;
                DOT_color_BMin = 0.196f; DOT_color_BMax = 0.145f;
                damage = GetDamageModifiedByResistance(Entity.eResistance.acid, damage);
                break;
            case DamageableEntity.eDamageType.poison:
                DOT_color_RMin = 0.631f; DOT_color_RMax = 0.925f;
                DOT_color_GMin = 0.254f; DOT_color_GMax = 0.459f;
                DOT_color_BMin = 0f; DOT_color_BMax = 0.189f;
                damage = GetDamageModifiedByResistance(Entity.eResistance.poison, damage);
                break;
            case DamageableEntity.eDamageType.smoke:
                DOT_color_RMin = 0.396f; DOT_color_RMax = 0.576f;
                DOT_color_GMin = 0.518f; DOT_color_GMax = 0.745f;
                DOT_color_BMin = 0.031f; DOT_color_BMax = 0.055f;
                damage = GetDamageModifiedByResistance(Entity.eResistance.smoke, damage);
                break;
            case DamageableEntity.eDamageType.electricity:
                DOT_color_RMin = 0.231f; DOT_color_RMax = 0.451f;
                DOT_color_GMin = 0.192f; DOT_color_GMax = 0.427f;
                DOT_color_BMin = 1f; DOT_color_BMax = 0.996f;
                damage = GetDamageModifiedByResistance(Entity.eResistance.electricity, damage);
                break;

            default:
                // Damage types without their own case pass through the general resistance. Bullet,
                // explosion and arrow then pass through a second, specific resistance, so both
                // apply in sequence.
                DOT_color_RMin = 0.094f; DOT_color_RMax = 0.365f;
                DOT_color_GMin = 0.094f; DOT_color_GMax = 0.365f;
                DOT_color_BMin = 0.094f; DOT_color_BMax = 0.365f;
                damage = GetDamageModifiedByResistance(Entity.eResistance.general, damage);
                switch (damageProperty.DamageType)
                {
                    case DamageableEntity.eDamageType.bullet:
                        damage = GetDamageModifiedByResistance(Entity.eResistance.bullet, damage);
                        break;
                    case DamageableEntity.eDamageType.explosion:
                        damage = GetDamageModifiedByResistance(Entity.eResistance.explosion, damage);
                        break;
                    case DamageableEntity.eDamageType.arrow:
                        damage = GetDamageModifiedByResistance(Entity.eResistance.arrow, damage);
                        break;
                }
                break;
        }

        if (successfulBlock)
        {
            // A successful block caps the hit at 1 and skips the random spread, critical and level
            // scaling. Values already below 1, such as 0.4, stay as they are.
            damage = Mathf.Min(damage, 1f);
        }
        else
        {
            if (damage >= 1f)
            {
                // Uniform ±20% spread. For example, 10 becomes anything from 8 to 12.
                float randomDelta = UnityEngine.Random.Range(-0.2f * damage, 0.2f * damage);
                damage += randomDelta;
            }
            else
            {
                // Below 1, damage becomes exactly 1 with probability equal to its value, otherwise
                // it stays unchanged. So 0.3 has a 30% chance to become 1.0 and otherwise stays
                // 0.3, which shows as 0.
                float randomDamage = (UnityEngine.Random.value < damage) ? (1f - damage) : (0f);
                damage += randomDamage;
            }

            if (damageableEntity != null)
            {
                // The critical roll runs on damageableEntity, so a team leader's traits, buffs and
                // items decide it, not those of the original attacker.
                if (damageableEntity.IsCriticalDamage(this, damageProperty.CriticalAdditionPercent, damageProperty.DOT, itemType))
                {
                    if (damageProperty.DOT == false)
                    {
                        // The critical effect is spawned only for non-DOT hits. The multiplier and
                        // the purple color below apply either way.
                        CreateDamageCritical();
                    }

                    if (damageableEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_martial_art_master) == true)
                    {
                        damage *= 2f;
                    }
                    else
                    {
                        damage *= 1.5f;
                    }

                    // Overrides the element color with the critical color range, reusing the t
                    // rolled earlier.
                    DOT_color_RMin = 0.5761f; DOT_color_RMax = 0.937f;
                    DOT_color_GMin = 0.173f; DOT_color_GMax = 0.235f;
                    DOT_color_BMin = 0.553f; DOT_color_BMax = 0.89f;
                }

                // player level factor
                {
                    // Exponential level scaling: level 1 gives ×1.0, level 6 gives e^0.5 ≈ ×1.65,
                    // and level 11 gives e ≈ ×2.72.
                    damage *= Mathf.Exp(0.1f * (damageableEntity._XPLevel - 1));
                }
            }
        }

        DOT_color.r = DOT_color_RMin + DOT_color_Range * (DOT_color_RMax - DOT_color_RMin);
        DOT_color.g = DOT_color_GMin + DOT_color_Range * (DOT_color_GMax - DOT_color_GMin);
        DOT_color.b = DOT_color_BMin + DOT_color_Range * (DOT_color_BMax - DOT_color_BMin);

        // hit player too much damage in 1sec prevention + absolute damage prevention
        if ((damage > 4f) && (this is PlayerEntity))
        {
            if (Time.time < HitPlayerDamageEnabledTime)
            {
                damage = 0f;
            }
            else
            {
                HitPlayerDamageEnabledTime = Time.time + Constants.HitPlayerDamageEnabledTime;
            }
        }

        // HP may drop below zero here. The checks below decide whether it is restored.
        _CurrentHP -= damage;
        if ((_CurrentHP <= 0f) && (this.HasPassiveItem(ItemEntity.ePassiveType.protector_shield)))
        {
            // The protector shield saves the player only while AlmostFatalDamageInThisRoom is
            // false, and this sets it. The rescue leaves 1 HP plus a 5-second singleton
            // invulnerability buff.
            if (AlmostFatalDamageInThisRoom == false)
            {
                AlmostFatalDamageInThisRoom = true;

                _CurrentHP = 1f;

                DamageableEntity.BuffProperty buffProperty;
                buffProperty = new DamageableEntity.BuffProperty();
                buffProperty.Clear();
                buffProperty.BuffType = DamageableEntity.eBuffType.invulnerability;
                buffProperty.BuffFullSec = 5f;
                buffProperty.BuffPeriodSec = 0f;
                buffProperty.EntityWhoAddedBuff = this;
                buffProperty.StartTimeFull = Time.time;
                buffProperty.StartTimePeriod = Time.time;
                buffProperty.Singleton = true;
                this.StartBuff(buffProperty);
            }
        }
        if ((_CurrentHP <= 0f) && (this is EliteEntity) && (this as EliteEntity).FirstComebackAttack)
        {
            // An elite whose FirstComebackAttack is set cannot be brought below 1 HP by this hit.
            _CurrentHP = 1f;
        }

        // player no die test
        if ((_CurrentHP <= 0f) && GameManager._Instance.PlayerNoDieTest && (this is PlayerEntity) && GameManager._Instance.PlayerNoDieTest)
        {
            // The test branch refills HP to the modified maximum and returns early. It skips
            // StartDOT and the damage number for this hit.
            _CurrentHP = this.GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, _MaxHP);
            return;
        }
        else if (_CurrentHP <= 0f)
        {
            if ((damageProperty.DamageType == DamageableEntity.eDamageType.fire) || (damageProperty.DamageType == DamageableEntity.eDamageType.dark_fire))
            {
                if (_ColoringBase != Constants.Color_dot_fire)
                {
                    // Cancelling before invoking keeps at most one pending recolor and restarts
                    // its 0.1-second delay. The recolor is skipped when the base coloring already
                    // equals the fire color.
                    this.CancelInvoke("ColoringTo_Color_dot_fire");
                    this.Invoke("ColoringTo_Color_dot_fire", 0.1f);
                }
            }
        }

        if (damageProperty.DOT && startDOTEnabled)
        {
            // StartDOT runs after HP is subtracted and receives the unresolved attacker. In the
            // calls shown, startDOTEnabled is always true, so the DOT flag alone decides.
            StartDOT(damageProperty, successfulBlock, entityWhoAttack);
        }

        if (GetTrait(Entity.eTrait.hypochondriasis))
        {
            // Only the displayed number is scaled, since HP was already reduced. The integer Range
            // returns 90000 to 109999, so 5 damage shows as 450000 to 549995.
            damage *= UnityEngine.Random.Range(90000, 110000);
        }

        // Fire, dark fire, acid, poison and smoke use animated numbers chosen by hash. All other
        // types use the thrown number item. Mathf.RoundToInt sends .5 to the even integer, so 2.5
        // shows as 2.
        switch (damageProperty.DamageType)
        {
            case DamageableEntity.eDamageType.bleed:
                int damage_int = Mathf.RoundToInt(damage);
                CreateDamageNumberItem(damage_int.ToString(), DOT_color);
                break;
            case DamageableEntity.eDamageType.fire:
                int damageHP = Mathf.RoundToInt(damage);
                CreateDamageNumberAnimated(damageHP.ToString(), DOT_color, _Hash_fire);
                break;
            case DamageableEntity.eDamageType.dark_fire:
                int damageDarkFire = Mathf.RoundToInt(damage);
                CreateDamageNumberAnimated(damageDarkFire.ToString(), DOT_color, _Hash_dark_fire);
                break;
            case DamageableEntity.eDamageType.ice:
                int damage_int_5 = Mathf.RoundToInt(damage);
                CreateDamageNumberItem(damage_int_5.ToString(), DOT_color);
                break;
            case DamageableEntity.eDamageType.acid:
                int damageAcid = Mathf.RoundToInt(damage);
                CreateDamageNumberAnimated(damageAcid.ToString(), DOT_color, _Hash_acid);
                break;
            case DamageableEntity.eDamageType.poison:
                int damagePoison = Mathf.RoundToInt(damage);
                CreateDamageNumberAnimated(damagePoison.ToString(), DOT_color, _Hash_poison);
                break;
            case DamageableEntity.eDamageType.smoke:
                int damageSmoke = Mathf.RoundToInt(damage);
                CreateDamageNumberAnimated(damageSmoke.ToString(), DOT_color, _Hash_smoke);
                break;
            case DamageableEntity.eDamageType.electricity:
                int damage_int_6 = Mathf.RoundToInt(damage);
                CreateDamageNumberItem(damage_int_6.ToString(), DOT_color);
                break;
            default:
                int damage_int_3 = Mathf.RoundToInt(damage);
                CreateDamageNumberItem(damage_int_3.ToString(), DOT_color);
                break;
        }
    }

    public virtual bool DoDamage(DoDamageParameters p, bool attackedFromBack = false)
    {
        // Returns false only when the target refuses damage from this attacker. attackedFromBack
        // is passed through unchanged to DoDamageBase.
        if (this.IsDamageable(p.entityWhoAttack) == false)
        {
            return false;
        }

        DoDamageBase(p, attackedFromBack);
        return true;
    }

    public void DoDamageBase(DoDamageParameters p, bool attackedFromBack)
    {
        if (this.IsDamageable(p.entityWhoAttack) == false)
        {
            return;
        }

        // Marked before any component is applied, even if every component has zero damage.
        DamagedInThisRoom = true;

        // maxDamage tracks the raw base Damage values, not the modified damage dealt. Components
        // of 3 and 7 give 7, which selects the medium blood tier.
        float maxDamage = 0f;

        if (p.damage1.Damage > 0f)
        {
            if (p.damage1.Damage > maxDamage)
            {
                maxDamage = p.damage1.Damage;
            }
            DoOneDamage(true, p.damage1, p.successfulBlock, p.entityWhoAttack, p.itemType);

        }
        if (p.damage2.Damage > 0f)
        {
            if (p.damage2.Damage > maxDamage)
            {
                maxDamage = p.damage2.Damage;
            }
            DoOneDamage(true, p.damage2, p.successfulBlock, p.entityWhoAttack, p.itemType);
        }
        if (p.damage3.Damage > 0f)
        {
            if (p.damage3.Damage > maxDamage)
            {
                maxDamage = p.damage3.Damage;
            }
            DoOneDamage(true, p.damage3, p.successfulBlock, p.entityWhoAttack, p.itemType);
        }

        if (p.damage4AndMore != null)
        {
            // Unlike damage1–3, these entries are applied without a positive-value check. Starting
            // maxDamage at 0 means only positive entries can raise it.
            foreach (DamageableEntity.DamageProperty damageProperty in p.damage4AndMore)
            {
                if (damageProperty.Damage > maxDamage)
                {
                    maxDamage = damageProperty.Damage;
                }

                DoOneDamage(true, damageProperty, p.successfulBlock, p.entityWhoAttack, p.itemType);
            }
        }

        if (HasBlood)
        {
            // Blood tiers by raw maximum: below 5 is weak, 5 to under 10 is medium, and 10 or more
            // is large plus a camera blood effect.
            if (maxDamage < 5f)
            {
                this.PlayEffect("back_bloodspread_weak", this.GetFacingRight(), true);
                this.PlayEffect("fore_bloodspread_weak", this.GetFacingRight(), true);

                Vector3 _pos = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
                GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_mini_", 1, 3, _pos, 0.6f, 1);
            }
            else if (maxDamage < 10f)
            {
                this.PlayEffect("back_bloodspread_medium", this.GetFacingRight(), true);
                this.PlayEffect("fore_bloodspread_medium", this.GetFacingRight(), true);

                // The ground blood is offset one unit behind the entity, at −1 x when it faces
                // right and +1 when it faces left.
                Vector3 _pos = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1f : 1f), this.transform.position.y, this.transform.position.z);
                GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, _pos, 0.8f, 2);
            }
            else
            {
                this.PlayEffect("back_bloodspread", this.GetFacingRight(), true);
                this.PlayEffect("fore_bloodspread", this.GetFacingRight(), true);

                Vector3 _pos = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1f : 1f), this.transform.position.y, this.transform.position.z);
                GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, _pos, 1.5f, 2);
                GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, _pos, 0.4f, 1);

                GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", this.transform.position);
            }
        }

        // The percentage uses the modified max HP. For example, 30 of a modified 120 gives 25.
        this.SetHPBar(100f * _CurrentHP / this.GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.hp, _MaxHP));
    }

    public bool IsCriticalDamage(DamageableEntity entityDamaged, float criticalAdditionPercent, bool isDOT, ItemEntity.eItemType itemType)
    {
        // Called on the attacker. Combo, enraged, drunk, or a target with curse_of_chief make the
        // hit critical without rolling.
        if (AutoComboAttack > 0)
        {
            return true;
        }
        if (this.HasBuff(DamageableEntity.eBuffType.enraged))
        {
            return true;
        }
        if (this.HasBuff(DamageableEntity.eBuffType.drunk))
        {
            return true;
        }
        if (entityDamaged.HasBuff(DamageableEntity.eBuffType.curse_of_chief))
        {
            return true;
        }

        // Starts from the critical stat as modified, then adds the attack's own bonus and the
        // trait and item adjustments below, some of which are negative.
        float criticalPercent = GetModifiedPrimaryStatistic(Entity.ePrimaryStatistic.critical, _CriticalDamagePercent);
        criticalPercent += criticalAdditionPercent;

        if (GetTrait(Entity.eTrait.bruiser))
        {
            if (itemType == ItemEntity.eItemType.unarmed || ItemEntity.IsMelee(itemType))
            {
                criticalPercent -= 50f;
            }
        }
        if (GetTrait(Entity.eTrait.destroyer))
        {
            if (ItemEntity.IsMelee(itemType))
            {
                criticalPercent += 30f;
            }
        }
        if (GetTrait(Entity.eTrait.finesse))
        {
            criticalPercent += Constants.eTrait_finesse_critical;
        }
        if (GetTrait(Entity.eTrait.sniper))
        {
            if (itemType == ItemEntity.eItemType.projectile_pistol || itemType == ItemEntity.eItemType.projectile_assault_rifle)
            {
                criticalPercent += Constants.eTrait_sniper;
            }
        }
        if (GetTrait(Entity.eTrait.ninja))
        {
            if (itemType == ItemEntity.eItemType.unarmed)
            {
                criticalPercent += 50f;
            }
            else if (ItemEntity.IsTwoHanded(itemType))
            {
                criticalPercent -= 20f;
            }
        }
        if (GetTrait(Entity.eTrait.claustrophobia))
        {
            if (GameManager._Instance.IsOutsideRoom())
            {
                criticalPercent += Constants.eTrait_claustrophobia_critical_outside;
            }
        }

        if (ItemEntity.IsProjectileWeapon(itemType) && HasPassiveItem(ItemEntity.ePassiveType.accuracy_modification))
        {
            criticalPercent += 15f;
        }
        if (HasPassiveItem(ItemEntity.ePassiveType.night_vision))
        {
            // Night vision adds 100 only in the two midnight weathers. That reaches the cap unless
            // penalties such as bruiser pull the sum back below 100.
            if (GameManager._Instance.GetWeatherOnActiveScene() == GameManager.eWeatherID.outside_midnight ||
                GameManager._Instance.GetWeatherOnActiveScene() == GameManager.eWeatherID.outside_midnight_rain)
            {
                criticalPercent += 100f;
            }
        }

        // The clamp to [0,100] stops negative sums or sums over 100 from mattering beyond no
        // chance or certain crit.
        criticalPercent = Mathf.Max(0f, criticalPercent);
        criticalPercent = Mathf.Min(100f, criticalPercent);
        // Random.Range with int bounds yields 0 to 99. A chance of 25 therefore hits on 25 of 100
        // values, 0 never hits, and 100 always does. A fractional chance such as 25.5 admits 26
        // values.
        return UnityEngine.Random.Range(0, 100) < criticalPercent;
    }

    public virtual void AddXP(int xp)
    {
        // Adds the given amount to _XPNumKilledEnemies. A negative argument lowers it.
        _XPNumKilledEnemies += xp;
    }

    // Effects

    public virtual void OnEffectMove()
    {
        this.PlayEffect("foot_dust", this.GetFacingRight(), true);
    }

    private void OnEffectLanding()
    {
        this.PlayEffect("landing_dust", this.GetFacingRight(), true);
    }

    // Damage number utils

    private void CreateDamageNumberItem(string number, Color color)
    {
        // The random offset lies within a circle of radius half the entity width. The default
        // anchor is 75% of the height, but a chest node, or else a head node, replaces that
        // anchor.
        Vector2 iuc = UnityEngine.Random.insideUnitCircle;
        iuc *= 0.5f * this._Width;
        Vector3 pos = new Vector3(this.transform.position.x + iuc.x, 0.75f * this._Height + this.transform.position.y + iuc.y, this.transform.position.z);
        if (this._ChestNode != null)
        {
            pos = new Vector3(this._ChestNode.transform.position.x + iuc.x, this._ChestNode.transform.position.y + iuc.y, this._ChestNode.transform.position.z);
        }
        else if (this._HeadNode != null)
        {
            pos = new Vector3(this._HeadNode.transform.position.x + iuc.x, this._HeadNode.transform.position.y + iuc.y, this._HeadNode.transform.position.z);
        }
        // The number object is parented to this entity's MapData through GameManager.
        GameObject gameObject = GameManager._Instance.CreateGameObject(GameManager._Instance.DamageNumberUIPrefab, pos, Quaternion.identity, GameManager.eParentType.mapdata, base.MapData);

        ItemEntity damageNumberItem = gameObject.GetComponent<ItemEntity>();
        damageNumberItem.Initialize();
        damageNumberItem.SetItemInUse(true);
        damageNumberItem.SetAnimState(ItemEntity.eAnimState.idle);

        bool throwingRight = (UnityEngine.Random.value < 0.5f) ? false : true;
        // The integer Range gives 60 to 88 degrees, and the force falls between 3 and 6, so the
        // number is thrown steeply upward.
        float directionXY = UnityEngine.Random.Range(60, 89);
        float force = 1.5f * UnityEngine.Random.Range(2f, 4f);

        // Moves the number onto the entity's depth plane and converts the depth difference into
        // height using AnimRotationXTan. An anchor 0.2 deeper with a tangent of 0.5 rises by 0.1.
        damageNumberItem.gameObject.transform.position = new Vector3(damageNumberItem.gameObject.transform.position.x, damageNumberItem.gameObject.transform.position.y + (damageNumberItem.gameObject.transform.position.z - this.transform.position.z) * Constants.AnimRotationXTan, this.transform.position.z);

        // _ThrowParameters is a shared member object. Clear resets values left from any earlier
        // use before the fields are filled for this throw.
        this._ThrowParameters.Clear();
        this._ThrowParameters.entityWhoThrown = this;
        this._ThrowParameters.doDamageWhenThrown = false;
        this._ThrowParameters.throwingRight = throwingRight;
        this._ThrowParameters.directionXY = directionXY;
        this._ThrowParameters.directionZ = 0f;
        this._ThrowParameters.force = force;
        this._ThrowParameters.randomRotation = false;
        damageNumberItem.StartThrow(this._ThrowParameters);

        DamageNumber damageNumber = gameObject.GetComponent<DamageNumber>();
        // The same DOT_color computed in DoOneDamage tints the thrown number.
        damageNumber.SetDamage(number, color);
    }
}
