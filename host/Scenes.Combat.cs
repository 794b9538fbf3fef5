// The player's side of combat: the spells' data (cooldowns and the objects a cast creates) and the spell objects
// (SpecialEntity) on placeholder art.
using System;
using System.Collections.Generic;
using UnityEngine;
using Spell = GameManager.eSpellID;
using Special = SpecialEntity.eType;

public static partial class Scenes
{
    // Spell, cooldown in seconds, the SpecialEntity type its cast creates (common: none, the spell is a buff).
    static readonly (Spell id, float cooldown, Special type)[] s_Spells =
    {
        (Spell.barbed_wire, 30f, Special.common),
        (Spell.eagle_attack, 25f, Special.eagle),
        (Spell.acid_cyclone, 30f, Special.cyclone),
        (Spell.electric_aura, 30f, Special.common),
        (Spell.lightning, 20f, Special.lightning),
        (Spell.shield, 40f, Special.common),
        (Spell.fallen_arrows, 25f, Special.fallen_arrows_born),
        (Spell.meteor_shower, 40f, Special.meteor),
        (Spell.drone_attack, 40f, Special.drone),
    };

    // The effects that the characters' actions, hits and spells play (Entity.PlayEffect).
    const string EntityEffects =
        "ability_dietician ability_faster_resurrection ability_guardian_angel ability_hacker ability_stone_stomach "
        + "ability_vip_card attack back_bloodspread back_bloodspread_medium back_bloodspread_weak badge_up "
        + "buff_barbed_wire buff_barbed_wire_attack buff_curse_of_chief_start buff_drunk buff_electric_aura "
        + "buff_electric_aura_attack buff_enraged_loop buff_enraged_start buff_invulnerability buff_invulnerability_boss "
        + "buff_invulnerability_start buff_shield buff_shithead buff_uglyface buff_vulnerable_start buff_weak_start buy "
        + "cpr_electricity cpr_revive damage_acid damage_bleed damage_collision damage_electricity damage_fire "
        + "dexterity_change die die_acid die_frozen die_gas dot_back_acidspread dot_back_bleed dot_back_poisonspread "
        + "dot_dark_fire dot_electricity dot_fire dot_fore_acidspread dot_fore_bleed dot_fore_poisonspread dot_ice "
        + "dot_oil dot_poison_loop dot_smoke dot_water e_cell_up earthquake_crack earthquake_stone endurance_change "
        + "execute_acid execute_arm_bloodspread execute_back_bloodspread execute_belly_up_bloodspread "
        + "execute_chainsaw_bloodspread execute_electricity execute_explosion execute_fire execute_fore_bloodspread "
        + "execute_gas execute_head_back_bloodspread execute_head_fore_bloodspread execute_head_up_bloodspread "
        + "execute_knee_back_bloodspread execute_knee_fore_bloodspread execute_long_back_bloodspread "
        + "execute_long_fore_bloodspread execute_neck_up_bloodspread execute_shoulder_bloodspread execute_up_bloodspread "
        + "explosion foot_dust fore_bloodspread fore_bloodspread_medium fore_bloodspread_weak head_back_bloodspread "
        + "head_fore_bloodspread hit hit_from_back hit_frozen hit_up intelligence_change landing_dust mace_fissure_crack "
        + "mace_fissure_stone meteor_energy muzzle_fire muzzle_fire_secondary passive_devils_agreement poo_small "
        + "serendipity_change spell_curse_of_chief spell_up spell_vulnerable spell_weak strenght_change uglyface "
        + "unstoppable use_inventory_item";

    static void CombatPrefabs(GameManager gm)
    {
        // Each effect a placeholder sprite named after it, gone after a moment; the stains of blood that hits leave on the
        // ground (GameManager.PlayEffectInAreaRandomIdx) last longer.
        gm._EntityEffectProtos = Array.ConvertAll(EntityEffects.Split(' '), id => new EntityEffectProto { EffectID = id, EffectPrefab = EffectPrefab(id), NodeID = "", DurationInSec = 0.5f });
        List<GameManager.EffectProperty> stains = new List<GameManager.EffectProperty>();
        foreach (var (stain, count) in new[] { ("ground_blood_mini_", 3), ("ground_blood_small_", 9), ("ground_blood_medium_", 3), ("ground_blood_big_", 3) })
        {
            for (int i = 1; i <= count; i++)
            {
                stains.Add(new GameManager.EffectProperty { EffectID = stain + i, EffectPrefab = EffectPrefab(stain + i), DurationInSec = 5f });
            }
        }
        gm._Effects = stains.ToArray();

        foreach (var s in s_Spells)
        {
            GameManager.SpellProperty spell = Array.Find(gm.Spells, p => p.SpellID == s.id);
            spell.CoolDownTimeDefault = s.cooldown;
            spell.SpellObjectPrefab = s.type == Special.common ? null : SpecialPrefab(s.id.ToString(), s.type);
        }
    }

    static GameObject EffectPrefab(string name) => Art(Tree(GameObject.CreatePrefab(name), "sprite:S"), name);

    // A flying ItemEntity that a spell throws: it damages what it meets, then plays its impact and goes.
    static GameObject ProjectilePrefab(string name, ItemEntity.eItemType type, params DamageableEntity.DamageProperty[] damages)
    {
        GameObject go = GameObject.CreatePrefab(name);
        Art(Tree(go, "_anim( sprite:S )"), name);
        AddAnimator(go, "projectile");
        ItemEntity item = go.AddComponent<ItemEntity>();
        item._ItemType = type;
        item._PickableItem = false;
        item.NumUseBeforeBreak = 1;
        item.Damages = damages;
        Serialized(go);
        return go;
    }

    // A spell object: its anim node and the nodes its code looks up, on the "special" animator.
    // A spell object: its anim node and the nodes its code looks up (where its projectiles leave, aimed down by their
    // rotation), on the "special" animator.
    static GameObject SpecialPrefab(string name, Special type)
    {
        GameObject go = GameObject.CreatePrefab(name);
        Art(Tree(go, "_anim( sprite:S )"), name);
        GameObject projectile = null;
        float force = 0f;
        Action<string, float, float, float> node = (id, x, z, angle) =>
        {
            Transform t = Child(go, id).transform;
            t.localPosition = new Vector3(x, 0f, z);
            t.localRotation = Quaternion.Euler(0f, 0f, angle);
        };
        switch (type)
        {
            case Special.fallen_arrows_born:
                // 48 arrows in a rain 5 wide (16 columns) and 1.6 deep (3 rows).
                for (int i = 0; i < 48; i++)
                {
                    node("_projectile_" + (i + 1), -2.4f + 0.32f * (i % 16), -0.8f + 0.8f * (i / 16), -80f);
                }
                projectile = ProjectilePrefab("arrow", ItemEntity.eItemType.projectile_special_object, new DamageableEntity.DamageProperty { Damage = 10f });
                force = 20f;
                break;
            case Special.cyclone:
                node("_projectile", 0f, 0f, 60f);
                projectile = ProjectilePrefab("acid_drop", ItemEntity.eItemType.projectile_bee_acid,
                    new DamageableEntity.DamageProperty { Damage = 5f, DamageType = DamageableEntity.eDamageType.acid });
                force = 4f;
                break;
            case Special.meteor:
                node("_projectile", 0f, 0f, -70f);
                projectile = ProjectilePrefab("meteor", ItemEntity.eItemType.projectile_meteor,
                    new DamageableEntity.DamageProperty { Damage = 40f, DamageType = DamageableEntity.eDamageType.explosion });
                projectile.GetComponent<ItemEntity>().DamageAreaRadius = 1.5f;
                force = 8f;
                break;
            case Special.drone:
                node("_projectile", 0.5f, 0f, -45f);
                projectile = ProjectilePrefab("drone_bullet", ItemEntity.eItemType.projectile_pistol,
                    new DamageableEntity.DamageProperty { Damage = 8f, DamageType = DamageableEntity.eDamageType.bullet });
                force = 12f;
                break;
        }
        AddAnimator(go, "special");
        SpecialEntity special = go.AddComponent<SpecialEntity>();
        special._Type = type;
        special.MoveSpeed = 3f;
        special.ShadowPrefab = ShadowPrefab();
        special.ProjectilePrefab = projectile;
        special.ProjectileForce = force;
        Serialized(go);
        return go;
    }
}
