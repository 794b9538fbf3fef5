/*
 * Drives a turret or trap on a map with a hand-written state machine. The turret cycles through
 * idle, an optional wind-up, attack and an optional wind-down, and fires projectiles at timed
 * ticks inside each attack window. Update runs UpdateAnimStateMachine on every unpaused frame.
 * Each state's Update_ method picks the next state through SetAnimState, which runs the old
 * state's Exit_ and the new state's Enter_ right away. Timing fields such as OverTime,
 * TimeInitialized and the idle, attack and damage timestamps are written when a state is entered
 * and read on later frames. Targeted turrets scan players or enemies by radius and angle and store
 * an aim angle and nearest muzzle, which DoTurretDamage and CreateTurretProjectile use later;
 * DoDamage filters incoming damage and leads to the hit states or to broken.
 */
using UnityEngine;
using System;

public class TurretEntity : DamageableEntity {

	/// <summary>
	/// invalid and repeat are markers, not playable states, and UpdateAnimState's switch has no
	/// case for them. SetAnimStateInternal substitutes repeat when a state is set to itself, and
	/// UpdateAnimStateNew then writes invalid into _AnimState so that the re-entry counts as a
	/// change.
	/// </summary>
	public enum eAnimState {
		invalid,                // 애니메이션 상태가 이 값이 되지 않도록 조심해서 코딩할 것!
		repeat,                 // 지금 상태를 유지함.
		nothing,
		idle,
		idle_to_attack,
		attack,
		attack_to_idle,
		hit_idle,
		hit_attack,
		deploy,
		broken,
	}
	/// <summary>
	/// OnAnimStateEnter writes this on every entry. After a repeat transition it reads invalid,
	/// because _AnimState was set to invalid just before the Enter_ method ran.
	/// </summary>
	protected eAnimState _AnimStatePrev = eAnimState.invalid;           // 참조할 필요 없을 때는 invalid(이 값을 사용해서는 안 된다는 의미)
	protected eAnimState _AnimState = eAnimState.invalid;
	/// <summary>
	/// This starts at nothing while _AnimState starts at invalid, so the first
	/// UpdateAnimStateMachine call sees a difference and enters the nothing state.
	/// </summary>
	protected eAnimState _AnimStateNew = eAnimState.nothing;            // 강제로 상태 천이를 시키기 위해 변수를 추가함.

    /// <summary>
    /// Values 1 to 3 are wall turrets. Initialize gives them a single "_projectile" node, and
    /// CheckNonAutomataTurretNeedAttack checks only players for them. Every other value, including
    /// not_defined, gets eight numbered nodes and activation by any enemy entity.
    /// </summary>
    public enum eTurretType
    {
        not_defined = 0,
        wall_turret_machinegun = 1,
        wall_turret_fire = 2,
        wall_turret_shock = 3,
        deployed_turret_machinegun = 10,
        deployed_turret_fire = 20,
        deployed_turret_shock = 30,
        deployed_turret_ice = 40,
    }
    public eTurretType TurretType;

    /// <summary>
    /// Chooses which hit sounds the hit states play and which break sounds and effects Enter_broken
    /// plays. undefined plays a generic hit sound and no break sound.
    /// </summary>
    public enum eMaterialType
    {
        undefined = 0,
        wood = 100,
        stone = 200,
        metal = 300,
        pot = 400,
        cloth = 500,
    }
    public eMaterialType _MaterialType;


    // 공격 주기를 정의해보자.

    // 1. 일정 시간이 지나면 한 번 공격함.

    // +-----------+-----------+-----------+-----------+
    // | idle==> idle-to-attack==> attack==> attack-to-idle ...
    // +-----------+-----------+-----------+-----------+

    public bool AutomataAttackWithoutTarget = true;     // 자동으로 계속 공격한다. 그렇지 않으면 타겟이 있을 때 1회만 공격한다.

    public float TimeBeforeFirstAttack;                 // 트랩 또는 포탑이 활성화되고 첫 공격까지 걸리는 시간
    /// <summary>
    /// Reference time for TimeBeforeFirstAttack and TimeSelfDestruct. Initialize sets it, and
    /// Update_nothing overwrites it with the map's trap init time, or with the current time when
    /// TimeSelfDestruct is positive.
    /// </summary>
    private float TimeInitialized;

    public float TimeAttackPeriod = 1.0f;               // 한 번에 이만큼의 시간을 공격에 사용함.
    public float TimeIdlePeriod = 1.0f;                 // 한 번에 이만큼의 시간을 쉼.
    private float TimeIdleStart;                        // idle 상태로 들어온 시간
    private float TimeAttackStart;                      // attack 상태로 들어온 시간

    // 2. 일정 시간이 지나면 시간 단위로 지속적으로 공격함.

    public float TimeDamageFirst = 0.1f;                // 공격 시작하고 얼마나 있다가 데미지를 줄 것인가
    public float TimeDamagePeriod = 0.2f;               // 어떤 주기로 데미지를 줄 것인가 (sec)
    public int NumDamageInAttackPeriod = 1;             // 몇 번 데미지를 줄 것인가

    /// <summary>
    /// The next damage tick fires on the first frame after TimeDamageBase + TimeDamageDelta. Each
    /// tick moves the base to that frame's time, so the gap is measured from when the previous tick
    /// actually ran, not from a fixed grid.
    /// </summary>
    private float TimeDamageBase;
    private float TimeDamageDelta;
    /// <summary>
    /// Damage ticks still allowed in the current attack window. Ticks not fired when the window
    /// ends are dropped, because Enter_attack resets the count.
    /// </summary>
    private int NumDamageNeedInThisAttackPeriod;



    /// <summary>
    /// How far the current time has passed the end of the idle or attack period. Update_idle and
    /// Update_attack compute it every frame, and the next Enter_idle or Enter_attack subtracts it
    /// from its start time so cycles don't drift by a frame each time. It is reset to 0 when
    /// leaving nothing and when the target check runs.
    /// </summary>
    private float OverTime;





    public float DamageAreaRadius = 4.0f;
    /// <summary>
    /// Holds the earliest time the next target scan may run, not the time of the last scan.
    /// CheckNonAutomataTurretNeedAttack pushes it 0.05 seconds ahead after each scan.
    /// </summary>
    private float TimeLastActivationCheck;

    public GameObject ProjectilePrefab;
    public float ProjectileForce;
    public float ProjectileDefaultDirectionZ;
    public float ProjectileMaxDeltaAngle;
    /// <summary>
    /// Aim angle toward the last target checked, written by IsEnemyInDamageRadiusAndAngle. Only
    /// targeted (non-automata) shots use it.
    /// </summary>
    private float ProjectileShootToTargetDirectionZ;

    private Transform ProjectileTransform;
    /// <summary>
    /// Eight muzzle nodes for turrets that are not wall types. For wall turrets every slot is null,
    /// and IsEnemyInDamageRadiusAndAngle uses element 0 being null to skip the nearest-muzzle
    /// search.
    /// </summary>
    private Transform[] ProjectileTransforms = new Transform[8];
    /// <summary>
    /// -1 makes DoTurretDamage use the single ProjectileTransform and the "muzzle_fire" effect. 0
    /// to 7 picks the matching "_projectile_N" node and "muzzle_fire_N" effect, with N one higher
    /// than the index.
    /// </summary>
    private int NearestProjectileTransformIdx = -1;


    /// <summary>
    /// When set, IsDamageable returns false unless the map is killing all remaining enemies, and
    /// DoDamage rejects every hit.
    /// </summary>
    public bool Undestroyable;

    /// <summary>
    /// Seconds after TimeInitialized at which the idle and attack states switch to broken. Zero or
    /// negative turns it off.
    /// </summary>
    public float TimeSelfDestruct;

    protected HPBar HPBar;


#region Load/Unload

	/// <summary>
	/// Runs before Initialize. It picks this turret's speed multiplier and normalises the
	/// configured angles once, so the per-frame DeltaAngle checks compare values in one range.
	/// </summary>
	protected override void Awake ( ) {

		base.Awake ( );

        // Random per-instance factor, from 0.9 to 1.1, for the wind-up and wind-down playback
        // speed. It multiplies the speed of 3 used there to give 2.7 to 3.3.
        Multiplier = UnityEngine.Random.Range(0.9f, 1.1f);


        ProjectileDefaultDirectionZ = NormalizeAngle(ProjectileDefaultDirectionZ);
        ProjectileMaxDeltaAngle = NormalizeAngle(ProjectileMaxDeltaAngle);

	}

    /// <summary>
    /// Sets up HP, the HP bar, sorting order and muzzle nodes. The _Initialized guard makes
    /// repeated calls do nothing after the first.
    /// </summary>
    public override void Initialize()
    {
		if (_Initialized) return;
		base.Initialize ( );

        // HP starts at the modified max that the HP bar divides by, as for enemies.
        _CurrentHP = GetModifiedPrimaryStatistic(ePrimaryStatistic.hp, _MaxHP);

        // This is only a starting value; Update_nothing replaces it once the turret's map becomes
        // active.
        TimeInitialized = Time.time;

        // The HP bar is its own object, parented under the map data and not under the turret. That
        // is why Update moves it every frame and OnDestroy destroys it separately.
        GameObject HPBarGameObject = GameManager._Instance.CreateGameObject(GameManager._Instance.HPBarUIPrefab, transform.position, Quaternion.Euler(Constants.AnimRotationX, 0, 0), GameManager.eParentType.mapdata, this.MapData);
        HPBar = HPBarGameObject.GetComponent<HPBar>();


        SetSortingOrder(transform.position.z);

        // Clears every slot first, so wall turrets keep all-null entries. The nearest-muzzle
        // search and DoTurretDamage rely on that.
        for (int i = 0; i < ProjectileTransforms.Length; i++)
        {
            ProjectileTransforms[i] = null;
        }
        // Wall types use one node named "_projectile". All others look up "_projectile_1" to
        // "_projectile_8" to fill the eight slots.
        switch (TurretType)
        {
            case eTurretType.wall_turret_machinegun:
            case eTurretType.wall_turret_fire:
            case eTurretType.wall_turret_shock:
                ProjectileTransform = GetNodeTransform("_projectile");
                break;
            default:
                for (int i = 0; i < ProjectileTransforms.Length; i++)
                {
                    ProjectileTransforms[i] = GetNodeTransform("_projectile_" + (1 + i));
                }
                break;
        }
    }



    /// <summary>
    /// The HP bar is not a child of the turret, so it has to be destroyed here or it would stay on
    /// the map.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (HPBar != null)
        {
            Destroy(HPBar.gameObject);
        }
    }


#endregion

#region Update

    /// <summary>
    /// Per-frame driver: it pauses on a zero time scale, keeps the HP bar on the turret, parks the
    /// state machine while another map is active, then advances the state machine.
    /// </summary>
    protected override void Update() {

        if (Time.timeScale == 0) return;        // 다이얼로그나 옴션창이 표시되는 경우 시간을 0으로 만들어서 GUI가 정지되는 효과를 줌.

        base.Update();

        // Keeps the separately parented HP bar over the turret, since it does not follow it on its
        // own.
        HPBar.transform.position = transform.position;

        // Any state except nothing is forced back to nothing while this turret's map is not
        // active. Update_nothing then waits for the map to become active again and restarts the
        // timing from the map's init time.
        if (_AnimState != eAnimState.nothing)
        {
            if (this.MapData != GameManager._Instance.GetActiveMapData())
            {
                // 다른 맵에 와 있으므로 실행을 멈춘다.
                SetAnimState(eAnimState.nothing);           
            }
        }

        // Must run after the map check, so a turret on an inactive map does no idle or attack work
        // this frame.
        UpdateAnimStateMachine();

        // Records the position only after the state machine, so any movement its states make this
        // frame is included.
        Position_After_Update = transform.position;
    }


    /// <summary>
    /// Only records the requested state. The transition itself happens in UpdateAnimStateNew.
    /// </summary>
    private void SetAnimStateInternal(eAnimState state)
    {
        _AnimStateNew = state;

        if (_AnimStateNew == _AnimState)
        {
            // AI 수행 도중 오브젝트가 다른 스테이지에 가는 등 Enter 상태 없이 상태값이 바꿔서 재진입 하는 경우 처리
            _AnimStateNew = eAnimState.repeat;
        }
    }

    /// <summary>
    /// Switches state at once: the current state's Exit_ runs and then the new state's Enter_,
    /// before this returns. Callers inside an Update_ method usually return right after it, because
    /// the state fields have already changed.
    /// </summary>
    public void SetAnimState(eAnimState state)
    {
        SetAnimStateInternal(state);
        UpdateAnimStateNew(exitAnimState: true);
    }

    /// <summary>
    /// Runs a pending transition when _AnimStateNew differs from _AnimState. Exit_ runs first if
    /// requested, then Enter_. Enter_ copies the new state into _AnimState through
    /// OnAnimStateEnter, so a second call with nothing pending does nothing.
    /// </summary>
    protected void UpdateAnimStateNew(bool exitAnimState)
    {
        if (_AnimState != _AnimStateNew)
        {
            if (exitAnimState) UpdateAnimState(_AnimState, false, false, true);

            // Re-entering the same state: _AnimState is set to invalid so that OnAnimStateEnter
            // sees a change and runs the Enter_ body again. For example, a hit during hit_idle
            // replays the hit clip and sound.
            if (_AnimStateNew == eAnimState.repeat)
            {
                _AnimStateNew = _AnimState;
                _AnimState = eAnimState.invalid;
            }

            // Exit_ has already run on the old _AnimState above. Here only the Enter_ branch of
            // the new state runs.
            UpdateAnimState(_AnimStateNew, true, false, false);
        }
    }

    // 상태의 바뀔 때 상태 바뀔 때 바뀌지 않을 때
    protected void UpdateAnimStateMachine()
    {
        // Handles any transition left pending since the last frame. Next, the current state gets
        // its enter, update and exit calls, where the guards in OnAnimStateEnter and
        // OnAnimStateExit turn enter and exit into no-ops unless a change is pending. Last, a
        // transition requested without SetAnimState is entered without running its exit again.
        UpdateAnimStateNew(exitAnimState: true);

        // When an Update_ method calls SetAnimState, the switch has already picked the old case.
        // Its Exit_ still runs afterwards, but OnAnimStateExit returns false because the states
        // match again.
        UpdateAnimState(_AnimState, enter: true, update: true, exit: true);

        UpdateAnimStateNew(exitAnimState: false);
    }

    /// <summary>
    /// Maps a state to its Enter_, Update_ and Exit_ methods. invalid and repeat fall through the
    /// switch with no call.
    /// </summary>
    private void UpdateAnimState(eAnimState animState, bool enter, bool update, bool exit)
    {
        switch (animState)
        {
            // 대기 ////////////////////////////////////////////////////////////////////
            case eAnimState.nothing:
                if (enter) Enter_nothing();
                if (update) Update_nothing();
                if (exit) Exit_nothing();
                break;

            case eAnimState.idle:
                if (enter) Enter_idle();
                if (update) Update_idle();
                if (exit) Exit_idle();
                break;
            case eAnimState.idle_to_attack:
                if (enter) Enter_idle_to_attack();
                if (update) Update_idle_to_attack();
                if (exit) Exit_idle_to_attack();
                break;
            case eAnimState.attack_to_idle:
                if (enter) Enter_attack_to_idle();
                if (update) Update_attack_to_idle();
                if (exit) Exit_attack_to_idle();
                break;

            case eAnimState.attack:
                if (enter) Enter_attack();
                if (update) Update_attack();
                if (exit) Exit_attack();
                break;

            case eAnimState.broken:
                if (enter) Enter_broken();
                if (update) Update_broken();
                if (exit) Exit_broken();
                break;


            case eAnimState.hit_idle:
                if (enter) Enter_hit_idle();
                if (update) Update_hit_idle();
                if (exit) Exit_hit_idle();
                break;

            case eAnimState.hit_attack:
                if (enter) Enter_hit_attack();
                if (update) Update_hit_attack();
                if (exit) Exit_hit_attack();
                break;




            case eAnimState.deploy:
                if (enter) Enter_deploy();
                if (update) Update_deploy();
                if (exit) Exit_deploy();
                break;
        }
    }

    /// <summary>
    /// Used as the guard at the top of every Enter_ method. It commits _AnimStateNew into
    /// _AnimState and saves the old state in _AnimStatePrev, but only when they differ. Enter
    /// bodies therefore run once per transition even though UpdateAnimStateMachine calls enter
    /// every frame.
    /// </summary>
    protected bool OnAnimStateEnter()
    {
        if (_AnimState != _AnimStateNew)
        {
            // 애니매이션 상태에 진입한다.
            _AnimStatePrev = _AnimState;
            _AnimState = _AnimStateNew;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Used as the guard at the top of every Exit_ method. The exit body runs only while a
    /// different state is pending, which UpdateAnimStateNew sets up before calling exit.
    /// </summary>
    protected bool OnAnimStateExit()
    {
        if (_AnimState != _AnimStateNew)
        {
            return true;
        }
        return false;
    }



    /// <summary>
    /// The parked state, entered at start-up, after deploy and when the map changes. It shows the
    /// idle clip and does no timing work.
    /// </summary>
    protected virtual void Enter_nothing() { if (OnAnimStateEnter()) {

        _Animator.Play(_Hash_idle);
    } }

    /// <summary>
    /// Waits until this turret's map is the active one and then starts the attack cycle. An
    /// automata turret with no first-attack delay goes straight to attack; every other case goes to
    /// idle, where Update_idle handles the delay and target checks.
    /// </summary>
    protected virtual void Update_nothing()
    {
        if (this.MapData == GameManager._Instance.GetActiveMapData())
        {
            // Takes the map's shared trap and turret init time, so turrets on one map time their
            // first attack from the same moment.
            TimeInitialized = this.MapData.GetTrapsAndTurretsInitTime();
            // A self-destructing turret counts its lifetime from now instead of from the map's
            // init time.
            if (TimeSelfDestruct > 0)
            {
                TimeInitialized = Time.time;
            }

            // Re-arms the first-attack delay every time the map becomes active again, because
            // Update() sends the turret back to nothing when the map is left.
            UseTimeBeforeFirstAttack = true;

            // 타겟 없이 자동으로 공격하며 TimeBeforeFirstAttack이 없을 경우(한대 맞아야 플레이될 때) 처리
            if (AutomataAttackWithoutTarget)
            {
                if (TimeBeforeFirstAttack == 0)
                {
                    UseTimeBeforeFirstAttack = false;

                    // The wind-up state is used only when the animator has an idle_to_attack state
                    // on layer 0. Otherwise the turret enters attack directly, and the same choice
                    // is repeated at every entry into attack.
                    if (_Animator.HasState(0, _Hash_idle_to_attack))
                    {
                        SetAnimState(eAnimState.idle_to_attack);
                    }
                    else
                    {
                        SetAnimState(eAnimState.attack);
                    }
                    return;
                }
            }

            SetAnimState(eAnimState.idle);
        }
    }

    /// <summary>
    /// Clearing OverTime makes the first idle or attack after parking start from the current time,
    /// not from stale overshoot.
    /// </summary>
    protected virtual void Exit_nothing() { if (OnAnimStateExit()) {

        OverTime = 0; } }




    /// <summary>
    /// True until the first-attack delay has been handled. Update_nothing sets it, and Update_idle
    /// clears it once TimeBeforeFirstAttack has passed.
    /// </summary>
    private bool UseTimeBeforeFirstAttack = true;


    /// <summary>
    /// Enter_idle resets the idle timer but keeps the overshoot from the previous period.
    /// </summary>
    protected virtual void Enter_idle() { if (OnAnimStateEnter()) {

        _Animator.Play(_Hash_idle);

        TimeIdleStart = Time.time - OverTime;      // 전에 Over된 시간을 감안함.

    } }

    /// <summary>
    /// Each frame it checks self-destruct, then the one-time first-attack delay, then the regular
    /// idle period. When the delay ends, that frame triggers the attack and skips the idle period
    /// check.
    /// </summary>
    protected virtual void Update_idle() {

        if (TimeSelfDestruct > 0)
        {
            // For example, TimeInitialized 10 and TimeSelfDestruct 5 break the turret on the first
            // idle frame after 15 seconds.
            if (TimeInitialized + TimeSelfDestruct < Time.time)
            {
                SetAnimState(eAnimState.broken);
                return;
            }
        }

        // 처음으로 공격할 때 대기 시간이 있따면 특별히 체크해 준다.
        if (UseTimeBeforeFirstAttack)
        {
            // A delay of 0 or less skips this block while the flag stays set, and the regular idle
            // period decides instead.
            if (TimeBeforeFirstAttack > 0)
            {
                // 대기 시간 경과 확인
                if (TimeInitialized + TimeBeforeFirstAttack > Time.time)
                {
                    return;
                }
                // Cleared before the target check, so a targeted turret with nothing in range
                // falls back to the regular idle period check from the next frame.
                UseTimeBeforeFirstAttack = false;
                if (AutomataAttackWithoutTarget)
                {
                    if (_Animator.HasState(0, _Hash_idle_to_attack))
                    {
                        SetAnimState(eAnimState.idle_to_attack);
                    }
                    else
                    {
                        SetAnimState(eAnimState.attack);
                    }
                }
                else
                {
                    CheckNonAutomataTurretNeedAttack();
                }

                return;
            }
        }

        // 쉬는 시간을 체크해서 공격 상태로 전환
        OverTime = Time.time - (TimeIdleStart + TimeIdlePeriod);
        // For example, TimeIdleStart 10 and TimeIdlePeriod 1 at time 11.02 give OverTime 0.02, so
        // the turret attacks, and Enter_attack moves the attack start back to 11.0.
        if (OverTime < 0)
        {
            // 시간 안 지남
            return;
        }

        // Automata turrets attack when the period ends whether or not a target exists. Targeted
        // turrets, once the period has passed, scan for a target on every allowed frame until one
        // is found.
        if (AutomataAttackWithoutTarget)
        {
            if (_Animator.HasState(0, _Hash_idle_to_attack))
            {
                SetAnimState(eAnimState.idle_to_attack);
            }
            else
            {
                SetAnimState(eAnimState.attack);
            }
        }
        else
        {
            CheckNonAutomataTurretNeedAttack();
        }
    } 

    protected virtual void Exit_idle() { if (OnAnimStateExit()) {

    } }


    // 자동 공격 제대로는 다 구현 못함. idle to attack하고 자동 공격하는 경우만 대응
    private void CheckNonAutomataTurretNeedAttack()
    {
        // Clears the overshoot, so an attack started by a target scan begins at the current time
        // and not at the end of the idle period.
        OverTime = 0;
        // Throttles scans to at most one every 0.05 seconds while a targeted turret waits in idle.
        if (TimeLastActivationCheck < Time.time)
        {
            TimeLastActivationCheck = Time.time + 0.05f;        // 반복해서 체크해주지 않는다.

            // Wall turrets react only to players in the map's player list. All other types react
            // to any eligible enemy entity.
            switch (TurretType)
            {
                case eTurretType.wall_turret_machinegun:
                case eTurretType.wall_turret_fire:
                case eTurretType.wall_turret_shock:
                    if (IsTurretActivatedByPlayer())
                    {
                        if (_Animator.HasState(0, _Hash_idle_to_attack))
                        {
                            SetAnimState(eAnimState.idle_to_attack);
                        }
                        else
                        {
                            SetAnimState(eAnimState.attack);
                        }
                    }
                    break;
                default:
                    if (IsTurretActivatedByAnybody())
                    {
                        if (_Animator.HasState(0, _Hash_idle_to_attack))
                        {
                            SetAnimState(eAnimState.idle_to_attack);
                        }
                        else
                        {
                            SetAnimState(eAnimState.attack);
                        }
                    }
                    break;
            }
        }
    }


    /// <summary>
    /// The wind-up plays at three times normal speed, scaled by this turret's Multiplier.
    /// </summary>
    protected virtual void Enter_idle_to_attack() { if (OnAnimStateEnter()) {

        SetAnimatorSpeed(3 * Multiplier);

        _Animator.Play(_Hash_idle_to_attack);

    } }

    /// <summary>
    /// Waits for the wind-up clip to become the animator's current state before reading
    /// normalizedTime, so the previous clip's progress can't end the wind-up early. It then moves
    /// to attack once the clip reaches its end.
    /// </summary>
    protected virtual void Update_idle_to_attack() {

        // 상태 변화 확인
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_idle_to_attack) return;

        // 재생(정방향& 정역순. playBackTime %2==1)시 1.0이 되게 됨. 한 번만 재생될 때 (playBackTime==1)은 1.0이 됨.
        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            SetAnimState(eAnimState.attack);
        }
    } 

    /// <summary>
    /// The speed is reset on exit, not at the end of the clip, so an interruption such as a hit
    /// during the wind-up also restores the normal speed.
    /// </summary>
    protected virtual void Exit_idle_to_attack() { if (OnAnimStateExit()) {

        SetAnimatorSpeed(1);

    } }






    /// <summary>
    /// The wind-down plays at three times normal speed, scaled by Multiplier, like the wind-up.
    /// </summary>
    protected virtual void Enter_attack_to_idle() { if (OnAnimStateEnter()) {

        SetAnimatorSpeed(3 * Multiplier);

        _Animator.Play(_Hash_attack_to_idle);

    } }

    /// <summary>
    /// Returns to idle once the wind-down clip is current and has played to normalizedTime 1.
    /// OverTime is not changed here, so the wind-down time adds to the cycle length.
    /// </summary>
    protected virtual void Update_attack_to_idle() {

        // 상태 변화 확인
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_attack_to_idle) return;

        // 재생(정방향& 정역순. playBackTime %2==1)시 1.0이 되게 됨. 한 번만 재생될 때 (playBackTime==1)은 1.0이 됨.
        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            SetAnimState(eAnimState.idle);
        }
    } 

    /// <summary>
    /// Restores normal animator speed however the wind-down ends.
    /// </summary>
    protected virtual void Exit_attack_to_idle() { if (OnAnimStateExit()) {

        SetAnimatorSpeed(1);

    } }











    /// <summary>
    /// Starts one attack window and arms the damage ticks. The attack clip plays only if the
    /// animator has one, but the "attack" effect plays in every case.
    /// </summary>
    protected virtual void Enter_attack() { if (OnAnimStateEnter()) {

        if (_Animator.HasState(0, _Hash_attack))
        {
            _Animator.Play(_Hash_attack);
        }

        PlayEffect("attack", GetFacingRight(), true);

        // OverTime is whatever the last Update_idle or Update_attack computed, or 0 after the
        // nothing state or a target scan. A positive overshoot moves the start back so the window
        // ends on schedule.
        TimeAttackStart = Time.time - OverTime;

        // 처음 공격할 때 쓸 데이터도 Initialize해줌.
        TimeDamageBase = TimeAttackStart;
        // The first tick waits TimeDamageFirst from the window start, and later ticks wait
        // TimeDamagePeriod. For example, 0.1 and 0.2 with three ticks fire at about 0.1, 0.3 and
        // 0.5 seconds into the window.
        TimeDamageDelta = TimeDamageFirst;
        NumDamageNeedInThisAttackPeriod = NumDamageInAttackPeriod;

    } }

    /// <summary>
    /// Each frame it checks self-destruct, then fires due damage ticks while the window is open,
    /// and when the window closes it moves to the wind-down or to idle.
    /// </summary>
    protected virtual void Update_attack() {

        if (TimeSelfDestruct > 0)
        {
            if (TimeInitialized + TimeSelfDestruct < Time.time)
            {
                SetAnimState(eAnimState.broken);
                return;
            }
        }

        // 공격 시간 체크해서 공격 종료하자.
        OverTime = Time.time - (TimeAttackStart + TimeAttackPeriod);
        // For example, TimeAttackStart 5 and TimeAttackPeriod 1 at time 5.4 give OverTime -0.6, so
        // the window is still open and only ticks are checked.
        if (OverTime < 0)
        {
            // 시간 안 지남

            // 데미지 줘야 할 시간이 되었는가?
            if (NumDamageNeedInThisAttackPeriod > 0)
            {
                // At most one tick fires per frame, so a long frame delays the following ticks.
                if (TimeDamageBase + TimeDamageDelta < Time.time)
                {
                    DoTurretDamage();
                    --NumDamageNeedInThisAttackPeriod;

                    TimeDamageBase = Time.time;                     // 다시 기준 시간을 설정함.
                    TimeDamageDelta = TimeDamagePeriod;             // 그리고 주기 시간을 대입해줌.
                }
            }
            return;
        }

        // The overshoot left in OverTime here carries into Enter_idle, so the next idle period is
        // shortened by it.
        if (_Animator.HasState(0, _Hash_attack_to_idle))
        {
            SetAnimState(eAnimState.attack_to_idle);
        }
        else
        {
            SetAnimState(eAnimState.idle);
        }
    } 

    protected virtual void Exit_attack() { if (OnAnimStateExit()) {

    } }

    /// <summary>
    /// Entered from DoHPZeroThings or when self-destruct runs out. It plays the broken clip, or
    /// idle at frame 0 if there is none, schedules destruction and plays material-specific break
    /// feedback.
    /// </summary>
    protected virtual void Enter_broken() { if (OnAnimStateEnter()) {

        PlayEffect("broken", GetFacingRight(), true);
        if (_Animator.HasState(0, _Hash_broken))
        {
            _Animator.Play(_Hash_broken, layer: 0, normalizedTime: 0.0f);
        }
        else
        {
            _Animator.Play(_Hash_idle, layer: 0, normalizedTime: 0.0f);
        }

        // DestroyEntity receives 10 so the break clip and effects can play before the object goes.
        DestroyEntity(10);

        // Random.Range with int arguments excludes the upper bound, so (1, 3) gives 1 or 2 and (1,
        // 4) gives 1 to 3.
        switch (_MaterialType)
        {
            case eMaterialType.undefined:
                break;
            case eMaterialType.cloth:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_cloth");
                break;
            case eMaterialType.metal:
                // Only metal also scatters an oil effect on the ground around the turret.
                GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_oil_medium_", 1, 3, transform.position, 0, 1);
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_metal_" + UnityEngine.Random.Range(1, 3));
                break;
            case eMaterialType.pot:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_pot_" + UnityEngine.Random.Range(1, 3));
                break;
            case eMaterialType.stone:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_stone");
                break;
            case eMaterialType.wood:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "break_wood_" + UnityEngine.Random.Range(1, 4));
                break;
        }
    } }

    /// <summary>
    /// Sets no next state. The object stays here until the destruction scheduled on entry removes
    /// it.
    /// </summary>
    protected virtual void Update_broken() { 

        // GameObject는 파괴중임.

    } 

    protected virtual void Exit_broken() { if (OnAnimStateExit()) {
    } }





    /// <summary>
    /// Hit reaction while not attacking. The clip is optional, and the effect and the material
    /// sound (picked with an exclusive upper bound, for example 1 to 4 for metal and wood) play
    /// regardless.
    /// </summary>
    protected virtual void Enter_hit_idle() { if (OnAnimStateEnter()) {

        if (_Animator.HasState(0, _Hash_hit_idle))
        {
            _Animator.Play(_Hash_hit_idle);
        }
        PlayEffect("hit", GetFacingRight(), true);

        switch (_MaterialType)
        {
            case eMaterialType.undefined:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "hit_undefined_" + UnityEngine.Random.Range(1, 3));
                break;
            case eMaterialType.cloth:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "hit_cloth");
                break;
            case eMaterialType.metal:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "hit_metal_" + UnityEngine.Random.Range(1, 5));
                break;
            case eMaterialType.pot:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "hit_pot");
                break;
            case eMaterialType.stone:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "hit_stone_" + UnityEngine.Random.Range(1, 3));
                break;
            case eMaterialType.wood:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "hit_wood_" + UnityEngine.Random.Range(1, 5));
                break;
        }
    } }

    /// <summary>
    /// After the hit, automata turrets resume attacking and targeted turrets return to idle to wait
    /// for a target.
    /// </summary>
    protected virtual void Update_hit_idle() {

        // 상태 변화 확인
        bool hasHitIdleClip = _Animator.HasState(0, _Hash_hit_idle);
        // Without a hit_idle clip there is nothing to wait for, and the transition below happens
        // on the first update.
        if (hasHitIdleClip && _Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_hit_idle) return;

        // 재생(정방향& 정역순. playBackTime %2==1)시 1.0이 되게 됨. 한 번만 재생될 때 (playBackTime==1)은 1.0이 됨.
        if (!hasHitIdleClip || _Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            // A hit therefore cuts short the rest of an automata turret's idle period and starts
            // an attack at once.
            if (AutomataAttackWithoutTarget)
            {
                if (_Animator.HasState(0, _Hash_idle_to_attack))
                {
                    SetAnimState(eAnimState.idle_to_attack);
                }
                else
                {
                    SetAnimState(eAnimState.attack);
                }
            }
            else
            {
                SetAnimState(eAnimState.idle);
            }
        }
    } 

    protected virtual void Exit_hit_idle() { if (OnAnimStateExit()) {

		} }




    /// <summary>
    /// Hit reaction during an attack. It plays the same effect and material sounds as hit_idle.
    /// </summary>
    protected virtual void Enter_hit_attack() { if (OnAnimStateEnter()) {

        if (_Animator.HasState(0, _Hash_hit_attack))
        {
            _Animator.Play(_Hash_hit_attack);
        }
        PlayEffect("hit", GetFacingRight(), true);

        switch (_MaterialType)
        {
            case eMaterialType.undefined:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "hit_undefined_" + UnityEngine.Random.Range(1, 3));
                break;
            case eMaterialType.cloth:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "hit_cloth");
                break;
            case eMaterialType.metal:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "hit_metal_" + UnityEngine.Random.Range(1, 5));
                break;
            case eMaterialType.pot:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "hit_pot");
                break;
            case eMaterialType.stone:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "hit_stone_" + UnityEngine.Random.Range(1, 3));
                break;
            case eMaterialType.wood:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "hit_wood_" + UnityEngine.Random.Range(1, 5));
                break;
        }
    } }

    /// <summary>
    /// Returns to attack when the hit_attack clip is current and finished. Enter_attack then opens
    /// a fresh attack window with the damage tick count reset.
    /// </summary>
    protected virtual void Update_hit_attack() {

        // 상태 변화 확인
        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_hit_attack) return;

        // 재생(정방향& 정역순. playBackTime %2==1)시 1.0이 되게 됨. 한 번만 재생될 때 (playBackTime==1)은 1.0이 됨.
        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            SetAnimState(eAnimState.attack);
        }
    } 

    protected virtual void Exit_hit_attack() { if (OnAnimStateExit()) {

		} }







    /// <summary>
    /// Deployment animation. The turret cannot be damaged from entry until Exit_deploy.
    /// </summary>
    protected virtual void Enter_deploy() { if (OnAnimStateEnter()) {

        // Paired with SetDamageable(true) in Exit_deploy. Any transition out of deploy restores
        // damage, not only the normal finish.
        SetDamageable(false);

        if (_Animator.HasState(0, _Hash_deploy))
        {
            _Animator.Play(_Hash_deploy);
        }

    } }

    /// <summary>
    /// Without a deploy clip the turret moves on in its first update. After that, the nothing state
    /// starts the normal cycle once the map is active.
    /// </summary>
    protected virtual void Update_deploy() {

        // 상태 변화 확인
        bool hasDeployClip = _Animator.HasState(0, _Hash_deploy);
        if (hasDeployClip && _Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_deploy) return;

        // 재생(정방향& 정역순. playBackTime %2==1)시 1.0이 되게 됨. 한 번만 재생될 때 (playBackTime==1)은 1.0이 됨.
        if (!hasDeployClip || _Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            SetAnimState(eAnimState.nothing);
        }
    } 

    protected virtual void Exit_deploy() { if (OnAnimStateExit()) {

        SetDamageable(true);

    } }









#endregion

#region Interaction

    /// <summary>
    /// Tests distance and firing arc, and has side effects: it writes the aim angle whenever the
    /// enemy is within radius, and writes the nearest muzzle index when the arc test passes.
    /// DoTurretDamage later uses these for the shot, so the entity that made this return true
    /// decides the aim.
    /// </summary>
    private bool IsEnemyInDamageRadiusAndAngle(DamageableEntity enemy, float radius)
    {
        // 벽에 설치된 포탈일 경우 Z별 구분을 없앰
        Vector3 enemyPosition = new Vector3(enemy.GetNearestX(transform.position.x), enemy.transform.position.y, enemy.transform.position.z);

        // Compares squared lengths to avoid a square root. A radius of 4 accepts squared distances
        // below 16.
        bool insideRangeMaxUnit = (enemyPosition - transform.position).sqrMagnitude < (radius * radius);
        if (insideRangeMaxUnit)
        {
            // Orthographic Camera가 적용된 상태에서 unity Editor상에서 z축이 개체 높이로 표현되기 때문에
            // Vector3.SignedAngle() 함수를 그대로 사용하기 보다 Atan 함수로 수동으로 각도를 계산하고
            // ProjectileDefaultDirectionZ 값과 비교해 봐야 함.
            if (enemyPosition.x >= transform.position.x)
            {
                // Enemy on the right or level in x: the angle is the negated atan2 of dz over
                // |dx|. For example, dx 1 and dz 1 give -45 degrees.
                ProjectileShootToTargetDirectionZ = -Mathf.Rad2Deg * Mathf.Atan2(enemyPosition.z - transform.position.z, Mathf.Abs(enemyPosition.x - transform.position.x));
            }
            else
            {
                // Enemy on the left: mirrored around 180. For example, dx -1 and dz 1 give 225,
                // and dx -1 and dz 0 give 180.
                ProjectileShootToTargetDirectionZ = 180 + Mathf.Rad2Deg * Mathf.Atan2(enemyPosition.z - transform.position.z, Mathf.Abs(enemyPosition.x - transform.position.x));
            }
            // Normalised the same way as ProjectileDefaultDirectionZ in Awake, so the two angles
            // are comparable.
            ProjectileShootToTargetDirectionZ = NormalizeAngle(ProjectileShootToTargetDirectionZ);

            // A max delta of 0 accepts any direction. Otherwise Mathf.DeltaAngle gives the
            // shortest signed difference. For example, default 0 with max 30 rejects a target at
            // -45, whose difference is 45.
            if (ProjectileMaxDeltaAngle == 0
                || Mathf.Abs(Mathf.DeltaAngle(ProjectileShootToTargetDirectionZ, ProjectileDefaultDirectionZ)) <= ProjectileMaxDeltaAngle)
            {
                // Only turrets with numbered muzzles search for the nearest one. Wall turrets keep
                // the index at -1 and fire from their single node.
                if(ProjectileTransforms[0] != null)
                {
                    // Distance is measured in the x/z plane, using DiffVector2's y for z, and
                    // compared squared. The smallest wins, and ties keep the earlier muzzle.
                    float nearestDistance = Mathf.Infinity;
                    for(int i = 0; i < ProjectileTransforms.Length; i++)
                    {
                        DiffVector2.x = ProjectileTransforms[i].position.x - enemyPosition.x;
                        DiffVector2.y = ProjectileTransforms[i].position.z - enemyPosition.z;
                        float curSqrMagnitude = DiffVector2.sqrMagnitude;
                        if(curSqrMagnitude < nearestDistance)
                        {
                            NearestProjectileTransformIdx = i;
                            nearestDistance = curSqrMagnitude;
                        }
                    }
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Wall turret activation. All players within half the damage radius are checked before any at
    /// the full radius. Any player inside the half radius is also inside the full one, so the two
    /// passes only change which player is chosen, and so where the turret aims: near players take
    /// priority over a farther player listed first.
    /// </summary>
    private bool IsTurretActivatedByPlayer()
    {
        // 먼저 Wall Turret의 근거리 공격에 대한 활성화 상태를 체크
        foreach (PlayerEntity playerInScene in this.MapData._Players)
        {
            if (IsEnemyInDamageRadiusAndAngle(playerInScene, 0.5f * DamageAreaRadius))
            {
                return true;
            }
        }

        // 과거의 초과 공격 범위에 대한 체크, 구 데이터에서는 애초에 Wall Turret의 Damage Range가 이쪽으로 셋팅되는 경우가 많았음.
        // Wall Turret의 공격력이 강화되기 전까지는 예전처럼 멀리있는 적에 대해서도 공격하는 것으로 설정함.
        foreach (PlayerEntity playerInScene in this.MapData._Players)
        {
            if (IsEnemyInDamageRadiusAndAngle(playerInScene, DamageAreaRadius))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Activation for turrets that are not wall types. A turret that is its own team leader checks
    /// only players. Otherwise every damageable entity on the map is filtered and tested at half
    /// radius, then at full radius, so that nearer enemies set the aim first.
    /// </summary>
    private bool IsTurretActivatedByAnybody()
    {
        Entity teamLeaderEntity = GetTeamLeaderEntity();

        // Unity's bool conversion on the leader rejects both null and destroyed objects.
        if (teamLeaderEntity)
        {
            if (teamLeaderEntity == this)
            {
                return IsTurretActivatedByPlayer();
            }
        }

        // Turret AI의 경우 Projectile에 대한 공격 가능 상황만 체크하며 일반적인 Map Data를 대상으로 첫번째의 검색 기준을 Activate 범위로 설정
        for (int i = 0; i < this.MapData.GetDamageableEntities().Count; i++)
        {
            // Skips the turret itself, smashables, other turrets and special entities, so that
            // only real combatants can trigger a shot.
            DamageableEntity damageEntityInScene = this.MapData.GetDamageableEntities()[i];
            if (damageEntityInScene == this)
            {
                continue;
            }

            // 클래스의 종류에 따른 구분은 Projectile Entity등에 대한 구분선, 예전 BoulderEntity의 경우 이것을 사용하지 않아서 문제가 많았었음.
            if (damageEntityInScene is SmashableEntity)
            {
                continue;
            }

            if (damageEntityInScene is TurretEntity)
            {
                continue;
            }

            if (damageEntityInScene is SpecialEntity)
            {
                continue;
            }

            // Also skips targets that the turret's stored attacker parameters cannot damage, and
            // members of the turret's own team.
            if (!damageEntityInScene.IsDamageable(_DoDamageParameters.entityWhoAttack))
            {
                continue;
            }

            if (AreWeInSameTeam(damageEntityInScene))
            {
                continue;
            }

            // Turret을 활성화 시키는 특별한 값은 없음, Wall Turret의 Activated Range에 대한 체크가 다른 공격범위보다 근접한 영역에서 공격하도록 변환을 진행
            if (IsEnemyInDamageRadiusAndAngle(damageEntityInScene, 0.5f * DamageAreaRadius))
            {
                return true;
            }
        }

        // Second pass with the same filters at the full radius. It is reached only if no entity
        // qualified at half the radius.
        for (int i = 0; i < this.MapData.GetDamageableEntities().Count; i++)
        {
            DamageableEntity damageEntityInScene = this.MapData.GetDamageableEntities()[i];
            if (damageEntityInScene == this)
            {
                continue;
            }

            // 클래스의 종류에 따른 구분은 Projectile Entity등에 대한 구분선, 예전 BoulderEntity의 경우 이것을 사용하지 않아서 문제가 많았었음.
            if (damageEntityInScene is SmashableEntity)
            {
                continue;
            }

            if (damageEntityInScene is TurretEntity)
            {
                continue;
            }

            if (damageEntityInScene is SpecialEntity)
            {
                continue;
            }

            if (!damageEntityInScene.IsDamageable(_DoDamageParameters.entityWhoAttack))
            {
                continue;
            }

            if (AreWeInSameTeam(damageEntityInScene))
            {
                continue;
            }

            // Turret을 활성화 시키는 특별한 값은 없음, Wall Turret의 Activated Range에 대한 체크가 다른 공격범위보다 근접한 영역에서 공격하도록 변환을 진행
            if (IsEnemyInDamageRadiusAndAngle(damageEntityInScene, DamageAreaRadius))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fires one damage tick: the type's sound, a muzzle effect and a projectile. It does nothing
    /// after the game is lost.
    /// </summary>
    private void DoTurretDamage()
    {
        if (GameManager._Instance.Lost) return;

        // not_defined has no case and fires without a sound.
        switch (TurretType)
        {
            case eTurretType.wall_turret_machinegun:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "turret_machinegun");
                break;
            case eTurretType.deployed_turret_machinegun:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "turret_machinegun");
                break;
            case eTurretType.wall_turret_fire:
            case eTurretType.deployed_turret_fire:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "turret_fire");
                break;
            case eTurretType.wall_turret_shock:
            case eTurretType.deployed_turret_shock:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "turret_shock");
                break;
            case eTurretType.deployed_turret_ice:
                SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "throw_item");
                break;
        }

        Transform projectileTransform = null;
        // -1 means the single-muzzle layout, and any other value picks the numbered node found by
        // the last target scan.
        if (NearestProjectileTransformIdx < 0)
        {
            PlayEffect("muzzle_fire", GetFacingRight(), true);
            projectileTransform = ProjectileTransform;
        }
        else
        {
            PlayEffect("muzzle_fire_" + (1 + NearestProjectileTransformIdx), GetFacingRight(), true);
            projectileTransform = ProjectileTransforms[NearestProjectileTransformIdx];
        }

        // Automata turrets always shoot along their configured default angle. Targeted turrets use
        // the angle stored by the check that activated them.
        if (AutomataAttackWithoutTarget)
        {
            CreateTurretProjectile(projectileTransform, Vector3.zero, ProjectilePrefab, ProjectileForce, ProjectileDefaultDirectionZ, true);
        }
        else
        {
            CreateTurretProjectile(projectileTransform, Vector3.zero, ProjectilePrefab, ProjectileForce, ProjectileShootToTargetDirectionZ, true);
        }
    }

    /// <summary>
    /// Spawns an item at the muzzle (plus deltaPosition), gives it this turret's team leader, fixes
    /// its orientation for left or right travel, optionally moves it to the turret's depth, and
    /// starts the throw with the captured direction and force.
    /// </summary>
    protected void CreateTurretProjectile(Transform projectileTransform, Vector3 deltaPosition, GameObject projectilePrefab, float force, float directionZ, bool useOwnerPositionZ)
    {
        // Directions strictly within 90 degrees of 180 count as thrown to the left. 200 is
        // reversed, while 90 and 270 are not, because their difference is exactly 90.
        bool throwingReverseX = Mathf.Abs(Mathf.DeltaAngle(directionZ, 180)) < 90;
        if (throwingReverseX)
        {
            // Re-expresses the angle relative to the mirrored facing. For example, 200 becomes 20,
            // and 180 becomes 0.
            directionZ -= 180;
        }

        // A zero deltaPosition spawns exactly at the muzzle. Any other value is added per axis.
        GameObject throwingItemGameObject = GameManager._Instance.CreateGameObject(
            projectilePrefab, 
            (deltaPosition == Vector3.zero ? projectileTransform.position : new Vector3(projectileTransform.position.x + deltaPosition.x, projectileTransform.position.y + deltaPosition.y, projectileTransform.position.z + deltaPosition.z)),
            Quaternion.identity,
            GameManager.eParentType.mapdata,
            this.MapData);
        ItemEntity throwingItemEntity = throwingItemGameObject.GetComponent<ItemEntity>();

        // The team leader is set before Initialize, so the item belongs to the turret's side from
        // the start.
        throwingItemEntity.SetTeamLeaderEntity(GetTeamLeaderEntity());
        throwingItemEntity.Initialize();
        // Passing the turret's z plus 0.02 to SetSortingOrder places the projectile by the
        // turret's depth instead of by its own spawn position.
        if (useOwnerPositionZ)
        {
            throwingItemEntity.SetSortingOrder(transform.position.z + 0.02f);
        }
        else
        {
            throwingItemEntity.SetSortingOrder(throwingItemEntity.transform.position.z);
        }

        // Registered in the map's item list, as items the map tracks.
        this.MapData.GetItems().Add(throwingItemEntity);

        // 던져진 애니메이션을 정리해야 한다. (첫번째 프레임에 이상한 방식으로 던져진 것 처럼 표현됨.)
        throwingItemEntity.SetItemInUse(true);
        throwingItemEntity.SetAnimState(ItemEntity.eAnimState.idle);

        // 던져지는 물체까지 날라가는 Projectile-FireBall에 던져지는 물체의 ThrowingReverseX를 캡쳐함.
        bool throwingRightCaptured = GetFacingRight();
        // The travel side is the turret's facing, inverted for reversed throws.
        if (throwingReverseX)
        {
            throwingRightCaptured = !throwingRightCaptured;
        }

        // 던진 방향을 캡쳐해 둠. 플레이어가 어디에 서 있더라도 플레이어의 Animation-Node의 회전 정보와는 무관하게 결과적으로 던진 방향으로 최종 출력됨.
        float directionXYCaptured = projectileTransform.rotation.eulerAngles.z;

        // 던져지는 물체를 만들어 던짐.
        bool itemNeedFlip = (throwingItemEntity.GetFacingRight() != GetFacingRight());
        // The item is flipped when its facing disagrees with the turret's, with the result
        // inverted for reversed throws (an XOR of the two).
        if (throwingReverseX)
        {
            itemNeedFlip = !itemNeedFlip;                // FacingRight에 대해 XOR 플립을 수행
        }
        if (itemNeedFlip)
        {
            // Flip changes the item's rotation, so the z rotation is saved before and put back
            // after it.
            Quaternion directionCoreQuaternion = throwingItemEntity.transform.rotation;
            throwingItemEntity.Flip();
            throwingItemEntity.transform.rotation = Quaternion.Euler(
                throwingItemEntity.transform.rotation.eulerAngles.x,
                throwingItemEntity.transform.rotation.eulerAngles.y,
                directionCoreQuaternion.eulerAngles.z
            );
        }
        // Tilts the item's animation node by Constants.AnimRotationX, with the sign taken from the
        // item's facing, before the root rotation is cleared below.
        throwingItemEntity.ModifyAnimNodeRotation(
            (throwingItemEntity.GetFacingRight() ? 1 : -1) * Constants.AnimRotationX,
            throwingItemEntity.transform.rotation.eulerAngles.y,
            throwingItemEntity.transform.rotation.eulerAngles.z);

        // AnimState.eAnimState.use 상태에서의 Flip은 AnimRoot 이하에서 rotation.eulerAngle.z를 180도 돌리는 것으로 처리
        throwingItemEntity.transform.rotation = Quaternion.identity;

        // Moves the item to the turret's z and shifts y by the z difference times
        // Constants.AnimRotationXTan.
        if (useOwnerPositionZ)
        {
            throwingItemEntity.transform.position = new Vector3(
                throwingItemEntity.transform.position.x,
                throwingItemEntity.transform.position.y + (throwingItemEntity.transform.position.z - transform.position.z) * Constants.AnimRotationXTan,
                transform.position.z);
        }

        // _ThrowParameters is a shared object reused for every throw, so Clear removes values left
        // from the last one before the fields are filled.
        _ThrowParameters.Clear();
        _ThrowParameters.entityWhoThrown = this;
        _ThrowParameters.doDamageWhenThrown = true;
        _ThrowParameters.throwingRight = throwingRightCaptured;
        _ThrowParameters.directionXY = directionXYCaptured;
        _ThrowParameters.directionZ = directionZ;
        _ThrowParameters.force = force;
        _ThrowParameters.randomRotation = false;
        throwingItemEntity.StartThrow(_ThrowParameters);
    }




    /// <summary>
    /// Computes the draw order from z. For unique ordering, the order is bumped by one if another
    /// damageable entity within 20 units in x already uses it. The result goes to Playfield-layer
    /// renderers and to effect renderers that allow it.
    /// </summary>
    public override void SetSortingOrder(float posZ)
    {
        _SortingOrder = GameManager._Instance.CalculateSortingOrder(posZ);

        // turret 상에서 동일한 sorting order를 가지도록 조정하지 않는다.
        if (UniqueSortingOrder)
        {
            // Bumps at most once and stops at the first clash. The bumped value is not checked
            // against other entities.
            for (int i = 0; i < this.MapData.GetDamageableEntities().Count; i++)
            {
                DamageableEntity damageableEntity = this.MapData.GetDamageableEntities()[i];
                if (damageableEntity == this)
                {
                    continue;
                }

                if (damageableEntity.GetSortingOrder() == _SortingOrder)
                {
                    if (Mathf.Abs(damageableEntity.transform.position.x - transform.position.x) < 20)
                    {
                        ++_SortingOrder;
                        break;
                    }
                }
            }
        }

        // Only renderers on the "Playfield" sorting layer are reordered. Other layers keep their
        // own order.
        foreach (Renderer r in _Renders)
        {
            if (r.sortingLayerName == "Playfield")
            {
                r.sortingOrder = _SortingOrder;
            }
        }

        // Effects marked DoNotChangeSortingOrder, or missing their renderers or object, are
        // skipped.
        if (EnableEffectSortingOrder)
        {
            foreach (EffectInstanceProperty effectInstance in _EffectInstances)
            {
                if (effectInstance.EffectRenders != null && effectInstance.EffectGameObject != null)
                {
                    if (effectInstance.DoNotChangeSortingOrder)
                    {
                        continue;
                    }

                    foreach (Renderer effectGameObjectRenderer in effectInstance.EffectRenders)
                    {
                        effectGameObjectRenderer.sortingOrder = _SortingOrder;
                    }
                }
            }
        }
    }

    /// <summary>
    /// During a map-wide kill of the remaining enemies every turret reports damageable, even an
    /// Undestroyable one. Otherwise Undestroyable wins over the base rule.
    /// </summary>
    public override bool IsDamageable(DamageableEntity entityWhoAttack)
    {
        if (this.MapData.KillAllRemainingEnemiesInProgress)
        {
            return true;
        }
        if (Undestroyable)
        {
            return false;
        }

        return base.IsDamageable(entityWhoAttack);
    }

    /// <summary>
    /// DoHPZeroThingsCallEnabled is cleared on the first call, so the broken state is entered only
    /// once, however many hits bring HP to zero.
    /// </summary>
    protected override void DoHPZeroThings(DamageableEntity.eDamageAnimType damageAnimType, DamageableEntity.eDamageType damageType, ItemEntity.eItemType itemType, DamageableEntity entityWhoAttack, float hpBeforeDamage)
	{
        if (!DoHPZeroThingsCallEnabled)
        {
            return;
        }
        DoHPZeroThingsCallEnabled = false;

        SetAnimState(eAnimState.broken);
    }

    /// <summary>
    /// Hits are rejected while the turret is broken or Undestroyable, when IsDamageable fails, or
    /// when the attacker is another turret. Accepted hits lose bleed, smoke and poison damage, all
    /// types become normal non-DOT damage, and extra damage entries are dropped before the base
    /// damage is applied.
    /// </summary>
    public override bool DoDamage(DoDamageParameters p, bool attackedFromBack)
    {
        if (!IsDamageable(p.entityWhoAttack))
        {
            return false;
        }

        if (_AnimState == eAnimState.broken)
        {
            return false;
        }

        if (Undestroyable)
        {
            return false;
        }

        if (p.entityWhoAttack is TurretEntity)
        {
            return false;
        }

        // Turrets ignore damage-over-time kinds: their amounts are set to 0 before the types are
        // overwritten with normal.
        switch (p.damage1.DamageType)
        {
            case eDamageType.bleed:
            case eDamageType.smoke:
            case eDamageType.poison:
                p.damage1.Damage = 0;
                break;
        }

        switch (p.damage2.DamageType)
        {
            case eDamageType.bleed:
            case eDamageType.smoke:
            case eDamageType.poison:
                p.damage2.Damage = 0;
                break;
        }

        switch (p.damage3.DamageType)
        {
            case eDamageType.bleed:
            case eDamageType.smoke:
            case eDamageType.poison:
                p.damage3.Damage = 0;
                break;
        }

        p.damage1.DamageType = eDamageType.normal;
        p.damage2.DamageType = eDamageType.normal;
        p.damage3.DamageType = eDamageType.normal;
        p.damage1.DOT = false;
        p.damage2.DOT = false;
        p.damage3.DOT = false;

        // Any fourth or later damage entry is cleared and removed, so only the first three can
        // hurt a turret.
        if (p.damage4AndMore != null)
        {
            p.damage4AndMore.Clear();
            p.damage4AndMore = null;
        }

        // Compared after DoDamageBase to tell a hit that did damage from one that did not.
        float hpBeforeDamage = _CurrentHP;

        DoDamageBase(p, attackedFromBack);

        // The back-attack reaction is told whether this hit brought HP to zero.
        if (attackedFromBack)
        {
            ReactForAttackFromBack(_CurrentHP <= 0);
        }

		// HP at or below zero goes to broken through DoHPZeroThings, skipping the hit reaction.
		if (_CurrentHP <= 0)
		{
            DoHPZeroThings(p.damageAnimType, p.damage1.DamageType, p.itemType, p.entityWhoAttack, hpBeforeDamage);
            return true;
		}

        // A hit that left HP unchanged, for example one made only of zeroed poison damage, returns
        // false and plays no hit reaction.
        if (hpBeforeDamage == _CurrentHP)
        {
            return false;
        }

        // hit / blocking
        if (_AnimState == eAnimState.attack)
        {
            // Only the attack state leads to hit_attack. A hit in any other state, including
            // hit_attack itself, goes to hit_idle, and a hit during hit_idle re-enters it through
            // repeat.
            SetAnimState(eAnimState.hit_attack);
        }
        else
        {
            SetAnimState(eAnimState.hit_idle);
        }

        return true;
    }



    /// <summary>
    /// Forwards the HP fraction to the bar created in Initialize.
    /// </summary>
    protected override void SetHPBar(float percent)
    {
        HPBar.SetHP(percent);
    }

#endregion

#region Hash Object

	/// <summary>
	/// The state hashes are computed once with Animator.StringToHash so Play and HasState can take
	/// ints. The strings must match the animator's state names for HasState to find them.
	/// </summary>
	private static int _Hash_idle = Animator.StringToHash("idle");
    private static int _Hash_idle_to_attack = Animator.StringToHash("idle_to_attack");
    private static int _Hash_attack = Animator.StringToHash("attack");
    private static int _Hash_attack_to_idle = Animator.StringToHash("attack_to_idle");

    private static int _Hash_hit_idle = Animator.StringToHash("hit_idle");
    private static int _Hash_hit_attack = Animator.StringToHash("hit_attack");
    private static int _Hash_deploy = Animator.StringToHash("deploy");
    private static int _Hash_broken = Animator.StringToHash("broken");



#endregion


}
