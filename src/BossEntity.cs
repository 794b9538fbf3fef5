/*
 * Runs the boss enemies on top of EnemyEntity. Nearly every animation-state hook switches on
 * _EnemyType (walker droid, mutant bison, army heli, desert warrior) to choose animator clips,
 * movement and spawned attack objects. A boss has three phases. When HP reaches zero in phase 1 or
 * 2, DoHPZeroThings enters boss_phase_change instead of dying: the enter hook raises BossPhase,
 * adds an invulnerability buff and drops loot, and the exit hook refills HP and rebuilds the HP
 * bar. The AI picks attacks boss_attack_01..06 from a per-mission list, reading their ranges from
 * _BossAttackParameters, while animator events (OnBossAttackDamage_*) do the damage and spawn
 * objects. Follow-up strikes run through Invoke by method name and are cancelled on death.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossEntity : EnemyEntity
{
    /// <summary>
    /// Hashes used only by the heli death sequence in Update_die_army_heli: the loop clip plays
    /// while it is still above the ground, and the last clip plays once it lands.
    /// </summary>
    [SerializeField] protected static int _Hash_die_ph_loop = Animator.StringToHash("die_ph_loop");
    [SerializeField] protected static int _Hash_die_ph_last = Animator.StringToHash("die_ph_last");
    /// <summary>
    /// True from the first frame of boss_phase_change until that state is exited. While it is set,
    /// DoDamage sends hits to DoDamageBossPhaseChangeInProgress with no HP loss, DoHPZeroThings
    /// returns at once, and IsDamageable answers true.
    /// </summary>
    protected bool BossPhaseChangeInProgress;
    /// <summary>
    /// Gates whether a hit during a phase change plays the phase_changing_hit clip. Only the bison
    /// turns it on, while its phase_changing loop is running, and it is cleared on exit.
    /// </summary>
    protected bool BossPhaseChangeHitAnimEnabled;
    /// <summary>
    /// Starts at 1 and is incremented on each entry into boss_phase_change. DoHPZeroThings only
    /// enters that state while the value is below 3, so it ends at 3. It selects the lvl/ph clip
    /// variants and scales attack counts.
    /// </summary>
    protected int BossPhase = 1;
    /// <summary>
    /// Phase-change clips. The bison chains ph1, then the looping phase_changing, then ph3. The
    /// heli uses the same three for its fly-by sequence.
    /// </summary>
    [SerializeField] protected static int _Hash_phase_changing_ph1 = Animator.StringToHash("phase_changing_ph1");
    [SerializeField] protected static int _Hash_phase_changing = Animator.StringToHash("phase_changing");
    [SerializeField] protected static int _Hash_phase_changing_ph3 = Animator.StringToHash("phase_changing_ph3");
    [SerializeField] protected static int _Hash_phase_changing_hit = Animator.StringToHash("phase_changing_hit");
    /// <summary>
    /// The walker droid plays this clip after hit_big when the new BossPhase is 2, and the next one
    /// when it is 3. The animator states are named lvl1 and lvl2.
    /// </summary>
    [SerializeField] protected static int _Hash_phase_changing_phase_1_to_2 = Animator.StringToHash("phase_changing_lvl1");
    [SerializeField] protected static int _Hash_phase_changing_phase_2_to_3 = Animator.StringToHash("phase_changing_lvl2");
    /// <summary>
    /// Bison only. Set to Time.time + 10 when the phase change starts; the phase_changing loop
    /// gives way to ph3 once Time.time passes it. It is zeroed on exit.
    /// </summary>
    float BossPhaseChangeTimeEnd;
    [SerializeField] protected static int _Hash_hit_big = Animator.StringToHash("hit_big");
    [SerializeField] protected static int _Hash_hit_big_from_back = Animator.StringToHash("hit_big_from_back");
    /// <summary>
    /// Written at the top of every DoDamage call, before any early return. This lets the
    /// phase-change enter hooks choose hit_big_from_back for the hit that ended the phase.
    /// </summary>
    bool AttackedFromBack;
    [SerializeField] protected static int _Hash_attack_bite_lvl1 = Animator.StringToHash("attack_bite_lvl1");
    [SerializeField] protected static int _Hash_attack_bite_lvl2_lvl3 = Animator.StringToHash("attack_bite_lvl2_lvl3");
    [SerializeField] protected static int _Hash_attack_shove = Animator.StringToHash("attack_shove");
    /// <summary>
    /// Emitter and drop-point transforms fetched by Initialize, each only for the boss type that
    /// uses it. They stay null for the other types, so only that type's attack code may touch them.
    /// </summary>
    Transform SmallRocketProjectileTransform;
    Transform BombProjectileTransform;
    Transform LandmineDropTransform;
    Transform PoopDropTransform;
    [SerializeField] protected static int _Hash_attack_poop_ph1 = Animator.StringToHash("poop_ph1");
    [SerializeField] protected static int _Hash_attack_poop_ph2 = Animator.StringToHash("poop_ph2");
    [SerializeField] protected static int _Hash_attack_poop_ph3 = Animator.StringToHash("poop_ph3");
    [SerializeField] protected static int _Hash_attack_roll_ph1 = Animator.StringToHash("roll_ph1");
    [SerializeField] protected static int _Hash_attack_roll_ph2 = Animator.StringToHash("roll_ph2");
    [SerializeField] protected static int _Hash_attack_roll_ph3 = Animator.StringToHash("roll_ph3");
    Transform GunProjectileTransform;
    [SerializeField] protected static int _Hash_attack_tamp = Animator.StringToHash("attack_tamp");
    /// <summary>
    /// Count of ground-spike steps fired since boss_attack_06 was entered. Step n places a spike n
    /// units along the direction plus n - 1 on each side.
    /// </summary>
    int Counter_ground_spike_attack;
    /// <summary>
    /// Bison roll state: the x and z direction components, the Time.time of the last direction
    /// change, and how many changes have happened. The parity of that count decides between
    /// re-aiming and mirroring z.
    /// </summary>
    float AttackRollHorizMoving;
    float AttackRollVertMoving;
    float AttackRollVertChangeTime;
    int AttackRollVertChangeNum;
    /// <summary>
    /// Direction components for the bison poop run and the heli bomb run. Both enter hooks zero the
    /// vertical part, so these runs move only along x.
    /// </summary>
    float AttackPoopHorizMoving;
    float AttackPoopVertMoving;
    float AttackBombHorizMoving;
    float AttackBombVertMoving;
    /// <summary>
    /// Ground-spike geometry: the origin (the boss position at the first event), a unit forward
    /// direction in x/z (stored as x/y), and its two perpendiculars. Vector2.zero for the direction
    /// means "aim again on the next event".
    /// </summary>
    Vector3 Position_ground_spike_attack = Vector3.zero;
    Vector2 Direction_ground_spike_attack = Vector2.zero;
    Vector2 Direction_left_ground_spike_attack = Vector2.zero;
    Vector2 Direction_right_ground_spike_attack = Vector2.zero;
    /// <summary>
    /// The last position where a damage hit or drop was made during roll, poop or bomb runs. The
    /// current position is compared against it to space out the drops.
    /// </summary>
    Vector3 AttackRollPos = Vector3.zero;
    Vector3 AttackPoopPos = Vector3.zero;
    Vector3 AttackBombPos = Vector3.zero;
    /// <summary>
    /// Heli fly-by state: the current x target plus the two endpoints it alternates between on each
    /// pass.
    /// </summary>
    Vector3 PhaseChangeTargetPos = Vector3.zero;
    Vector3 PhaseChangeTargetPos1 = Vector3.zero;
    Vector3 PhaseChangeTargetPos2 = Vector3.zero;
    [SerializeField] protected static int _Hash_attack_plasma = Animator.StringToHash("attack_plasma");
    /// <summary>
    /// Base point for drone spawns. It is written when the drone event fires, and the delayed
    /// spawners read it when they run.
    /// </summary>
    Vector3 Position_drone_attack = Vector3.zero;
    /// <summary>
    /// Sixteen walker-droid emitters for the phase-change burst, each with an angle. Index i and i
    /// + 8 share an angle except 4 and 12 (90 and -90), which lets phase 3 fire opposite emitter
    /// pairs.
    /// </summary>
    Transform[] ProjectileTransforms = new Transform[16];
    float[] ProjectileTransformDirections = new float[16];
    [SerializeField] protected static int _Hash_call_drone = Animator.StringToHash("call_drone");
    [SerializeField] protected static int _Hash_call_explosives = Animator.StringToHash("call_explosives");
    /// <summary>
    /// Strike target for vertical rockets. Vector3.zero means the next event picks a new target,
    /// which is why the enter and exit hooks reset it.
    /// </summary>
    Vector3 Position_rocket_attack = Vector3.zero;
    [SerializeField] protected static int _Hash_attack_vertical_rocket_lvl1 = Animator.StringToHash("attack_vertical_rocket_lvl1");
    [SerializeField] protected static int _Hash_attack_vertical_rocket_lvl2 = Animator.StringToHash("attack_vertical_rocket_lvl2");
    [SerializeField] protected static int _Hash_attack_vertical_rocket_lvl3 = Animator.StringToHash("attack_vertical_rocket_lvl3");
    /// <summary>
    /// Lightning target, with the same zero-means-pick-new rule. It is zeroed again after each
    /// spawn.
    /// </summary>
    Vector3 Position_lightning_attack = Vector3.zero;
    [SerializeField] protected static int _Hash_attack_lightning = Animator.StringToHash("attack_lightning");
    [SerializeField] protected static int _Hash_drop_mine = Animator.StringToHash("drop_mine");
    [SerializeField] protected static int _Hash_attack_machinegun_lvl1 = Animator.StringToHash("attack_machinegun_lvl1");
    [SerializeField] protected static int _Hash_attack_machinegun_lvl2 = Animator.StringToHash("attack_machinegun_lvl2");
    [SerializeField] protected static int _Hash_attack_machinegun_lvl3 = Animator.StringToHash("attack_machinegun_lvl3");
    [SerializeField] protected static int _Hash_attack_guided_rocket_lvl1 = Animator.StringToHash("attack_guided_rocket_lvl1");
    [SerializeField] protected static int _Hash_attack_guided_rocket_lvl2 = Animator.StringToHash("attack_guided_rocket_lvl2");
    [SerializeField] protected static int _Hash_attack_guided_rocket_lvl3 = Animator.StringToHash("attack_guided_rocket_lvl3");
    /// <summary>
    /// Two guided-rocket emitters, selected by the animation event intParameter 1 or 2.
    /// </summary>
    Transform[] GuidedRocketRrojectileTransforms = new Transform[2];
    [SerializeField] protected static int _Hash_attack_small_rocket_lvl1 = Animator.StringToHash("attack_small_rocket_lvl1");
    [SerializeField] protected static int _Hash_attack_small_rocket_lvl2 = Animator.StringToHash("attack_small_rocket_lvl2");
    [SerializeField] protected static int _Hash_attack_small_rocket_lvl3 = Animator.StringToHash("attack_small_rocket_lvl3");
    [SerializeField] protected static int _Hash_attack_bomb_ph1 = Animator.StringToHash("attack_bomb_ph1");
    [SerializeField] protected static int _Hash_attack_bomb_ph2 = Animator.StringToHash("attack_bomb_ph2");
    [SerializeField] protected static int _Hash_attack_bomb_ph3 = Animator.StringToHash("attack_bomb_ph3");
    /// <summary>
    /// Number of heli fly-by passes completed during the current phase change.
    /// </summary>
    int PhaseChangeTargetCounter;
    [SerializeField] protected static int _Hash_attack_airstrike = Animator.StringToHash("attack_airstrike");
    /// <summary>
    /// Per-attack tuning, indexed by Constants.Idx_boss_attack_01..06. The AI range methods, the
    /// damage handlers and OnDestroy all index it, so it needs an entry for each attack in use.
    /// </summary>
    public BossAttackParameters[] _BossAttackParameters;

    [Header("Boss Attack Variations 1")]
    public eAIUnarmedAttack[] AI_BossAttackVariations_1 = new eAIUnarmedAttack[] { eAIUnarmedAttack.boss_attack_01, eAIUnarmedAttack.boss_attack_02, eAIUnarmedAttack.boss_attack_03, eAIUnarmedAttack.boss_attack_04, eAIUnarmedAttack.retreat };
    [Header("Boss Attack Variations 2")]
    public eAIUnarmedAttack[] AI_BossAttackVariations_2 = new eAIUnarmedAttack[] { eAIUnarmedAttack.boss_attack_01, eAIUnarmedAttack.boss_attack_02, eAIUnarmedAttack.boss_attack_03, eAIUnarmedAttack.boss_attack_04, eAIUnarmedAttack.boss_attack_05, eAIUnarmedAttack.retreat };
    [Header("Boss Attack Variations 3")]
    public eAIUnarmedAttack[] AI_BossAttackVariations_3 = new eAIUnarmedAttack[] { eAIUnarmedAttack.boss_attack_01, eAIUnarmedAttack.boss_attack_02, eAIUnarmedAttack.boss_attack_03, eAIUnarmedAttack.boss_attack_04, eAIUnarmedAttack.boss_attack_05, eAIUnarmedAttack.boss_attack_06, eAIUnarmedAttack.retreat };

    /// <summary>
    /// Phase-damage sprite pairs applied by ShowDamageSprites.
    /// </summary>
    public BossDamageSpriteProperty[] BossDamageSprites;

    /// <summary>
    /// Sets up boss-wide AI values, then caches per-type transforms and data. It finishes by
    /// choosing the starting anim state and the attack list for the active mission.
    /// </summary>
    public override void Initialize()
    {
        // A repeated call returns before the transforms are fetched again or the renderer list is
        // rebuilt.
        if (_Initialized)
        {
            return;
        }
        base.Initialize();
        Multiplier = 1.0f;
        CalculateNearestXFromWidth = true;
        AI_guard_position_AttackAreaRadius = 11.0f;
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                LandmineDropTransform = GetNodeTransform("_landmine_drop");
                // Emitter angles in degrees for the phase-change burst. Entries 0 to 7 sweep 0 to
                // 90 and back through the negatives; entries 8 to 15 repeat them, with -90 in
                // place of 90.
                ProjectileTransformDirections[0] = 0.0f;
                ProjectileTransformDirections[1] = 22.5f;
                ProjectileTransformDirections[2] = 45.0f;
                ProjectileTransformDirections[3] = 67.5f;
                ProjectileTransformDirections[4] = 90.0f;
                ProjectileTransformDirections[5] = -67.5f;
                ProjectileTransformDirections[6] = -45.0f;
                ProjectileTransformDirections[7] = -22.5f;
                ProjectileTransformDirections[8] = 0.0f;
                ProjectileTransformDirections[9] = 22.5f;
                ProjectileTransformDirections[10] = 45.0f;
                ProjectileTransformDirections[11] = 67.5f;
                ProjectileTransformDirections[12] = -90.0f;
                ProjectileTransformDirections[13] = -67.5f;
                ProjectileTransformDirections[14] = -45.0f;
                ProjectileTransformDirections[15] = -22.5f;
                // The node names are 1-based, so array slot 0 holds "_projectile_1" and slot 15
                // holds "_projectile_16".
                for (int t = 0; t < ProjectileTransforms.Length; ++t)
                {
                    ProjectileTransforms[t] = GetNodeTransform("_projectile_" + (t + 1));
                }
                // Collects the renderers found under the first top-level child named "_pivot" into
                // a new _RendersToColoring. The named beam and laser objects are left out of it.
                if (_AnimNode != null)
                {
                    Transform[] cs = Utils.GetTopLevelChildren(_AnimNode.transform);
                    foreach (Transform item in cs)
                    {
                        if (item.gameObject.name == "_pivot")
                        {
                            _RendersToColoring = new List<Renderer>();
                            // Passing true includes inactive children, and the result also
                            // contains the "_pivot" transform itself.
                            Transform[] arr = item.gameObject.GetComponentsInChildren<Transform>(true);
                            foreach (Transform i in arr)
                            {
                                switch (i.gameObject.name)
                                {
                                    case "beam_source_1":
                                    case "beam_source_2":
                                    case "plasma_beam_root":
                                    case "plasma_beam_main":
                                    case "laser_beam_01":
                                    case "laser_beam_02":
                                    case "laser_beam_03":
                                    case "laser_beam_glow":
                                        continue;
                                }
                                Renderer r = i.GetComponent<Renderer>();
                                if (r != null)
                                {
                                    _RendersToColoring.Add(r);
                                }
                            }
                            // Only the first "_pivot" child is used.
                            break;
                        }
                    }
                }
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                PoopDropTransform = GetNodeTransform("_poo_effect_z");
                break;
            case GameManager.eEnemyType.boss_army_heli:
                // The heli allows move-transition clips, which the attack enter hooks play before
                // attacking from a move. It also turns its shadow on, since Update keeps it placed
                // under the airborne body.
                MoveTransitionAnimationsAllowed = true;
                SetShadowVisible(true);
                GunProjectileTransform = GetNodeTransform("_gun_projectile");
                SmallRocketProjectileTransform = GetNodeTransform("_small_rocket_projectile");
                BombProjectileTransform = GetNodeTransform("_bomb_projectile");
                // Node names "_guided_rocket_projectile_1" and "_2" fill slots 0 and 1.
                for (int t = 0; t < GuidedRocketRrojectileTransforms.Length; ++t)
                {
                    GuidedRocketRrojectileTransforms[t] = GetNodeTransform("_guided_rocket_projectile_" + (t + 1));
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }

        // With a boss UI present the boss waits in boss_start_idle, which IsDamageable treats as
        // not damageable.
        if (MapData.BossUIPrefab != null)
        {
            SetAnimState(eAnimState.boss_start_idle);
        }

        // Missions 1 to 3 pick a matching list. Any other mission number keeps whatever
        // AI_UnarmedAttackVariations already holds.
        switch (GameManager._Instance.GetActiveMissionNum())
        {
            case 1:
                AI_UnarmedAttackVariations = AI_BossAttackVariations_1;
                break;
            case 2:
                AI_UnarmedAttackVariations = AI_BossAttackVariations_2;
                break;
            case 3:
                AI_UnarmedAttackVariations = AI_BossAttackVariations_3;
                break;
        }
    }

    /// <summary>
    /// Destroys any AttackObject instances still held in _BossAttackParameters and nulls the
    /// references before the base teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        for (int t = 0; t < _BossAttackParameters.Length; ++t)
        {
            if (_BossAttackParameters[t].AttackObject != null)
            {
                Destroy(_BossAttackParameters[t].AttackObject.gameObject);
                _BossAttackParameters[t].AttackObject = null;
            }
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Nothing runs while time is stopped, including base.Update.
    /// </summary>
    protected override void Update()
    {
        if (Time.timeScale == 0.0f)
        {
            return;
        }
        
        base.Update();

        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            // The airborne heli recomputes its ground point every frame and moves its shadow
            // there.
            case GameManager.eEnemyType.boss_army_heli:
                CalculateGroundPos(transform.position, false);
                SetShadowPositionToGroundPos();
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }

    /// <summary>
    /// Every case is empty, so only base.LateUpdate has an effect.
    /// </summary>
    protected override void LateUpdate()
    {
        base.LateUpdate();
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            case GameManager.eEnemyType.boss_army_heli:
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }

    /// <summary>
    /// HP-zero handling. Below phase 3 it starts a phase change and keeps the boss alive. In phase
    /// 3 it runs the death work once: attacker and loot, a ground effect, frozen shatter, then the
    /// die state, which is then locked.
    /// </summary>
    protected override void DoHPZeroThings(eDamageAnimType damageAnimType, eDamageType damageType, ItemEntity.eItemType itemType, DamageableEntity entityWhoAttack, float hpBeforeDamage)
    {
        // HP can drop to zero again during a phase change; that is ignored until the change ends
        // and HP is refilled.
        if (BossPhaseChangeInProgress)
        {
            return;
        }
        // Phases 1 and 2 never die. Example: in phase 1 HP hits 0 and the phase change raises
        // BossPhase to 2; next time it goes to 3; the third time the code falls through to the
        // death path.
        if (BossPhase < 3)
        {
            SetAIState(eAIState.idle);
            SetAnimState(eAnimState.boss_phase_change);
            return;
        }
        // One-shot flag, so a burst of lethal hits still triggers the drops and effects only once.
        if (!DoHPZeroThingsCallEnabled)
        {
            return;
        }
        DoHPZeroThingsCallEnabled = false;
        DoHPZeroPreThings();
        DamageableEntity whoAttackBase = DoHPZeroAttackerSet_EnemyEntity(entityWhoAttack);
        // With no resolvable attacker, the drop roll uses a luck value of 100.
        float luckWho = whoAttackBase != null ? whoAttackBase.GetModifiedLuck() : 100.0f;
        DoHPZeroItemDrops_EnemyEntity(luckWho, _EnemyCategory);

        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                {
                    // Oil decal placed half a unit behind the droid, opposite its facing.
                    Vector3 pos1 = new Vector3((transform.position.x + (GetFacingRight() ? -1.0f : 1.0f) * 0.5f), transform.position.y, transform.position.z);
                    GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_oil_big_", 1, 3, pos1, 0.0f);
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_car");
                }
                break;
            default:
                if (HasBlood)
                {
                    GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, transform.position, 0.0f);
                }
                break;
        }

        // A boss killed while frozen also plays the frozen shatter effect.
        if (_AnimState == eAnimState.frozen || _AnimState == eAnimState.frozen_hit || _AnimState == eAnimState.frozen_hit_from_back)
        {
            PlayEffect("die_frozen", GetFacingRight(), true);
        }

        // Cancels any explosive spawns still queued by the walker droid's attack 03.
        CancelInvoke("CreateExplosive");

        SetAnimState(eAnimState.die);
        // Locks the die state against later state changes.
        EnableAnimStateChange = false;
    }
    /// <summary>
    /// Damage entry point. Phase changes short-circuit into hit feedback only. Otherwise it applies
    /// damage, plays a hit sound, routes lethal damage to DoHPZeroThings, and picks a hit or frozen
    /// reaction from damageAnimType. It returns false only when the hit is refused.
    /// </summary>
    public override bool DoDamage(DoDamageParameters p, bool attackedFromBack)
    {
        // Stored before every early return, so the phase-change enter hooks can use the direction
        // of the hit that ended the phase.
        AttackedFromBack = attackedFromBack;
        // During a phase change, hits are accepted (true) but no HP is taken.
        if (BossPhaseChangeInProgress)
        {
            DoDamageBossPhaseChangeInProgress(p);
            return true;
        }
        if (!IsDamageable(p.entityWhoAttack))
        {
            return false;
        }
        if (IsProtectedFromDamage(p))
        {
            return false;
        }
        // Captured before damage is applied so DoHPZeroThings receives the pre-hit value.
        float hpBeforeDamage = _CurrentHP;
        DoDamageBase(p, attackedFromBack);

        bool forceFlip = false;
        // An active ice DOT sets forceFlip. ReactForAttackFromBack is overridden empty here, so
        // below forceFlip matters only in the unstoppable check.
        if (HasDOT(eDamageType.ice))
        {
            forceFlip = true;
        }
        if (attackedFromBack)
        {
            ReactForAttackFromBack(_CurrentHP <= 0.0f, forceFlip);
        }

        // Random.Range with ints excludes the upper bound, so this picks hit_1 to hit_4.
        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "hit_" + Random.Range(1, 5));

        if (_CurrentHP <= 0.0f)
        {
            DoHPZeroThings(p.damageAnimType, p.damage1.DamageType, p.itemType, p.entityWhoAttack, hpBeforeDamage);
            return true;
        }

        // If the attacker's team leader is a player with the thief's handcuff passive, there is a
        // 20% chance per surviving hit to drop one random autopick money item.
        if (p.entityWhoAttack)
        {
            PlayerEntity pe = p.entityWhoAttack.GetTeamLeaderIfPlayerEntity();
            if (pe && pe.HasPassiveItem(ItemEntity.ePassiveType.thiefs_handcuff) && Random.value < 0.2f)
            {
                CreateItemAndDrop(GameManager._Instance._Items_autopick_money[Random.Range(0, GameManager._Instance._Items_autopick_money.Length)], 1.0f, true);
            }
        }

        switch (p.damageAnimType)
        {
            // no_damageanim: damage only, no reaction.
            case eDamageAnimType.no_damageanim:
                return true;
            // alone: only switches to frozen, and only when iced and not invulnerable.
            case eDamageAnimType.alone:
                if (HasDOT(eDamageType.ice) && !HasBuff(eBuffType.invulnerability))
                {
                    SetAnimState(eAnimState.frozen);
                }
                return true;
            // hit_anim_from_code: effect and animation driven from code, grounded unless mid-air.
            case eDamageAnimType.hit_anim_from_code:
                DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
                return true;
            default:
                if (HasDOT(eDamageType.ice) && !HasBuff(eBuffType.invulnerability))
                {
                    if (attackedFromBack)
                    {
                        SetAnimState(eAnimState.frozen_hit_from_back);
                    }
                    else
                    {
                        SetAnimState(eAnimState.frozen_hit);
                    }
                }
                else
                {
                    // An unstoppable boss not under ice gets code-driven hit feedback instead of a
                    // state change.
                    if (IsUnstoppable() && !forceFlip)
                    {
                        DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
                    }
                    else
                    {
                        // Folds knock, trap, bear-trap and yx hits into a plain hit. A push uses
                        // the pushed state if the animator has one; otherwise it too becomes a
                        // hit. Other types fall through without a reaction.
                        switch (p.damageAnimType)
                        {
                            case eDamageAnimType.knock:
                            case eDamageAnimType.trap_hit:
                            case eDamageAnimType.bear_trap:
                            case eDamageAnimType.yx:
                                p.damageAnimType = eDamageAnimType.hit;
                                break;
                            case eDamageAnimType.push:
                                if (_Animator.HasState(0, _Hash_pushed))
                                {
                                    SetAnimState(eAnimState.pushed);
                                }
                                else
                                {
                                    p.damageAnimType = eDamageAnimType.hit;
                                }
                                break;
                        }
                        switch (p.damageAnimType)
                        {
                            case eDamageAnimType.hit:
                                // Hit-stun cap: inside the HitEnabledTime window, once HitNumInRow
                                // reaches the enemy maximum, the boss only gets the code-driven
                                // effect and keeps its current state.
                                if (Time.time < HitEnabledTime && HitNumInRow >= GameManager._Instance.GetHitNumInRowMaxEnemy())
                                {
                                    DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
                                    return true;
                                }
                                if (attackedFromBack)
                                {
                                    SetAnimState(eAnimState.hit_from_back);
                                }
                                else
                                {
                                    SetAnimState(eAnimState.hit);
                                }
                                break;
                        }
                    }
                }
                return true;
        }
    }
    /// <summary>
    /// Damage gate, checked in priority order: a kill-all sweep always lands, the intro idle blocks
    /// everything, a phase change accepts hits, and anything else defers to the base rule.
    /// </summary>
    public override bool IsDamageable(DamageableEntity entityWhoAttack)
    {
        if (MapData.KillAllRemainingEnemiesInProgress)
        {
            return true;
        }
        if (_AnimState == eAnimState.boss_start_idle)
        {
            return false;
        }
        // Returning true here lets DoDamage reach its phase-change branch, which takes no HP.
        if (BossPhaseChangeInProgress)
        {
            return true;
        }
        return base.IsDamageable(entityWhoAttack);
    }
    /// <summary>
    /// Bosses skip the base reaction to back hits.
    /// </summary>
    public override void ReactForAttackFromBack(bool hpZero, bool forceFlip)
    {
        return;
    }

    /// <summary>
    /// Picks the next AI state. Special actions come first: guard position, unique-item throw,
    /// teleport, jump, jump attack. Each of those advances the armed or unarmed attack index. Then
    /// comes an in-range attack check, and finally a weighted choice between idle, repositioning
    /// and approaching.
    /// </summary>
    protected override void ChooseAIState()
    {
        // Once the game is lost the boss just idles.
        if (GameManager._Instance.Lost)
        {
            SetAIState(eAIState.idle);
            return;
        }

        if (ChooseAI_NeedGuardPosition())
        {
            return;
        }

        if (NeedThrowUniqueItem())
        {
            if (WeaponItemInHand)
            {
                Increase_AIArmedAttackIdx();
            }
            else
            {
                Increase_AIUnarmedAttackIdx();
            }

            SetAIState(eAIState.throw_unique_item);
            return;
        }

        if (NeedTeleport())
        {
            if (WeaponItemInHand)
            {
                Increase_AIArmedAttackIdx();
            }
            else
            {
                Increase_AIUnarmedAttackIdx();
            }

            SetAIState(eAIState.teleport);
            return;
        }
        if (NeedAIJump())
        {
            if (WeaponItemInHand)
            {
                Increase_AIArmedAttackIdx();
            }
            else
            {
                Increase_AIUnarmedAttackIdx();
            }

            SetAIState(eAIState.jump);
            return;
        }
        if (NeedAIJumpAttack())
        {
            if (WeaponItemInHand)
            {
                Increase_AIArmedAttackIdx();
            }
            else
            {
                Increase_AIUnarmedAttackIdx();
            }

            JumpAttack = true;
            SetAIState(eAIState.jump);
            return;
        }

        // Choose Behavior
        bool needRetreat = NeedRetreat();
        // Both checks come from the base class. When neither holds, any opponent in range is
        // attacked at once. When either holds, an attack is still tried, but only inside the hit
        // or knock window.
        bool needUnarmedAttackRun = NeedUnarmedAttackRun();

        if (!needRetreat && !needUnarmedAttackRun)
        {
            if (AI_AttackAnyOpponentsInAttackRange())
            {
                return;
            }
        }
        else
        {
            if (Time.time < HitEnabledTime || Time.time < KnockedEnabledTime)
            {
                if (AI_AttackAnyOpponentsInAttackRange())
                {
                    return;
                }
            }
        }

        // Weighted choice: 0 = idle, 1 = retreat or move to a position, 2 = move to attack
        // distance.
        int chooseAIBasicBehavior = GameManager._Instance.RandomChoose(AI_UpdateRandomTargetWeight);

        // A retreat overrides the roll with behaviour 1 and moves on to the next attack in the
        // list.
        if (needRetreat)
        {
            if (WeaponItemInHand)
            {
                Increase_AIArmedAttackIdx();
            }
            else
            {
                Increase_AIUnarmedAttackIdx();
            }
            chooseAIBasicBehavior = 1;
        }

        // Two approaches within 0.8 seconds are turned into a reposition with a wider random
        // target, which avoids picking the same approach again and again.
        if (chooseAIBasicBehavior == 2 && LastChooseAIBehavior == 2 && Time.time - LastChooseAIBehaviorTime < 0.8f)
        {
            chooseAIBasicBehavior = 1;
            ChooseAITargetPosFurther = true;
        }

        // The previous choice is saved before being overwritten, so the reposition method can tell
        // whether the behaviour just changed.
        int localLastChooseAIBehavior = LastChooseAIBehavior;
        LastChooseAIBehavior = chooseAIBasicBehavior;
        LastChooseAIBehaviorTime = Time.time;

        switch (chooseAIBasicBehavior)
        {
            case 0:
                SetAIState(eAIState.idle);
                break;
            case 1:
                ChooseAIState_retreat_OR_move_to_pos(needRetreat, localLastChooseAIBehavior, chooseAIBasicBehavior);
                break;
            case 2:
                ChooseAIState_move_to_attack_distance();
                break;
        }
    }

    /// <summary>
    /// Repositioning. It first checks the walker droid's drone and explosive attacks, which hold
    /// distance from a random player. With no target it wanders near the camera. With a target and
    /// a fresh retreat it keeps distance; otherwise it moves to a flanking point beside the target,
    /// running when allowed.
    /// </summary>
    protected void ChooseAIState_retreat_OR_move_to_pos(bool needRetreat, int localLastChooseAIBehavior, int chooseAIBasicBehavior)
    {
        // For the walker droid these hold on attack 02 and 03 (see the overrides near the end).
        // Other bosses skip this block.
        if (NeedUnarmedDroneControl() || NeedUnarmedDeployWeapon())
        {
            AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            if (AI_TargetOpponent != null)
            {
                SetAIState(eAIState.move_to_keep_distance);
                return;
            }
        }

        // With no opponent the boss picks a point around the camera's x and a random player's z
        // (or its own position). Example: camera x 10, player at (14, 0, 2): the narrow case gives
        // x in [8, 12] clamped to [9, 19], and z in [-1, 5]. The wider case gives x in [4, 16] and
        // z in [-3, 7], without clamping.
        if (AI_TargetOpponent == null)
        {
            Vector3 p = transform.position;
            DamageableEntity rpe = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            if (rpe != null)
            {
                p = rpe.transform.position;
            }

            if(ChooseAITargetPosFurther)
            {
                AI_TargetPos = new Vector3(
                                    Random.Range(GameManager._Instance._CameraScript.transform.position.x - 6.0f, GameManager._Instance._CameraScript.transform.position.x + 6.0f),
                                    0,
                                    Random.Range(p.z - 5.0f, p.z + 5.0f)
                                );
                ChooseAITargetPosFurther = false;
            }
            else
            {
                AI_TargetPos = new Vector3(
                                Random.Range(GameManager._Instance._CameraScript.transform.position.x - 2.0f, GameManager._Instance._CameraScript.transform.position.x + 2.0f),
                                0,
                                Random.Range(p.z - 3.0f, p.z + 3.0f)
                            );
                AI_TargetPos.x = Mathf.Clamp(AI_TargetPos.x, p.x - 5.0f, p.x + 5.0f);
            }

            SetAIState(eAIState.move_to_pos);
        }
        else
        {
            // A retreat that was not also the previous behaviour keeps distance; repeat retreats
            // fall through to the flanking move.
            if (needRetreat && localLastChooseAIBehavior != chooseAIBasicBehavior)
            {
                SetAIState(eAIState.move_to_keep_distance);
            }
            else
            {
                AI_TargetPos = new Vector3(AI_TargetOpponent.transform.position.x, AI_TargetOpponent.transform.position.y, AI_TargetOpponent.transform.position.z);

                // Aims beyond the boss's current side of the target by the attack reach plus 1 to
                // 2 units, and flips the side whenever it matches the last one. Example: boss x
                // 10, target x 5, reach 3, random 1.5 gives +4.5. If the previous sign was also +,
                // it becomes -4.5 and the target x is 0.5.
                float deltaX = Mathf.Sign(transform.position.x - AI_TargetPos.x) * (GetAttackMaxDistance() + Random.Range(1.0f, 2.0f));
                if (LastChooseAIDeltaXSign == Mathf.Sign(deltaX))
                {
                    deltaX = -deltaX;
                }
                LastChooseAIDeltaXSign = Mathf.Sign(deltaX);
                AI_TargetPos.x += deltaX;

                // Keeps the flanking point off the boss doors. If it lies left of the opponent and
                // the opponent is within _Width of the entry door, x is moved to the mirrored
                // side. Example: deltaX -4.5 becomes +4.5 relative to the opponent. The exit door
                // check below mirrors this.
                if (AI_TargetPos.x < AI_TargetOpponent.transform.position.x)
                {
                    DoorEntity d = MapData.GetBossDoor(GameManager.eDoorType.boss_enter);
                    if (d)
                    {
                        if (AI_TargetOpponent.transform.position.x - _Width < d.transform.position.x)
                        {
                            AI_TargetPos.x += 2.0f * Mathf.Abs(deltaX);
                        }
                    }
                }
                else if (AI_TargetPos.x > AI_TargetOpponent.transform.position.x)
                {
                    DoorEntity d = MapData.GetBossDoor(GameManager.eDoorType.boss_exit);
                    if (d)
                    {
                        if (AI_TargetOpponent.transform.position.x + _Width > d.transform.position.x)
                        {
                            AI_TargetPos.x -= 2.0f * Mathf.Abs(deltaX);
                        }
                    }
                }

                // If the opponent holds a ranged weapon, the z offset starts at the interaction z
                // distance (player or entity constant). Otherwise it starts at 0. Either way 1 to
                // 3 units are added, with a random sign.
                float addZ = 0.0f;
                if ((AI_TargetOpponent is CharacterEntity) && (AI_TargetOpponent as CharacterEntity).HasRangedWeaponInHand())
                {
                    addZ = AI_TargetOpponent is PlayerEntity ? Constants._PlayerInteractionDistanceZ : Constants._EntityInteractionDistanceZ;
                }
                AI_TargetPos.z += (Random.value < 0.5f ? 1 : -1) * Random.Range(addZ, addZ + Random.Range(1.0f, 3.0f));

                // Running needs a run clip (the weapon's own if armed), an 80% roll, one of the
                // listed categories, and more than 3 units of x distance. The boss first flips to
                // face the target.
                bool canRun = false;
                float need_flip_distance_from_x = 3.0f;
                float run_probability = 0.8f;

                if (WeaponItemInHandEntity)
                {
                    if (_Animator.HasState(0, WeaponItemInHandEntity.Get_CharacterAnim_Hash_run()))
                    {
                        canRun = true;
                    }
                }
                else
                {
                    if (_Animator.HasState(0, _Hash_run))
                    {
                        canRun = true;
                    }
                }

                if (Random.value < run_probability && canRun)
                {
                    if
                    (
                         _EnemyCategory == eEnemyCategory.army_human ||
                         _EnemyCategory == eEnemyCategory.infected_animal ||
                         _EnemyCategory == eEnemyCategory.elite ||
                         _EnemyCategory == eEnemyCategory.ally ||
                         _EnemyCategory == eEnemyCategory.boss
                     )
                    {
                        if (need_flip_distance_from_x < Mathf.Abs(transform.position.x - AI_TargetPos.x))
                        {
                            float deltaXchar = transform.position.x - AI_TargetPos.x;
                            if ((deltaXchar > 0 && GetFacingRight()) || (deltaXchar < 0 && !GetFacingRight()))
                            {
                                Flip();
                            }
                            // Set both before and after SetAIState, so the value holds while the
                            // state is entered and after it.
                            MoveBackModeEnabled = false;
                            SetAIState(eAIState.move_to_pos);
                            MoveBackModeEnabled = false;
                            StartRunning();
                            return;
                        }
                    }
                }

                // The walking fallback allows move-back mode only if this entity permits it.
                MoveBackModeEnabled = MoveBackModeAllowedForThisEntity;
                SetAIState(eAIState.move_to_pos);
                MoveBackModeEnabled = MoveBackModeAllowedForThisEntity;
            }
        }
    }

    /// <summary>
    /// Approach. It picks an opponent by weight (0 prefers players, 1 prefers other enemies within
    /// 10) and moves to attack distance. With nobody valid it flips a coin between wandering near
    /// the camera and idling.
    /// </summary>
    protected void ChooseAIState_move_to_attack_distance()
    {
        AI_TargetOpponent = null;

        int choose_opponent = GameManager._Instance.RandomChoose(AI_ChooseOpponentWeight);

        // With enemy-versus-enemy disabled the choice is forced to player-first.
        if (!GameManager._Instance.EnemyAttackEnemyEnabled)
        {
            choose_opponent = 0;
        }

        switch (choose_opponent)
        {
            case 0:
                if (AI_PlayerIsMyEnemy)
                {
                    AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                    // A player who cannot be damaged right now is dropped as a target.
                    if (AI_TargetOpponent != null && AI_TargetOpponent.IsDamageable(this) == false)
                    {
                        AI_TargetOpponent = null;
                    }
                }
                if (AI_TargetOpponent == null && AI_MyEnemies.Length > 0)
                {
                    // Fallback: the closest hostile enemy within 5 units.
                    AI_TargetOpponent = AI_FindClosestEnemy(5.0f, false, transform.position);
                }
                break;
            case 1:
                if (AI_MyEnemies.Length > 0)
                {
                    AI_TargetOpponent = AI_FindClosestEnemy(10.0f, false, transform.position);
                }
                if (AI_TargetOpponent == null && AI_PlayerIsMyEnemy)
                {
                    AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                    if (AI_TargetOpponent != null && AI_TargetOpponent.IsDamageable(this) == false)
                    {
                        AI_TargetOpponent = null;
                    }
                }
                break;
        }

        // Same camera-based wander point as in the reposition method, used half the time;
        // otherwise idle.
        if (AI_TargetOpponent == null)
        {
            if (Random.value < 0.5f)
            {
                Vector3 p = transform.position;
                DamageableEntity rpe = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                if (rpe != null)
                {
                    p = rpe.transform.position;
                }
                AI_TargetPos = new Vector3(
                                    Random.Range(GameManager._Instance._CameraScript.transform.position.x - 2.0f, GameManager._Instance._CameraScript.transform.position.x + 2.0f),
                                    0,
                                    Random.Range(p.z - 3.0f, p.z + 3.0f)
                                );
                AI_TargetPos.x = Mathf.Clamp(AI_TargetPos.x, p.x - 5.0f, p.x + 5.0f);
                SetAIState(eAIState.move_to_pos);
            }
            else
            {
                SetAIState(eAIState.idle);
            }
        }
        else
        {
            SetAIState(eAIState.move_to_attack_distance);
        }
    }

    /// <summary>
    /// Maps the current variation to a boss_attack anim state and tests the opponent against that
    /// attack's MaxDistance. A combination uses its first state; retreat and unknown entries fall
    /// back to boss_attack_01. On failure AttackAnimState is reset to invalid so no attack is
    /// started.
    /// </summary>
    protected override bool AI_CanAttackThisOpponent(DamageableEntity opponent, float distanceXModifier, out bool needFlip, bool pushEnabled)
    {
        AttackAnimState = eAnimState.invalid;
        float distance = 0.0f;
        switch (AI_UnarmedAttackVariations[AIUnarmedAttackIdx])
        {
            case eAIUnarmedAttack.boss_attack_01:
                AttackAnimState = eAnimState.boss_attack_01;
                break;
            case eAIUnarmedAttack.boss_attack_02:
                AttackAnimState = eAnimState.boss_attack_02;
                break;
            case eAIUnarmedAttack.boss_attack_03:
                AttackAnimState = eAnimState.boss_attack_03;
                break;
            case eAIUnarmedAttack.boss_attack_04:
                AttackAnimState = eAnimState.boss_attack_04;
                break;
            case eAIUnarmedAttack.boss_attack_05:
                AttackAnimState = eAnimState.boss_attack_05;
                break;
            case eAIUnarmedAttack.boss_attack_06:
                AttackAnimState = eAnimState.boss_attack_06;
                break;
            case eAIUnarmedAttack.combination_attack:
                AttackAnimState = AI_UnarmedAttackCombination[0];
                break;
            default:
                AttackAnimState = eAnimState.boss_attack_01;
                break;
        }
        // A combination state outside the boss attacks leaves distance at 0.
        switch (AttackAnimState)
        {
            case eAnimState.boss_attack_01:
                distance = _BossAttackParameters[Constants.Idx_boss_attack_01].MaxDistance;
                break;
            case eAnimState.boss_attack_02:
                distance = _BossAttackParameters[Constants.Idx_boss_attack_02].MaxDistance;
                break;
            case eAnimState.boss_attack_03:
                distance = _BossAttackParameters[Constants.Idx_boss_attack_03].MaxDistance;
                break;
            case eAnimState.boss_attack_04:
                distance = _BossAttackParameters[Constants.Idx_boss_attack_04].MaxDistance;
                break;
            case eAnimState.boss_attack_05:
                distance = _BossAttackParameters[Constants.Idx_boss_attack_05].MaxDistance;
                break;
            case eAnimState.boss_attack_06:
                distance = _BossAttackParameters[Constants.Idx_boss_attack_06].MaxDistance;
                break;
        }
        if (AI_CanAttackThisOpponentFromThisDistance(opponent, distance, distanceXModifier, EntityInteractionDistanceZMultiplier * Constants._EntityInteractionDistanceZ, out needFlip))
        {
            return true;
        }
        AttackAnimState = eAnimState.invalid;
        return false;
    }

    /// <summary>
    /// Unarmed bosses use the current attack's MaxDistance. Retreat and other entries keep the base
    /// value. The reposition flank offset is built from this.
    /// </summary>
    protected override float GetAttackMaxDistance()
    {
        float attackMaxDistance = base.GetAttackMaxDistance();
        if (WeaponItemInHand == false)
        {
            switch (AI_UnarmedAttackVariations[AIUnarmedAttackIdx])
            {
                case eAIUnarmedAttack.boss_attack_01:
                    attackMaxDistance = _BossAttackParameters[Constants.Idx_boss_attack_01].MaxDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_02:
                    attackMaxDistance = _BossAttackParameters[Constants.Idx_boss_attack_02].MaxDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_03:
                    attackMaxDistance = _BossAttackParameters[Constants.Idx_boss_attack_03].MaxDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_04:
                    attackMaxDistance = _BossAttackParameters[Constants.Idx_boss_attack_04].MaxDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_05:
                    attackMaxDistance = _BossAttackParameters[Constants.Idx_boss_attack_05].MaxDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_06:
                    attackMaxDistance = _BossAttackParameters[Constants.Idx_boss_attack_06].MaxDistance;
                    break;
            }
        }
        return attackMaxDistance;
    }
    /// <summary>
    /// Same mapping, using MinDistance.
    /// </summary>
    protected override float GetAttackMinDistance()
    {
        float attackMinDistance = base.GetAttackMinDistance();
        if (WeaponItemInHand == false)
        {
            switch (AI_UnarmedAttackVariations[AIUnarmedAttackIdx])
            {
                case eAIUnarmedAttack.boss_attack_01:
                    attackMinDistance = _BossAttackParameters[Constants.Idx_boss_attack_01].MinDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_02:
                    attackMinDistance = _BossAttackParameters[Constants.Idx_boss_attack_02].MinDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_03:
                    attackMinDistance = _BossAttackParameters[Constants.Idx_boss_attack_03].MinDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_04:
                    attackMinDistance = _BossAttackParameters[Constants.Idx_boss_attack_04].MinDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_05:
                    attackMinDistance = _BossAttackParameters[Constants.Idx_boss_attack_05].MinDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_06:
                    attackMinDistance = _BossAttackParameters[Constants.Idx_boss_attack_06].MinDistance;
                    break;
            }
        }
        return attackMinDistance;
    }
    /// <summary>
    /// Keep-distance also uses MaxDistance, so the boss holds position at the edge of its current
    /// attack's reach.
    /// </summary>
    protected override float GetKeepDistance()
    {
        float keepDistance = base.GetKeepDistance();
        if (WeaponItemInHand == false)
        {
            switch (AI_UnarmedAttackVariations[AIUnarmedAttackIdx])
            {
                case eAIUnarmedAttack.boss_attack_01:
                    keepDistance = _BossAttackParameters[Constants.Idx_boss_attack_01].MaxDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_02:
                    keepDistance = _BossAttackParameters[Constants.Idx_boss_attack_02].MaxDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_03:
                    keepDistance = _BossAttackParameters[Constants.Idx_boss_attack_03].MaxDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_04:
                    keepDistance = _BossAttackParameters[Constants.Idx_boss_attack_04].MaxDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_05:
                    keepDistance = _BossAttackParameters[Constants.Idx_boss_attack_05].MaxDistance;
                    break;
                case eAIUnarmedAttack.boss_attack_06:
                    keepDistance = _BossAttackParameters[Constants.Idx_boss_attack_06].MaxDistance;
                    break;
            }
        }
        return keepDistance;
    }

    /// <summary>
    /// Intro sounds per boss. The heli also switches gravity off for its intro and starts exhaust
    /// smoke and the looping rotor sound, which Enter_die stops.
    /// </summary>
    protected override void Enter_boss_start_OnAnimStateEnter()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "boss_start_walker_droid", false, false, false);
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "boss_start_mutant_bison", false, false, false);
                break;
            case GameManager.eEnemyType.boss_army_heli:
                UseGravity(false);
                PlayEffect("exhaust_smoke", GetFacingRight(), false);
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "boss_start_army_heli", false, false, false);
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "boss_army_heli_rotor_loop", false, false, true);
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "boss_start_desert_warrior", false, false, false);
                break;
        }
    }
    /// <summary>
    /// When the intro ends the heli becomes an air unit: not a ground unit, hovering at 1.1 divided
    /// by Constants.AnimRotationXCos above ground, flagged mid-air, with gravity back on.
    /// </summary>
    protected override void Exit_boss_start_OnAnimStateExit()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            case GameManager.eEnemyType.boss_army_heli:
                GroundUnit = false;
                MinDistanceFromGround = 1.1f / Constants.AnimRotationXCos;
                SetMidAir(true);
                UseGravity(true);
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }

    /// <summary>
    /// Starts attack 01: droid plasma, bison bite (lvl1 in phase 1, the shared clip after), heli
    /// machinegun. The desert warrior only registers its warning. Melee types pass the attack's
    /// distances to SetEnemyWillBeDamaged; the damage event clears EnemyWillBeDamaged.
    /// </summary>
    protected override void Enter_boss_attack_01_OnAnimStateEnter()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                SetEnemyWillBeDamaged(false, _BossAttackParameters[Constants.Idx_boss_attack_01].MaxDistance, _BossAttackParameters[Constants.Idx_boss_attack_01].MinDistance, false, 0.0f, 0.0f, false);
                AnimatorPlay(_Hash_attack_plasma, 0, 0);
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                // For the bison, both extra range arguments are half of MaxDamageRange.
                SetEnemyWillBeDamaged(false, _BossAttackParameters[Constants.Idx_boss_attack_01].MaxDistance, _BossAttackParameters[Constants.Idx_boss_attack_01].MinDistance, true, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_01].MaxDamageRange, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_01].MaxDamageRange, false);
                if (BossPhase == 1)
                {
                    AnimatorPlay(_Hash_attack_bite_lvl1, 0, 0);
                }
                else
                {
                    AnimatorPlay(_Hash_attack_bite_lvl2_lvl3, 0, 0);
                }
                break;
            case GameManager.eEnemyType.boss_army_heli:
                // A heli coming out of move first plays the matching move-to-idle clip.
                // Update_boss_attack_01 starts the real attack when that clip reaches
                // normalizedTime 1.
                if (_AnimStatePrev == eAnimState.move)
                {
                    if (MovingBackNow)
                    {
                        AnimatorPlay(_Hash_move_back_to_idle, 0, 0);
                    }
                    else
                    {
                        AnimatorPlay(_Hash_move_to_idle, 0, 0);
                    }
                    MoveTransitionAnimationInProgress = true;
                }
                else
                {
                    Play_boss_attack_01_boss_army_heli();
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                SetEnemyWillBeDamaged(false, _BossAttackParameters[Constants.Idx_boss_attack_01].MaxDistance, _BossAttackParameters[Constants.Idx_boss_attack_01].MinDistance, true, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_01].MaxDamageRange, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_01].MaxDamageRange, false);
                break;
        }
    }
    /// <summary>
    /// Selects the machinegun clip and its sound by BossPhase. Values outside 1 to 3 play nothing.
    /// </summary>
    void Play_boss_attack_01_boss_army_heli()
    {
        switch (BossPhase)
        {
            case 1:
                AnimatorPlay(_Hash_attack_machinegun_lvl1, 0, 0);
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "boss_army_heli_attack_machinegun_lvl1", false, false, false);
                break;
            case 2:
                AnimatorPlay(_Hash_attack_machinegun_lvl2, 0, 0);
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "boss_army_heli_attack_machinegun_lvl2", false, false, false);
                break;
            case 3:
                AnimatorPlay(_Hash_attack_machinegun_lvl3, 0, 0);
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "boss_army_heli_attack_machinegun_lvl3", false, false, false);
                break;
        }
    }
    /// <summary>
    /// Only the heli does work here: it waits out the move-to-idle clip, then starts its attack.
    /// </summary>
    protected override void Update_boss_attack_01()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            case GameManager.eEnemyType.boss_army_heli:
                // Skips the frame while the animator has no valid current state hash.
                if (!IsCurrentAnimatorNameHashValid())
                {
                    return;
                }
                if (MoveTransitionAnimationInProgress)
                {
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_back_to_idle)
                    {
                        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            MoveTransitionAnimationInProgress = false;
                            Play_boss_attack_01_boss_army_heli();
                            return;
                        }
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_to_idle)
                    {
                        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            MoveTransitionAnimationInProgress = false;
                            Play_boss_attack_01_boss_army_heli();
                            return;
                        }
                    }
                    // Until the transition clip finishes, nothing else runs.
                    return;
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }
    /// <summary>
    /// Attack sounds are stopped only when leaving to a non-idle state; a return to idle does not
    /// stop them.
    /// </summary>
    protected override void Exit_boss_attack_01_OnAnimStateExit()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                if (_AnimStateNew != eAnimState.idle)
                {
                    SoundManager._Instance.StopSfx(gameObject, "boss_walker_droid_attack_plasma");
                }
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            case GameManager.eEnemyType.boss_army_heli:
                // Cleared so a later attack does not see a stale transition.
                MoveTransitionAnimationInProgress = false;
                if (_AnimStateNew != eAnimState.idle)
                {
                    SoundManager._Instance.StopSfx(gameObject, "boss_army_heli_attack_machinegun_lvl1");
                    SoundManager._Instance.StopSfx(gameObject, "boss_army_heli_attack_machinegun_lvl2");
                    SoundManager._Instance.StopSfx(gameObject, "boss_army_heli_attack_machinegun_lvl3");
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }

    /// <summary>
    /// Starts attack 02: droid drone call, bison shove, heli guided rockets (after a move
    /// transition if needed). The desert warrior only registers its warning.
    /// </summary>
    protected override void Enter_boss_attack_02_OnAnimStateEnter()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                AnimatorPlay(_Hash_call_drone, 0, 0);
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                SetEnemyWillBeDamaged(false, _BossAttackParameters[Constants.Idx_boss_attack_02].MaxDistance, _BossAttackParameters[Constants.Idx_boss_attack_02].MinDistance, true, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_02].MaxDamageRange, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_02].MaxDamageRange, false);
                AnimatorPlay(_Hash_attack_shove, 0, 0);
                break;
            case GameManager.eEnemyType.boss_army_heli:
                if (_AnimStatePrev == eAnimState.move)
                {
                    if (MovingBackNow)
                    {
                        AnimatorPlay(_Hash_move_back_to_idle, 0, 0);
                    }
                    else
                    {
                        AnimatorPlay(_Hash_move_to_idle, 0, 0);
                    }
                    MoveTransitionAnimationInProgress = true;
                }
                else
                {
                    Play_boss_attack_02_boss_army_heli();
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                SetEnemyWillBeDamaged(false, _BossAttackParameters[Constants.Idx_boss_attack_02].MaxDistance, _BossAttackParameters[Constants.Idx_boss_attack_02].MinDistance, true, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_02].MaxDamageRange, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_02].MaxDamageRange, false);
                break;
        }
    }
    /// <summary>
    /// Guided-rocket clip by phase; the event handler picks the emitter.
    /// </summary>
    void Play_boss_attack_02_boss_army_heli()
    {
        switch (BossPhase)
        {
            case 1:
                AnimatorPlay(_Hash_attack_guided_rocket_lvl1, 0, 0);
                break;
            case 2:
                AnimatorPlay(_Hash_attack_guided_rocket_lvl2, 0, 0);
                break;
            case 3:
                AnimatorPlay(_Hash_attack_guided_rocket_lvl3, 0, 0);
                break;
        }
    }
    /// <summary>
    /// Heli-only transition wait, the same as Update_boss_attack_01.
    /// </summary>
    protected override void Update_boss_attack_02()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            case GameManager.eEnemyType.boss_army_heli:
                if (!IsCurrentAnimatorNameHashValid())
                {
                    return;
                }
                if (MoveTransitionAnimationInProgress)
                {
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_back_to_idle)
                    {
                        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            MoveTransitionAnimationInProgress = false;
                            Play_boss_attack_02_boss_army_heli();
                            return;
                        }
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_to_idle)
                    {
                        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            MoveTransitionAnimationInProgress = false;
                            Play_boss_attack_02_boss_army_heli();
                            return;
                        }
                    }
                    return;
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }
    /// <summary>
    /// Droid drone-call and heli guided-rocket sounds are stopped only when the next state is not
    /// idle.
    /// </summary>
    protected override void Exit_boss_attack_02_OnAnimStateExit()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                if (_AnimStateNew != eAnimState.idle)
                {
                    SoundManager._Instance.StopSfx(gameObject, "boss_walker_droid_call_drones");
                }
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            case GameManager.eEnemyType.boss_army_heli:
                MoveTransitionAnimationInProgress = false;
                if (_AnimStateNew != eAnimState.idle)
                {
                    SoundManager._Instance.StopSfx(gameObject, "boss_army_heli_attack_guided_rocket");
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }

    /// <summary>
    /// Starts attack 03: droid explosives, bison poop run, heli small rockets. For the bison it
    /// records the run's start time and first drop point and aims the run.
    /// </summary>
    protected override void Enter_boss_attack_03_OnAnimStateEnter()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                AnimatorPlay(_Hash_call_explosives, 0, 0);
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                // The poop run lasts 3 seconds from this time; Update_boss_attack_03 checks it.
                AttackStartTime = Time.time;
                AttackStartPosX = transform.position.x + (GetFacingRight() ? -1.0f : 1.0f);
                AttackPoopPos = transform.position;
                AnimatorPlay(_Hash_attack_poop_ph1, 0, 0);
                // With no target, the boss takes a random player. If there is still none, it runs
                // straight along its facing.
                if (AI_TargetOpponent == null)
                {
                    AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                }
                if (AI_TargetOpponent == null)
                {
                    AttackPoopHorizMoving = GetFacingRight() ? 1.0f : -1.0f;
                    AttackPoopVertMoving = 0.0f;
                }
                else
                {
                    // Only the x sign survives. Example: target 3 along x and 4 along z normalizes
                    // to (0.6, 0, 0.8); horiz becomes 0.6 and vert ends at 0. The move code
                    // re-normalizes this to a full-speed step along +x.
                    float difZ = AI_TargetOpponent.transform.position.z - transform.position.z;
                    float difX = AI_TargetOpponent.transform.position.x - transform.position.x;
                    Vector3 v = new Vector3(difX, 0.0f, difZ);
                    v.Normalize();
                    AttackPoopVertMoving = v.z;
                    AttackPoopVertMoving = 0.0f;
                    AttackPoopHorizMoving = v.x;
                }
                break;
            case GameManager.eEnemyType.boss_army_heli:
                if (_AnimStatePrev == eAnimState.move)
                {
                    if (MovingBackNow)
                    {
                        AnimatorPlay(_Hash_move_back_to_idle, 0, 0);
                    }
                    else
                    {
                        AnimatorPlay(_Hash_move_to_idle, 0, 0);
                    }
                    MoveTransitionAnimationInProgress = true;
                }
                else
                {
                    Play_boss_attack_03_boss_army_heli();
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                SetEnemyWillBeDamaged(false, _BossAttackParameters[Constants.Idx_boss_attack_03].MaxDistance, _BossAttackParameters[Constants.Idx_boss_attack_03].MinDistance, true, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_03].MaxDamageRange, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_03].MaxDamageRange, false);
                break;
        }
    }
    /// <summary>
    /// Small-rocket clip by phase.
    /// </summary>
    void Play_boss_attack_03_boss_army_heli()
    {
        switch (BossPhase)
        {
            case 1:
                AnimatorPlay(_Hash_attack_small_rocket_lvl1, 0, 0);
                break;
            case 2:
                AnimatorPlay(_Hash_attack_small_rocket_lvl2, 0, 0);
                break;
            case 3:
                AnimatorPlay(_Hash_attack_small_rocket_lvl3, 0, 0);
                break;
        }
    }
    /// <summary>
    /// Bison poop run and heli transition wait. The bison goes ph1, then ph2 (a 3-second run), then
    /// ph3, then idle. The first poop drops at the end of ph1, and another each time the boss is
    /// more than 2 units from the last drop.
    /// </summary>
    protected override void Update_boss_attack_03()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                if (!IsCurrentAnimatorNameHashValid())
                {
                    return;
                }
                // End of ph1: the first drop, then the run begins.
                if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_attack_poop_ph1)
                {
                    if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                    {
                        DoBossAttackDamage_boss_attack_03_boss_mutant_bison();
                        AnimatorPlay(_Hash_attack_poop_ph2, 0, 0);
                    }
                }
                else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_attack_poop_ph2)
                {
                    // The run ends 3 seconds after the enter hook, including the time spent in
                    // ph1.
                    if (AttackStartTime + 3.0f < Time.time)
                    {
                        StopEffect("poop", false);
                        AnimatorPlay(_Hash_attack_poop_ph3, 0, 0);
                    }
                    else
                    {
                        if(AttackPoopHorizMoving != 0.0f || AttackPoopVertMoving != 0.0f)
                        {
                            // One frame's step: the unit direction times RunSpeed times
                            // Time.smoothDeltaTime.
                            _CurrentMovementDirection.Set(AttackPoopHorizMoving, 0.0f, AttackPoopVertMoving);
                            _CurrentMovementDirection = _CurrentMovementDirection.normalized * 1.0f * RunSpeed * Time.smoothDeltaTime;
                            _NextPlannedPos = transform.position + _CurrentMovementDirection;
                            FoundGoodMovePosition = true;
                            // If the step is blocked or too high, the boss tries the step rotated
                            // about Y by +10, -10, +20, -20 and so on up to ±50 degrees (10
                            // tries), taking the first free one.
                            if (IsBlockOrHigh(transform.position, _NextPlannedPos, GroundUnit))
                            {
                                FoundGoodMovePosition = false;
                                bool toRight = true;
                                Vector3 tmpMyPlannedMovePos = _CurrentMovementDirection;
                                for (int t = 10; t <= 50; )
                                {
                                    _CurrentMovementDirection = Quaternion.Euler(0, (toRight ? 1 : -1) * t, 0) * tmpMyPlannedMovePos;
                                    _NextPlannedPos = transform.position + _CurrentMovementDirection;
                                    if (!IsBlockOrHigh(transform.position, _NextPlannedPos, GroundUnit))
                                    {
                                        FoundGoodMovePosition = true;
                                        break;
                                    }
                                    toRight = !toRight;
                                    if (toRight)
                                    {
                                        t += 10;
                                    }
                                }
                                // With no free direction the run ends early: the poop effect stops
                                // and ph3 plays.
                                if (!FoundGoodMovePosition)
                                {
                                    _CurrentMovementDirection.Set(AttackPoopHorizMoving, 0.0f, AttackPoopVertMoving);
                                    _CurrentMovementDirection = _CurrentMovementDirection.normalized * 1.0f * RunSpeed * Time.smoothDeltaTime;
                                    _NextPlannedPos = transform.position;
                                    StopEffect("poop", false);
                                    AnimatorPlay(_Hash_attack_poop_ph3, 0, 0);
                                    return;
                                }
                            }
                            // Sorting order is recomputed only when z actually changes.
                            if (Mathf.Abs(_NextPlannedPos.z - transform.position.z) > 0.0f)
                            {
                                SetSortingOrder(_NextPlannedPos.z);
                            }
                            transform.position = _NextPlannedPos;

                            // Faces the direction of horizontal travel.
                            if( (AttackPoopHorizMoving > 0.0f && !GetFacingRight()) || (AttackPoopHorizMoving < 0.0f && GetFacingRight()))
                            {
                                Flip();
                            }
                        }
                        // Drop spacing in the x/z plane: squared distance above 4 means more than
                        // 2 units. Example: 2.1 units gives 4.41 > 4, so a drop is made and the
                        // reference is reset.
                        DiffVector2.x = AttackPoopPos.x - transform.position.x;
                        DiffVector2.y = AttackPoopPos.z - transform.position.z;
                        if (DiffVector2.sqrMagnitude > 2.0f * 2.0f)
                        {
                            AttackPoopPos = transform.position;
                            DoBossAttackDamage_boss_attack_03_boss_mutant_bison();
                        }
                    }
                }
                else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_attack_poop_ph3)
                {
                    // The outro clip finishing returns the boss to idle.
                    if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                    {
                        SetAnimState(eAnimState.idle);
                    }
                }
                break;
            // The heli's transition wait, the same as attacks 01 and 02.
            case GameManager.eEnemyType.boss_army_heli:
                if (!IsCurrentAnimatorNameHashValid())
                {
                    return;
                }
                if (MoveTransitionAnimationInProgress)
                {
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_back_to_idle)
                    {
                        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            MoveTransitionAnimationInProgress = false;
                            Play_boss_attack_03_boss_army_heli();
                            return;
                        }
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_to_idle)
                    {
                        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            MoveTransitionAnimationInProgress = false;
                            Play_boss_attack_03_boss_army_heli();
                            return;
                        }
                    }
                    return;
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }
    /// <summary>
    /// The bison's poop effect is stopped on any exit, including an interrupted run.
    /// </summary>
    protected override void Exit_boss_attack_03_OnAnimStateExit()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                if (_AnimStateNew != eAnimState.idle)
                {
                    SoundManager._Instance.StopSfx(gameObject, "boss_walker_droid_call_explosives_1");
                    SoundManager._Instance.StopSfx(gameObject, "boss_walker_droid_call_explosives_2");
                }
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                StopEffect("poop", false);
                break;
            case GameManager.eEnemyType.boss_army_heli:
                MoveTransitionAnimationInProgress = false;
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }

    /// <summary>
    /// Starts attack 04: droid and heli vertical rockets with a cleared target, bison roll. The
    /// roll records its start, resets the direction-change timer and count, and aims in full x/z
    /// toward the target.
    /// </summary>
    protected override void Enter_boss_attack_04_OnAnimStateEnter()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                // Zero tells the first rocket event to pick a new target.
                Position_rocket_attack = Vector3.zero;
                switch (BossPhase)
                {
                    case 1:
                        AnimatorPlay(_Hash_attack_vertical_rocket_lvl1, 0, 0);
                        break;
                    case 2:
                        AnimatorPlay(_Hash_attack_vertical_rocket_lvl2, 0, 0);
                        break;
                    case 3:
                        AnimatorPlay(_Hash_attack_vertical_rocket_lvl3, 0, 0);
                        break;
                }
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                AttackStartTime = Time.time;
                AttackRollVertChangeTime = Time.time;
                AttackRollVertChangeNum = 0;
                AttackStartPosX = transform.position.x + (GetFacingRight() ? -1.0f : 1.0f);
                AttackRollPos = transform.position;
                AnimatorPlay(_Hash_attack_roll_ph1, 0, 0);
                if (AI_TargetOpponent == null)
                {
                    AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                }
                if (AI_TargetOpponent == null)
                {
                    AttackRollHorizMoving = GetFacingRight() ? 1.0f : -1.0f;
                    AttackRollVertMoving = 0.0f;
                }
                else
                {
                    float difZ = AI_TargetOpponent.transform.position.z - transform.position.z;
                    float difX = AI_TargetOpponent.transform.position.x - transform.position.x;
                    Vector3 v = new Vector3(difX, 0.0f, difZ);
                    v.Normalize();
                    // Unlike the poop and bomb runs, the roll keeps its z component.
                    AttackRollVertMoving = v.z;
                    AttackRollHorizMoving = v.x;
                }
                break;
            case GameManager.eEnemyType.boss_army_heli:
                Position_rocket_attack = Vector3.zero;
                if (_AnimStatePrev == eAnimState.move)
                {
                    if (MovingBackNow)
                    {
                        AnimatorPlay(_Hash_move_back_to_idle, 0, 0);
                    }
                    else
                    {
                        AnimatorPlay(_Hash_move_to_idle, 0, 0);
                    }
                    MoveTransitionAnimationInProgress = true;
                }
                else
                {
                    Play_boss_attack_04_boss_army_heli();
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                SetEnemyWillBeDamaged(false, _BossAttackParameters[Constants.Idx_boss_attack_04].MaxDistance, _BossAttackParameters[Constants.Idx_boss_attack_04].MinDistance, true, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_04].MaxDamageRange, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_04].MaxDamageRange, false);
                break;
        }
    }
    /// <summary>
    /// Vertical-rocket clip by phase, for the heli.
    /// </summary>
    void Play_boss_attack_04_boss_army_heli()
    {
        switch (BossPhase)
        {
            case 1:
                AnimatorPlay(_Hash_attack_vertical_rocket_lvl1, 0, 0);
                break;
            case 2:
                AnimatorPlay(_Hash_attack_vertical_rocket_lvl2, 0, 0);
                break;
            case 3:
                AnimatorPlay(_Hash_attack_vertical_rocket_lvl3, 0, 0);
                break;
        }
    }
    /// <summary>
    /// Bison roll and heli transition wait. The roll goes ph1, then ph2 (until 4 seconds after the
    /// enter hook), then ph3, then idle. ph2 moves at twice RunSpeed, changes heading every 0.9
    /// seconds and deals damage after each short distance.
    /// </summary>
    protected override void Update_boss_attack_04()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                if (!IsCurrentAnimatorNameHashValid())
                {
                    return;
                }
                // End of ph1: the rolling clip starts, the turn timer restarts, and the first
                // damage pulse fires.
                if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_attack_roll_ph1)
                {
                    if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                    {
                        AnimatorPlay(_Hash_attack_roll_ph2, 0, 0);
                        AttackRollVertChangeTime = Time.time;
                        DoBossAttackDamage_boss_attack_04_boss_mutant_bison();
                    }
                }
                else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_attack_roll_ph2)
                {
                    // Every 0.9 seconds: on even-numbered changes the roll re-aims at the target
                    // (or runs along facing), on odd ones it mirrors z. Example: change 1 bounces
                    // z, change 2 re-aims.
                    if(AttackRollVertChangeTime + 0.9f < Time.time)
                    {
                        AttackRollVertChangeTime = Time.time;
                        AttackRollVertChangeNum++;
                        if (AttackRollVertChangeNum % 2 == 0)
                        {
                            if (AI_TargetOpponent == null)
                            {
                                AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                            }
                            if (AI_TargetOpponent == null)
                            {
                                AttackRollHorizMoving = GetFacingRight() ? 1.0f : -1.0f;
                                AttackRollVertMoving = 0.0f;
                            }
                            else
                            {
                                float difZ = AI_TargetOpponent.transform.position.z - transform.position.z;
                                float difX = AI_TargetOpponent.transform.position.x - transform.position.x;
                                Vector3 v = new Vector3(difX, 0.0f, difZ);
                                v.Normalize();
                                AttackRollVertMoving = v.z;
                                AttackRollHorizMoving = v.x;
                            }
                        }
                        else
                        {
                            AttackRollVertMoving = -AttackRollVertMoving;
                        }
                    }
                    // The 4-second limit counts from the enter hook, so it includes ph1.
                    if (AttackStartTime + 4.0f < Time.time)
                    {
                        AnimatorPlay(_Hash_attack_roll_ph3, 0, 0);
                        StopEffect("roll_dust", false);
                    }
                    else
                    {
                        if (AttackRollHorizMoving != 0.0f || AttackRollVertMoving != 0.0f)
                        {
                            // Step length is 2 × RunSpeed × Time.smoothDeltaTime.
                            _CurrentMovementDirection.Set(AttackRollHorizMoving, 0.0f, AttackRollVertMoving);
                            _CurrentMovementDirection = _CurrentMovementDirection.normalized * 2.0f * RunSpeed * Time.smoothDeltaTime;
                            _NextPlannedPos = transform.position + _CurrentMovementDirection;
                            FoundGoodMovePosition = true;
                            // The same ±10 to ±50 degree search as the poop run.
                            if (IsBlockOrHigh(transform.position, _NextPlannedPos, GroundUnit))
                            {
                                FoundGoodMovePosition = false;
                                bool toRight = true;
                                Vector3 tmpMyPlannedMovePos = _CurrentMovementDirection;
                                for (int t = 10; t <= 50; )
                                {
                                    _CurrentMovementDirection = Quaternion.Euler(0, (toRight ? 1 : -1) * t, 0) * tmpMyPlannedMovePos;
                                    _NextPlannedPos = transform.position + _CurrentMovementDirection;
                                    if (!IsBlockOrHigh(transform.position, _NextPlannedPos, GroundUnit))
                                    {
                                        FoundGoodMovePosition = true;
                                        break;
                                    }
                                    toRight = !toRight;
                                    if (toRight)
                                    {
                                        t += 10;
                                    }
                                }
                                // Fully blocked: counts a heading change and reverses either z or
                                // x with equal odds. The boss skips moving this frame and keeps
                                // rolling.
                                if (!FoundGoodMovePosition)
                                {
                                    AttackRollVertChangeTime = Time.time;
                                    AttackRollVertChangeNum++;
                                    if(Random.value < 0.5f)
                                    {
                                        AttackRollVertMoving = -AttackRollVertMoving;
                                    }
                                    else
                                    {
                                        AttackRollHorizMoving = -AttackRollHorizMoving;
                                    }
                                    return;
                                }
                            }
                            if (Mathf.Abs(_NextPlannedPos.z - transform.position.z) > 0.0f)
                            {
                                SetSortingOrder(_NextPlannedPos.z);
                            }
                            transform.position = _NextPlannedPos;

                            // Faces the horizontal travel direction.
                            if ((AttackRollHorizMoving > 0.0f && !GetFacingRight()) || (AttackRollHorizMoving < 0.0f && GetFacingRight()))
                            {
                                Flip();
                            }
                        }
                        DiffVector2.x = AttackRollPos.x - transform.position.x;
                        DiffVector2.y = AttackRollPos.z - transform.position.z;
                        // Damage pulse when more than sqrt(0.15), about 0.39 units, from the last
                        // pulse point.
                        if (DiffVector2.sqrMagnitude > 0.15f)
                        {
                            AttackRollPos = transform.position;
                            DoBossAttackDamage_boss_attack_04_boss_mutant_bison();
                        }
                    }
                }
                else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_attack_roll_ph3)
                {
                    // The outro clip finishing returns the boss to idle.
                    if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                    {
                        SetAnimState(eAnimState.idle);
                    }
                }
                break;
            case GameManager.eEnemyType.boss_army_heli:
                if (!IsCurrentAnimatorNameHashValid())
                {
                    return;
                }
                if (MoveTransitionAnimationInProgress)
                {
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_back_to_idle)
                    {
                        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            MoveTransitionAnimationInProgress = false;
                            Play_boss_attack_04_boss_army_heli();
                            return;
                        }
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_to_idle)
                    {
                        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            MoveTransitionAnimationInProgress = false;
                            Play_boss_attack_04_boss_army_heli();
                            return;
                        }
                    }
                    return;
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }
    /// <summary>
    /// Clears the rocket target for the droid and heli, and stops the bison's dust effect.
    /// </summary>
    protected override void Exit_boss_attack_04_OnAnimStateExit()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                Position_rocket_attack = Vector3.zero;
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                StopEffect("roll_dust", false);
                break;
            case GameManager.eEnemyType.boss_army_heli:
                MoveTransitionAnimationInProgress = false;
                Position_rocket_attack = Vector3.zero;
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }

    /// <summary>
    /// Starts attack 05: droid lightning with a cleared target, bison spike volley (its clip is
    /// chosen by name from BossPhase), heli bomb run, desert warrior warning.
    /// </summary>
    protected override void Enter_boss_attack_05_OnAnimStateEnter()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                Position_lightning_attack = Vector3.zero;
                AnimatorPlay(_Hash_attack_lightning, 0, 0);
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                // Plays by state name: "attack_spike_lvl1" to "attack_spike_lvl3".
                AnimatorPlay("attack_spike_lvl" + BossPhase, 0, 0);
                break;
            case GameManager.eEnemyType.boss_army_heli:
                if (AI_TargetOpponent == null)
                {
                    AI_TargetOpponent = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                }
                if (AI_TargetOpponent == null)
                {
                    AttackBombHorizMoving = GetFacingRight() ? 1.0f : -1.0f;
                    AttackBombVertMoving = 0.0f;
                }
                else
                {
                    // As with the poop run, the heli's z component is zeroed and only x direction
                    // is kept.
                    float difZ = AI_TargetOpponent.transform.position.z - transform.position.z;
                    float difX = AI_TargetOpponent.transform.position.x - transform.position.x;
                    Vector3 v = new Vector3(difX, 0.0f, difZ);
                    v.Normalize();
                    AttackBombVertMoving = v.z;
                    AttackBombVertMoving = 0.0f;
                    AttackBombHorizMoving = v.x;
                }
                if (_AnimStatePrev == eAnimState.move)
                {
                    if (MovingBackNow)
                    {
                        AnimatorPlay(_Hash_move_back_to_idle, 0, 0);
                    }
                    else
                    {
                        AnimatorPlay(_Hash_move_to_idle, 0, 0);
                    }
                    MoveTransitionAnimationInProgress = true;
                }
                else
                {
                    Play_boss_attack_05_boss_army_heli();
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                SetEnemyWillBeDamaged(false, _BossAttackParameters[Constants.Idx_boss_attack_05].MaxDistance, _BossAttackParameters[Constants.Idx_boss_attack_05].MinDistance, true, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_05].MaxDamageRange, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_05].MaxDamageRange, false);
                break;
        }
    }
    /// <summary>
    /// Begins the heli's bomb run with gravity off. The start time is taken here, so the 3-second
    /// run counts from when the bomb clip starts and not from any earlier transition.
    /// </summary>
    void Play_boss_attack_05_boss_army_heli()
    {
        UseGravity(false);
        AnimatorPlay(_Hash_attack_bomb_ph1, 0, 0);
        AttackStartTime = Time.time;
        AttackStartPosX = transform.position.x + (GetFacingRight() ? -1.0f : 1.0f);
        AttackBombPos = transform.position;
    }
    /// <summary>
    /// Heli bomb run: ph1 ends with the first bomb, then ph2 flies for 3 seconds at RunSpeed,
    /// bombing every 4 units, then ph3, then idle. It also contains the heli's move-transition
    /// wait.
    /// </summary>
    protected override void Update_boss_attack_05()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            case GameManager.eEnemyType.boss_army_heli:
                if (!IsCurrentAnimatorNameHashValid())
                {
                    return;
                }
                // Unlike the other attacks, this block has no trailing return. If the transition
                // clip is still playing, control simply reaches the break.
                if (MoveTransitionAnimationInProgress)
                {
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_back_to_idle)
                    {
                        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            MoveTransitionAnimationInProgress = false;
                            Play_boss_attack_05_boss_army_heli();
                            return;
                        }
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_to_idle)
                    {
                        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            MoveTransitionAnimationInProgress = false;
                            Play_boss_attack_05_boss_army_heli();
                            return;
                        }
                    }
                }
                else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_attack_bomb_ph1)
                {
                    if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                    {
                        DoBossAttackDamage_boss_attack_05_boss_army_heli();
                        AnimatorPlay(_Hash_attack_bomb_ph2, 0, 0);
                    }
                }
                else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_attack_bomb_ph2)
                {
                    // The run stops 3 seconds after Play_boss_attack_05_boss_army_heli set
                    // AttackStartTime.
                    if (AttackStartTime + 3.0f < Time.time)
                    {
                        AnimatorPlay(_Hash_attack_bomb_ph3, 0, 0);
                    }
                    else
                    {
                        if (AttackBombHorizMoving != 0.0f || AttackBombVertMoving != 0.0f)
                        {
                            _CurrentMovementDirection.Set(AttackBombHorizMoving, 0.0f, AttackBombVertMoving);
                            _CurrentMovementDirection = _CurrentMovementDirection.normalized * 1.0f * RunSpeed * Time.smoothDeltaTime;
                            _NextPlannedPos = transform.position + _CurrentMovementDirection;
                            FoundGoodMovePosition = true;
                            // The same ±10 to ±50 degree search as the bison runs. Failure ends
                            // the run with ph3.
                            if (IsBlockOrHigh(transform.position, _NextPlannedPos, GroundUnit))
                            {
                                FoundGoodMovePosition = false;
                                bool toRight = true;
                                Vector3 tmpMyPlannedMovePos = _CurrentMovementDirection;
                                for (int t = 10; t <= 50; )
                                {
                                    _CurrentMovementDirection = Quaternion.Euler(0, (toRight ? 1 : -1) * t, 0) * tmpMyPlannedMovePos;
                                    _NextPlannedPos = transform.position + _CurrentMovementDirection;
                                    if (!IsBlockOrHigh(transform.position, _NextPlannedPos, GroundUnit))
                                    {
                                        FoundGoodMovePosition = true;
                                        break;
                                    }
                                    toRight = !toRight;
                                    if (toRight)
                                    {
                                        t += 10;
                                    }
                                }
                                if (!FoundGoodMovePosition)
                                {
                                    _CurrentMovementDirection.Set(AttackBombHorizMoving, 0.0f, AttackBombVertMoving);
                                    _CurrentMovementDirection = _CurrentMovementDirection.normalized * 1.0f * RunSpeed * Time.smoothDeltaTime;
                                    _NextPlannedPos = transform.position;
                                    AnimatorPlay(_Hash_attack_bomb_ph3, 0, 0);
                                    return;
                                }
                            }
                            if (Mathf.Abs(_NextPlannedPos.z - transform.position.z) > 0.0f)
                            {
                                SetSortingOrder(_NextPlannedPos.z);
                            }
                            transform.position = _NextPlannedPos;

                            if ((AttackBombHorizMoving > 0.0f && !GetFacingRight()) || (AttackBombHorizMoving < 0.0f && GetFacingRight()))
                            {
                                Flip();
                            }
                        }
                        DiffVector2.x = AttackBombPos.x - transform.position.x;
                        DiffVector2.y = AttackBombPos.z - transform.position.z;
                        // A bomb every time the heli is more than 4 units (16 squared) from the
                        // last drop point.
                        if (DiffVector2.sqrMagnitude > 4.0f * 4.0f)
                        {
                            AttackBombPos = transform.position;
                            DoBossAttackDamage_boss_attack_05_boss_army_heli();
                        }
                    }
                }
                else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_attack_bomb_ph3)
                {
                    // The outro clip finishing returns the heli to idle.
                    if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                    {
                        SetAnimState(eAnimState.idle);
                    }
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }
    /// <summary>
    /// Restores gravity after the bomb run, however the state is left.
    /// </summary>
    protected override void Exit_boss_attack_05_OnAnimStateExit()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                Position_lightning_attack = Vector3.zero;
                if (_AnimStateNew != eAnimState.idle)
                {
                    SoundManager._Instance.StopSfx(gameObject, "boss_walker_droid_attack_lightning");
                }
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            case GameManager.eEnemyType.boss_army_heli:
                MoveTransitionAnimationInProgress = false;
                UseGravity(true);
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;

        }
    }

    /// <summary>
    /// Starts attack 06: droid mine drop, bison tamp with the spike state reset, heli airstrike,
    /// desert warrior warning.
    /// </summary>
    protected override void Enter_boss_attack_06_OnAnimStateEnter()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                AnimatorPlay(_Hash_drop_mine, 0, 0);
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                // A zero direction makes the first tamp event aim again, and the counter restarts
                // the spike wedge at step 1.
                Position_ground_spike_attack = Vector3.zero;
                Direction_ground_spike_attack = Vector2.zero;
                Direction_left_ground_spike_attack = Vector2.zero;
                Direction_right_ground_spike_attack = Vector2.zero;
                Counter_ground_spike_attack = 0;
                AnimatorPlay(_Hash_attack_tamp, 0, 0);
                break;
            case GameManager.eEnemyType.boss_army_heli:
                if (_AnimStatePrev == eAnimState.move)
                {
                    if (MovingBackNow)
                    {
                        AnimatorPlay(_Hash_move_back_to_idle, 0, 0);
                    }
                    else
                    {
                        AnimatorPlay(_Hash_move_to_idle, 0, 0);
                    }
                    MoveTransitionAnimationInProgress = true;
                }
                else
                {
                    Play_boss_attack_06_boss_army_heli();
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                SetEnemyWillBeDamaged(false, _BossAttackParameters[Constants.Idx_boss_attack_06].MaxDistance, _BossAttackParameters[Constants.Idx_boss_attack_06].MinDistance, true, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_06].MaxDamageRange, 0.5f * _BossAttackParameters[Constants.Idx_boss_attack_06].MaxDamageRange, false);
                break;
        }
    }
    /// <summary>
    /// Airstrike with gravity off; the exit hook turns it back on.
    /// </summary>
    void Play_boss_attack_06_boss_army_heli()
    {
        UseGravity(false);
        AnimatorPlay(_Hash_attack_airstrike, 0, 0);
    }
    /// <summary>
    /// Heli-only transition wait for the airstrike.
    /// </summary>
    protected override void Update_boss_attack_06()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            case GameManager.eEnemyType.boss_army_heli:
                if (!IsCurrentAnimatorNameHashValid())
                {
                    return;
                }
                if (MoveTransitionAnimationInProgress)
                {
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_back_to_idle)
                    {
                        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            MoveTransitionAnimationInProgress = false;
                            Play_boss_attack_06_boss_army_heli();
                            return;
                        }
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_to_idle)
                    {
                        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                        {
                            MoveTransitionAnimationInProgress = false;
                            Play_boss_attack_06_boss_army_heli();
                            return;
                        }
                    }
                    return;
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }
    /// <summary>
    /// The heli restores gravity and clears the transition. The airstrike sound is stopped only
    /// when the next state is not idle.
    /// </summary>
    protected override void Exit_boss_attack_06_OnAnimStateExit()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                if (_AnimStateNew != eAnimState.idle)
                {
                    SoundManager._Instance.StopSfx(gameObject, "boss_walker_droid_drop_mine");
                }
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            case GameManager.eEnemyType.boss_army_heli:
                UseGravity(true);
                MoveTransitionAnimationInProgress = false;
                if (_AnimStateNew != eAnimState.idle)
                {
                    SoundManager._Instance.StopSfx(gameObject, "boss_army_heli_attack_airstrike");
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }

    /// <summary>
    /// Animator event for the droid's plasma hit. It deals 4 × base unarmed damage (after
    /// modifiers) with a knock, plus dark-fire and electricity DOTs of 3 damage per 0.4 seconds
    /// over 4 seconds, within attack 01's damage range. A landed hit resets AttackStartTime to 0.
    /// </summary>
    void OnBossAttackDamage_boss_attack_01_boss_walker_droid(AnimationEvent animationEvent)
    {
        // These three checks drop the event when the animator has no valid current hash, a state
        // change is underway, or the state changed since the last LateUpdate. The same three
        // checks open every animation-event handler below.
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        // The attack is now committed: the counter-attack window closes and the pending damage
        // warning is cleared.
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;
        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = this;
        _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 4.0f * _UnarmedBaseDamage);
        _DoDamageParameters.damageAnimType = eDamageAnimType.knock;
        _DoDamageParameters.damage2.DOT = true;
        _DoDamageParameters.damage2.DOTFullSec = 4.0f;
        _DoDamageParameters.damage2.DOTPeriodSec = 0.4f;
        _DoDamageParameters.damage2.Damage = 3.0f;
        _DoDamageParameters.damage2.DamageType = eDamageType.dark_fire;
        _DoDamageParameters.damage3.DOT = true;
        _DoDamageParameters.damage3.DOTFullSec = 4.0f;
        _DoDamageParameters.damage3.DOTPeriodSec = 0.4f;
        _DoDamageParameters.damage3.Damage = 3.0f;
        _DoDamageParameters.damage3.DamageType = eDamageType.electricity;
        _DoDamageParameters.itemType = ItemEntity.eItemType.invalid;
        bool attackSuccess = DamageEnemies(_BossAttackParameters[Constants.Idx_boss_attack_01].MaxDamageRange, _BossAttackParameters[Constants.Idx_boss_attack_01].MinDamageRange, true, false, 0.4f, 0.33f, false, true);
        if (attackSuccess)
        {
            AttackStartTime = 0.0f;
        }
    }

    /// <summary>
    /// Animator event for the droid's drone call. The base point is 4 units behind the boss
    /// (opposite its facing), at ground height plus the entity spawn offset, nudged 0.1 toward
    /// lower z.
    /// </summary>
    void OnBossAttackDamage_boss_attack_02_boss_walker_droid(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        Position_drone_attack = new Vector3(transform.position.x - 4.0f * (GetFacingRight() ? 1.0f : -1.0f), GroundPos.y + Constants.EntityCreateYFromGround, transform.position.z - 0.1f);
        Vector3 cPos = Position_drone_attack;
        
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.z += 0.2f;
        }

        // The first drone appears now and the others at fixed delays. The delay strings must match
        // the method names. Phase 1 gives 3 drones, phase 2 adds drone 5 at 0.5 s, and phase 3
        // also adds drone 4 at 0.4 s (5 in total). Blocked spots can lower these counts.
        Create_drone_common_boss_attack_02_boss_walker_droid(Position_drone_attack);
        Invoke("Create_drone_2_boss_attack_02_boss_walker_droid", 0.15f);
        Invoke("Create_drone_3_boss_attack_02_boss_walker_droid", 0.3f);
        if (BossPhase > 2)
        {
            Invoke("Create_drone_4_boss_attack_02_boss_walker_droid", 0.4f);
        }
        if (BossPhase > 1)
        {
            Invoke("Create_drone_5_boss_attack_02_boss_walker_droid", 0.5f);
        }
    }

    /// <summary>
    /// Spawns one drone under the map data. The team leader is set before Initialize, and the drone
    /// is flipped to match the boss's facing.
    /// </summary>
    void Create_drone_common_boss_attack_02_boss_walker_droid(Vector3 spellPos)
    {
        GameObject spellObj = GameManager._Instance.CreateGameObject(_BossAttackParameters[Constants.Idx_boss_attack_02].AttackObjectPrefab, spellPos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
        SpecialEntity spell = spellObj.GetComponent<SpecialEntity>();
        spell.SetTeamLeaderEntity(GetTeamLeaderEntity());
        spell.Initialize();
        if (spell.GetFacingRight() != GetFacingRight())
        {
            spell.Flip();
        }
    }

    /// <summary>
    /// Drone 2: 2.5 units behind the base point and 1 unit up in z. If blocked it steps forward 1
    /// unit up to four times, then shifts z by -1.5 as a last try, and is skipped if still blocked.
    /// Example: facing right with base x 10, it starts at 7.5 and can reach 11.5.
    /// </summary>
    void Create_drone_2_boss_attack_02_boss_walker_droid()
    {
        Vector3 cPos = new Vector3(Position_drone_attack.x - 2.5f * (GetFacingRight() ? 1.0f : -1.0f), Position_drone_attack.y, Position_drone_attack.z + 1.0f);
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.z -= 1.5f;
        }
        if (!MapData.IsBlock(cPos, false))
        {
            Create_drone_common_boss_attack_02_boss_walker_droid(cPos);
        }
    }

    /// <summary>
    /// Drone 3: 1 unit behind and 1 unit down in z, with the same forward steps and a final z shift
    /// of +1.5.
    /// </summary>
    void Create_drone_3_boss_attack_02_boss_walker_droid()
    {
        Vector3 cPos = new Vector3(Position_drone_attack.x - 1.0f * (GetFacingRight() ? 1.0f : -1.0f), Position_drone_attack.y, Position_drone_attack.z - 1.0f);
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.z += 1.5f;
        }
        if (!MapData.IsBlock(cPos, false))
        {
            Create_drone_common_boss_attack_02_boss_walker_droid(cPos);
        }
    }

    /// <summary>
    /// Drone 4, phase 3 only: 2.5 behind and 3 down in z, with a final z shift of +4.5.
    /// </summary>
    void Create_drone_4_boss_attack_02_boss_walker_droid()
    {
        Vector3 cPos = new Vector3(Position_drone_attack.x - 2.5f * (GetFacingRight() ? 1.0f : -1.0f), Position_drone_attack.y, Position_drone_attack.z - 3.0f);
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.z += 4.5f;
        }
        if (!MapData.IsBlock(cPos, false))
        {
            Create_drone_common_boss_attack_02_boss_walker_droid(cPos);
        }
    }

    /// <summary>
    /// Drone 5, from phase 2: 0.5 behind and 2 down in z, with a final z shift of +3.
    /// </summary>
    void Create_drone_5_boss_attack_02_boss_walker_droid()
    {
        Vector3 cPos = new Vector3(Position_drone_attack.x - 0.5f * (GetFacingRight() ? 1.0f : -1.0f), Position_drone_attack.y, Position_drone_attack.z - 2.0f);
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.x += 1.0f * (GetFacingRight() ? 1.0f : -1.0f);
        }
        if (MapData.IsBlock(cPos, false))
        {
            cPos.z += 3.0f;
        }
        if (!MapData.IsBlock(cPos, false))
        {
            Create_drone_common_boss_attack_02_boss_walker_droid(cPos);
        }
    }

    /// <summary>
    /// Animator event for the droid's explosive call. One explosive appears now; phase 2 adds one
    /// at 0.3 s and phase 3 one at 0.66 s. DoHPZeroThings cancels any still pending.
    /// </summary>
    void OnBossAttackDamage_boss_attack_03_boss_walker_droid(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        CreateExplosive();
        if (BossPhase == 2)
        {
            Invoke("CreateExplosive", 0.3f);
        }
        else if (BossPhase == 3)
        {
            Invoke("CreateExplosive", 0.66f);
        }
    }

    /// <summary>
    /// Places an explosive near a chest-spawn point within 10 units of the boss. The search runs
    /// from far to near: at t = 20 the offset is 2 units in a random direction plus up to 2 units
    /// of jitter; at t = 0 it is the spawn point itself. The first spot that is not blocked and
    /// holds no smashable-damage entity is used; otherwise the t = 0 candidate is.
    /// </summary>
    void CreateExplosive()
    {
        Vector3 explosivePosition = MapData.GetRandomNearChestSpawnPosition(transform.position, 10.0f);
        Vector3 outPos = explosivePosition;
        Vector2 cPos;
        Vector2 iuc = Random.insideUnitCircle;
        iuc.Normalize();
        iuc *= 2.0f;
        for (int t = 20; t >= 0; --t)
        {
            cPos = (0.05f * t) * iuc + Random.insideUnitCircle * 0.1f * t;
            outPos.x = explosivePosition.x + cPos.x;
            outPos.z = explosivePosition.z + cPos.y;
            outPos.y = explosivePosition.y;
            // Ground height is sampled from one unit above the candidate.
            outPos.y = GameManager._Instance.GetGroundY(outPos + Vector3.up, 40.0f);
            if (!MapData.IsBlock(outPos, true) && MapData.GetSmashableDamageAutomaticallyEntity(outPos) == null)
            {
                break;
            }
        }

        // The explosive is a SmashableEntity from attack 03's prefab. It starts in its deploy
        // animation, sorted by its z.
        GameObject chestObj = GameManager._Instance.CreateGameObject(_BossAttackParameters[Constants.Idx_boss_attack_03].AttackObjectPrefab, outPos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
        SmashableEntity chest = chestObj.GetComponent<SmashableEntity>();
        chest.SetTeamLeaderEntity(GetTeamLeaderEntity());
        chest.Initialize();
        chest.SetSortingOrder(chest.transform.position.z);
        chest.SetAnimState(SmashableEntity.eAnimState.deploy);
    }

    /// <summary>
    /// Animator event for the droid's vertical rocket. Each event places one strike on the line
    /// from the boss to the target, at a distance of -0.5 + 1.8 × floatParameter. Example: 0 gives
    /// 0.5 behind the boss, 1 gives 1.3 ahead, and 5 gives 8.5 ahead.
    /// </summary>
    void OnBossAttackDamage_boss_attack_04_boss_walker_droid(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        // Event 4 in phase 2 and event 5 in phase 3 clear the target, so the rest of the volley
        // aims at a freshly chosen player.
        if(BossPhase == 2 && animationEvent.intParameter == 4)
        {
            Position_rocket_attack = Vector3.zero;
        }
        if (BossPhase == 3 && animationEvent.intParameter == 5)
        {
            Position_rocket_attack = Vector3.zero;
        }

        // A new target is a random player's position, or, with no player, a chest-spawn point
        // within 6 units.
        if (Position_rocket_attack == Vector3.zero)
        {
            Position_rocket_attack = MapData.GetRandomNearChestSpawnPosition(transform.position, 6.0f);
            DamageableEntity player = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            if (player != null)
            {
                Position_rocket_attack = player.transform.position;
            }
        }

        Vector3 cPos = Position_rocket_attack;
        Vector2 outPos = new Vector2(Position_rocket_attack.x - transform.position.x, Position_rocket_attack.z - transform.position.z);
        outPos.Normalize();
        outPos *= (-0.5f + 1.8f * animationEvent.floatParameter);
        cPos.x = transform.position.x + outPos.x;
        cPos.z = transform.position.z + outPos.y;
        // Height is sampled above the boss, not above the strike point. If that is invalid, or the
        // strike point is blocked, the strike lands on a random player (or a near spawn point) at
        // its own ground height.
        cPos.y = GameManager._Instance.GetGroundY(transform.position + 10.0f * Vector3.up, 40.0f);
        if (Constants.GroundPosInvalid == cPos.y || MapData.IsBlock(cPos, true))
        {
            cPos = MapData.GetRandomNearChestSpawnPosition(transform.position, 6.0f);
            DamageableEntity player = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            if (player != null)
            {
                cPos = player.transform.position;
            }
            cPos.y = GameManager._Instance.GetGroundY(cPos + Vector3.up, 40.0f);
        }

        GameObject spellObj = GameManager._Instance.CreateGameObject(_BossAttackParameters[Constants.Idx_boss_attack_04].AttackObjectPrefab, cPos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
        SpecialEntity spell = spellObj.GetComponent<SpecialEntity>();
        spell.SetTeamLeaderEntity(GetTeamLeaderEntity());
        spell.Initialize();
    }

    /// <summary>
    /// Animator event for the droid's lightning. The target is picked once per volley at a random
    /// player's position with up to 1.5 units of jitter, and cleared after each spawn. Only events
    /// that map to parameter 1 spawn a bolt.
    /// </summary>
    void OnBossAttackDamage_boss_attack_05_boss_walker_droid(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        if (Position_lightning_attack == Vector3.zero)
        {
            Position_lightning_attack = MapData.GetRandomNearChestSpawnPosition(transform.position, 6.0f);
            DamageableEntity player = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            if (player != null)
            {
                Position_lightning_attack = player.transform.position;
            }
            Vector2 outPos = Random.insideUnitCircle * 1.5f;
            Position_lightning_attack.x += outPos.x;
            Position_lightning_attack.z += outPos.y;
        }

        Vector3 cPos = Position_lightning_attack;
        cPos.y = GameManager._Instance.GetGroundY(cPos + Vector3.up, 40.0f);

        int boss_attack_05_fire_spell_attack = animationEvent.intParameter;
        // Remaps which events fire. Phase 1 fires only on event 1, phase 2 also on event 5, and
        // phase 3 also on events 3 and 5.
        if (BossPhase == 2)
        {
            if (5 == boss_attack_05_fire_spell_attack)
            {
                boss_attack_05_fire_spell_attack = 1;
            }
        }
        else if (BossPhase == 3)
        {
            if (3 == boss_attack_05_fire_spell_attack || 5 == boss_attack_05_fire_spell_attack)
            {
                boss_attack_05_fire_spell_attack = 1;
            }
        }

        if (boss_attack_05_fire_spell_attack == 1)
        {
            GameObject spellObj = GameManager._Instance.CreateGameObject(_BossAttackParameters[Constants.Idx_boss_attack_05].AttackObjectPrefab, cPos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
            SpecialEntity spell = spellObj.GetComponent<SpecialEntity>();
            spell.SetTeamLeaderEntity(GetTeamLeaderEntity());
            spell.Initialize();
            spell.SetSortingOrder(spell.transform.position.z);
            Position_lightning_attack = Vector3.zero;
        }
    }

    /// <summary>
    /// Animator event for the droid's mine drop. Mines are counted among the map's damageable
    /// entities, and a new one is dropped at the drop node only while fewer than 100 exist.
    /// </summary>
    void OnBossAttackDamage_boss_attack_06_boss_walker_droid(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;


        int numLandmine = 0;
        for (int t = 0; t < MapData.GetDamageableEntities().Count; t++)
        {
            DamageableEntity d = MapData.GetDamageableEntities()[t];
            if (d is SpecialEntity && (d as SpecialEntity)._Type == SpecialEntity.eType.landmine)
            {
                numLandmine++;
            }
        }
        if (numLandmine < 100)
        {
            GameObject mineObj = GameManager._Instance.CreateGameObject(_BossAttackParameters[Constants.Idx_boss_attack_06].AttackObjectPrefab, LandmineDropTransform.position, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
            SpecialEntity mine = mineObj.GetComponent<SpecialEntity>();
            mine.SetTeamLeaderEntity(GetTeamLeaderEntity());
            mine.Initialize();
        }
    }


    /// <summary>
    /// Animator event for the bison bite. Every case deals 7 × base unarmed damage with a knock;
    /// only the range changes with intParameter: 0 and 1 use 1.0/0.0, 2 uses 1.2/0.5, 3 uses
    /// 1.5/0.5, 4 uses 1.8/0.5, and any other value uses attack 01's damage ranges.
    /// </summary>
    void OnBossAttackDamage_boss_attack_01_boss_mutant_bison(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;
        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = this;
        switch (animationEvent.intParameter)
        {
            case 0:
                _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 7.0f * _UnarmedBaseDamage);
                _DoDamageParameters.damageAnimType = eDamageAnimType.knock;
                _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
                bool attackSuccess = DamageEnemies(1.0f, 0.0f, true, false, 0.4f, 0.33f, false, false);
                if (attackSuccess)
                {
                    AttackStartTime = 0.0f;
                }
                break;
            case 1:
                _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 7.0f * _UnarmedBaseDamage);
                _DoDamageParameters.damageAnimType = eDamageAnimType.knock;
                _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
                bool attackSuccess1 = DamageEnemies(1.0f, 0.0f, true, false, 0.4f, 0.33f, false, false);
                if (attackSuccess1)
                {
                    AttackStartTime = 0.0f;
                }
                break;
            case 2:
                _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 7.0f * _UnarmedBaseDamage);
                _DoDamageParameters.damageAnimType = eDamageAnimType.knock;
                _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
                bool attackSuccess2 = DamageEnemies(1.2f, 0.5f, true, false, 0.4f, 0.33f, false, false);
                if (attackSuccess2)
                {
                    AttackStartTime = 0.0f;
                }
                break;
            case 3:
                _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 7.0f * _UnarmedBaseDamage);
                _DoDamageParameters.damageAnimType = eDamageAnimType.knock;
                _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
                bool attackSuccess3 = DamageEnemies(1.5f, 0.5f, true, false, 0.4f, 0.33f, false, false);
                if (attackSuccess3)
                {
                    AttackStartTime = 0.0f;
                }
                break;
            case 4:
                _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 7.0f * _UnarmedBaseDamage);
                _DoDamageParameters.damageAnimType = eDamageAnimType.knock;
                _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
                bool attackSuccess4 = DamageEnemies(1.8f, 0.5f, true, false, 0.4f, 0.33f, false, false);
                if (attackSuccess4)
                {
                    AttackStartTime = 0.0f;
                }
                break;
            default:
                _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 7.0f * _UnarmedBaseDamage);
                _DoDamageParameters.damageAnimType = eDamageAnimType.knock;
                _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
                bool attackSuccess5 = DamageEnemies(_BossAttackParameters[Constants.Idx_boss_attack_01].MaxDamageRange, _BossAttackParameters[Constants.Idx_boss_attack_01].MinDamageRange, true, false, 0.4f, 0.33f, false, false);
                if (attackSuccess5)
                {
                    AttackStartTime = 0.0f;
                }
                break;
        }
    }

    /// <summary>
    /// Animator event for the bison shove: an explosion camera shake, then area explosion damage of
    /// 10 × base unarmed within attack 02's MaxDamageRange. A hit resets AttackStartTime and plays
    /// the collision effect.
    /// </summary>
    void OnBossAttackDamage_boss_attack_02_boss_mutant_bison(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;
        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = this;
        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "unarmed_attack_" + Random.Range(1, 7));

        GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.bigger_than_knocked, "explosion", Vector3.zero);

        _DoDamageParameters.Clear();
        _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
        _DoDamageParameters.damageAnimType = eDamageAnimType.knock;
        _DoDamageParameters.entityWhoAttack = this;
        _DoDamageParameters.damage1.DamageType = eDamageType.explosion;
        _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 10.0f * _UnarmedBaseDamage);

        if (GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, _BossAttackParameters[Constants.Idx_boss_attack_02].MaxDamageRange, 0.8f))
        {
            AttackStartTime = 0.0f;
            PlayEffect("damage_collision", GetFacingRight(), true);
        }
    }

    /// <summary>
    /// Drops one poop item from attack 03's prefab at the poop node. The item is sorted just behind
    /// the boss, registered as a map item, turned to match the boss's facing, and thrown with zero
    /// direction and force 1. It deals no damage when thrown and cannot be picked up.
    /// </summary>
    void DoBossAttackDamage_boss_attack_03_boss_mutant_bison()
    {
        GameObject bombObj = GameManager._Instance.CreateGameObject(_BossAttackParameters[Constants.Idx_boss_attack_03].AttackObjectPrefab, PoopDropTransform.position, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
        ItemEntity bomb = bombObj.GetComponent<ItemEntity>();
        bomb.Initialize();
        // Unique sorting is switched off around the call so the item gets an order 0.02 behind the
        // boss's z.
        bomb.UniqueSortingOrder = false;
        bomb.SetSortingOrder(transform.position.z - 0.02f);
        bomb.UniqueSortingOrder = true;
        MapData.GetItems().Add(bomb);
        bomb.SetItemInUse(true);
        bomb.SetAnimState(ItemEntity.eAnimState.throwing);
        bool throwingRight = GetFacingRight();
        float bombAngle = 0;
        if (bombAngle > 90)
        {
            bombAngle = 180 - bombAngle;
            throwingRight = GetFacingRight();
        }
        // Flips only when facings differ, and restores the z rotation afterwards.
        if (bomb.GetFacingRight() != GetFacingRight())
        {
            Quaternion q = bomb.transform.rotation;
            bomb.Flip();
            bomb.transform.rotation = Quaternion.Euler(bomb.transform.rotation.eulerAngles.x, bomb.transform.rotation.eulerAngles.y, q.eulerAngles.z);
        }
        bomb.ModifyAnimNodeRotation((bomb.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX, bomb.transform.rotation.eulerAngles.y, bomb.transform.rotation.eulerAngles.z);
        bomb.transform.rotation = Quaternion.identity;
        // Moves the item onto the boss's z line and shifts y by the z gap times tan. Example: item
        // z 5.5 and boss z 5 gives y += 0.5 × Constants.AnimRotationXTan, and z becomes 5.
        bomb.transform.position = new Vector3(bomb.transform.position.x, bomb.transform.position.y + (bomb.transform.position.z - transform.position.z) * Constants.AnimRotationXTan, transform.position.z);
        bomb._PickableItem = false;
        _ThrowParameters.Clear();
        _ThrowParameters.entityWhoThrown = this;
        _ThrowParameters.doDamageWhenThrown = false;
        _ThrowParameters.throwingRight = throwingRight;
        _ThrowParameters.directionXY = 0.0f;
        _ThrowParameters.directionZ = 0.0f;
        _ThrowParameters.force = 1.0f;
        _ThrowParameters.randomRotation = false;
        bomb.StartThrow(_ThrowParameters);
        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "poo_" + Random.Range(1, 5));
    }

    /// <summary>
    /// One roll damage pulse: 4 × base unarmed explosion damage with a knock, range 1.0/0.0. It
    /// runs each time the roll covers about 0.39 units and plays the collision effect on a hit.
    /// </summary>
    void DoBossAttackDamage_boss_attack_04_boss_mutant_bison()
    {
        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = this;
        _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 4.0f * _UnarmedBaseDamage);
        _DoDamageParameters.damage1.DamageType = eDamageType.explosion;
        _DoDamageParameters.damageAnimType = eDamageAnimType.knock;
        _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
        bool attackSuccess = DamageEnemies(1.0f, 0.0f, false, false, 0.4f, 0.33f, false, false);
        if (attackSuccess)
        {
            PlayEffect("damage_collision", GetFacingRight(), true);
        }
    }

    /// <summary>
    /// Animator event for the bison spike volley. One strike lands now, then BossPhase × 6 more are
    /// queued, the t-th at a random time between 0.5t and 0.5t + 0.5 seconds. Example: phase 2
    /// gives 12 queued strikes, spread over about 6 seconds.
    /// </summary>
    void OnBossAttackDamage_boss_attack_05_boss_mutant_bison(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        DoBossAttackDamage_boss_attack_05_boss_mutant_bison();
        // Cancelling first means a repeated event replaces the queued strikes instead of stacking
        // on them.
        CancelInvoke("DoBossAttackDamage_boss_attack_05_boss_mutant_bison");
        for (int t = 0; t < BossPhase * (3 + 3); ++t)
        {
            Invoke("DoBossAttackDamage_boss_attack_05_boss_mutant_bison", Random.Range(0.5f * t, 0.5f * t + 0.5f));
        }
    }

    /// <summary>
    /// One spike strike at a random player's position with up to 0.5 units of jitter. With no
    /// player it lands MaxDistance ahead of the boss. It is skipped if no ground is found within
    /// the probe range.
    /// </summary>
    void DoBossAttackDamage_boss_attack_05_boss_mutant_bison()
    {
        Vector3 cPos = new Vector3(transform.position.x + _BossAttackParameters[Constants.Idx_boss_attack_05].MaxDistance * (GetFacingRight() ? 1.0f : -1.0f), GroundPos.y, transform.position.z);

        DamageableEntity player = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
        if (player != null)
        {
            cPos = player.transform.position;
            Vector2 outPos = Random.insideUnitCircle * 0.5f;
            cPos.x += outPos.x;
            cPos.z += outPos.y;
        }

        cPos.y = GameManager._Instance.GetGroundY(cPos + 10.0f * Vector3.up, 40.0f);
        if (Constants.GroundPosInvalid != cPos.y)
        {
            GameObject spellObj = GameManager._Instance.CreateGameObject(_BossAttackParameters[Constants.Idx_boss_attack_05].AttackObjectPrefab, cPos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
            SpecialEntity spell = spellObj.GetComponent<SpecialEntity>();
            spell.SetTeamLeaderEntity(GetTeamLeaderEntity());
            spell.Initialize();
        }
    }

    /// <summary>
    /// Animator event for the bison tamp. On the first event after entering attack 06, it fixes the
    /// origin at the boss and aims a unit direction toward a random player (or straight ahead). It
    /// then queues BossPhase × 8 spike steps every 0.3 / BossPhase seconds. Example: phase 3 gives
    /// 24 steps, 0.1 s apart.
    /// </summary>
    void OnBossAttackDamage_boss_attack_06_boss_mutant_bison(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        if (Direction_ground_spike_attack == Vector2.zero)
        {
            Vector3 cPos = new Vector3(transform.position.x + _BossAttackParameters[Constants.Idx_boss_attack_06].MaxDistance * (GetFacingRight() ? 1.0f : -1.0f), GroundPos.y, transform.position.z);

            DamageableEntity player = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            if (player != null)
            {
                cPos = player.transform.position;
            }

            Direction_ground_spike_attack.x = cPos.x - transform.position.x;
            Direction_ground_spike_attack.y = cPos.z - transform.position.z;
            Direction_ground_spike_attack.Normalize();
            // Rotating the Vector2 by ±90 degrees about z gives the perpendiculars: (x, y) becomes
            // (y, -x) for left and (-y, x) for right.
            Direction_left_ground_spike_attack = (Quaternion.Euler(0, 0, -90.0f) * Direction_ground_spike_attack);
            Direction_right_ground_spike_attack = (Quaternion.Euler(0, 0, 90.0f) * Direction_ground_spike_attack);
            Position_ground_spike_attack = transform.position;
        }

        // Cancelling first keeps a repeated event from doubling the queue, while the step counter
        // carries on.
        CancelInvoke("DoBossAttackDamage_boss_attack_06_boss_mutant_bison");
        for (int t = 0; t < BossPhase * (3 + 5); ++t)
        {
            Invoke("DoBossAttackDamage_boss_attack_06_boss_mutant_bison", t * 0.3f / BossPhase);
        }
    }

    /// <summary>
    /// One wedge step. Step n places a spike n units along the direction and n - 1 spikes on each
    /// side of it at 1 to n - 1 units. Example: step 3 places up to 5 spikes. Spots without ground
    /// or that are blocked are skipped, and the knock sound plays at most once per step.
    /// </summary>
    void DoBossAttackDamage_boss_attack_06_boss_mutant_bison()
    {
        bool pushedSoundDone = false;
        Counter_ground_spike_attack++;

        Vector3 fourthAttackCenter = Position_ground_spike_attack;
        fourthAttackCenter.x += (Direction_ground_spike_attack * Counter_ground_spike_attack).x;
        fourthAttackCenter.z += (Direction_ground_spike_attack * Counter_ground_spike_attack).y;
        fourthAttackCenter.y = GameManager._Instance.GetGroundY(fourthAttackCenter + 10.0f * Vector3.up, 40.0f);
        if (Constants.GroundPosInvalid != fourthAttackCenter.y && !MapData.IsBlock(fourthAttackCenter, true))
        {
            GameObject spellObj = GameManager._Instance.CreateGameObject(_BossAttackParameters[Constants.Idx_boss_attack_06].AttackObjectPrefab, fourthAttackCenter, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
            SpecialEntity spell = spellObj.GetComponent<SpecialEntity>();
            spell.SetTeamLeaderEntity(GetTeamLeaderEntity());
            spell.Initialize();
            if (!pushedSoundDone)
            {
                pushedSoundDone = true;
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "knock_" + Random.Range(1, 4));
            }
        }
        for (int t = 0; t < Counter_ground_spike_attack - 1; ++t)
        {
            Vector3 fourthAttackLeft = fourthAttackCenter;
            fourthAttackLeft.x += (Direction_left_ground_spike_attack * (t + 1)).x;
            fourthAttackLeft.z += (Direction_left_ground_spike_attack * (t + 1)).y;
            fourthAttackLeft.y = GameManager._Instance.GetGroundY(fourthAttackLeft + 10.0f * Vector3.up, 40.0f);
            if (Constants.GroundPosInvalid != fourthAttackLeft.y && !MapData.IsBlock(fourthAttackLeft, true))
            {
                GameObject spellObj = GameManager._Instance.CreateGameObject(_BossAttackParameters[Constants.Idx_boss_attack_06].AttackObjectPrefab, fourthAttackLeft, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
                SpecialEntity spell = spellObj.GetComponent<SpecialEntity>();
                spell.SetTeamLeaderEntity(GetTeamLeaderEntity());
                spell.Initialize();
                if (!pushedSoundDone)
                {
                    pushedSoundDone = true;
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "knock_" + Random.Range(1, 4));
                }
            }

            Vector3 fourthAttackRight = fourthAttackCenter;
            fourthAttackRight.x += (Direction_right_ground_spike_attack * (t + 1)).x;
            fourthAttackRight.z += (Direction_right_ground_spike_attack * (t + 1)).y;
            fourthAttackRight.y = GameManager._Instance.GetGroundY(fourthAttackRight + 10.0f * Vector3.up, 40.0f);
            if (Constants.GroundPosInvalid != fourthAttackRight.y && !MapData.IsBlock(fourthAttackRight, true))
            {
                GameObject spellObj = GameManager._Instance.CreateGameObject(_BossAttackParameters[Constants.Idx_boss_attack_06].AttackObjectPrefab, fourthAttackRight, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
                SpecialEntity spell = spellObj.GetComponent<SpecialEntity>();
                spell.SetTeamLeaderEntity(GetTeamLeaderEntity());
                spell.Initialize();
                if (!pushedSoundDone)
                {
                    pushedSoundDone = true;
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "knock_" + Random.Range(1, 4));
                }
            }
        }
    }



    /// <summary>
    /// Animator event for one heli machinegun round, fired from the gun node with attack 01's
    /// prefab.
    /// </summary>
    void OnBossAttackDamage_boss_attack_01_army_heli(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "boss_army_heli_attack_machinegun");

        CreateProjectile(GunProjectileTransform, Vector3.zero, _BossAttackParameters[Constants.Idx_boss_attack_01].AttackObjectPrefab, 12.0f, 0.0f, true, 0.02f);
    }

    /// <summary>
    /// Fires a guided rocket from emitter intParameter - 1, so the event parameter must be 1 or 2.
    /// </summary>
    void OnBossAttackDamage_boss_attack_02_army_heli(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        CreateProjectile(GuidedRocketRrojectileTransforms[animationEvent.intParameter - 1], Vector3.zero, _BossAttackParameters[Constants.Idx_boss_attack_02].AttackObjectPrefab, 8.0f, 0.0f, true, -0.02f);
    }

    /// <summary>
    /// Fires one small rocket from the rocket node with attack 03's prefab.
    /// </summary>
    void OnBossAttackDamage_boss_attack_03_army_heli(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "boss_army_heli_attack_small_rocket");

        CreateProjectile(SmallRocketProjectileTransform, Vector3.zero, _BossAttackParameters[Constants.Idx_boss_attack_03].AttackObjectPrefab, 9.0f, 0.0f, true, 0.02f);
    }

    /// <summary>
    /// Heli vertical rocket: the same target and line placement as the droid's version, without the
    /// per-phase target reset. The target is cleared only on entering and exiting attack 04.
    /// </summary>
    void OnBossAttackDamage_boss_attack_04_army_heli(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        if (Position_rocket_attack == Vector3.zero)
        {
            Position_rocket_attack = MapData.GetRandomNearChestSpawnPosition(transform.position, 6.0f);
            DamageableEntity player = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            if (player != null)
            {
                Position_rocket_attack = player.transform.position;
            }
        }

        Vector3 cPos = Position_rocket_attack;
        Vector2 outPos = new Vector2(Position_rocket_attack.x - transform.position.x, Position_rocket_attack.z - transform.position.z);
        outPos.Normalize();
        outPos *= (-0.5f + 1.8f * animationEvent.floatParameter);
        cPos.x = transform.position.x + outPos.x;
        cPos.z = transform.position.z + outPos.y;
        cPos.y = GameManager._Instance.GetGroundY(transform.position + 10.0f * Vector3.up, 40.0f);
        if (Constants.GroundPosInvalid == cPos.y || MapData.IsBlock(cPos, true))
        {
            cPos = MapData.GetRandomNearChestSpawnPosition(transform.position, 6.0f);
            DamageableEntity player = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            if (player != null)
            {
                cPos = player.transform.position;
            }
            cPos.y = GameManager._Instance.GetGroundY(cPos + Vector3.up, 40.0f);
        }

        GameObject spellObj = GameManager._Instance.CreateGameObject(_BossAttackParameters[Constants.Idx_boss_attack_04].AttackObjectPrefab, cPos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
        SpecialEntity spell = spellObj.GetComponent<SpecialEntity>();
        spell.SetTeamLeaderEntity(GetTeamLeaderEntity());
        spell.Initialize();
    }

    /// <summary>
    /// One bomb-run drop: a sound (variant 1 or 2), a bomb projectile, and a SpecObjectPrefab
    /// object on the ground 6.2 units ahead if that spot is not blocked.
    /// </summary>
    void DoBossAttackDamage_boss_attack_05_boss_army_heli()
    {
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "boss_army_heli_attack_bomb_" + Random.Range(1, 3));

        CreateProjectile(BombProjectileTransform, Vector3.zero, _BossAttackParameters[Constants.Idx_boss_attack_05].AttackObjectPrefab, 4.0f, 0.0f, true, 0.02f);

        Vector3 cPos = new Vector3(transform.position.x + (GetFacingRight() ? 1.0f : -1.0f) * 6.2f, GroundPos.y, transform.position.z);
        cPos.y = GameManager._Instance.GetGroundY(cPos + 10.0f * Vector3.up, 40.0f);
        if (!MapData.IsBlock(cPos, false))
        {
            GameObject spellObj = GameManager._Instance.CreateGameObject(SpecObjectPrefab, cPos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
            SpecialEntity spell = spellObj.GetComponent<SpecialEntity>();
            spell.SetTeamLeaderEntity(GetTeamLeaderEntity());
            spell.Initialize();
        }
    }

    /// <summary>
    /// Animator event for the heli airstrike: 2 + BossPhase waves, 3 seconds apart, each with 7
    /// strikes 0.2 seconds apart. Example: phase 1 gives 21 strikes ending at 7.2 s; phase 3 gives
    /// 35 ending at 13.2 s.
    /// </summary>
    void OnBossAttackDamage_boss_attack_06_army_heli(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        CancelInvoke("DoBossAttackDamage_boss_attack_06_army_heli");
        for (int t = 0; t < (2 + BossPhase); ++t)
        {
            for (int t1 = 0; t1 < 7; ++t1)
            {
                float delay = (3.0f * t + 0.2f * t1);
                Invoke("DoBossAttackDamage_boss_attack_06_army_heli", delay);
            }
        }
    }

    /// <summary>
    /// One airstrike hit near a random player. Random offsets of up to 6 units are added to the
    /// same point on each try, so they add up, for at most 100 tries until the spot is not blocked.
    /// If all tries fail, the hit lands on a random player.
    /// </summary>
    void DoBossAttackDamage_boss_attack_06_army_heli()
    {
        Vector3 cPos = new Vector3(transform.position.x, GroundPos.y, transform.position.z);

        int genIdx = 0;
        DamageableEntity player = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
        if (player != null)
        {
            cPos = player.transform.position;
        }
        do
        {
            genIdx++;
            Vector2 outPos = Random.insideUnitCircle * 6.0f;
            cPos.x += outPos.x;
            cPos.z += outPos.y;
            cPos.y = GameManager._Instance.GetGroundY(cPos + 10.0f * Vector3.up, 40.0f);
        }
        while (MapData.IsBlock(cPos, false) && genIdx < 100);

        if (MapData.IsBlock(cPos, false))
        {
            player = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            if (player != null)
            {
                cPos = player.transform.position;
            }
            cPos.y = GameManager._Instance.GetGroundY(cPos + Vector3.up, 40.0f);
        }

        GameObject spellObj = GameManager._Instance.CreateGameObject(_BossAttackParameters[Constants.Idx_boss_attack_06].AttackObjectPrefab, cPos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
        SpecialEntity spell = spellObj.GetComponent<SpecialEntity>();
        spell.SetTeamLeaderEntity(GetTeamLeaderEntity());
        spell.Initialize();
    }

    /// <summary>
    /// First frame of a phase change. It raises BossPhase, swaps in the damage sprites and adds a
    /// 300-second singleton boss invulnerability buff. It drops the phase loot and a falling medium
    /// chest near a random player, plays the per-type damage effects, resets the tint to white, and
    /// hands off to the type's own enter step.
    /// </summary>
    protected override void Enter_boss_phase_change()
    {
        if (OnAnimStateEnter())
        {
            BossPhaseChangeInProgress = true;
            // Incremented before ShowDamageSprites and the effect names, which all read the new
            // phase.
            BossPhase++;

            ShowDamageSprites();
            PlayEffect("phase_damage", GetFacingRight(), true);

            BuffProperty bp = new BuffProperty();
            bp.Clear();
            bp.BuffType = eBuffType.invulnerability_boss;
            // The 300 seconds are a ceiling; Exit_boss_phase_change removes the buff by type.
            bp.BuffFullSec = 300.0f;
            bp.BuffPeriodSec = 0.0f;
            bp.EntityWhoAddedBuff = this;
            bp.StartTimeFull = Time.time;
            bp.StartTimePeriod = Time.time;
            bp.Singleton = true;
            StartBuff(bp);

            List<GameObject> ilist = GameManager._Instance.GetItemDropByBossEnemyDuringPhaseChange();
            for (int t = 0; t < ilist.Count; ++t)
            {
                CreateItemAndDrop(ilist[t], 1.5f, true);
            }

            DamageableEntity player = MapData.GetRandomPlayer();
            Vector3 cPos = player != null ? player.transform.position : transform.position;
            // The chest lands on a chest-spawn point within 7 units of a random player (or of the
            // boss), raised by the entity spawn offset so it falls.
            cPos = MapData.GetRandomNearChestSpawnPosition(cPos, 7.0f);

            cPos.y += Constants.EntityCreateYFromGround;

            GameObject chestObj = GameManager._Instance.CreateGameObject(GameManager._Instance.ChestMediumPrefab, cPos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
            SmashableEntity chest = chestObj.GetComponent<SmashableEntity>();
            chest.SetTeamLeaderEntity(GetTeamLeaderEntity());
            chest.Initialize();
            chest.SetAnimState(SmashableEntity.eAnimState.fall);

            switch (_EnemyType)
            {
                case GameManager.eEnemyType.boss_walker_droid:
                    {
                        Vector3 pos1 = new Vector3((transform.position.x + (GetFacingRight() ? -1.0f : 1.0f) * 0.5f), transform.position.y, transform.position.z);
                        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_oil_big_", 1, 3, pos1, 0.0f);
                        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_car");
                        // Phase damage effects are numbered BossPhase - 1: entering phase 2 starts
                        // lvl1, and entering phase 3 stops lvl1 and starts lvl2.
                        if (BossPhase == 3)
                        {
                            StopEffect("engine_smoke_lvl" + (BossPhase - 2), false);
                        }
                        PlayEffect("engine_smoke_lvl" + (BossPhase - 1), GetFacingRight(), false);
                    }
                    break;
                case GameManager.eEnemyType.boss_mutant_bison:
                    {
                        Vector3 pos1 = new Vector3((transform.position.x + (GetFacingRight() ? -1.0f : 1.0f) * 0.1f), transform.position.y, transform.position.z);
                        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, pos1, 0.0f);
                    }
                    if (BossPhase == 3)
                    {
                        StopEffect("bleed_lvl" + (BossPhase - 2), false);
                    }
                    PlayEffect("bleed_lvl" + (BossPhase - 1), GetFacingRight(), false);
                    break;
                case GameManager.eEnemyType.boss_army_heli:
                    if (BossPhase == 3)
                    {
                        StopEffect("engine_smoke_lvl" + (BossPhase - 2), false);
                    }
                    PlayEffect("engine_smoke_lvl" + (BossPhase - 1), GetFacingRight(), false);
                    break;
                case GameManager.eEnemyType.boss_desert_warrior:
                    {
                        Vector3 pos1 = new Vector3((transform.position.x + (GetFacingRight() ? -1.0f : 1.0f) * 0.1f), transform.position.y, transform.position.z);
                        GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, pos1, 0.0f);
                    }
                    break;
            }

            // Cancels a pending fire-DOT tint and fades to white over 0.25 seconds when the base
            // tint is not already white.
            CancelInvoke("ColoringTo_Color_dot_fire");
            if (Color.white != _ColoringBase)
            {
                Coloring(0.25f, Color.white);
            }

            switch (_EnemyType)
            {
                case GameManager.eEnemyType.boss_walker_droid:
                    Enter_boss_phase_change_OnAnimStateEnter_boss_walker_droid();
                    break;
                case GameManager.eEnemyType.boss_mutant_bison:
                    Enter_boss_phase_change_OnAnimStateEnter_boss_mutant_bison();
                    break;
                case GameManager.eEnemyType.boss_army_heli:
                    Enter_boss_phase_change_OnAnimStateEnter_boss_army_heli();
                    break;
                case GameManager.eEnemyType.boss_desert_warrior:
                    Enter_boss_phase_change_OnAnimStateEnter_boss_desert_warrior();
                    break;
            }
        }
    }
    /// <summary>
    /// Per-type driver for the phase-change clip chain. Each driver ends by setting idle, which
    /// exits the state.
    /// </summary>
    protected override void Update_boss_phase_change()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                Update_boss_phase_change_boss_walker_droid();
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                Update_boss_phase_change_boss_mutant_bison();
                break;
            case GameManager.eEnemyType.boss_army_heli:
                Update_boss_phase_change_boss_army_heli();
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                Update_boss_phase_change_boss_desert_warrior();
                break;
        }
    }
    /// <summary>
    /// Ends the phase change: HP refills to the modified maximum (scaled by player count and
    /// mission), the HP bar is rebuilt for the new phase, the flags and the invulnerability buff
    /// are cleared, and the per-type exit step runs.
    /// </summary>
    protected override void Exit_boss_phase_change()
    {
        if (OnAnimStateExit())
        {
            _CurrentHP = GetModifiedPrimaryStatistic(ePrimaryStatistic.hp, _MaxHP);
            CreateHPBar();
            BossPhaseChangeInProgress = false;
            BossPhaseChangeHitAnimEnabled = false;
            StopBuffByType(eBuffType.invulnerability_boss);
            switch (_EnemyType)
            {
                case GameManager.eEnemyType.boss_walker_droid:
                    Exit_boss_phase_change_OnAnimStateExit_boss_walker_droid();
                    break;
                case GameManager.eEnemyType.boss_mutant_bison:
                    Exit_boss_phase_change_OnAnimStateExit_boss_mutant_bison();
                    break;
                case GameManager.eEnemyType.boss_army_heli:
                    Exit_boss_phase_change_OnAnimStateExit_boss_army_heli();
                    break;
                case GameManager.eEnemyType.boss_desert_warrior:
                    Exit_boss_phase_change_OnAnimStateExit_boss_desert_warrior();
                    break;
            }
        }
    }

    /// <summary>
    /// Hit feedback during a phase change: a sound and the code-driven hit effect. Only the bison,
    /// with the flag on, also plays its phase_changing_hit clip, which its update step returns to
    /// the loop.
    /// </summary>
    void DoDamageBossPhaseChangeInProgress(DoDamageParameters p)
    {
        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "hit_" + Random.Range(1, 5));

        DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());

        if (!BossPhaseChangeHitAnimEnabled)
        {
            return;
        }

        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                AnimatorPlay(_Hash_phase_changing_hit, 0, 0);
                break;
            case GameManager.eEnemyType.boss_army_heli:
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }

        return;
    }

    /// <summary>
    /// The droid opens its phase change with a big hit clip facing the hit direction.
    /// </summary>
    void Enter_boss_phase_change_OnAnimStateEnter_boss_walker_droid()
    {
        if (AttackedFromBack)
        {
            AnimatorPlay(_Hash_hit_big_from_back, 0, 0);
        }
        else
        {
            AnimatorPlay(_Hash_hit_big, 0, 0);
        }
    }
    /// <summary>
    /// After the big hit, the droid plays the lvl1 clip if the new phase is 2 and lvl2 otherwise.
    /// When either finishes, the droid goes to idle, which ends the phase change.
    /// </summary>
    void Update_boss_phase_change_boss_walker_droid()
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_hit_big)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                if (BossPhase == 2)
                {
                    AnimatorPlay(_Hash_phase_changing_phase_1_to_2, 0, 0);
                }
                else
                {
                    AnimatorPlay(_Hash_phase_changing_phase_2_to_3, 0, 0);
                }
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_hit_big_from_back)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                if (BossPhase == 2)
                {
                    AnimatorPlay(_Hash_phase_changing_phase_1_to_2, 0, 0);
                }
                else
                {
                    AnimatorPlay(_Hash_phase_changing_phase_2_to_3, 0, 0);
                }
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_phase_changing_phase_1_to_2)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                SetAnimState(eAnimState.idle);
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_phase_changing_phase_2_to_3)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                SetAnimState(eAnimState.idle);
            }
        }
    }
    void Exit_boss_phase_change_OnAnimStateExit_boss_walker_droid()
    {
    }
    /// <summary>
    /// Animator event for the droid's phase-change burst. intParameter 1 to 16 picks emitter i =
    /// parameter - 1, with the flamethrower sound on 1, 5, 9 and 13. Phase 2 fires one projectile;
    /// phase 3 fires emitter i and emitter i + 8 wrapped past 15. Example: 11 fires emitters 10 and
    /// 2.
    /// </summary>
    void OnBossPhaseAttackDamage_boss_walker_droid(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        if (animationEvent.intParameter % 4 == 1)
        {
            SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "flamethrower");
        }
        int i = animationEvent.intParameter - 1;
        if (BossPhase == 2)
        {
            CreateProjectile(ProjectileTransforms[i], Vector3.zero, SpecObjectPrefab, 8.0f, ProjectileTransformDirections[i], false, 0.02f);
        }
        else
        {
            for (int t = 0; t < 2; ++t)
            {
                CreateProjectile(ProjectileTransforms[i], Vector3.zero, SpecObjectPrefab, 6.0f, ProjectileTransformDirections[i], false, 0.02f);
                i += 8;
                if (i > 15)
                {
                    i -= 16;
                }
            }
        }
    }

    /// <summary>
    /// The bison gets a 10-second phase window, a big hit clip, and reinforcements. The map spawns
    /// mission number + (BossPhase - 1) × 2 enemies outside, one per second. Example: mission 2
    /// entering phase 3 spawns 6, at 0 to 5 s.
    /// </summary>
    void Enter_boss_phase_change_OnAnimStateEnter_boss_mutant_bison()
    {
        BossPhaseChangeTimeEnd = Time.time + 10.0f;

        if (AttackedFromBack)
        {
            AnimatorPlay(_Hash_hit_big_from_back, 0, 0);
        }
        else
        {
            AnimatorPlay(_Hash_hit_big, 0, 0);
        }

        for (int t = 0; t < (GameManager._Instance.GetActiveMissionNum() + (BossPhase - 1) * 2); ++t)
        {
            MapData.Invoke("CreateRandomEnemyAtSpawnPointOutside", t * 1.0f);
        }
    }
    /// <summary>
    /// Bison chain: the big hit, then ph1, then the phase_changing loop (hit clips allowed), which
    /// after BossPhaseChangeTimeEnd gives way to ph3 (hit clips off), then idle. A hit clip inside
    /// the loop returns to the loop when done.
    /// </summary>
    void Update_boss_phase_change_boss_mutant_bison()
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_hit_big)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                AnimatorPlay(_Hash_phase_changing_ph1, 0, 0);
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_hit_big_from_back)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                AnimatorPlay(_Hash_phase_changing_ph1, 0, 0);
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_phase_changing_ph1)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                AnimatorPlay(_Hash_phase_changing, 0, 0);
                BossPhaseChangeHitAnimEnabled = true;
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_phase_changing)
        {
            if (BossPhaseChangeTimeEnd < Time.time)
            {
                AnimatorPlay(_Hash_phase_changing_ph3, 0, 0);
                BossPhaseChangeHitAnimEnabled = false;
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_phase_changing_hit)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                AnimatorPlay(_Hash_phase_changing, 0, 0);
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_phase_changing_ph3)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                SetAnimState(eAnimState.idle);
            }
        }
    }
    /// <summary>
    /// Cleared so a stale end time cannot cut short the next phase change.
    /// </summary>
    void Exit_boss_phase_change_OnAnimStateExit_boss_mutant_bison()
    {
        BossPhaseChangeTimeEnd = 0.0f;
    }

    /// <summary>
    /// The heli opens its phase change with a big hit clip facing the hit direction.
    /// </summary>
    void Enter_boss_phase_change_OnAnimStateEnter_boss_army_heli()
    {
        if (AttackedFromBack)
        {
            AnimatorPlay(_Hash_hit_big_from_back, 0, 0);
        }
        else
        {
            AnimatorPlay(_Hash_hit_big, 0, 0);
        }
    }
    /// <summary>
    /// Heli fly-by. After the big hit it hides (no gravity, shadow fading, rotor silent). It then
    /// reappears at an outside spawn point and strafes across the map with its gun, making 2 ×
    /// (BossPhase - 1) passes: 2 entering phase 2, 4 entering phase 3. Finally it flies to x = 0,
    /// settles through move_to_idle and ph3, and goes idle with gravity back on.
    /// </summary>
    void Update_boss_phase_change_boss_army_heli()
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_hit_big || _Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_hit_big_from_back)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                UseGravity(false);
                if (Shadow)
                {
                    Shadow.FadeOut(2.0f);
                }
                SoundManager._Instance.StopSfx(gameObject, "boss_army_heli_rotor_loop", true);
                AnimatorPlay(_Hash_phase_changing_ph1, 0, 0);
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_phase_changing_ph1)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                // Air reinforcements: mission number + (BossPhase - 1) × 2, one every 5 seconds.
                for (int t = 0; t < (GameManager._Instance.GetActiveMissionNum() + (BossPhase - 1) * 2); ++t)
                {
                    MapData.Invoke("CreateRandomEnemyAtSpawnPointAir", t * 5.0f);
                }
                PhaseChangeTargetCounter = 0;
                // oPos is the outside point in front of the current facing, lifted to hover
                // height. After the flip, p is the outside point on the other side. The target
                // takes p's x with oPos's height and z, and the two ends become the pass
                // endpoints.
                Vector3 oPos = MapData.GetOutsideSpawnPointInFrontOfMe(transform.position, GetFacingRight());
                oPos.y += MinDistanceFromGround;
                Flip();
                Vector3 p = MapData.GetOutsideSpawnPointInFrontOfMe(transform.position, GetFacingRight());
                PhaseChangeTargetPos.x = p.x;
                PhaseChangeTargetPos.y = oPos.y;
                PhaseChangeTargetPos.z = oPos.z;
                PhaseChangeTargetPos1 = PhaseChangeTargetPos;
                PhaseChangeTargetPos2 = oPos;
                // The heli is placed at the starting end with up to 2.5 units of random z, facing
                // across the map.
                transform.position = new Vector3(oPos.x, oPos.y, oPos.z + Random.Range(-2.5f, 2.5f));
                SetSortingOrder(transform.position.z);
                if (Shadow)
                {
                    Shadow.FadeIn();
                }
                PlayEffect("machinegun_muzzle_fire_continuous", false, true);
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "boss_army_heli_rotor_loop", false, false, true);
                AnimatorPlay(_Hash_phase_changing, 0, 0);
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_phase_changing)
        {
            bool atTarget;
            // The target counts as reached once x passes it in the facing direction.
            if (GetFacingRight())
            {
                atTarget = transform.position.x > PhaseChangeTargetPos.x;
            }
            else
            {
                atTarget = transform.position.x < PhaseChangeTargetPos.x;
            }
            if (atTarget)
            {
                PhaseChangeTargetCounter++;
                StopEffect("machinegun_muzzle_fire_continuous", false);
                // For another pass the heli is placed at the reached end with fresh random z,
                // retargets the other endpoint and turns around. The equality test still works
                // because only the heli's own position got the random z.
                if (PhaseChangeTargetCounter < 2 * (BossPhase - 1))
                {
                    transform.position = new Vector3(PhaseChangeTargetPos.x, PhaseChangeTargetPos.y, PhaseChangeTargetPos.z + Random.Range(-2.5f, 2.5f));
                    SetSortingOrder(transform.position.z);
                    if (PhaseChangeTargetPos == PhaseChangeTargetPos1)
                    {
                        PhaseChangeTargetPos = PhaseChangeTargetPos2;
                    }
                    else
                    {
                        PhaseChangeTargetPos = PhaseChangeTargetPos1;
                    }
                    Flip();
                    PlayEffect("machinegun_muzzle_fire_continuous", false, true);
                }
                else
                {
                    // Final leg: target x = 0, turn around and fly there at normal speed.
                    PhaseChangeTargetPos.x = 0.0f;
                    Flip();
                    AnimatorPlay(_Hash_move, 0, 0);
                }
            }
            else
            {
                // Strafing runs at 1.4 × MoveSpeed along x only.
                _CurrentMovementDirection.Set(GetFacingRight() ? 1.0f : -1.0f, 0.0f, 0.0f);
                _CurrentMovementDirection = _CurrentMovementDirection.normalized * 1.4f * MoveSpeed * Time.smoothDeltaTime;
                _NextPlannedPos = transform.position + _CurrentMovementDirection;
                transform.position = _NextPlannedPos;
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move)
        {
            bool atTarget;
            if (GetFacingRight())
            {
                atTarget = transform.position.x > PhaseChangeTargetPos.x;
            }
            else
            {
                atTarget = transform.position.x < PhaseChangeTargetPos.x;
            }
            if (atTarget)
            {
                AnimatorPlay(_Hash_move_to_idle, 0, 0);
            }
            else
            {
                _CurrentMovementDirection.Set(GetFacingRight() ? 1.0f : -1.0f, 0.0f, 0.0f);
                _CurrentMovementDirection = _CurrentMovementDirection.normalized * 1.0f * MoveSpeed * Time.smoothDeltaTime;
                _NextPlannedPos = transform.position + _CurrentMovementDirection;
                transform.position = _NextPlannedPos;
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_to_idle)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                AnimatorPlay(_Hash_phase_changing_ph3, 0, 0);
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_phase_changing_ph3)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                UseGravity(true);
                SetAnimState(eAnimState.idle);
            }
        }
    }
    /// <summary>
    /// Restores gravity even if the phase change is left before ph3 finishes.
    /// </summary>
    void Exit_boss_phase_change_OnAnimStateExit_boss_army_heli()
    {
        UseGravity(true);
    }

    /// <summary>
    /// Animator event for the heli fly-by gun. It uses attack 01's prefab and gun node, passing 30
    /// where the normal machinegun passes 12.
    /// </summary>
    void OnBossPhaseAttackDamage_boss_army_heli(AnimationEvent animationEvent)
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (IsAnimStateChanging())
        {
            return;
        }
        if (IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "boss_army_heli_attack_machinegun");

        CreateProjectile(GunProjectileTransform, Vector3.zero, _BossAttackParameters[Constants.Idx_boss_attack_01].AttackObjectPrefab, 30.0f, 0.0f, true, 0.02f);
    }

    void Enter_boss_phase_change_OnAnimStateEnter_boss_desert_warrior()
    {
    }
    /// <summary>
    /// The desert warrior has no phase-change sequence; going to idle ends the state on its first
    /// update.
    /// </summary>
    void Update_boss_phase_change_boss_desert_warrior()
    {
        SetAnimState(eAnimState.idle);
    }
    void Exit_boss_phase_change_OnAnimStateExit_boss_desert_warrior()
    {
    }

    /// <summary>
    /// Applies phase damage art. For each pair it picks SpriteDamage1 in phase 2 and SpriteDamage2
    /// otherwise, then sets that sprite on every child (inactive ones included) whose GameObject
    /// name equals the sprite's name. Those children need a SpriteRenderer.
    /// </summary>
    public void ShowDamageSprites()
    {
        Transform[] ts = GetComponentsInChildren<Transform>(true);
        foreach (BossDamageSpriteProperty i in BossDamageSprites)
        {
            Sprite s = BossPhase == 2 ? i.SpriteDamage1 : i.SpriteDamage2;
            foreach (Transform t in ts)
            {
                if (t.gameObject.name == s.name)
                {
                    t.GetComponent<SpriteRenderer>().sprite = s;
                }
            }
        }
    }

    /// <summary>
    /// Builds the HP bar for the current phase; values outside 1 to 3 use the phase 1 prefab. The
    /// new bar is created tilted by AnimRotationX, and any previous bar is hidden and destroyed
    /// before the new one is stored.
    /// </summary>
    protected override void CreateHPBar()
    {
        GameObject hpBarPrefab = GameManager._Instance.HPBarBossPhase1UIPrefab;
        switch (BossPhase)
        {
            case 1:
                hpBarPrefab = GameManager._Instance.HPBarBossPhase1UIPrefab;
                break;
            case 2:
                hpBarPrefab = GameManager._Instance.HPBarBossPhase2UIPrefab;
                break;
            case 3:
                hpBarPrefab = GameManager._Instance.HPBarBossPhase3UIPrefab;
                break;
        }
        GameObject HPBarObj = GameManager._Instance.CreateGameObject(hpBarPrefab, transform.position, Quaternion.Euler(Constants.AnimRotationX, 0.0f, 0.0f), GameManager.eParentType.mapdata, MapData);
        if (HPBar != null)
        {
            HPBar.HideHPBar();
            Destroy(HPBar.gameObject);
        }
        HPBar = HPBarObj.GetComponent<HPBar>();
    }

    /// <summary>
    /// True only for the walker droid while its current attack is boss_attack_02. In that case the
    /// reposition method keeps distance from a random player.
    /// </summary>
    protected override bool NeedUnarmedDroneControl()
    {
        bool needThrowDroneControl = false;
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                needThrowDroneControl = eAIUnarmedAttack.boss_attack_02 == AI_UnarmedAttackVariations[AIUnarmedAttackIdx];
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            case GameManager.eEnemyType.boss_army_heli:
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }

        return needThrowDroneControl;
    }
    /// <summary>
    /// True only for the walker droid while its current attack is boss_attack_03.
    /// </summary>
    protected override bool NeedUnarmedDeployWeapon()
    {
        bool need = false;
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                need = eAIUnarmedAttack.boss_attack_03 == AI_UnarmedAttackVariations[AIUnarmedAttackIdx];
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            case GameManager.eEnemyType.boss_army_heli:
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
        return need;
    }

    /// <summary>
    /// Death start: normal animator speed, the die clip and a knocked camera effect. The bison's
    /// queued spike strikes, the heli's queued airstrikes and the heli rotor loop are cancelled,
    /// and the heli plays a crash sound.
    /// </summary>
    protected override void Enter_die()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(1.0f);
            AnimatorPlay(_Hash_die, 0, 0);

            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);

            switch (_EnemyType)
            {
                case GameManager.eEnemyType.boss_walker_droid:
                    break;
                case GameManager.eEnemyType.boss_mutant_bison:
                    CancelInvoke("DoBossAttackDamage_boss_attack_05_boss_mutant_bison");
                    CancelInvoke("DoBossAttackDamage_boss_attack_06_boss_mutant_bison");
                    break;
                case GameManager.eEnemyType.boss_army_heli:
                    CancelInvoke("DoBossAttackDamage_boss_attack_06_army_heli");
                    SoundManager._Instance.StopSfx(gameObject, "boss_army_heli_rotor_loop");
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_car");
                    break;
                case GameManager.eEnemyType.boss_desert_warrior:
                    break;
            }
        }
    }
    /// <summary>
    /// Once the die clip finishes, the non-heli types fade out and destroy themselves. Destroying
    /// stops this from running twice. The heli uses its own fall sequence.
    /// </summary>
    protected override void Update_die()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                {
                    if (!IsCurrentAnimatorNameHashValid())
                    {
                        return;
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_die)
                    {
                        return;
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f && !Destroying)
                    {
                        FadeOutAndDestroy();
                    }
                }
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                {
                    if (!IsCurrentAnimatorNameHashValid())
                    {
                        return;
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_die)
                    {
                        return;
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f && !Destroying)
                    {
                        FadeOutAndDestroy();
                    }
                }
                break;
            case GameManager.eEnemyType.boss_army_heli:
                Update_die_army_heli();
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                {
                    if (!IsCurrentAnimatorNameHashValid())
                    {
                        return;
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_die)
                    {
                        return;
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f && !Destroying)
                    {
                        FadeOutAndDestroy();
                    }
                }
                break;
            default:
                {
                    if (!IsCurrentAnimatorNameHashValid())
                    {
                        return;
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_die)
                    {
                        return;
                    }
                    if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f && !Destroying)
                    {
                        FadeOutAndDestroy();
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Heli crash. After the die clip its hover height drops to 0. It loops die_ph_loop while more
    /// than 0.1 above ground, then on landing plays die_ph_last, leaves oil and a crash sound, and
    /// clears DOTs and buffs. It fades out once that clip ends.
    /// </summary>
    void Update_die_army_heli()
    {
        if (!IsCurrentAnimatorNameHashValid())
        {
            return;
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_die)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                MinDistanceFromGround = 0.0f;
                float h1 = transform.position.y - GroundPos.y;
                if (h1 > 0.1f)
                {
                    AnimatorPlay(_Hash_die_ph_loop, 0, 0);
                }
                else
                {
                    AnimatorPlay(_Hash_die_ph_last, 0, 0);
                }
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_die_ph_loop)
        {
            float h = transform.position.y - GroundPos.y;
            bool atGround = false;
            if (h < 0.1f)
            {
                atGround = true;
            }
            if (atGround)
            {
                AnimatorPlay(_Hash_die_ph_last, 0, 0);
                Vector3 np = new Vector3((transform.position.x + (GetFacingRight() ? -1.0f : 1.0f) * 0.5f), transform.position.y, transform.position.z);
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_oil_big_", 1, 3, np, 0.0f);
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_car");

                StopAllDOTs();
                StopAllBuffs();
            }
        }
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_die_ph_last)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f && !Destroying)
            {
                FadeOutAndDestroy();
            }
        }
    }
    /// <summary>
    /// Every case is empty, so only the shared exit check runs.
    /// </summary>
    protected override void Exit_die()
    {
        if (OnAnimStateExit())
        {
            switch (_EnemyType)
            {
                case GameManager.eEnemyType.boss_walker_droid:
                    break;
                case GameManager.eEnemyType.boss_mutant_bison:
                    break;
                case GameManager.eEnemyType.boss_army_heli:
                    break;
                case GameManager.eEnemyType.boss_desert_warrior:
                    break;
            }
        }
    }
    /// <summary>
    /// Boss-defeat work: stops the heli exhaust and reports the death. It then kills the remaining
    /// enemies, marks the boss defeated, saves progress, shows the vanquished UI and resets the
    /// time scale. Finally it sets off every explosive and landmine still on the map.
    /// </summary>
    void OnBossDied()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                break;
            case GameManager.eEnemyType.boss_army_heli:
                StopEffect("exhaust_smoke", false);
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }

        MapData.EnemyDied(_EnemyCategory, _EnemyType);

        MapData.KillAllRemainingEnemies();

        GameManager._Instance.BossDefeated();
        GameManager._Instance.SavePlayerProgresses(false);
        GameManager._Instance.CreateGameObject(GameManager._Instance.BossVanquishedUIPrefab, Vector3.zero, Quaternion.identity, GameManager.eParentType.nothing);

        GameManager._Instance.ResetTimeScale();

        for (int t = 0; t < MapData.GetDamageableEntities().Count; t++)
        {
            DamageableEntity d = MapData.GetDamageableEntities()[t];
            // Explosives take twice their remaining HP as normal damage from no attacker.
            if (d is SmashableEntity && (d as SmashableEntity)._Type == SmashableEntity.eType.explosive)
            {
                _DoDamageParameters.Clear();
                _DoDamageParameters.entityWhoAttack = null;
                _DoDamageParameters.damage1.Damage = 2.0f * d._CurrentHP;
                _DoDamageParameters.damage1.DamageType = eDamageType.normal;
                _DoDamageParameters.damageAnimType = eDamageAnimType.knock;
                _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
                d.DoDamage(_DoDamageParameters, false);
            }
            if (d is SpecialEntity && (d as SpecialEntity)._Type == SpecialEntity.eType.landmine)
            {
                (d as SpecialEntity).OnLandmineBoom();
            }
        }
    }

    /// <summary>
    /// Stops the phase damage effect. Through DoHPZeroThings, death happens only in phase 3, so
    /// BossPhase - 1 names the lvl2 effect. The heli's shadow also fades over 0.5 seconds.
    /// </summary>
    void OnBossDied_Later()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                StopEffect("engine_smoke_lvl" + (BossPhase - 1), false);
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                StopEffect("bleed_lvl" + (BossPhase - 1), false);
                break;
            case GameManager.eEnemyType.boss_army_heli:
                StopEffect("engine_smoke_lvl" + (BossPhase - 1), false);
                if (Shadow)
                {
                    Shadow.FadeOut(0.5f);
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }

    /// <summary>
    /// Stops the phase damage effect for the teleport; Exit_teleport_OnAnimStateExit restarts it.
    /// </summary>
    protected override void Enter_teleport_OnAnimStateEnter()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                if (BossPhase > 1)
                {
                    StopEffect("engine_smoke_lvl" + (BossPhase - 1), false);
                }
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                if (BossPhase > 1)
                {
                    StopEffect("bleed_lvl" + (BossPhase - 1), false);
                }
                break;
            case GameManager.eEnemyType.boss_army_heli:
                if (BossPhase > 1)
                {
                    StopEffect("engine_smoke_lvl" + (BossPhase - 1), false);
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }
    /// <summary>
    /// Restarts the phase damage effect that the teleport enter step stopped. Phase 1 has none.
    /// </summary>
    protected override void Exit_teleport_OnAnimStateExit()
    {
        switch (_EnemyType)
        {
            case GameManager.eEnemyType.boss_walker_droid:
                if (BossPhase > 1)
                {
                    PlayEffect("engine_smoke_lvl" + (BossPhase - 1), GetFacingRight(), false);
                }
                break;
            case GameManager.eEnemyType.boss_mutant_bison:
                if (BossPhase > 1)
                {
                    PlayEffect("bleed_lvl" + (BossPhase - 1), GetFacingRight(), false);
                }
                break;
            case GameManager.eEnemyType.boss_army_heli:
                if (BossPhase > 1)
                {
                    PlayEffect("engine_smoke_lvl" + (BossPhase - 1), GetFacingRight(), false);
                }
                break;
            case GameManager.eEnemyType.boss_desert_warrior:
                break;
        }
    }

    /// <summary>
    /// Boss stat scaling on top of the base modifiers. HP is multiplied by the player count (1 to
    /// 4; any other count gives 1) and by 1.3^(mission - 1). Example: 2 players in mission 3 give 2
    /// × 1.69 = 3.38 times the value. In mission 1, HP and unarmed damage are also cut to 60% or
    /// 80% when the enemy hit-in-row maximum is at least 4 or 3.
    /// </summary>
    public override float GetModifiedPrimaryStatistic(ePrimaryStatistic id, float value)
    {
        value = base.GetModifiedPrimaryStatistic(id, value);

        switch (id)
        {
            case ePrimaryStatistic.hp:
                float hpMultiplierForPlayerCount = 1.0f;
                switch (GameManager._Instance.GetActiveMapData()._Players.Count)
                {
                    case 1: hpMultiplierForPlayerCount = 1.0f; break;
                    case 2: hpMultiplierForPlayerCount = 2.0f; break;
                    case 3: hpMultiplierForPlayerCount = 3.0f; break;
                    case 4: hpMultiplierForPlayerCount = 4.0f; break;
                }
                value = hpMultiplierForPlayerCount * value * Mathf.Pow(1.3f, GameManager._Instance.GetActiveMissionNum() - 1);

                if (GameManager._Instance.GetActiveMissionNum() == 1)
                {
                    if (GameManager._Instance.GetHitNumInRowMaxEnemy() >= 4)
                    {
                        value = 0.6f * value;
                    }
                    else if (GameManager._Instance.GetHitNumInRowMaxEnemy() >= 3)
                    {
                        value = 0.8f * value;
                    }
                }
                break;
            case ePrimaryStatistic.unarmed_damage:
                if (GameManager._Instance.GetActiveMissionNum() == 1)
                {
                    if (GameManager._Instance.GetHitNumInRowMaxEnemy() >= 4)
                    {
                        value = 0.6f * value;
                    }
                    else if (GameManager._Instance.GetHitNumInRowMaxEnemy() >= 3)
                    {
                        value = 0.8f * value;
                    }
                }
                break;
            case ePrimaryStatistic.critical:
                break;
            case ePrimaryStatistic.recharge:
                break;
            case ePrimaryStatistic.luck:
                break;
        }

        return value;
    }

    /// <summary>
    /// Adds the boss forbidden areas at the destination to the base block test. The poop, roll and
    /// bomb movement here use it.
    /// </summary>
    protected override bool IsBlockOrHigh(Vector3 fromPos, Vector3 toPos, bool groundUnit)
    {
        if (base.IsBlockOrHigh(fromPos, toPos, groundUnit))
        {
            return true;
        }
        if (MapData.IsBossForbiddenArea(toPos))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tuning for one boss attack. MaxDistance drives attack range and keep-distance, MinDistance
    /// the closest range, and the two damage ranges feed DamageEnemies and the warnings.
    /// AttackObjectPrefab is what that attack spawns. AttackObject is a runtime instance, hidden
    /// from the inspector and destroyed in OnDestroy.
    /// </summary>
    [System.Serializable]
    public class BossAttackParameters
    {
        public float MaxDistance;
        public float MinDistance;
        public float MaxDamageRange;
        public float MinDamageRange;
        public GameObject AttackObjectPrefab;
        [HideInInspector] public GameObject AttackObject;
    }

    /// <summary>
    /// Damage art for one part: SpriteDamage1 is used from phase 2 and SpriteDamage2 from phase 3.
    /// Each sprite's name must equal the name of the child GameObject it replaces.
    /// </summary>
    [System.Serializable]
    public class BossDamageSpriteProperty
    {
        public Sprite SpriteDamage1;
        public Sprite SpriteDamage2;
    }
}
