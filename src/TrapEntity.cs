/*
 * Drives a map trap through a small state machine of nothing, idle, attack and broken, with enter,
 * update and exit handlers run from Update each frame. Awake packs the Damages array into one
 * shared damage parameter set, and the trap registers its first collider's outline with MapData as
 * a dynamic block area that GetTrapArea later resolves against. Automatic traps cycle idle and
 * attack on timers. Triggered traps wait in idle until a grounded entity is close enough. Attack
 * deals a counted number of timed hits, and OverTime carries frame overshoot from one period into
 * the next so the cycle does not drift.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrapEntity : Entity
{
    /// <summary>
    /// invalid and repeat are markers and have no handlers: repeat asks for the current state to be
    /// exited and entered again, and invalid is set briefly so that re-entry counts as a change.
    /// </summary>
    public enum eAnimState
    {
        invalid,
        repeat,

        nothing,
        idle,
        attack,

        broken,
    };

    /// <summary>
    /// Of these values, the class checks axe, buzz_saw and bear_trap by name, and it checks acid,
    /// fire, gas, spike and bear_trap for the armored boots reduction.
    /// </summary>
    public enum eTrapType
    {
        not_defined,
        acid = 10,
        axe = 20,
        fire = 30,
        gas = 40,
        spike = 50,
        buzz_saw = 60,
        bear_trap = 70,
    };

    /// <summary>
    /// Chooses the sound played in Enter_broken; undefined plays none.
    /// </summary>
    public enum eMaterialType
    {
        undefined = 0,

        wood = 100,
        stone = 200,
        metal = 300,
        pot = 400,
        cloth = 500,
    };

    /// <summary>
    /// _AnimState starts as invalid, the enum's zero value, while _AnimStateNew starts as nothing,
    /// so the first frame counts as a change and enters nothing.
    /// </summary>
    protected eAnimState _AnimStatePrev;
    protected eAnimState _AnimState;
    protected eAnimState _AnimStateNew = eAnimState.nothing;

    public eTrapType TrapType;
    public eMaterialType _MaterialType;

    /// <summary>
    /// When true the trap attacks on a timer; when false it stays idle until
    /// IsTrapActivatedByPlayer or IsTrapActivatedByAnybody finds someone.
    /// </summary>
    public bool AutomataAttack = true;
    public float TimeBeforeFirstAttack = 0f;
    public float TimePrepareBeforeAttackAnim = 0f;
    public float TimeAttackPeriod = 1f;
    public float TimeIdlePeriod = 1f;

    /// <summary>
    /// Example: with attack start 4.5, first 0.1, period 0.2 and count 2, hits land on the first
    /// frames after 4.6 and about 0.2 s after that, and only while the attack period is still
    /// running.
    /// </summary>
    public float TimeDamageFirst = 0.1f;
    public float TimeDamagePeriod = 0.2f;
    public int NumDamageInAttackPeriod = 1;

    /// <summary>
    /// Reference time for TimeBeforeFirstAttack and for the bear trap's lifespan, set in
    /// Update_nothing.
    /// </summary>
    private float TimeInitialized;
    private float TimeIdleStart;
    private float TimeAttackStart;

    /// <summary>
    /// The next hit is due once Time.time passes TimeDamageBase + TimeDamageDelta.
    /// </summary>
    private float TimeDamageBase;
    private float TimeDamageDelta;
    private int NumDamageNeedInThisAttackPeriod;

    /// <summary>
    /// Lets TimeBeforeFirstAttack delay only the first attack after nothing, not every idle period.
    /// </summary>
    private bool UseTimeBeforeFirstAttack = true;
    private bool AttackAnimPlayed;

    public float DamageAreaRadius = 1.5f;

    /// <summary>
    /// How far past the end of the last idle or attack period the switch happened. Example: idle
    /// from 5.0 with period 1 and a frame at 6.03 gives 0.03, so the attack is dated 6.0.
    /// </summary>
    private float OverTime;

    public DamageableEntity.eDamageAnimType DamageType = DamageableEntity.eDamageAnimType.trap_hit;

    /// <summary>
    /// Holds the earliest time of the next activation check, not the time of the last one.
    /// </summary>
    private float TimeLastActivationCheck;

    public DamageableEntity.DamageProperty[] Damages;
    /// <summary>
    /// Built once in Awake and passed to every normal DoDamage call, with no attacking entity.
    /// </summary>
    protected DamageableEntity.DoDamageParameters _DoDamageParameters;

    /// <summary>
    /// Only the first path of the first collider becomes the block area.
    /// </summary>
    private PolygonCollider2D[] Colliders;

    public string SoundFx;

    private static int _Hash_idle = Animator.StringToHash("idle");
    private static int _Hash_attack = Animator.StringToHash("attack");
    private static int _Hash_prepare = Animator.StringToHash("prepare");
    private static int _Hash_broken = Animator.StringToHash("broken");

    protected override void Awake()
    {
        base.Awake();

        // Damages is split into three fixed slots, and any further entries go into the
        // damage4AndMore list.
        Colliders = GetComponents<PolygonCollider2D>();

        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = null;

        // Called before the loop that adds to damage4AndMore, and only when entries past the third
        // exist.
        if (Damages.Length > 3)
            _DoDamageParameters.NeedMoreThan3Damages();

        for (int i = 0; i < Damages.Length; i++)
        {
            if (i == 0)
                _DoDamageParameters.damage1 = Damages[i];
            else if (i == 1)
                _DoDamageParameters.damage2 = Damages[i];
            else if (i == 2)
                _DoDamageParameters.damage3 = Damages[i];
            else
            {
                DamageableEntity.DamageProperty newDamage = new DamageableEntity.DamageProperty();
                newDamage = Damages[i];
                _DoDamageParameters.damage4AndMore.Add(newDamage);
            }
        }

        _DoDamageParameters.damageAnimType = DamageType;
        _DoDamageParameters.itemType = ItemEntity.eItemType.invalid;

        // Example: a 5 s attack period becomes 4 to 5 s. For a bear trap this period is also its
        // lifespan.
        if ((TrapType == eTrapType.buzz_saw) ||
            (TrapType == eTrapType.bear_trap))
        {
            TimeAttackPeriod *= Random.Range(0.8f, 1.0f);

            _DoDamageParameters.itemType = ItemEntity.eItemType.spell_trap_item;
        }
    }

    public override void Initialize()
    {
        // Repeat calls return at once, so the block area and sorting order are set up only once.
        if (_Initialized == true)
            return;

        base.Initialize();

        // Automatic traps register their attack area here, since they leave it for the whole
        // cycle. Triggered traps register in Enter_idle and Enter_attack.
        if (AutomataAttack == true)
            SetDynamicPolygonBlockMaps(eAnimState.attack);

        SetSortingOrder(transform.position.z);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // 맵 데이터의 변수가 런타임 시에 동적으로 생성, 소멸되므로 이에 맞춰 데이터 조정
        if (MapData != null)
            MapData.RemoveDynamicPolygonBlockMap(this);
    }

    protected override void Update()
    {
        // Paused frames run neither the base update nor the state machine, so no timers advance
        // and no damage is dealt.
        if (Time.timeScale == 0f)
            return;

        base.Update();

        // Buzz saws and bear traps keep running off the active map. Other traps go to nothing,
        // where Update_nothing waits for their map to become active again and restarts their
        // timing.
        if ((TrapType != eTrapType.buzz_saw) &&
            (TrapType != eTrapType.bear_trap) &&
            (_AnimState != eAnimState.nothing) &&
            (MapData != GameManager._Instance.GetActiveMapData()))
        {
            // 맵이 변할 경우에는 "nothing" 을 강제로 시킨다.
            SetAnimState(eAnimState.nothing);
        }

        UpdateAnimStateMachine();

        Position_After_Update = transform.position;
    }

    private void SetAnimStateInternal(eAnimState state)
    {
        // Asking for the state already current becomes repeat. For example, idle to idle exits
        // idle and enters it again instead of doing nothing.
        _AnimStateNew = state;

        if (_AnimStateNew == _AnimState)
        {
            _AnimStateNew = eAnimState.repeat;
        }
    }

    /// <summary>
    /// Applies the change at once, running the old state's exit and the new state's enter within
    /// the caller, which is often an Update_ handler.
    /// </summary>
    public void SetAnimState(eAnimState state)
    {
        SetAnimStateInternal(state);
        UpdateAnimStateNew(true);
    }

    protected void UpdateAnimStateNew(bool exitAnimState)
    {
        if (_AnimState != _AnimStateNew)
        {
            if (exitAnimState == true)
                UpdateAnimState(_AnimState, false, false, true);

            // For repeat, the target goes back to the current state, and the current state becomes
            // invalid so OnAnimStateEnter sees a difference and commits it.
            if (_AnimStateNew == eAnimState.repeat)
            {
                _AnimStateNew = _AnimState;
                _AnimState = eAnimState.invalid;
            }

            UpdateAnimState(_AnimStateNew, true, false, false);
        }
    }

    protected void UpdateAnimStateMachine()
    {
        // Runs in three steps: apply any pending change, run the current state's handlers, then
        // commit anything still pending without a second exit. Enter and exit bodies act only when
        // their guards see a change, so each frame is mostly the update handler.
        UpdateAnimStateNew(true);
        UpdateAnimState(_AnimState, true, true, true);
        UpdateAnimStateNew(false);
    }

    private void UpdateAnimState(eAnimState animState, bool enter, bool update, bool exit)
    {
        // invalid and repeat fall through to default, so a pending marker never runs a handler.
        switch (animState)
        {
            case eAnimState.nothing:
                if (enter == true)
                {
                    Enter_nothing();
                }
                if (update == true)
                {
                    Update_nothing();
                }
                if (exit == true)
                {
                    Exit_nothing();
                }
                break;
            case eAnimState.idle:
                if (enter == true)
                {
                    Enter_idle();
                }
                if (update == true)
                {
                    Update_idle();
                }
                if (exit == true)
                {
                    Exit_idle();
                }
                break;
            case eAnimState.attack:
                if (enter == true)
                {
                    Enter_attack();
                }
                if (update == true)
                {
                    Update_attack();
                }
                if (exit == true)
                {
                    Exit_attack();
                }
                break;
            case eAnimState.broken:
                if (enter == true)
                {
                    Enter_broken();
                }
                if (update == true)
                {
                    Update_broken();
                }
                if (exit == true)
                {
                    Exit_broken();
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Commits the pending state and returns true only on the call that makes the change, so each
    /// enter body runs once per transition.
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
    /// True only while a different state is pending, which is the moment of leaving.
    /// </summary>
    protected bool OnAnimStateExit()
    {
        if (_AnimState != _AnimStateNew)
            return true;

        return false;
    }

    protected virtual void Enter_nothing()
    {
        // No dedicated animation is used here; the idle clip plays while waiting.
        if (OnAnimStateEnter() == true)
            _Animator.Play(_Hash_idle);
    }
    protected virtual void Update_nothing()
    {
        // 맵과 트랩은 1:1로 대응되므로, Active 맵과 일치하지 않을 경우 특정 Trap 의 Animation 을 죽일 필요가 있음.
        if (MapData == GameManager._Instance.GetActiveMapData())
        { 
            // Traps use the map's shared initialization time, so traps on one map share a
            // schedule. Buzz saws and bear traps instead count from the moment they leave nothing.
            TimeInitialized = MapData.GetTrapsAndTurretsInitTime();

            if (TrapType == eTrapType.buzz_saw ||
                TrapType == eTrapType.bear_trap)
                TimeInitialized = Time.time;

            UseTimeBeforeFirstAttack = true;

            // An automatic trap with no first-attack delay attacks at once. Every other case goes
            // to idle, where the delay or the proximity check decides.
            if (AutomataAttack == true && TimeBeforeFirstAttack == 0f)
            {
                UseTimeBeforeFirstAttack = false;
                SetAnimState(eAnimState.attack);
            }
            else
            {
                SetAnimState(eAnimState.idle);
            }
        }
    }
    protected virtual void Exit_nothing()
    {
        if (OnAnimStateExit() == true)
            OverTime = 0f;
    }

    protected virtual void Enter_idle()
    {
        if (OnAnimStateEnter() == true)
        {
            _Animator.Play(_Hash_idle);

            // Triggered traps mark their resting area; automatic ones keep the attack area from
            // Initialize.
            if (AutomataAttack == false)
                SetDynamicPolygonBlockMaps(eAnimState.idle);

            // Dated back by OverTime so idle ends on schedule despite the late frame that ended
            // the attack.
            TimeIdleStart = Time.time - OverTime;

            // A random 0.8 to 1.0 speed keeps axes out of step; Exit_idle resets it to 1.
            if (TrapType == eTrapType.axe)
                SetAnimatorSpeed(Random.Range(0.8f, 1f));
        }
    }
    protected virtual void Update_idle()
    {
        if (AutomataAttack == false)
        {
            // A bear trap that is never triggered still breaks once its lifespan from
            // TimeInitialized has passed.
            if (TrapType == eTrapType.bear_trap &&
                TimeInitialized + TimeAttackPeriod < Time.time)
            {
                SetAnimState(eAnimState.broken);
                return;
            }

            if (TimeLastActivationCheck < Time.time)
            {
                // Limits proximity scans to one every 0.05 s, at most about 20 per second.
                TimeLastActivationCheck = Time.time + 0.05f;

                // Bear traps react to eligible entities of any kind; other triggered traps react
                // only to players.
                if (TrapType == eTrapType.bear_trap)
                {
                    if (IsTrapActivatedByAnybody() == true)
                        SetAnimState(eAnimState.attack);
                }
                else
                {
                    if (IsTrapActivatedByPlayer() == true)
                        SetAnimState(eAnimState.attack);
                }
            }

            return;
        }

        if (UseTimeBeforeFirstAttack == true && TimeBeforeFirstAttack > 0f)
        {
            // The first-attack delay counts from TimeInitialized, not from entering idle.
            if (TimeInitialized + TimeBeforeFirstAttack > Time.time)
                return;

            UseTimeBeforeFirstAttack = false;

            SetAnimState(eAnimState.attack);
        }
        else
        {
            // Example: idle started at 3.0 with period 1 and the frame at 4.02 gives OverTime
            // 0.02, which Enter_attack uses to date the attack 4.0.
            OverTime = Time.time - (TimeIdleStart + TimeIdlePeriod);

            if (OverTime < 0f)
                return;

            SetAnimState(eAnimState.attack);
        }
    }
    protected virtual void Exit_idle()
    {
        if (OnAnimStateExit() == true)
        {
            SetAnimatorSpeed(1f);
        }
    }

    protected virtual void Enter_attack()
    {
        if (OnAnimStateEnter() == true)
        {
            AttackAnimPlayed = false;

            // With no prepare time, animation, effect and sound start now. Otherwise the prepare
            // clip plays and Update_attack starts them once TimeAttackStart is reached.
            if (TimePrepareBeforeAttackAnim == 0f)
            {
                AttackAnimPlayed = true;
                if (_Animator.HasState(0, _Hash_attack) == true)
                    _Animator.Play(_Hash_attack);

                PlayEffect("attack", GetFacingRight(), true);

                if (SoundFx.Length > 0)
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, SoundFx, true, true);
            }
            else
            {
                if (_Animator.HasState(0, _Hash_prepare) == true)
                    _Animator.Play(_Hash_prepare);
            }

            if (AutomataAttack == false)
                SetDynamicPolygonBlockMaps(eAnimState.attack);

            // The attack period and hit timers count from the end of preparation. Example: now
            // 4.02, OverTime 0.02 and prepare 0.5 give 4.5.
            TimeAttackStart = Time.time - OverTime + TimePrepareBeforeAttackAnim;

            TimeDamageBase = TimeAttackStart;
            TimeDamageDelta = TimeDamageFirst;

            // The hit budget is refilled on every entry, including repeats.
            NumDamageNeedInThisAttackPeriod = NumDamageInAttackPeriod;
        }
    }
    protected virtual void Update_attack()
    {
        // This is the deferred start of the attack for traps with a prepare time; AttackAnimPlayed
        // makes it fire once.
        if (AttackAnimPlayed == false && TimePrepareBeforeAttackAnim > 0f &&
            TimeAttackStart <= Time.time)
        {
            AttackAnimPlayed = true;
            if (_Animator.HasState(0, _Hash_attack) == true)
                _Animator.Play(_Hash_attack);

            PlayEffect("attack", GetFacingRight(), true);

            if (SoundFx.Length > 0)
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, SoundFx, true, true);
        }

        if (TrapType == eTrapType.bear_trap &&
            TimeInitialized + TimeAttackPeriod < Time.time)
        {
            SetAnimState(eAnimState.broken);
            return;
        }
                
        // Negative while the attack period is still running; once it is zero or more, the value is
        // carried into the next idle period.
        OverTime = Time.time - (TimeAttackStart + TimeAttackPeriod);

        if (OverTime < 0f)
        {
            if (NumDamageNeedInThisAttackPeriod > 0 &&
                TimeDamageBase + TimeDamageDelta < Time.time)
            {
                DoTrapDamage();

                NumDamageNeedInThisAttackPeriod--;

                // The next hit is timed from when this hit actually landed, so hits stay
                // TimeDamagePeriod apart even on late frames.
                TimeDamageBase = Time.time;
                TimeDamageDelta = TimeDamagePeriod;
            }

            return;
        }

        // A buzz saw makes a single attack and then breaks; other traps go back to idle.
        if (TrapType == eTrapType.buzz_saw)
        {
            SetAnimState(eAnimState.broken);
        }
        else
        {
            SetAnimState(eAnimState.idle);
        }
    }
    protected virtual void Exit_attack()
    {
        if (OnAnimStateExit() == true)
        {

        }
    }

    protected virtual void Enter_broken()
    {
        if (OnAnimStateEnter() == true)
        {
            // The trap is taken out of MapData's block areas first, so GetTrapArea stops returning
            // it while it plays out its break.
            MapData.RemoveDynamicPolygonBlockMap(this);

            PlayEffect("broken", GetFacingRight(), true);

            if (_Animator.HasState(0, _Hash_broken) == true)
                _Animator.Play(_Hash_broken, 0, 0f);
            else
                _Animator.Play(_Hash_idle, 0, 0f);

            // The object is destroyed 10 s later, giving the break animation and sound time to
            // play.
            DestroyEntity(10f);

            // The int overload of Random.Range leaves out its upper bound, so metal and pot pick 1
            // or 2 and wood picks 1 to 3.
            switch (_MaterialType)
            {
                case global::TrapEntity.eMaterialType.cloth:
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_cloth", true, true);
                    break;
                case global::TrapEntity.eMaterialType.metal:
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_metal_" + Random.Range(1, 3), true, true);
                    break;
                case global::TrapEntity.eMaterialType.pot:
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_pot_" + Random.Range(1, 3), true, true);
                    break;
                case global::TrapEntity.eMaterialType.stone:
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_stone", true, true);
                    break;
                case global::TrapEntity.eMaterialType.wood:
                    SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_wood_" + Random.Range(1, 4), true, true);
                    break;
            }
        }
    }
    protected virtual void Update_broken()
    {

    }
    protected virtual void Exit_broken()
    {
        if (OnAnimStateExit() == true)
        {

        }
    }

    private void SetDynamicPolygonBlockMaps(eAnimState trapState)
    {
        // Any earlier registration is removed first, so a call replaces the area. States other
        // than idle and attack leave the trap unregistered.
        MapData.RemoveDynamicPolygonBlockMap(this);

        if (Colliders[0] != null)
        {
            Vector2[] points = Colliders[0].GetPath(0);

            // Path points are relative to the collider, so its offset is added to match the shape
            // the collider actually has.
            for (int i = 0; i < points.Length; i++)
                points[i] += Colliders[0].offset;

            switch (trapState)
            {
                case eAnimState.idle:
                    MapData.AddDynamicPolygonBlockMap(this, global::MapData.eBlockMapCategory.trap_idle, points);
                    break;
                case eAnimState.attack:
                    MapData.AddDynamicPolygonBlockMap(this, global::MapData.eBlockMapCategory.trap_attack, points);
                    break;
            }
        }
    }

    private bool IsTrapActivatedByPlayer()
    {
        List<PlayerEntity> players = MapData._Players;
        for(int i=0 ; i<players.Count ; i++)
        {
            PlayerEntity player = players[i];
            if (player.IsMidAir() == true) // Ground 일때만 판단하고자 함.
                continue;

            // The player's X comes from GetNearestX for the trap's X, with the player's own Y and
            // Z.
            Vector3 playerPosition = new Vector3(player.GetNearestX(transform.position.x), player.transform.position.y, player.transform.position.z);
            // Compares squared distances to avoid a square root. Example: radius 1.5 means a
            // squared distance under 2.25.
            bool inDamageArea = (playerPosition - transform.position).sqrMagnitude < (DamageAreaRadius * DamageAreaRadius);

            // The point must also resolve to this trap's idle area, so where traps overlap only
            // the one MapData picks reacts.
            if (inDamageArea == true &&
                MapData.GetTrapArea(playerPosition, eAnimState.idle) == this)
                return true;
        }
        return false;
    }
    private bool IsTrapActivatedByAnybody()
    {
        // Bricks, turrets, special entities, non-damageable or airborne entities and the trap
        // itself never trigger it.
        for (int i = 0; i < MapData.GetDamageableEntities().Count; i++)
        {
            DamageableEntity damageable = MapData.GetDamageableEntities()[i];
            if (damageable == this)
                continue;

            // 벽돌은 무시한다.
            if (damageable is SmashableEntity)
                continue;

            // 터렛은 무시한다.
            if (damageable is TurretEntity)
                continue;

            // 스페셜 엔터티는 무시한다.
            if (damageable is SpecialEntity)
                continue;

            if (damageable.IsDamageable(_DoDamageParameters.entityWhoAttack) == false)
                continue;

            if (damageable.IsMidAir() == true) // Ground 일때만 판단하고자 함.
                continue;
            
            if (TrapType == eTrapType.buzz_saw)
            {
                if (AreWeInSameTeam(damageable) == true)
                    continue;
            }
            else if (TrapType == eTrapType.bear_trap)
            {
                if (AreWeInSameTeam(damageable) == true)
                    continue;

                // An entity already holding the bear_trapped buff does not trigger another bear
                // trap.
                if (damageable.HasBuff(DamageableEntity.eBuffType.bear_trapped) == true)
                    continue;
            }

            Vector3 playerPosition = new Vector3(damageable.GetNearestX(transform.position.x), damageable.transform.position.y, damageable.transform.position.z);
            bool inDamageArea = (playerPosition - transform.position).sqrMagnitude < (DamageAreaRadius * DamageAreaRadius);

            if (inDamageArea == true &&
                MapData.GetTrapArea(playerPosition, eAnimState.idle) == this)
                return true;
        }
        return false;
    }

    private void DoTrapDamage()
    {
        // Unlike the activation checks, this uses the attack block area, so the hit zone can
        // differ from the trigger zone.
        for (int i = 0; i < MapData.GetDamageableEntities().Count; i++)
        {
            DamageableEntity damageable = MapData.GetDamageableEntities()[i];
            if (damageable == this)
                continue;

            if (damageable.IsDamageable(_DoDamageParameters.entityWhoAttack) == false)
                continue;

            if (damageable.IsMidAir() == true) // Ground 일때만 판단하고자 함.
                continue;

            // 스페셜 엔터티는 무시한다.
            if (damageable is SpecialEntity)
                continue;

            if (TrapType == eTrapType.buzz_saw)
            {
                if (AreWeInSameTeam(damageable) == true)
                    continue;

                // 벽돌은 무시한다.
                if (damageable is SmashableEntity)
                    continue;

                // 터렛은 무시한다.
                if (damageable is TurretEntity)
                    continue;

                // 스페셜 엔터티는 무시한다.
                if (damageable is SpecialEntity)
                    continue;
            }

            if (TrapType == eTrapType.bear_trap)
            {
                if (AreWeInSameTeam(damageable) == true)
                    continue;

                // 벽돌은 무시한다.
                if (damageable is SmashableEntity)
                    continue;

                // 터렛은 무시한다.
                if (damageable is TurretEntity)
                    continue;

                // 스페셜 엔터티는 무시한다.
                if (damageable is SpecialEntity)
                    continue;

                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_metal_" + Random.Range(1, 3), true, true);
            }

            Vector3 playerPosition = new Vector3(damageable.GetNearestX(transform.position.x), damageable.transform.position.y, damageable.transform.position.z);
            bool inDamageArea = (playerPosition - transform.position).sqrMagnitude < (DamageAreaRadius * DamageAreaRadius);

            if (inDamageArea == true &&
                MapData.GetTrapArea(playerPosition, eAnimState.attack) == this)
            {
                bool forceHit = false;
                float offset = damageable.transform.position.x - transform.position.x;
                // An entity right of the trap facing right, or left of it facing left, faces away
                // from the trap. Then hit or knock damage is forced.
                if (0f <= offset)
                {
                    // 오른쪽 방향에서 공격이 온다.
                    if (damageable.GetFacingRight() == true)
                    {
                        if (_DoDamageParameters.damageAnimType == DamageableEntity.eDamageAnimType.hit ||
                            _DoDamageParameters.damageAnimType == DamageableEntity.eDamageAnimType.knock)
                            forceHit = true;
                    }
                }
                else
                {
                    // 왼쪽 방향에서 공격이 온다.
                    if (damageable.GetFacingRight() == false)
                    {
                        if (_DoDamageParameters.damageAnimType == DamageableEntity.eDamageAnimType.hit ||
                            _DoDamageParameters.damageAnimType == DamageableEntity.eDamageAnimType.knock)
                            forceHit = true;
                    }
                }

                // Bosses take the damage but are neither held nor buffed.
                if (TrapType == eTrapType.bear_trap && (damageable is BossEntity) == false)
                {
                    DamageableEntity.BuffProperty buf = new DamageableEntity.BuffProperty();
                    buf.Clear();
                    buf.BuffType = DamageableEntity.eBuffType.bear_trapped;
                    // The buff lasts until the trap's own break time, so the hold ends when the
                    // trap breaks.
                    buf.BuffFullSec = (TimeInitialized + TimeAttackPeriod) - Time.time; // 적어도 부서지기 전까지 유효해야 한다.
                    buf.BuffPeriodSec = 0f;
                    buf.EntityWhoAddedBuff = null;
                    buf.StartTimeFull = Time.time;
                    buf.StartTimePeriod = Time.time;
                    buf.Singleton = true;
                    damageable.StartBuff(buf);

                    // 캐릭터가 덫에 가둬진다.
                    damageable.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.02f);
                }

                // With armored boots, ground traps deal only the first damage entry at a tenth of
                // its amount, for example 20 becomes 2, and the other entries and the item tag are
                // left off. Axes and buzz saws deal full damage.
                if (damageable.HasPassiveItem(ItemEntity.ePassiveType.armored_boots))
                {
                    switch (TrapType)
                    {
                        case eTrapType.acid:
                        case eTrapType.fire:
                        case eTrapType.gas:
                        case eTrapType.spike:
                        case eTrapType.bear_trap:
                            DamageableEntity.DoDamageParameters param = new DamageableEntity.DoDamageParameters();
                            param.Clear();
                            param.entityWhoAttack = null;
                            param.damage1 = Damages[0];
                            param.damage1.Damage *= 0.1f;
                            param.damageAnimType = DamageType;
                            param.itemType = ItemEntity.eItemType.invalid;
                            damageable.DoDamage(param, forceHit);
                            break;
                        default:
                            damageable.DoDamage(_DoDamageParameters, forceHit);
                            break;
                    }
                }
                else
                {
                    damageable.DoDamage(_DoDamageParameters, forceHit);
                }
            }
        }
    }

    public override void SetSortingOrder(float posZ)
    {
        // The base order comes from Z through GameManager.
        _SortingOrder = GameManager._Instance.CalculateSortingOrder(posZ);

        // If another damageable within 20 units on X has the same order, this trap's order is
        // raised by one, at most once.
        if (UniqueSortingOrder)
        {
            for (int i = 0; i < MapData.GetDamageableEntities().Count; i++)
            {
                DamageableEntity damageable = MapData.GetDamageableEntities()[i];
                if (damageable == this)
                    continue;

                if (damageable.GetSortingOrder() == _SortingOrder)
                {
                    if (Mathf.Abs(damageable.transform.position.x - transform.position.x) < 20f)
                    {
                        _SortingOrder++;
                        break;
                    }
                }
            }
        }

        Renderer[] renders = _Renders;
        foreach (Renderer r in renders)
        {
            // Only Playfield renderers are re-ordered; other layers keep their own order.
            if (r.sortingLayerName == "Playfield")
                r.sortingOrder = _SortingOrder;
        }

        if (EnableEffectSortingOrder == true)
        {
            // Effects follow the trap's order unless they are flagged to keep their own.
            foreach (var i in _EffectInstances)
            {
                if (i.EffectRenders != null && i.EffectGameObject != null)
                {
                    if (i.DoNotChangeSortingOrder == true)
                        continue;

                    foreach (var r in i.EffectRenders)
                        r.sortingOrder = _SortingOrder;
                }
            }
        }
    }
}
