/*
 * Plays layered visual effects for enemy executions in two stages, e2 and e3, chosen per weapon
 * type. Each e2 method plays one fixed set of effects: body effects through PlayEffect, ground
 * blood through GameManager's PlayEffectInAreaRandomIdx, and in some cases a camera effect.
 * PlayExecuteEffects_punk_girl_e3 switches on the item type and plays an immediate set. For most
 * weapons it then uses Unity's Invoke to schedule a second e3 method by name after a fixed delay
 * in seconds. Ground blood is often shifted along x by a signed distance that depends on
 * GetFacingRight, while camera effects always use the unshifted position.
 */
using Rewired;
using UnityEngine;

public partial class DamageableEntity : Entity {
    /// <summary>
    /// Plays the neck spray and then two ground blood passes at transform.position with no x shift.
    /// The big pass gets the integer pair 1, 3 and the float 0; the small pass gets 1, 9 and 1.5.
    /// Most calls in this file use these same pairs. No camera effect is played here.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_rpg_e2() {
        PlayEffect("execute_neck_up_bloodspread", GetFacingRight(), true);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, transform.position, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
    }

    /// <summary>
    /// Plays the same head spray and blood as the flare gun e2 method, without the fire effect. The
    /// blood is offset from the entity, while the camera effect stays at the entity's own position.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_pistol_e2() {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight(), true);
        // The sign flips with facing and the distance is negative, so facing right adds 0.5 and
        // facing left subtracts it. At x = 10 the blood lands at 10.5 when GetFacingRight is true
        // and at 9.5 otherwise. Only x changes; y and z are copied.
        Vector3 pos = new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * -0.5f, transform.position.y, transform.position.z);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, pos, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, pos, 1.5f, 2);
        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", transform.position);
    }

    /// <summary>
    /// Same sequence as the pistol e2 method, plus an execute_fire effect played right after the
    /// head spray and before the ground blood.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_flare_gun_e2() {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight(), true);
        PlayEffect("execute_fire", GetFacingRight(), true);
        // Uses the same -0.5 offset as the pistol e2 method, so x = 10 again gives 10.5 facing
        // right and 9.5 facing left.
        Vector3 pos = new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * -0.5f, transform.position.y, transform.position.z);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, pos, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, pos, 1.5f, 2);
        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", transform.position);
    }

    /// <summary>
    /// Plays only electricity and the small blood pass, with no big pass and no camera effect. Its
    /// body matches the shock gun e3 method exactly.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_shock_gun_e2() {
        PlayEffect("execute_electricity", GetFacingRight(), true);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
    }

    /// <summary>
    /// Plays ground blood only, at the entity's own position, with no body or camera effect. The
    /// unarmed, sword and acid bottle e2 methods have the same body, so a change meant for all of
    /// them must be copied to each.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_shotgun_e2() {
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, transform.position, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
    }

    /// <summary>
    /// Plays both halves of the head spray, then shifts the blood one unit with the opposite sign
    /// from the -0.5 offsets above.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_assault_rifle_e2() {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight(), true);
        PlayEffect("execute_head_fore_bloodspread", GetFacingRight(), true);
        // The distance is positive here: at x = 10, facing right gives 9 and facing left gives 11,
        // the opposite side from the pistol and flare gun e2 offsets.
        Vector3 pos = new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 1f, transform.position.y, transform.position.z);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, pos, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, pos, 1.5f, 2);
        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", transform.position);
    }

    /// <summary>
    /// Same as the assault rifle e2 method except for a larger blood shift.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_crossbow_e2() {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight(), true);
        PlayEffect("execute_head_fore_bloodspread", GetFacingRight(), true);
        // At x = 10 this gives 8.8 when facing right and 11.2 when facing left.
        Vector3 pos = new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 1.2f, transform.position.y, transform.position.z);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_",   1, 3, pos, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, pos, 1.5f, 2);
        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", transform.position);
    }

    /// <summary>
    /// Same ground-only pair of blood passes as the shotgun e2 method.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_unarmed_e2() {
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, transform.position, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
    }

    /// <summary>
    /// Identical in body to the unarmed e2 method.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_sword_e2() {
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, transform.position, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
    }

    /// <summary>
    /// Identical to the unarmed and sword e2 methods. Unlike the acid bottle case in the e3 switch,
    /// it plays no acid effect of its own.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_acid_bottle_e2() {
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, transform.position, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
    }

    /// <summary>
    /// Public entry point for the e3 stage. Each case plays its first wave at once, and most then
    /// queue a second wave with Invoke. Item types without a case play nothing. Calling this again
    /// before a queued wave has run queues another one, because nothing here cancels pending
    /// invokes.
    /// </summary>
    public void PlayExecuteEffects_punk_girl_e3(ItemEntity.eItemType itemType) {
        switch (itemType) {
        // throwable_light and melee_1handed share one body: two head sprays, blood two units out
        // and a strong camera effect, with no delayed wave.
        case ItemEntity.eItemType.throwable_light:
        case ItemEntity.eItemType.melee_1handed:
            PlayEffect("head_back_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_head_fore_bloodspread", GetFacingRight(), true);
            // Shifts the point by 2: at x = 10 it lands at 8 when facing right and at 12 when
            // facing left. The small pass on the next line rebuilds the same vector.
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 2f, transform.position.y, transform.position.z), 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 2f, transform.position.y, transform.position.z), 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", transform.position);
            break;
        // This immediate wave has no big blood pass; that comes from the heavy throwable e3 method
        // 0.8 seconds later.
        case ItemEntity.eItemType.throwable_heavy:
            PlayEffect("head_back_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_head_fore_bloodspread", GetFacingRight(), true);
            // This small pass uses the float 1 instead of the 1.5 used everywhere else.
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1f, 2);
            // Invoke looks the method up by its string name, so renaming the target still compiles
            // but stops the delayed wave from running.
            Invoke("StartEnemyExecutionEffect_punk_girl_throwable_heavy_e3", 0.8f);
            break;
        // Same as the light throwable case plus execute_fire, with no delayed wave.
        case ItemEntity.eItemType.molotov:
            PlayEffect("head_back_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_head_fore_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_fire", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 2f, transform.position.y, transform.position.z), 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 2f, transform.position.y, transform.position.z), 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", transform.position);
            break;
        // Plays the neck spray and an explosion, with both blood passes shifted 2.5 units: at x =
        // 10 they land at 7.5 facing right and 12.5 facing left. There is no delayed wave.
        case ItemEntity.eItemType.frag_grenade:
            PlayEffect("execute_neck_up_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_explosion", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 2.5f, transform.position.y, transform.position.z), 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 2.5f, transform.position.y, transform.position.z), 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", transform.position);
            break;
        // Uses the medium blood prefix and the milder camera_blood effect. The point is shifted
        // 1.5, so x = 10 gives 8.5 when facing right.
        case ItemEntity.eItemType.gas_grenade:
            PlayEffect("head_back_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_gas", GetFacingRight(), true);
            // Two medium passes with equal bounds, 1, 1 and then 3, 3, each with the float 0.3.
            // They are followed by the usual small pass, all at the same shifted point.
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 1, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 1.5f, transform.position.y, transform.position.z), 0.3f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 3, 3, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 1.5f, transform.position.y, transform.position.z), 0.3f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_",  1, 9, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 1.5f, transform.position.y, transform.position.z), 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", transform.position);
            break;
        // Uses the same 1.5 shift as the gas case, with a medium pass using the pair 1, 3. The
        // acid bottle e3 method adds ground blood 1.8 seconds later at the entity's position at
        // that moment, not at this shifted point.
        case ItemEntity.eItemType.acid_bottle:
            PlayEffect("head_back_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_acid", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 1.5f, transform.position.y, transform.position.z), 0.3f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 1.5f, transform.position.y, transform.position.z), 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", transform.position);
            Invoke("StartEnemyExecutionEffect_punk_girl_acid_bottle_e3", 1.8f);
            break;
        // Plays knee sprays now and an upward spray 0.77 seconds later through the melee2h e3
        // method. The Invoke string spells the target melee2h, not the enum's melee_2handed.
        case ItemEntity.eItemType.melee_2handed:
            PlayEffect("execute_knee_back_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_knee_fore_bloodspread", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, transform.position, 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_",  1, 9, transform.position, 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", transform.position);
            Invoke("StartEnemyExecutionEffect_punk_girl_melee2h_e3", 0.77f);
            break;
        // Plays the chainsaw spray with its own camera effect now. The follow-up one second later
        // adds only a single big blood pass.
        case ItemEntity.eItemType.chainsaw:
            PlayEffect("execute_chainsaw_bloodspread", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, transform.position, 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_",  1, 9, transform.position, 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_chainsaw_blood", transform.position);
            Invoke("StartEnemyExecutionEffect_punk_girl_chainsaw_e3", 1f);
            break;
        // Plays the neck spray with camera_execute_up_blood now. After 0.84 seconds the rpg e3
        // method plays back and fore sprays, with blood shifted 1.5 units.
        case ItemEntity.eItemType.rpg:
            PlayEffect("execute_neck_up_bloodspread", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, transform.position, 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_",  1, 9, transform.position, 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", transform.position);
            Invoke("StartEnemyExecutionEffect_punk_girl_rpg_e3", 0.84f);
            break;
        // The pistol, flare_gun and shock_gun cases all play the same plain back and fore sprays
        // and the same 0.64 second delay. Only pistol shifts its blood, by 0.3: x = 10 gives 9.7
        // facing right and 10.3 facing left.
        case ItemEntity.eItemType.pistol:
            PlayEffect("back_bloodspread", GetFacingRight(), true);
            PlayEffect("fore_bloodspread", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 0.3f, transform.position.y, transform.position.z), 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1,  9, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 0.3f, transform.position.y, transform.position.z), 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", transform.position);
            // The pistol follow-up plays the same head spray as the pistol e2 method, but shifts
            // the blood 1 unit instead of -0.5.
            Invoke("StartEnemyExecutionEffect_punk_girl_pistol_e3", 0.64f);
            break;
        // No x shift here, unlike the pistol case, even though the sprays and delay match it.
        case ItemEntity.eItemType.flare_gun:
            PlayEffect("back_bloodspread", GetFacingRight(), true);
            PlayEffect("fore_bloodspread", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, transform.position, 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", transform.position);
            Invoke("StartEnemyExecutionEffect_punk_girl_flare_gun_e3", 0.64f);
            break;
        // Its follow-up is the electricity effect and a small pass, the same as the shock gun e2
        // method.
        case ItemEntity.eItemType.shock_gun:
            PlayEffect("back_bloodspread", GetFacingRight(), true);
            PlayEffect("fore_bloodspread", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, transform.position, 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", transform.position);
            Invoke("StartEnemyExecutionEffect_punk_girl_shock_gun_e3", 0.64f);
            break;
        // Uses the execute_-prefixed sprays and the strong camera effect now. The follow-up after
        // 1.06 seconds is ground blood only.
        case ItemEntity.eItemType.shotgun:
            PlayEffect("execute_back_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_fore_bloodspread", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, transform.position, 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", transform.position);
            // This 1.06 second delay is set separately from the 0.64 seconds used by the other
            // guns above.
            Invoke("StartEnemyExecutionEffect_punk_girl_shotgun_e3", 1.06f);
            break;
        // Plays everything at once with no delayed wave, adding fire to the plain sprays and
        // putting the blood at the entity's position.
        case ItemEntity.eItemType.flamethrower:
            PlayEffect("back_bloodspread", GetFacingRight(), true);
            PlayEffect("fore_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_fire", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, transform.position, 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", transform.position);
            break;
        // Plays head sprays and medium blood now. After 1.1 seconds the assault rifle e3 method
        // repeats the head sprays, with big blood 1.5 units out and a strong camera effect.
        case ItemEntity.eItemType.assault_rifle:
            PlayEffect("execute_head_back_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_head_fore_bloodspread", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, transform.position, 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_",  1, 9, transform.position, 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", transform.position);
            Invoke("StartEnemyExecutionEffect_punk_girl_assault_rifle_e3", 1.1f);
            break;
        // Same as the assault rifle case plus execute_fire, with the same 1.1 second delay. Its
        // follow-up has the same body as the assault rifle follow-up.
        case ItemEntity.eItemType.crossbow:
            PlayEffect("execute_head_back_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_head_fore_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_fire", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, transform.position, 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_",  1, 9, transform.position, 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", transform.position);
            Invoke("StartEnemyExecutionEffect_punk_girl_crossbow_e3", 1.1f);
            break;
        // unarmed and sword share the knee sprays and medium blood. They differ only in delay,
        // 0.69 against 0.8 seconds, and their follow-ups have identical bodies.
        case ItemEntity.eItemType.unarmed:
            PlayEffect("execute_knee_back_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_knee_fore_bloodspread", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, transform.position, 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", transform.position);
            Invoke("StartEnemyExecutionEffect_punk_girl_unarmed_e3", 0.69f);
            break;
        case ItemEntity.eItemType.sword:
            PlayEffect("execute_knee_back_bloodspread", GetFacingRight(), true);
            PlayEffect("execute_knee_fore_bloodspread", GetFacingRight(), true);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, transform.position, 0f, 1);
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_",  1, 9, transform.position, 1.5f, 2);
            GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", transform.position);
            Invoke("StartEnemyExecutionEffect_punk_girl_sword_e3", 0.8f);
            break;
        }
    }

    /// <summary>
    /// Delayed wave for the heavy throwable. Position and facing are read when this method runs,
    /// not when it was queued, so if the entity moved during the 0.8 second delay the effects
    /// follow it.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_throwable_heavy_e3() {
        PlayEffect("execute_up_bloodspread", GetFacingRight(), true);
        // The big pass here gets the equal pair 1, 1 rather than 1, 3.
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 1, transform.position, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", transform.position);
    }

    /// <summary>
    /// Same body as the heavy throwable follow-up, reached from the melee_2handed case after 0.77
    /// seconds.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_melee2h_e3() {
        PlayEffect("execute_up_bloodspread", GetFacingRight(), true);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 1, transform.position, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", transform.position);
    }

    /// <summary>
    /// Chainsaw follow-up: a single big blood pass at the current position with the pair 1, 1, and
    /// nothing else.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_chainsaw_e3() {
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 1, transform.position, 0f, 1);
    }

    /// <summary>
    /// RPG follow-up. The 1.5 shift is built inline twice rather than held in a local, so a change
    /// to the distance must be made in both places.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_rpg_e3() {
        PlayEffect("execute_back_bloodspread", GetFacingRight(), true);
        PlayEffect("execute_fore_bloodspread", GetFacingRight(), true);
        // At x = 10 this gives 8.5 when facing right and 11.5 when facing left.
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 1.5f, transform.position.y, transform.position.z), 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 1.5f, transform.position.y, transform.position.z), 1.5f, 2);
        GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", transform.position);
    }

    /// <summary>
    /// Pistol follow-up after 0.64 seconds.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_pistol_e3() {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight(), true);
        PlayEffect("execute_head_fore_bloodspread", GetFacingRight(), true);
        // The 1-unit shift gives x = 9 facing right and 11 facing left when the entity is at x =
        // 10.
        Vector3 pos = new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 1f, transform.position.y, transform.position.z);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, pos, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, pos, 1.5f, 2);
        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", transform.position);
    }

    /// <summary>
    /// Flare gun follow-up: the same as the pistol follow-up plus execute_fire.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_flare_gun_e3() {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight(), true);
        PlayEffect("execute_head_fore_bloodspread", GetFacingRight(), true);
        PlayEffect("execute_fire", GetFacingRight(), true);
        Vector3 pos = new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 1f, transform.position.y, transform.position.z);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, pos, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, pos, 1.5f, 2);
        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", transform.position);
    }

    /// <summary>
    /// Shock gun follow-up. Its body matches the shock gun e2 method, with no big blood pass and no
    /// camera effect.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_shock_gun_e3() {
        PlayEffect("execute_electricity", GetFacingRight(), true);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
    }

    /// <summary>
    /// Shotgun follow-up: ground blood only, at the position read when it runs.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_shotgun_e3() {
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, transform.position, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
    }

    /// <summary>
    /// Assault rifle follow-up after 1.1 seconds.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_assault_rifle_e3() {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight(), true);
        PlayEffect("execute_head_fore_bloodspread", GetFacingRight(), true);
        // At x = 10 this shift gives 8.5 facing right and 11.5 facing left.
        Vector3 pos = new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 1.5f, transform.position.y, transform.position.z);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, pos, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, pos, 1.5f, 2);
        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", transform.position);
    }

    /// <summary>
    /// Crossbow follow-up. Its body is the same as the assault rifle follow-up, without the fire
    /// effect that the immediate crossbow wave played.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_crossbow_e3() {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight(), true);
        PlayEffect("execute_head_fore_bloodspread", GetFacingRight(), true);
        Vector3 pos = new Vector3(transform.position.x + (GetFacingRight() ? -1f : 1f) * 1.5f, transform.position.y, transform.position.z);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, pos, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, pos, 1.5f, 2);
        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", transform.position);
    }

    /// <summary>
    /// Unarmed follow-up after 0.69 seconds: an upward spray and big blood using the pair 1, 3,
    /// unlike the 1, 1 used by the heavy throwable and two-handed follow-ups.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_unarmed_e3() {
        PlayEffect("execute_up_bloodspread", GetFacingRight(), true);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, transform.position, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", transform.position);
    }

    /// <summary>
    /// Sword follow-up after 0.8 seconds, identical in body to the unarmed follow-up.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_sword_e3() {
        PlayEffect("execute_up_bloodspread", GetFacingRight(), true);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, transform.position, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 1.5f, 2);
        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", transform.position);
    }

    /// <summary>
    /// Acid follow-up after 1.8 seconds, the longest delay in the switch. It only adds ground blood
    /// at the entity's position at that moment.
    /// </summary>
    private void StartEnemyExecutionEffect_punk_girl_acid_bottle_e3() {
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, transform.position, 0f, 1);
        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_",  1, 9, transform.position, 1.5f, 2);
    }
}
