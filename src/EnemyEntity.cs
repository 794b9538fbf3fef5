/*
 * Sets up hostile characters and runs the first group of their AI states. Awake and Initialize set
 * the physics layer, a random per-instance Multiplier, default attack distances, HP, the HP bar,
 * an execution sign attached to a head node and the spell inventory, then pick a starting AI
 * state. UpdateAIState sends each state's enter and exit flags to matching Enter_/Exit_ methods,
 * and each of those stops early when OnAIStateEnter or OnAIStateExit returns false. Each
 * Update_move_ method steers toward a point offset from AI_TargetOpponent and outputs sign-only
 * horizontal and vertical inputs. It returns true once it has handed control to SetAIState or
 * ChooseAIState. Enter methods set TargetPosDeltaZ, EntityInteractionDistanceZMultiplier,
 * LastPosForAIMovement and MoveBackModeEnabled, and the matching Exit methods reset them.
 */
using System.Collections.Generic;
using UnityEngine;

// The base for all hostile entities (enemies, elites, bosses)
public partial class EnemyEntity : CharacterEntity
{
    /// <summary>
    /// Reach of each attack kind. In Awake the light, heavy and special values also become the max
    /// attack distances when those are left at 0.
    /// </summary>
    public float _LightAttackDamageRange = 1.1f;
    public float _HeavyAttackDamageRange = 1.1f;
    public float _SpecialAttackDamageRange = 1.0f;
    public float _RunAttackDamageRange = 1.0f;
	public float _BackAttackDamageRange = 1.1f;
	public float _PushAttackDamageRange = 1.0f;

    public string _ExecutionCategory = "e1";
    public GameObject ExecutedChainsawPrefab = null;
    public GameObject ExecutedSwordPrefab = null;
    public GameObject HeadPrefab = null;
    public GameObject HelmetPrefab = null;
    public GameObject ArmLeftPrefab = null;
    public GameObject ArmRightPrefab = null;
    public GameObject BodyPrefab = null;
    public GameObject LegLeftPrefab = null;
    public GameObject LegRightPrefab = null;

    // AI Enemies
    [Header("AI Enemies")]
    public bool AI_PlayerIsMyEnemy = true;

    // AI Choose Oppenent Weight
    [Header("AI Choose Oppenent Weight (player, my_enemies)")]
    public float[] AI_ChooseOpponentWeight = new float[2] { 50.0f, 50.0f };

    [HideInInspector]
    public HPBar HPBar = null;

    /// <summary>
    /// Guard-position anchor with a movement radius of 2 and an attack radius of 8 by default.
    /// Initialize picks guard_position for enemies spawned at ground height.
    /// </summary>
    protected Vector3 AI_guard_position = Vector3.zero;
    protected float AI_guard_position_MoveAreaRadius = 2.0f;
    protected float AI_guard_position_AttackAreaRadius = 8.0f;
    private Vector3 AI_maul_position = Vector3.zero;
    protected float AI_maul_AttackAreaRadius = 2.0f;
    private Vector3 AttackChargePos = Vector3.zero;

    [HideInInspector]
    public bool FirstComebackAttack = true;

    private float AttackChargeHorizMoving = 0.0f;
    private float AttackChargeVertMoving = 0.0f;
    private float AttackSpinHorizMoving = 0.0f;
    private float AttackSpinVertMoving = 0.0f;
    private float AttackSpinVertChangeTime = 0.0f;
    private int AttackSpinVertChangeNum = 0;
    private bool Executable = false;
    private bool ReadyForExecutable = false;
    protected bool ExecutionStarted = false;
    [HideInInspector]
    protected Entity ExecutionSignUI = null;
    // AI Update Random Target Weight
    [Header("AI Update Random Target Weight (nothing, pos, opponent)")]
    public float[] AI_UpdateRandomTargetWeight = new float[3] { 20.0f, 20.0f, 40.0f };
    /// <summary>
    /// Names the three indices of AI_UpdateRandomTargetWeight. Enter_AI_idle compares the index
    /// returned by GameManager.RandomChoose against nothing (0).
    /// </summary>
    protected enum ai_update_random_target
    {
        nothing = 0,
        pos,
        opponent
    }
    /// <summary>
    /// Search radii for items near the enemy: 4 for moving toward an item and 2 for reaching it
    /// from attack range.
    /// </summary>
    [Header("AI Find Item Nearby")]
    public float AI_FindItemNearbyRangeMove = 4.0f;
    public float AI_FindItemNearbyRangeAttack = 2.0f;

    // AI Category
    public eEnemyCategory _EnemyCategory;

    [Header("AI Unarmed Attack Variations")]
    public eAIUnarmedAttack[] AI_UnarmedAttackVariations = new eAIUnarmedAttack[4] { eAIUnarmedAttack.light_or_heavy_attack, eAIUnarmedAttack.light_attack, eAIUnarmedAttack.heavy_attack, eAIUnarmedAttack.retreat };

    // AI Unarmed Combination_attack
    [Header("AI Unarmed Combination_attack")]
    public eAnimState[] AI_UnarmedAttackCombination = new eAnimState[3] { eAnimState.attack_light, eAnimState.attack_heavy, eAnimState.attack_light };
    /// <summary>
    /// Counters into the unarmed variation and combination arrays declared above. The
    /// light-or-heavy weights default to 20 each, so neither choice is favoured.
    /// </summary>
    protected int AIUnarmedAttackIdx = 0;
    private int AIUnarmedAttackCombinationIdx = 0;
    private bool AIUnarmedAttackCombinationProgress = false;
    protected float[] AI_Unarmed_light_or_heavy_attack_Weight = new float[2] { 20.0f, 20.0f };

    [Header("AI Armed Attack Variations")]
    public eAIArmedAttack[] AI_ArmedAttackVariations = new eAIArmedAttack[6] { eAIArmedAttack.weapon, eAIArmedAttack.weapon, eAIArmedAttack.weapon_or_last, eAIArmedAttack.weapon_or_last, eAIArmedAttack.weapon_or_last, eAIArmedAttack.retreat };
    private int AIArmedAttackIdx = 0;

    // Execution Type
    public eLightAttackCategory _LightAttackCategory = eLightAttackCategory.unarmed;

    // Category of the heavy attack that should be used when executing
    public eHeavyAttackCategory _HeavyAttackCategory = eHeavyAttackCategory.unarmed;

    // Types of special attacks
    public eSpecialAttackCategory _SpecialAttackCategory = eSpecialAttackCategory.nothing;

    // Category of the heavy attack that should be used when executing from the back
    public eBackAttackCategory _BackAttackCategory = eBackAttackCategory.nothing;

    // AI keep_distance EndTimes
    [Header("AI keep_distance EndTimes")]
    public float AI_keep_distance_EndTime_Player_Min = 1.0f;
    public float AI_keep_distance_EndTime_Player_Max = 3.0f;
    public float AI_keep_distance_EndTime_Enemy_Min = 1.0f;
    public float AI_keep_distance_EndTime_Enemy_Max = 4.0f;

    [HideInInspector]
    public float AI_idle_EndTime = 0.0f;
    protected float AI_keep_distance_EndTime = 0.0f;
    /// <summary>
    /// Deadline for move_to_keep_distance. Enter sets it 2 to 4 seconds ahead and Exit sets it to
    /// 0. The update only checks it when it is above 0, so 0 means no deadline.
    /// </summary>
    protected float AI_move_to_keep_distance_EndTime = 0.0f;
    protected float AI_guard_position_MoveTime = 0.0f;
    protected float AI_guard_position_HP = 0.0f;

    /// <summary>
    /// A max distance of 0 means "use the damage range": Awake replaces a zero
    /// _LightAttackMaxDistance with _LightAttackDamageRange, so it becomes 1.1 by default. Min
    /// distances stay 0 unless set.
    /// </summary>
    public float _LightAttackMaxDistance = 0.0f;
    public float _LightAttackMinDistance = 0.0f;
    public float _HeavyAttackMaxDistance = 0.0f;
    public float _HeavyAttackMinDistance = 0.0f;
    public float _SpecialAttackMaxDistance = 0.0f;
    public float _SpecialAttackMinDistance = 0.0f;
    public float _RunAttackAnimDamageEventFrame = 0.0f;

    public GameManager.eEnemyType _EnemyType;
    public GameObject[] DefaultSpells = null;
    public ResistanceModifierWithValue[] ResistanceModifiers = null;

    // My Enemies
    public eEnemyCategory[] AI_MyEnemies = null;

    protected eAnimState AttackAnimState;

    /// <summary>
    /// The Update_move_ methods below declare a local AI_TargetPos that hides this field, so they
    /// never write to it.
    /// </summary>
    protected Vector3 AI_TargetPos = Vector3.zero;
    protected DamageableEntity AI_TargetOpponent = null;
    protected ItemEntity AI_TargetWeaponItemEntityNearby = null;

    /// <summary>
    /// Random z offset added to the opponent's z when building the approach point. Each Enter
    /// method draws it from a different range: ±0.9 or ±1.8 times the interaction z distance, or
    /// the keep-distance range.
    /// </summary>
    protected float TargetPosDeltaZ = 0.0f;

    protected float LastChooseAIDeltaXSign = 0.0f;
    protected int LastChooseAIBehavior = 0;
    protected float LastChooseAIBehaviorTime = 0.0f;
    protected bool ChooseAITargetPosFurther = false;
    /// <summary>
    /// Position seen on the previous movement update. Each Enter resets it to the invalid sentinel
    /// so the first update cannot look stuck. After that, an unchanged position drops the target
    /// and re-chooses a state.
    /// </summary>
    protected Vector3 LastPosForAIMovement = new Vector3(Constants.GroundPosInvalid, Constants.GroundPosInvalid, Constants.GroundPosInvalid);

    private eAIRunAttackPhase AIRunAttackPhase = eAIRunAttackPhase.nothing;
    private float AIRunAttackEndTime = 0.0f;
    private float AIRunAttackHorizontalMoving = 0.0f;

    protected bool FirstAIStateChoose = true;

    [HideInInspector]
    public float AllyLeavingTime = float.PositiveInfinity;

    [Header("Default AI")]
    public eAIState DefaultAIState;

    /// <summary>
    /// Multiplier on the z tolerance used when checking whether the opponent is in reach. Enter
    /// methods set it to 2, 3, 0.5 or a computed value, and every Exit in this class puts it back
    /// to 1.
    /// </summary>
    protected float EntityInteractionDistanceZMultiplier = 1.0f;

    /// <summary>
    /// Initialize copies up to the first four entries into SpellsSelection after the default spells
    /// are added.
    /// </summary>
    private List<ItemEntity> _InventoryItemsSpell;

    /// <summary>
    /// Runs base.Awake first, then sets the layer, the Multiplier and the attack-distance defaults
    /// before Initialize can use them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        gameObject.layer = LayerMask.NameToLayer("Enemy");

        // Per-instance scale between 0.9 and 1.1 applied to run-attack distances. With 1.05, the
        // distance needed to start a run attack is 1.05 times the constant.
        Multiplier = Random.Range(0.9f, 1.1f);

        if (_LightAttackMaxDistance == 0.0f)
        {
            _LightAttackMaxDistance = _LightAttackDamageRange;
        }
        if (_HeavyAttackMaxDistance == 0.0f)
        {
            _HeavyAttackMaxDistance = _HeavyAttackDamageRange;
        }
        if (_SpecialAttackMaxDistance == 0.0f)
        {
            _SpecialAttackMaxDistance = _SpecialAttackDamageRange;
        }
    }

    // Use this for initialization
    public override void Initialize()
    {
        // Initialize can be called more than once, and only the first call does any work.
        if (_Initialized)
        {
            return;
        }

        base.Initialize();

        _CurrentHP = GetModifiedPrimaryStatistic(ePrimaryStatistic.hp, _MaxHP);

        CreateHPBar();

        // The execution sign is created only when the model has a node with this name. Without it,
        // ExecutionSignUI stays null and OnDestroy skips it.
        Transform headTransform = GetNodeTransform("_head_executable_sign");
        if (headTransform != null)
        {
            GameObject execution_sign_prefab = GameManager._Instance.CreateGameObject(GameManager._Instance.ExecutionSignUIPrefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
            ExecutionSignUI = execution_sign_prefab.GetComponent<Entity>();
            // World pose is zeroed, then the sign is parented to the head with zero local offset
            // and rotation, so it follows the head exactly. It starts hidden.
            ExecutionSignUI.transform.position = Vector3.zero;
            ExecutionSignUI.transform.rotation = Quaternion.identity;
            ExecutionSignUI.transform.parent = headTransform;
            ExecutionSignUI.transform.localPosition = Vector3.zero;
            ExecutionSignUI.transform.localRotation = Quaternion.identity;

            ExecutionSignUI.SetVisible(false);
        }

        
        // GroundPos must be current before the height test below.
        CalculateGroundPos(transform.position, false);
        // Start-state priority: a DefaultAIState other than no_ai always wins. Otherwise, an enemy
        // spawned higher than EntityCreateYFromGround minus 1 above ground starts in hang_attack
        // (army types and reinforcement) or idle. An enemy on the ground starts in guard_position.
        if (DefaultAIState != eAIState.no_ai)
        {
            SetAIState(DefaultAIState);
        }
        else if (transform.position.y > GroundPos.y + Constants.EntityCreateYFromGround - 1.0f)
        {
            switch (_EnemyType)
            {
                case GameManager.eEnemyType.army_soldier:
                case GameManager.eEnemyType.army_woman:
                case GameManager.eEnemyType.army_flametrooper:
                case GameManager.eEnemyType.army_commando:
                case GameManager.eEnemyType.reinforcement:
                
                    // The entity starts in the air, so its shadow is snapped to the ground and
                    // faded in over one second.
                    if(Shadow)
                    {
                        SetShadowPositionToGroundPos();
                        Shadow.FadeIn(1.0f, true);
                    }
                
                    SetAIState(eAIState.hang_attack);
                    break;

                default:
		                // In the default branch, only skeletons and elites get the shadow fade-in
		                // before going idle.
		                if(_EnemyType == GameManager.eEnemyType.skeleton || _EnemyCategory == EnemyEntity.eEnemyCategory.elite)
						{
						
                			if(Shadow)
                			{
					            SetShadowPositionToGroundPos();
					            Shadow.FadeIn(1.0f, true);
                			}
						}
                    
                    SetAIState(eAIState.idle);
                    break;
            }
        }
        else
        {
            SetAIState(eAIState.guard_position);
        }

        // Each spell prefab is created under the map, initialized, registered in the map's item
        // list and added to this inventory. Then up to four are placed in SpellsSelection. For
        // example, six spells fill slots 0 to 3.
        if (DefaultSpells.Length > 0)
        {
            for (int i = 0; i < DefaultSpells.Length; i++)
            {
                GameObject SpellItem = GameManager._Instance.CreateGameObject(DefaultSpells[i], Vector3.zero, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
                ItemEntity ItemEntitySpell = SpellItem.GetComponent<ItemEntity>();
                ItemEntitySpell.Initialize();
                MapData.GetItems().Add(ItemEntitySpell);

                AddInventoryItem(ItemEntitySpell);
            }
            for (int i = 0; i < Mathf.Min(4, _InventoryItemsSpell.Count); i++)
            {
                SpellsSelection[i] = _InventoryItemsSpell[i];
            }
        }
        // After the first mission, infected_businessman swaps its second unarmed variation for
        // special_attack. This writes into this enemy's own array.
        if (GameManager._Instance.GetActiveMissionNum() > 1 && _EnemyType == GameManager.eEnemyType.infected_businessman)
        {
            AI_UnarmedAttackVariations[1] = eAIUnarmedAttack.special_attack;
        }

        // These four animal types set CalculateNearestXFromWidth.
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.infected_bulldog:
            case GameManager.eEnemyType.infected_gorilla:
            case GameManager.eEnemyType.infected_tiger:
            case GameManager.eEnemyType.infected_warthog:
                CalculateNearestXFromWidth = true;
                break;
        }
    }

    /// <summary>
    /// The HP bar and execution sign are destroyed together with the enemy.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if(HPBar != null)
        {
            Destroy(HPBar.gameObject);
        }

        if(ExecutionSignUI != null)
        {
            Destroy(ExecutionSignUI.gameObject);
        }
    }

    /// <summary>
    /// Routes the enter and exit flags to the matching state methods. If both flags are true, enter
    /// runs before exit. States without a case are ignored.
    /// </summary>
    protected override void UpdateAIState(eAIState aiState, bool enter, bool exit)
    {
        switch (aiState)
        {
            case eAIState.no_ai:
                if (enter) { Enter_AI_no_ai(); }
                if (exit) { Exit_AI_no_ai(); }
                break;

            case eAIState.idle:
                if (enter) { Enter_AI_idle(); }
                if (exit) { Exit_AI_idle(); }
                break;

            case eAIState.move_to_attack_distance:
                if (enter) { Enter_AI_move_to_attack_distance(); }
                if (exit) { Exit_AI_move_to_attack_distance(); }
                break;

            case eAIState.move_to_run_attack_distance:
                if (enter) { Enter_AI_move_to_run_attack_distance(); }
                if (exit) { Exit_AI_move_to_run_attack_distance(); }
                break;

            case eAIState.move_to_keep_distance:
                if (enter) { Enter_AI_move_to_keep_distance(); }
                if (exit) { Exit_AI_move_to_keep_distance(); }
                break;

            case eAIState.move_to_weapon:
                if (enter) { Enter_AI_move_to_weapon(); }
                if (exit) { Exit_AI_move_to_weapon(); }
                break;

            case eAIState.move_to_pos:
                if (enter) { Enter_AI_move_to_pos(); }
                if (exit) { Exit_AI_move_to_pos(); }
                break;

            case eAIState.attack:
                if (enter) { Enter_AI_attack(); }
                if (exit) { Exit_AI_attack(); }
                break;

            case eAIState.run_attack:
                if (enter) { Enter_AI_run_attack(); }
                if (exit) { Exit_AI_run_attack(); }
                break;

            case eAIState.keep_distance:
                if (enter) { Enter_AI_keep_distance(); }
                if (exit) { Exit_AI_keep_distance(); }
                break;

            case eAIState.guard_position:
                if (enter) { Enter_AI_guard_position(); }
                if (exit) { Exit_AI_guard_position(); }
                break;

            case eAIState.maul:
                if (enter) { Enter_AI_maul(); }
                if (exit) { Exit_AI_maul(); }
                break;

            case eAIState.create_spell:
                if (enter) { Enter_AI_create_spell(); }
                if (exit) { Exit_AI_create_spell(); }
                break;

            case eAIState.hang_attack:
                if (enter) { Enter_AI_hang_attack(); }
                if (exit) { Exit_AI_hang_attack(); }
                break;

            case eAIState.drone_control:
                if (enter) { Enter_AI_drone_control(); }
                if (exit) { Exit_AI_drone_control(); }
                break;

            case eAIState.deploy_weapon:
                if (enter) { Enter_AI_deploy_weapon(); }
                if (exit) { Exit_AI_deploy_weapon(); }
                break;

            case eAIState.comeback_attack:
                if (enter) { Enter_AI_comeback_attack(); }
                if (exit) { Exit_AI_comeback_attack(); }
                break;

            case eAIState.throw_unique_item:
                if (enter) { Enter_AI_throw_unique_item(); }
                if (exit) { Exit_AI_throw_unique_item(); }
                break;

            case eAIState.teleport:
                if (enter) { Enter_AI_teleport(); }
                if (exit) { Exit_AI_teleport(); }
                break;

            case eAIState.jump:
                if (enter) { Enter_AI_jump(); }
                if (exit) { Exit_AI_jump(); }
                break;

            case eAIState.jump_attack:
                if (enter) { Enter_AI_jump_attack(); }
                if (exit) { Exit_AI_jump_attack(); }
                break;

            default:
                break;
        }
    }

    // no_ai
    private void Enter_AI_no_ai()
    {
        if (OnAIStateEnter() == false)
        {
            return;
        }
    }

    private void Exit_AI_no_ai()
    {
        if (OnAIStateExit() == false)
        {
            return;
        }
    }

    // idle
    private void Enter_AI_idle()
    {
        if (OnAIStateEnter() == false)
        {
            return;
        }

        // The idle animation is set only when it isn't already playing, so it does not restart.
        if (_AnimState != eAnimState.idle)
        {
            SetAnimState(eAnimState.idle);
        }

        // Idle lasts 1 to 2 seconds, unless the weighted roll returns nothing, which cuts it to
        // 0.5 seconds.
        AI_idle_EndTime = Time.time + Random.Range(1.0f, 2.0f);
        if (GameManager._Instance.RandomChoose(AI_UpdateRandomTargetWeight) == (int)ai_update_random_target.nothing)
        {
            AI_idle_EndTime = Time.time + 0.5f;
        }
    }

    private void Exit_AI_idle()
    {
        if (OnAIStateExit() == false)
        {
            return;
        }
        // Clears the deadline so a stale idle end time is not kept after leaving the state.
        AI_idle_EndTime = 0.0f;
    }

    protected void Update_idle_AI_idle()
    {
        // A new state is chosen only after AI_idle_EndTime, and only if a retreat is needed or no
        // opponent in range was attacked. Because of the short-circuit, the attack check is
        // skipped whenever NeedRetreat is true.
        if (NeedRetreat() || AI_AttackAnyOpponentsInAttackRange() == false)
        {
            if (AI_idle_EndTime <= Time.time)
            {
                ChooseAIState();
            }
        }
    }

    /// <summary>
    /// Idle needs no movement, so the move update is empty.
    /// </summary>
    protected void Update_move_AI_idle()
    {
    }

    // move_to_attack_distance
    protected virtual void Enter_AI_move_to_attack_distance()
    {
        if (OnAIStateEnter() == false)
        {
            return;
        }

        LastPosForAIMovement = new Vector3(Constants.GroundPosInvalid, Constants.GroundPosInvalid, Constants.GroundPosInvalid);

        // The approach point stays within 90% of the interaction z distance of the opponent's
        // lane.
        TargetPosDeltaZ = Random.Range(-0.9f * Constants._EntityInteractionDistanceZ, 0.9f * Constants._EntityInteractionDistanceZ);
        EntityInteractionDistanceZMultiplier = GetEntityInteractionDistanceZMultiplier();

        // The enemy runs only if three things hold: a 30% roll (99% for infected_tiger), a run
        // state in the animator for the held weapon or for unarmed, and one of the listed
        // categories. The approach point must also be more than MinDistance (3) away in x.
        bool RunningAvailable = false;
        float MinDistance = 3.0f;
        float RunningProbability = 0.3f;

        if (_EnemyType == GameManager.eEnemyType.infected_tiger)
        {
            RunningProbability = 0.99f;
        }

        if (WeaponItemInHandEntity)
        {
            if (_Animator.HasState(0, WeaponItemInHandEntity.Get_CharacterAnim_Hash_run()))
            {
                RunningAvailable = true;
            }
        }
        else
        {
            RunningAvailable = _Animator.HasState(0, _Hash_run);
        }

        if (Random.value < RunningProbability && RunningAvailable)
        {
            if (_EnemyCategory == eEnemyCategory.army_human ||
                _EnemyCategory == eEnemyCategory.infected_animal ||
                _EnemyCategory == eEnemyCategory.elite ||
                _EnemyCategory == eEnemyCategory.ally ||
                _EnemyCategory == eEnemyCategory.boss)
            {
                if (AI_TargetOpponent)
                {
                    // The approach point is the opponent's x plus 0.95 × (modifier × max distance
                    // − 0.1), placed on this enemy's side. Example: modifier 1, max distance 1.1,
                    // opponent at x 5, enemy at x 10. The offset is 0.95, the point is at 5.95,
                    // the gap is 4.05, and since 4.05 > 3 the enemy runs.
                    if (MinDistance < Mathf.Abs(transform.position.x - (AI_TargetOpponent.transform.position.x + Mathf.Sign(transform.position.x - AI_TargetOpponent.transform.position.x) * 0.95f * (Constants.AIAttackDistanceModifier * GetAttackMaxDistance() - 0.1f))))
                    {
                        float AI_x_difference = transform.position.x - AI_TargetOpponent.transform.position.x;
                        // Flips when the opponent lies behind the current facing, so the enemy
                        // runs toward it.
                        if ((AI_x_difference > 0 && GetFacingRight()) ||
                            (AI_x_difference < 0 && !GetFacingRight()))
                        {
                            Flip();
                        }

                        // MoveBackModeEnabled is cleared both before and after SetAnimState, so it
                        // is false once the run starts.
                        MoveBackModeEnabled = false;

                        SetAnimState(eAnimState.move);

                        MoveBackModeEnabled = false;

                        StartRunning();

                        // The running path returns here and skips the walking setup below.
                        return;
                    }
                }
            }
        }

        // Walking may use back mode if this entity allows it. The value is set again after
        // SetAnimState so the state keeps it.
        MoveBackModeEnabled = MoveBackModeAllowedForThisEntity;

        SetAnimState(eAnimState.move);

        MoveBackModeEnabled = MoveBackModeAllowedForThisEntity;
    }

    private void Exit_AI_move_to_attack_distance()
    {
        if (OnAIStateExit() == false)
        {
            return;
        }

        // Back to the baseline z tolerance for the next state.
        EntityInteractionDistanceZMultiplier = 1.0f;

        MoveBackModeEnabled = false;
    }

    protected void Update_idle_AI_move_to_attack_distance()
    {
        ChooseAIState();
    }

    /// <summary>
    /// Outputs -1, 0 or 1 on each axis. A true return means another state was chosen and the
    /// outputs stay 0.
    /// </summary>
    protected virtual bool Update_move_AI_move_to_attack_distance(out float horizMoving, out float vertMoving)
    {
        horizMoving = 0.0f;
        vertMoving = 0.0f;

        if (AI_TargetOpponent == null)
        {
            ChooseAIState();
            return true;
        }

        // An opponent that can no longer be damaged is dropped and a new state is chosen.
        if (AI_TargetOpponent.IsDamageable(this) == false)
        {
            AI_TargetOpponent = null;
            ChooseAIState();
            return true;
        }


        // In back mode the enemy keeps facing the opponent every frame, so its movement is shown
        // as backing away or stepping forward.
        if (MoveBackModeEnabled)
        {
            float AI_x_difference = transform.position.x - AI_TargetOpponent.transform.position.x;
            if ((AI_x_difference > 0 && GetFacingRight()) ||
                (AI_x_difference < 0 && !GetFacingRight()))
            {
                Flip();
            }
        }


        bool needToFlip = false;
        // The enemy attacks only when the opponent is in reach and at least GetAttackMinDistance
        // away in x. If it is closer, the enemy keeps moving.
        if (AI_CanAttackThisOpponent(AI_TargetOpponent, Constants.AIAttackDistanceModifier, out needToFlip, false))
        {
            if (Mathf.Abs(transform.position.x - AI_TargetOpponent.transform.position.x) >= GetAttackMinDistance())
            {
                if (needToFlip)
                {
                    Flip();
                }
                SetAIState(eAIState.attack);
                return true;
            }
        }

        Vector3 AI_TargetPos = new Vector3(AI_TargetOpponent.transform.position.x, AI_TargetOpponent.transform.position.y, AI_TargetOpponent.transform.position.z + TargetPosDeltaZ);
        AI_TargetPos.x += Mathf.Sign(transform.position.x - AI_TargetPos.x) * 0.95f * (Constants.AIAttackDistanceModifier * GetAttackMaxDistance() - 0.1f);

        float y_MoveDelta = AI_TargetPos.z - transform.position.z;
        float x_MoveDelta = AI_TargetPos.x - transform.position.x;


        // Dead zone of 0.1 on each axis. Horizontal input is given only when the x gap exceeds the
        // z gap. An x gap of 2 with z gap 0.5 moves on both axes, while an x gap of 0.3 with z gap
        // 0.5 moves vertically only.
        if (Mathf.Abs(y_MoveDelta) > 0.1f)
        {
            vertMoving = Mathf.Sign(y_MoveDelta);
        }
        if (Mathf.Abs(x_MoveDelta) > 0.1f && (Mathf.Abs(x_MoveDelta) > Mathf.Abs(y_MoveDelta)))
        {
            horizMoving = Mathf.Sign(x_MoveDelta);
        }

        // A position identical to the last update means the enemy is blocked, so the target is
        // dropped. The first update compares against the sentinel and cannot trigger this.
        if (Vector3.Distance(LastPosForAIMovement, transform.position) == 0.0f)
        {
            AI_TargetOpponent = null;
            ChooseAIState();
            return true;
        }

        LastPosForAIMovement = transform.position;

        return false;
    }

    // move_to_run_attack_distance
    private void Enter_AI_move_to_run_attack_distance()
    {
        if (OnAIStateEnter() == false)
        {
            return;
        }

        LastPosForAIMovement = new Vector3(Constants.GroundPosInvalid, Constants.GroundPosInvalid, Constants.GroundPosInvalid);

        // Run attacks use a wider lane: z offsets up to ±1.8 times the interaction distance and a
        // z tolerance doubled to match.
        TargetPosDeltaZ = Random.Range(-1.8f * Constants._EntityInteractionDistanceZ, 1.8f * Constants._EntityInteractionDistanceZ);
        EntityInteractionDistanceZMultiplier = 2.0f;


        MoveBackModeEnabled = MoveBackModeAllowedForThisEntity;

        SetAnimState(eAnimState.move);
    }

    private void Exit_AI_move_to_run_attack_distance()
    {
        if (OnAIStateExit() == false)
        {
            return;
        }

        EntityInteractionDistanceZMultiplier = 1.0f;

        MoveBackModeEnabled = false;
    }

    protected void Update_idle_AI_move_to_run_attack_distance()
    {
        ChooseAIState();
    }

    protected bool Update_move_AI_move_to_run_attack_distance(out float horizMoving, out float vertMoving)
    {
        horizMoving = 0.0f;
        vertMoving = 0.0f;

        if (AI_TargetOpponent == null)
        {
            ChooseAIState();
            return true;
        }

        if (AI_TargetOpponent.IsDamageable(this) == false)
        {
            AI_TargetOpponent = null;
            ChooseAIState();
            return true;
        }

        if (MoveBackModeEnabled)
        {
            float AI_x_difference = transform.position.x - AI_TargetOpponent.transform.position.x;
            if ((AI_x_difference > 0 && GetFacingRight()) ||
                (AI_x_difference < 0 && !GetFacingRight()))
            {
                // Unlike move_to_attack_distance, bosses don't flip here in back mode.
                if (_EnemyCategory != EnemyEntity.eEnemyCategory.boss)
                {
                    Flip();
                }
            }
        }

        bool needToFlip = false;
        // The run attack starts only when the opponent is reachable from the start-run distance
        // and the x gap is still above 0.6 of it, which leaves room to run. The approach point
        // sits at 0.7 of it. With a distance of 5 and Multiplier 1, the point is 3.5 away and the
        // switch happens once the gap is over 3.
        if (AI_CanAttackThisOpponentFromThisDistance(AI_TargetOpponent, 1.0f * Multiplier * Constants.AIRunAttackStartRunDistance, 1.0f, EntityInteractionDistanceZMultiplier * Constants._EntityInteractionDistanceZ, out needToFlip))
        {
            if (Mathf.Abs(transform.position.x - AI_TargetOpponent.transform.position.x) > 0.6f * Multiplier * Constants.AIRunAttackStartRunDistance)
            {
                if (needToFlip)
                {
                    Flip();
                }

				// Some types play a start sound as they switch to run_attack.
				switch(_EnemyType)
				{
					case GameManager.eEnemyType.infected_bulldog:
						SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "infected_bulldog_attack", true, true, false);	
						break;
				
					case GameManager.eEnemyType.infected_rocker:
						SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "infected_rocker_run", true, true, false);	
						break;
						
					case GameManager.eEnemyType.infected_security:
						SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "infected_security_run", true, true, false);	
						break;
				}


                SetAIState(eAIState.run_attack);
                return true;
            }
        }

        Vector3 AI_TargetPos = new Vector3(AI_TargetOpponent.transform.position.x, AI_TargetOpponent.transform.position.y, AI_TargetOpponent.transform.position.z + TargetPosDeltaZ);
        AI_TargetPos.x += Mathf.Sign(transform.position.x - AI_TargetPos.x) * 0.7f * Multiplier * Constants.AIRunAttackStartRunDistance;

        float y_MoveDelta = AI_TargetPos.z - transform.position.z;
        float x_MoveDelta = AI_TargetPos.x - transform.position.x;

        if (Mathf.Abs(y_MoveDelta) > 0.1f)
        {
            vertMoving = Mathf.Sign(y_MoveDelta);
        }
        if (Mathf.Abs(x_MoveDelta) > 0.1f && (Mathf.Abs(x_MoveDelta) > Mathf.Abs(y_MoveDelta)))
        {
            horizMoving = Mathf.Sign(x_MoveDelta);
        }


        if (Vector3.Distance(LastPosForAIMovement, transform.position) == 0.0f)
        {
            AI_TargetOpponent = null;
            ChooseAIState();
            return true;
        }
        LastPosForAIMovement = transform.position;

        return false;
    }

    // move_to_keep_distance
    protected virtual void Enter_AI_move_to_keep_distance()
    {
        if (OnAIStateEnter() == false)
        {
            return;
        }

        LastPosForAIMovement = new Vector3(Constants.GroundPosInvalid, Constants.GroundPosInvalid, Constants.GroundPosInvalid);

        // When the opponent holds a ranged weapon, the random z offset has a magnitude of at least
        // the player or entity interaction distance. This keeps the enemy off the opponent's own
        // lane. Otherwise it can be as small as 0, and it can reach 2.7 times the entity distance.
        // Its sign is chosen with a coin flip.
        float ai_target_pos_delta_z = 0.0f;
        if (AI_TargetOpponent && AI_TargetOpponent is CharacterEntity && (AI_TargetOpponent as CharacterEntity).HasRangedWeaponInHand())
        {
            ai_target_pos_delta_z = AI_TargetOpponent is PlayerEntity ? Constants._PlayerInteractionDistanceZ : Constants._EntityInteractionDistanceZ;
        }
        TargetPosDeltaZ = (Random.value < 0.5f ? 1 : -1) * Random.Range(ai_target_pos_delta_z, 2.6999998f * Constants._EntityInteractionDistanceZ);
        EntityInteractionDistanceZMultiplier = 3.0f;

        // When throwing a unique item, drone control or weapon deployment is due, the offset
        // narrows to ±0.5 and the z tolerance to 0.5, keeping the enemy close to the opponent's
        // lane.
        if (NeedThrowUniqueItem() || NeedUnarmedDroneControl() || NeedUnarmedDeployWeapon())
        {
            TargetPosDeltaZ = Random.Range(-0.5f * Constants._EntityInteractionDistanceZ, 0.5f * Constants._EntityInteractionDistanceZ);
            EntityInteractionDistanceZMultiplier = 0.5f;
        }

        // The approach gives up and re-chooses a state after 2 to 4 seconds.
        AI_move_to_keep_distance_EndTime = Time.time + Random.Range(2.0f, 4.0f);

        MoveBackModeEnabled = MoveBackModeAllowedForThisEntity;

        SetAnimState(eAnimState.move);
    }

    private void Exit_AI_move_to_keep_distance()
    {
        if (OnAIStateExit() == false)
        {
            return;
        }

        EntityInteractionDistanceZMultiplier = 1.0f;

        AI_move_to_keep_distance_EndTime = 0.0f;

        MoveBackModeEnabled = false;
    }

    protected void Update_idle_AI_move_to_keep_distance()
    {
        ChooseAIState();
    }

    protected virtual bool Update_move_AI_move_to_keep_distance(out float horizMoving, out float vertMoving)
    {
        horizMoving = 0.0f;
        vertMoving = 0.0f;

        if (AI_TargetOpponent == null)
        {
            ChooseAIState();
            return true;
        }

        if (AI_TargetOpponent.IsDamageable(this) == false)
        {
            AI_TargetOpponent = null;
            ChooseAIState();
            return true;
        }


        if (MoveBackModeEnabled)
        {
            float AI_x_difference = transform.position.x - AI_TargetOpponent.transform.position.x;
            if ((AI_x_difference > 0 && GetFacingRight()) ||
                (AI_x_difference < 0 && !GetFacingRight()))
            {
                if (_EnemyCategory != EnemyEntity.eEnemyCategory.boss)
                {
                    Flip();
                }
            }
        }


        // Checked before the reach test, so an expired deadline re-chooses a state even if keep
        // distance was just reached.
        if (AI_move_to_keep_distance_EndTime > 0.0f && AI_move_to_keep_distance_EndTime <= Time.time)
        {
            ChooseAIState();
            return true;
        }

        bool needToFlip = false;
        // Switches to keep_distance once the opponent is in reach at GetKeepDistance and the x gap
        // is above 0.8 of it. The approach point is placed at 0.9 of it.
        if (AI_CanAttackThisOpponentFromThisDistance(AI_TargetOpponent, GetKeepDistance(), 1.0f, EntityInteractionDistanceZMultiplier * Constants._EntityInteractionDistanceZ, out needToFlip))
        {
            if (Mathf.Abs(transform.position.x - AI_TargetOpponent.transform.position.x) > 0.8f * GetKeepDistance())
            {
                if (needToFlip)
                {
                    Flip();
                }

                SetAIState(eAIState.keep_distance);
                return true;
            }
        }

        Vector3 AI_TargetPos = new Vector3(AI_TargetOpponent.transform.position.x, AI_TargetOpponent.transform.position.y, AI_TargetOpponent.transform.position.z + TargetPosDeltaZ);
        AI_TargetPos.x += Mathf.Sign(transform.position.x - AI_TargetPos.x) * 0.9f * GetKeepDistance();

        float y_MoveDelta = AI_TargetPos.z - transform.position.z;
        float x_MoveDelta = AI_TargetPos.x - transform.position.x;


        if (Mathf.Abs(y_MoveDelta) > 0.1f)
        {
            vertMoving = Mathf.Sign(y_MoveDelta);
        }
        if (Mathf.Abs(x_MoveDelta) > 0.1f && (Mathf.Abs(x_MoveDelta) > Mathf.Abs(y_MoveDelta)))
        {
            horizMoving = Mathf.Sign(x_MoveDelta);
        }

        // Same stuck check as the other states, but it compares with Unity's approximate Vector3
        // equality.
        if (LastPosForAIMovement == transform.position)
        {
            AI_TargetOpponent = null;
            ChooseAIState();
            return true;
        }
        LastPosForAIMovement = transform.position;

        return false;
    }

    // move_to_weapon
    private void Enter_AI_move_to_weapon()
    {
        if (OnAIStateEnter() == false)
        {
            return;
        }

        // Resets the stuck sentinel before walking toward the item.
        LastPosForAIMovement = new Vector3(Constants.GroundPosInvalid, Constants.GroundPosInvalid, Constants.GroundPosInvalid);

        SetAnimState(eAnimState.move);
    }

    private void Exit_AI_move_to_weapon()
    {
        if (OnAIStateExit() == false)
        {
            return;
        }
    }

    /// <summary>
    /// Without movement there is nothing to pursue, so a new state is chosen.
    /// </summary>
    protected void Update_idle_AI_move_to_weapon()
    {
        ChooseAIState();
    }
}
