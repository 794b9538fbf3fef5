/*
 * Holds the animator name hashes, the buff record, and the blood, fire and camera effects played
 * when an entity in the wheelchaired set is executed. PlayExecuteEffects_wheelchaired_e3 picks a
 * burst by item type and plays its immediate part at once. For most item types it also schedules a
 * second burst by method name through Invoke, so a private StartEnemyExecutionEffect_..._e3 method
 * runs after the given delay. Each burst combines PlayEffect calls on this entity, ground blood
 * placed through GameManager._Instance.PlayEffectInAreaRandomIdx on this entity's MapData, and
 * usually a camera effect. The e2 methods build the same kinds of bursts, one per item type. Every
 * burst reads GetFacingRight when it runs, so a delayed burst follows the facing the entity has at
 * that moment.
 */
using Rewired;
using UnityEngine;

public partial class DamageableEntity
{
    /// <summary>
    /// Animator.StringToHash turns each name into the integer id that the Animator compares
    /// against. These fields are static, so each is computed once and shared by all instances and
    /// subclasses, and no string is hashed on each use.
    /// </summary>
    protected static int _Hash_none = Animator.StringToHash("none");
    protected static int _Hash_fire = Animator.StringToHash("fire");
    protected static int _Hash_dark_fire = Animator.StringToHash("dark_fire");
    protected static int _Hash_acid = Animator.StringToHash("acid");
    protected static int _Hash_poison = Animator.StringToHash("poison");
    protected static int _Hash_smoke = Animator.StringToHash("smoke");
    protected static int _Hash_dot_electricity = Animator.StringToHash("dot_electricity");
    protected static int _Hash_heal = Animator.StringToHash("heal");
    protected static int _Hash_steal = Animator.StringToHash("steal");
    protected static int _Hash_buy = Animator.StringToHash("buy");

    /// <summary>
    /// Describes one buff on this entity: its type, its full and per-period lengths, a start time
    /// for each, the entity that applied it and the renderer for its icon.
    /// </summary>
    [System.Serializable]
    public struct BuffProperty
    {
        public eBuffType            BuffType;
        public float                BuffFullSec;
        public float                BuffPeriodSec;
        public DamageableEntity     EntityWhoAddedBuff;       //Need for track who added buff
        public float                StartTimeFull;
        public float                StartTimePeriod;
        public SpriteRenderer       IconRenderer;
        public bool                 Singleton;        //Set this var in editor if you need only one instance of buff

        /// <summary>
        /// Returns every field to its empty value and sets BuffType to eBuffType.invalid, so a
        /// cleared record is marked as holding no buff.
        /// </summary>
        public void Clear()
        {
            this.EntityWhoAddedBuff = null;
            this.BuffType = eBuffType.invalid;
            this.BuffFullSec = 0;
            this.BuffPeriodSec = 0;
            this.StartTimeFull = 0;
            this.StartTimePeriod = 0;
            this.IconRenderer = null;
            this.Singleton = false;
        }
    }

    /// <summary>
    /// Plays a head blood spray and fire on the entity, ground blood slightly off its position, and
    /// the strong-blood camera effect.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_flare_gun_e2()
    {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight());
        PlayEffect("execute_fire", GetFacingRight());

        // The multiplier here is negative, so the sign flips. Facing right gives x + 0.5 and
        // facing left gives x - 0.5. That is the opposite side from the other offsets in this
        // file, such as the assault rifle's x - 1.0 when facing right.
        Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * -0.5f, this.transform.position.y, this.transform.position.z);

        // The big and small ground blood calls share the same offset position. The small call
        // passes 1.5 and an extra argument of 2 where the big call passes 0.0.
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);

        // The camera effect is centred on the entity itself, not on the offset ground-blood
        // position.
        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", this.transform.position);
    }

    /// <summary>
    /// Plays electricity on the entity and small ground blood at its own position, with no big pool
    /// and no camera effect.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_shock_gun_e2()
    {
        PlayEffect("execute_electricity", GetFacingRight());
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);
    }

    /// <summary>
    /// Plays ground blood only, at the entity's own position, with no PlayEffect call and no camera
    /// effect.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_shotgun_e2()
    {
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, this.transform.position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);
    }

    private void StartEnemyExecutionEffect_wheelchaired_assault_rifle_e2()
    {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight());
        PlayEffect("execute_head_fore_bloodspread", GetFacingRight());

        // Facing right puts the ground blood at x - 1.0 and facing left at x + 1.0, so the blood
        // lands behind the direction the entity faces.
        Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * 1.0f, this.transform.position.y, this.transform.position.z);

        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);

        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", this.transform.position);
    }

    private void StartEnemyExecutionEffect_wheelchaired_crossbow_e2()
    {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight());
        PlayEffect("execute_head_fore_bloodspread", GetFacingRight());

        // Uses the same sign rule as the assault rifle with a factor of 1.2: facing right gives x
        // - 1.2 and facing left gives x + 1.2.
        Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * 1.2f, this.transform.position.y, this.transform.position.z);

        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);

        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", this.transform.position);
    }

    /// <summary>
    /// Plays an upward neck spray, ground blood at the entity's own position, and the up-blood
    /// camera effect instead of the strong-blood one.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_unarmed_e2_t1()
    {
        PlayEffect("execute_neck_up_bloodspread", GetFacingRight());

        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, this.transform.position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", this.transform.position);
    }

    /// <summary>
    /// Plays only a big ground pool at the entity's position, with no body effect and no camera
    /// effect.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_unarmed_e2_t2()
    {
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, this.transform.position, 0.0f);
    }

    /// <summary>
    /// The body of this method matches the shotgun and acid bottle e2 bursts: ground blood only, at
    /// the entity's own position.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_sword_e2()
    {
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, this.transform.position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);
    }

    private void StartEnemyExecutionEffect_wheelchaired_acid_bottle_e2()
    {
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, this.transform.position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);
    }

    /// <summary>
    /// Plays the immediate burst for the given item type and, for most types, schedules a follow-up
    /// burst with Invoke. The switch has no default, so an item type with no case here, including
    /// invalid, plays nothing.
    /// </summary>
    public void PlayExecuteEffects_wheelchaired_e3(ItemEntity.eItemType itemType)
    {
        switch (itemType)
        {
            // Secondary
            case ItemEntity.eItemType.throwable_light:
            // throwable_light falls through to this case, so both types get the same burst. Facing
            // right puts the ground blood at x - 2.0 and facing left at x + 2.0. This case has no
            // delayed follow-up.
            case ItemEntity.eItemType.melee_1handed:
                {
                    PlayEffect("head_back_bloodspread", GetFacingRight());
                    PlayEffect("execute_head_fore_bloodspread", GetFacingRight());

                    Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * 2.0f, this.transform.position.y, this.transform.position.z);

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", this.transform.position);
                } break;

            // The small ground blood here passes 1.0 where most calls pass 1.5. The big pool and
            // camera effect come only from the follow-up 0.8 seconds later.
            case ItemEntity.eItemType.throwable_heavy:
                {
                    PlayEffect("head_back_bloodspread", GetFacingRight());
                    PlayEffect("execute_head_fore_bloodspread", GetFacingRight());

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.0f, 2);

                    // Invoke looks the method up by this string, so renaming the target method
                    // without updating the string stops the follow-up from playing. Destroying the
                    // entity before the delay ends also cancels it.
                    Invoke("StartEnemyExecutionEffect_wheelchaired_throwable_heavy_e3", 0.8f);
                } break;

            // Adds fire to the melee_1handed burst and uses the same 2.0 offset. It has no delayed
            // follow-up.
            case ItemEntity.eItemType.molotov:
                {
                    PlayEffect("head_back_bloodspread", GetFacingRight());
                    PlayEffect("execute_head_fore_bloodspread", GetFacingRight());
                    PlayEffect("execute_fire", GetFacingRight());

                    Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * 2.0f, this.transform.position.y, this.transform.position.z);

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", this.transform.position);
                } break;

            // This case uses the largest offset in the method: facing right puts the ground blood
            // at x - 2.5. It has no delayed follow-up.
            case ItemEntity.eItemType.frag_grenade:
                {
                    PlayEffect("execute_neck_up_bloodspread", GetFacingRight());
                    PlayEffect("execute_explosion", GetFacingRight());

                    Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * 2.5f, this.transform.position.y, this.transform.position.z);

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", this.transform.position);
                } break;

            // This case has no delayed follow-up, and it uses the lighter camera_blood effect
            // instead of the strong-blood one.
            case ItemEntity.eItemType.gas_grenade:
                {
                    PlayEffect("head_back_bloodspread", GetFacingRight());
                    PlayEffect("execute_gas", GetFacingRight());

                    Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * 1.5f, this.transform.position.y, this.transform.position.z);

                    // The medium pool is played through two calls, with integer pairs 1,1 and 3,3,
                    // where other calls pass 1,3 in one call. Both pass 0.3 where most medium and
                    // big pools pass 0.0.
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 1, position, 0.3f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 3, 3, position, 0.3f);

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);
                    GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", this.transform.position);

                } break;

            // Places ground blood 1.5 from the entity, on the side opposite its facing.
            case ItemEntity.eItemType.acid_bottle:
                {
                    PlayEffect("head_back_bloodspread", GetFacingRight());
                    PlayEffect("execute_acid", GetFacingRight());

                    Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * 1.5f, this.transform.position.y, this.transform.position.z);

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, position, 0.3f);

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);
                    GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", this.transform.position);

                    // At 1.8 seconds this is the longest delay in the method. The follow-up adds
                    // only ground blood.
                    Invoke("StartEnemyExecutionEffect_wheelchaired_acid_bottle_e3", 1.8f);
                } break;

            // Primary

            case ItemEntity.eItemType.melee_2handed:
                {
                    // The immediate part has no offset. The upward spray, big pool and up-blood
                    // camera effect wait for the follow-up.
                    PlayEffect("execute_knee_back_bloodspread", GetFacingRight());
                    PlayEffect("execute_knee_fore_bloodspread", GetFacingRight());

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, this.transform.position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", this.transform.position);

                    // After 0.77 seconds the follow-up adds the upward spray, a big pool and the
                    // up-blood camera effect.
                    Invoke("StartEnemyExecutionEffect_wheelchaired_melee2h_e3", 0.77f);
                } break;

            // The chainsaw has its own spray and camera effect. Its follow-up after 1.0 second
            // adds only a big pool.
            case ItemEntity.eItemType.chainsaw:
                {
                    PlayEffect("execute_chainsaw_bloodspread", GetFacingRight());

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, this.transform.position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_chainsaw_blood", this.transform.position);

                    Invoke("StartEnemyExecutionEffect_wheelchaired_chainsaw_e3", 1.0f);
                } break;

            // The immediate part plays the upward neck spray. The follow-up after 0.84 seconds
            // adds back and front sprays, with ground blood offset by 1.5.
            case ItemEntity.eItemType.rpg:
                {
                    PlayEffect("execute_neck_up_bloodspread", GetFacingRight());

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, this.transform.position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", this.transform.position);

                    Invoke("StartEnemyExecutionEffect_wheelchaired_rpg_e3", 0.84f);
                } break;

            // This case uses the smallest offset in the method: facing right puts the ground blood
            // at x - 0.3 and facing left at x + 0.3.
            case ItemEntity.eItemType.pistol:
                {
                    PlayEffect("back_bloodspread", GetFacingRight());
                    PlayEffect("fore_bloodspread", GetFacingRight());

                    Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * 0.3f, this.transform.position.y, this.transform.position.z);

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", this.transform.position);

                    // The pistol, flare gun and shock gun all schedule their follow-ups at 0.64
                    // seconds.
                    Invoke("StartEnemyExecutionEffect_wheelchaired_pistol_e3", 0.64f);
                } break;

            // The immediate part matches the pistol's except that the ground blood sits at the
            // entity's own position. The offset of 1.0 and the fire come in the follow-up.
            case ItemEntity.eItemType.flare_gun:
                {
                    PlayEffect("back_bloodspread", GetFacingRight());
                    PlayEffect("fore_bloodspread", GetFacingRight());

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, this.transform.position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", this.transform.position);

                    Invoke("StartEnemyExecutionEffect_wheelchaired_flare_gun_e3", 0.64f);
                } break;

            // The immediate part matches the flare gun's. The follow-up adds electricity and small
            // ground blood only.
            case ItemEntity.eItemType.shock_gun:
                {
                    PlayEffect("back_bloodspread", GetFacingRight());
                    PlayEffect("fore_bloodspread", GetFacingRight());

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, this.transform.position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", this.transform.position);

                    Invoke("StartEnemyExecutionEffect_wheelchaired_shock_gun_e3", 0.64f);
                } break;

            // The immediate part carries the strong camera effect. The follow-up after 1.06
            // seconds adds ground blood only.
            case ItemEntity.eItemType.shotgun:
                {
                    PlayEffect("execute_back_bloodspread", GetFacingRight());
                    PlayEffect("execute_fore_bloodspread", GetFacingRight());

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, this.transform.position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", this.transform.position);

                    Invoke("StartEnemyExecutionEffect_wheelchaired_shotgun_e3", 1.06f);
                } break;

            // Among the cases after the Primary marker, this is the only one without a delayed
            // follow-up. Fire plays at once with the sprays.
            case ItemEntity.eItemType.flamethrower:
                {
                    PlayEffect("back_bloodspread", GetFacingRight());
                    PlayEffect("fore_bloodspread", GetFacingRight());
                    PlayEffect("execute_fire", GetFacingRight());

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, this.transform.position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", this.transform.position);
                } break;

            // The immediate ground blood sits at the entity's own position. The follow-up after
            // 1.1 seconds repeats the head sprays with ground blood offset by 1.5.
            case ItemEntity.eItemType.assault_rifle:
                {
                    PlayEffect("execute_head_back_bloodspread", GetFacingRight());
                    PlayEffect("execute_head_fore_bloodspread", GetFacingRight());

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, this.transform.position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", this.transform.position);

                    Invoke("StartEnemyExecutionEffect_wheelchaired_assault_rifle_e3", 1.1f);
                } break;

            // This case matches the assault rifle apart from the added fire effect, including the
            // 1.1 second follow-up.
            case ItemEntity.eItemType.crossbow:
                {
                    PlayEffect("execute_head_back_bloodspread", GetFacingRight());
                    PlayEffect("execute_head_fore_bloodspread", GetFacingRight());
                    PlayEffect("execute_fire", GetFacingRight());

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, this.transform.position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", this.transform.position);

                    Invoke("StartEnemyExecutionEffect_wheelchaired_crossbow_e3", 1.1f);
                } break;

            // This is the only case that schedules two follow-ups.
            case ItemEntity.eItemType.unarmed:
                {
                    PlayEffect("execute_knee_back_bloodspread", GetFacingRight());
                    PlayEffect("execute_knee_fore_bloodspread", GetFacingRight());

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, this.transform.position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", this.transform.position);

                    // t1 runs at 0.69 seconds and t2 at 1.05 seconds, 0.36 seconds apart. Each
                    // Invoke is queued separately, so cancelling one by name leaves the other in
                    // place.
                    Invoke("StartEnemyExecutionEffect_wheelchaired_unarmed_e3_t1", 0.69f);
                    Invoke("StartEnemyExecutionEffect_wheelchaired_unarmed_e3_t2", 1.05f);
                } break;

            // The immediate part matches the unarmed case. A single follow-up after 0.8 seconds
            // adds the upward spray.
            case ItemEntity.eItemType.sword:
                {
                    PlayEffect("execute_knee_back_bloodspread", GetFacingRight());
                    PlayEffect("execute_knee_fore_bloodspread", GetFacingRight());

                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, this.transform.position, 0.0f);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

                    GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", this.transform.position);

                    Invoke("StartEnemyExecutionEffect_wheelchaired_sword_e3", 0.8f);
                } break;
        }
    }

    /// <summary>
    /// Runs 0.8 seconds after the throwable_heavy burst. The big pool passes 1,1 where most big
    /// pools pass 1,3. The body matches the melee2h follow-up.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_throwable_heavy_e3()
    {
        PlayEffect("execute_up_bloodspread", GetFacingRight());

        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 1, this.transform.position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", this.transform.position);
    }

    /// <summary>
    /// Runs 0.77 seconds after the melee_2handed burst. The body matches the throwable_heavy
    /// follow-up.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_melee2h_e3()
    {
        PlayEffect("execute_up_bloodspread", GetFacingRight());

        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 1, this.transform.position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", this.transform.position);
    }

    /// <summary>
    /// Runs 1.0 second after the chainsaw burst and adds only a big pool, with the same 1,1
    /// arguments as the throwable_heavy and melee2h follow-ups.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_chainsaw_e3()
    {
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 1, this.transform.position, 0.0f);
    }

    private void StartEnemyExecutionEffect_wheelchaired_rpg_e3()
    {
        PlayEffect("execute_back_bloodspread", GetFacingRight());
        PlayEffect("execute_fore_bloodspread", GetFacingRight());

        // Facing right puts the ground blood at x - 1.5 and facing left at x + 1.5, behind the
        // entity. The camera effect stays on the entity.
        Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * 1.5f, this.transform.position.y, this.transform.position.z);

        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);

        GameManager._Instance.DoCameraPlayEffect(this, "camera_blood", this.transform.position);
    }

    /// <summary>
    /// Runs 0.64 seconds after the pistol burst. It moves the blood further out than the immediate
    /// 0.3 offset.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_pistol_e3()
    {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight());
        PlayEffect("execute_head_fore_bloodspread", GetFacingRight());

        // Facing right gives x - 1.0 and facing left gives x + 1.0.
        Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * 1.0f, this.transform.position.y, this.transform.position.z);

        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);

        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", this.transform.position);
    }

    /// <summary>
    /// Runs 0.64 seconds after the flare gun burst. It matches the pistol follow-up plus fire, with
    /// the same 1.0 offset.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_flare_gun_e3()
    {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight());
        PlayEffect("execute_head_fore_bloodspread", GetFacingRight());
        PlayEffect("execute_fire", GetFacingRight());

        Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * 1.0f, this.transform.position.y, this.transform.position.z);

        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);

        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", this.transform.position);
    }

    /// <summary>
    /// Runs 0.64 seconds after the shock gun burst. The body is the same as the shock gun e2 burst.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_shock_gun_e3()
    {
        PlayEffect("execute_electricity", GetFacingRight());
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);
    }

    /// <summary>
    /// Runs 1.06 seconds after the shotgun burst. It adds ground blood only, at the entity's own
    /// position.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_shotgun_e3()
    {
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, this.transform.position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);
    }

    /// <summary>
    /// Runs 1.1 seconds after the assault rifle burst. Its offset is 1.5, where the e2 assault
    /// rifle burst uses 1.0.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_assault_rifle_e3()
    {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight());
        PlayEffect("execute_head_fore_bloodspread", GetFacingRight());

        Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * 1.5f, this.transform.position.y, this.transform.position.z);

        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);

        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", this.transform.position);
    }

    /// <summary>
    /// Runs 1.1 seconds after the crossbow burst. Its offset is 1.5, where the e2 crossbow burst
    /// uses 1.2.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_crossbow_e3()
    {
        PlayEffect("execute_head_back_bloodspread", GetFacingRight());
        PlayEffect("execute_head_fore_bloodspread", GetFacingRight());

        Vector3 position = new Vector3(this.transform.position.x + (this.GetFacingRight() ? -1.0f : 1.0f) * 1.5f, this.transform.position.y, this.transform.position.z);

        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, position, 1.5f, 2);

        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_strong_blood", this.transform.position);
    }

    /// <summary>
    /// This is the first unarmed follow-up, at 0.69 seconds. It uses a medium pool rather than a
    /// big one.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_unarmed_e3_t1()
    {
        PlayEffect("execute_head_up_bloodspread", GetFacingRight());

        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_medium_", 1, 3, this.transform.position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", this.transform.position);
    }

    /// <summary>
    /// This is the second unarmed follow-up, at 1.05 seconds. Its body matches the unarmed e2 t1
    /// burst.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_unarmed_e3_t2()
    {
        PlayEffect("execute_neck_up_bloodspread", GetFacingRight());

        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, this.transform.position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", this.transform.position);
    }

    /// <summary>
    /// Runs 0.8 seconds after the sword burst. It plays the upward spray with ground blood at the
    /// entity's own position.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_sword_e3()
    {
        PlayEffect("execute_up_bloodspread", GetFacingRight());

        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, this.transform.position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);

        GameManager._Instance.DoCameraPlayEffect(this, "camera_execute_up_blood", this.transform.position);
    }

    /// <summary>
    /// Runs 1.8 seconds after the acid bottle burst. It adds ground blood only, at the entity's own
    /// position.
    /// </summary>
    private void StartEnemyExecutionEffect_wheelchaired_acid_bottle_e3()
    {
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_big_", 1, 3, this.transform.position, 0.0f);
        GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_blood_small_", 1, 9, this.transform.position, 1.5f, 2);
    }
}
