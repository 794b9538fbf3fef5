/*
 * Models map items as Entities: pickups, held weapons, thrown objects, projectiles and spell
 * objects, told apart by _ItemType and by which states their Animator contains. Awake builds
 * static tables of character animator hashes once for all items, and Initialize creates the owned
 * shadow, the hidden projectile copy and the self-destruct timer. Each Update drives a small state
 * machine: SetAnimState queues a state, and UpdateAnimStateMachine calls the matching Enter_,
 * Update_ and Exit_ handlers, whose enter and exit bodies run only while OnAnimStateEnter or
 * OnAnimStateExit see a pending change. Throws begin in StartThrow, which runs the ThrowingGravity
 * coroutine, or in StartThrowInCurve, which moves the item from the curve states; both end in
 * impact, landing, rolling or destruction, and refill the shared _DoDamageParameters before each
 * damage call. The remaining methods build descriptions, prices, rarity, sounds and weapon
 * classifications.
 */
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Entity subclass whose behaviour is chosen almost entirely by the serialized type fields below
/// and by the animator states the prefab provides. HasState checks on the Animator (roll, bound,
/// impact, broken, continuous_damage and others) decide which flight, landing and destruction paths
/// an item can take.
/// </summary>
public class ItemEntity : Entity
{
    #region animator classnames shared hash
    /// <summary>
    /// Static tables shared by every ItemEntity, one int per eItemType member. The slot is the
    /// member's position in Enum.GetValues, found by GetItemTypeIdx. Each entry is the Animator
    /// hash of a character state name such as "move_pistol", so a character holding this item can
    /// play the matching clip. They stay null until the first Awake fills all of them.
    /// </summary>
    protected static int[] _CharacterAnim_Hash_move = null;
    protected static int[] _CharacterAnim_Hash_move_back = null;
    protected static int[] _CharacterAnim_Hash_roll = null;
    protected static int[] _CharacterAnim_Hash_run = null;
    protected static int[] _CharacterAnim_Hash_pickup = null;
    protected static int[] _CharacterAnim_Hash_idle = null;
    protected static int[] _CharacterAnim_Hash_throw = null;
    protected static int[] _CharacterAnim_Hash_air_throw = null;
    protected static int[] _CharacterAnim_Hash_hit = null;
    protected static int[] _CharacterAnim_Hash_trap_hit = null;
    protected static int[] _CharacterAnim_Hash_attack = null;
    protected static int[] _CharacterAnim_Hash_attack_ph1 = null;
    protected static int[] _CharacterAnim_Hash_attack_ph3 = null;
    protected static int[] _CharacterAnim_Hash_jump_up = null;
    protected static int[] _CharacterAnim_Hash_jump_down = null;
    protected static int[] _CharacterAnim_Hash_jump_landing = null;
    protected static int[] _CharacterAnim_Hash_jump_attack_up = null;
    protected static int[] _CharacterAnim_Hash_jump_attack_down = null;
    protected static int[] _CharacterAnim_Hash_jump_attack_landing = null;
    protected static int[] _CharacterAnim_Hash_block = null;
    protected static int[] _CharacterAnim_Hash_block_hit = null;
    protected static int[] _CharacterAnim_Hash_push = null;
    protected static int[] _CharacterAnim_Hash_pushed = null;

    /// <summary>
    /// Same layout as the tables above: each entry is the hash of the prefix plus GetItemTypeString
    /// for that item type.
    /// </summary>
    protected static int[] _CharacterAnim_Hash_create_spell = null;
    protected static int[] _CharacterAnim_Hash_enraged = null;

    /// <summary>
    /// Also filled in Awake; types without a name in GetItemTypeString share the hashes built from
    /// "invalid".
    /// </summary>
    protected static int[] _CharacterAnim_Hash_hang_attack = null;
    protected static int[] _CharacterAnim_Hash_hang_down = null;
    #endregion

    #region animator parameters shared hash
    /// <summary>
    /// Hashes of this item's own animator state names, computed once when the class loads. They are
    /// passed to HasState and AnimatorPlay and compared with shortNameHash on layer 0, so a prefab
    /// state must carry exactly one of these names to be found.
    /// </summary>
    private static int _Hash_stand = Animator.StringToHash("stand");
    private static int _Hash_on_ground = Animator.StringToHash("on_ground");
    private static int _Hash_on_ground_continuous = Animator.StringToHash("on_ground_continuous");
    private static int _Hash_on_ground_continuous_end = Animator.StringToHash("on_ground_continuous_end");
    private static int _Hash_idle = Animator.StringToHash("idle");
    private static int _Hash_pre_idle = Animator.StringToHash("pre_idle");
    private static int _Hash_hit = Animator.StringToHash("hit");
    private static int _Hash_attack = Animator.StringToHash("attack");
    private static int _Hash_landing = Animator.StringToHash("landing");
    private static int _Hash_throwing = Animator.StringToHash("throwing");
    private static int _Hash_broken = Animator.StringToHash("broken");
    private static int _Hash_used = Animator.StringToHash("used");
    private static int _Hash_impact = Animator.StringToHash("impact");
    private static int _Hash_impact_ground = Animator.StringToHash("impact_ground");
    private static int _Hash_continuous_damage = Animator.StringToHash("continuous_damage");
    private static int _Hash_bound = Animator.StringToHash("bound");
    private static int _Hash_bound_back = Animator.StringToHash("bound_back");
    private static int _Hash_roll = Animator.StringToHash("roll");
    private static int _Hash_roll_back = Animator.StringToHash("roll_back");
    private static int _Hash_roll_landing = Animator.StringToHash("roll_landing");
    #endregion

    #region shadow
    /// <summary>
    /// ShadowPrefab is optional; when set, Initialize spawns it at GroundPos as a separate Entity
    /// held in Shadow. Most movement paths move Shadow to GroundPos after each step, it is kept one
    /// sorting order behind the item, and OnDestroy destroys it together with the item.
    /// </summary>
    [Space(10)]
    public GameObject ShadowPrefab;
    /// <summary>
    /// Shadow is filled at runtime by Initialize and stays null when no prefab is set, so every use
    /// below is guarded by a null check.
    /// </summary>
    [HideInInspector]
    public Entity Shadow;
    #endregion

    #region item data
    /// <summary>
    /// Named set of sprites used by ChangeSprites and by the crossbow reload in Enter_attack. Each
    /// sprite is applied to the child transforms whose GameObject name equals the sprite's name, so
    /// sprite asset names must match child object names.
    /// </summary>
    [Serializable]
    public class ChangeSpriteProperty
    {
        /// <summary>
        /// Compared with the id passed to ChangeSprites by exact string equality; when no entry
        /// matches, the first entry is used.
        /// </summary>
        public string ID;
        public Sprite[] Sprites = null;
    }

    /// <summary>
    /// _ItemType selects nearly every branch in this class: animation hash slots, throw rotation,
    /// damage, landing follow-up, price and rarity lookup.
    /// </summary>
    [Header("ItemType")]
    public eItemType _ItemType = eItemType.unarmed;
    /// <summary>
    /// Read when this item deals damage: it becomes the itemType in the damage parameters, and it
    /// chooses the fallback damage (heavy 20, light 10, other 5) when the first configured damage
    /// is zero.
    /// </summary>
    public eItemType _ItemTypeWhenThrown = eItemType.unarmed;
    public eFoodType FoodType = eFoodType.invalid;
    public eDrinkType DrinkType = eDrinkType.invalid;
    public eActiveType ActiveType = eActiveType.invalid;
    public ePassiveType PassiveType = ePassiveType.invalid;
    public eBluePrintCategory BluePrintCategory = eBluePrintCategory.invalid;
    public eBluePrintType BluePrintType = eBluePrintType.invalid;

    /// <summary>
    /// ImpactSfxType picks the clip in PlayImpactSfx; explosion_small also suppresses the explosion
    /// camera animation for grenades, meteors and boom projectiles. LandingSfxType is read only by
    /// PlayLandingSfx.
    /// </summary>
    public eImpactSfxType ImpactSfxType = eImpactSfxType.nothing;
    public eImpactSfxType LandingSfxType = eImpactSfxType.nothing;

    public bool ItemLevelEnabled = false;
    /// <summary>
    /// When false, Exit_landing fades and destroys the item instead of leaving it on the ground,
    /// and FinishThrowingGravity leaves a weapon marked in use when it lands.
    /// </summary>
    public bool _PickableItem = true;

    /// <summary>
    /// NumUseBeforeBreak is a float counter lowered by one on certain throw hits. At zero or below,
    /// a thrown item switches to impact or broken in flight, and when it lands it is faded out and
    /// destroyed. Crossbow code rounds it with (int)(x + 0.5f), so 2.6 reads as 3.
    /// </summary>
    [Space(10)]
    public float NumUseBeforeBreak = 3;

    /// <summary>
    /// _Bounciness scales horizontal speed when a thrown item bounces off an entity or receives a
    /// physics collision; at 0.5 a speed of 8 becomes 4. The Range attribute limits it only in the
    /// Inspector.
    /// </summary>
    [Space(10)]
    [Range(0.2f, 0.8f)]
    public float _Bounciness = 0.5f;
    /// <summary>
    /// _Diameter is the vertical extent of the item in throw collision checks (half above and half
    /// below its position), widens the x hit band when the item moves mostly along z, and sets the
    /// guided projectile dead zone to a quarter of itself.
    /// </summary>
    public float _Diameter = 1;

    /// <summary>
    /// ItemGravity is subtracted in ThrowingGravity with the time since the throw started, so
    /// vertical speed falls linearly; at 9.81 and an upward speed of 5 the item peaks after about
    /// 0.51 s.
    /// </summary>
    public float ItemGravity = 9.81f;

    /// <summary>
    /// LandingPosY is the height above ground at which Update_fall stops a falling item; for thrown
    /// items with uses left the throw ends at max(LandingPosY, 0.1) above ground.
    /// </summary>
    [Space(10)]
    public float LandingPosY = 0;

    [Header("Damage")]
    public float AttackDistance;
    /// <summary>
    /// DamageAreaRadius zero means hits only damage the touched entity; a nonzero value adds area
    /// damage on impact, sizes the effect scatter and the spell chest drop count, and sets the
    /// music box buff range.
    /// </summary>
    public float DamageAreaRadius;
    /// <summary>
    /// Damages is copied slot by slot: index 0 to damage1, 1 to damage2, 2 to damage3 and the rest
    /// into damage4AndMore, after NeedMoreThan3Damages when there are more than three.
    /// </summary>
    public DamageableEntity.DamageProperty[] Damages;
    /// <summary>
    /// Scratch parameters reused by every damage call in this class; each path clears and refills
    /// them before calling DoDamage or DoAreaDamage.
    /// </summary>
    private DamageableEntity.DoDamageParameters _DoDamageParameters;
    /// <summary>
    /// Copied from ThrowParameters in StartThrowCommon. When false, throw collisions still record
    /// the entity and bounce the item but deal no damage, as used for items dropped by
    /// CreateItemAndDrop.
    /// </summary>
    private bool DoDamageWhenThrown = true;
    /// <summary>
    /// The last entity a throw touched; it is skipped by later collision and guided checks so an
    /// item overlapping a target for several frames hits it once. StartThrowCommon clears it for
    /// each new throw.
    /// </summary>
    private DamageableEntity EntityLastThrowCollision = null;
    /// <summary>
    /// The thrower is never hit by its own throw, is credited as attacker in every damage call, and
    /// decides the z interaction distance (player or entity constant).
    /// </summary>
    private DamageableEntity EntityWhoThrown = null;

    [Header("AnimationSlow")]
    public bool AnimationSlowNeeded = false;
    public float AnimationSlowSpeed = 0.01f;
    public float AnimationSlowInSec = 0.1f;

    /// <summary>
    /// Set through SetItemInUse while the item is held, falling or dropped; a spell item's cooldown
    /// counts down in Update only while this is false.
    /// </summary>
    private bool _ItemInUse = false;
    /// <summary>
    /// Direction of horizontal travel; each non-piercing bounce flips it, and it picks the roll or
    /// roll_back clip by comparing it with the facing.
    /// </summary>
    private bool ThrowingRight = false;
    /// <summary>
    /// Current flight angle in degrees, recomputed each ThrowingGravity step from the actual move
    /// and applied as z tilt for projectiles. For the machinegun turret projectile it holds the
    /// launch z angle instead.
    /// </summary>
    private float ThrowingDeltaDirectionXY = 0;
    /// <summary>
    /// Velocity components in units per second set by StartThrowCommon; ThrowingGravity adds the
    /// gravity term separately and leaves ThrowingDeltaYPerSec unchanged.
    /// </summary>
    private float ThrowingDeltaXPerSec = 0;
    private float ThrowingDeltaYPerSec = 0;
    private float ThrowingDeltaZPerSec = 0;
    /// <summary>
    /// Height at which a throw ends, recomputed each frame by CalculateThrowingTargetPosY from the
    /// current GroundPos.
    /// </summary>
    private float ThrowingTargetPosY = 0;
    /// <summary>
    /// Time.time at the start of the throw, used for the growing gravity term in ThrowingGravity.
    /// </summary>
    private float ThrowingStartTime = 0;
    /// <summary>
    /// Spin in degrees per second for items without a projectile rule; a bounce multiplies it by
    /// -0.8, so 480 becomes -384.
    /// </summary>
    private float ThrowingRotation = 0;
    /// <summary>
    /// Distances along the launch line from the last three frames. ThrowingGravity compares the
    /// current value with the one from two frames back to detect a stalled throw and treat it as an
    /// impact.
    /// </summary>
    private float LastDistanceFromStartThrow = 0;
    private float LastDistanceFromStartThrowPrev = 0;
    private float LastDistanceFromStartThrowPrevPrev = 0;

    /// <summary>
    /// Start and current positions with y set to 0, so only horizontal travel is measured.
    /// </summary>
    private Vector3 StartThrowPosWithoutY = Vector3.zero;
    private Vector3 PositionPosWithoutY = Vector3.zero;
    /// <summary>
    /// Current flattened position projected onto the launch direction; its distance from
    /// PositionPosWithoutY shows how far the item has drifted sideways off the launch line.
    /// </summary>
    private Vector3 PositionPosWithoutYProjected = Vector3.zero;
    /// <summary>
    /// Launch direction in the xz plane with unit length; a throw with no horizontal speed leaves
    /// it at zero, which makes every projection return the start point.
    /// </summary>
    private Vector3 StartThrowVectorInXZNormalized = Vector3.zero;

    /// <summary>
    /// Time.time when a continuous state began, compared with the full duration constants or the 13
    /// second music box limit.
    /// </summary>
    private float AnimStateStartTime = 0;
    /// <summary>
    /// Time of the last continuous damage tick; the enter handler sets it one period in the past so
    /// the first tick happens on the first update.
    /// </summary>
    private float ContinuousDamageTime = 0;
    /// <summary>
    /// Time of the last music box buff tick, set one period in the past on entry for the same
    /// reason.
    /// </summary>
    private float ContinuousOnGroundTime = 0;

    /// <summary>
    /// State machine bookkeeping: _AnimState is the running state, _AnimStateNew the requested one,
    /// _AnimStatePrev the one left at the last transition. A request is pending whenever _AnimState
    /// and _AnimStateNew differ.
    /// </summary>
    protected eAnimState _AnimStatePrev = eAnimState.invalid;
    /// <summary>
    /// Starts as on_ground, so the first Update enters on_ground unless Awake or Initialize request
    /// another state.
    /// </summary>
    protected eAnimState _AnimStateNew = eAnimState.on_ground;
    public eAnimState _AnimState = eAnimState.invalid;

    /// <summary>
    /// States of the item state machine. invalid and repeat have no handlers in UpdateAnimState:
    /// repeat is a request meaning re-enter the current state, and invalid is placed in _AnimState
    /// for a moment so the re-entry counts as a change.
    /// </summary>
    public enum eAnimState
    {
        invalid = 0,
        repeat = 1,
        nothing,
        stand,
        on_ground,
        on_ground_autopick,
        on_ground_continuous,
        on_ground_continuous_end,
        idle,
        pre_idle,
        hit,
        attack,
        attack_execution,
        throwing,
        landing,
        broken,
        used,
        fall,
        impact,
        impact_ground,
        continuous_damage,
        break_away,
        throwing_in_curve_up,
        throwing_in_curve_down,
        bound_and_roll,
        self_destruct,
    }
    #endregion

    #region projectile
    /// <summary>
    /// ProjectilePrefab, when set, is instantiated once in Initialize as an inactive child
    /// ItemEntity; its Damages and Piercing values describe this weapon in
    /// GetLocalizedItemDescription.
    /// </summary>
    [Header("Projectile")]
    public GameObject ProjectilePrefab;
    /// <summary>
    /// The hidden child instance; OnDestroy destroys it with this item.
    /// </summary>
    private ItemEntity ProjectileInstance = null;
    public float ProjectileForce = 0;
    /// <summary>
    /// A positive value arms a timer in Initialize at Time.time plus this value times a random 0.9
    /// to 1.1, so 2 s fires between 1.8 and 2.2 s; the throw paths switch to self_destruct when it
    /// passes.
    /// </summary>
    public float ProjectileSelfDestructTime = 0;
    /// <summary>
    /// Negative infinity fails the greater-than-zero check in the throw loops, which keeps
    /// self-destruct off until Initialize sets a real time.
    /// </summary>
    private float ProjectileSelfDestructTimer = Mathf.NegativeInfinity;
    /// <summary>
    /// A piercing item passes through targets without bouncing, lowering PiercingNum on each hit
    /// while it is above zero; after that, hits use the normal impact or damage branches, but the
    /// item still never bounces.
    /// </summary>
    [Space(10)]
    public bool Piercing = false;
    /// <summary>
    /// Hits left for a piercing item; it is an instance field and is not reset by StartThrowCommon.
    /// </summary>
    public int PiercingNum = 2;
    #endregion

    #region pet
    /// <summary>
    /// PetPrefab is instantiated by CreatePet; the pet is kept in PetInstance and destroyed by
    /// DeletePet or together with the item.
    /// </summary>
    [Header("Pet")]
    public PetEntity.ePetType PetType = PetEntity.ePetType.invalid;
    /// <summary>
    /// Prefab for the pet created by CreatePet.
    /// </summary>
    public GameObject PetPrefab;
    [HideInInspector]
    public PetEntity PetInstance = null;
    #endregion

    #region special object
    /// <summary>
    /// SpecObjectPrefab is spawned by CreateSpecObjectOnWeaponAttack for the warrior shovel, and is
    /// also the item dropped by a spell chest on impact.
    /// </summary>
    [Header("SpecObject")]
    public GameObject SpecObjectPrefab;
    /// <summary>
    /// Seconds between special object spawns; SetSpecObjectCoolDownTimer adds it to Time.time.
    /// </summary>
    public float SpecObjectCoolDownTime = 10f;
    /// <summary>
    /// Negative infinity is below any Time.time, so the first special object check always passes.
    /// </summary>
    private float SpecObjectCoolDownTimer = Mathf.NegativeInfinity;
    #endregion

    #region 2d animation
    /// <summary>
    /// Sprite sets for ChangeSprites; the crossbow expects index 0 to hold at least three sprites
    /// for its reload frames.
    /// </summary>
    [Space(10)]
    public ChangeSpriteProperty[] _ChangeSprites;
    #endregion

    #region blood
    /// <summary>
    /// Picks which ground blood decal prefix OnEffectLanding plays; nothing plays no decal.
    /// </summary>
    [Space(10)]
    public eBloodOnGroundSize _BloodOnGroundSize = eBloodOnGroundSize.nothing;

    /// <summary>
    /// Blood decal sizes; the numeric values are not used in arithmetic here.
    /// </summary>
    public enum eBloodOnGroundSize
    {
        nothing = 0,
        mini = 1,
        small = 2,
        medium = 3,
        big = 4,
    }
    #endregion

    #region collision
    /// <summary>
    /// Gates UpdateCollisionDuringThrowing in both throw paths; Initialize sets it to false for ui
    /// items so they fly through entities.
    /// </summary>
    [HideInInspector]
    public bool CollisionWithEntitiesEnabled = true;

    /// <summary>
    /// When false, throws never enter impact or impact_ground, so the item lands through the
    /// landing or bound paths instead. CreateItemAndDrop clears it and entering on_ground or
    /// on_ground_autopick sets it again.
    /// </summary>
    [HideInInspector]
    public bool ImpactEnabled = true;
    #endregion

    #region guided projectile
    /// <summary>
    /// A guided projectile, after travelling more than 3 units in x from its start, steers its z
    /// toward the nearest valid target ahead; its sideways drift is also ignored by the impact
    /// test.
    /// </summary>
    public bool GuidedProjectile = false;
    /// <summary>
    /// Extra z offset per frame computed by CalculateGuidedProjectileDeltaZ; it keeps its last
    /// value when no target is found.
    /// </summary>
    private float GuidedProjectileDeltaZ = 0;
    #endregion

    #region blockmap
    /// <summary>
    /// Lets an item that starts on blocked map cells move through them: blocked steps are ignored
    /// until the first unblocked step, which clears this flag for good.
    /// </summary>
    public bool BornAndMoveOnBlockMapEnabled = false;
    /// <summary>
    /// Lets the item enter blocked cells and keep flying until it is
    /// DestroyAfterBlockMapReachedMaxDistance away, measured in xz from the spot where it first hit
    /// a block; after that the step counts as blocked.
    /// </summary>
    public bool DestroyAfterBlockMapReached = false;
    /// <summary>
    /// Distance in map units, compared squared, so 1.0 means one unit past the first blocked
    /// position.
    /// </summary>
    public float DestroyAfterBlockMapReachedMaxDistance = 1.0f;
    /// <summary>
    /// Vector3.zero means no blocked position has been recorded yet; the first blocked step stores
    /// the current position here.
    /// </summary>
    private Vector3 DestroyAfterBlockMapReachedPosition = Vector3.zero;
    #endregion

    #region inventory item
    [Space(10)]
    public Sprite InventoryIcon;
    #endregion

    #region falling in curve
    /// <summary>
    /// Curve throw state: start time for the gravity term, the vertical force built up so far, the
    /// cap taken from forceInCurveY, and the per-frame displacement.
    /// </summary>
    private float ThrowingInCurveStartTime = 0;
    /// <summary>
    /// Starts at zero on entering throwing_in_curve_up and grows each frame toward
    /// ThrowingInCurveForce.
    /// </summary>
    private float ThrowingInCurveDeltaYForce = 0;
    private float ThrowingInCurveForce = 0;
    /// <summary>
    /// Holds a displacement for one frame (speed times deltaTime in x and z, deltaY in y), not a
    /// velocity.
    /// </summary>
    protected Vector3 ThrowingInCurveDirection = Vector3.zero;
    #endregion

    #region bound and roll
    /// <summary>
    /// Set in Awake from the animator states roll and bound; items with these states roll along the
    /// ground after landing instead of spinning in the air.
    /// </summary>
    private bool HasRollAnim = false;
    private bool HasBoundAnim = false;
    /// <summary>
    /// Current roll speed along x, starting at 80% of the throw's x speed and changed by slope and
    /// friction factors.
    /// </summary>
    private float RollDeltaXPerSec = 0;
    /// <summary>
    /// Throttles roll speed changes to once per 1/60 s so the decay does not depend on frame rate.
    /// </summary>
    private float RollDeltaXPerSecChangeTime = 0;
    /// <summary>
    /// Ground height where the roll started; a drop of more than 1 unit turns gravity on during the
    /// bound.
    /// </summary>
    private float RollStartGroundPosY = 0;
    /// <summary>
    /// X position of the last roll damage check; damage is tried each time the item moves 0.5 units
    /// past it.
    /// </summary>
    private float RollDeltaPosX = 0;
    #endregion

    #region autopick
    /// <summary>
    /// Autopick state: whether the pickup has been applied, when the last player search ran, the
    /// chosen player, and whether the move toward that player was started.
    /// </summary>
    private bool AutoPickAlmostFinished = false;
    private float AutoPickPlayerClosestFindTime = 0;
    /// <summary>
    /// Once set, this player is kept until the item is destroyed; the searches stop.
    /// </summary>
    private PlayerEntity AutoPickPlayer = null;
    private bool AutoPickPlayerMatchStarted = false;
    #endregion

    #region spell
    /// <summary>
    /// Spell cooldown data for spell items: SpellID is chosen in the Inspector and SpellProperty is
    /// looked up from it at runtime.
    /// </summary>
    [Serializable]
    public class SpellCollectionProperty
    {
        public GameManager.eSpellID SpellID = GameManager.eSpellID.invalid;
        [HideInInspector]
        public GameManager.SpellProperty SpellProperty;
        [HideInInspector]
        public float CoolDownTimer = 0;

        public SpellCollectionProperty()
        {
            CoolDownTimer = 0;
        }

        /// <summary>
        /// Must run before ResetTime or the description reads SpellProperty; ItemEntity.Initialize
        /// calls it for spell_item types.
        /// </summary>
        public void Initialize()
        {
            SpellProperty = GameManager._Instance.GetSpellProperty(SpellID);
        }

        /// <summary>
        /// Starts a full cooldown from the spell's default time; Update then lowers it while the
        /// item is not in use.
        /// </summary>
        public void ResetTime()
        {
            CoolDownTimer = SpellProperty.CoolDownTimeDefault;
        }
    }

    /// <summary>
    /// Used only by spell_item types, in Initialize, Update and the description.
    /// </summary>
    public SpellCollectionProperty SpellParameters;
    #endregion

    #region player statistics modifiers
    /// <summary>
    /// Primary stat bonus with a display format: hp and unarmed damage show a plain signed number,
    /// critical, recharge and luck add a percent sign.
    /// </summary>
    [Serializable]
    public class PrimaryStatisticsModifierWithValue
    {
        public Entity.ePrimaryStatistic ID = Entity.ePrimaryStatistic.invalid;
        public float Value = 0;

        /// <summary>
        /// Positive values get a leading "+"; negative values keep their own "-", and zero shows as
        /// "0". For example critical 5 gives "+5%" and hp -3 gives "-3".
        /// </summary>
        public string GetValueString()
        {
            switch (ID)
            {
                case Entity.ePrimaryStatistic.hp: return (Value > 0 ? "+" : string.Empty) + Value.ToString();
                case Entity.ePrimaryStatistic.unarmed_damage: return (Value > 0 ? "+" : string.Empty) + Value.ToString();
                case Entity.ePrimaryStatistic.critical: return (Value > 0 ? "+" : string.Empty) + Value.ToString() + "%";
                case Entity.ePrimaryStatistic.recharge: return (Value > 0 ? "+" : string.Empty) + Value.ToString() + "%";
                case Entity.ePrimaryStatistic.luck: return (Value > 0 ? "+" : string.Empty) + Value.ToString() + "%";
                default: return Value.ToString();
            }
        }
    }

    /// <summary>
    /// Unarmed extra damage bonus; formatted as a signed number without a unit.
    /// </summary>
    [Serializable]
    public class UnarmedExtraDamageModifierWithValue
    {
        public Entity.eUnarmedExtraDamage ID = Entity.eUnarmedExtraDamage.invalid;
        public float Value = 0;

        public string GetValueString()
        {
            return (Value > 0 ? "+" : string.Empty) + Value.ToString();
        }
    }

    /// <summary>
    /// Resistance bonus; always shown as a signed percentage, so 10 gives "+10%".
    /// </summary>
    [Serializable]
    public class ResistanceModifierWithValue
    {
        public Entity.eResistance ID = Entity.eResistance.invalid;
        public float Value = 0;

        public string GetValueString()
        {
            return (Value > 0 ? "+" : string.Empty) + Value.ToString() + "%";
        }
    }

    [Serializable]
    public class ExtraStatisticModifier
    {
        public Entity.eExtraStatistic ID = Entity.eExtraStatistic.invalid;
    }

    /// <summary>
    /// Groups the modifiers of a cloth item; GetLocalizedClothShortDescription reads the first
    /// three arrays in order.
    /// </summary>
    [Serializable]
    public class PlayerStatisticsModifiers
    {
        public PrimaryStatisticsModifierWithValue[] PrimaryStatisticsModifiers;
        public UnarmedExtraDamageModifierWithValue[] UnarmedExtraDamageModifiers;
        public ResistanceModifierWithValue[] ResistanceModifiers;
        public ExtraStatisticModifier[] ExtraStatisticModifiers;
    }

    /// <summary>
    /// Per-item stat modifiers used for the cloth short description.
    /// </summary>
    [Space(10)]
    public PlayerStatisticsModifiers _PlayerStatisticsModifiers;
    #endregion

    #region price
    /// <summary>
    /// Base price set by SetPrice and scaled by mission and player count in GetPrice; it stays 0
    /// until SetPrice runs.
    /// </summary>
    private int Price = 0;
    #endregion

    #region trailrenderer
    /// <summary>
    /// Optional trail found in Awake; its sorting layer and order are kept equal to the item's.
    /// </summary>
    private TrailRenderer _TrailRenderer = null;
    #endregion

    #region rarity
    /// <summary>
    /// Common until Initialize calls SetItemRarity; it scales SetPrice, colours the name and picks
    /// the blueprint description key.
    /// </summary>
    private GameManager.eItemRarity ItemRarity = GameManager.eItemRarity.common;
    #endregion

    #region enums
    /// <summary>
    /// Kinds of active inventory items; the spaced values leave room between kinds.
    /// </summary>
    public enum eActiveType
    {
        invalid = 0,

        badge_rain_medal = 10,
        bear_trap = 20,
        challenge = 30,
        coffee = 40,
        file_of_duplicating = 60,
        fire_turret = 80,
        first_aid_kit = 90,
        healing_totem = 100,
        life_steal_pin = 110,
        machinegun_turret = 120,
        meteor = 130,
        music_box = 140,
        oil_bomb = 150,
        rage_mask = 160,
        magnet_of_betrayal = 170,
        scarecrow = 180,
        shield_generator_pin = 190,
        shock_turret = 200,
        shockwave_medal = 210,
        skull = 220,
        skull_totem = 230,
        snowglobe = 240,
        snowman = 250,
        steroid_arm = 260,
    }

    /// <summary>
    /// Blueprint groups in steps of 1000; eBluePrintType values fall in the matching thousand, so
    /// abilities are 1xxx and weapons 2xxx.
    /// </summary>
    public enum eBluePrintCategory
    {
        invalid = 0,
        abilities = 1000,
        weapons = 2000,
        clothes = 3000,
        spells = 4000,
        relics = 5000,
    }

    /// <summary>
    /// Blueprint identities grouped by thousand to match eBluePrintCategory; GetBluePrintTypeString
    /// names only the ability entries.
    /// </summary>
    public enum eBluePrintType
    {
        invalid = 0,

        ability_steal_soul_1 = 1001,
        ability_steal_soul_2 = 1002,
        ability_steal_soul_3 = 1003,
        ability_team_soul = 1004,

        ability_gold_recovery_1 = 1011,
        ability_gold_recovery_2 = 1012,
        ability_gold_recovery_3 = 1013,
        ability_gold_recovery_4 = 1014,

        ability_endurance_up_1 = 1021,
        ability_endurance_up_2 = 1022,
        ability_endurance_up_3 = 1023,
        ability_endurance_up_4 = 1024,

        ability_strenght_up_1 = 1031,
        ability_strenght_up_2 = 1032,
        ability_strenght_up_3 = 1033,
        ability_strenght_up_4 = 1034,

        ability_dexterity_up_1 = 1041,
        ability_dexterity_up_2 = 1042,
        ability_dexterity_up_3 = 1043,
        ability_dexterity_up_4 = 1044,

        ability_intelligence_up_1 = 1051,
        ability_intelligence_up_2 = 1052,
        ability_intelligence_up_3 = 1053,
        ability_intelligence_up_4 = 1054,

        ability_serendipity_up_1 = 1061,
        ability_serendipity_up_2 = 1062,
        ability_serendipity_up_3 = 1063,
        ability_serendipity_up_4 = 1064,

        ability_bleed_damage_up = 1071,
        ability_fire_damage_up = 1072,
        ability_dark_fire_damage_up = 1073,
        ability_ice_damage_up = 1074,
        ability_acid_damage_up = 1081,
        ability_smoke_damage_up = 1082,
        ability_electricity_damage_up = 1083,
        ability_poison_damage_up = 1084,

        ability_gunsmith = 1091,
        ability_medic = 1092,
        ability_supply_specialist = 1093,
        ability_vr_specialist = 1094,

        ability_dietician = 1101,
        ability_innkeeper = 1102,
        ability_stone_stomach = 1103,
        ability_black_market = 1104,

        ability_guardian_angel = 1111,
        ability_hacker = 1112,
        ability_faster_resurrection = 1113,
        ability_kiss_of_death = 1114,

        ability_projectile_expert = 1121,
        ability_bladesmith_expert = 1122,
        ability_animal_trainer = 1123,
        ability_martial_art_master = 1124,

        ability_elite_fighter = 1131,
        ability_infection_expert = 1132,
        ability_military_tactics = 1133,
        ability_worlds_best_boss = 1134,

        ability_trait_modification = 1141,
        ability_energy_cell_booster = 1142,
        ability_vip_card = 1143,
        ability_present_of_the_chief = 1144,

        ability_guidance_of_the_ancients = 1151,
        ability_spiritual_expert = 1152,

        assault_rifle = 2000,
        assault_rifle_with_smoke_grenade_launcher = 2001,
        assault_rifle_poisoned_bullet = 2002,
        assault_rifle_intelligent_bullet = 2003,

        flare_gun = 2010,
        flare_gun_explosive_shot = 2011,
        flare_gun_burst_shot = 2012,
        flare_gun_big_ball = 2013,

        pistol = 2020,
        pistol_water = 2021,
        pistol_dark_fire = 2022,
        pistol_oil = 2023,
        pistol_commando = 2024,

        shock_gun = 2030,
        shock_gun_big_ball = 2031,
        shock_gun_energy_beam = 2032,
        shock_gun_force_field = 2033,

        rpg_rocket_launcher = 2040,
        rpg_rocket_launcher_acid = 2041,
        rpg_rocket_launcher_oil = 2042,
        rpg_rocket_launcher_emp = 2043,

        melee_1handed_blade_meat_cleaver = 2050,
        melee_1handed_blade_poison = 2051,
        melee_1handed_blade_demon = 2052,
        melee_1handed_blade_extra_sharp = 2053,
        melee_1handed_tomahawk_short = 2054,

        melee_2handed_shovel = 2060,
        melee_2handed_shovel_poison = 2061,
        melee_2handed_shovel_cold = 2062,
        melee_2handed_shovel_warrior = 2063,

        crossbow = 2070,
        crossbow_explosive = 2071,
        crossbow_acid = 2072,
        crossbow_quick = 2073,

        flamethrower = 2080,
        flamethrower_acid = 2081,
        flamethrower_dark_fire = 2082,
        flamethrower_oil_grenade = 2083,

        shotgun = 2090,
        shotgun_freezer = 2091,
        shotgun_dirty = 2092,
        shotgun_massacre = 2093,

        chainsaw = 2100,
        chainsaw_windstorm = 2101,
        chainsaw_old = 2102,
        chainsaw_freezer = 2103,

        sword_katana = 2110,
        sword_fire = 2111,
        sword_blade_wind = 2112,
        sword_invisible = 2113,

        melee_2handed_mace = 2120,
        melee_2handed_mace_blazing = 2121,
        melee_2handed_mace_fissure = 2122,
        melee_2handed_mace_ice = 2123,
        melee_2handed_tomahawk_long = 2124,

        molotov = 2500,
        frag_grenade = 2510,
        tear_gas_grenade = 2520,
        acid_bottle = 2530,

        barrel_fire = 2600,
        barrel_poison = 2610,
        nitrogen_cylinder = 2620,

        cloth_1_1 = 3110,
        cloth_1_2 = 3120,
        cloth_1_3 = 3130,
        cloth_1_4 = 3140,
        cloth_1_5 = 3150,
        cloth_1_6 = 3160,
        cloth_1_7 = 3170,
        cloth_1_8 = 3180,
        cloth_1_9 = 3190,

        cloth_1_10 = 3191,
        cloth_1_11 = 3192,
        cloth_1_12 = 3193,

        cloth_2_1 = 3210,
        cloth_2_2 = 3220,
        cloth_2_3 = 3230,
        cloth_2_4 = 3240,
        cloth_2_5 = 3250,

        cloth_3_1 = 3310,
        cloth_3_2 = 3320,
        cloth_3_3 = 3330,
        cloth_3_4 = 3340,
        cloth_3_5 = 3350,

        cloth_4_1 = 3410,
        cloth_4_2 = 3420,
        cloth_4_3 = 3430,
        cloth_4_4 = 3440,
        cloth_4_5 = 3450,

        cloth_5_1 = 3510,
        cloth_5_2 = 3520,
        cloth_5_3 = 3530,
        cloth_5_4 = 3540,
        cloth_5_5 = 3550,

        acid_cyclone = 4000,
        drone_attack = 4010,
        eagle_attack = 4020,
        electric_aura = 4030,
        meteor_shower = 4040,
        fallen_arrows = 4050,
        lightning = 4060,
        supply = 4070,
        reinforcement = 4080,
        shield = 4090,
        music_box = 4100,
        oil_bomb = 4110,
        buzz_saw = 4120,
        bear_trap = 4130,
        skeleton = 4140,
        vulnerable = 4150,
        weak = 4160,
        curse_of_chief = 4161,
        barbed_wire = 4162,
        electric_orb = 4163,
        snowstorm = 4164,

        spell_4_1 = 4170,
        spell_4_2 = 4180,
        spell_4_3 = 4190,
        spell_4_4 = 4200,
        spell_4_5 = 4210,

        spell_5_1 = 4220,
        spell_5_2 = 4230,
        spell_5_3 = 4240,
        spell_5_4 = 4250,
        spell_5_5 = 4260,

        infected_bear_claw = 5020,
        spiky_ring = 5030,
        ring_of_the_hero = 5040,
        vampires_false_tooth = 5050,
        weapon_repair_kit = 5060,
        accuracy_modification = 5070,
        old_gas_mask = 5080,
        rubber_gloves = 5090,
        plastic_garbage_bag = 5100,
        mini_fridge = 5110,
        war_hero = 5120,
        room_crystal = 5130,
        revenge_powder = 5140,
        battery = 5150,
        cursed_ring = 5160,
        medic_badge = 5170,
        boxing_gloves = 5180,
        boss_crystal = 5190,
        skill_crystal = 5200,
        barbell = 5210,
        healers_gold = 5220,
        golden_idol = 5230,
        potion_ring = 5240,
        cd_disc = 5250,
        monster_eye = 5260,
        lock_passive = 5270,
        earthquake_sign = 5280,
        armored_boots = 5290,
        guardian_ring = 5300,
        pharmacists_eye = 5310,
        golden_fist = 5320,
        golden_bullet = 5330,
        protector_shield = 5340,
        guardian_gem = 5350,
        thiefs_handcuff = 5360,
        racing_helmet = 5370,
        blood_bag = 5380,
        phonendoscope = 5390,
        devils_agreement = 5400,
        golden_apple = 5410,
        night_vision = 5420,
        syringe = 5430,
        money_bag = 5440,
        bloodstone = 5450,
    }

    /// <summary>
    /// Drink kinds, grouped by hundreds per effect with large, medium and small sizes.
    /// </summary>
    public enum eDrinkType
    {
        invalid = 0,

        healing_large = 10,
        healing_medium = 20,
        healing_small = 30,

        slow_healing_large = 110,
        slow_healing_medium = 120,
        slow_healing_small = 130,

        endurance_large = 210,
        endurance_medium = 220,
        endurance_small = 230,

        poison_large = 310,
        poison_medium = 320,
        poison_small = 330,

        tomato_large = 410,
        wine_medium = 420,
        tomato_small = 430,

        serendipity_large = 510,
        serendipity_medium = 520,
        serendipity_small = 530,

        misfortune_large = 610,
        misfortune_medium = 620,
        misfortune_small = 630,

        dexterity_large = 710,
        dexterity_medium = 720,
        dexterity_small = 730,

        clumsiness_large = 810,
        clumsiness_medium = 820,
        clumsiness_small = 830,

        strenght_medium = 910,
        weaken_medium = 920,

        intelligence_large = 1010,
        intelligence_medium = 1020,
        intelligence_small = 1030,

        silliness_large = 1110,
        silliness_medium = 1120,
        silliness_small = 1130,

        rage_large = 1210,
        rage_small = 1220,

        speed_small = 1310,
        slug_small = 1320,

        disorientation_large = 1410,
        beauty_large = 1510,
        chocolate_milk_large = 1610,
        invulnerability_medium = 1710,

        poorness_medium = 1810,
        richness_medium = 1910,
    }

    public enum eFoodType
    {
        invalid = 0,

        pear = 10,
        donut = 20,
        duck_leg = 30,
    }

    public enum eImpactSfxType
    {
        nothing = 0,
        bodypart = 10,
        explosion = 20,
        explosion_small = 22,
        electric = 30,
        glass = 40,
        chest = 50,
        metal_barrel = 60,
        acid = 70,
    }

    /// <summary>
    /// Every member's position in Enum.GetValues is its slot in the static animation tables; the
    /// tables are rebuilt from the enum at startup, so adding a member only needs a name in
    /// GetItemTypeString to get its own hashes.
    /// </summary>
    public enum eItemType
    {
        /// <summary>
        /// Enum.GetValues orders members by unsigned value, so invalid (-1) comes last in the
        /// lookup order.
        /// </summary>
        invalid = -1,

        unarmed = 0,

        throwable_light = 100,
        throwable_heavy = 110,

        shotgun = 200,
        pistol = 210,
        flare_gun = 220,
        shock_gun = 230,
        assault_rifle = 250,

        melee_2handed = 300,
        melee_1handed = 400,
        sword = 450,
        chainsaw = 500,

        crossbow = 550,
        rpg = 600,
        grenade_launcher = 610,

        projectile_pistol = 700,
        projectile_assault_rifle = 701,
        projectile_flare = 702,
        projectile_ice = 703,
        projectile_bee_acid = 704,
        projectile_special_object = 710,
        projectile_special_object_area_effect_on_impact = 711,

        projectile_boom = 750,
        projectile_boom_dot = 751,
        projectile_fire_arrow = 770,

        projectile_turret_machinegun = 775,
        projectile_turret_flare = 776,
        projectile_turret_emp = 777,
        projectile_turret_ice = 778,
        projectile_smoke_bullet = 779,
        projectile_acid_rocket = 780,
        projectile_emp_rocket = 781,
        projectile_meteor = 782,

        molotov = 800,
        frag_grenade = 900,
        gas_grenade = 950,
        acid_bottle = 960,

        flamethrower = 1000,

        ui = 1100,

        food = 10000,
        drink = 10100,
        active_inventory_item = 10200,
        active_inventory_item_deploy = 10201,
        active_inventory_item_throw = 10202,
        passive_inventory_item = 103000,
        pendant_inventory_item = 103001,
        cloth = 10400,
        default_player_item_guitar = 10500,
        default_player_item_wheelchair = 10501,
        default_player_item_belt = 10502,
        default_player_item_crutch = 10503,
        pet_item = 10600,

        money = 20000,
        energy_cell = 20100,
        healing_cross = 20200,

        blueprint_item = 30000,
        spell_item = 30100,
        spell_chest_item = 30200,
        spell_trap_item = 30300,
        spell_oil_barrel_item = 30400,
        spell_music_box_item = 30500,
    }

    public enum ePassiveType
    {
        invalid = 0,

        pendant_life = 10,
        pendant_damage = 11,
        pendant_crit_chance = 12,
        pendant_recharge = 13,
        pendant_luck = 14,

        infected_bear_claw = 20,
        spiky_ring = 30,
        ring_of_the_hero = 40,
        vampires_false_tooth = 50,
        weapon_repair_kit = 60,
        accuracy_modification = 70,
        old_gas_mask = 80,
        rubber_gloves = 90,
        plastic_garbage_bag = 100,
        mini_fridge = 110,
        war_hero = 120,
        room_crystal = 130,
        revenge_powder = 140,
        battery = 150,
        cursed_ring = 160,
        medic_badge = 170,
        boxing_gloves = 180,
        boss_crystal = 190,
        skill_crystal = 200,
        barbell = 210,
        healers_gold = 220,
        golden_idol = 230,
        potion_ring = 240,
        cd_disc = 250,
        monster_eye = 260,
        lock_passive = 270,
        earthquake_sign = 280,
        armored_boots = 290,
        guardian_ring = 300,
        pharmacists_eye = 310,
        golden_fist = 320,
        golden_bullet = 330,
        protector_shield = 340,
        guardian_gem = 350,
        thiefs_handcuff = 360,
        racing_helmet = 370,
        blood_bag = 380,
        phonendoscope = 390,
        devils_agreement = 400,
        golden_apple = 410,
        night_vision = 420,
        syringe = 430,
        money_bag = 440,
        bloodstone = 450,
    }

    public enum eWeaponType
    {
        invalid = 0,

        unarmed = 10,
        barrel_poison = 111,
        nitrogen_cylinder = 112,

        shotgun = 200,
        pistol = 210,
        pistol_commando = 212,
        flare_gun = 220,
        shock_gun = 230,
        assault_rifle = 250,
        melee_2handed_mace = 301,
        melee_2handed_shovel = 302,
        melee_2handed_tomahawk_long = 303,
        melee_1handed_blade_meat_cleaver = 401,
        melee_1handed_tomahawk_short = 402,
        sword_katana = 451,
        chainsaw = 500,
        crossbow = 550,
        rpg_rocket_launcher = 600,
        grenade_launcher = 610,

        molotov = 800,
        frag_grenade = 900,
        tear_gas_grenade = 950,
        acid_bottle = 960,

        flamethrower = 1000,
    }
    #endregion

    #region unity function
    /// <summary>
    /// Runs before Initialize; sets up state that does not depend on map data.
    /// </summary>
    protected override void Awake()
    {
        // Base Awake runs first because _Animator is used below.
        base.Awake();

        // The first array doubles as the "already built" flag: all tables are filled in one pass
        // by the first item to wake.
        if (_CharacterAnim_Hash_move == null)
        {
            // Enumerated once here; each table is sized to the number of eItemType members so
            // every GetItemTypeIdx result fits.
            Array values = Enum.GetValues(typeof(eItemType));

            _CharacterAnim_Hash_move = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                // Example: pistol becomes the hash of "move_pistol"; types without a name in
                // GetItemTypeString become "move_invalid" and share that hash.
                _CharacterAnim_Hash_move[GetItemTypeIdx(it)] = Animator.StringToHash("move_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_move_back = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_move_back[GetItemTypeIdx(it)] = Animator.StringToHash("move_back_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_roll = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_roll[GetItemTypeIdx(it)] = Animator.StringToHash("roll_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_run = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_run[GetItemTypeIdx(it)] = Animator.StringToHash("run_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_pickup = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_pickup[GetItemTypeIdx(it)] = Animator.StringToHash("pickup_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_idle = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_idle[GetItemTypeIdx(it)] = Animator.StringToHash("idle_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_throw = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_throw[GetItemTypeIdx(it)] = Animator.StringToHash("throw_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_air_throw = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_air_throw[GetItemTypeIdx(it)] = Animator.StringToHash("air_throw_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_hit = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_hit[GetItemTypeIdx(it)] = Animator.StringToHash("hit_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_trap_hit = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_trap_hit[GetItemTypeIdx(it)] = Animator.StringToHash("trap_hit_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_attack = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_attack[GetItemTypeIdx(it)] = Animator.StringToHash("attack_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_attack_ph1 = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                // Phase variants append the suffix after the type name, for example
                // "attack_pistol_ph1".
                _CharacterAnim_Hash_attack_ph1[GetItemTypeIdx(it)] = Animator.StringToHash("attack_" + GetItemTypeString(it) + "_ph1");
            }

            _CharacterAnim_Hash_attack_ph3 = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_attack_ph3[GetItemTypeIdx(it)] = Animator.StringToHash("attack_" + GetItemTypeString(it) + "_ph3");
            }

            _CharacterAnim_Hash_jump_up = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_jump_up[GetItemTypeIdx(it)] = Animator.StringToHash("jump_up_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_jump_down = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_jump_down[GetItemTypeIdx(it)] = Animator.StringToHash("jump_down_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_jump_landing = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_jump_landing[GetItemTypeIdx(it)] = Animator.StringToHash("jump_landing_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_jump_attack_up = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_jump_attack_up[GetItemTypeIdx(it)] = Animator.StringToHash("jump_attack_up_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_jump_attack_down = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_jump_attack_down[GetItemTypeIdx(it)] = Animator.StringToHash("jump_attack_down_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_jump_attack_landing = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_jump_attack_landing[GetItemTypeIdx(it)] = Animator.StringToHash("jump_attack_landing_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_block = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_block[GetItemTypeIdx(it)] = Animator.StringToHash("block_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_block_hit = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_block_hit[GetItemTypeIdx(it)] = Animator.StringToHash("block_hit_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_push = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_push[GetItemTypeIdx(it)] = Animator.StringToHash("push_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_pushed = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_pushed[GetItemTypeIdx(it)] = Animator.StringToHash("pushed_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_create_spell = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_create_spell[GetItemTypeIdx(it)] = Animator.StringToHash("create_spell_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_enraged = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_enraged[GetItemTypeIdx(it)] = Animator.StringToHash("enraged_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_hang_attack = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_hang_attack[GetItemTypeIdx(it)] = Animator.StringToHash("hang_attack_" + GetItemTypeString(it));
            }

            _CharacterAnim_Hash_hang_down = new int[Enum.GetValues(typeof(eItemType)).Length];
            foreach (eItemType it in values)
            {
                _CharacterAnim_Hash_hang_down[GetItemTypeIdx(it)] = Animator.StringToHash("hang_down_" + GetItemTypeString(it));
            }
        }

        // New items start not in use, so spell cooldown can tick and pickup logic treats them as
        // free.
        SetItemInUse(false);

        // Puts the item on the layer named "Item" for physics and rendering filters.
        gameObject.layer = LayerMask.NameToLayer("Item");

        // Clears the shared parameters so leftover values do not reach the first damage call.
        _DoDamageParameters.Clear();

        // Autopick items (money, energy cells, healing crosses) start in the autopick state
        // instead of on_ground, since the first Update applies _AnimStateNew.
        if (IsAutoPickItem())
        {
            _AnimStateNew = eAnimState.on_ground_autopick;
        }

        // These two flags decide later whether a throw ends in a roll and whether the item spins
        // in the air.
        if (_Animator.HasState(0, _Hash_roll))
        {
            HasRollAnim = true;
        }

        if (_Animator.HasState(0, _Hash_bound))
        {
            HasBoundAnim = true;
        }

        // Stays null when the prefab has no TrailRenderer; the sorting methods check for that.
        _TrailRenderer = gameObject.GetComponent<TrailRenderer>();
    }

    // animator classnames shared hash
    public int Get_CharacterAnim_Hash_move() { return _CharacterAnim_Hash_move[GetItemTypeIdx(_ItemType)]; }
    /// <summary>
    /// Each getter returns the hash for this item's _ItemType from the matching static table, so
    /// the tables must be built (Awake of any item) before a character calls them.
    /// </summary>
    public int Get_CharacterAnim_Hash_move_back() { return _CharacterAnim_Hash_move_back[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_roll() { return _CharacterAnim_Hash_roll[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_run() { return _CharacterAnim_Hash_run[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_pickup() { return _CharacterAnim_Hash_pickup[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_idle() { return _CharacterAnim_Hash_idle[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_throw() { return _CharacterAnim_Hash_throw[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_air_throw() { return _CharacterAnim_Hash_air_throw[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_hit() { return _CharacterAnim_Hash_hit[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_trap_hit() { return _CharacterAnim_Hash_trap_hit[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_attack() { return _CharacterAnim_Hash_attack[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_attack_ph1() { return _CharacterAnim_Hash_attack_ph1[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_attack_ph3() { return _CharacterAnim_Hash_attack_ph3[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_jump_up() { return _CharacterAnim_Hash_jump_up[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_jump_down() { return _CharacterAnim_Hash_jump_down[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_jump_landing() { return _CharacterAnim_Hash_jump_landing[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_jump_attack_up() { return _CharacterAnim_Hash_jump_attack_up[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_jump_attack_down() { return _CharacterAnim_Hash_jump_attack_down[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_jump_attack_landing() { return _CharacterAnim_Hash_jump_attack_landing[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_block() { return _CharacterAnim_Hash_block[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_block_hit() { return _CharacterAnim_Hash_block_hit[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_push() { return _CharacterAnim_Hash_push[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_pushed() { return _CharacterAnim_Hash_pushed[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_create_spell() { return _CharacterAnim_Hash_create_spell[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_enraged() { return _CharacterAnim_Hash_enraged[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_hang_attack() { return _CharacterAnim_Hash_hang_attack[GetItemTypeIdx(_ItemType)]; }
    public int Get_CharacterAnim_Hash_hang_down() { return _CharacterAnim_Hash_hang_down[GetItemTypeIdx(_ItemType)]; }

    /// <summary>
    /// Finds the slot of a type by a linear search over a freshly fetched value array. A value that
    /// is not a defined member returns -1, which makes the getters throw an index exception.
    /// </summary>
    private int GetItemTypeIdx(eItemType type)
    {
        return Array.IndexOf(Enum.GetValues(type.GetType()), type);
    }

    /// <summary>
    /// Instance form of the static name lookup for this item's _ItemType.
    /// </summary>
    public string GetItemTypeString()
    {
        return GetItemTypeString(_ItemType);
    }

    /// <summary>
    /// Returns the name fragment used in character animation state names. Only weapon-like types
    /// and ui have their own names; every other type returns "invalid".
    /// </summary>
    public static string GetItemTypeString(eItemType type)
    {
        switch (type)
        {
            case eItemType.unarmed: return "unarmed";
            case eItemType.throwable_light: return "throw_light";
            case eItemType.throwable_heavy: return "throw_heavy";
            case eItemType.shotgun: return "shotgun";
            case eItemType.pistol: return "pistol";
            case eItemType.flare_gun: return "flare_gun";
            case eItemType.shock_gun: return "shock_gun";
            case eItemType.assault_rifle: return "assault_rifle";
            case eItemType.crossbow: return "crossbow";
            case eItemType.melee_2handed: return "melee2h";
            case eItemType.melee_1handed: return "melee1h";
            case eItemType.sword: return "sword";
            case eItemType.chainsaw: return "chainsaw";
            case eItemType.rpg: return "rpg";
            case eItemType.grenade_launcher: return "grenade_launcher";
            case eItemType.molotov: return "molotov";
            case eItemType.acid_bottle: return "acid_bottle";
            case eItemType.frag_grenade: return "frag_grenade";
            case eItemType.gas_grenade: return "gas_grenade";
            case eItemType.flamethrower: return "flamethrower";
            case eItemType.ui: return "ui";
            default: return "invalid";
        }
    }

    /// <summary>
    /// Returns the identifier text for ability blueprints only; every other blueprint type returns
    /// an empty string.
    /// </summary>
    public static string GetBluePrintTypeString(eBluePrintType type)
    {
        switch (type)
        {
            case eBluePrintType.ability_steal_soul_1: return "ability_steal_soul_1";
            case eBluePrintType.ability_steal_soul_2: return "ability_steal_soul_2";
            case eBluePrintType.ability_steal_soul_3: return "ability_steal_soul_3";
            case eBluePrintType.ability_team_soul: return "ability_team_soul";
            case eBluePrintType.ability_gold_recovery_1: return "ability_gold_recovery_1";
            case eBluePrintType.ability_gold_recovery_2: return "ability_gold_recovery_2";
            case eBluePrintType.ability_gold_recovery_3: return "ability_gold_recovery_3";
            case eBluePrintType.ability_gold_recovery_4: return "ability_gold_recovery_4";
            case eBluePrintType.ability_endurance_up_1: return "ability_endurance_up_1";
            case eBluePrintType.ability_endurance_up_2: return "ability_endurance_up_2";
            case eBluePrintType.ability_endurance_up_3: return "ability_endurance_up_3";
            case eBluePrintType.ability_endurance_up_4: return "ability_endurance_up_4";
            case eBluePrintType.ability_strenght_up_1: return "ability_strenght_up_1";
            case eBluePrintType.ability_strenght_up_2: return "ability_strenght_up_2";
            case eBluePrintType.ability_strenght_up_3: return "ability_strenght_up_3";
            case eBluePrintType.ability_strenght_up_4: return "ability_strenght_up_4";
            case eBluePrintType.ability_dexterity_up_1: return "ability_dexterity_up_1";
            case eBluePrintType.ability_dexterity_up_2: return "ability_dexterity_up_2";
            case eBluePrintType.ability_dexterity_up_3: return "ability_dexterity_up_3";
            case eBluePrintType.ability_dexterity_up_4: return "ability_dexterity_up_4";
            case eBluePrintType.ability_intelligence_up_1: return "ability_intelligence_up_1";
            case eBluePrintType.ability_intelligence_up_2: return "ability_intelligence_up_2";
            case eBluePrintType.ability_intelligence_up_3: return "ability_intelligence_up_3";
            case eBluePrintType.ability_intelligence_up_4: return "ability_intelligence_up_4";
            case eBluePrintType.ability_serendipity_up_1: return "ability_serendipity_up_1";
            case eBluePrintType.ability_serendipity_up_2: return "ability_serendipity_up_2";
            case eBluePrintType.ability_serendipity_up_3: return "ability_serendipity_up_3";
            case eBluePrintType.ability_serendipity_up_4: return "ability_serendipity_up_4";
            case eBluePrintType.ability_bleed_damage_up: return "ability_bleed_damage_up";
            case eBluePrintType.ability_fire_damage_up: return "ability_fire_damage_up";
            case eBluePrintType.ability_dark_fire_damage_up: return "ability_dark_fire_damage_up";
            case eBluePrintType.ability_ice_damage_up: return "ability_ice_damage_up";
            case eBluePrintType.ability_acid_damage_up: return "ability_acid_damage_up";
            case eBluePrintType.ability_smoke_damage_up: return "ability_smoke_damage_up";
            case eBluePrintType.ability_electricity_damage_up: return "ability_electricity_damage_up";
            case eBluePrintType.ability_poison_damage_up: return "ability_poison_damage_up";
            case eBluePrintType.ability_gunsmith: return "ability_gunsmith";
            case eBluePrintType.ability_medic: return "ability_medic";
            case eBluePrintType.ability_supply_specialist: return "ability_supply_specialist";
            case eBluePrintType.ability_vr_specialist: return "ability_vr_specialist";
            case eBluePrintType.ability_dietician: return "ability_dietician";
            case eBluePrintType.ability_innkeeper: return "ability_innkeeper";
            case eBluePrintType.ability_stone_stomach: return "ability_stone_stomach";
            case eBluePrintType.ability_black_market: return "ability_black_market";
            case eBluePrintType.ability_guardian_angel: return "ability_guardian_angel";
            case eBluePrintType.ability_hacker: return "ability_hacker";
            case eBluePrintType.ability_faster_resurrection: return "ability_faster_resurrection";
            case eBluePrintType.ability_kiss_of_death: return "ability_kiss_of_death";
            case eBluePrintType.ability_projectile_expert: return "ability_projectile_expert";
            case eBluePrintType.ability_bladesmith_expert: return "ability_bladesmith_expert";
            case eBluePrintType.ability_animal_trainer: return "ability_animal_trainer";
            case eBluePrintType.ability_martial_art_master: return "ability_martial_art_master";
            case eBluePrintType.ability_elite_fighter: return "ability_elite_fighter";
            case eBluePrintType.ability_infection_expert: return "ability_infection_expert";
            case eBluePrintType.ability_military_tactics: return "ability_military_tactics";
            case eBluePrintType.ability_worlds_best_boss: return "ability_worlds_best_boss";
            case eBluePrintType.ability_trait_modification: return "ability_trait_modification";
            case eBluePrintType.ability_energy_cell_booster: return "ability_energy_cell_booster";
            case eBluePrintType.ability_vip_card: return "ability_vip_card";
            case eBluePrintType.ability_present_of_the_chief: return "ability_present_of_the_chief";
            case eBluePrintType.ability_guidance_of_the_ancients: return "ability_guidance_of_the_ancients";
            case eBluePrintType.ability_spiritual_expert: return "ability_spiritual_expert";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Runs once per item; later calls return at once because of the _Initialized check.
    /// </summary>
    public override void Initialize()
    {
        if (_Initialized)
            return;

        base.Initialize();

        // Rarity is looked up before anything else so that SetPrice, run later by other code, can
        // scale by it.
        SetItemRarity();

        if (_TrailRenderer)
        {
            // Puts the trail on the same sorting layer as the shadow renderers.
            _TrailRenderer.sortingLayerName = "Playfield";
        }

        if (ShadowPrefab)
        {
            // GroundPos is refreshed first so the shadow spawns under the item.
            CalculateGroundPos(transform.position, false);

            // The shadow is parented to the map data, not to the item, so it does not inherit the
            // item's rotation; this class moves it by hand.
            GameObject obj = GameManager._Instance.CreateGameObject(ShadowPrefab, GroundPos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
            Shadow = obj.GetComponent<Entity>();
            Shadow.Initialize();
            foreach (Renderer renderer in Shadow._Renders)
            {
                renderer.sortingLayerName = "Playfield";
            }
        }

        // Items with a stand state start standing with their shadow hidden; SetAnimState applies
        // it at once.
        if (_Animator.HasState(0, _Hash_stand))
        {
            SetAnimState(eAnimState.stand);
        }

        if (_ItemType == eItemType.ui)
        {
            // ui items skip entity collision during throws.
            CollisionWithEntitiesEnabled = false;
        }

        if (_ItemType == eItemType.spell_item)
        {
            // Needs GameManager to be ready, since SpellParameters looks up the spell by id.
            SpellParameters.Initialize();
        }

        if (ProjectilePrefab)
        {
            // The projectile copy is created with no map parent and then attached under this item.
            GameObject obj = GameManager._Instance.CreateGameObject(ProjectilePrefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.nothing, null);

            ProjectileInstance = obj.GetComponent<ItemEntity>();
            ProjectileInstance.transform.parent = transform;
            // Its shadow is hidden and parented under this item too, then the whole copy is
            // deactivated.
            ProjectileInstance.SetShadowVisible(false);
            if (ProjectileInstance.Shadow)
            {
                ProjectileInstance.Shadow.transform.parent = transform;
            }

            ProjectileInstance.gameObject.SetActive(false);
        }

        if (ProjectileSelfDestructTime > 0)
        {
            // Jitters the lifetime by ±10% so a burst of projectiles does not self-destruct on the
            // same frame.
            ProjectileSelfDestructTimer = Time.time + (ProjectileSelfDestructTime * UnityEngine.Random.Range(0.9f, 1.1f));
        }
    }

    public override void DestroyEntity(float time = 0f)
    {
        // Stops repeated destroy requests from reaching the base call twice.
        if (Destroyed)
            return;

        base.DestroyEntity(time);

        int num = 1;
        if (GameManager._Instance.ExecutionTest == true)
            num = 0;
        for (int i = 0; i < num; i++)
        {
            switch (_ItemType)
            {
                case eItemType.shotgun:
                case eItemType.pistol:
                case eItemType.flare_gun:
                case eItemType.shock_gun:
                case eItemType.assault_rifle:
                case eItemType.melee_2handed:
                case eItemType.sword:
                case eItemType.chainsaw:
                case eItemType.crossbow:
                case eItemType.rpg:
                case eItemType.molotov:
                case eItemType.frag_grenade:
                case eItemType.gas_grenade:
                case eItemType.acid_bottle:
                case eItemType.flamethrower:
                    {
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Destroys the objects this item owns and unregisters it from the map's item list.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Shadow != null)
        {
            // The shadow is a separate object under the map data, so it must be destroyed
            // explicitly.
            GameObject.Destroy(Shadow.gameObject);
        }

        if (ProjectileInstance)
        {
            GameObject.Destroy(ProjectileInstance.gameObject);
        }

        if (PetInstance)
        {
            GameObject.Destroy(PetInstance.gameObject);
        }

        if (MapData)
        {
            MapData.GetItems().Remove(this);
        }
    }

    public override void Flip()
    {
        // Shadow facing follows the item so its sprite stays mirrored the same way.
        base.Flip();
        if (Shadow)
        {
            Shadow.Flip();
        }
    }

    public override void SetFacingRight(bool value)
    {
        base.SetFacingRight(value);
        if (Shadow)
        {
            Shadow.SetFacingRight(value);
        }
    }

    public override void ModifyAnimNodeRotation(float x = 0f, float y = 0f, float z = 0f)
    {
        // The shadow receives only the x tilt; its y and z stay zero so it lies flat while the
        // item spins.
        base.ModifyAnimNodeRotation(x, y, z);
        if (Shadow)
        {
            Shadow.ModifyAnimNodeRotation(x, 0, 0);
        }
    }

    protected override void Update()
    {
        // Nothing runs while the game is paused, including the state machine.
        if (Time.timeScale == 0.0f)
        {
            return;
        }

        base.Update();

        // Runs pending transitions and the current state's update before the cooldown and position
        // snapshot below.
        UpdateAnimStateMachine();

        // Spell cooldown only ticks while the item is not in use; the value is clamped at zero, so
        // 0.01 s left with a 0.016 s frame ends at 0.
        if (_ItemType == eItemType.spell_item && !_ItemInUse)
        {
            if (SpellParameters.CoolDownTimer > 0)
            {
                SpellParameters.CoolDownTimer -= Time.deltaTime;
                if (SpellParameters.CoolDownTimer < 0)
                {
                    SpellParameters.CoolDownTimer = 0;
                }
            }
        }

        // Snapshot of the position after this frame's update, kept for code that compares
        // positions across frames.
        Position_After_Update = transform.position;
    }
    #endregion

    #region animator
    /// <summary>
    /// Records a request without running any handler. With a pre_idle state, idle becomes pre_idle
    /// unless the item is already in pre_idle or hit; a request for the running state becomes
    /// repeat.
    /// </summary>
    private void SetAnimStateInternal(eAnimState state)
    {
        _AnimStateNew = state;
        if (_Animator.HasState(0, _Hash_pre_idle))
        {
            if (_AnimStateNew == eAnimState.idle && _AnimState != eAnimState.pre_idle && _AnimState != eAnimState.hit)
            {
                _AnimStateNew = eAnimState.pre_idle;
            }
        }
        if (_AnimStateNew == _AnimState)
        {
            _AnimStateNew = eAnimState.repeat;
        }
    }

    /// <summary>
    /// Requests a state and applies it at once, running the current state's exit before the new
    /// state's enter.
    /// </summary>
    public void SetAnimState(eAnimState state)
    {
        SetAnimStateInternal(state);
        UpdateAnimStateNew(true);
    }

    /// <summary>
    /// Applies a pending request. For repeat, the old state is copied into _AnimStateNew and
    /// _AnimState is set to invalid, so OnAnimStateEnter sees a change and the same state is
    /// entered again.
    /// </summary>
    protected void UpdateAnimStateNew(bool exitAnimState)
    {
        if (_AnimState != _AnimStateNew)
        {
            if (exitAnimState)
            {
                // Called before the new state's enter, so exit handlers can read _AnimStateNew to
                // see which state comes next.
                UpdateAnimState(_AnimState, false, false, true);
            }
            if (_AnimStateNew == eAnimState.repeat)
            {
                _AnimStateNew = _AnimState;
                _AnimState = eAnimState.invalid;
            }
            UpdateAnimState(_AnimStateNew, true, false, false);
        }
    }

    /// <summary>
    /// Three steps per frame: apply any pending request, run the current state's handlers, then
    /// apply any request left pending without calling the old state's exit again. Enter and exit
    /// bodies in step two do nothing unless a request is pending.
    /// </summary>
    protected void UpdateAnimStateMachine()
    {
        UpdateAnimStateNew(true);
        UpdateAnimState(_AnimState, true, true, true);
        UpdateAnimStateNew(false);
    }

    /// <summary>
    /// Dispatches to the handlers of the given state; states without a case, such as invalid and
    /// repeat, do nothing.
    /// </summary>
    private void UpdateAnimState(eAnimState animState, bool enter, bool update, bool exit)
    {
        switch (animState)
        {
            case eAnimState.nothing:
                {
                    if (enter)
                        Enter_nothing();
                    if (update)
                        Update_nothing();
                    if (exit)
                        Exit_nothing();
                    break;
                }
            case eAnimState.stand:
                {
                    if (enter)
                        Enter_stand();
                    if (update)
                        Update_stand();
                    if (exit)
                        Exit_stand();
                    break;
                }
            case eAnimState.on_ground:
                {
                    if (enter)
                        Enter_on_ground();
                    if (update)
                        Update_on_ground();
                    if (exit)
                        Exit_on_ground();
                    break;
                }
            case eAnimState.on_ground_autopick:
                {
                    if (enter)
                        Enter_on_ground_autopick();
                    if (update)
                        Update_on_ground_autopick();
                    if (exit)
                        Exit_on_ground_autopick();
                    break;
                }
            case eAnimState.on_ground_continuous:
                {
                    if (enter)
                        Enter_on_ground_continuous();
                    if (update)
                        Update_on_ground_continuous();
                    if (exit)
                        Exit_on_ground_continuous();
                    break;
                }
            case eAnimState.on_ground_continuous_end:
                {
                    if (enter)
                        Enter_on_ground_continuous_end();
                    if (update)
                        Update_on_ground_continuous_end();
                    if (exit)
                        Exit_on_ground_continuous_end();
                    break;
                }
            case eAnimState.idle:
                {
                    if (enter)
                        Enter_idle();
                    if (update)
                        Update_idle();
                    if (exit)
                        Exit_idle();
                    break;
                }
            case eAnimState.pre_idle:
                {
                    if (enter)
                        Enter_pre_idle();
                    if (update)
                        Update_pre_idle();
                    if (exit)
                        Exit_pre_idle();
                    break;
                }
            case eAnimState.hit:
                {
                    if (enter)
                        Enter_hit();
                    if (update)
                        Update_hit();
                    if (exit)
                        Exit_hit();
                    break;
                }
            case eAnimState.attack:
                {
                    if (enter)
                        Enter_attack();
                    if (update)
                        Update_attack();
                    if (exit)
                        Exit_attack();
                    break;
                }
            case eAnimState.attack_execution:
                {
                    if (enter)
                        Enter_attack_execution();
                    if (update)
                        Update_attack_execution();
                    if (exit)
                        Exit_attack_execution();
                    break;
                }
            case eAnimState.throwing:
                {
                    if (enter)
                        Enter_throwing();
                    if (update)
                        Update_throwing();
                    if (exit)
                        Exit_throwing();
                    break;
                }
            case eAnimState.break_away:
                {
                    if (enter)
                        Enter_break_away();
                    if (update)
                        Update_break_away();
                    if (exit)
                        Exit_break_away();
                    break;
                }
            case eAnimState.landing:
                {
                    if (enter)
                        Enter_landing();
                    if (update)
                        Update_landing();
                    if (exit)
                        Exit_landing();
                    break;
                }
            case eAnimState.broken:
                {
                    if (enter)
                        Enter_broken();
                    if (update)
                        Update_broken();
                    if (exit)
                        Exit_broken();
                    break;
                }
            case eAnimState.used:
                {
                    if (enter)
                        Enter_used();
                    if (update)
                        Update_used();
                    if (exit)
                        Exit_used();
                    break;
                }
            case eAnimState.fall:
                {
                    if (enter)
                        Enter_fall();
                    if (update)
                        Update_fall();
                    if (exit)
                        Exit_fall();
                    break;
                }
            case eAnimState.impact:
                {
                    if (enter)
                        Enter_impact();
                    if (update)
                        Update_impact();
                    if (exit)
                        Exit_impact();
                    break;
                }
            case eAnimState.impact_ground:
                {
                    if (enter)
                        Enter_impact_ground();
                    if (update)
                        Update_impact_ground();
                    if (exit)
                        Exit_impact_ground();
                    break;
                }
            case eAnimState.continuous_damage:
                {
                    if (enter)
                        Enter_continuous_damage();
                    if (update)
                        Update_continuous_damage();
                    if (exit)
                        Exit_continuous_damage();
                    break;
                }
            case eAnimState.throwing_in_curve_up:
                {
                    if (enter)
                        Enter_throwing_in_curve_up();
                    if (update)
                        Update_throwing_in_curve_up();
                    if (exit)
                        Exit_throwing_in_curve_up();
                    break;
                }
            case eAnimState.throwing_in_curve_down:
                {
                    if (enter)
                        Enter_throwing_in_curve_down();
                    if (update)
                        Update_throwing_in_curve_down();
                    if (exit)
                        Exit_throwing_in_curve_down();
                    break;
                }
            case eAnimState.bound_and_roll:
                {
                    if (enter)
                        Enter_bound_and_roll();
                    if (update)
                        Update_bound_and_roll();
                    if (exit)
                        Exit_bound_and_roll();
                    break;
                }
            case eAnimState.self_destruct:
                {
                    if (enter)
                        Enter_self_destruct();
                    if (update)
                        Update_self_destruct();
                    if (exit)
                        Exit_self_destruct();
                    break;
                }
        }
    }

    /// <summary>
    /// Commits a pending transition and returns true once; every Enter_ handler calls it first so
    /// its body runs only on a real change.
    /// </summary>
    protected bool OnAnimStateEnter()
    {
        if (_AnimState != _AnimStateNew)
        {
            _AnimStatePrev = _AnimState;
            _AnimState = _AnimStateNew;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true while a different state is pending, without changing any state; the transition
    /// itself is committed by the next enter.
    /// </summary>
    protected bool OnAnimStateExit()
    {
        if (_AnimState != _AnimStateNew)
        {
            return true;
        }
        return false;
    }

    protected virtual void Enter_nothing()
    {
        if (OnAnimStateEnter())
        {
        }
    }

    protected virtual void Update_nothing()
    {
    }

    protected virtual void Exit_nothing()
    {
        if (OnAnimStateExit())
        {
        }
    }

    /// <summary>
    /// Standing items hide their shadow and play at a random speed between 0.8 and 1.1, so items
    /// placed together do not animate in step.
    /// </summary>
    protected virtual void Enter_stand()
    {
        if (OnAnimStateEnter())
        {
            SetShadowVisible(false);
            SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1.1f));
            AnimatorPlay(_Hash_stand, 0, 0);
            PlayEffect("stand", GetFacingRight());
            // Sorting uses the z position, so items further back draw behind.
            SetSortingOrder(transform.position.z);
        }
    }

    protected virtual void Update_stand()
    {
    }

    /// <summary>
    /// Undoes the stand setup: shows the shadow again and returns to normal speed.
    /// </summary>
    protected virtual void Exit_stand()
    {
        if (OnAnimStateExit())
        {
            SetShadowVisible(true);
            SetAnimatorSpeed(1);
            StopEffect("stand");
        }
    }

    /// <summary>
    /// Resting state after a landing; it turns impact back on for the next throw.
    /// </summary>
    protected virtual void Enter_on_ground()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1.1f));
            AnimatorPlay(_Hash_on_ground, 0, 0);
            PlayEffect("on_ground", GetFacingRight());
            SetSortingOrder(transform.position.z);
            ImpactEnabled = true;
        }
    }

    protected virtual void Update_on_ground()
    {
    }

    protected virtual void Exit_on_ground()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
            StopEffect("on_ground", true);
        }
    }

    /// <summary>
    /// Same setup as on_ground, plus the shadow and a search clock set up to 0.1 s in the past so
    /// items created together spread their first searches.
    /// </summary>
    protected virtual void Enter_on_ground_autopick()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1.1f));
            AnimatorPlay(_Hash_on_ground, 0, 0);
            PlayEffect("on_ground", GetFacingRight());
            SetSortingOrder(transform.position.z);
            ImpactEnabled = true;

            SetShadowVisible(true);
            CalculateGroundPos(transform.position, false);
            if (Shadow)
            {
                Shadow.transform.position = GroundPos;
            }

            AutoPickPlayerClosestFindTime = Time.time - UnityEngine.Random.Range(0f, 0.1f);
        }
    }

    /// <summary>
    /// Every 0.1 s, searches for the nearest grounded player within 2 units for a healing cross or
    /// 6 units otherwise; once one is found, the item moves toward that player and applies its
    /// reward when the move ends.
    /// </summary>
    protected virtual void Update_on_ground_autopick()
    {
        if (AutoPickPlayer == null)
        {
            if (AutoPickPlayerClosestFindTime + 0.1f < Time.time)
            {
                AutoPickPlayerClosestFindTime = Time.time;
                AutoPickPlayer = FindClosestPlayerOnGround(_ItemType == eItemType.healing_cross ? 2.0f : 6.0f);
                AutoPickPlayerMatchStarted = false;
                AutoPickAlmostFinished = false;
            }
        }

        if (AutoPickPlayer != null)
        {
            if (AutoPickAlmostFinished == true)
            {
                // After the reward, the item is pinned at half the player's height and 0.05 in z
                // in front of them while it fades out.
                transform.position = AutoPickPlayer.transform.position + (_ItemType == eItemType.healing_cross ? new Vector3(0, (0.5f * AutoPickPlayer._Height), 0.05f) : new Vector3(0, (0.5f * AutoPickPlayer._Height), 0.05f));
            }
            else
            {
                if (AutoPickPlayerMatchStarted == false)
                {
                    AutoPickPlayerMatchStarted = true;
                    // Starts the move toward the player's mid-height point, with 0.4 for healing
                    // crosses and 0.5 for the others as the third argument.
                    MatchTargetEntity(AutoPickPlayer, (_ItemType == eItemType.healing_cross ? new Vector3(0, (0.5f * AutoPickPlayer._Height), 0.05f) : new Vector3(0, (0.5f * AutoPickPlayer._Height), 0.05f)), (_ItemType == eItemType.healing_cross ? 0.4f : 0.5f), false, false, true);
                }

                if (AutoPickPlayerMatchStarted == true)
                {
                    // MatchTime reading 0 is taken as the end of the move; the reward is applied
                    // once, because AutoPickAlmostFinished switches to the pinned branch
                    // afterwards.
                    if (MatchTime == 0.0f)
                    {
                        if (_ItemType == eItemType.money)
                        {
                            // Money rewards every player on the map: players with the golden apple
                            // passive heal 5 if alive instead of receiving 1 badge money.
                            foreach (PlayerEntity player in MapData._Players)
                            {
                                if (player.HasPassiveItem(ePassiveType.golden_apple))
                                {
                                    if (player._CurrentHP > 0)
                                    {
                                        player.Heal(5);
                                    }
                                }
                                else
                                {
                                    player.AddBadgeMoney(1);
                                }
                            }
                            SoundManager._Instance.PlaySfx(AutoPickPlayer.gameObject, SoundManager.eSfxCategory.other, "pick_up_coin");
                        }
                        else if (_ItemType == eItemType.energy_cell)
                        {
                            // Energy cells raise the mission counter once and give each player one
                            // cell.
                            GameManager._Instance.SinceMissionStart_EnergyCellsPerPlayer += 1;
                            foreach (PlayerEntity player in MapData._Players)
                            {
                                player.AddEnergyCell(1);
                            }
                            SoundManager._Instance.PlaySfx(AutoPickPlayer.gameObject, SoundManager.eSfxCategory.other, "pick_up_cell");
                        }
                        else if (_ItemType == eItemType.healing_cross)
                        {
                            PlayEffect("heal_pickup", GetFacingRight(), true);
                            SoundManager._Instance.PlaySfx(AutoPickPlayer.gameObject, SoundManager.eSfxCategory.other, "pick_up_heal");
                            // A healing cross heals every living player by 20, not only the one it
                            // moved to.
                            foreach (PlayerEntity player in MapData._Players)
                            {
                                if (player._CurrentHP > 0)
                                {
                                    player.Heal(20);
                                }
                            }
                        }

                        AutoPickAlmostFinished = true;
                        FadeOut(0.2f);
                        if (Shadow)
                        {
                            Shadow.FadeOut(0.2f);
                        }

                        // The entity is destroyed one second later, after the 0.2 s fade has
                        // finished.
                        DestroyEntity(1);
                    }
                }
            }

            // The shadow follows the moving item along the ground.
            CalculateGroundPos(transform.position, false);
            if (Shadow)
            {
                Shadow.transform.position = GroundPos;
            }
        }
    }

    protected virtual void Exit_on_ground_autopick()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
            StopEffect("on_ground");
        }
    }

    /// <summary>
    /// Continuous ground objects play at a random speed between 0.7 and 1.3 and start their tick
    /// clock one period in the past, so the first tick fires on the first update.
    /// </summary>
    protected virtual void Enter_on_ground_continuous()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(UnityEngine.Random.Range(0.7f, 1.3f));
            AnimatorPlay(_Hash_on_ground_continuous, 0, 0);
            PlayEffect("on_ground", GetFacingRight());
            SetSortingOrder(transform.position.z);
            ImpactEnabled = true;
            AnimStateStartTime = Time.time;

            ContinuousOnGroundTime = Time.time - Constants.ContinuousOnGroundTimePeriod;

            if (_ItemType == eItemType.spell_music_box_item)
            {
                SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "music_box", false, false, false);
            }
        }
    }

    /// <summary>
    /// Ticks only while the animator is actually in the continuous clip. A music box applies a
    /// dance buff every period to enemies and players outside the owner's team within range and
    /// ends itself after 13 s; other items destroy themselves after
    /// Constants.ContinuousOnGroundTimeFull.
    /// </summary>
    protected virtual void Update_on_ground_continuous()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;

        if (_ItemType == eItemType.spell_music_box_item)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_on_ground_continuous)
            {
                if (Time.time - ContinuousOnGroundTime >= Constants.ContinuousOnGroundTimePeriod)
                {
                    ContinuousOnGroundTime = Time.time;

                    DamageableEntity.BuffProperty buffP = new DamageableEntity.BuffProperty();
                    buffP.Clear();
                    buffP.BuffType = DamageableEntity.eBuffType.dance;
                    buffP.BuffFullSec = 1.2f;
                    buffP.BuffPeriodSec = 0;
                    // The buff is credited to the team leader when it is a DamageableEntity,
                    // otherwise to nobody.
                    buffP.EntityWhoAddedBuff = GetTeamLeaderEntity() is DamageableEntity ? GetTeamLeaderEntity() as DamageableEntity : null;
                    buffP.StartTimeFull = Time.time;
                    buffP.StartTimePeriod = Time.time;
                    buffP.Singleton = true;

                    for (int i = 0; i < MapData.GetDamageableEntities().Count; i++)
                    {
                        DamageableEntity damageableEntity = MapData.GetDamageableEntities()[i];
                        if (damageableEntity is EnemyEntity || damageableEntity is PlayerEntity)
                        {
                            // Enemies that refuse buffs are skipped.
                            if (damageableEntity is EnemyEntity && !(damageableEntity as EnemyEntity).IsAddBuffEnabled())
                                continue;

                            if (AreWeInSameTeam(damageableEntity))
                                continue;

                            // Targets must be within 0.7 × DamageAreaRadius vertically; with
                            // radius 2 that is less than 1.4 units.
                            if (Mathf.Abs(damageableEntity.transform.position.y - transform.position.y) >= 0.7f * DamageAreaRadius)
                                continue;

                            // Horizontal distance uses the target's nearest x edge and its z,
                            // checked against the radius squared.
                            DiffVector2.x = damageableEntity.GetNearestX(transform.position.x) - transform.position.x;
                            DiffVector2.y = damageableEntity.transform.position.z - transform.position.z;

                            if (DiffVector2.sqrMagnitude < DamageAreaRadius * DamageAreaRadius)
                            {
                                damageableEntity.StartBuff(buffP);
                            }
                        }
                    }
                }

                if (Time.time - AnimStateStartTime > 13)
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "music_box_end");

                    // The end state plays its clip once and then destroys the item.
                    SetAnimState(eAnimState.on_ground_continuous_end);
                }
            }
        }
        else
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_on_ground_continuous)
            {
                if (Time.time - AnimStateStartTime > Constants.ContinuousOnGroundTimeFull)
                {
                    // Moving to nothing first stops all handlers while the entity waits two
                    // seconds to be destroyed.
                    SetAnimState(eAnimState.nothing);
                    DestroyEntity(2);
                }
            }
        }
    }

    protected virtual void Exit_on_ground_continuous()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
            StopEffect("on_ground");
        }
    }

    /// <summary>
    /// Plays the closing clip at a random speed; Update_on_ground_continuous_end destroys the item
    /// when it finishes.
    /// </summary>
    protected virtual void Enter_on_ground_continuous_end()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1.1f));
            AnimatorPlay(_Hash_on_ground_continuous_end, 0, 0);
        }
    }

    protected virtual void Update_on_ground_continuous_end()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_on_ground_continuous_end)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                SetAnimState(eAnimState.nothing);
                DestroyEntity(2);
            }
        }
    }

    protected virtual void Exit_on_ground_continuous_end()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
        }
    }

    /// <summary>
    /// Crossbow items play no idle effect when their rounded use count is zero.
    /// </summary>
    protected virtual void Enter_idle()
    {
        if (OnAnimStateEnter())
        {
            AnimatorPlay(_Hash_idle, 0, 0);

            if (_ItemType == eItemType.crossbow && (int)(NumUseBeforeBreak + 0.5f) == 0)
            {
            }
            else
            {
                PlayEffect("idle", GetFacingRight());
            }
        }
    }

    protected virtual void Update_idle()
    {
    }

    /// <summary>
    /// When leaving for impact or impact_ground, StopEffect is told so through its second argument.
    /// </summary>
    protected virtual void Exit_idle()
    {
        if (OnAnimStateExit())
        {
            bool animPlayBecuaseOfImpact = false;

            if (_AnimStateNew == eAnimState.impact || _AnimStateNew == eAnimState.impact_ground)
            {
                animPlayBecuaseOfImpact = true;
            }

            StopEffect("idle", animPlayBecuaseOfImpact);
        }
    }

    /// <summary>
    /// Transition clip played before idle; SetAnimStateInternal inserts it when a prefab has a
    /// pre_idle state.
    /// </summary>
    protected virtual void Enter_pre_idle()
    {
        if (OnAnimStateEnter())
        {
            AnimatorPlay(_Hash_pre_idle, 0, 0);
        }
    }

    /// <summary>
    /// Once the clip has played through, requests idle; since the item is in pre_idle, no second
    /// pre_idle is inserted.
    /// </summary>
    protected virtual void Update_pre_idle()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_pre_idle)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                SetAnimState(eAnimState.idle);
            }
        }
    }

    protected virtual void Exit_pre_idle()
    {
        if (OnAnimStateExit())
        {
        }
    }

    /// <summary>
    /// The fire sword keeps its idle effect running during the hit clip; Exit_hit stops it.
    /// </summary>
    protected virtual void Enter_hit()
    {
        if (OnAnimStateEnter())
        {
            AnimatorPlay(_Hash_hit, 0, 0);

            switch (BluePrintType)
            {
                case eBluePrintType.sword_fire:
                    {
                        PlayEffect("idle", GetFacingRight());
                        break;
                    }
            }
        }
        else
        {
        }
    }

    protected virtual void Update_hit()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;

        // Returns to idle when the hit clip finishes, through pre_idle if the prefab has one.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_hit)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                SetAnimState(eAnimState.idle);
            }
        }
    }

    protected virtual void Exit_hit()
    {
        if (OnAnimStateExit())
        {
            switch (BluePrintType)
            {
                case eBluePrintType.sword_fire:
                    {
                        StopEffect("idle", false);
                        break;
                    }
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// _AnimatorPlayTime lets StartWeaponAttackAnim start the clip part way through.
    /// </summary>
    protected virtual void Enter_attack()
    {
        if (OnAnimStateEnter())
        {
            AnimatorPlay(_Hash_attack, 0, _AnimatorPlayTime);

            // The crossbow shows its reload by the rounded use count: 2, 3 or 4 uses select
            // Sprites[uses - 2] from the first sprite set on the child named "gun", so 3 uses
            // selects Sprites[1]; at one use the child "arrow" loses its sprite.
            if (_ItemType == eItemType.crossbow)
            {
                StopEffect("idle", true);

                if ((int)(NumUseBeforeBreak + 0.5f) == 2 || (int)(NumUseBeforeBreak + 0.5f) == 3 || (int)(NumUseBeforeBreak + 0.5f) == 4)
                {
                    Transform[] tfs = transform.GetComponentsInChildren<Transform>(true);
                    foreach (Transform tf in tfs)
                    {
                        if (tf.gameObject.name == "gun")
                        {
                            tf.GetComponent<SpriteRenderer>().sprite = _ChangeSprites[0].Sprites[(int)(NumUseBeforeBreak + 0.5f) - 2];
                            break;
                        }
                    }
                }

                if ((int)(NumUseBeforeBreak + 0.5f) == 1)
                {
                    Transform[] tfs = transform.GetComponentsInChildren<Transform>(true);
                    foreach (Transform tf in tfs)
                    {
                        if (tf.gameObject.name == "arrow")
                        {
                            tf.GetComponent<SpriteRenderer>().sprite = null;
                            break;
                        }
                    }
                }
            }
        }
    }

    protected virtual void Update_attack()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;

        // Returns to idle, through pre_idle when present, once the attack clip has played through.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_attack)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                SetAnimState(eAnimState.idle);
            }
        }
    }

    protected virtual void Exit_attack()
    {
        if (OnAnimStateExit())
        {
        }
    }

    /// <summary>
    /// Execution attacks reuse the attack clip from its start and return to idle when it ends.
    /// </summary>
    protected virtual void Enter_attack_execution()
    {
        if (OnAnimStateEnter())
        {
            AnimatorPlay(_Hash_attack, 0, 0);
        }
    }

    protected virtual void Update_attack_execution()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_attack)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                SetAnimState(eAnimState.idle);
            }
        }
    }

    protected virtual void Exit_attack_execution()
    {
        if (OnAnimStateExit())
        {
        }
    }

    /// <summary>
    /// Items without a throwing clip show their idle clip in flight.
    /// </summary>
    protected virtual void Enter_throwing()
    {
        if (OnAnimStateEnter())
        {
            PlayEffect("throwing", GetFacingRight());
            if (_Animator.HasState(0, _Hash_throwing))
            {
                AnimatorPlay(_Hash_throwing, 0, 0);
            }
            else
            {
                AnimatorPlay(_Hash_idle, 0, 0);
            }
        }
    }

    protected virtual void Update_throwing()
    {
    }

    protected virtual void Exit_throwing()
    {
        if (OnAnimStateExit())
        {
            bool animPlayBecuaseOfImpact = false;

            if (_AnimStateNew == eAnimState.impact || _AnimStateNew == eAnimState.impact_ground)
            {
                animPlayBecuaseOfImpact = true;
            }

            StopEffect("throwing", animPlayBecuaseOfImpact);
        }
    }

    /// <summary>
    /// Plays the throwing effect with the hit clip; nothing in this handler moves the item.
    /// </summary>
    protected virtual void Enter_break_away()
    {
        if (OnAnimStateEnter())
        {
            PlayEffect("throwing", GetFacingRight());
            AnimatorPlay(_Hash_hit, 0, 0);
        }
    }

    protected virtual void Update_break_away()
    {
    }

    protected virtual void Exit_break_away()
    {
        if (OnAnimStateExit())
        {
            StopEffect("throwing");
        }
    }

    /// <summary>
    /// Flight is run by the ThrowingGravity coroutine, not by the state machine, so the caller sets
    /// the visible state.
    /// </summary>
    public void StartThrow(DamageableEntity.ThrowParameters p)
    {
        StartThrowCommon(p);
        StartCoroutine(ThrowingGravity());
    }

    /// <summary>
    /// Shared setup for both throw paths: thrower and team, target height, direction, velocity,
    /// spin and the reference line used for impact detection.
    /// </summary>
    public void StartThrowCommon(DamageableEntity.ThrowParameters p)
    {
        EntityLastThrowCollision = null;
        EntityWhoThrown = p.entityWhoThrown;
        if (EntityWhoThrown != null)
        {
            // The item takes the thrower's team leader so team checks skip allies.
            SetTeamLeaderEntity(EntityWhoThrown.GetTeamLeaderEntity());
        }
        DoDamageWhenThrown = p.doDamageWhenThrown;

        CalculateGroundPos(transform.position, false);
        CalculateThrowingTargetPosY();

        ThrowingRight = p.throwingRight;

        switch (_ItemType)
        {
            case eItemType.projectile_turret_machinegun:
                {
                    // For the machinegun turret projectile the tilt is the z angle, negated when
                    // flying right.
                    ThrowingDeltaDirectionXY = ThrowingRight ? -1 * p.directionZ : p.directionZ;
                    break;
                }
            default:
                {
                    ThrowingDeltaDirectionXY = p.directionXY;
                    break;
                }
        }

        // With no z angle the velocity is split in the xy plane: force 10 at 30° thrown right
        // gives x 8.66 and y 5, and z stays 0 because sin(0) is 0.
        if (p.directionZ == 0.0f)
        {
            float radian = p.directionXY * Mathf.Deg2Rad;
            ThrowingDeltaXPerSec = p.force * Mathf.Cos(radian) * (ThrowingRight ? 1 : -1);
            ThrowingDeltaYPerSec = p.force * Mathf.Sin(radian);

            float radian1 = p.directionZ * Mathf.Deg2Rad;
            ThrowingDeltaZPerSec = p.force * Mathf.Sin(radian1);
        }
        else
        {
            // With a z angle, the xy direction is rotated about the up axis by that angle and then
            // scaled, so x speed shrinks as z speed grows.
            float radian = p.directionXY * Mathf.Deg2Rad;
            Vector3 vec = new Vector3(Mathf.Cos(radian) * (ThrowingRight ? 1 : -1), Mathf.Sin(radian), 0);
            Vector3 vec2 = Quaternion.AngleAxis(p.directionZ, Vector3.up) * vec;
            vec2 *= p.force;
            ThrowingDeltaXPerSec = vec2.x;
            ThrowingDeltaYPerSec = vec2.y;
            ThrowingDeltaZPerSec = vec2.z;
        }

        ThrowingStartTime = Time.time;

        if (p.randomRotation)
        {
            // Random spin: Random.Range with ints returns 2 to 6, times 120, with a random sign,
            // so between 240 and 720 degrees per second either way.
            ThrowingRotation = UnityEngine.Random.Range(2, 7) * 120 * (UnityEngine.Random.value < 0.5f ? -1 : 1);
        }
        else
        {
            ThrowingRotation = p.rotation;
            // Rolling items do not spin; they face their own side, are tilted by the camera angle,
            // and play roll or roll_back depending on whether the throw goes the way they face.
            if (HasRollAnim)
            {
                ThrowingRotation = 0;
                transform.localRotation = Quaternion.identity;
                transform.rotation = Quaternion.Euler(0, GetFacingRight() ? 0 : 180, 0);
                ModifyAnimNodeRotation((GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, 0.0f, 0.0f);

                if (GetFacingRight() == ThrowingRight)
                {
                    AnimatorPlay(_Hash_roll, 0, 0);
                }
                else
                {
                    AnimatorPlay(_Hash_roll_back, 0, 0);
                }
            }
        }

        // The launch direction is taken from the velocity in xz and normalised; with no horizontal
        // speed the vector stays zero.
        StartThrowVectorInXZNormalized.x = ThrowingDeltaXPerSec;
        StartThrowVectorInXZNormalized.z = ThrowingDeltaZPerSec;
        StartThrowVectorInXZNormalized.Normalize();

        // Both positions start equal, so UpdateCollisionDuringThrowing skips damage until the item
        // has moved.
        StartThrowPosWithoutY = transform.position;
        StartThrowPosWithoutY.y = 0;
        PositionPosWithoutY = transform.position;
        PositionPosWithoutY.y = 0;
        LastDistanceFromStartThrow = 0;
        LastDistanceFromStartThrowPrev = 0;
        LastDistanceFromStartThrowPrevPrev = 0;

        SetShadowVisible(true);
    }

    /// <summary>
    /// Moves a thrown item each frame until it drops to ThrowingTargetPosY, then
    /// FinishThrowingGravity settles it. Impact, broken and self-destruct leave the coroutine early
    /// with yield break, after requesting the next state.
    /// </summary>
    IEnumerator ThrowingGravity()
    {
        while (transform.position.y > ThrowingTargetPosY)
        {
            // Waits through pauses without moving or counting collisions.
            while (Time.timeScale == 0.0f)
            {
                yield return null;
            }

            CalculateGroundPos(transform.position, false);
            if (Shadow)
            {
                Shadow.transform.position = GroundPos;
            }
            // The target height follows the ground under the item, so flying over a ledge changes
            // where the throw ends.
            CalculateThrowingTargetPosY();

            if (transform.position.y <= ThrowingTargetPosY)
            {
                break;
            }

            if (CollisionWithEntitiesEnabled)
            {
                UpdateCollisionDuringThrowing();
            }

            // The timer is only checked while flying; items already on the ground do not
            // self-destruct.
            if (ProjectileSelfDestructTimer > 0)
            {
                if (ProjectileSelfDestructTimer < Time.time)
                {
                    SetSortingOrder(transform.position.z);
                    SetAnimState(eAnimState.self_destruct);
                    yield break;
                }
            }

            // An item with no uses left ends its flight at once: in impact if it has one and
            // impact is on, otherwise broken if it has that state.
            if (NumUseBeforeBreak <= 0)
            {
                if (_Animator.HasState(0, _Hash_impact))
                {
                    if (ImpactEnabled)
                    {
                        SetSortingOrder(transform.position.z);
                        SetAnimState(eAnimState.impact);
                        yield break;
                    }
                }
                if (HasBrokenState())
                {
                    transform.localRotation = Quaternion.identity;
                    SetSortingOrder(transform.position.z);
                    transform.rotation = Quaternion.Euler(0, ThrowingRight ? 0 : 180, 0);
                    ModifyAnimNodeRotation((ThrowingRight ? 1 : -1) * Constants.AnimRotationX, 0.0f, 0.0f);
                    SetAnimState(eAnimState.broken);
                    yield break;
                }
            }

            float x = transform.position.x + ThrowingDeltaXPerSec * Time.deltaTime;
            // The gravity term grows with elapsed time, so vertical speed falls linearly and the
            // path is a parabola.
            float y = transform.position.y + ThrowingDeltaYPerSec * Time.deltaTime - ItemGravity * (Time.time - ThrowingStartTime) * Time.deltaTime;
            float z = transform.position.z + ThrowingDeltaZPerSec * Time.deltaTime;

            if (GuidedProjectile)
            {
                // Steering only starts after 3 units of x travel, so the projectile leaves the
                // weapon straight.
                if (Mathf.Abs(StartThrowPosWithoutY.x - transform.position.x) > 3.0f)
                {
                    CalculateGuidedProjectileDeltaZ();
                    z = z + GuidedProjectileDeltaZ;
                }
            }

            _NextPlannedPos.Set(x, y, z);

            bool blockedPos = false;
            // IsBlockOrHigh also moves GroundPos to the destination's ground; the next loop pass
            // recalculates it at the item's position.
            if (IsBlockOrHigh(transform.position, _NextPlannedPos, IsGroundUnit()))
            {
                if (BornAndMoveOnBlockMapEnabled)
                {
                    blockedPos = true;
                }
                else if (DestroyAfterBlockMapReached)
                {
                    // Records where the item first touched a block; flight continues until it is
                    // the maximum distance away from here.
                    if (DestroyAfterBlockMapReachedPosition == Vector3.zero)
                    {
                        DestroyAfterBlockMapReachedPosition = transform.position;
                    }
                    DiffVector2.x = DestroyAfterBlockMapReachedPosition.x - transform.position.x;
                    DiffVector2.y = DestroyAfterBlockMapReachedPosition.z - transform.position.z;
                    if (DiffVector2.sqrMagnitude >= DestroyAfterBlockMapReachedMaxDistance * DestroyAfterBlockMapReachedMaxDistance)
                    {
                        blockedPos = true;
                    }
                    else
                    {
                        blockedPos = false;
                    }
                }
                else
                {
                    // try to fix target pos
                    bool fixPosClock = false;
                    bool TryLeft = true;
                    Vector3 deltaPosxz = Vector3.zero;
                    deltaPosxz.x = _NextPlannedPos.x - transform.position.x;
                    deltaPosxz.z = _NextPlannedPos.z - transform.position.z;

                    Vector3 deltaPosxzNew = Vector3.zero;

                    // Tries sideways alternatives in the xz plane in the order +10, -10, +20, -20,
                    // +30, -30 degrees, keeping the same step length; the first free one is used.
                    for (int angle = 10; angle <= 30; )
                    {
                        deltaPosxzNew = Quaternion.Euler(0, (TryLeft ? 1 : -1) * angle, 0) * deltaPosxz;
                        _NextPlannedPos.x = transform.position.x + deltaPosxzNew.x;
                        _NextPlannedPos.z = transform.position.z + deltaPosxzNew.z;

                        if (!IsBlockOrHigh(transform.position, _NextPlannedPos, IsGroundUnit()))
                        {
                            fixPosClock = true;
                            break;
                        }

                        TryLeft = !TryLeft;

                        if (TryLeft)
                        {
                            angle += 10;
                        }
                    }

                    // If none is free the item keeps its x and z for this frame but still moves
                    // vertically, and the step counts as blocked.
                    if (fixPosClock == false)
                    {
                        blockedPos = true;
                        _NextPlannedPos.x = transform.position.x;
                        _NextPlannedPos.z = transform.position.z;
                    }
                }
            }

            // Sorting order is updated only when the z position changes.
            if (Mathf.Abs(_NextPlannedPos.z - transform.position.z) > 0.0f)
            {
                SetSortingOrder(_NextPlannedPos.z);
            }

            // The first free step ends the spawn-in-block allowance for good.
            if (blockedPos == false)
            {
                BornAndMoveOnBlockMapEnabled = false;
            }

            // While the allowance holds, blocked steps do not count as impacts.
            if (BornAndMoveOnBlockMapEnabled)
            {
                blockedPos = false;
            }

            switch (_ItemType)
            {
                case eItemType.projectile_turret_machinegun:
                    {
                        break;
                    }
                default:
                    {
                        // The flight angle is taken from the actual step using the absolute x
                        // distance, so it is the same whichever way the item flies: a step of 0.1
                        // in x and -0.1 in y gives -45°.
                        ThrowingDeltaDirectionXY = Mathf.Rad2Deg * Mathf.Atan2(_NextPlannedPos.y - transform.position.y, Mathf.Abs(_NextPlannedPos.x - transform.position.x));
                        break;
                    }
            }

            transform.position = _NextPlannedPos;

            PositionPosWithoutY = transform.position;
            PositionPosWithoutY.y = 0;
            // Projects the flattened position onto the launch line, so distanceFromStartThrow is
            // progress along the line and distanceOfProjected is sideways drift.
            PositionPosWithoutYProjected = StartThrowPosWithoutY + Vector3.Project(PositionPosWithoutY - StartThrowPosWithoutY, StartThrowVectorInXZNormalized);

            float distanceFromStartThrow = Vector3.Distance(StartThrowPosWithoutY, PositionPosWithoutYProjected);
            float distanceOfProjected = Vector3.Distance(PositionPosWithoutY, PositionPosWithoutYProjected);

            if (GuidedProjectile)
            {
                // Guided projectiles leave the line on purpose, so their drift is ignored.
                distanceOfProjected = 0.0f;
            }

            // Impact is tested only once the item has made progress along the line or was blocked.
            if (blockedPos || distanceFromStartThrow > 0)
            {
                bool impact = blockedPos;
                // Impact if the item drifted more than 0.1 sideways, or if its progress equals, or
                // differs by less than 0.01 × deltaTime from, the progress two frames ago, which
                // means it has stopped moving forward.
                if (distanceOfProjected > 0.1f)
                {
                    impact = true;
                }
                else if (Mathf.Approximately(LastDistanceFromStartThrowPrevPrev, distanceFromStartThrow))
                {
                    impact = true;
                }
                else if (Mathf.Abs(LastDistanceFromStartThrowPrevPrev - distanceFromStartThrow) < (0.01f * Time.deltaTime))
                {
                    impact = true;
                }

                // Items without an impact clip or with impact off keep flying until they reach the
                // target height.
                if (impact)
                {
                    if (_Animator.HasState(0, _Hash_impact))
                    {
                        if (ImpactEnabled)
                        {
                            SetSortingOrder(transform.position.z);
                            SetAnimState(eAnimState.impact);
                            yield break;
                        }
                    }
                }
            }

            // Shifts the progress history so the next frame can compare with two frames back.
            LastDistanceFromStartThrowPrevPrev = LastDistanceFromStartThrowPrev;
            LastDistanceFromStartThrowPrev = LastDistanceFromStartThrow;
            LastDistanceFromStartThrow = distanceFromStartThrow;

            ThrowingGravityRotate();
            yield return null;
        }

        FinishThrowingGravity();
    }

    /// <summary>
    /// Sets the visual rotation after each flight step: projectiles tilt to their flight angle, the
    /// machinegun turret projectile tilts on its node with x fixed at 0, ui and spell objects keep
    /// their rotation, and the rest spin by ThrowingRotation.
    /// </summary>
    private void ThrowingGravityRotate()
    {
        switch (_ItemType)
        {
            case eItemType.projectile_turret_flare:
            case eItemType.projectile_turret_emp:
            case eItemType.projectile_turret_ice:
            case eItemType.projectile_smoke_bullet:
            case eItemType.projectile_acid_rocket:
            case eItemType.projectile_emp_rocket:
            case eItemType.projectile_meteor:
            case eItemType.projectile_pistol:
            case eItemType.projectile_assault_rifle:
            case eItemType.projectile_flare:
            case eItemType.projectile_ice:
            case eItemType.projectile_bee_acid:
            case eItemType.projectile_special_object:
            case eItemType.projectile_special_object_area_effect_on_impact:
            case eItemType.projectile_boom:
            case eItemType.projectile_boom_dot:
            case eItemType.projectile_fire_arrow:
                {
                    if (_AnimNode != null)
                    {
                        Quaternion quat = _AnimNode.transform.rotation;
                        // Keeps the node's x and y angles and sets z to the flight angle in
                        // degrees.
                        ModifyAnimNodeRotation(quat.eulerAngles.x, quat.eulerAngles.y, ThrowingDeltaDirectionXY);
                    }
                    else
                    {
                        Quaternion quat = transform.rotation;
                        // The current Euler x and y angles are kept; only the z tilt is replaced.
                        transform.localRotation = Quaternion.Euler(quat.eulerAngles.x, quat.eulerAngles.y, ThrowingDeltaDirectionXY);
                    }
                    break;
                }
            case eItemType.projectile_turret_machinegun:
                {
                    ModifyAnimNodeRotation(0.0f, _AnimNode.transform.rotation.eulerAngles.y, ThrowingDeltaDirectionXY);
                    break;
                }
            case eItemType.ui:
            case eItemType.spell_chest_item:
            case eItemType.spell_trap_item:
            case eItemType.spell_oil_barrel_item:
            case eItemType.spell_music_box_item:
                break;
            default:
                {
                    // Spin is degrees per second times the frame time: 480 at 60 fps turns 8
                    // degrees per frame.
                    if (ThrowingRotation != 0)
                    {
                        if (_AnimNode != null)
                        {
                            _AnimNode.transform.Rotate(Vector3.forward, ThrowingRotation * Time.deltaTime);
                        }
                        else
                        {
                            transform.Rotate(Vector3.forward, ThrowingRotation * Time.deltaTime);
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Called when a throw reaches its target height: clears rotation, snaps to that height, moves
    /// the shadow and picks the follow-up state.
    /// </summary>
    private void FinishThrowingGravity()
    {
        transform.localRotation = Quaternion.identity;
        SetSortingOrder(transform.position.z);
        transform.position = new Vector3(transform.position.x, ThrowingTargetPosY, transform.position.z);
        CalculateGroundPos(transform.position, false);
        if (Shadow)
        {
            Shadow.transform.position = GroundPos;
        }

        // Rolling items bound and roll on the ground before resting.
        if (HasBoundAnim)
        {
            transform.rotation = Quaternion.Euler(0, GetFacingRight() ? 0 : 180, 0);
            ModifyAnimNodeRotation((GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, 0.0f, 0.0f);

            SetAnimState(eAnimState.bound_and_roll);
        }
        else if (_Animator.HasState(0, _Hash_impact_ground) && ImpactEnabled)
        {
            SetAnimState(eAnimState.impact_ground);
        }
        else
        {
            transform.rotation = Quaternion.Euler(0, GetFacingRight() ? 0 : 180, 0);
            ModifyAnimNodeRotation((GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, 0.0f, 0.0f);

            // Items with uses left land and can be picked up again; weapons that are not pickable
            // stay marked in use.
            if (NumUseBeforeBreak > 0)
            {
                if ((IsWeaponItem() && _PickableItem) || !IsWeaponItem())
                {
                    SetItemInUse(false);
                }
                SetAnimState(eAnimState.landing);
            }
            else
            {
                // Items with no uses left leave a dust puff, fade over 0.5 s and are destroyed
                // three seconds later.
                PlayEffect("landing_dust", GetFacingRight(), true);
                FadeOut(0.5f);
                DestroyEntity(3);
                if (Shadow)
                {
                    Shadow.FadeOut(0.5f);
                }

                SetAnimState(eAnimState.nothing);
            }
        }
    }

    /// <summary>
    /// Checks the thrown item against every damageable entity on the map and handles at most one
    /// hit per frame: damage, use count and a bounce back along the launch line unless piercing.
    /// </summary>
    private void UpdateCollisionDuringThrowing()
    {
        // Nothing collides once the game is lost.
        if (GameManager._Instance.Lost)
            return;

        Vector3 pos = transform.position;

        for (int i = 0; i < MapData.GetDamageableEntities().Count; i++)
        {
            DamageableEntity other = MapData.GetDamageableEntities()[i];

            if (other == EntityWhoThrown)
                continue;

            if (other == this)
                continue;

            if (AreWeInSameTeam(other))
                continue;

            if (!other.IsDamageable(EntityWhoThrown))
                continue;

            if (other == EntityLastThrowCollision)
                continue;

            // The z window depends on whether a player threw the item.
            float distZ = EntityWhoThrown is PlayerEntity ? Constants._PlayerInteractionDistanceZ : Constants._EntityInteractionDistanceZ;

            if (Mathf.Abs(other.transform.position.z - transform.position.z) < distZ)
            {
                // Vertical overlap: the item spans from y - d/2 to y + d/2 and the target from its
                // feet to its height; with no overlap the target is skipped.
                if (transform.position.y - (0.5f * _Diameter) > other.transform.position.y + other._Height)
                    continue;

                if (transform.position.y + (0.5f * _Diameter) < other.transform.position.y)
                    continue;

                // The x window is half the target's width, plus half the item's diameter when
                // moving mostly along z, plus 0.2 for entities that block everything; width 1,
                // diameter 0.4, moving along z gives 0.7.
                float limit = 0.5f * other._Width;
                if (Mathf.Abs(ThrowingDeltaZPerSec) > Mathf.Abs(ThrowingDeltaXPerSec))
                {
                    limit = limit + (0.5f * _Diameter);
                }
                if (other.BlockMapCategory == MapData.eBlockMapCategory.block_for_all)
                {
                    limit = limit + 0.2f;
                }

                float delta = Mathf.Abs(other.transform.position.x - pos.x);

                if (delta < limit)
                {
                    // Recorded even when no damage follows, so the same entity is not hit again on
                    // the next frame.
                    EntityLastThrowCollision = other;

                    // An item that has not moved horizontally since the throw started neither
                    // damages nor bounces.
                    if (StartThrowPosWithoutY == PositionPosWithoutY)
                        continue;

                    if (DoDamageWhenThrown)
                    {
                        // The item hits the target's back when both face the same way, for example
                        // flying right into a target facing right.
                        bool opponentOnBackSide = false;
                        if (ThrowingRight)
                        {
                            if (other.GetFacingRight())
                            {
                                opponentOnBackSide = true;
                            }
                        }
                        else
                        {
                            if (!other.GetFacingRight())
                            {
                                opponentOnBackSide = true;
                            }
                        }

                        SetDoDamageParametersDuringCollision();

                        // A piercing hit uses one pierce, damages directly only when there is no
                        // area damage or the target is in the air, plays an effect and keeps
                        // flying.
                        if (Piercing && PiercingNum > 0)
                        {
                            PiercingNum -= 1;
                            if (DamageAreaRadius == 0 || other.IsMidAir())
                                other.DoDamage(_DoDamageParameters, opponentOnBackSide);
                            if (_Animator.HasState(0, _Hash_impact))
                            {
                                PlayEffect("impact", ThrowingRight, true);
                            }
                            else
                            {
                                PlayEffect("damage_collision_throwing", ThrowingRight, true);
                            }
                        }
                        else if (_Animator.HasState(0, _Hash_impact) && ImpactEnabled)
                        {
                            // Thin targets (width under 0.5) pull the item to 0.1 in front of them
                            // so the impact plays at the target, then one use is spent so the next
                            // frame enters impact.
                            if (other._Width < 0.5f)
                            {
                                transform.position = new Vector3(other.transform.position.x - (ThrowingRight ? 1 : -1) * 0.1f, transform.position.y, transform.position.z);
                            }

                            NumUseBeforeBreak -= 1;
                            if (DamageAreaRadius == 0 || other.IsMidAir())
                                other.DoDamage(_DoDamageParameters, opponentOnBackSide);
                        }
                        else
                        {
                            // Items without an impact clip damage on contact; they lose a use only
                            // if they have a broken state.
                            PlayEffect("damage_collision_throwing", ThrowingRight, true);
                            other.DoDamage(_DoDamageParameters, opponentOnBackSide);
                            if (HasBrokenState())
                            {
                                NumUseBeforeBreak -= 1;
                            }
                        }
                        if (other.HasBlood)
                        {
                            ShowBloodySprites();
                        }
                    }

                    // Non-piercing items bounce: direction flips, x and z speed are scaled by
                    // bounciness and negated (8 becomes -4 at 0.5), and spin reverses at 80%.
                    if (Piercing == false)
                    {
                        ThrowingRight = !ThrowingRight;
                        ThrowingDeltaXPerSec *= _Bounciness;
                        ThrowingDeltaZPerSec *= _Bounciness;
                        ThrowingDeltaXPerSec = -ThrowingDeltaXPerSec;
                        ThrowingDeltaZPerSec = -ThrowingDeltaZPerSec;
                        ThrowingRotation *= -0.8f;
                        // Rolling items swap between roll and roll_back to match the new
                        // direction.
                        if (HasRollAnim)
                        {
                            if (GetFacingRight() == ThrowingRight)
                            {
                                AnimatorPlay(_Hash_roll, 0, 0);
                            }
                            else
                            {
                                AnimatorPlay(_Hash_roll_back, 0, 0);
                            }
                        }

                        // Stops after the first bounce so one frame never hits two entities.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the landing clip at a random speed between 0.8 and 1.1 and puts the shadow under the
    /// item.
    /// </summary>
    protected virtual void Enter_landing()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1.1f));
            PlayEffect("landing", GetFacingRight());
            AnimatorPlay(_Hash_landing, 0, 0);

            SetShadowVisible(true);
            CalculateGroundPos(transform.position, false);
            if (Shadow)
            {
                Shadow.transform.position = GroundPos;
            }
        }
    }

    protected virtual void Update_landing()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_landing)
        {
            // When the landing clip ends, autopick items start looking for players, music boxes
            // start playing and all others rest on the ground.
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                if (IsAutoPickItem())
                {
                    SetAnimState(eAnimState.on_ground_autopick);
                }
                else if (_ItemType == eItemType.spell_music_box_item)
                {
                    SetAnimState(eAnimState.on_ground_continuous);
                }
                else
                {
                    SetAnimState(eAnimState.on_ground);
                }
            }
        }
    }

    /// <summary>
    /// Settles the item after landing by type: inventory and autopick items resort only when
    /// parented, a spell trap becomes a trap, and other items with no uses left or not pickable
    /// fade and are destroyed.
    /// </summary>
    protected virtual void Exit_landing()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1);
            StopEffect("landing");

            if (IsInventoryItem() || IsAutoPickItem())
            {
                if (transform.parent != null)
                {
                    SetSortingOrder(transform.position.z);
                }
            }
            else if (_ItemType == eItemType.spell_music_box_item)
            {
                if (transform.parent != null)
                {
                    SetSortingOrder(transform.position.z);
                }
            }
            else if (_ItemType == eItemType.spell_trap_item)
            {
                // A spell trap hands over to its TrapEntity component with this map and team,
                // leaves the item list and disables this component, so this script's Update no
                // longer runs.
                SetSortingOrder(transform.position.z);

                TrapEntity trapEntity = this.GetComponent<TrapEntity>();
                trapEntity.enabled = true;
                trapEntity.SetMapData(MapData);
                trapEntity.SetTeamLeaderEntity(GetTeamLeaderEntity());
                trapEntity.Initialize();

                MapData.GetItems().Remove(this);
                this.enabled = false;
            }
            else
            {
                if (NumUseBeforeBreak <= 0 || !_PickableItem)
                {
                    FadeOut(0.5f);
                    DestroyEntity(3);
                    if (Shadow)
                    {
                        Shadow.FadeOut(0.5f);
                    }
                }
                else
                {
                    if (transform.parent != null)
                    {
                        SetSortingOrder(transform.position.z);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays landing dust, the landing sound and a ground blood decal chosen by _BloodOnGroundSize;
    /// the small size passes 9 where the other sizes pass 3.
    /// </summary>
    private void OnEffectLanding()
    {
        PlayEffect("landing_dust", GetFacingRight(), true);
        PlayLandingSfx(this.gameObject);

        switch (_BloodOnGroundSize)
        {
            case eBloodOnGroundSize.mini:
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_mini_", 1, 3, transform.position, 0, 1);
                break;
            case eBloodOnGroundSize.small:
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_small_", 1, 9, transform.position, 0, 1);
                break;
            case eBloodOnGroundSize.medium:
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_medium_", 1, 3, transform.position, 0, 1);
                break;
            case eBloodOnGroundSize.big:
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, transform.position, 0, 1);
                break;
        }
    }

    /// <summary>
    /// Plays the broken clip, or idle when there is none, moves the shadow under the item and
    /// schedules destruction in three seconds while the shadow fades.
    /// </summary>
    protected virtual void Enter_broken()
    {
        if (OnAnimStateEnter())
        {
            if (_Animator.HasState(0, _Hash_broken))
            {
                AnimatorPlay(_Hash_broken, 0, 0);
            }
            else
            {
                AnimatorPlay(_Hash_idle, 0, 0);
            }

            SetShadowVisible(true);
            CalculateGroundPos(transform.position, false);
            if (Shadow)
            {
                Shadow.transform.position = GroundPos;
            }

            DestroyEntity(3);
            if (Shadow)
            {
                Shadow.FadeOut(0.5f);
            }
        }
    }

    protected virtual void Update_broken()
    {
    }

    protected virtual void Exit_broken()
    {
        if (OnAnimStateExit())
        {
        }
    }

    /// <summary>
    /// Whether the prefab has a broken clip; items with one lose uses on direct hits and count as
    /// not ranged in IsRangedWeapon.
    /// </summary>
    public bool HasBrokenState()
    {
        if (_Animator.HasState(0, _Hash_broken))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Plays the used clip and schedules destruction in three seconds.
    /// </summary>
    protected virtual void Enter_used()
    {
        if (OnAnimStateEnter())
        {
            AnimatorPlay(_Hash_used, 0, 0);
            DestroyEntity(3);
        }
    }

    protected virtual void Update_used()
    {
    }

    protected virtual void Exit_used()
    {
        if (OnAnimStateExit())
        {
        }
    }

    /// <summary>
    /// Starts a gravity fall: marks the item in use, turns gravity on and fades the shadow in under
    /// it.
    /// </summary>
    protected virtual void Enter_fall()
    {
        if (OnAnimStateEnter())
        {
            AnimatorPlay(_Hash_idle, 0, 0);
            SetItemInUse(true);

            UseGravity(true);
            SetSortingOrder(transform.position.z);

            SetShadowVisible(true);
            CalculateGroundPos(transform.position, false);
            if (Shadow)
            {
                Shadow.transform.position = GroundPos;
                Shadow.FadeIn(1f, true);
            }
        }
    }

    /// <summary>
    /// Ends the fall once the item is LandingPosY or less above ground, snapping it to exactly that
    /// height: with ground 0, y 0.3 and LandingPosY 0.5 it is set to 0.5.
    /// </summary>
    protected virtual void Update_fall()
    {
        CalculateGroundPos(transform.position, false);

        float f = transform.position.y - GroundPos.y;
        if (f <= LandingPosY)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y - f + LandingPosY, transform.position.z);
            SetAnimState(eAnimState.landing);
        }
    }

    /// <summary>
    /// Turns gravity off and frees the item when the fall ends.
    /// </summary>
    protected virtual void Exit_fall()
    {
        if (OnAnimStateExit())
        {
            UseGravity(false);
            SetItemInUse(false);
        }
    }

    /// <summary>
    /// Plays the impact clip and effect, applies area damage and type-specific camera effects,
    /// fades the shadow and plays the impact sound.
    /// </summary>
    protected virtual void Enter_impact()
    {
        if (OnAnimStateEnter())
        {
            AnimatorPlay(_Hash_impact, 0, 0);
            PlayEffect("impact", GetFacingRight(), true);

            // Rolling items are turned to face their throw direction, tilted and then flipped.
            if (HasRollAnim)
            {
                transform.localRotation = Quaternion.identity;
                SetSortingOrder(transform.position.z);
                transform.rotation = Quaternion.Euler(0, ThrowingRight ? 0 : 180, 0);
                ModifyAnimNodeRotation((ThrowingRight ? 1 : -1) * Constants.AnimRotationX, 0.0f, 0.0f);
                Flip();

                // Items with a continuous damage clip that are less than 3 units above ground drop
                // to the ground so the damage area starts there.
                if (_Animator.HasState(0, _Hash_continuous_damage))
                {
                    CalculateGroundPos(transform.position, false);
                    if (transform.position.y - GroundPos.y < 3.0f)
                    {
                        transform.position = new Vector3(transform.position.x, GroundPos.y, transform.position.z);
                    }
                }
            }
            else if (_Animator.HasState(0, _Hash_continuous_damage) || DamageAreaRadius != 0)
            {
                CalculateGroundPos(transform.position, false);
                if (transform.position.y - GroundPos.y < 3.0f)
                {
                    transform.position = new Vector3(transform.position.x, GroundPos.y, transform.position.z);
                }
            }

            // A nonzero radius applies area damage once from the item's position.
            if (DamageAreaRadius != 0)
            {
                SetDoDamageParametersDuringCollision();
                GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, DamageAreaRadius, 0.0f);
            }
            // projectile_boom_dot runs DoAreaDamage once more with the same parameters, also when
            // the radius is zero.
            if (_ItemType == eItemType.projectile_boom_dot)
            {
                SetDoDamageParametersDuringCollision();
                GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, DamageAreaRadius, 0.0f);
            }
            if (_ItemType == eItemType.projectile_special_object_area_effect_on_impact)
            {
                PlayMultipleEffectsInCircleArea();
            }

            if (_ItemType == eItemType.spell_oil_barrel_item)
            {
                GameManager._Instance.DoCameraPlayEffect(this, "camera_oil", new Vector3(transform.position.x, transform.position.y + 1.0f, transform.position.z));
            }

            if (_ItemType == eItemType.acid_bottle || _ItemType == eItemType.projectile_acid_rocket)
            {
                GameManager._Instance.DoCameraPlayEffect(this, "camera_acid", new Vector3(transform.position.x, transform.position.y + 1.0f, transform.position.z));
            }

            if (_ItemType == eItemType.projectile_acid_rocket || _ItemType == eItemType.projectile_emp_rocket)
            {
                GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);
            }

            // Big explosions shake the camera unless the item's impact sound type is
            // explosion_small.
            if (_ItemType == eItemType.frag_grenade || _ItemType == eItemType.projectile_meteor || _ItemType == eItemType.projectile_boom || _ItemType == eItemType.projectile_boom_dot)
            {
                if (ImpactSfxType != eImpactSfxType.explosion_small)
                {
                    GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.bigger_than_knocked, "explosion", Vector3.zero);
                }
            }

            if (Shadow)
            {
                Shadow.FadeOut(0.5f);
            }

            PlayImpactSfx(this.gameObject);
        }
    }

    protected virtual void Update_impact()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;

        // When the impact clip ends, items with a continuous damage clip that are less than 3
        // units above ground start damaging over time; all others are destroyed two seconds later.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_impact)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                CalculateGroundPos(transform.position, false);
                if (_Animator.HasState(0, _Hash_continuous_damage))
                {
                    if (transform.position.y - GroundPos.y < 3.0f)
                    {
                        SetAnimState(eAnimState.continuous_damage);
                    }
                    else
                    {
                        SetAnimState(eAnimState.nothing);
                        DestroyEntity(2);
                    }
                }
                else
                {
                    SetAnimState(eAnimState.nothing);
                    DestroyEntity(2);
                }
            }
        }
    }

    protected virtual void Exit_impact()
    {
        if (OnAnimStateExit())
        {
        }
    }

    /// <summary>
    /// Same role as impact but for hits on the ground: the item is snapped to the ground and the
    /// shared effects run through Enter_impact_ground_common.
    /// </summary>
    protected virtual void Enter_impact_ground()
    {
        if (OnAnimStateEnter())
        {
            if (HasRollAnim)
            {
                transform.localRotation = Quaternion.identity;
                SetSortingOrder(transform.position.z);
                transform.rotation = Quaternion.Euler(0, ThrowingRight ? 0 : 180, 0);
                ModifyAnimNodeRotation((ThrowingRight ? 1 : -1) * Constants.AnimRotationX, 0.0f, 0.0f);
            }

            AnimatorPlay(_Hash_impact_ground, 0, 0);

            CalculateGroundPos(transform.position, false);
            transform.position = new Vector3(transform.position.x, GroundPos.y, transform.position.z);

            if (_ItemType == eItemType.frag_grenade)
            {
                // Frag grenades play their clip but wait 2 s before exploding; Invoke finds the
                // method by its name, so renaming it breaks the delay.
                Invoke("Enter_impact_ground_common", 2.0f);
            }
            else
            {
                Enter_impact_ground_common();
            }

            // A spell chest drops one item for each whole number below 1.62 × π × r²: radius 1
            // gives 5.09, so 6 items.
            if (_ItemType == eItemType.spell_chest_item)
            {
                for (int i = 0; i < 1.8f * DamageAreaRadius * 0.9f * DamageAreaRadius * Mathf.PI; i++)
                {
                    CreateItemAndDrop(SpecObjectPrefab);
                }
            }
        }
    }

    /// <summary>
    /// Shared ground explosion: effect, area damage, camera effects by type, shadow fade and impact
    /// sound.
    /// </summary>
    private void Enter_impact_ground_common()
    {
        PlayEffect("impact_ground", GetFacingRight(), true);

        if (DamageAreaRadius != 0)
        {
            SetDoDamageParametersDuringCollision();
            GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, DamageAreaRadius, 0.0f);
        }
        if (_ItemType == eItemType.projectile_boom_dot)
        {
            SetDoDamageParametersDuringCollision();
            GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, DamageAreaRadius, 0.0f);
        }
        if (_ItemType == eItemType.projectile_special_object_area_effect_on_impact)
        {
            PlayMultipleEffectsInCircleArea();
        }

        if (_ItemType == eItemType.spell_oil_barrel_item)
        {
            GameManager._Instance.DoCameraPlayEffect(this, "camera_oil", new Vector3(transform.position.x, transform.position.y + 1.0f, transform.position.z));
        }

        if (_ItemType == eItemType.acid_bottle || _ItemType == eItemType.projectile_acid_rocket)
        {
            GameManager._Instance.DoCameraPlayEffect(this, "camera_acid", new Vector3(transform.position.x, transform.position.y + 1.0f, transform.position.z));
        }

        if (_ItemType == eItemType.projectile_acid_rocket || _ItemType == eItemType.projectile_emp_rocket)
        {
            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);
        }

        if (_ItemType == eItemType.frag_grenade || _ItemType == eItemType.projectile_meteor || _ItemType == eItemType.projectile_boom || _ItemType == eItemType.projectile_boom_dot)
        {
            if (ImpactSfxType != eImpactSfxType.explosion_small)
            {
                GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.bigger_than_knocked, "explosion", Vector3.zero);
            }
        }

        // Meteors also leave a crater effect where they land.
        if (_ItemType == eItemType.projectile_meteor)
        {
            GameManager._Instance.PlayEffectInternal(MapData, "meteor_crate", transform.position, Color.white, 0);
        }

        if (Shadow)
        {
            // Fire arrows keep their shadow for five seconds before it fades and is destroyed.
            if (_ItemType == eItemType.projectile_fire_arrow)
            {
                Shadow.FadeOutAndDestroy(5.0f);
            }
            else
            {
                Shadow.FadeOut(0.5f);
            }
        }

        PlayImpactSfx(this.gameObject);
    }

    protected virtual void Update_impact_ground()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;

        // When the clip ends the item either starts continuous damage or is destroyed two seconds
        // later; unlike impact, there is no height check.
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_impact_ground)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                if (_Animator.HasState(0, _Hash_continuous_damage))
                {
                    SetAnimState(eAnimState.continuous_damage);
                }
                else
                {
                    SetAnimState(eAnimState.nothing);
                    DestroyEntity(2);
                }
            }
        }
    }

    protected virtual void Exit_impact_ground()
    {
        if (OnAnimStateExit())
        {
        }
    }

    /// <summary>
    /// Scatters the continuous damage effects, starts the full duration clock and sets the tick
    /// clock one period back so the first tick is immediate.
    /// </summary>
    protected virtual void Enter_continuous_damage()
    {
        if (OnAnimStateEnter())
        {
            PlayEffect("continuous_damage_start", GetFacingRight(), true);
            AnimatorPlay(_Hash_continuous_damage, 0, 0);

            PlayMultipleEffectsInCircleArea();

            AnimStateStartTime = Time.time;

            ContinuousDamageTime = Time.time - Constants.ContinuousDamageTimePeriod;

            transform.rotation = Quaternion.Euler(0, GetFacingRight() ? 0 : 180, 0);
            ModifyAnimNodeRotation((GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, 0.0f, 0.0f);
        }
    }

    /// <summary>
    /// While the continuous clip plays, deals area damage once per
    /// Constants.ContinuousDamageTimePeriod and destroys the item after
    /// Constants.ContinuousDamageTimeFull.
    /// </summary>
    protected virtual void Update_continuous_damage()
    {
        if (!IsCurrentAnimatorNameHashValid())
            return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_continuous_damage)
        {
            if (Time.time - ContinuousDamageTime >= Constants.ContinuousDamageTimePeriod)
            {
                ContinuousDamageTime = Time.time;

                _DoDamageParameters.Clear();
                _DoDamageParameters.entityWhoAttack = EntityWhoThrown;
                if (Damages.Length > 3)
                {
                    _DoDamageParameters.NeedMoreThan3Damages();
                }
                for (int i = 0; i < Damages.Length; i++)
                {
                    if (i == 0)
                    {
                        _DoDamageParameters.damage1 = Damages[i];
                        // For boom_dot projectiles, a first damage that is not damage over time is
                        // cut to 10% and made normal damage for each tick, so 50 becomes 5.
                        if (_ItemType == eItemType.projectile_boom_dot)
                        {
                            if (!_DoDamageParameters.damage1.DOT)
                            {
                                _DoDamageParameters.damage1.Damage = 0.1f * _DoDamageParameters.damage1.Damage;
                                _DoDamageParameters.damage1.DamageType = DamageableEntity.eDamageType.normal;
                            }
                        }
                    }
                    else if (i == 1)
                    {
                        _DoDamageParameters.damage2 = Damages[i];
                    }
                    else if (i == 2)
                    {
                        _DoDamageParameters.damage3 = Damages[i];
                    }
                    else
                    {
                        DamageableEntity.DamageProperty dmgProp = new DamageableEntity.DamageProperty();
                        dmgProp = Damages[i];
                        _DoDamageParameters.damage4AndMore.Add(dmgProp);
                    }
                }
                // Ticks use the alone animation type and the thrown item type.
                _DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.alone;
                _DoDamageParameters.itemType = _ItemTypeWhenThrown;
                GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, DamageAreaRadius, 0.0f);
            }

            if (Time.time - AnimStateStartTime > Constants.ContinuousDamageTimeFull)
            {
                SetAnimState(eAnimState.nothing);
                DestroyEntity(2);
            }
        }
    }

    protected virtual void Exit_continuous_damage()
    {
        if (OnAnimStateExit())
        {
        }
    }

    /// <summary>
    /// Plays continuous damage effects at random points on the ground inside the radius by moving
    /// the item to each point, playing there and moving it back.
    /// </summary>
    private void PlayMultipleEffectsInCircleArea()
    {
        Vector3 pos = transform.position;

        EnableEffectSortingOrder = false;

        // About 7.63 × r² attempts (0.81 × π × 3): radius 2 gives 30.5, so 31 points are tried.
        for (int i = 0; i < 0.9f * DamageAreaRadius * 0.9f * DamageAreaRadius * Mathf.PI * 3; i++)
        {
            Vector2 vec = UnityEngine.Random.insideUnitCircle * DamageAreaRadius;
            Vector3 newPos = new Vector3(pos.x + vec.x, pos.y + DamageAreaRadius, pos.z + vec.y);
            // Ground height is found from one unit above the candidate point, with 40.0 as the
            // second argument.
            float groundPosY = GameManager._Instance.GetGroundY(newPos + Vector3.up, 40.0f);

            // Points whose ground differs from the item's height by the radius or more are
            // skipped, as are blocked points and points holding smashable auto-damage entities.
            if (Mathf.Abs(groundPosY - pos.y) < DamageAreaRadius)
            {
                newPos.y = groundPosY;

                if (MapData.IsBlock(newPos, true))
                    continue;

                if (MapData.GetSmashableDamageAutomaticallyEntity(newPos) != null)
                    continue;

                transform.position = newPos;

                SetSortingOrder(transform.position.z);

                // Random.Range with ints excludes the upper bound, so the effect name ends in 1, 2
                // or 3.
                PlayEffect("continuous_damage_" + UnityEngine.Random.Range(1, 4), GetFacingRight(), true);
            }
        }

        // Restores the real position and sorting order after the scatter.
        transform.position = pos;
        SetSortingOrder(transform.position.z);
    }

    /// <summary>
    /// Throws along a curve driven by the state machine instead of the coroutine: up until the lift
    /// runs out, then down under gravity.
    /// </summary>
    public void StartThrowInCurve(DamageableEntity.ThrowParameters p)
    {
        StartThrowCommon(p);

        ThrowingInCurveForce = p.forceInCurveY;
        SetAnimState(eAnimState.throwing_in_curve_up);
    }

    /// <summary>
    /// Starts the rising phase: clears the lift force, records the start time and puts the shadow
    /// under the item.
    /// </summary>
    private void Enter_throwing_in_curve_up()
    {
        if (OnAnimStateEnter())
        {
            PlayEffect("throwing", GetFacingRight());
            if (_Animator.HasState(0, _Hash_throwing))
            {
                AnimatorPlay(_Hash_throwing, 0, 0);
            }
            else
            {
                AnimatorPlay(_Hash_idle, 0, 0);
            }

            ThrowingInCurveDeltaYForce = 0;
            ThrowingInCurveStartTime = Time.time;

            SetShadowVisible(true);
            CalculateGroundPos(transform.position, false);
            if (Shadow)
            {
                Shadow.transform.position = GroundPos;
            }
        }
    }

    /// <summary>
    /// Rises by the computed lift; once the lift reaches zero the down phase begins.
    /// </summary>
    protected virtual void Update_throwing_in_curve_up()
    {
        float deltaY = CalculateThrowingInCurveDeltaYForce();

        Update_throwing_in_curve_common(deltaY);

        CalculateGroundPos(transform.position, false);
        if (Shadow)
        {
            Shadow.transform.position = GroundPos;
        }

        // The common step may already have switched state (impact, broken, self-destruct); then
        // this frame does nothing more.
        if (_AnimState != _AnimStateNew)
            return;

        if (deltaY <= 0)
        {
            SetAnimState(eAnimState.throwing_in_curve_down);
        }
    }

    protected virtual void Exit_throwing_in_curve_up()
    {
        if (OnAnimStateExit())
        {
            StopEffect("throwing");
        }
    }

    /// <summary>
    /// One frame of curve flight, shared by both phases: collisions, self-destruct and broken
    /// checks, horizontal move with the same blocked-step deflection as ThrowingGravity, and the
    /// same stall and drift impact test.
    /// </summary>
    protected virtual void Update_throwing_in_curve_common(float deltaY)
    {
        CalculateGroundPos(transform.position, false);
        CalculateThrowingTargetPosY();

        if (CollisionWithEntitiesEnabled)
        {
            UpdateCollisionDuringThrowing();
        }

        if (ProjectileSelfDestructTimer > 0)
        {
            if (ProjectileSelfDestructTimer < Time.time)
            {
                SetSortingOrder(transform.position.z);
                SetAnimState(eAnimState.self_destruct);
                return;
            }
        }

        if (NumUseBeforeBreak <= 0)
        {
            if (_Animator.HasState(0, _Hash_impact))
            {
                if (ImpactEnabled)
                {
                    SetSortingOrder(transform.position.z);
                    SetAnimState(eAnimState.impact);
                    return;
                }
            }
            if (HasBrokenState())
            {
                transform.localRotation = Quaternion.identity;
                SetSortingOrder(transform.position.z);
                transform.rotation = Quaternion.Euler(0, ThrowingRight ? 0 : 180, 0);
                ModifyAnimNodeRotation((ThrowingRight ? 1 : -1) * Constants.AnimRotationX, 0.0f, 0.0f);
                SetAnimState(eAnimState.broken);
                return;
            }
        }

        // y uses deltaY as a ready displacement; x and z are speeds scaled by the frame time.
        if (ThrowingDeltaXPerSec != 0 || ThrowingDeltaZPerSec != 0 || deltaY != 0)
        {
            ThrowingInCurveDirection.Set(ThrowingDeltaXPerSec, 0, ThrowingDeltaZPerSec);
            ThrowingInCurveDirection = ThrowingInCurveDirection * Time.deltaTime;
            ThrowingInCurveDirection.y = deltaY;

            _NextPlannedPos = transform.position + ThrowingInCurveDirection;

            if (IsBlockOrHigh(transform.position, _NextPlannedPos, IsGroundUnit()))
            {
                bool fixPosClock = false;
                bool TryLeft = true;
                Vector3 deltaPosxz = Vector3.zero;
                deltaPosxz.x = _NextPlannedPos.x - transform.position.x;
                deltaPosxz.z = _NextPlannedPos.z - transform.position.z;

                Vector3 deltaPosxzNew = Vector3.zero;

                for (int angle = 10; angle <= 30;)
                {
                    deltaPosxzNew = Quaternion.Euler(0, (TryLeft ? 1 : -1) * angle, 0) * deltaPosxz;
                    _NextPlannedPos.x = transform.position.x + deltaPosxzNew.x;
                    _NextPlannedPos.z = transform.position.z + deltaPosxzNew.z;

                    if (!IsBlockOrHigh(transform.position, _NextPlannedPos, IsGroundUnit()))
                    {
                        fixPosClock = true;
                        break;
                    }

                    TryLeft = !TryLeft;

                    if (TryLeft)
                    {
                        angle += 10;
                    }
                }

                // When every deflection is blocked, only vertical motion is applied this frame.
                if (fixPosClock == false)
                {
                    _NextPlannedPos.x = transform.position.x;
                    _NextPlannedPos.z = transform.position.z;
                }
            }

            if (Mathf.Abs(_NextPlannedPos.z - transform.position.z) > 0.0f)
            {
                SetSortingOrder(_NextPlannedPos.z);
            }

            transform.position = _NextPlannedPos;
        }

        PositionPosWithoutY = transform.position;
        PositionPosWithoutY.y = 0;
        PositionPosWithoutYProjected = StartThrowPosWithoutY + Vector3.Project(PositionPosWithoutY - StartThrowPosWithoutY, StartThrowVectorInXZNormalized);

        float distanceFromStartThrow = Vector3.Distance(StartThrowPosWithoutY, PositionPosWithoutYProjected);
        float distanceOfProjected = Vector3.Distance(PositionPosWithoutY, PositionPosWithoutYProjected);
        // No blocked flag here; impact comes only from drift off the launch line or a stall in
        // progress.
        if (distanceFromStartThrow > 0)
        {
            bool impact = false;
            if (distanceOfProjected > 0.1f)
            {
                impact = true;
            }
            else if (Mathf.Approximately(LastDistanceFromStartThrowPrevPrev, distanceFromStartThrow))
            {
                impact = true;
            }
            else if (Mathf.Abs(LastDistanceFromStartThrowPrevPrev - distanceFromStartThrow) < (0.01f * Time.deltaTime))
            {
                impact = true;
            }

            if (impact)
            {
                if (_Animator.HasState(0, _Hash_impact))
                {
                    if (ImpactEnabled)
                    {
                        SetSortingOrder(transform.position.z);
                        SetAnimState(eAnimState.impact);
                        return;
                    }
                }
            }
        }

        LastDistanceFromStartThrowPrevPrev = LastDistanceFromStartThrowPrev;
        LastDistanceFromStartThrowPrev = LastDistanceFromStartThrow;
        LastDistanceFromStartThrow = distanceFromStartThrow;

        ThrowingGravityRotate();
    }

    /// <summary>
    /// The lift grows by -GlobalGravity × 100 per second up to ThrowingInCurveForce, the time term
    /// adds GlobalGravity × elapsed time per second, and the sum is clamped at zero. The zero clamp
    /// is what ends the up phase.
    /// </summary>
    protected float CalculateThrowingInCurveDeltaYForce()
    {
        ThrowingInCurveDeltaYForce = ThrowingInCurveDeltaYForce + -Constants.GlobalGravity * 100.0f * Time.deltaTime;
        ThrowingInCurveDeltaYForce = Mathf.Min(ThrowingInCurveForce, ThrowingInCurveDeltaYForce);

        float deltaY = ThrowingInCurveDeltaYForce * Time.deltaTime + Constants.GlobalGravity * (Time.time - ThrowingInCurveStartTime) * Time.deltaTime;

        deltaY = Mathf.Max(0, deltaY);
        // Divided by the cosine of the camera tilt so the height on screen matches the tilted
        // view.
        deltaY /= Constants.AnimRotationXCos;

        return deltaY;
    }

    /// <summary>
    /// Vertical motion in the down phase is left to UseGravity(true); the common step is called
    /// with no lift.
    /// </summary>
    private void Enter_throwing_in_curve_down()
    {
        if (OnAnimStateEnter())
        {
            PlayEffect("throwing", GetFacingRight());
            UseGravity(true);
        }
    }

    /// <summary>
    /// Moves the shadow and finishes the throw when the item reaches its target height.
    /// </summary>
    protected virtual void Update_throwing_in_curve_down()
    {
        Update_throwing_in_curve_common(0);

        CalculateGroundPos(transform.position, false);
        if (Shadow)
        {
            Shadow.transform.position = GroundPos;
        }

        if (_AnimState != _AnimStateNew)
            return;

        if (transform.position.y <= ThrowingTargetPosY)
        {
            FinishThrowingGravity();
            return;
        }
    }

    /// <summary>
    /// Stops the effect and turns gravity off again on leaving the down phase.
    /// </summary>
    protected virtual void Exit_throwing_in_curve_down()
    {
        if (OnAnimStateExit())
        {
            bool animPlayBecuaseOfImpact = false;

            if (_AnimStateNew == eAnimState.impact || _AnimStateNew == eAnimState.impact_ground)
            {
                animPlayBecuaseOfImpact = true;
            }

            StopEffect("throwing", animPlayBecuaseOfImpact);

            UseGravity(false);
        }
    }

    /// <summary>
    /// Starts a ground roll: snaps to the ground, starts at 80% of the throw's x speed (6 becomes
    /// 4.8), and plays bound or bound_back by direction.
    /// </summary>
    private void Enter_bound_and_roll()
    {
        if (OnAnimStateEnter())
        {
            PlayEffect("roll", GetFacingRight());
            UseGravity(false);

            SetShadowVisible(true);
            CalculateGroundPos(transform.position, false);
            if (Shadow)
            {
                Shadow.transform.position = GroundPos;
            }

            transform.position = new Vector3(transform.position.x, GroundPos.y, transform.position.z);
            RollDeltaPosX = transform.position.x;
            RollStartGroundPosY = GroundPos.y;
            RollDeltaXPerSec = ThrowingDeltaXPerSec * 0.8f;
            RollDeltaXPerSecChangeTime = Time.time;

            if (GetFacingRight() == ThrowingRight)
            {
                AnimatorPlay(_Hash_bound, 0, 0);
            }
            else
            {
                AnimatorPlay(_Hash_bound_back, 0, 0);
            }

            if (_Animator.HasState(0, _Hash_continuous_damage))
            {
                PlayEffect("continuous_damage_roll", GetFacingRight(), true);
            }
        }
    }

    /// <summary>
    /// Moves a bounding then rolling item along x, adjusting speed for slopes and friction at most
    /// 60 times a second, stops it when slow or blocked, and deals roll damage every 0.5 units of
    /// travel.
    /// </summary>
    protected virtual void Update_bound_and_roll()
    {
        // Ground height from before this frame, used to tell uphill from downhill.
        float lastGroundPosY = GroundPos.y;
        CalculateGroundPos(transform.position, false);
        if (Shadow)
        {
            Shadow.transform.position = GroundPos;
        }

        if (!IsCurrentAnimatorNameHashValid())
            return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_bound || _Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_bound_back)
        {
            // Falling more than 1 unit below the starting ground turns gravity on.
            if (!IsGravityUsed() && Mathf.Abs(RollStartGroundPosY - GroundPos.y) > 1.0f)
            {
                UseGravity(true);
            }

            _NextPlannedPos = transform.position;
            _NextPlannedPos.x += RollDeltaXPerSec * Time.deltaTime;
            if (!IsBlockOrHigh(transform.position, _NextPlannedPos, true))
            {
                transform.position = _NextPlannedPos;

                // Uphill slows by 2% and lifts the item by the ground change, downhill speeds up
                // by 2% and lowers it, and every tick loses 0.5% to friction.
                if (RollDeltaXPerSecChangeTime + 0.0166666675f < Time.time)
                {
                    if (lastGroundPosY < GroundPos.y)
                    {
                        RollDeltaXPerSec *= 0.98f;

                        _NextPlannedPos.y = transform.position.y + (GroundPos.y - lastGroundPosY);
                        transform.position = _NextPlannedPos;
                    }
                    else if (lastGroundPosY > GroundPos.y)
                    {
                        RollDeltaXPerSec *= 1.02f;

                        _NextPlannedPos.y = transform.position.y - (lastGroundPosY - GroundPos.y);
                        transform.position = _NextPlannedPos;
                    }

                    RollDeltaXPerSec *= 0.995f;
                    RollDeltaXPerSecChangeTime = Time.time;
                }
            }

            // When the bound clip ends, gravity turns on and the roll clip takes over.
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                UseGravity(true);

                if (GetFacingRight() == ThrowingRight)
                {
                    AnimatorPlay(_Hash_roll, 0, 0);
                }
                else
                {
                    AnimatorPlay(_Hash_roll_back, 0, 0);
                }
            }
        }

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_roll || _Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_roll_back)
        {
            _NextPlannedPos = transform.position;
            _NextPlannedPos.x += RollDeltaXPerSec * Time.deltaTime;
            // The roll keeps moving only while speed is above 1 and the step is free.
            if (!IsBlockOrHigh(transform.position, _NextPlannedPos, true) && Mathf.Abs(RollDeltaXPerSec) > 1.0f)
            {
                transform.position = _NextPlannedPos;

                // Above 4, slope and friction apply as in the bound; from 2 to 4, 2% per tick; at
                // 2 or below, 5% per tick, which halves speed in about 14 ticks, roughly 0.23 s at
                // 60 Hz.
                if (Mathf.Abs(RollDeltaXPerSec) > 4.0f)
                {
                    if (RollDeltaXPerSecChangeTime + 0.0166666675f < Time.time)
                    {
                        if (lastGroundPosY < GroundPos.y)
                        {
                            RollDeltaXPerSec *= 0.98f;
                        }
                        else if (lastGroundPosY > GroundPos.y)
                        {
                            RollDeltaXPerSec *= 1.02f;
                        }

                        RollDeltaXPerSec *= 0.995f;
                        RollDeltaXPerSecChangeTime = Time.time;
                    }
                }
                else if (Mathf.Abs(RollDeltaXPerSec) > 2.0f)
                {
                    if (RollDeltaXPerSecChangeTime + 0.0166666675f < Time.time)
                    {
                        RollDeltaXPerSec *= 0.98f;
                        RollDeltaXPerSecChangeTime = Time.time;
                    }
                }
                else
                {
                    if (RollDeltaXPerSecChangeTime + 0.0166666675f < Time.time)
                    {
                        RollDeltaXPerSec *= 0.95f;
                        RollDeltaXPerSecChangeTime = Time.time;
                    }
                }

                // Animation speed follows roll speed relative to its start: 2.4 against 4.8 plays
                // at half speed.
                SetAnimatorSpeed(RollDeltaXPerSec / (ThrowingDeltaXPerSec * 0.8f));
            }
            else
            {
                // When the roll stops, a roll_landing clip plays if present, otherwise the item
                // rests at once.
                SetAnimatorSpeed(1);
                if (_Animator.HasState(0, _Hash_roll_landing))
                {
                    AnimatorPlay(_Hash_roll_landing, 0, 0);
                }
                else
                {
                    SetAnimState(eAnimState.on_ground);
                }
            }
        }

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_roll_landing)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                SetAnimState(eAnimState.on_ground);
            }
        }

        // Damage is tried every 0.5 units of travel, and only while speed is at least 3.
        if (Mathf.Abs(transform.position.x - RollDeltaPosX) > 0.5f)
        {
            RollDeltaPosX = transform.position.x;

            if (Mathf.Abs(RollDeltaXPerSec) >= 3.0f)
            {
                DoRollDamage();
            }
        }
    }

    protected virtual void Exit_bound_and_roll()
    {
        if (OnAnimStateExit())
        {
            StopEffect("roll");
            UseGravity(false);
            SetItemInUse(false);
            SetAnimatorSpeed(1);
        }
    }

    /// <summary>
    /// Damages grounded characters outside the team that the rolling item passes through, with
    /// knock animation and damage scaled by speed.
    /// </summary>
    private void DoRollDamage()
    {
        _DoDamageParameters.Clear();
        _DoDamageParameters.itemType = eItemType.invalid;
        _DoDamageParameters.entityWhoAttack = EntityWhoThrown;
        // Damage is 20 × current speed / throw speed, at least 1: 4.8 of 6 gives 16, 3 of 6 gives
        // 10.
        _DoDamageParameters.damage1.Damage = Mathf.Max(1.0f, RollDeltaXPerSec / ThrowingDeltaXPerSec * 20.0f);
        _DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;

        // Items with continuous damage also play a roll effect at ground level and add their extra
        // damages from index 1 on, since damage1 is the speed-based value.
        if (_Animator.HasState(0, _Hash_continuous_damage))
        {
            Vector3 pos = transform.position;
            transform.position = GroundPos;
            PlayEffect("continuous_damage_roll", GetFacingRight(), true);
            transform.position = pos;

            if (Damages.Length > 3)
            {
                _DoDamageParameters.NeedMoreThan3Damages();
            }
            for (int i = 1; i < Damages.Length; i++)
            {
                if (i == 1)
                {
                    _DoDamageParameters.damage2 = Damages[i];
                }
                else if (i == 2)
                {
                    _DoDamageParameters.damage3 = Damages[i];
                }
                else
                {
                    DamageableEntity.DamageProperty dmgProp = new DamageableEntity.DamageProperty();
                    dmgProp = Damages[i];
                    _DoDamageParameters.damage4AndMore.Add(dmgProp);
                }
            }
        }

        for (int i = 0; i < MapData.GetDamageableEntities().Count; i++)
        {
            DamageableEntity other = MapData.GetDamageableEntities()[i];

            if (other == this)
                continue;

            if (!other.IsDamageable(_DoDamageParameters.entityWhoAttack))
                continue;

            if (other.IsMidAir())
                continue;

            if (!(other is CharacterEntity))
                continue;

            if (AreWeInSameTeam(other))
                continue;

            // Targets must be within 0.5 in x from their nearest edge, within the z window and
            // within 1 unit of height.
            if (Mathf.Abs(other.GetNearestX(transform.position.x) - transform.position.x) > 0.5f)
                continue;
            
            if (Mathf.Abs(other.transform.position.z - transform.position.z) < Constants._EntityInteractionDistanceZ)
            {
                if (Mathf.Abs(other.transform.position.y - transform.position.y) < 1.0f)
                {
                    bool opponentOnBackSide = false;
                    if (RollDeltaXPerSec > 0)
                    {
                        if (other.GetFacingRight())
                        {
                            if (_DoDamageParameters.damageAnimType == DamageableEntity.eDamageAnimType.hit || _DoDamageParameters.damageAnimType == DamageableEntity.eDamageAnimType.knock)
                            {
                                opponentOnBackSide = true;
                            }
                        }
                    }
                    else
                    {
                        if (!other.GetFacingRight())
                        {
                            if (_DoDamageParameters.damageAnimType == DamageableEntity.eDamageAnimType.hit || _DoDamageParameters.damageAnimType == DamageableEntity.eDamageAnimType.knock)
                            {
                                opponentOnBackSide = true;
                            }
                        }
                    }

                    // Per-target cooldown stored on the target, so it blocks hits from any rolling
                    // object until it expires.
                    if (Time.time >= other.HitRollingObjectDamageEnabledTime)
                    {
                        other.HitRollingObjectDamageEnabledTime = Time.time + Constants.HitRollingObjectDamageEnabledTime;
                        other.DoDamage(_DoDamageParameters, opponentOnBackSide);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends a projectile whose lifetime expired, like an impact: pistol and rifle bullets do so
    /// silently, others play the impact effect and sound.
    /// </summary>
    protected virtual void Enter_self_destruct()
    {
        if (OnAnimStateEnter())
        {
            if (_Animator.HasState(0, _Hash_impact))
            {
                AnimatorPlay(_Hash_impact, 0, 0);
            }
            switch (_ItemType)
            {
                case eItemType.projectile_assault_rifle:
                case eItemType.projectile_pistol:
                    {
                        break;
                    }
                default:
                    {
                        PlayEffect("impact", GetFacingRight(), true);
                        PlayImpactSfx(this.gameObject);
                        break;
                    }
            }

            if (_Animator.HasState(0, _Hash_continuous_damage) || DamageAreaRadius != 0)
            {
                CalculateGroundPos(transform.position, false);
                if (transform.position.y - GroundPos.y < 3.0f)
                {
                    transform.position = new Vector3(transform.position.x, GroundPos.y, transform.position.z);
                }
            }

            if (DamageAreaRadius != 0)
            {
                SetDoDamageParametersDuringCollision();
                GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, DamageAreaRadius, 0.0f);
            }
            if (_ItemType == eItemType.projectile_boom_dot)
            {
                SetDoDamageParametersDuringCollision();
                GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, DamageAreaRadius, 0.0f);
            }

            if (_ItemType == eItemType.projectile_special_object_area_effect_on_impact)
            {
                PlayMultipleEffectsInCircleArea();
            }

            if (_ItemType == eItemType.spell_oil_barrel_item)
            {
                GameManager._Instance.DoCameraPlayEffect(this, "camera_oil", new Vector3(transform.position.x, transform.position.y + 1.0f, transform.position.z));
            }

            if (_ItemType == eItemType.acid_bottle || _ItemType == eItemType.projectile_acid_rocket)
            {
                GameManager._Instance.DoCameraPlayEffect(this, "camera_acid", new Vector3(transform.position.x, transform.position.y + 1.0f, transform.position.z));
            }

            if (_ItemType == eItemType.projectile_acid_rocket || _ItemType == eItemType.projectile_emp_rocket)
            {
                GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);
            }

            if (_ItemType == eItemType.frag_grenade || _ItemType == eItemType.projectile_meteor || _ItemType == eItemType.projectile_boom || _ItemType == eItemType.projectile_boom_dot)
            {
                if (ImpactSfxType != eImpactSfxType.explosion_small)
                {
                    GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.bigger_than_knocked, "explosion", Vector3.zero);
                }
            }

            if (Shadow)
            {
                Shadow.FadeOut(0.5f);
            }
        }
    }

    /// <summary>
    /// Without an impact clip the item is destroyed at once; otherwise the clip's end leads to
    /// continuous damage or destruction as in Update_impact.
    /// </summary>
    protected virtual void Update_self_destruct()
    {
        if (!_Animator.HasState(0, _Hash_impact))
        {
            SetAnimState(eAnimState.nothing);
            DestroyEntity(2);
            return;
        }

        if (!IsCurrentAnimatorNameHashValid())
            return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_impact)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                CalculateGroundPos(transform.position, false);
                if (_Animator.HasState(0, _Hash_continuous_damage))
                {
                    if (transform.position.y - GroundPos.y < 3.0f)
                    {
                        SetAnimState(eAnimState.continuous_damage);
                    }
                    else
                    {
                        SetAnimState(eAnimState.nothing);
                        DestroyEntity(2);
                    }
                }
                else
                {
                    SetAnimState(eAnimState.nothing);
                    DestroyEntity(2);
                }
            }
        }
    }

    protected virtual void Exit_self_destruct()
    {
        if (OnAnimStateExit())
        {
        }
    }

    /// <summary>
    /// Rolling items and items with no uses left stop 0.1 above ground; others stop at
    /// max(LandingPosY, 0.1), so LandingPosY 0.5 over ground 2 gives 2.5.
    /// </summary>
    private void CalculateThrowingTargetPosY()
    {
        if (HasRollAnim)
        {
            ThrowingTargetPosY = GroundPos.y + 0.1f;
        }
        else if (NumUseBeforeBreak > 0)
        {
            ThrowingTargetPosY = GroundPos.y + Mathf.Max(LandingPosY, 0.1f);
        }
        else
        {
            ThrowingTargetPosY = GroundPos.y + 0.1f;
        }
    }

    public void SetItemInUse(bool use)
    {
        _ItemInUse = use;
    }

    public bool IsItemInUse()
    {
        return _ItemInUse;
    }

    /// <summary>
    /// Fills _DoDamageParameters for a hit: with no damages or a zero first damage, damage1 is a
    /// fallback by thrown type (heavy 20, light 10, other 5); otherwise every configured damage is
    /// copied in. damageAnimType ends up knock on both paths.
    /// </summary>
    private void SetDoDamageParametersDuringCollision()
    {
        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = EntityWhoThrown;
        if (Damages.Length > 0)
        {
            _DoDamageParameters.damage1 = Damages[0];
        }
        if (_DoDamageParameters.damage1.Damage == 0)
        {
            switch (_ItemTypeWhenThrown)
            {
                case eItemType.throwable_heavy:
                    _DoDamageParameters.damage1.Damage = 20;
                    break;
                case eItemType.throwable_light:
                    _DoDamageParameters.damage1.Damage = 10;
                    break;
                default:
                    _DoDamageParameters.damage1.Damage = 5;
                    break;
            }
        }
        else
        {
            _DoDamageParameters.Clear();
            _DoDamageParameters.entityWhoAttack = EntityWhoThrown;
            if (Damages.Length > 3)
            {
                _DoDamageParameters.NeedMoreThan3Damages();
            }
            for (int i = 0; i < Damages.Length; i++)
            {
                if (i == 0)
                {
                    _DoDamageParameters.damage1 = Damages[i];
                }
                else if (i == 1)
                {
                    _DoDamageParameters.damage2 = Damages[i];
                }
                else if (i == 2)
                {
                    _DoDamageParameters.damage3 = Damages[i];
                }
                else
                {
                    DamageableEntity.DamageProperty dmgProp = new DamageableEntity.DamageProperty();
                    dmgProp = Damages[i];
                    _DoDamageParameters.damage4AndMore.Add(dmgProp);
                }
            }
        }
        _DoDamageParameters.damageAnimType = _DoDamageParameters.damage1.Damage >= 20 ? DamageableEntity.eDamageAnimType.knock : DamageableEntity.eDamageAnimType.knock;
        _DoDamageParameters.itemType = _ItemTypeWhenThrown;
    }

    /// <summary>
    /// Items a character can hold and attack with, including thrown weapons.
    /// </summary>
    public bool IsWeaponItem()
    {
        switch (_ItemType)
        {
            case eItemType.throwable_light:
            case eItemType.throwable_heavy:
            case eItemType.shotgun:
            case eItemType.pistol:
            case eItemType.flare_gun:
            case eItemType.shock_gun:
            case eItemType.assault_rifle:
            case eItemType.melee_2handed:
            case eItemType.melee_1handed:
            case eItemType.sword:
            case eItemType.chainsaw:
            case eItemType.crossbow:
            case eItemType.rpg:
            case eItemType.grenade_launcher:
            case eItemType.molotov:
            case eItemType.frag_grenade:
            case eItemType.gas_grenade:
            case eItemType.acid_bottle:
            case eItemType.flamethrower:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Thrown weapons are ranged; other weapons are ranged only when they have no broken clip.
    /// </summary>
    public bool IsRangedWeapon()
    {
        if (!IsWeaponItem())
            return false;
        switch (_ItemType)
        {
            case eItemType.throwable_light:
            case eItemType.throwable_heavy:
            case eItemType.molotov:
            case eItemType.frag_grenade:
            case eItemType.gas_grenade:
            case eItemType.acid_bottle:
                return true;
            default:
                if (HasBrokenState())
                    return false;
                else
                    return true;
        }
    }

    /// <summary>
    /// Items that go into a player's inventory instead of being wielded.
    /// </summary>
    public bool IsInventoryItem()
    {
        switch (_ItemType)
        {
            case eItemType.default_player_item_guitar:
            case eItemType.default_player_item_wheelchair:
            case eItemType.default_player_item_belt:
            case eItemType.default_player_item_crutch:
            case eItemType.active_inventory_item:
            case eItemType.active_inventory_item_deploy:
            case eItemType.active_inventory_item_throw:
            case eItemType.passive_inventory_item:
            case eItemType.pendant_inventory_item:
            case eItemType.food:
            case eItemType.drink:
            case eItemType.cloth:
            case eItemType.pet_item:
            case eItemType.blueprint_item:
            case eItemType.spell_item:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Inventory items a player can actively use.
    /// </summary>
    public bool IsUsableInventoryItem()
    {
        switch (_ItemType)
        {
            case eItemType.food:
            case eItemType.drink:
            case eItemType.active_inventory_item:
            case eItemType.active_inventory_item_deploy:
            case eItemType.active_inventory_item_throw:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Items collected automatically by walking near them.
    /// </summary>
    public bool IsAutoPickItem()
    {
        switch (_ItemType)
        {
            case eItemType.money:
            case eItemType.energy_cell:
            case eItemType.healing_cross:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Identifier used for rarity lookups and localization keys.
    /// </summary>
    public string GetItemName()
    {
        return gameObject.name;
    }

    /// <summary>
    /// Unknown drinks stay unnamed unless the player with this id has the pharmacists_eye passive;
    /// if no player has that id the normal name is returned. Blueprint names are rewritten to item
    /// keys: "blueprint_weapon_pistol" becomes "item_pistol", and relics get "_passive" appended.
    /// </summary>
    public string GetLocalizedItemName(int playerId)
    {
        if (_ItemType == eItemType.drink)
        {
            foreach (PlayerEntity player in MapData._Players)
            {
                if (player._PlayerId == playerId && !player.HasPassiveItem(ePassiveType.pharmacists_eye))
                {
                    return LocalizationManager._Instance.GetLocalizedText("item_unknown_drink");
                }
            }
        }

        if (_ItemType == eItemType.blueprint_item)
        {
            string t = gameObject.name;
            switch (BluePrintCategory)
            {
                case eBluePrintCategory.abilities:
                    {
                        t = t.Replace("blueprint_", string.Empty);
                        break;
                    }
                case eBluePrintCategory.clothes:
                    {
                        t = t.Replace("blueprint_", "item_");
                        break;
                    }
                case eBluePrintCategory.weapons:
                    {
                        t = t.Replace("blueprint_weapon_", "item_");
                        break;
                    }
                case eBluePrintCategory.spells:
                    {
                        t = t.Replace("blueprint_spell_", "item_");
                        break;
                    }
                case eBluePrintCategory.relics:
                    {
                        t = t.Replace("blueprint_passive_", "item_");
                        t += "_passive";
                        break;
                    }
            }
            return LocalizationManager._Instance.GetLocalizedText(t);
        }

        return LocalizationManager._Instance.GetLocalizedText("item_" + gameObject.name);
    }

    /// <summary>
    /// Builds the description text: drinks as in the name, blueprints from a rarity and category
    /// key, spells with their rounded recharge time, weapons from their damage list, food with its
    /// heal value set as a localization variable.
    /// </summary>
    public string GetLocalizedItemDescription(int playerId)
    {
        if (_ItemType == eItemType.drink)
        {
            foreach (PlayerEntity player in MapData._Players)
            {
                if (player._PlayerId == playerId && !player.HasPassiveItem(ePassiveType.pharmacists_eye))
                {
                    return LocalizationManager._Instance.GetLocalizedText("itemdesc_unknown_drink");
                }
            }
        }

        if (_ItemType == eItemType.blueprint_item)
        {
            // Starts empty, so rarities or categories without a case return an empty string.
            string t = string.Empty;
            switch (ItemRarity)
            {
                case GameManager.eItemRarity.common:
                    {
                        switch (BluePrintCategory)
                        {
                            case eBluePrintCategory.abilities:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_ability_common");
                                    break;
                                }
                            case eBluePrintCategory.clothes:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_clothing_common");
                                    break;
                                }
                            case eBluePrintCategory.weapons:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_weapon_common");
                                    break;
                                }
                            case eBluePrintCategory.spells:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_spell_common");
                                    break;
                                }
                            case eBluePrintCategory.relics:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_relic_common");
                                    break;
                                }
                        }

                        break;
                    }
                case GameManager.eItemRarity.rare:
                    {
                        switch (BluePrintCategory)
                        {
                            case eBluePrintCategory.abilities:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_ability_rare");
                                    break;
                                }
                            case eBluePrintCategory.clothes:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_clothing_rare");
                                    break;
                                }
                            case eBluePrintCategory.weapons:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_weapon_rare");
                                    break;
                                }
                            case eBluePrintCategory.spells:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_spell_rare");
                                    break;
                                }
                            case eBluePrintCategory.relics:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_relic_rare");
                                    break;
                                }
                        }
                        break;
                    }
                case GameManager.eItemRarity.epic:
                    {
                        switch (BluePrintCategory)
                        {
                            case eBluePrintCategory.abilities:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_ability_epic");
                                    break;
                                }
                            case eBluePrintCategory.clothes:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_clothing_epic");
                                    break;
                                }
                            case eBluePrintCategory.weapons:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_weapon_epic");
                                    break;
                                }
                            case eBluePrintCategory.spells:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_spell_epic");
                                    break;
                                }
                            case eBluePrintCategory.relics:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_relic_epic");
                                    break;
                                }
                        }
                        break;
                    }
                case GameManager.eItemRarity.legendary:
                    {
                        switch (BluePrintCategory)
                        {
                            case eBluePrintCategory.abilities:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_ability_legendary");
                                    break;
                                }
                            case eBluePrintCategory.clothes:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_clothing_legendary");
                                    break;
                                }
                            case eBluePrintCategory.weapons:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_weapon_legendary");
                                    break;
                                }
                            case eBluePrintCategory.spells:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_spell_legendary");
                                    break;
                                }
                            case eBluePrintCategory.relics:
                                {
                                    t += LocalizationManager._Instance.GetLocalizedText("blueprint_relic_legendary");
                                    break;
                                }
                        }

                        break;
                    }
            }
            return t;
        }

        if (_ItemType == eItemType.spell_item)
        {
            string t = LocalizationManager._Instance.GetLocalizedText("itemdesc_" + gameObject.name);
            t += "\n";
            t += LocalizationManager._Instance.GetLocalizedText("skill_recharge_time");
            t += " ";
            // Cooldown shown with no decimals, so 12.6 s reads 13.
            t += SpellParameters.SpellProperty.CoolDownTimeDefault.ToString("0");
            t += " ";
            t += LocalizationManager._Instance.GetLocalizedText("skill_seconds");
            return t;
        }

        if (IsWeaponItem())
        {
            string t = string.Empty;
            // Weapons that fire a projectile describe the projectile's damages instead of their
            // own.
            ItemEntity hitEffecttem = this;
            if (ProjectileInstance)
            {
                hitEffecttem = ProjectileInstance;
            }
            for (int i = 0; i < hitEffecttem.Damages.Length; i++)
            {
                // Every damage after the first starts a new line with "+ ".
                if (i > 0)
                {
                    t += "\n";
                    t += "+ ";
                }

                string dmgOrEffect = string.Empty;

                switch (hitEffecttem.Damages[i].DamageType)
                {
                    case DamageableEntity.eDamageType.normal:
                    case DamageableEntity.eDamageType.bullet:
                    case DamageableEntity.eDamageType.arrow:
                        {
                            dmgOrEffect = "normal";
                            break;
                        }
                    case DamageableEntity.eDamageType.explosion:
                        {
                            dmgOrEffect = "explosion";
                            break;
                        }
                    case DamageableEntity.eDamageType.bleed:
                        {
                            dmgOrEffect = "bleed";
                            break;
                        }
                    case DamageableEntity.eDamageType.fire:
                        {
                            dmgOrEffect = "fire";
                            break;
                        }
                    case DamageableEntity.eDamageType.dark_fire:
                        {
                            dmgOrEffect = "dark_fire";
                            break;
                        }
                    case DamageableEntity.eDamageType.ice:
                        {
                            dmgOrEffect = "ice";
                            break;
                        }
                    case DamageableEntity.eDamageType.acid:
                        {
                            dmgOrEffect = "acid";
                            break;
                        }
                    case DamageableEntity.eDamageType.poison:
                        {
                            dmgOrEffect = "poison";
                            break;
                        }
                    case DamageableEntity.eDamageType.smoke:
                        {
                            dmgOrEffect = "smoke";
                            break;
                        }
                    case DamageableEntity.eDamageType.electricity:
                        {
                            dmgOrEffect = "electricity";
                            break;
                        }
                    case DamageableEntity.eDamageType.oil:
                        {
                            dmgOrEffect = "oil";
                            break;
                        }
                    case DamageableEntity.eDamageType.water:
                        {
                            dmgOrEffect = "water";
                            break;
                        }
                }

                // Damage over time shows damage per second and duration: 3 every 0.5 s for 4 s
                // reads "6 <label> 4 <seconds>". Oil and water show only the duration.
                if (hitEffecttem.Damages[i].DOT)
                {
                    dmgOrEffect = LocalizationManager._Instance.GetLocalizedText("weapon_" + dmgOrEffect + "_damage_dot");
                    switch (BluePrintType)
                    {
                        case eBluePrintType.flare_gun_burst_shot:
                            {
                                t += "4 x ";
                                break;
                            }
                    }

                    switch (hitEffecttem.Damages[i].DamageType)
                    {
                        case DamageableEntity.eDamageType.oil:
                        case DamageableEntity.eDamageType.water:
                            {
                                t += dmgOrEffect + " " + hitEffecttem.Damages[i].DOTFullSec + " " + LocalizationManager._Instance.GetLocalizedText("weapon_seconds");
                                break;
                            }
                        default:
                            {
                                t += (hitEffecttem.Damages[i].Damage / hitEffecttem.Damages[i].DOTPeriodSec).ToString("0.#") + " " + dmgOrEffect + " " + hitEffecttem.Damages[i].DOTFullSec + " " + LocalizationManager._Instance.GetLocalizedText("weapon_seconds");
                                break;
                            }
                    }
                }
                else
                {
                    // Direct damage shows the label, then any multiplier prefix and the value, so
                    // an assault rifle reads "<label> 3 x 12"; oil and water omit the value.
                    dmgOrEffect = LocalizationManager._Instance.GetLocalizedText("weapon_" + dmgOrEffect + "_damage");
                    t += dmgOrEffect;
                    t += " ";
                    if (_ItemType == eItemType.assault_rifle)
                    {
                        if (BluePrintType == eBluePrintType.assault_rifle_with_smoke_grenade_launcher)
                        {
                            t += "3 x ";
                        }
                        else
                        {
                            t += "3 x ";
                        }
                    }
                    switch (BluePrintType)
                    {
                        case eBluePrintType.flare_gun_burst_shot:
                            {
                                t += "4 x ";
                                break;
                            }
                    }

                    switch (hitEffecttem.Damages[i].DamageType)
                    {
                        case DamageableEntity.eDamageType.oil:
                        case DamageableEntity.eDamageType.water:
                            {
                                break;
                            }
                        default:
                            {
                                t += hitEffecttem.Damages[i].Damage.ToString("0.#");
                                break;
                            }
                    }
                }
            }

            // These blueprints add their own description text as an extra line.
            switch (BluePrintType)
            {
                case eBluePrintType.assault_rifle_with_smoke_grenade_launcher:
                case eBluePrintType.pistol_dark_fire:
                case eBluePrintType.shock_gun_big_ball:
                case eBluePrintType.melee_2handed_shovel_warrior:
                case eBluePrintType.chainsaw_windstorm:
                case eBluePrintType.sword_blade_wind:
                    {
                        t += "\n";
                        t += "+ ";
                        t += LocalizationManager._Instance.GetLocalizedText("itemdesc_" + gameObject.name);
                        break;
                    }
            }

            // Adds one line per special damage type present, with dark fire always added for the
            // dark fire pistol.
            bool extraDamageBleed = false;
            bool extraDamagePoison = false;
            bool extraDamageFire = false;
            bool extraDamageDarkFire = false;
            bool extraDamageElectricity = false;

            for (int i = 0; i < hitEffecttem.Damages.Length; i++)
            {
                switch (hitEffecttem.Damages[i].DamageType)
                {
                    case DamageableEntity.eDamageType.bleed: extraDamageBleed = true; break;
                    case DamageableEntity.eDamageType.poison: extraDamagePoison = true; break;
                    case DamageableEntity.eDamageType.fire: extraDamageFire = true; break;
                    case DamageableEntity.eDamageType.dark_fire: extraDamageDarkFire = true; break;
                    case DamageableEntity.eDamageType.electricity: extraDamageElectricity = true; break;
                }
            }

            switch (BluePrintType)
            {
                case eBluePrintType.pistol_dark_fire:
                    {
                        extraDamageDarkFire = true;
                        break;
                    }
            }

            if (extraDamageBleed)
            {
                t += "\n";
                t += LocalizationManager._Instance.GetLocalizedText("item_extra_damage_bleed");
            }

            if (extraDamagePoison)
            {
                t += "\n";
                t += LocalizationManager._Instance.GetLocalizedText("item_extra_damage_poison");
            }

            if (extraDamageFire)
            {
                t += "\n";
                t += LocalizationManager._Instance.GetLocalizedText("item_extra_damage_fire");
            }

            if (extraDamageDarkFire)
            {
                t += "\n";
                t += LocalizationManager._Instance.GetLocalizedText("item_extra_damage_dark_fire");
            }

            if (extraDamageElectricity)
            {
                t += "\n";
                t += LocalizationManager._Instance.GetLocalizedText("item_extra_damage_electricity");
            }

            if (hitEffecttem.Piercing)
            {
                t += "\n";
                t += LocalizationManager._Instance.GetLocalizedText("item_piercing_projectile");
            }

            return t;
        }

        // The heal value is pushed as a variable before the text lookup, so the text can insert
        // it.
        if (_ItemType == eItemType.food)
        {
            switch (FoodType)
            {
                case eFoodType.pear:
                    LocalizationManager._Instance._Variables.AddInt(Constants.ItemEntity_eFoodType_pear_healValue);
                    break;
                case eFoodType.donut:
                    LocalizationManager._Instance._Variables.AddInt(Constants.ItemEntity_eFoodType_donut_healValue);
                    break;
                case eFoodType.duck_leg:
                    LocalizationManager._Instance._Variables.AddInt(Constants.ItemEntity_eFoodType_duck_leg_healValue);
                    break;
            }
            return LocalizationManager._Instance.GetLocalizedText("itemdesc_" + gameObject.name);
        }

        return LocalizationManager._Instance.GetLocalizedText("itemdesc_" + gameObject.name);
    }

    /// <summary>
    /// Lists at most two modifiers, primary first, then unarmed, then resistance, one per line, and
    /// always ends with "\n..."; with none the result is just that ending.
    /// </summary>
    public string GetLocalizedClothShortDescription()
    {
        string t = string.Empty;
        int numMods = 2;
        int idxMods = 0;

        for (int i = 0; i < _PlayerStatisticsModifiers.PrimaryStatisticsModifiers.Length; i++)
        {
            if (idxMods == numMods)
                break;

            if (t.Length > 0)
            {
                t += "\n";
            }
            t = t + GetIDString(_PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].ID) + ": ";
            t += _PlayerStatisticsModifiers.PrimaryStatisticsModifiers[i].GetValueString();

            idxMods += 1;
        }

        for (int i = 0; i < _PlayerStatisticsModifiers.UnarmedExtraDamageModifiers.Length; i++)
        {
            if (idxMods == numMods)
                break;

            if (t.Length > 0)
            {
                t += "\n";
            }
            t = t + GetIDString(_PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[i].ID) + ": ";
            t += _PlayerStatisticsModifiers.UnarmedExtraDamageModifiers[i].GetValueString();

            idxMods += 1;
        }

        for (int i = 0; i < _PlayerStatisticsModifiers.ResistanceModifiers.Length; i++)
        {
            if (idxMods == numMods)
                break;

            if (t.Length > 0)
            {
                t += "\n";
            }
            t = t + GetIDString(_PlayerStatisticsModifiers.ResistanceModifiers[i].ID) + ": ";
            t += _PlayerStatisticsModifiers.ResistanceModifiers[i].GetValueString();

            idxMods += 1;
        }

        t += "\n...";

        return t;
    }

    /// <summary>
    /// Shows or hides the shadow if there is one.
    /// </summary>
    public void SetShadowVisible(bool visible)
    {
        if (Shadow)
        {
            Shadow.SetVisible(visible);
        }
    }

    /// <summary>
    /// Keeps the shadow one step behind the item and the trail at the item's order.
    /// </summary>
    public override void SetSortingOrder(float posZ)
    {
        base.SetSortingOrder(posZ);
        if (Shadow)
        {
            Shadow.SetSortingOrderByInt(_SortingOrder - 1);
        }

        if (_TrailRenderer)
        {
            _TrailRenderer.sortingOrder = _SortingOrder;
        }
    }

    public override void SetSortingOrderByInt(int sortingOrder)
    {
        base.SetSortingOrderByInt(sortingOrder);
        if (Shadow)
        {
            Shadow.SetSortingOrderByInt(_SortingOrder - 1);
        }

        if (_TrailRenderer)
        {
            _TrailRenderer.sortingOrder = _SortingOrder;
        }
    }

    /// <summary>
    /// A physics collision damps horizontal throw speed by the bounciness without reversing it.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        ThrowingDeltaXPerSec *= _Bounciness;
        ThrowingDeltaZPerSec *= _Bounciness;
    }

    // animations
    public void ChangeSprites(string id, GameObject otherGameObject)
    {
        if (_ChangeSprites.Length == 0)
            return;
        int idx = 0;
        for (int i = 0; i < _ChangeSprites.Length; i++)
        {
            if (_ChangeSprites[i].ID == id)
            {
                idx = i;
                break;
            }
        }
        Transform[] tfs;
        if (otherGameObject != null)
        {
            tfs = otherGameObject.transform.GetComponentsInChildren<Transform>(true);
        }
        else
        {
            tfs = transform.GetComponentsInChildren<Transform>(true);
        }
        foreach (Sprite s in _ChangeSprites[idx].Sprites)
        {
            foreach (Transform tf in tfs)
            {
                if (tf.gameObject.name == s.name)
                {
                    tf.GetComponent<SpriteRenderer>().sprite = s;
                }
            }
        }
    }

    private void EnableCollisionWithEntities()
    {
        CollisionWithEntitiesEnabled = true;
    }

    /// <summary>
    /// Returns the grounded player nearest in xz, or null when even the nearest is farther than
    /// range; distances are compared squared, so range 6 means 36.
    /// </summary>
    protected PlayerEntity FindClosestPlayerOnGround(float range)
    {
        PlayerEntity closestPlayer = null;
        float closestPlayerDist = float.PositiveInfinity;

        foreach (PlayerEntity player in MapData._Players)
        {
            if (player.IsMidAir())
                continue;

            DiffVector2.x = player.transform.position.x - transform.position.x;
            DiffVector2.y = player.transform.position.z - transform.position.z;

            float distSQR = DiffVector2.sqrMagnitude;

            if (distSQR < closestPlayerDist)
            {
                closestPlayer = player;
                closestPlayerDist = distSQR;
            }
        }

        if (closestPlayerDist > (range * range))
        {
            closestPlayer = null;
        }

        return closestPlayer;
    }

    /// <summary>
    /// Plays the swing or throw sound for the held item type; melee sounds pick variant 1 or 2,
    /// swords 1 to 3.
    /// </summary>
    public void PlayWeaponAttackAnimSound()
    {
        switch (_ItemType)
        {
            case eItemType.chainsaw:
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "chainsaw");
                    break;
                }
            case eItemType.melee_1handed:
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "melee_" + UnityEngine.Random.Range(1, 3));
                    break;
                }
            case eItemType.melee_2handed:
                {
                    switch (BluePrintType)
                    {
                        case eBluePrintType.melee_2handed_shovel:
                        case eBluePrintType.melee_2handed_shovel_poison:
                        case eBluePrintType.melee_2handed_shovel_cold:
                        case eBluePrintType.melee_2handed_shovel_warrior:
                            SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "shovel_" + UnityEngine.Random.Range(1, 3));
                            break;
                        default:
                            SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "melee_" + UnityEngine.Random.Range(1, 3));
                            break;
                    }
                    break;
                }
            case eItemType.sword:
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "sword_" + UnityEngine.Random.Range(1, 4));
                    break;
                }
            case eItemType.throwable_light:
            case eItemType.throwable_heavy:
            case eItemType.molotov:
            case eItemType.frag_grenade:
            case eItemType.gas_grenade:
            case eItemType.acid_bottle:
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "throw_item");
                    break;
                }
        }
    }

    /// <summary>
    /// Plays the firing sound for weapons that launch a projectile.
    /// </summary>
    public void PlayWeaponAttackProjectileSound()
    {
        switch (_ItemType)
        {
            case eItemType.grenade_launcher:
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "grenade_launcher");
                    break;
                }
            case eItemType.assault_rifle:
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "assault_rifle");
                    break;
                }
            case eItemType.crossbow:
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "crossbow");
                    break;
                }
            case eItemType.flare_gun:
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "flare_gun");
                    break;
                }
            case eItemType.pistol:
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "pistol");
                    break;
                }
            case eItemType.rpg:
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "rpg");
                    break;
                }
        }
    }

    /// <summary>
    /// Plays the firing sound for weapons that damage without a projectile.
    /// </summary>
    public void PlayWeaponAttackDamageWithoutProjectileSound()
    {
        switch (_ItemType)
        {
            case eItemType.flamethrower:
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "flamethrower");
                    break;
                }
            case eItemType.shotgun:
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "shotgun");
                    break;
                }
            case eItemType.shock_gun:
                {
                    SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "shock_gun");
                    break;
                }
        }
    }

    /// <summary>
    /// Passes the start time to Enter_attack through _AnimatorPlayTime and resets it at once, so
    /// later entries start from the beginning.
    /// </summary>
    public void StartWeaponAttackAnim(float time = 0f)
    {
        if (_Animator.HasState(0, _Hash_attack))
        {
            _AnimatorPlayTime = time;

            SetAnimState(eAnimState.attack);

            _AnimatorPlayTime = 0;
        }
    }

    public void StartWeaponAttackExecutionAnim()
    {
        if (_Animator.HasState(0, _Hash_attack))
        {
            SetAnimState(eAnimState.attack_execution);
        }
    }

    /// <summary>
    /// Starts the looping attack effect for two-handed melee weapons and swords; the stop method
    /// below mirrors it.
    /// </summary>
    public void PlayWeaponAttackEffectLoop()
    {
        switch (_ItemType)
        {
            case eItemType.melee_2handed:
            case eItemType.sword:
                {
                    PlayEffect("attack_loop", GetFacingRight());
                    break;
                }
        }
    }

    public void StopWeaponAttackEffectLoop()
    {
        switch (_ItemType)
        {
            case eItemType.melee_2handed:
            case eItemType.sword:
                {
                    StopEffect("attack_loop");
                    break;
                }
        }
    }

    /// <summary>
    /// Spell objects use ground-unit blocking rules when moving.
    /// </summary>
    private bool IsGroundUnit()
    {
        switch (_ItemType)
        {
            case eItemType.spell_chest_item:
            case eItemType.spell_trap_item:
            case eItemType.spell_oil_barrel_item:
            case eItemType.spell_music_box_item:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Blocked if the map blocks the destination, a small door exit area is there, or the
    /// destination ground is more than 0.3 above the current height: y 1 against ground 1.5 is
    /// blocked. It leaves GroundPos at the destination's ground.
    /// </summary>
    protected override bool IsBlockOrHigh(Vector3 fromPos, Vector3 toPos, bool groundUnit)
    {
        if (MapData.IsBlock(toPos, groundUnit))
        {
            return true;
        }

        if (MapData.GetDoorExitSmallArea(toPos) != null)
        {
            return true;
        }

        CalculateGroundPos(toPos, false);

        if (fromPos.y < GroundPos.y - 0.3f)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Static weapon classifications by item type, used without an instance.
    /// </summary>
    public static bool IsMelee(eItemType type)
    {
        switch (type)
        {
            case eItemType.melee_2handed:
            case eItemType.melee_1handed:
            case eItemType.sword:
            case eItemType.chainsaw:
                return true;
            default:
                return false;
        }
    }

    public static bool IsOneHanded(eItemType type)
    {
        switch (type)
        {
            case eItemType.projectile_pistol:
            case eItemType.projectile_flare:
            case eItemType.pistol:
            case eItemType.flare_gun:
            case eItemType.shock_gun:
            case eItemType.melee_1handed:
            case eItemType.sword:
                return true;
            default:
                return false;
        }
    }

    public static bool IsTwoHanded(eItemType type)
    {
        switch (type)
        {
            case eItemType.projectile_acid_rocket:
            case eItemType.projectile_emp_rocket:
            case eItemType.shotgun:
            case eItemType.assault_rifle:
            case eItemType.melee_2handed:
            case eItemType.chainsaw:
            case eItemType.crossbow:
            case eItemType.rpg:
            case eItemType.grenade_launcher:
            case eItemType.projectile_assault_rifle:
            case eItemType.projectile_fire_arrow:
            case eItemType.flamethrower:
                return true;
            default:
                return false;
        }
    }

    public static bool IsFireArm(eItemType type)
    {
        switch (type)
        {
            case eItemType.projectile_turret_machinegun:
            case eItemType.projectile_turret_flare:
            case eItemType.projectile_turret_emp:
            case eItemType.projectile_acid_rocket:
            case eItemType.projectile_emp_rocket:
            case eItemType.projectile_pistol:
            case eItemType.projectile_assault_rifle:
            case eItemType.projectile_flare:
            case eItemType.projectile_boom:
            case eItemType.projectile_boom_dot:
            case eItemType.shotgun:
            case eItemType.pistol:
            case eItemType.flare_gun:
            case eItemType.assault_rifle:
            case eItemType.rpg:
            case eItemType.grenade_launcher:
                return true;
            default:
                return false;
        }
    }

    public static bool IsFireDamageWeapon(eItemType type)
    {
        switch (type)
        {
            case eItemType.flare_gun:
            case eItemType.crossbow:
            case eItemType.projectile_flare:
            case eItemType.projectile_fire_arrow:
            case eItemType.projectile_turret_flare:
            case eItemType.molotov:
            case eItemType.flamethrower:
                return true;
            default:
                return false;
        }
    }

    public static bool IsProjectileWeapon(eItemType type)
    {
        switch (type)
        {
            case eItemType.projectile_pistol:
            case eItemType.projectile_assault_rifle:
            case eItemType.projectile_boom:
            case eItemType.projectile_boom_dot:
            case eItemType.projectile_acid_rocket:
            case eItemType.projectile_emp_rocket:
            case eItemType.pistol:
            case eItemType.flare_gun:
            case eItemType.assault_rifle:
            case eItemType.rpg:
            case eItemType.grenade_launcher:
            case eItemType.projectile_turret_machinegun:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Spawns the pet at the item, parents it to a player owner's PlayerStuff, gives it the owner's
    /// team and turns it to face the same way as the owner.
    /// </summary>
    public void CreatePet(DamageableEntity owner)
    {
        GameObject obj = GameManager._Instance.CreateGameObject(PetPrefab, transform.position, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
        if (owner is PlayerEntity)
        {
            obj.transform.parent = (owner as PlayerEntity).PlayerStuff.transform;
        }
        PetInstance = obj.GetComponent<PetEntity>();

        PetInstance.SetTeamLeaderEntity(owner.GetTeamLeaderEntity());

        PetInstance.Initialize();
        PetInstance.SetOwner(owner);
        if (PetInstance.GetFacingRight() != owner.GetFacingRight())
        {
            PetInstance.Flip();
        }
    }

    public void DeletePet()
    {
        if (PetInstance)
        {
            GameObject.Destroy(PetInstance.gameObject);
        }
    }

    public void SetPetDeltaPosition(int petOrdinalNumber, int numAllPets)
    {
        if (PetInstance)
        {
            PetInstance.SetDeltaPosition(petOrdinalNumber, numAllPets);
        }
    }

    /// <summary>
    /// Scales the base price by mission and player count, truncated: mission_3 with 3 players gives
    /// price × max(1, 2.4) × 1.5, so 50 becomes 180; with 1 player, 75.
    /// </summary>
    public int GetPrice()
    {
        switch (GameManager._Instance.ActiveMissionType)
        {
            case GameManager.eMissionType.mission_1:
                return (int)(Price * Mathf.Max(1, 0.6f * GameManager._Instance.GetActiveMapData()._Players.Count) * 0.5f);
            case GameManager.eMissionType.mission_2:
                return (int)(Price * Mathf.Max(1, 0.7f * GameManager._Instance.GetActiveMapData()._Players.Count) * 1.0f);
            case GameManager.eMissionType.mission_3:
                return (int)(Price * Mathf.Max(1, 0.8f * GameManager._Instance.GetActiveMapData()._Players.Count) * 1.5f);
            case GameManager.eMissionType.mission_4:
                return (int)(Price * Mathf.Max(1, 0.9f * GameManager._Instance.GetActiveMapData()._Players.Count) * 2.0f);
            case GameManager.eMissionType.mission_5:
                return (int)(Price * Mathf.Max(1, 1.0f * GameManager._Instance.GetActiveMapData()._Players.Count) * 2.5f);
        }
        return (int)(Price * Mathf.Max(1, 1.0f * GameManager._Instance.GetActiveMapData()._Players.Count));
    }

    public void ClearPrice()
    {
        Price = 0;
    }

    /// <summary>
    /// Weapons cost 5 or 10 at even odds and return before rarity scaling; other types get a random
    /// base from their pair and are then scaled by rarity, so an epic 50 becomes 70. Types without
    /// a case keep their previous price.
    /// </summary>
    public void SetPrice()
    {
        if (IsWeaponItem())
        {
            if (UnityEngine.Random.value < 0.5)
            {
                Price = 5;
            }
            else
            {
                Price = 10;
            }
            return;
        }
        else
        {
            switch (_ItemType)
            {
                case eItemType.food:
                    {
                        if (FoodType == eFoodType.pear)
                        {
                            Price = 1;
                        }
                        else if (FoodType == eFoodType.donut)
                        {
                            Price = 2;
                        }
                        else if (FoodType == eFoodType.duck_leg)
                        {
                            Price = 5;
                        }
                        break;
                    }
                case eItemType.drink:
                    {
                        if (UnityEngine.Random.value < 0.5)
                        {
                            Price = 10;
                        }
                        else
                        {
                            Price = 15;
                        }
                        break;
                    }
                case eItemType.active_inventory_item:
                case eItemType.active_inventory_item_deploy:
                case eItemType.active_inventory_item_throw:
                    {
                        if (UnityEngine.Random.value < 0.5)
                        {
                            Price = 10;
                        }
                        else
                        {
                            Price = 15;
                        }
                        break;
                    }
                case eItemType.passive_inventory_item:
                    {
                        if (UnityEngine.Random.value < 0.5)
                        {
                            Price = 40;
                        }
                        else
                        {
                            Price = 50;
                        }
                        break;
                    }
                case eItemType.pendant_inventory_item:
                    {
                        if (UnityEngine.Random.value < 0.5)
                        {
                            Price = 15;
                        }
                        else
                        {
                            Price = 20;
                        }
                        break;
                    }
                case eItemType.cloth:
                    {
                        if (UnityEngine.Random.value < 0.5)
                        {
                            Price = 25;
                        }
                        else
                        {
                            Price = 30;
                        }
                        break;
                    }
                case eItemType.pet_item:
                    {
                        if (UnityEngine.Random.value < 0.5)
                        {
                            Price = 25;
                        }
                        else
                        {
                            Price = 30;
                        }
                        break;
                    }
                case eItemType.blueprint_item:
                    {
                        if (UnityEngine.Random.value < 0.5)
                        {
                            Price = 90;
                        }
                        else
                        {
                            Price = 100;
                        }
                        break;
                    }
                case eItemType.spell_item:
                    {
                        if (UnityEngine.Random.value < 0.5)
                        {
                            Price = 70;
                        }
                        else
                        {
                            Price = 80;
                        }
                        break;
                    }
            }
        }

        switch (ItemRarity)
        {
            case GameManager.eItemRarity.common: Price = (int)(1.0f * Price); break;
            case GameManager.eItemRarity.rare: Price = (int)(1.2f * Price); break;
            case GameManager.eItemRarity.epic: Price = (int)(1.4f * Price); break;
            case GameManager.eItemRarity.legendary: Price = (int)(1.6f * Price); break;
        }
    }

    public override void SetMapData(MapData mapData)
    {
        base.SetMapData(mapData);
        if (Shadow)
        {
            Shadow.SetMapData(mapData);
        }
    }

    /// <summary>
    /// Only the warrior shovel spawns its special object, at the owner's position with the owner's
    /// team and facing, and then starts the cooldown.
    /// </summary>
    public void CreateSpecObjectOnWeaponAttack(DamageableEntity owner)
    {
        if (IsSpecObjectCoolDownTimerFinished() == false)
            return;

        if (BluePrintType == eBluePrintType.melee_2handed_shovel_warrior)
        {
            GameObject obj = GameManager._Instance.CreateGameObject(SpecObjectPrefab, owner.transform.position, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
            SpecialEntity spec = obj.GetComponent<SpecialEntity>();
            spec.SetTeamLeaderEntity(owner.GetTeamLeaderEntity());
            spec.Initialize();
            if (spec.GetFacingRight() != owner.GetFacingRight()) spec.Flip();

            SetSpecObjectCoolDownTimer();
        }
    }

    public bool IsSpecObjectCoolDownTimerFinished()
    {
        if (SpecObjectCoolDownTimer < Time.time)
        {
            return true;
        }

        return false;
    }

    public void SetSpecObjectCoolDownTimer()
    {
        SpecObjectCoolDownTimer = Time.time + SpecObjectCoolDownTime;
    }

    /// <summary>
    /// Plays the impact sound chosen by ImpactSfxType, picking random variants 1 or 2 where names
    /// have a number.
    /// </summary>
    public void PlayImpactSfx(GameObject sfxParentObject)
    {
        switch (ImpactSfxType)
        {
            case eImpactSfxType.nothing:
                {
                    return;
                }
            case eImpactSfxType.bodypart:
                {
                    SoundManager._Instance.PlaySfx(sfxParentObject, SoundManager.eSfxCategory.other, "impact_bodypart");
                    return;
                }
            case eImpactSfxType.chest:
                {
                    SoundManager._Instance.PlaySfx(sfxParentObject, SoundManager.eSfxCategory.other, "landing_chest_" + UnityEngine.Random.Range(1, 3));
                    return;
                }
            case eImpactSfxType.electric:
                {
                    SoundManager._Instance.PlaySfx(sfxParentObject, SoundManager.eSfxCategory.other, "impact_electric");
                    return;
                }
            case eImpactSfxType.explosion:
                {
                    SoundManager._Instance.PlaySfx(sfxParentObject, SoundManager.eSfxCategory.other, "explosion_" + UnityEngine.Random.Range(1, 3));
                    return;
                }
            case eImpactSfxType.explosion_small:
                {
                    SoundManager._Instance.PlaySfx(sfxParentObject, SoundManager.eSfxCategory.other, "explosion_small_" + UnityEngine.Random.Range(1, 3));
                    return;
                }
            case eImpactSfxType.glass:
                {
                    SoundManager._Instance.PlaySfx(sfxParentObject, SoundManager.eSfxCategory.other, "impact_glass");
                    return;
                }
            case eImpactSfxType.metal_barrel:
                {
                    SoundManager._Instance.PlaySfx(sfxParentObject, SoundManager.eSfxCategory.other, "impact_barrel");
                    return;
                }
            case eImpactSfxType.acid:
                {
                    SoundManager._Instance.PlaySfx(sfxParentObject, SoundManager.eSfxCategory.other, "impact_acid");
                    return;
                }
        }
    }

    /// <summary>
    /// Same mapping as the impact sounds, except chest, metal barrel and acid stay silent on
    /// landing.
    /// </summary>
    public void PlayLandingSfx(GameObject sfxParentObject)
    {
        switch (LandingSfxType)
        {
            case eImpactSfxType.nothing:
                {
                    return;
                }
            case eImpactSfxType.bodypart:
                {
                    SoundManager._Instance.PlaySfx(sfxParentObject, SoundManager.eSfxCategory.other, "impact_bodypart");
                    return;
                }
            case eImpactSfxType.chest:
                {
                    return;
                }
            case eImpactSfxType.electric:
                {
                    SoundManager._Instance.PlaySfx(sfxParentObject, SoundManager.eSfxCategory.other, "impact_electric");
                    return;
                }
            case eImpactSfxType.explosion:
                {
                    SoundManager._Instance.PlaySfx(sfxParentObject, SoundManager.eSfxCategory.other, "explosion_" + UnityEngine.Random.Range(1, 3));
                    return;
                }
            case eImpactSfxType.explosion_small:
                {
                    SoundManager._Instance.PlaySfx(sfxParentObject, SoundManager.eSfxCategory.other, "explosion_small_" + UnityEngine.Random.Range(1, 3));
                    return;
                }
            case eImpactSfxType.glass:
                {
                    SoundManager._Instance.PlaySfx(sfxParentObject, SoundManager.eSfxCategory.other, "impact_glass");
                    return;
                }
            case eImpactSfxType.metal_barrel:
                {
                    return;
                }
            case eImpactSfxType.acid:
                {
                    return;
                }
        }
    }

    /// <summary>
    /// Looks up rarity by item name for each inventory kind and by blueprint type for blueprints;
    /// other types keep common.
    /// </summary>
    private void SetItemRarity()
    {
        if (IsWeaponItem())
        {
            ItemRarity = GameManager._Instance.GetWeaponItemRarity(GetItemName());
            return;
        }

        switch (_ItemType)
        {
            case eItemType.passive_inventory_item:
                {
                    ItemRarity = GameManager._Instance.GetPassiveItemRarity(GetItemName());
                    break;
                }
            case eItemType.pendant_inventory_item:
                {
                    ItemRarity = GameManager._Instance.GetPendantRarity(GetItemName());
                    break;
                }
            case eItemType.active_inventory_item:
            case eItemType.active_inventory_item_deploy:
            case eItemType.active_inventory_item_throw:
                {
                    ItemRarity = GameManager._Instance.GetActiveItemRarity(GetItemName());
                    break;
                }
            case eItemType.default_player_item_guitar:
                {
                    ItemRarity = GameManager._Instance.GetGuitarItemRarity(GetItemName());
                    break;
                }
            case eItemType.default_player_item_wheelchair:
                {
                    ItemRarity = GameManager._Instance.GetWheelChairItemRarity(GetItemName());
                    break;
                }
            case eItemType.default_player_item_belt:
                {
                    ItemRarity = GameManager._Instance.GetBeltItemRarity(GetItemName());
                    break;
                }
            case eItemType.default_player_item_crutch:
                {
                    ItemRarity = GameManager._Instance.GetCrutchItemRarity(GetItemName());
                    break;
                }
            case eItemType.cloth:
                {
                    ItemRarity = GameManager._Instance.GetClothItemRarity(GetItemName());
                    break;
                }
            case eItemType.spell_item:
                {
                    ItemRarity = GameManager._Instance.GetSpellItemRarity(GetItemName());
                    break;
                }
            case eItemType.pet_item:
                {
                    ItemRarity = GameManager._Instance.GetPetItemRarity(GetItemName());
                    break;
                }
            case eItemType.blueprint_item:
                {
                    ItemRarity = GameManager._Instance.GetBluePrintItemRarity(BluePrintType);
                    break;
                }
        }
    }

    /// <summary>
    /// Colour of the item name by rarity, with common as default.
    /// </summary>
    public Color GetItemNameColor()
    {
        switch (ItemRarity)
        {
            case GameManager.eItemRarity.common: return Constants.Color_ItemRarity_Common;
            case GameManager.eItemRarity.rare: return Constants.Color_ItemRarity_Rare;
            case GameManager.eItemRarity.epic: return Constants.Color_ItemRarity_Epic;
            case GameManager.eItemRarity.legendary: return Constants.Color_ItemRarity_Legendary;
        }

        return Constants.Color_ItemRarity_Common;
    }

    #region Create Item and drop on floor
    /// <summary>
    /// Spawns an item from the prefab at this position, registers it with the map and tosses it in
    /// a random curve without damage; impact is off, so it lands and rests.
    /// </summary>
    public void CreateItemAndDrop(GameObject prefab, float forceMultiplier = 1)
    {
        if (prefab == null)
            return;

        GameObject obj = GameManager._Instance.CreateGameObject(prefab, transform.position, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
        ItemEntity itemEntity = obj.GetComponent<ItemEntity>();
        itemEntity.Initialize();
        itemEntity.UniqueSortingOrder = true;
        MapData.GetItems().Add(itemEntity);

        itemEntity.SetItemInUse(true);
        itemEntity.SetAnimState(eAnimState.throwing);
        itemEntity.ImpactEnabled = false;

        // Starts 0.1 above this item so the drop does not begin inside the ground.
        Vector3 itemPos = new Vector3(transform.position.x, 0.1f + transform.position.y, transform.position.z);

        itemEntity.ModifyAnimNodeRotation((itemEntity.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, itemEntity.transform.rotation.eulerAngles.y, itemEntity.transform.rotation.eulerAngles.z);
        itemEntity.transform.rotation = Quaternion.identity;
        itemEntity.transform.position = new Vector3(itemPos.x, itemPos.y + ((itemPos.z - transform.position.z) * Constants.AnimRotationXTan), transform.position.z);

        DamageableEntity.ThrowParameters p = new DamageableEntity.ThrowParameters();
        p.Clear();
        p.entityWhoThrown = GetTeamLeaderEntity() is DamageableEntity ? GetTeamLeaderEntity() as DamageableEntity : null;
        p.doDamageWhenThrown = false;
        // Random direction: left or right, 0 to 90 degrees up, and -90 to 90 degrees around the
        // vertical axis, with speed 2.5 to 3.5 and lift 6 to 8, both scaled by forceMultiplier.
        p.throwingRight = UnityEngine.Random.value < 0.5f ? true : false;
        p.directionXY = UnityEngine.Random.Range(0.0f, 90.0f);
        p.directionZ = UnityEngine.Random.Range(-90.0f, 90.0f);
        p.force = forceMultiplier * UnityEngine.Random.Range(2.5f, 3.5f);
        p.forceInCurveY = forceMultiplier * UnityEngine.Random.Range(6.0f, 8.0f);
        p.rotation = 0.0f;
        p.randomRotation = false;

        itemEntity.StartThrowInCurve(p);
    }
    #endregion

    #region guided projectile
    /// <summary>
    /// Finds the nearest valid target ahead of the facing direction and steers toward its z; no
    /// target leaves the last offset in place.
    /// </summary>
    private void CalculateGuidedProjectileDeltaZ()
    {
        DamageableEntity closestDamageableEntity = null;
        float closestDist = float.PositiveInfinity;

        for (int i = 0; i < MapData.GetDamageableEntities().Count; i++)
        {
            DamageableEntity other = MapData.GetDamageableEntities()[i];

            if (other == EntityWhoThrown)
                continue;

            if (other == this)
                continue;

            if (AreWeInSameTeam(other))
                continue;

            if (!other.IsDamageable(EntityWhoThrown))
                continue;

            if (other == EntityLastThrowCollision)
                continue;

            if (GetFacingRight())
            {
                if (other.transform.position.x <= transform.position.x)
                    continue;
            }
            else
            {
                if (other.transform.position.x >= transform.position.x)
                    continue;
            }

            DiffVector2.x = other.transform.position.x - transform.position.x;
            DiffVector2.y = other.transform.position.z - transform.position.z;

            float distSQR = DiffVector2.sqrMagnitude;

            if (distSQR < closestDist)
            {
                closestDamageableEntity = other;
                closestDist = distSQR;
            }
        }

        if (closestDamageableEntity != null)
        {
            float deltaZ = closestDamageableEntity.transform.position.z - transform.position.z;
            // No steering within a quarter diameter of the target's z; otherwise the offset is 0.4
            // × x speed per frame toward it, and the facing sign keeps it positive when flying
            // left: facing right at speed 10, target above in z, 60 fps gives about +0.067.
            if (Mathf.Abs(deltaZ) > 0.25f * _Diameter)
            {
                GuidedProjectileDeltaZ = (GetFacingRight() ? 1 : -1) * Mathf.Sign(deltaZ) * 0.4f * ThrowingDeltaXPerSec * Time.deltaTime;
            }
            else
            {
                GuidedProjectileDeltaZ = 0;
            }
        }
    }
    #endregion
    #endregion
}
