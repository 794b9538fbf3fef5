/*
 * Runs short-lived scripted map entities, each selected by _Type, such as drones, aerial strikes,
 * area spells, traps, spawners and a grabbing blade arm. Initialize can spawn a ground shadow,
 * then picks a starting state. From then on, each Update drives a hand-written state machine whose
 * Enter, Update and Exit handlers play Animator clips and move on when a clip's normalizedTime
 * reaches 1. Most types end in the nothing state, hiding and destroying the entity. Damage,
 * projectiles and sounds come from animation-event handlers or Exit handlers, all filling the
 * shared _DoDamageParameters after clearing it.
 */
using UnityEngine;

/// <summary>
/// Overrides damage intake so elemental components and DOTs have no effect on these entities, and
/// keeps a separately spawned shadow entity in step with its facing, rotation, sorting and
/// lifetime.
/// </summary>
public class SpecialEntity : DamageableEntity
{
	// Entity hashes
	private static int _Hash_move = Animator.StringToHash("move");
	/// <summary>
	/// Animator state hashes are computed once per class and compared with shortNameHash on layer
	/// 0, so a state only reacts to its own clip.
	/// </summary>
	private static int _Hash_die = Animator.StringToHash("die");
	private static int _Hash_descend = Animator.StringToHash("descend");
	private static int _Hash_ascend = Animator.StringToHash("ascend");
	private static int _Hash_eagle = Animator.StringToHash("eagle");
	private static int _Hash_cyclone = Animator.StringToHash("cyclone");
	private static int _Hash_meteor = Animator.StringToHash("meteor");
	private static int _Hash_shovel_warrior = Animator.StringToHash("shovel_warrior");
	private static int _Hash_lightning = Animator.StringToHash("lightning");

	/// <summary>
	/// One clip state named default is shared by fallen arrows, ground spike, supply flare, badge
	/// rain, snowstorm and both rocket signs, so their controllers must use that state name.
	/// </summary>
	private static int _Hash_default = Animator.StringToHash("default");

	/// <summary>
	/// The blade arm's three states map to Animator states named throw, stop and pull.
	/// </summary>
	private static int _Hash_bladearm_throw = Animator.StringToHash("throw");
	private static int _Hash_bladearm_stop = Animator.StringToHash("stop");
	private static int _Hash_bladearm_pull = Animator.StringToHash("pull");

	/// <summary>
	/// Landmine clip order: landing on Enter, on_ground once landing completes, flash once a player
	/// is detected.
	/// </summary>
	private static int _Hash_landing = Animator.StringToHash("landing");
	private static int _Hash_on_ground = Animator.StringToHash("on_ground");
	private static int _Hash_flash = Animator.StringToHash("flash");

	/// <summary>
	/// Units per second for drone movement, multiplied by Multiplier on entering move; e.g. 1.5
	/// with Multiplier 2 gives 3 units per second.
	/// </summary>
	public float MoveSpeed = 1.0f;

	/// <summary>
	/// Optional. It is spawned under the map data rather than as a child, so OnDestroy must destroy
	/// it explicitly. The drone, eagle and meteor states use Shadow without a null check, so those
	/// types need it assigned.
	/// </summary>
	[SpaceAttribute(10)]
	public GameObject ShadowPrefab;
	/// <summary>
	/// Instance created from ShadowPrefab in Initialize; stays null when no prefab is set, which
	/// the null-checked shadow calls tolerate.
	/// </summary>
	[HideInInspector]
	public Entity Shadow = null;

	/// <summary>
	/// Chooses the starting state in Initialize and whether zero HP does anything in
	/// DoHPZeroThings. common, and any value without a case, starts no state and settles in nothing
	/// on the first Update.
	/// </summary>
	public eType _Type = eType.common;

	/// <summary>
	/// States of the internal machine. Every value except invalid, repeat and idle has a case in
	/// UpdateAnimState dispatching to its Enter_, Update_ and Exit_ methods.
	/// </summary>
	public enum eAnimState
	{
		/// <summary>
		/// Default value of _AnimState before any transition. It is also written into _AnimState
		/// during a repeat so that OnAnimStateEnter sees a change.
		/// </summary>
		invalid = 0,
		/// <summary>
		/// Not entered as a state: SetAnimStateInternal writes it when the requested state equals
		/// the current one, and UpdateAnimStateNew turns it back into that state after the Exit
		/// runs.
		/// </summary>
		repeat,
		/// <summary>
		/// Resting state with no behaviour. Most types switch here when their clip ends, and that
		/// transition runs their Exit handler, which hides them, spawns payloads and schedules
		/// destruction.
		/// </summary>
		nothing,

		drone_move,
		drone_die,
		drone_descend,
		drone_ascend,
		eagle,
		idle,
		cyclone,
		meteor,
		shovel_warrior,
		fallen_arrows_born,
		lightning,
		ground_spike,
		supply_flare,
		badge_rain,
		snowstorm,
		army_tacked_robot_rocket_shadow,
		bladearm_throw,
		bladearm_stop,
		bladearm_pull,
		boss_rocket_position_sign,
		landmine,
	}
	/// <summary>
	/// State left by the last committed Enter; after a repeat it holds invalid.
	/// </summary>
	protected eAnimState _AnimStatePrev;
	protected eAnimState _AnimState;
	/// <summary>
	/// Requested next state. It starts as nothing, so the first Update moves from invalid into
	/// nothing even if Initialize picks no state. It normally differs from _AnimState only while a
	/// transition is in progress.
	/// </summary>
	protected eAnimState _AnimStateNew = eAnimState.nothing;
	/// <summary>
	/// Snapshot of _AnimState taken at the start of each LateUpdate, read by
	/// IsAnimStateChangedSinceLateUpdate.
	/// </summary>
	protected eAnimState _AnimStateInLateUpdate = eAnimState.nothing;

	/// <summary>
	/// When true, DoDamage skips DoDamageBase, so that call leaves _CurrentHP unchanged but still
	/// applies back-attack reactions. Such a hit returns true only for no_damageanim or alone
	/// animation types and false otherwise.
	/// </summary>
	public bool Undestroyable = false;

	/// <summary>
	/// The numeric values are only matched in switches here; nothing in this class depends on their
	/// spacing.
	/// </summary>
	public enum eType
	{
		common = 0,

		drone = 100,
		eagle = 200,
		cyclone = 300,
		meteor = 400,
		shovel_warrior = 500,
		fallen_arrows_born = 600,
		lightning = 700,
		ground_spike = 710,
		supply_flare = 800,
		badge_rain = 900,
		snowstorm = 920,
		army_tacked_robot_rocket_shadow = 1000,
		bladearm = 1100,
		boss_rocket_position_sign = 2000,
		landmine = 2200,
	}

	/// <summary>
	/// Payload prefab for most types: a projectile through CreateProjectile, or a SmashableEntity
	/// crate for supply flare. ProjectileForce scales the launch, often with a random factor.
	/// </summary>
	[HeaderAttribute("Projectile")]
	public GameObject ProjectilePrefab;
	public float ProjectileForce = 0.0f;

	/// <summary>
	/// Time.time when an attacking state was entered; reset to 0 on exit and after each area hit.
	/// </summary>
	[HideInInspector]
	public float AttackStartTime = 0.0f;
	/// <summary>
	/// X position the attack counts as starting from. The DamageEnemies_ sweeps compare it with the
	/// target's x to decide back hits. The blade arm places it one unit behind its facing side.
	/// </summary>
	[HideInInspector]
	public float AttackStartPosX = 0.0f;

	/// <summary>
	/// Position at the last grab check; a new check runs once the entity has moved more than 0.2
	/// units in x/z from it.
	/// </summary>
	private Vector3 BladearmGrabPos;
	/// <summary>
	/// Player caught by DoBladeArmGrab. It is returned to idle and cleared when throw or stop exits
	/// to anything but the next blade arm state, and whenever pull exits.
	/// </summary>
	private DamageableEntity BladearmGrabbedEntity = null;
	/// <summary>
	/// Throw clip progress at the moment of the grab, used to start pull at the mirrored point.
	/// </summary>
	private float BladearmGrabbedAnimNormalizedTime = 0.0f;

	/// <summary>
	/// Earliest Time.time for the next landmine player test, limiting tests to one per 0.01 s.
	/// </summary>
	private float TimeLastActivationCheck = 0.0f;

	/// <summary>
	/// Renderer named landing_sign, found for the lightning type. SetSortingOrder pins it to a
	/// constant order instead of z-based depth.
	/// </summary>
	private Renderer GroundSignRenderer = null;

	/// <summary>
	/// Every special entity is put on the Enemy layer after base setup, whatever its type.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.gameObject.layer = LayerMask.NameToLayer("Enemy");
	}

	// Initialize the special entity
	public override void Initialize()
	{
		// No need to initialize more than once
		if(_Initialized == true) return;

		// When we start we need to initialize the entity
		base.Initialize();

		// Make sure we have a prefab for the shadow
		if(ShadowPrefab)
		{
			// Figure out which ground pos we are at
			CalculateGroundPos(this.transform.position);

			// Create a new game object using the prefab at a specified spawn position
			GameObject _SpawnObject = GameManager._Instance.CreateGameObject(ShadowPrefab,
				GroundPos, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);

			// Grab the entity component
			Shadow = _SpawnObject.GetComponent<Entity>();
			// The shadow is initialized here, before its _Renders list is used below.
			Shadow.Initialize();

			// All shadow renderers go on the Playfield sorting layer; SetSortingOrder later keeps
			// the shadow one order below this entity.
			foreach(Renderer r in Shadow._Renders)
			{
				r.sortingLayerName = "Playfield";
			}
		}

		// SetAnimState runs synchronously, so the starting state's Enter has already run when
		// Initialize returns.
		switch(_Type)
		{
		// The four airborne types (drone, eagle, cyclone, meteor) are made non-ground, kept at
		// least 4 units above the ground and flagged mid-air. GroundUnit is later passed to
		// IsBlockOrHigh and MatchTarget.
		case eType.drone:
			{
				GroundUnit = false;
				MinDistanceFromGround = 4.0f;
				SetMidAir(true);

				SetAnimState(eAnimState.drone_descend);
				break;
			}
		case eType.eagle:
			{
				GroundUnit = false;
				MinDistanceFromGround = 4.0f;
				SetMidAir(true);

				SetAnimState(eAnimState.eagle);
				break;
			}
		case eType.cyclone:
			{
				GroundUnit = false;
				MinDistanceFromGround = 4.0f;
				SetMidAir(true);

				SetAnimState(eAnimState.cyclone);
				break;
			}
		case eType.meteor:
			{
				GroundUnit = false;
				MinDistanceFromGround = 4.0f;
				SetMidAir(true);

				SetAnimState(eAnimState.meteor);
				break;
			}
		case eType.shovel_warrior:
			{
				SetAnimState(eAnimState.shovel_warrior);
				break;
			}
		case eType.fallen_arrows_born:
			{
				SetAnimState(eAnimState.fallen_arrows_born);
				break;
			}
		case eType.lightning:
			{
				// Only the first renderer named landing_sign is taken; without one,
				// GroundSignRenderer stays null and SetSortingOrder skips it.
				foreach(Renderer r in _Renders)
				{
					if(r.gameObject.name == "landing_sign")
					{
						GroundSignRenderer = r;
						break;
					}
				}

				SetAnimState(eAnimState.lightning);
				break;
			}
		case eType.ground_spike:
			{
				SetAnimState(eAnimState.ground_spike);
				break;
			}
		case eType.supply_flare:
			{
				SetAnimState(eAnimState.supply_flare);
				break;
			}
		case eType.badge_rain:
			{
				SetAnimState(eAnimState.badge_rain);
				break;
			}
		case eType.snowstorm:
			{
				SetAnimState(eAnimState.snowstorm);
				break;
			}
		case eType.army_tacked_robot_rocket_shadow:
			{
				SetAnimState(eAnimState.army_tacked_robot_rocket_shadow);
				break;
			}
		case eType.boss_rocket_position_sign:
			{
				SetAnimState(eAnimState.boss_rocket_position_sign);
				break;
			}
		// Grabs happen later, from Update_bladearm_throw, as the entity moves.
		case eType.bladearm:
			{
				SetAnimState(eAnimState.bladearm_throw);
				break;
			}
		case eType.landmine:
			{
				SetAnimState(eAnimState.landmine);
				break;
			}
		}
	}

	/// <summary>
	/// Several Exit handlers call this. Once the base marks the entity Destroyed, later calls with
	/// other times are ignored, so the first call wins.
	/// </summary>
	public override void DestroyEntity(float time)
	{
		if(this.Destroyed == true) return;

		base.DestroyEntity(time);
	}

	/// <summary>
	/// The shadow sits under the map data, not under this object, so it would outlive the entity
	/// without this Destroy.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Destroy the shadow as well
		if(Shadow != null)
		{
			Destroy(Shadow.gameObject);
		}
	}

	/// <summary>
	/// Flip and SetFacingRight are forwarded so the shadow faces like its owner.
	/// </summary>
	public override void Flip()
	{
		base.Flip();

		if(Shadow)
		{
			Shadow.Flip();
		}
	}

	public override void SetFacingRight(bool value)
	{
		base.SetFacingRight(value);

		if(Shadow)
		{
			Shadow.SetFacingRight(value);
		}
	}

	/// <summary>
	/// Only the x rotation reaches the shadow; y and z are passed as 0.
	/// </summary>
	public override void ModifyAnimNodeRotation(float x, float y, float z)
	{
		base.ModifyAnimNodeRotation(x, y, z);

		if(Shadow)
		{
			Shadow.ModifyAnimNodeRotation(x, 0.0f, 0.0f);
		}
	}

	// Update is called once per frame
	protected override void Update()
	{
		// Don't do anything if the timescale is 0
		if(Time.timeScale == 0.0f) return;

		// When we start we need to do an update on the entity
		base.Update();

		// Update the AI
		UpdateAnimStateMachine();

		// At the end store the current position
		Position_After_Update = this.transform.position;
	}

	/// <summary>
	/// The state is recorded before base.LateUpdate, capturing where this frame's Update and
	/// animation events left it.
	/// </summary>
	protected override void LateUpdate()
	{
		SetAnimStateInLateUpdate();

		base.LateUpdate();
	}

	// ANIM STATE MACHINE

	private void SetAnimStateInternal(eAnimState state)
	{
		_AnimStateNew = state;
		// Asking for the state already current becomes repeat, so the state is exited and
		// re-entered instead of ignored; e.g. SetAnimState(eagle) while in eagle restarts the clip
		// at 0.
		if(_AnimStateNew == _AnimState)
		{
			_AnimStateNew = eAnimState.repeat;
		}
	}
	/// <summary>
	/// The old state's Exit and the new state's Enter both run before this returns, even when
	/// called from another state's Update or from an animation event.
	/// </summary>
	public void SetAnimState(eAnimState state)
	{
		SetAnimStateInternal(state);
		UpdateAnimStateNew(true);
	}
	/// <summary>
	/// Performs a pending transition; with exitAnimState false, the new state is entered without
	/// running the old state's Exit.
	/// </summary>
	protected void UpdateAnimStateNew(bool exitAnimState)
	{
		if(_AnimState != _AnimStateNew)
		{
			if(exitAnimState == true)
			{
				// Exit runs while _AnimState still holds the old state and _AnimStateNew the
				// target. OnAnimStateExit tests this, and the blade arm exits read it to decide
				// whether to release a grab.
				UpdateAnimState(_AnimState, false, false, true);
			}

			// For a repeat, _AnimState becomes invalid so the following Enter sees a difference
			// and commits.
			if(_AnimStateNew == eAnimState.repeat)
			{
				_AnimStateNew = _AnimState;
				_AnimState = eAnimState.invalid;
			}

			// Enter commits through OnAnimStateEnter; a state with no Enter case leaves the
			// transition pending.
			UpdateAnimState(_AnimStateNew, true, false, false);
		}
	}
	/// <summary>
	/// Per-frame driver called from Update.
	/// </summary>
	protected void UpdateAnimStateMachine()
	{
		UpdateAnimStateNew(true);
		// Runs Enter, Update and Exit of the current state. Enter and Exit do nothing unless a
		// change is pending. If Update switches state, that transition has already completed, so
		// the Exit call here also does nothing.
		UpdateAnimState(_AnimState, true, true, true);
		// Enters any transition still pending after Update, without a second Exit.
		UpdateAnimStateNew(false);
	}

	/// <summary>
	/// Maps each state to its handlers. The flags choose which of Enter, Update and Exit run, in
	/// that order; states without a case, such as idle, do nothing.
	/// </summary>
	private void UpdateAnimState(eAnimState animState, bool enter, bool update, bool exit)
	{
		switch(animState)
		{
		case eAnimState.nothing:
			{
				if(enter == true) Enter_nothing();
				if(update == true) Update_nothing();
				if(exit == true) Exit_nothing();
				break;
			}
		case eAnimState.drone_move:
			{
				if(enter == true) Enter_drone_move();
				if(update == true) Update_drone_move();
				if(exit == true) Exit_drone_move();
				break;
			}
		case eAnimState.drone_die:
			{
				if(enter == true) Enter_drone_die();
				if(update == true) Update_drone_die();
				if(exit == true) Exit_drone_die();
				break;
			}
		case eAnimState.drone_descend:
			{
				if(enter == true) Enter_drone_descend();
				if(update == true) Update_drone_descend();
				if(exit == true) Exit_drone_descend();
				break;
			}
		case eAnimState.drone_ascend:
			{
				if(enter == true) Enter_drone_ascend();
				if(update == true) Update_drone_ascend();
				if(exit == true) Exit_drone_ascend();
				break;
			}
		case eAnimState.eagle:
			{
				if(enter == true) Enter_eagle();
				if(update == true) Update_eagle();
				if(exit == true) Exit_eagle();
				break;
			}
		case eAnimState.cyclone:
			{
				if(enter == true) Enter_cyclone();
				if(update == true) Update_cyclone();
				if(exit == true) Exit_cyclone();
				break;
			}
		case eAnimState.meteor:
			{
				if(enter == true) Enter_meteor();
				if(update == true) Update_meteor();
				if(exit == true) Exit_meteor();
				break;
			}
		case eAnimState.shovel_warrior:
			{
				if(enter == true) Enter_shovel_warrior();
				if(update == true) Update_shovel_warrior();
				if(exit == true) Exit_shovel_warrior();
				break;
			}
		case eAnimState.fallen_arrows_born:
			{
				if(enter == true) Enter_fallen_arrows_born();
				if(update == true) Update_fallen_arrows_born();
				if(exit == true) Exit_fallen_arrows_born();
				break;
			}
		case eAnimState.lightning:
			{
				if(enter == true) Enter_lightning();
				if(update == true) Update_lightning();
				if(exit == true) Exit_lightning();
				break;
			}
		case eAnimState.ground_spike:
			{
				if(enter == true) Enter_ground_spike();
				if(update == true) Update_ground_spike();
				if(exit == true) Exit_ground_spike();
				break;
			}
		case eAnimState.supply_flare:
			{
				if(enter == true) Enter_supply_flare();
				if(update == true) Update_supply_flare();
				if(exit == true) Exit_supply_flare();
				break;
			}
		case eAnimState.badge_rain:
			{
				if(enter == true) Enter_badge_rain();
				if(update == true) Update_badge_rain();
				if(exit == true) Exit_badge_rain();
				break;
			}
		case eAnimState.snowstorm:
			{
				if(enter == true) Enter_snowstorm();
				if(update == true) Update_snowstorm();
				if(exit == true) Exit_snowstorm();
				break;
			}
		case eAnimState.army_tacked_robot_rocket_shadow:
			{
				if(enter == true) Enter_army_tacked_robot_rocket_shadow();
				if(update == true) Update_army_tacked_robot_rocket_shadow();
				if(exit == true) Exit_army_tacked_robot_rocket_shadow();
				break;
			}
		case eAnimState.bladearm_throw:
			{
				if(enter == true) Enter_bladearm_throw();
				if(update == true) Update_bladearm_throw();
				if(exit == true) Exit_bladearm_throw();
				break;
			}
		case eAnimState.bladearm_stop:
			{
				if(enter == true) Enter_bladearm_stop();
				if(update == true) Update_bladearm_stop();
				if(exit == true) Exit_bladearm_stop();
				break;
			}
		case eAnimState.bladearm_pull:
			{
				if(enter == true) Enter_bladearm_pull();
				if(update == true) Update_bladearm_pull();
				if(exit == true) Exit_bladearm_pull();
				break;
			}
		case eAnimState.boss_rocket_position_sign:
			{
				if(enter == true) Enter_boss_rocket_position_sign();
				if(update == true) Update_boss_rocket_position_sign();
				if(exit == true) Exit_boss_rocket_position_sign();
				break;
			}
		case eAnimState.landmine:
			{
				if(enter == true) Enter_landmine();
				if(update == true) Update_landmine();
				if(exit == true) Exit_landmine();
				break;
			}
		}
	}

	/// <summary>
	/// Commits a pending transition and returns true once. Enter handlers wrap their setup in it,
	/// so Enter calls without a pending change do nothing.
	/// </summary>
	protected bool OnAnimStateEnter()
	{
		if(_AnimState != _AnimStateNew)
		{
			_AnimStatePrev = _AnimState;
			_AnimState = _AnimStateNew;
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only while a different state is pending, so each Exit body runs once per real
	/// transition.
	/// </summary>
	protected bool OnAnimStateExit()
	{
		if(_AnimState != _AnimStateNew)
		{
			return true;
		}

		return false;
	}

	public void SetAnimStateInLateUpdate()
	{
		_AnimStateInLateUpdate = _AnimState;
	}

	public bool IsAnimStateChanging()
	{
		return (_AnimState != _AnimStateNew);
	}
	/// <summary>
	/// Lets animation-event handlers drop events that arrive after this frame's Update changed
	/// state. It reports a change only if the state differs from the LateUpdate snapshot and the
	/// animator's current clip has already advanced past time 0.
	/// </summary>
	public bool IsAnimStateChangedSinceLateUpdate()
	{
		if(_AnimStateInLateUpdate != _AnimState)
		{
			if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.0f)
			{
				Debug.Log("_AnimStateInLateUpdate != _AnimState in IsAnimStateChangedSinceLateUpdate()");
				return true;
			}
		}
		return false;
	}

	// STATES

	protected virtual void Enter_nothing()
	{
		// The nothing handlers only keep the enter/exit bookkeeping consistent.
		if(OnAnimStateEnter() == true)
		{
		}
	}

	protected virtual void Update_nothing()
	{
	}

	protected virtual void Exit_nothing()
	{
		if(OnAnimStateExit() == true)
		{
		}
	}

	// DRONE

	private Vector3 LastPosForMovement = new Vector3(Constants.GroundPosInvalid, Constants.GroundPosInvalid, Constants.GroundPosInvalid);

	/// <summary>
	/// Drone flow: Initialize enters descend, descend's clip end leads to move, move's clip end or
	/// getting stuck leads to ascend, and ascend's clip end leads to nothing, whose transition
	/// schedules destruction. Zero HP switches to die from any of these.
	/// </summary>
	protected virtual void Enter_drone_move()
	{
		if(OnAnimStateEnter() == true)
		{
			// The GroundPosInvalid sentinel keeps the first movement frame from counting as stuck.
			this.LastPosForMovement = new Vector3(Constants.GroundPosInvalid, Constants.GroundPosInvalid, Constants.GroundPosInvalid);

			SetUnstoppable(true);

			// Travel speed and animator speed both scale by Multiplier. With Multiplier 2 the
			// clip, and so the move, lasts half as long at twice the speed, covering the same
			// distance.
			_CurrentMoveSpeed = MoveSpeed * Multiplier;

			SetAnimatorSpeed(Multiplier);
			_Animator.Play(_Hash_move, 0, 0f);

			// Gravity is on only during move; descend and ascend turn it off.
			UseGravity(true);

			SetShadowVisible(true);

			// Get the ground pos
			CalculateGroundPos(this.transform.position);
			Shadow.transform.position = GroundPos;
		}
	}

	/// <summary>
	/// Each frame the shadow is placed under the drone, then the drone steps along its facing.
	/// </summary>
	protected virtual void Update_drone_move()
	{
		// Get the ground pos
		CalculateGroundPos(this.transform.position);
		Shadow.transform.position = GroundPos;

		// The drone moves only along x in its facing direction; since move_x is never 0, the
		// no-input branch in Update_drone_move_common is not reached from here.
		float move_x = GetFacingRight() ? 1 : -1;
		float move_z = 0.0f;
		Update_drone_move_common(move_x, move_z);

		// The end-of-clip test waits until the move clip is actually playing, so a previous clip's
		// normalizedTime cannot end the state.
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_move) return;

		// If no longer moving, then start idling
		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.drone_ascend);
		}
	}

	protected virtual void Exit_drone_move()
	{
		if(OnAnimStateExit() == true)
		{
			SetUnstoppable(false);

			SetAnimatorSpeed(1.0f);
			UseGravity(false);

			SetShadowVisible(false);
		}
	}

	/// <summary>
	/// Moves one frame along (horizMoving, vertMoving), steering around blocks and updating depth
	/// sorting and facing. It switches to ascend when there is no input or the position did not
	/// change since the previous call.
	/// </summary>
	protected void Update_drone_move_common(float horizMoving, float vertMoving)
	{
		// Reset movement
		if(Mathf.Abs(horizMoving) == 0.0f && Mathf.Abs(vertMoving) == 0.0f)
		{
			// Stop moving
			SetAnimState(eAnimState.drone_ascend);
			return;
		}

		// Figure out which direction we are trying to move and normalize it
		_CurrentMovementDirection.Set(horizMoving, 0.0f, vertMoving);
		// Step = normalized direction × speed × smoothDeltaTime; e.g. speed 3 and a 0.02 s frame
		// give 0.06 units.
		_CurrentMovementDirection = _CurrentMovementDirection.normalized * _CurrentMoveSpeed * Time.smoothDeltaTime;

		// Figure out our new desired direction
		_NextPlannedPos = this.transform.position + _CurrentMovementDirection;

		// Used to find a new good direction
		FoundGoodMovePosition = true;

		// Figure out where we will be and check for collision in that direction
		if(IsBlockOrHigh(this.transform.position, _NextPlannedPos, GroundUnit) == true)
		{
			FoundGoodMovePosition = false;

			// Try to find a left or right new pos we can use to move around the object
			bool check_left = true;
			Vector3 BaseDirection = _CurrentMovementDirection;
			// Tries the step rotated about y by +10, -10, +20, -20 … +50, -50 degrees, ten
			// candidates in all, and keeps the first one IsBlockOrHigh accepts; i grows only after
			// both signs are tried.
			for(int i = 10; i <= 50; )
			{
				_CurrentMovementDirection = Quaternion.Euler(0.0f, (check_left ? 1 : -1) * i, 0.0f) * BaseDirection;
				_NextPlannedPos = this.transform.position + _CurrentMovementDirection;
				
				// Figure out if we collide or not
				if(IsBlockOrHigh(this.transform.position, _NextPlannedPos, GroundUnit) == false)
				{
					FoundGoodMovePosition = true;
					break;
				}

				// Switch the direction we are going in
				check_left = !check_left;
				if(check_left) i += 10;
			}

			// This is in case of failure to find, stick to original direction, but still
			// go forward otherwise it is a stop and go movement
			if(FoundGoodMovePosition == false)
			{
				// With no free detour, the unrotated step is restored, because the loop left the
				// last rotation in _CurrentMovementDirection.
				_CurrentMovementDirection.Set(horizMoving, 0.0f, vertMoving);
				_CurrentMovementDirection = _CurrentMovementDirection.normalized * _CurrentMoveSpeed * Time.smoothDeltaTime;

				// When no detour is found, the drone keeps moving in its original direction this
				// frame.
				_NextPlannedPos = this.transform.position + _CurrentMovementDirection;
			}
		}

		// Update sorting order based on z pos
		if(Mathf.Abs(_NextPlannedPos.z - this.transform.position.z) > 0.0f)
		{
			// Sorting is recomputed only when the step changes z, which for the drone happens only
			// on a rotated detour.
			SetSortingOrder(_NextPlannedPos.z);
		}

		// Final value of next pos
		this.transform.position = _NextPlannedPos;

		// Flip animation
		if((horizMoving > 0.0f && !GetFacingRight()) ||
			(horizMoving < 0.0f && GetFacingRight()))
		{
			// Flips when the requested x direction disagrees with facing; for the drone, which
			// moves along its facing, this does not trigger.
			Flip();
		}

		// Stuck detection compares exact positions. If this frame ended where the last one did,
		// for example a zero step because MoveSpeed or Multiplier is 0, the drone ascends.
		if(this.LastPosForMovement == this.transform.position)
		{
			SetAnimState(eAnimState.drone_ascend);
		}
		else
		{
			this.LastPosForMovement = this.transform.position;
		}
	}

	// DIE

	private void Enter_drone_die()
	{
		// Dying cancels pending burst shots, plays the die clip at a random 0.8–1.0 speed and
		// starts the knocked camera animation.
		if(OnAnimStateEnter() == true)
		{
			// Stop creating projectiles
			CancelInvoke("CreateProjectileFromPrefab");

			// Use random speed for die
			SetAnimatorSpeed(Random.Range(0.8f, 1.0f));
			_Animator.Play(_Hash_die, 0, 0f);

			// Play effect
			PlayEffect("die", GetFacingRight(), true);

			// Do camera animation
			GameManager._Instance.DoCameraAnimation(
				this, CameraScript.eCameraAnimationPriority.knocked,
				"knocked",
				Vector3.zero
				);
			// Invoke counts scaled time, so multiplying by the current timeScale gives 3.5 real
			// seconds at that scale; at timeScale 0.5 this is 1.75 game seconds.
			GameManager._Instance.Invoke("ResetTimeScale", Time.timeScale * 3.5f);

			SetShadowVisible(true);

			// Get the ground pos
			CalculateGroundPos(this.transform.position);
			if(Shadow) Shadow.transform.position = GroundPos;

			// Destroy after a while
			DestroyEntity(5.0f);
			if(Shadow)
			{
				Shadow.FadeOut(0.5f);
			}
		}
	}

	protected virtual void Update_drone_die()
	{
	}

	/// <summary>
	/// Restores the animator speed randomized on Enter.
	/// </summary>
	protected virtual void Exit_drone_die()
	{
		if(OnAnimStateExit() == true)
		{
			SetAnimatorSpeed(1.0f);
		}
	}

	// DESCEND

	protected virtual void Enter_drone_descend()
	{
		// Descent keeps gravity off and the entity unstoppable, and fades the shadow in over 0.5
		// s. Leaving descent turns gravity back on for move.
		if(OnAnimStateEnter() == true)
		{
			SetUnstoppable(true);

			_Animator.Play(_Hash_descend, 0, 0f);

			UseGravity(false);

			SetShadowVisible(true);

			if(Shadow)
			{
				Shadow.FadeIn(0.5f, true);
			}

			// Get the ground pos
			CalculateGroundPos(this.transform.position);
			Shadow.transform.position = GroundPos;
		}
	}

	protected virtual void Update_drone_descend()
	{
		// Get the ground pos
		CalculateGroundPos(this.transform.position);
		Shadow.transform.position = GroundPos;

		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_descend) return;

		// The finished descend clip starts the move phase.
		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.drone_move);
		}
	}

	protected virtual void Exit_drone_descend()
	{
		if(OnAnimStateExit() == true)
		{
			SetUnstoppable(false);

			UseGravity(true);

			SetShadowVisible(false);
		}
	}

	// ASCEND

	protected virtual void Enter_drone_ascend()
	{
		// Entering ascend also cancels burst shots still scheduled by OnAttackDamage_drone.
		if(OnAnimStateEnter() == true)
		{
			// Stop creating projectiles
			CancelInvoke("CreateProjectileFromPrefab");

			SetUnstoppable(true);

			_Animator.Play(_Hash_ascend, 0, 0f);

			UseGravity(false);

			SetShadowVisible(true);

			if(Shadow)
			{
				Shadow.FadeOut(0.8f);
			}

			// Get the ground pos
			CalculateGroundPos(this.transform.position);
			Shadow.transform.position = GroundPos;
		}
	}

	protected virtual void Update_drone_ascend()
	{
		// Get the ground pos
		CalculateGroundPos(this.transform.position);
		Shadow.transform.position = GroundPos;

		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_ascend) return;

		// Moving to nothing runs Exit_drone_ascend, which schedules destruction with a 2.0 time.
		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.nothing);
		}
	}

	protected virtual void Exit_drone_ascend()
	{
		if(OnAnimStateExit() == true)
		{
			SetUnstoppable(false);
			UseGravity(false);

			// Destroy immediately
			DestroyEntity(2.0f);
		}
	}

	/// <summary>
	/// Fires a three-shot burst: one projectile now and two more 1/12 s and 1/6 s later. Invoke and
	/// CancelInvoke use the method name as a string, so renaming CreateProjectileFromPrefab breaks
	/// them.
	/// </summary>
	void OnAttackDamage_drone()
	{
		if(IsAnimStateChanging() == true) return;
		if(IsAnimStateChangedSinceLateUpdate() == true) return;

		PlayEffect("muzzle_fire", GetFacingRight(), true);
		SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "pistol", true, true);

		// Create first one
		CreateProjectileFromPrefab();

		// Add some delay and create two more in order to create 3 in total
		Invoke("CreateProjectileFromPrefab", 0.083333336f);
		Invoke("CreateProjectileFromPrefab", 0.16666667f);
	}

	// EAGLE

	private void Enter_eagle()
	{
		// Records the attack start time and x for DamageEnemies_eagle's back-hit test, and fades
		// the shadow in.
		if(OnAnimStateEnter() == true)
		{
			AttackStartTime = Time.time;
			AttackStartPosX = this.transform.position.x;

			SetUnstoppable(true);

			SetAnimatorSpeed(1.0f);
			_Animator.Play(_Hash_eagle, 0, 0f);

			UseGravity(false);

			SetShadowVisible(true);

			if(Shadow)
			{
				Shadow.FadeIn(0.5f, true);
			}

			// Get the ground pos
			CalculateGroundPos(this.transform.position);
			Shadow.transform.position = GroundPos;
		}
	}

	protected virtual void Update_eagle()
	{
		// Get the ground pos
		CalculateGroundPos(this.transform.position);
		Shadow.transform.position = GroundPos;

		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_eagle) return;

		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.nothing);
		}
	}

	/// <summary>
	/// Leaving eagle fades the shadow out over 0.8 s and schedules destruction.
	/// </summary>
	protected virtual void Exit_eagle()
	{
		if(OnAnimStateExit() == true)
		{
			AttackStartTime = 0.0f;

			if(Shadow)
			{
				Shadow.FadeOut(0.8f);
			}

			SetUnstoppable(false);
			UseGravity(false);

			// Destroy immediately
			DestroyEntity(2.0f);
		}
	}

	/// <summary>
	/// Animation event: a 60-point knock hit on enemies ahead within animationEvent.floatParameter
	/// units in x. The attack effect plays only if something was hit.
	/// </summary>
	private void OnAttackDamage_eagle(AnimationEvent animationEvent)
	{
		if(IsAnimStateChanging() == true) return;
		if(IsAnimStateChangedSinceLateUpdate() == true) return;

		// Every attack in this class shares this parameter field, so it is cleared before each
		// fill to drop values from the previous attack.
		_DoDamageParameters.Clear();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = 60;
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
		_DoDamageParameters.itemType = ItemEntity.eItemType.frag_grenade;

		bool attackHappened = DamageEnemies_eagle(animationEvent.floatParameter, false);

		if(attackHappened)
		{
			PlayEffect("attack", GetFacingRight(), true);
		}
	}

	// CYCLONE

	private void Enter_cyclone()
	{
		// Cyclone has no shadow handling, unlike the other airborne types.
		if(OnAnimStateEnter() == true)
		{
			AttackStartTime = Time.time;
			AttackStartPosX = this.transform.position.x;

			SetUnstoppable(true);

			SetAnimatorSpeed(1.0f);
			_Animator.Play(_Hash_cyclone, 0, 0f);

			UseGravity(false);
		}
	}

	protected virtual void Update_cyclone()
	{
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_cyclone) return;

		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.nothing);
		}
	}

	protected virtual void Exit_cyclone()
	{
		if(OnAnimStateExit() == true)
		{
			AttackStartTime = 0.0f;

			SetUnstoppable(false);
			UseGravity(false);

			// Destroy immediately
			DestroyEntity(2.0f);
		}
	}

	/// <summary>
	/// Animation event: launches one projectile from the _projectile node with force 0.1–1.5 ×
	/// ProjectileForce and a random -90 to 90 fifth argument. It then damages enemies within 2
	/// units of a point beside the cyclone.
	/// </summary>
	private void OnAttackDamage_cyclone(AnimationEvent animationEvent)
	{
		if(IsAnimStateChanging() == true) return;
		if(IsAnimStateChangedSinceLateUpdate() == true) return;

		CreateProjectile(GetNodeTransform("_projectile"), Vector3.zero, ProjectilePrefab,
			Random.Range(0.1f * ProjectileForce, 1.5f * ProjectileForce),
			Random.Range(-90.0f, 90.0f), true);

		// Sfx
		SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "acid", true, true);

		float attackDistance = 2.0f;

		Vector3 vMyPosition = this.transform.position;

		// Offset of 0.3 × 2 = 0.6 units on both x and z.
		float _Distance = 0.3f * attackDistance;

		// Calculate attack position
		switch(animationEvent.intParameter % 4)
		{
		// intParameter % 4 picks a corner: 1 front and +z, 2 front and -z, 3 back and -z, 0 back
		// and +z, with front following facing. Facing right at (5, y, 0), parameter 1 gives (5.6,
		// y, 0.6). A negative parameter gives a negative remainder, matches no case and keeps the
		// own position.
		case 1:
			vMyPosition.Set(vMyPosition.x + (GetFacingRight() ? 1.0f : -1.0f) * _Distance,
				vMyPosition.y, vMyPosition.z + _Distance);
			break;
		case 2:
			vMyPosition.Set(vMyPosition.x + (GetFacingRight() ? 1.0f : -1.0f) * _Distance,
				vMyPosition.y, vMyPosition.z - _Distance);
			break;
		case 3:
			vMyPosition.Set(vMyPosition.x - (GetFacingRight() ? 1.0f : -1.0f) * _Distance,
				vMyPosition.y, vMyPosition.z - _Distance);
			break;
		case 0:
			vMyPosition.Set(vMyPosition.x - (GetFacingRight() ? 1.0f : -1.0f) * _Distance,
				vMyPosition.y, vMyPosition.z + _Distance);
			break;
		}

		_DoDamageParameters.Clear();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = 30;
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
		_DoDamageParameters.itemType = ItemEntity.eItemType.frag_grenade;

		// Adds an acid DOT of 2 every 1 s for 5 s; SpecialEntity.DoDamage zeroes the acid part
		// when the target is another special entity.
		_DoDamageParameters.damage2.DOT = true;
		_DoDamageParameters.damage2.DOTFullSec = 5.0f;
		_DoDamageParameters.damage2.DOTPeriodSec = 1.0f;
		_DoDamageParameters.damage2.Damage = 2;
		_DoDamageParameters.damage2.DamageType = DamageableEntity.eDamageType.acid;

		DamageableEntity entityHit;

		// Scans every damageable entity in the map, skipping itself, teammates and entities that
		// refuse damage from this one.
		for(int i = 0; i < MapData.GetDamageableEntities().Count; ++i)
		{
			// Safeguard
			entityHit = MapData.GetDamageableEntities()[i];
			if(entityHit == this) continue;

			// We can't damage people we are in the same team with
			if(AreWeInSameTeam(entityHit))
			{
				continue;
			}

			// Check if we can damage the enemy
			if(!entityHit.IsDamageable(this))
			{
				continue;
			}

			// Ignore targets too far away vertically
			if(Mathf.Abs(entityHit.transform.position.y - vMyPosition.y) >= 0.7f * attackDistance)
			{
				// Reached when the height gap is 1.4 (0.7 × 2) units or more.
				continue;
			}

			// Figure out distance xz
			Vector3 entityPosXZ = new Vector3(entityHit.GetNearestX(this.transform.position.x),
				entityHit.transform.position.y,
				entityHit.transform.position.z);
			// Uses the target's nearest x toward this entity rather than its pivot, and includes
			// the y gap; a hit needs a squared distance under 4, i.e. under 2 units.
			float sqrDist = (entityPosXZ - vMyPosition).sqrMagnitude;

			// Check for range
			if(sqrDist < (attackDistance * attackDistance))
			{
				// Counts as from behind when the target faces away: at or right of this entity
				// while facing right, or left of it while facing left.
				bool attackedFromBack = false;

				float posDiff = (entityHit.transform.position.x - this.transform.position.x);

				if(0.0f <= posDiff)
				{
					if(entityHit.GetFacingRight() == true)
					{
						attackedFromBack = true;
					}
				}
				else
				{
					if(entityHit.GetFacingRight() == false)
					{
						attackedFromBack = true;
					}
				}

				entityHit.DoDamage(_DoDamageParameters, attackedFromBack);

				AttackStartTime = 0.0f;
			}
		}
	}

	// METEOR

	private void Enter_meteor()
	{
		// Plays the energy effect and fades the shadow in while the fall clip runs; the projectile
		// is created only on exit.
		if(OnAnimStateEnter() == true)
		{
			AttackStartTime = Time.time;
			AttackStartPosX = this.transform.position.x;

			SetUnstoppable(true);

			SetAnimatorSpeed(1.0f);
			_Animator.Play(_Hash_meteor, 0, 0f);

			// Play meteor effect
			PlayEffect("meteor_energy", GetFacingRight(), true);

			UseGravity(false);

			SetShadowVisible(true);

			if(Shadow)
			{
				Shadow.FadeIn(0.5f, true);
			}

			// Get the ground pos
			CalculateGroundPos(this.transform.position);
			Shadow.transform.position = GroundPos;
		}
	}

	protected virtual void Update_meteor()
	{
		// Get the ground pos
		CalculateGroundPos(this.transform.position);
		Shadow.transform.position = GroundPos;

		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_meteor) return;

		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.nothing);
		}
	}

	/// <summary>
	/// On exit, the meteor hides, schedules destruction and spawns its projectile from the
	/// _projectile node; CreateProjectileFromPrefab returns early without a prefab.
	/// </summary>
	protected virtual void Exit_meteor()
	{
		if(OnAnimStateExit() == true)
		{
			AttackStartTime = 0.0f;

			// Hide immediately
			SetVisible(false);

			SetShadowVisible(false);

			SetUnstoppable(false);
			UseGravity(false);

			// Destroy immediately
			DestroyEntity(2.0f);

			// Meteor will appear after the fall animation
			CreateProjectileFromPrefab();
		}
	}

	// SHOVEL WARRIOR

	private void Enter_shovel_warrior()
	{
		// Records the attack start time and x for the back-hit test in
		// DamageEnemies_shovel_warrior.
		if(OnAnimStateEnter() == true)
		{
			AttackStartTime = Time.time;
			AttackStartPosX = this.transform.position.x;

			SetUnstoppable(true);

			SetAnimatorSpeed(1.0f);
			_Animator.Play(_Hash_shovel_warrior, 0, 0f);

			UseGravity(false);
		}
	}

	protected virtual void Update_shovel_warrior()
	{
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_shovel_warrior) return;

		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.nothing);
		}
	}

	/// <summary>
	/// Destruction gets a 0.5 time, shorter than the 2.0 used by the airborne types.
	/// </summary>
	protected virtual void Exit_shovel_warrior()
	{
		if(OnAnimStateExit() == true)
		{
			AttackStartTime = 0.0f;

			SetUnstoppable(false);
			UseGravity(false);

			// Destroy immediately
			DestroyEntity(0.5f);
		}
	}

	/// <summary>
	/// Animation event: starts the shovel_warrior_figure camera animation on every event, then hits
	/// enemies within floatParameter in x. intParameter 1 sets 40 damage and 2 sets 100, both with
	/// knock; other values keep damage1 as Clear left it.
	/// </summary>
	private void OnAttackDamage_shovel_warrior(AnimationEvent animationEvent)
	{
		if(IsAnimStateChanging() == true) return;
		if(IsAnimStateChangedSinceLateUpdate() == true) return;

		// After the anim ended, apply camera
		GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.spell,
			"shovel_warrior_figure", Vector3.zero);

		_DoDamageParameters.Clear();

		_DoDamageParameters.entityWhoAttack = this;

		switch(animationEvent.intParameter)
		{
		case 1:
			{
				_DoDamageParameters.damage1.Damage = 40;
				_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
				_DoDamageParameters.itemType = ItemEntity.eItemType.melee_2handed;
				break;
			}
		case 2:
			{
				_DoDamageParameters.damage1.Damage = 100;
				_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
				_DoDamageParameters.itemType = ItemEntity.eItemType.melee_2handed;
				break;
			}	
		}

		bool attackHappened = DamageEnemies_shovel_warrior(animationEvent.floatParameter, false);

		if(attackHappened)
		{
			PlayEffect("attack", GetFacingRight(), true);
		}
	}

	// FALLEN ARROWS BORN

	private void Enter_fallen_arrows_born()
	{
		// Nothing happens during the clip; every arrow is fired in Exit.
		if(OnAnimStateEnter() == true)
		{
			_Animator.Play(_Hash_default, 0, 0f);

			UseGravity(false);
		}
	}

	protected virtual void Update_fallen_arrows_born()
	{
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_default) return;

		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.nothing);
		}
	}

	/// <summary>
	/// Fires one projectile from each of the nodes _projectile_1 to _projectile_48 with 0.7–1.3 ×
	/// ProjectileForce, so the model needs all 48 nodes.
	/// </summary>
	protected virtual void Exit_fallen_arrows_born()
	{
		if(OnAnimStateExit() == true)
		{
			// Sfx
			SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "fallen_arrows", true, true);

			// Create all the arrows and release them
			for(int i = 1; i <= 48; ++i)
			{
				CreateProjectile(GetNodeTransform("_projectile_" + i), Vector3.zero, ProjectilePrefab,
					Random.Range(0.7f, 1.3f) * ProjectileForce, 0.0f);
			}

			// Instantly hide the entity but let the arrows live a little longer
			SetVisible(false);
			SetShadowVisible(false);

			DestroyEntity(1.0f);
		}
	}

	// LIGHTNING

	private void Enter_lightning()
	{
		if(OnAnimStateEnter() == true)
		{
			AttackStartTime = Time.time;
			AttackStartPosX = this.transform.position.x;

			SetUnstoppable(true);

			SetAnimatorSpeed(1.0f);
			_Animator.Play(_Hash_lightning, 0, 0f);

			UseGravity(false);
		}
	}

	protected virtual void Update_lightning()
	{
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_lightning) return;

		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.nothing);
		}
	}

	protected virtual void Exit_lightning()
	{
		if(OnAnimStateExit() == true)
		{
			AttackStartTime = 0.0f;

			SetUnstoppable(false);
			UseGravity(false);

			// Destroy immediately
			DestroyEntity(2.0f);
		}
	}

	/// <summary>
	/// Animation event: a spherical hit. intParameter 99 strikes at the entity's own position with
	/// radius 1.8; any other value strikes an offset point with radius 2.2.
	/// </summary>
	private void OnAttackDamage_lightning(AnimationEvent animationEvent)
	{
		if(IsAnimStateChanging() == true) return;
		if(IsAnimStateChangedSinceLateUpdate() == true) return;

		// Sfx
		SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.character, "electricity", true, true);

		float attackDistance = 1.8f;

		Vector3 vMyPosition = this.transform.position;

		// Calculate attack position

		float _SourceDistance = 2.0f;
		float _SideDistance = 1.0f;

		if(animationEvent.intParameter != 99) {

			attackDistance = 2.2f;

			// The offset is 2 units on x and 1 on z: 1 back and +z, 2 front and -z, 3 back and -z,
			// 0 front and +z. Facing left at (0, y, 0), parameter 2 gives (-2, y, -1). A negative
			// parameter matches no case and strikes at the own position with the 2.2 radius.
			switch(animationEvent.intParameter % 4)
			{
			case 1:
				vMyPosition.Set(vMyPosition.x - (GetFacingRight() ? 1.0f : -1.0f) * _SourceDistance,
					vMyPosition.y, vMyPosition.z + _SideDistance);
				break;
			case 2:
				vMyPosition.Set(vMyPosition.x + (GetFacingRight() ? 1.0f : -1.0f) * _SourceDistance,
					vMyPosition.y, vMyPosition.z - _SideDistance);
				break;
			case 3:
				vMyPosition.Set(vMyPosition.x - (GetFacingRight() ? 1.0f : -1.0f) * _SourceDistance,
					vMyPosition.y, vMyPosition.z - _SideDistance);
				break;
			case 0:
				vMyPosition.Set(vMyPosition.x + (GetFacingRight() ? 1.0f : -1.0f) * _SourceDistance,
					vMyPosition.y, vMyPosition.z + _SideDistance);
				break;
			}
		}
			
		_DoDamageParameters.Clear();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = 30;
		_DoDamageParameters.damage1.DamageType = eDamageType.electricity;
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
		_DoDamageParameters.itemType = ItemEntity.eItemType.frag_grenade;

		// Adds an electricity DOT of 5 every 0.4 s for 4 s. SpecialEntity.DoDamage zeroes
		// electricity, so another special entity struck here takes none of it.
		_DoDamageParameters.damage2.DOT = true;
		_DoDamageParameters.damage2.DOTFullSec = 4.0f;
		_DoDamageParameters.damage2.DOTPeriodSec = 0.4f;
		_DoDamageParameters.damage2.Damage = 5;
		_DoDamageParameters.damage2.DamageType = DamageableEntity.eDamageType.electricity;

		DamageableEntity entityHit;

		for(int i = 0; i < MapData.GetDamageableEntities().Count; ++i)
		{
			// Safeguard
			entityHit = MapData.GetDamageableEntities()[i];
			if(entityHit == this) continue;

			// We can't damage people we are in the same team with
			if(AreWeInSameTeam(entityHit))
			{
				continue;
			}

			// Check if we can damage the enemy
			if(!entityHit.IsDamageable(this))
			{
				continue;
			}

			// Ignore targets too far away vertically
			if(Mathf.Abs(entityHit.transform.position.y - vMyPosition.y) >= 5.0f)
			{
				// Reached when the height gap is 5 units or more, much looser than the cyclone's
				// 1.4.
				continue;
			}

			// Figure out distance xz
			Vector3 entityPosXZ = new Vector3(entityHit.GetNearestX(this.transform.position.x),
				entityHit.transform.position.y,
				entityHit.transform.position.z);
			float sqrDist = (entityPosXZ - vMyPosition).sqrMagnitude;

			// Check for range
			if(sqrDist < (attackDistance * attackDistance))
			{
				bool attackedFromBack = false;

				float posDiff = (entityHit.transform.position.x - this.transform.position.x);

				if(0.0f <= posDiff)
				{
					if(entityHit.GetFacingRight() == true)
					{
						attackedFromBack = true;
					}
				}
				else
				{
					if(entityHit.GetFacingRight() == false)
					{
						attackedFromBack = true;
					}
				}

				entityHit.DoDamage(_DoDamageParameters, attackedFromBack);

				AttackStartTime = 0.0f;
			}
		}
	}

	// GROUND SPIKE

	private void Enter_ground_spike()
	{
		if(OnAnimStateEnter() == true)
		{
			AttackStartTime = Time.time;
			AttackStartPosX = this.transform.position.x;

			SetUnstoppable(true);

			SetAnimatorSpeed(1.0f);
			_Animator.Play(_Hash_default, 0, 0f);

			UseGravity(false);
		}
	}

	protected virtual void Update_ground_spike()
	{
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_default) return;

		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.nothing);
		}
	}

	protected virtual void Exit_ground_spike()
	{
		if(OnAnimStateExit() == true)
		{
			AttackStartTime = 0.0f;

			SetUnstoppable(false);
			UseGravity(false);

			// Destroy immediately
			DestroyEntity(2.0f);
		}
	}

	/// <summary>
	/// Animation event: hits enemies within 0.5 units of the spike with a trap hit scaled from the
	/// unarmed damage statistic, plus a bleed DOT of 2 every 0.5 s for 5 s.
	/// </summary>
	private void OnAttackDamage_ground_spike(AnimationEvent animationEvent)
	{
		if(IsAnimStateChanging() == true) return;
		if(IsAnimStateChangedSinceLateUpdate() == true) return;

		float attackDistance = 0.5f;

		Vector3 vMyPosition = this.transform.position;

		_DoDamageParameters.Clear();

		_DoDamageParameters.entityWhoAttack = this;
		// The base amount of three times _UnarmedBaseDamage goes through
		// GetModifiedPrimaryStatistic for unarmed_damage.
		_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage,
			3.0f * _UnarmedBaseDamage);
		_DoDamageParameters.damage1.DamageType = DamageableEntity.eDamageType.normal;
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.trap_hit;
		_DoDamageParameters.itemType = ItemEntity.eItemType.spell_trap_item;

		_DoDamageParameters.damage2.Damage = 2;
		_DoDamageParameters.damage2.DamageType = DamageableEntity.eDamageType.bleed;
		_DoDamageParameters.damage2.DOT = true;
		_DoDamageParameters.damage2.DOTFullSec = 5.0f;
		_DoDamageParameters.damage2.DOTPeriodSec = 0.5f;

		DamageableEntity entityHit;

		for(int i = 0; i < MapData.GetDamageableEntities().Count; ++i)
		{
			// Safeguard
			entityHit = MapData.GetDamageableEntities()[i];
			if(entityHit == this) continue;

			// We can't damage people we are in the same team with
			if(AreWeInSameTeam(entityHit))
			{
				continue;
			}

			// Check if we can damage the enemy
			if(!entityHit.IsDamageable(this))
			{
				continue;
			}

			// Ignore targets too far away vertically
			if(Mathf.Abs(entityHit.transform.position.y - vMyPosition.y) >= 5.0f)
			{
				continue;
			}

			// Figure out distance xz
			Vector3 entityPosXZ = new Vector3(entityHit.GetNearestX(this.transform.position.x),
				entityHit.transform.position.y,
				entityHit.transform.position.z);
			// This 3D distance includes the height gap, so any target more than 0.5 units above or
			// below is already out of range, whatever the 5-unit filter allows.
			float sqrDist = (entityPosXZ - vMyPosition).sqrMagnitude;

			// Check for range
			if(sqrDist < (attackDistance * attackDistance))
			{
				bool attackedFromBack = false;

				float posDiff = (entityHit.transform.position.x - this.transform.position.x);

				if(0.0f <= posDiff)
				{
					if(entityHit.GetFacingRight() == true)
					{
						attackedFromBack = true;
					}
				}
				else
				{
					if(entityHit.GetFacingRight() == false)
					{
						attackedFromBack = true;
					}
				}

				entityHit.DoDamage(_DoDamageParameters, attackedFromBack);

				AttackStartTime = 0.0f;
			}
		}
	}

	// SUPPLY FLARE

	private void Enter_supply_flare()
	{
		// The looping smoke sound plays until Exit stops it by the same name.
		if(OnAnimStateEnter() == true)
		{
			_Animator.Play(_Hash_default, 0, 0f);

			// Sfx
			SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "loop_smoke", true, true);
		}
	}

	protected virtual void Update_supply_flare()
	{
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_default) return;

		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.nothing);
		}
	}

	/// <summary>
	/// When the clip ends, the smoke stops and ProjectilePrefab is spawned as a crate
	/// EntityCreateYFromGround above the flare, then initialized and set to fall. The prefab must
	/// carry a SmashableEntity component.
	/// </summary>
	protected virtual void Exit_supply_flare()
	{
		if(OnAnimStateExit() == true)
		{
			// Stop sfx
			SoundManager._Instance.StopSfx(this.gameObject, "loop_smoke", true);

			// Create supply crate
			Vector3 position = this.transform.position;
			position.y += Constants.EntityCreateYFromGround;

			GameObject _SpawnObject = GameManager._Instance.CreateGameObject(ProjectilePrefab,
				position, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);

			SmashableEntity smashable = _SpawnObject.GetComponent<SmashableEntity>();
			smashable.Initialize();
			smashable.SetAnimState(SmashableEntity.eAnimState.fall);

			// Destroy immediately
			DestroyEntity(3.0f);
		}
	}

	// BADGE RAIN

	private void Enter_badge_rain()
	{
		if(OnAnimStateEnter() == true)
		{
			_Animator.Play(_Hash_default, 0, 0f);

			UseGravity(false);
		}
	}

	protected virtual void Update_badge_rain()
	{
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_default) return;

		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.nothing);
		}
	}

	protected virtual void Exit_badge_rain()
	{
		if(OnAnimStateExit() == true)
		{
			// Hide immediately
			SetVisible(false);

			SetShadowVisible(false);

			// Destroy after a while
			DestroyEntity(1.0f);
		}
	}

	/// <summary>
	/// Animation event: plays a sound and launches one projectile from node
	/// _projectile_&lt;intParameter&gt; with 0.1–3 × ProjectileForce; parameter 7 uses
	/// _projectile_7.
	/// </summary>
	void OnBadgeRainDrop(AnimationEvent animationEvent)
	{
		if(IsAnimStateChanging() == true) return;
		if(IsAnimStateChangedSinceLateUpdate() == true) return;

		// Sfx
		SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other, "item_buy", true, true);

		// Create projectile
		CreateProjectile(GetNodeTransform("_projectile_" + animationEvent.intParameter),
			Vector3.zero, ProjectilePrefab,
			Random.Range(0.1f, 3.0f) * ProjectileForce, 0.0f);
	}

	// SNOWSTORM

	private void Enter_snowstorm()
	{
		if(OnAnimStateEnter() == true)
		{
			_Animator.Play(_Hash_default, 0, 0f);

			UseGravity(false);
		}
	}

	protected virtual void Update_snowstorm()
	{
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_default) return;

		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.nothing);
		}
	}

	protected virtual void Exit_snowstorm()
	{
		if(OnAnimStateExit() == true)
		{
			// Hide immediately
			SetVisible(false);

			SetShadowVisible(false);

			// Destroy after a while
			DestroyEntity(1.0f);
		}
	}

	/// <summary>
	/// Animation event: hits enemies in a spherical shell around the entity, with radii chosen by
	/// intParameter % 6; e.g. 9 % 6 = 3 hits from 2.4 to 3.0 units. A negative parameter matches no
	/// case and uses 0 to 6.
	/// </summary>
	private void OnAttackDamage_snowstorm(AnimationEvent animationEvent)
	{
		if(IsAnimStateChanging() == true) return;
		if(IsAnimStateChangedSinceLateUpdate() == true) return;

		float attackDistanceMin = 0.0f;
		float attackDistanceMax = 6.0f;

		switch(animationEvent.intParameter % 6)
		{
		case 1:
			attackDistanceMin = 1.4f;
			attackDistanceMax = 2.1f;
			break;
		case 2:
			attackDistanceMin = 0.5f;
			attackDistanceMax = 1.1f;
			break;
		case 3:
			attackDistanceMin = 2.4f;
			attackDistanceMax = 3.0f;
			break;
		case 4:
			attackDistanceMin = 0.0f;
			attackDistanceMax = 0.6f;
			break;
		case 5:
			attackDistanceMin = 1.9f;
			attackDistanceMax = 2.6f;
			break;
		case 0:
			attackDistanceMin = 0.9f;
			attackDistanceMax = 1.6f;
			break;
		}

		_DoDamageParameters.Clear();

		_DoDamageParameters.entityWhoAttack = this;
		_DoDamageParameters.damage1.Damage = 1;
		_DoDamageParameters.damage1.DamageType = DamageableEntity.eDamageType.ice;
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.hit;
		_DoDamageParameters.itemType = ItemEntity.eItemType.spell_item;

		// Adds an ice DOT of 1 every 2 s for 7 s; DoDamage zeroes both ice parts on another
		// special entity.
		_DoDamageParameters.damage2.DOT = true;
		_DoDamageParameters.damage2.DOTFullSec = 7.0f;
		_DoDamageParameters.damage2.DOTPeriodSec = 2.0f;
		_DoDamageParameters.damage2.Damage = 1;
		_DoDamageParameters.damage2.DamageType = DamageableEntity.eDamageType.ice;

		DamageableEntity entityHit;

		for(int i = 0; i < MapData.GetDamageableEntities().Count; ++i)
		{
			// Safeguard
			entityHit = MapData.GetDamageableEntities()[i];
			if(entityHit == this) continue;

			// We can't damage people we are in the same team with
			if(AreWeInSameTeam(entityHit))
			{
				continue;
			}

			// Check if we can damage the enemy
			if(!entityHit.IsDamageable(this))
			{
				continue;
			}

			// Ignore targets too far away vertically
			if(Mathf.Abs(entityHit.transform.position.y - this.transform.position.y) >= 3.0f)
			{
				continue;
			}

			// Figure out distance xz
			Vector3 entityPosXZ = new Vector3(
				entityHit.GetNearestX(this.transform.position.x),
				entityHit.transform.position.y,
				entityHit.transform.position.z);
			// Measured from the entity itself, unlike cyclone and lightning, and both radius
			// bounds below are inclusive.
			float sqrDist = (entityPosXZ - this.transform.position).sqrMagnitude;

			// Check for range
			if(sqrDist <= (attackDistanceMax * attackDistanceMax) &&
				sqrDist >= (attackDistanceMin * attackDistanceMin))
			{
				// Snowstorm hits never count as from behind.
				bool attackedFromBack = false;

				entityHit.DoDamage(_DoDamageParameters, attackedFromBack);

				AttackStartTime = 0.0f;
			}
		}
	}

	// ARMY TACKED ROBOT ROCKET SHADOW

	private void Enter_army_tacked_robot_rocket_shadow()
	{
		// A fixed sorting order of 20 replaces z-based sorting while the state lasts.
		if(OnAnimStateEnter() == true)
		{
			_Animator.Play(_Hash_default, 0, 0f);

			UseGravity(false);

			SetSortingOrderByInt(20);
		}
	}

	protected virtual void Update_army_tacked_robot_rocket_shadow()
	{
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_default) return;

		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.nothing);
		}
	}

	protected virtual void Exit_army_tacked_robot_rocket_shadow()
	{
		if(OnAnimStateExit() == true)
		{
			// Hide immediately
			SetVisible(false);

			SetShadowVisible(false);

			// Destroy after a while
			DestroyEntity(0.1f);
		}
	}

	/// <summary>
	/// Animation event: launches one projectile from node _projectile_&lt;intParameter&gt; with the
	/// full ProjectileForce.
	/// </summary>
	void OnEliteArmyTackedRobotRocket(AnimationEvent animationEvent)
	{
		if(IsAnimStateChanging() == true) return;
		if(IsAnimStateChangedSinceLateUpdate() == true) return;

		// Create projectile
		CreateProjectile(GetNodeTransform("_projectile_" + animationEvent.intParameter),
			Vector3.zero, ProjectilePrefab,
			ProjectileForce, 0.0f);
	}

	// BLADEARM THROW

	protected void Enter_bladearm_throw()
	{
		// Throw also takes the current position as the first grab reference.
		if(OnAnimStateEnter() == true)
		{
			AttackStartTime = Time.time;
			// The start x sits one unit behind the facing side: facing right at x = 4 gives 3.
			AttackStartPosX = this.transform.position.x + (GetFacingRight() ? -1.0f : 1.0f);

			BladearmGrabPos = this.transform.position;

			_Animator.Play(_Hash_bladearm_throw, 0, 0f);
		}
	}

	/// <summary>
	/// Ends the throw when its clip finishes. It also tests for a grab each time the entity has
	/// moved more than 0.2 units in x/z (0.2² = 0.04) since the last test.
	/// </summary>
	protected void Update_bladearm_throw()
	{
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_bladearm_throw) return;

		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			// Reset just in case
			SetAnimState(eAnimState.bladearm_stop);
		}

		DiffVector2.x = BladearmGrabPos.x - this.transform.position.x;
		DiffVector2.y = BladearmGrabPos.z - this.transform.position.z;

		if(DiffVector2.sqrMagnitude > 0.04f)
		{
			BladearmGrabPos = this.transform.position;
			DoBladeArmGrab();
		}
	}

	/// <summary>
	/// A grabbed player is kept when throw hands over to stop or pull; any other exit returns it to
	/// idle and drops the reference.
	/// </summary>
	protected void Exit_bladearm_throw()
	{
		if(OnAnimStateExit() == true)
		{
			AttackStartTime = 0.0f;

			if(BladearmGrabbedEntity &&
				_AnimStateNew != eAnimState.bladearm_pull &&
				_AnimStateNew != eAnimState.bladearm_stop)
			{
				if(BladearmGrabbedEntity is CharacterEntity)
				{
					(BladearmGrabbedEntity as CharacterEntity).SetAnimState(CharacterEntity.eAnimState.idle);
				}
				BladearmGrabbedEntity = null;
			}
		}
	}

	/// <summary>
	/// Grabs at most one player: the first that passes every filter and stands 0 to 0.9 units in
	/// front in x, within the z interaction distance, and less than 1 unit away in y. The grab
	/// damages the player, sets bladearm_grabbed, snaps the player to this entity and switches to
	/// stop.
	/// </summary>
	private void DoBladeArmGrab()
	{
		foreach(PlayerEntity player in MapData._Players)
		{
			// We can't damage people we are in the same team with
			if(AreWeInSameTeam(player))
			{
				continue;
			}

			// Check if we can damage the enemy
			if(player.IsDamageable(this) == false)
			{
				continue;
			}

			// Players that are mid-transition, airborne, bear-trapped, under an ice DOT or
			// unstoppable are skipped.
			if(player.IsAnimStateChanging() == true)
			{
				continue;
			}

			if(player.IsMidAir() == true)
			{
				continue;
			}

			if(player.HasBuff(eBuffType.bear_trapped))
			{
				continue;
			}

			if(player.HasDOT(eDamageType.ice))
			{
				continue;
			}

			if(player.IsUnstoppable() == true)
			{
				continue;
			}

			bool targetFound = false;
			Vector3 vMyPosition = this.transform.position;

			bool attackedFromBack = false;

			if((Mathf.Abs(player.transform.position.z - vMyPosition.z) <
				Constants._EntityInteractionDistanceZ))
			{
				if((Mathf.Abs(player.transform.position.y - vMyPosition.y) <
					1.0f))
				{
					// Taking the blade to pull charaters

					if(GetFacingRight())
					{
						// Both bounds are strict. With the blade arm at x = 2 facing right, a
						// player at 2.5 gives 0.5 and is caught, but one at 2.9 is not.
						float play_posx = player.transform.position.x - vMyPosition.x;

						if(0.0f < play_posx && play_posx < 0.9f)
						{
							targetFound = true;
							// From behind when the player faces the same way as the blade arm.
							if(player.GetFacingRight())
							{
								attackedFromBack = true;
							}
						}
					}
					else
					{
						float play_negx = vMyPosition.x - player.transform.position.x;

						if(0.0f < play_negx && play_negx < 0.9f)
						{
							targetFound = true;
							if(!player.GetFacingRight())
							{
								attackedFromBack = true;
							}
						}
					}
				}
			}

			if(targetFound == true)
			{
				// Setup dodamage parameters
				_DoDamageParameters.Clear();

				_DoDamageParameters.entityWhoAttack = this;
				_DoDamageParameters.itemType = ItemEntity.eItemType.sword;
				_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.hit;

				// A bleed hit of three times the modified unarmed base damage, plus a bleed DOT of
				// 2 every 0.5 s for 5 s.
				_DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(
					Entity.ePrimaryStatistic.unarmed_damage, 3.0f * _UnarmedBaseDamage);
				_DoDamageParameters.damage1.DamageType = DamageableEntity.eDamageType.bleed;

				_DoDamageParameters.damage2.Damage = 2;
				_DoDamageParameters.damage2.DamageType = DamageableEntity.eDamageType.bleed;
				_DoDamageParameters.damage2.DOT = true;
				_DoDamageParameters.damage2.DOTFullSec = 5.0f;
				_DoDamageParameters.damage2.DOTPeriodSec = 0.5f;

				// Attack
				player.DoDamage(_DoDamageParameters, attackedFromBack);

				// Grab
				player.SetAnimState(CharacterEntity.eAnimState.bladearm_grabbed);

				// The -0.02 z offset matches the one Update_bladearm_pull keeps while dragging.
				player.MatchTargetEntity(this, new Vector3(0.0f, 0.0f, -0.02f), 0.1f, true, true, true);

				BladearmGrabbedEntity = player;
				// Stores the throw progress so pull can start at the mirrored time.
				BladearmGrabbedAnimNormalizedTime = _Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;

				// Switching to stop runs Exit_bladearm_throw, which keeps the grab because the
				// target is stop.
				SetAnimState(eAnimState.bladearm_stop);

				// Stop immediately
				return;
			}
		}
	}

	// BLADEARM STOP

	protected void Enter_bladearm_stop()
	{
		// Stop has no end condition of its own; it lasts until SetAnimState is called.
		if(OnAnimStateEnter() == true)
		{
			_Animator.Play(_Hash_bladearm_stop, 0, 0f);
		}
	}

	protected void Update_bladearm_stop()
	{
	}

	/// <summary>
	/// Leaving stop for anything but pull releases the grabbed player to idle.
	/// </summary>
	protected void Exit_bladearm_stop()
	{
		if(OnAnimStateExit() == true)
		{
			if(BladearmGrabbedEntity &&
				_AnimStateNew != eAnimState.bladearm_pull)
			{
				if(BladearmGrabbedEntity is CharacterEntity)
				{
					(BladearmGrabbedEntity as CharacterEntity).SetAnimState(CharacterEntity.eAnimState.idle);
				}
				BladearmGrabbedEntity = null;
			}
		}
	}

	// BLADEARM PULL

	protected void Enter_bladearm_pull()
	{
		// With a grab, the pull clip starts at 1 minus the throw progress: a grab at 0.3 starts
		// pull at 0.7. Without a grab, it starts at 0.
		if(OnAnimStateEnter() == true)
		{
			// Play backwards
			_Animator.Play(_Hash_bladearm_pull, 0, BladearmGrabbedEntity ? (1.0f - BladearmGrabbedAnimNormalizedTime) : 0.0f);
		}
	}

	/// <summary>
	/// Each frame the grabbed entity is placed at this entity's position, 0.02 units back in z.
	/// </summary>
	protected void Update_bladearm_pull()
	{
		if(BladearmGrabbedEntity)
		{
			_NextPlannedPos = this.transform.position;
			_NextPlannedPos.z -= 0.02f;
			BladearmGrabbedEntity.transform.position = _NextPlannedPos;
		}
	}

	/// <summary>
	/// Pull releases the grabbed player to idle on any exit.
	/// </summary>
	protected void Exit_bladearm_pull()
	{
		if(OnAnimStateExit() == true)
		{
			if(BladearmGrabbedEntity)
			{
				if(BladearmGrabbedEntity is CharacterEntity)
				{
					(BladearmGrabbedEntity as CharacterEntity).SetAnimState(CharacterEntity.eAnimState.idle);
				}
				BladearmGrabbedEntity = null;
			}
		}
	}

	// BOSS ROCKET POSITION SIGN

	private void Enter_boss_rocket_position_sign()
	{
		// Same pattern as the army rocket shadow: default clip, no gravity, fixed sorting order
		// 20.
		if(OnAnimStateEnter() == true)
		{
			_Animator.Play(_Hash_default, 0, 0f);

			UseGravity(false);

			SetSortingOrderByInt(20);
		}
	}

	protected virtual void Update_boss_rocket_position_sign()
	{
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_default) return;

		if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.nothing);
		}
	}

	protected virtual void Exit_boss_rocket_position_sign()
	{
		if(OnAnimStateExit() == true)
		{
			// Hide immediately
			SetVisible(false);

			SetShadowVisible(false);

			// Destroy after a while
			DestroyEntity(0.1f);
		}
	}

	/// <summary>
	/// Animation event: launches a projectile from node _projectile_&lt;intParameter&gt;.
	/// </summary>
	private void On_boss_rocket_position_sign(AnimationEvent animationEvent)
	{
		if(IsAnimStateChanging() == true) return;
		if(IsAnimStateChangedSinceLateUpdate() == true) return;

		if(ProjectilePrefab == null) return;

		// Create projectile
		CreateProjectile(GetNodeTransform("_projectile_" + animationEvent.intParameter),
			Vector3.zero, ProjectilePrefab,
			ProjectileForce, 0.0f);
	}

	/// <summary>
	/// The mine falls with gravity during landing and stays in this state through on_ground and
	/// flash until OnLandmineBoom switches it to nothing.
	/// </summary>
	private void Enter_landmine()
	{
		if(OnAnimStateEnter() == true)
		{
			_Animator.Play(_Hash_landing, 0, 0f);

			UseGravity(true);

			SetSortingOrderByInt(20);
		}
	}

	protected virtual void Update_landmine()
	{
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_landing)
		{
			if(_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
			{
				_Animator.Play(_Hash_on_ground, 0, 0f);
			}
		}
		// Players are tested only while on_ground plays; once flash starts, this block stops
		// running, so the mine is not triggered again.
		if(_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_on_ground)
		{
			if(TimeLastActivationCheck < Time.time)
			{
				// Next test no earlier than 0.01 s from now.
				TimeLastActivationCheck = Time.time + 0.01f;

				// Check if the player steps on it
				if(IsLandmineActivatedByPlayer())
				{
					_Animator.Play(_Hash_flash, 0, 0f);
				}
			}
		}
	}

	protected virtual void Exit_landmine()
	{
		// Exit is the explosion. Sorting returns to z-based, then the effect plays, then
		// explosion_small_1 or explosion_small_2 plays (integer Random.Range excludes 3). The
		// camera shakes, area damage follows 0.1 s later through name-based Invoke, and the mine
		// hides and is destroyed with a 3.0 time.
		if(OnAnimStateExit() == true)
		{
			// Make the sorting order normal again
			SetSortingOrder(this.transform.position.z);

			// Play effect
			PlayEffect("explosion", GetFacingRight(), true);

			// Sfx
			SoundManager._Instance.PlaySfx(this.gameObject, SoundManager.eSfxCategory.other,
				"explosion_small_" + Random.Range(1, 3), true, true);

			GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.bigger_than_knocked,
				"explosion", Vector3.zero);

			// Damages are applied after the flash effect is finished, but the camera shake is applied immediately
			Invoke("DoLandmineAreaDamage", 0.1f);

			// Hide immediately
			SetVisible(false);

			SetShadowVisible(false);

			// Destroy after a while
			DestroyEntity(3.0f);
		}
	}

	/// <summary>
	/// True when any grounded player, of any team, is within LandMineActivationRadius; distance
	/// uses the player's nearest x and includes the height gap.
	/// </summary>
	private bool IsLandmineActivatedByPlayer()
	{
		foreach(PlayerEntity player in MapData._Players)
		{
			// Can't deactivate if we are in mid air
			if(player.IsMidAir())
			{
				continue;
			}
			Vector3 entityPosXZ = new Vector3(player.GetNearestX(this.transform.position.x),
				player.transform.position.y,
				player.transform.position.z);
			if((entityPosXZ - this.transform.position).sqrMagnitude < (Constants.LandMineActivationRadius * Constants.LandMineActivationRadius))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Area hit of a random 20–30 explosion damage plus a fire DOT of 1 every 0.2 s for 4 s within
	/// LandMineDamageRadius. It is called by name through Invoke, so its name must stay.
	/// </summary>
	private void DoLandmineAreaDamage()
	{
		// Setup parameters
		_DoDamageParameters.Clear();

		_DoDamageParameters.itemType = ItemEntity.eItemType.frag_grenade;
		_DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
		_DoDamageParameters.entityWhoAttack = this;

		_DoDamageParameters.damage1.Damage = Random.Range(20.0f, 30.0f);
		_DoDamageParameters.damage1.DamageType = eDamageType.explosion;

		_DoDamageParameters.damage2.DOT = true;
		_DoDamageParameters.damage2.DOTFullSec = 4.0f;
		_DoDamageParameters.damage2.DOTPeriodSec = 0.2f;
		_DoDamageParameters.damage2.Damage = 1;
		_DoDamageParameters.damage2.DamageType = DamageableEntity.eDamageType.fire;

		// Do it!
		GameManager._Instance.DoAreaDamage(_DoDamageParameters, this, Constants.LandMineDamageRadius, 0.0f);
	}

	/// <summary>
	/// Switching to nothing runs Exit_landmine, which is where the explosion happens.
	/// </summary>
	public void OnLandmineBoom()
	{
		SetAnimState(eAnimState.nothing);
	}

	/// <summary>
	/// Null-safe, so types without a shadow can call it.
	/// </summary>
	public void SetShadowVisible(bool visible)
	{
		if(Shadow)
		{
			Shadow.SetVisible(visible);
		}
	}

	// Set the sorting order for the sprites of our avatar
	public override void SetSortingOrder(float posZ)
	{
		base.SetSortingOrder(posZ);

		// Set shadow sorting order
		if(Shadow)
		{
			// The shadow sorts one order below the entity so it draws behind it.
			Shadow.SetSortingOrderByInt(_SortingOrder - 1);
		}

		if(GroundSignRenderer)
		{
			// The lightning ground sign keeps a fixed order whatever the entity's z.
			GroundSignRenderer.sortingOrder = Constants.GroundSignRendererSortingOrder;
		}
	}

	/// <summary>
	/// Only the drone reacts, by switching to die; every other type does nothing here on reaching
	/// zero HP.
	/// </summary>
	protected override void DoHPZeroThings(eDamageAnimType damageAnimType, eDamageType damageType, ItemEntity.eItemType itemType, DamageableEntity entityWhoAttack, float hpBeforeDamage)
	{
		if(DoHPZeroThingsCallEnabled == false)
		{
			return;
		}

		// Cleared before the switch, so any later call returns at once unless the flag is set
		// again.
		DoHPZeroThingsCallEnabled = false;

		switch(_Type)
		{
		case eType.drone:
			{
				SetAnimState(eAnimState.drone_die);
				break;
			}
		case eType.eagle:
			{
				break;
			}
		case eType.cyclone:
			{
				break;
			}
		case eType.meteor:
			{
				break;
			}
		case eType.shovel_warrior:
			{
				break;
			}
		}
	}

	/// <summary>
	/// Damage intake: elemental amounts are zeroed, DOTs and extra damages are removed, and only
	/// the remaining direct damage goes through DoDamageBase. Returns false when nothing could
	/// apply.
	/// </summary>
	public override bool DoDamage(DoDamageParameters p, bool attackedFromBack)
	{
		// Don't do damage if the entity is already dead
		if(IsDamageable(p.entityWhoAttack) == false)
		{
			return false;
		}

		// Each of the three damage slots loses fire, ice, acid, smoke and electricity amounts. A
		// 30 electricity hit with a 5 electricity DOT becomes 0 and 0, and is rejected below if
		// damage3 is also 0.
		switch(p.damage1.DamageType)
		{
		case eDamageType.fire:
		case eDamageType.ice:
		case eDamageType.acid:
		case eDamageType.smoke:
		case eDamageType.electricity:
			p.damage1.Damage = 0.0f;
			break;
		}

		switch(p.damage2.DamageType)
		{
		case eDamageType.fire:
		case eDamageType.ice:
		case eDamageType.acid:
		case eDamageType.smoke:
		case eDamageType.electricity:
			p.damage2.Damage = 0.0f;
			break;
		}

		switch(p.damage3.DamageType)
		{
		case eDamageType.fire:
		case eDamageType.ice:
		case eDamageType.acid:
		case eDamageType.smoke:
		case eDamageType.electricity:
			p.damage3.Damage = 0.0f;
			break;
		}

		if(p.damage1.Damage == 0.0f &&
			p.damage2.Damage == 0.0f &&
			p.damage3.Damage == 0.0f)
		{
			// No damage
			return false;
		}

		// Remove DOT since it is very weird if it is used on these entities
		p.damage1.DOT = false;
		p.damage2.DOT = false;
		p.damage3.DOT = false;
		// Damages beyond the third slot are dropped entirely, not just their DOT flags.
		if(p.damage4AndMore != null)
		{
			p.damage4AndMore.Clear();
			p.damage4AndMore = null;
		}

		// Get hp
		float _HPBeforeDamage = _CurrentHP;

		// Call standard do damage
		if(Undestroyable == false)
		{
			// The HP stored before this call is what DoHPZeroThings receives.
			DoDamageBase(p, attackedFromBack);
		}

		// Call additional reaction functions
		if(attackedFromBack)
		{
			// Don't do knock or hit or anything like that, the camera shake from behind will suffice
			ReactForAttackFromBack(_CurrentHP <= 0.0f, false);
		}

		// If death, everything is done here
		if(_CurrentHP <= 0.0f)
		{
			DoHPZeroThings(p.damageAnimType, p.damage1.DamageType, p.itemType, p.entityWhoAttack, _HPBeforeDamage);
			return true;
		}

		// If there is no knock effect then stop here
		if(p.damageAnimType == eDamageAnimType.no_damageanim ||
			p.damageAnimType == eDamageAnimType.alone)
		{
			return true;
		}

		// Past the death and no-animation checks, an Undestroyable entity returns false. Otherwise
		// the hit is acknowledged with true, and an unstoppable entity also shows a hit effect and
		// a small lift.
		if(Undestroyable == false)
		{
			if(IsUnstoppable())
			{
				Vector3 vMyPosition = this.transform.position;

				// Play hit effect
				if(p.entityWhoAttack != null)
				{
					// The effect direction comes from the attacker's x, or its AttackStartPosX
					// while a CharacterEntity attacker's AttackStartTime is positive. The flag
					// passed where other calls pass GetFacingRight() is true when the attacker is
					// to the right: at x = 5 with the attacker at 7, 5 − 7 < 0.
					float posx = p.entityWhoAttack.transform.position.x;
					if(p.entityWhoAttack is CharacterEntity &&
						(p.entityWhoAttack as CharacterEntity).AttackStartTime > 0.0f)
					{
						posx = (p.entityWhoAttack as CharacterEntity).AttackStartPosX;
					}
					PlayEffect("hit", ((this.transform.position.x - posx) < 0.0f), true);
					vMyPosition.y += 0.2f;
				}
				else
				{
					PlayEffect("hit", GetFacingRight(), true);
					vMyPosition.y += 0.2f;
				}

				// The 0.2 lift is applied through MatchTarget only while gravity is in use.
				if(IsGravityUsed() == true)
				{
					UseGravity(true);
				
					MatchTarget(vMyPosition, 0.1f, true, GroundUnit, true);
				}

				return true;
			}
			else
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Spawns one projectile at the _projectile node with the full ProjectileForce, either directly
	/// or through Invoke by name. Unity's Object-to-bool conversion makes the first line return
	/// when no prefab is assigned.
	/// </summary>
	void CreateProjectileFromPrefab()
	{
		if(ProjectilePrefab == false) return;

		CreateProjectile(GetNodeTransform("_projectile"), Vector3.zero, ProjectilePrefab, ProjectileForce, 0.0f, true);
	}

	/// <summary>
	/// Eagle sweep along x. Targets must be within the z interaction distance and within
	/// GetEntityInteractionDistanceY in y, then within [0, distanceX) on the side chosen by facing
	/// and back. Returns whether any DoDamage call reported a hit.
	/// </summary>
	protected bool DamageEnemies_eagle(float distanceX, bool back)
	{
		// Damage enemies

		int attackdCount = 0;
		int wreckableSmashableCount = 0; // Destroyed objects, so that I can trigger environmental destruction effects

		Vector3 vMyPosition = this.transform.position;

		DamageableEntity entityHit;

		for(int i = 0; i < MapData.GetDamageableEntities().Count; ++i)
		{
			// No self attack
			entityHit = MapData.GetDamageableEntities()[i];
			if(entityHit == this) continue;

			// We can't damage people we are in the same team with
			if(AreWeInSameTeam(entityHit))
			{
				continue;
			}

			// Check if we can damage the enemy
			if(!entityHit.IsDamageable(this))
			{
				continue;
			}

			// First check z and y
			if((Mathf.Abs(entityHit.transform.position.z - vMyPosition.z) <
				Constants._EntityInteractionDistanceZ))
			{
				if((Mathf.Abs(entityHit.transform.position.y - vMyPosition.y) <
					GetEntityInteractionDistanceY(entityHit, vMyPosition)))
				{
					// back flips the side: this branch runs when facing right and not back, or
					// facing left and back.
					if((!back && GetFacingRight()) ||
						(back && !GetFacingRight()))
					{
						// Facing right

						bool attackedFromBack = false;

						// With the eagle at x = 0 facing right and distanceX 1.5, a target whose
						// nearest x is 1.2 gives dist 1.2, inside [0, 1.5), and is hit.
						float dist = (entityHit.GetNearestX(vMyPosition.x) - vMyPosition.x);

						if(0.0f <= dist && dist < distanceX)
						{
							// Check to attack them from the back
							// Being attacked from behind only applies when you are knocked
							if(entityHit.GetFacingRight())
							{
								// This entity does not need to be knocked, since the camera shake will handle it
								if(this.AttackStartPosX < entityHit.transform.position.x &&
									_DoDamageParameters.damageAnimType != DamageableEntity.eDamageAnimType.alone)
								{
									// A back hit needs the target facing away and the attack start
									// x behind the target, and never applies to alone-type damage.
									attackedFromBack = true;
								}
							}

							if(entityHit.DoDamage(_DoDamageParameters, attackedFromBack))
							{
								attackdCount++;

								if(entityHit is SmashableEntity)
								{
									wreckableSmashableCount++;
								}
							}
						}
					}
					else
					{
						float dist = (vMyPosition.x - entityHit.GetNearestX(vMyPosition.x));

						if(0.0f <= dist && dist < distanceX)
						{
							bool attackedFromBack = false;

							if(!entityHit.GetFacingRight())
							{
								if(this.AttackStartPosX > entityHit.transform.position.x &&
									_DoDamageParameters.damageAnimType != DamageableEntity.eDamageAnimType.alone)
								{
									attackedFromBack = true;
								}
							}

							if(entityHit.DoDamage(_DoDamageParameters, attackedFromBack))
							{
								attackdCount++;

								if(entityHit is SmashableEntity)
								{
									wreckableSmashableCount++;
								}
							}
						}
					}
				}
			}
		}

		// Return if it did attack
		return (attackdCount > 0);
	}

	/// <summary>
	/// Same sweep as DamageEnemies_eagle with three differences: z uses the player interaction
	/// distance, targets up to 0.5 units behind the front also count, and each EnemyEntity's
	/// KnockedEnabledTime is reset before the hit.
	/// </summary>
	protected bool DamageEnemies_shovel_warrior(float distanceX, bool back)
	{
		// Damage enemies

		int attackdCount = 0;
		int wreckableSmashableCount = 0; // Destroyed objects, so that I can trigger environmental destruction effects

		Vector3 vMyPosition = this.transform.position;

		DamageableEntity entityHit;

		for(int i = 0; i < MapData.GetDamageableEntities().Count; ++i)
		{
			// No self attack
			entityHit = MapData.GetDamageableEntities()[i];
			if(entityHit == this) continue;

			// We can't damage people we are in the same team with
			if(AreWeInSameTeam(entityHit))
			{
				continue;
			}

			// Check if we can damage the enemy
			if(!entityHit.IsDamageable(this))
			{
				continue;
			}

			// First check z and y
			if((Mathf.Abs(entityHit.transform.position.z - vMyPosition.z) <
				Constants._PlayerInteractionDistanceZ))
			{
				if((Mathf.Abs(entityHit.transform.position.y - vMyPosition.y) <
					GetEntityInteractionDistanceY(entityHit, vMyPosition)))
				{
					if((!back && GetFacingRight()) ||
						(back && !GetFacingRight()))
					{
						// Facing right

						bool attackedFromBack = false;

						float dist = (entityHit.GetNearestX(vMyPosition.x) - vMyPosition.x);

						// The -0.5 lower bound reaches slightly behind: facing right at x = 0 with
						// distanceX 1, a target whose nearest x is -0.3 is still hit.
						if((-0.5f) < dist && dist < distanceX)
						{
							// Check to attack them from the back
							// Being attacked from behind only applies when you are knocked
							if(entityHit.GetFacingRight())
							{
								// This entity does not need to be knocked, since the camera shake will handle it
								if(this.AttackStartPosX < entityHit.transform.position.x &&
									_DoDamageParameters.damageAnimType != DamageableEntity.eDamageAnimType.alone)
								{
									attackedFromBack = true;
								}
							}

							// Keep enemies float in the air if attacked from left
							if(entityHit is EnemyEntity)
							{
								(entityHit as EnemyEntity).KnockedEnabledTime = 0.0f;
							}

							if(entityHit.DoDamage(_DoDamageParameters, attackedFromBack))
							{
								attackdCount++;

								if(entityHit is SmashableEntity)
								{
									wreckableSmashableCount++;
								}
							}
						}
					}
					else
					{
						float dist = (vMyPosition.x - entityHit.GetNearestX(vMyPosition.x));

						if((-0.5f) < dist && dist < distanceX)
						{
							bool attackedFromBack = false;

							if(!entityHit.GetFacingRight())
							{
								if(this.AttackStartPosX > entityHit.transform.position.x &&
									_DoDamageParameters.damageAnimType != DamageableEntity.eDamageAnimType.alone)
								{
									attackedFromBack = true;
								}
							}

							// Keep enemies float in the air if attacked from left
							if(entityHit is EnemyEntity)
							{
								(entityHit as EnemyEntity).KnockedEnabledTime = 0.0f;
							}

							if(entityHit.DoDamage(_DoDamageParameters, attackedFromBack))
							{
								attackdCount++;

								if(entityHit is SmashableEntity)
								{
									wreckableSmashableCount++;
								}
							}
						}
					}
				}
			}
		}

		// Return if it did attack
		return (attackdCount > 0);
	}
}
