/*
 * Drives a companion pet that hovers at an offset slot beside its owner, carries a separate shadow
 * entity, and periodically runs a type-specific ability. Each frame, Update moves the pet toward
 * its slot (or toward an ability target), starts the auto ability once its randomized timer
 * passes, and then steps a small enter/update/exit animation state machine. Melee-style abilities
 * walk to a target and fire DoAbility when close enough, while other types act at once; the exit
 * of the attack, heal or steal state calls EndAbility, which clears the target and schedules the
 * next auto ability. Damage dealt by a pet is credited to its owner, and an Undestroyable pet
 * keeps its HP.
 */
using UnityEngine;

public class PetEntity : DamageableEntity
{
	[Space(10)]
	public GameObject ShadowPrefab;
	[HideInInspector]
	public Entity Shadow;

	/// <summary>
	/// Selects every per-type branch in this class; the invalid default matches none of them, so
	/// such a pet only follows its owner.
	/// </summary>
	public ePetType _Type = ePetType.invalid;
	protected eAnimState _AnimStatePrev = eAnimState.invalid;
	protected eAnimState _AnimState = eAnimState.invalid;

	[Header("Projectile")]
	public GameObject ProjectilePrefab;
	public float ProjectileForce;
	[HideInInspector]
	public float AttackStartTime = 0f;
	[HideInInspector]
	public float AttackStartPosX;

	private int OrdinalNumber = 0;
	private int NumAllPets = 0;
	/// <summary>
	/// Entity the pet follows and credits its damage to; when it is null, following and immediate
	/// repositioning do nothing.
	/// </summary>
	private DamageableEntity OwnerEntity;
	private bool FollowOwner = true;
	/// <summary>
	/// Offset from the owner to this pet's slot: x and z come from CalculateDeltaPosition, y is the
	/// hover height set in Initialize, and the sign of x is flipped each frame to keep the pet
	/// behind the owner.
	/// </summary>
	private Vector3 DeltaPos = Vector3.zero;
	private float DeltaBetweenPetsX = 0.4f;
	private float DeltaBetweenPetsZ = 0.5f;

	//* Slow down pet when owner nearby and is not moving.
	private Vector3 OwnerLastPos = Vector3.zero;

	public float AutoAbilityTimePeriodInSec = 10f;
	/// <summary>
	/// Absolute game time at which Update next calls StartAutoAbility; set by
	/// CalculateAutoAbilityTime.
	/// </summary>
	private float AutoAbilityTime;
	/// <summary>
	/// While true, DoFollowOwner steers toward AbilityMoveToEntity instead of the owner's slot and
	/// does not re-roll the slot offset.
	/// </summary>
	private bool AbilityInProgress = false;
	private DamageableEntity AbilityMoveToEntity;
	private Vector3 AbilityMoveToDeltaPos = Vector3.zero;
	/// <summary>
	/// Stops DoAbility from running more than once per ability, because DoFollowOwner calls it on
	/// every frame the pet stays within range.
	/// </summary>
	private bool AbilityDone = false;

	/// <summary>
	/// Incremented by every DoAbility call; a magpie is destroyed once this reaches 5.
	/// </summary>
	private int NumAbilityDone = 0;

	/// <summary>
	/// Shared between DoAbility, DamageEnemies and OnAttackDamage_attack_close; the last writer
	/// decides the back-attack flag used by the next close-combat hit.
	/// </summary>
	private bool EnemyWillBeAttackedFromBack = false;

	public float MoveSpeed = 1f;

	protected eAnimState _AnimStateNew = eAnimState.idle;
	protected eAnimState _AnimStateInLateUpdate = eAnimState.idle;

	/// <summary>
	/// When true, DoDamage leaves HP untouched and returns false unless the hit is animation-free
	/// or the pet is unstoppable.
	/// </summary>
	public bool Undestroyable = true;


	/// <summary>
	/// repeat is a marker rather than a playable state: it makes the state machine exit and
	/// re-enter the current state, so its animation restarts from the beginning.
	/// </summary>
	public enum eAnimState : int
	{
		invalid				= 0,
		repeat				= 1,
		nothing				= 2,
		idle				= 3,
		attack				= 4,
		heal				= 5,
		steal				= 6,
	};

	#region Pet Unique Property.
	public enum ePetType : int
	{
		invalid				= 0,
		labrador_dog		= 100,
		cat					= 200,
		pig					= 300,
		dragon				= 400,
		attack_dog			= 500,
		bee					= 600,
		elephant			= 700,
		polar_bear			= 800,
		ram					= 900,
		ray					= 1000,
		sardine				= 1100,
		snake				= 1200,
		magpie				= 1300,
	};
	#endregion

	protected override void Awake()
	{
		base.Awake();

		gameObject.layer = LayerMask.NameToLayer("Player");

		// Random per-pet factor that scales follow speed in DoFollowOwner, so several pets do not
		// move in lockstep.
		Multiplier = Random.Range(0.7f, 1.3f);
	}

	/// <summary>
	/// Runs only once thanks to the _Initialized guard; it spawns the shadow, schedules the first
	/// auto ability and sets the pet to hover without gravity.
	/// </summary>
	public override void Initialize()
	{
		if( _Initialized )
			return;

		base.Initialize();

		// The shadow is a separate entity placed at the ground point under the pet; the rendering
		// calls later in this class keep it in step with the pet.
		if( ShadowPrefab )
		{
			CalculateGroundPos(transform.position, false);
			GameObject shadow = GameManager._Instance.CreateGameObject(ShadowPrefab, GroundPos, Quaternion.identity, GameManager.eParentType.mapdata, MapData);
			Shadow = shadow.GetComponent<Entity>( );
			Shadow.Initialize();

			foreach( Renderer ren in Shadow._Renders )
				ren.sortingLayerName = "Playfield";
		}

		// A zero or negative period turns the auto ability off, both here and in Update.
		if( AutoAbilityTimePeriodInSec > 0 )
			CalculateAutoAbilityTime();

		// Hover height above the owner; magpies get a random height of 1.6 to 2.2 so they fly
		// higher than the other types.
		DeltaPos.y = 1.2f;
		if( _Type == ePetType.magpie )
			DeltaPos.y = Random.Range(1.6f, 2.2f);

		GroundUnit = false;
		SetMidAir(true);
		UseGravity(false);

		PlayPetSfx();
	}

	public override void DestroyEntity(float time)
	{
		if( Destroyed )
            return;

		base.DestroyEntity(time);
	}

	/// <summary>
	/// The shadow is not a child of the pet (SetOwner can even move it under the player's
	/// PlayerStuff), so it has to be destroyed explicitly here.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if( Shadow != null )
			Destroy( Shadow.gameObject );
	}

	public override void Flip()
	{
		base.Flip();

		if( Shadow )
		   Shadow.Flip();
	}

	public override void SetFacingRight(bool value)
	{
		base.SetFacingRight(value);

		if( Shadow )
			Shadow.SetFacingRight(value);
	}

	public override void ModifyAnimNodeRotation(float x, float y, float z)
	{
		base.ModifyAnimNodeRotation(x, y, z);

		// The shadow copies only the x rotation; the y and z rotations are forced to zero.
		if( Shadow )
			Shadow.ModifyAnimNodeRotation(x, 0f, 0f);
	}

	protected override void Update()
	{
		// While the game is paused, following, ability timers and the state machine all freeze.
		if( Time.timeScale == 0f )
			return;

		base.Update();

		if( FollowOwner )
			DoFollowOwner();

		// The timer is compared against absolute game time; an auto ability that does nothing for
		// this type leaves the condition true, so it is retried on every frame.
		if( AutoAbilityTimePeriodInSec > 0f && AutoAbilityTime < Time.time && !AbilityInProgress )
			StartAutoAbility();

		UpdateAnimStateMachine();

		Position_After_Update = transform.position;
	}

	/// <summary>
	/// Records the state before base.LateUpdate so that IsAnimStateChangedSinceLateUpdate can tell
	/// whether a later state change happened.
	/// </summary>
	protected override void LateUpdate()
	{
		SetAnimStateInLateUpdate();

		base.LateUpdate();
	}

	#region Anim State Manager.
	/// <summary>
	/// Asking for the state that is already current stores repeat instead, because a plain equal
	/// value would not count as a change.
	/// </summary>
	private void SetAnimStateInternal(eAnimState state)
	{
		_AnimStateNew = state;
		if( _AnimStateNew == _AnimState )
			_AnimStateNew = eAnimState.repeat;
	}

	public void SetAnimState(eAnimState state)
	{
		SetAnimStateInternal(state);

		UpdateAnimStateNew(true);
	}

	/// <summary>
	/// When a change is pending, this optionally exits the current state and then enters the new
	/// one; for repeat, it sets the current state to invalid so that OnAnimStateEnter sees a
	/// difference and replays the same state.
	/// </summary>
	protected void UpdateAnimStateNew(bool exitAnimState)
	{
		if( _AnimState != _AnimStateNew )
		{
			if( exitAnimState )
			   UpdateAnimState(_AnimState, false, false, true);

			if( _AnimStateNew == eAnimState.repeat )
			{
				_AnimStateNew = _AnimState;
				_AnimState = eAnimState.invalid;
			}

			UpdateAnimState(_AnimStateNew, true, false, false);
		}
	}

	/// <summary>
	/// The three calls happen in a fixed order and rely on it: the first applies a change requested
	/// outside the machine, the second runs the current state's update, and the third enters any
	/// state still pending without calling exit again.
	/// </summary>
	protected void UpdateAnimStateMachine()
	{
		UpdateAnimStateNew(true);	// Exit anim state

		// Enter and exit are passed as true here, but they only act when OnAnimStateEnter or
		// OnAnimStateExit sees a pending change, so in normal frames only the update body does
		// anything.
		UpdateAnimState(_AnimState, true, true, true);

		UpdateAnimStateNew(false);	// Enter anim state
	}

	private void UpdateAnimState(eAnimState animState, bool enter, bool update, bool exit)
	{
		switch( animState )
		{
		case eAnimState.nothing:
			if( enter ) Enter_nothing();
			if( update ) Update_nothing();
			if( exit ) Exit_nothing();
			break;
		case eAnimState.idle:
			if( enter ) Enter_idle();
			if( update ) Update_idle();
			if( exit ) Exit_idle();
			break;
		case eAnimState.attack:
			if( enter ) Enter_attack();
			if( update ) Update_attack();
			if( exit ) Exit_attack();
			break;
		case eAnimState.heal:
			if( enter ) Enter_heal();
			if( update ) Update_heal();
			if( exit ) Exit_heal();
			break;
		case eAnimState.steal:
			if( enter ) Enter_steal();
			if( update ) Update_steal();
			if( exit ) Exit_steal();
			break;
		}
	}

	/// <summary>
	/// Commits the pending state and remembers the previous one; Enter_* methods run their body
	/// only when this returns true, so a state's setup runs once per entry.
	/// </summary>
	protected bool OnAnimStateEnter()
	{
		if( _AnimState != _AnimStateNew )
		{
			_AnimStatePrev = _AnimState;
			_AnimState = _AnimStateNew;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true only while a different state is pending, so an Exit_* body runs only when the
	/// state is really being left.
	/// </summary>
	protected bool OnAnimStateExit()
	{
		if( _AnimState != _AnimStateNew )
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
		return (_AnimState == _AnimStateNew)? false : true;
	}

	/// <summary>
	/// Returns true when the state changed after the last LateUpdate snapshot and the animator's
	/// layer 0 has already advanced its current clip; the damage handlers use this to ignore calls
	/// left over from the previous clip.
	/// </summary>
	public bool IsAnimStateChangedSinceLateUpdate()
	{
		if( _AnimStateInLateUpdate != _AnimState )
		{
			if( _Animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0 )
			{
				Debug.Log("_AnimStateInLateUpdate != _AnimState in IsAnimStateChangedSinceLateUpdate()");
				return true;
			}
		}
		return false;
	}

	protected virtual void Enter_nothing()
	{
		if( OnAnimStateEnter() )
		{

		}
	}

	protected virtual void Update_nothing()
	{

	}

	protected virtual void Exit_nothing()
	{
		if( OnAnimStateExit() )
		{

		}
	}

	static int _Hash_idle = Animator.StringToHash("idle");

	void Enter_idle()
	{
		if( OnAnimStateEnter() )
		{
			SetSortingOrder(transform.position.z);
			AnimatorPlay(_Hash_idle, 0, 0f);

		}
	}

	protected virtual void Update_idle()
	{

	}

	protected virtual void Exit_idle()
	{
		if( OnAnimStateExit() )
		{

		}
	}

	static int _Hash_attack = Animator.StringToHash("attack");

	void Enter_attack()
	{
		if( OnAnimStateEnter() )
		{
			AttackStartTime = Time.time;
			AttackStartPosX = transform.position.x;

			SetSortingOrder(transform.position.z);
			AnimatorPlay(_Hash_attack, 0, 0f);

			PlayEffect("attack", GetFacingRight(), true);
		}
	}

	/// <summary>
	/// Returns to idle once the attack clip has played through fully, that is when normalizedTime
	/// is at least 1.
	/// </summary>
	protected virtual void Update_attack()
	{
		if( !IsCurrentAnimatorNameHashValid() )
			return;

		// Right after AnimatorPlay, the animator can still report the previous clip, so the end
		// check waits until the attack clip is really the current one.
		if( _Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_attack )
			return;

		if( _Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f )
		{
			SetAnimState(eAnimState.idle);
		}
	}

	/// <summary>
	/// Ends the ability only for the types whose DoAbility switches into the attack state and
	/// relies on this exit to finish it; dragon, bee and polar bear already call EndAbility inside
	/// DoAbility.
	/// </summary>
	protected virtual void Exit_attack()
	{
		if( OnAnimStateExit() )
		{
			AttackStartTime = 0f;

			switch( _Type )
			{
				case ePetType.cat:
				case ePetType.attack_dog:
				case ePetType.elephant:
				case ePetType.ram:
				case ePetType.ray:
				case ePetType.sardine:
				case ePetType.snake:
					EndAbility();
				break;
			}
		}
	}

	void Enter_heal()
	{
		if( OnAnimStateEnter() )
		{
			SetSortingOrder(transform.position.z);
			AnimatorPlay(_Hash_heal, 0, 0f);
		}
	}

	protected virtual void Update_heal()
	{
		if( !IsCurrentAnimatorNameHashValid() )
			return;

		if( _Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_heal )
			return;

		if( _Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f )
		{
			SetAnimState(eAnimState.idle);
		}
	}

	/// <summary>
	/// Ending the labrador's heal animation is what closes its owner-ordered ability.
	/// </summary>
	protected virtual void Exit_heal()
	{
		if( OnAnimStateExit() )
		{
			switch( _Type )
			{
				case ePetType.labrador_dog:
					EndAbility();
				break;
			}
		}
	}

	void Enter_steal()
	{
		if( OnAnimStateEnter() )
		{
			SetSortingOrder(transform.position.z);
			AnimatorPlay(_Hash_steal, 0, 0f);
		}
	}

	protected virtual void Update_steal()
	{
		if( !IsCurrentAnimatorNameHashValid() )
			return;

		if( _Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_steal )
			return;

		if( _Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f )
		{
			SetAnimState(eAnimState.idle);
		}
	}

	protected virtual void Exit_steal()
	{
		if( OnAnimStateExit() )
		{
			switch( _Type )
			{
				case ePetType.magpie:
					EndAbility();

					// Example: on the fifth steal, NumAbilityDone is 5, so the destroy effect
					// plays after 0.4 s and the pet is removed after 0.5 s.
					if( NumAbilityDone >= 5 )
					{
					   // Invoke looks the method up by its name string, so renaming
					   // PlayEffectDestroy would silently stop the effect from playing.
					   Invoke("PlayEffectDestroy", 0.4f);
					   DestroyEntity(0.5f);
					}
				break;
			}
		}
	}

	void PlayEffectDestroy()
	{
		PlayEffect("destroy", GetFacingRight(), true);
	}
	#endregion

	public void SetShadowVisible(bool visible)
	{
	   if( Shadow )
		  Shadow.SetVisible(visible);
	}
	/// <summary>
	/// The shadow is drawn one sorting order below the pet, so it always renders behind it.
	/// </summary>
	public override void SetSortingOrder(float posZ)
	{
		base.SetSortingOrder(posZ);

		if( Shadow )
			Shadow.SetSortingOrderByInt(_SortingOrder-1);
	}

	/// <summary>
	/// The flag guard makes the HP-zero handling run at most once until the flag is set again
	/// elsewhere; the pet itself does nothing more at zero HP.
	/// </summary>
	protected override void DoHPZeroThings(eDamageAnimType damageAnimType, eDamageType damageType, ItemEntity.eItemType itemType, DamageableEntity entityWhoAttack, float hpBeforeDamage)
	{
		if( !DoHPZeroThingsCallEnabled )
			return;
		DoHPZeroThingsCallEnabled = false;

	}

	/// <summary>
	/// The return value tells the caller whether the hit counted; DamageEnemies uses it to count
	/// successful hits.
	/// </summary>
	public override bool DoDamage(DoDamageParameters p, bool attackedFromBack)
	{
		if( !IsDamageable(p.entityWhoAttack) )
			return false;

		float hpBeforeDamage = _CurrentHP;

		// An Undestroyable pet skips the base damage step completely, so _CurrentHP stays the same
		// as hpBeforeDamage.
		if( !Undestroyable )
		{
			DoDamageBase(p, attackedFromBack);
		}

		if( attackedFromBack )
			ReactForAttackFromBack(_CurrentHP <= 0f, false);

		if( _CurrentHP <= 0f )
		{
			DoHPZeroThings(p.damageAnimType, p.damage1.DamageType, p.itemType, p.entityWhoAttack, hpBeforeDamage);
			return true;
		}

		// Hits without a damage animation count as landed, but they trigger no hit effect and no
		// movement.
		if( p.damageAnimType == eDamageAnimType.no_damageanim || p.damageAnimType == eDamageAnimType.alone )
			return true;

		if( IsUnstoppable() )
		{
			Vector3 pos = transform.position;

			if( p.entityWhoAttack )
			{
			   float attackerPos = p.entityWhoAttack.transform.position.x;
			   // If the attacker is a character that is in the middle of an attack, the x position
			   // where its attack started is used instead of its current x, because the attacker
			   // may have moved since.
			   if( p.entityWhoAttack is CharacterEntity && (p.entityWhoAttack as CharacterEntity).AttackStartTime > 0f )
				   attackerPos = (p.entityWhoAttack as CharacterEntity).AttackStartPosX;

			   // Example: with the pet at x = 2 and the attacker's x at 3, the flag is true, so
			   // the effect is oriented toward the attacker standing on the right.
			   PlayEffect("hit", (transform.position.x - attackerPos < 0f), true);

			   pos.y += 0.3f;
			}
			else
			{
			   PlayEffect("hit", GetFacingRight(), true);

			   pos.y += 0.3f;
			}

			if( IsGravityUsed() )
				UseGravity(true);

			MatchTarget(pos, 0.1f, true, GroundUnit, true);

			return true;
		}

		// This path is reached only when the hit has an animation and the pet is not unstoppable.
		if( Undestroyable )
			return false;
		else
			return true;
	}

	void CreateProjectileFromPrefab()
	{
		if( !ProjectilePrefab )
			return;

		CreateProjectile(GetNodeTransform("_projectile"), Vector3.zero, ProjectilePrefab, ProjectileForce, 0f, true, 0.02f);
	}

	/// <summary>
	/// Hits every damageable non-teammate within the z tolerance and the entity-specific y
	/// tolerance whose nearest x lies strictly between 0 and distanceX on the attacking side, and
	/// returns true if at least one DoDamage call succeeded.
	/// </summary>
	protected bool DamageEnemies(float distanceX, bool back)
	{
		int damageDone = 0;
		int hitsSmashables = 0;

		Vector3 pos = transform.position;

		for( int i = 0; i < MapData.GetDamageableEntities().Count; ++i )
		{
			DamageableEntity e = MapData.GetDamageableEntities()[i];

			if( e == this )
				continue;

			if( AreWeInSameTeam(e) )
				continue;

			if( !e.IsDamageable(this) )
				continue;

			if( Mathf.Abs(e.transform.position.z - pos.z) < Constants._EntityInteractionDistanceZ )
			{
				if( Mathf.Abs(e.transform.position.y - pos.y) < GetEntityInteractionDistanceY(e, pos) )
				{
					// The attacking side is to the right when the pet faces right and does a front
					// attack, or faces left and does a back attack. Example: with pos.x = 1 and
					// distanceX = 6, an enemy whose nearest x is 4 gives dist = 3 and is hit.
					if( ( !back && GetFacingRight() ) || ( back && !GetFacingRight() ) )
					{
						EnemyWillBeAttackedFromBack = false;
						float dist = e.GetNearestX(pos.x) - pos.x;

						if( 0f < dist && dist < distanceX )
						{
							if( e.GetFacingRight() ) // Enemy is watching at their right so attack him from his back.
							{
								// It counts as a back attack only if the pet's attack started on
								// the side the enemy is facing away from; eDamageAnimType.alone
								// hits never count as back attacks.
								if( AttackStartPosX < e.transform.position.x && _DoDamageParameters.damageAnimType != eDamageAnimType.alone )
									EnemyWillBeAttackedFromBack = true;
							}

							if( e.DoDamage(_DoDamageParameters, EnemyWillBeAttackedFromBack) )
							{
								++damageDone;
								if( e is SmashableEntity )
									++hitsSmashables;
							}
						}
					}
					else
					{
						float dist = pos.x - e.GetNearestX(pos.x);

						if( 0f < dist && dist < distanceX )
						{
							EnemyWillBeAttackedFromBack = false;
							if( !e.GetFacingRight() ) // Enemy is watching at their left so attack him from his back.
							{
								if( AttackStartPosX > e.transform.position.x && _DoDamageParameters.damageAnimType != eDamageAnimType.alone )
									EnemyWillBeAttackedFromBack = true;
							}

							if( e.DoDamage(_DoDamageParameters, EnemyWillBeAttackedFromBack) )
							{
								++damageDone;
								if( e is SmashableEntity )
									++hitsSmashables;
							}
						}
					}
				}
			}
		}

		return( damageDone > 0 )? true : false;
	}

	/// <summary>
	/// The shadow is moved under the player's PlayerStuff transform only for player owners; for
	/// other owners it stays where it is.
	/// </summary>
	public void SetOwner(DamageableEntity owner)
	{
		OwnerEntity = owner;

		if( owner is PlayerEntity )
		{
			if(Shadow)
				Shadow.transform.parent = (owner as PlayerEntity).PlayerStuff.transform;
		}
	}

	public void SetDeltaPosition(int petOrdinalNumber, int numAllPets)
	{
		OrdinalNumber = petOrdinalNumber;
		NumAllPets = numAllPets;

		CalculateDeltaPosition();
	}

	/// <summary>
	/// Places pets in rows of three behind the owner. Example with the default spacing and a gap of
	/// 0.8: slot 0 gives x -0.92, z 0.5; slot 1 gives x -0.8, z 0; slot 2 gives x -0.68, z -0.5;
	/// slot 3 starts a new row at x -1.32, z 0.5.
	/// </summary>
	void CalculateDeltaPosition()
	{
		// Pet arangement.
		float initialDistanceX = 0.8f;
		if( OwnerEntity is PlayerEntity )
		{
		   PlayerEntity player = OwnerEntity as PlayerEntity;
		   switch( player._PlayerStringID )
		   {
			   case PlayerEntity.ePlayerStringID.punk_girl:
				   initialDistanceX = 0.6f;
				   break;
			   case PlayerEntity.ePlayerStringID.wheelchaired:
				   initialDistanceX = 1f;
				   break;
			}

			// OrdinalNumber/3 is integer division, so every completed row of three moves the pets
			// a further DeltaBetweenPetsX back; within a row, the slot with the larger z sits
			// further back.
			DeltaPos.x = -initialDistanceX -
							OrdinalNumber/3*DeltaBetweenPetsX - (0.3f*DeltaBetweenPetsX-0.3f*DeltaBetweenPetsX*(OrdinalNumber%3));
			DeltaPos.z = DeltaBetweenPetsZ - DeltaBetweenPetsZ*(OrdinalNumber%3);

			// Recenters a partly filled last row: a single leftover pet goes to z 0, and two
			// leftovers go to plus and minus a quarter of a unit.
			switch( NumAllPets%3 )
			{
				case 0:
					break;
				case 1:
					if( OrdinalNumber == NumAllPets-1 )
					   DeltaPos.z = 0;
					break;
				case 2:
					if( OrdinalNumber == NumAllPets-1 )
					   DeltaPos.z = -0.5f*DeltaBetweenPetsZ;
					else if( OrdinalNumber == NumAllPets-2 )
					   DeltaPos.z = 0.5f*DeltaBetweenPetsZ;
					break;
			}

		   // Small random jitter of at most 0.04 in x and 0.05 in z, so the formation does not
		   // look rigid.
		   DeltaPos.x += Random.Range(-0.1f*DeltaBetweenPetsX, 0.1f*DeltaBetweenPetsX);
		   DeltaPos.z += Random.Range(-0.1f*DeltaBetweenPetsZ, 0.1f*DeltaBetweenPetsZ);
		}
		else
		{
			DeltaPos.x = -initialDistanceX;
			DeltaPos.z = 0f;
		}
	}

	/// <summary>
	/// Moves the pet a fraction of the remaining distance toward its target point each frame, keeps
	/// the shadow on the ground below it, and triggers DoAbility once an ability target is within
	/// range.
	/// </summary>
	void DoFollowOwner()
	{
		if( OwnerEntity == null )
			return;

		// While a melee ability is running, the pet keeps the facing chosen toward its target;
		// magpie and labrador abilities target the owner, so they still mirror the owner's facing.
		if( !AbilityInProgress || _Type == ePetType.magpie || _Type == ePetType.labrador_dog )
		{
			if( OwnerEntity.GetFacingRight() != GetFacingRight() )
				Flip();
		}

		// About one frame in a hundred re-rolls the slot offset (a new jitter), which makes the
		// idle pet drift slightly.
		if( Random.value < 0.01f && !AbilityInProgress )
			CalculateDeltaPosition();

		// The sign of x is forced to be opposite to the owner's facing direction, so the slot is
		// always behind the owner.
		if( OwnerEntity.GetFacingRight() )
		{
		   if( DeltaPos.x > 0f)
			  DeltaPos.x *= -1f;
		}
		else
		{
		   if( DeltaPos.x < 0f )
			  DeltaPos.x *= -1f;
		}

		// Lerp fraction per frame. Example: at 60 fps, 5 × 0.0167 ≈ 0.083, so with a multiplier of
		// 1 the pet covers about 8% of the remaining gap each frame; the 0.5 cap only applies to
		// frames of 0.1 s or longer.
		float speed = Multiplier*Mathf.Min(0.5f, 5f * Time.smoothDeltaTime);
		Vector3 newPos = OwnerEntity.transform.position + DeltaPos;

		if( AbilityInProgress )
		{
			if( AbilityMoveToEntity == null )
			{
				// This clears the ability without EndAbility, so the timer is not rescheduled; if
				// the ability was started automatically, its time has already passed and Update
				// can start a new one on the very next frame.
				if( _AnimState != eAnimState.attack )	// Target entity was destroyed during we are attacking the target.
				{
				   AbilityMoveToDeltaPos = Vector3.zero;
				   AbilityInProgress = false;
				}
			}
			else
			{
				newPos = AbilityMoveToEntity.transform.position + AbilityMoveToDeltaPos;

				// Pet will be faster if want to get to a jumper.
				float dist = (transform.position-newPos).sqrMagnitude;
				// A squared distance below 1 means the pet is within one unit of a moving target
				// character.
				if( dist < 1f && AbilityMoveToEntity is CharacterEntity && (AbilityMoveToEntity as CharacterEntity).IsMoving() )
					speed *= 2f;
			}
		}
		else
		{
			// Pet moves slower when owner is not moving so we have not close combat with enemies.
			if( OwnerEntity.transform.position == OwnerLastPos )
			{
				// Tiered slowdown by squared distance to the slot. Example: at 0.08 units away the
				// squared distance is 0.0064, which is below 0.01, so the speed is halved.
				float sqrmg = (transform.position-newPos).sqrMagnitude;
				if( sqrmg < 0.0025f ) // 0.05 ^ 2
					speed /= 3f;
				else if( sqrmg < 0.01f ) // 0.1 ^ 2
					speed /= 2f;
				else if( sqrmg < 0.04f ) // 0.2 ^ 2
					speed /= 1.5f;
				else if( sqrmg < 0.09f )// 0.3 ^ 2
					speed /= 1.2f;
			}
		}

		_NextPlannedPos.x = Mathf.Lerp(transform.position.x, newPos.x, speed);
		_NextPlannedPos.y = Mathf.Lerp(transform.position.y, newPos.y, speed);
		_NextPlannedPos.z = Mathf.Lerp(transform.position.z, newPos.z, speed);
		transform.position = _NextPlannedPos;

		OwnerLastPos = OwnerEntity.transform.position;

		CalculateGroundPos(transform.position, false);
		if( Shadow )
			Shadow.transform.position = GroundPos;

		SetSortingOrder(transform.position.z);

		// The comparison uses squared distances: 0.25 means within 0.5 units, and the magpie's
		// 0.36 means within 0.6 units. DoAbility is called on every frame in range, and
		// AbilityDone makes it act only once.
		if( AbilityInProgress )
		{
			float abilityRange = 0.25f;
			if( _Type == ePetType.magpie )
				abilityRange = 0.36f;

			if( (newPos-transform.position).sqrMagnitude < abilityRange )
				DoAbility();
		}
	}

	/// <summary>
	/// Snaps the pet straight onto its slot with no lerp and no ability handling; unlike
	/// DoFollowOwner, it always matches the owner's facing and does not check for a shadow.
	/// </summary>
	public void MoveToPositionImmediately()
	{
		if( OwnerEntity == null )
			return;

		if( OwnerEntity.GetFacingRight() != GetFacingRight() )
			Flip();

		if( Random.value < 0.01f )
			CalculateDeltaPosition();

		if( OwnerEntity.GetFacingRight() )
		{
		   if( DeltaPos.x > 0f)
			  DeltaPos.x *= -1f;
		}
		else
		{
		   if( DeltaPos.x < 0f )
			  DeltaPos.x *= -1f;
		}

		_NextPlannedPos.x = (OwnerEntity.transform.position+DeltaPos).x;
		_NextPlannedPos.y = (OwnerEntity.transform.position+DeltaPos).y;
		_NextPlannedPos.z = (OwnerEntity.transform.position+DeltaPos).z;
		transform.position = _NextPlannedPos;

		OwnerLastPos = OwnerEntity.transform.position;

		CalculateGroundPos(transform.position, false);
		Shadow.transform.position = GroundPos;

		SetSortingOrder(transform.position.z);
	}

	/// <summary>
	/// Types without a case here, such as pig and labrador_dog, leave all ability state untouched,
	/// so Update keeps calling this method while their timer is past.
	/// </summary>
	void StartAutoAbility()
	{
		if( GameManager._Instance.Lost )
			return;

		switch( _Type )
		{
			case ePetType.cat:
			case ePetType.attack_dog:
			case ePetType.ram:
			case ePetType.ray:
			case ePetType.snake:
				AbilityInProgress = true;
				AbilityDone = false;

				// The search is centered on the owner's position, not on the pet's, so a pet only
				// goes after enemies within 4 units of its owner.
				AbilityMoveToEntity = FindClosestEnemyToCloseCombatAttack(4.0f, OwnerEntity.transform.position);
				if( AbilityMoveToEntity != null )
				{
					AbilityMoveToDeltaPos = Vector3.zero;
					// The pet aims at a point 0.2 below the target's height and 0.2 toward
					// negative z, then turns to face the target.
					AbilityMoveToDeltaPos.y = AbilityMoveToEntity._Height-0.2f;
					AbilityMoveToDeltaPos.z -= 0.2f;

					float dist = AbilityMoveToEntity.GetNearestX(transform.position.x)-transform.position.x;
					if( 0f <= dist )
					{
						if( !GetFacingRight() )
						   Flip();
					}
					else
					{
						if( GetFacingRight() )
						   Flip();
					}
				}
				else // No target.
				{
					// When there is no enemy in range, EndAbility schedules the next try a full
					// randomized period later.
					EndAbility();
				}
				break;
	
			case ePetType.dragon:
			case ePetType.bee:
			case ePetType.elephant:
			case ePetType.polar_bear:
			case ePetType.sardine:
				// With no created enemies, nothing changes, and the auto ability is retried every
				// frame until an enemy exists.
				if( MapData.NumCreatedEnemies > 0 )
				{
					AbilityInProgress = true;
					AbilityDone = false;

					DoAbility();
				}
				break;
	
			// A magpie flies to the owner's head node; the 0.2 height margin and the division by
			// Constants.AnimRotationXCos set the vertical offset, and DoFollowOwner triggers the
			// steal once the magpie is within 0.6 units.
			case ePetType.magpie:
				AbilityInProgress = true;
				AbilityDone = false;

				AbilityMoveToEntity = OwnerEntity;
				if( AbilityMoveToEntity != null )
				{
					AbilityMoveToDeltaPos = Vector3.zero;

					string nodeName = "_head_effect_fore";
					if( OwnerEntity is PlayerEntity && (OwnerEntity as PlayerEntity)._PlayerStringID == PlayerEntity.ePlayerStringID.wheelchaired )
						nodeName = "_g_head_effect_fore";
					AbilityMoveToDeltaPos.x = OwnerEntity.GetNodeTransform(nodeName).position.x-OwnerEntity.transform.position.x;
					AbilityMoveToDeltaPos.y = 0.2f + (OwnerEntity.GetNodeTransform(nodeName).position.y-OwnerEntity.transform.position.y)/Constants.AnimRotationXCos;
					AbilityMoveToDeltaPos.z = -0.2f;

					float dist = AbilityMoveToEntity.GetNearestX(transform.position.x)-transform.position.x;
					if( 0f <= dist )
					{
						if( !GetFacingRight() )
						   Flip();
					}
					else
					{
						if( GetFacingRight() )
						   Flip();
					}
				}
				else
				{
					EndAbility();
				}
				break;
		}
	}

	/// <summary>
	/// Owner-triggered abilities: a labrador flies to the owner's head and heals when it arrives,
	/// while a pig drops money at once; an order given while a labrador ability is already running
	/// is ignored.
	/// </summary>
	public void OnOwnerTellOrder()
	{
		switch( _Type )
		{
			case ePetType.labrador_dog:
				if( AbilityInProgress )
					return;

				AbilityInProgress = true;
				AbilityDone = false;

				AbilityMoveToEntity = OwnerEntity;
				if( AbilityMoveToEntity != null )
				{
					AbilityMoveToDeltaPos = Vector3.zero;

					string nodeName = "_head_effect_fore";
					if( OwnerEntity is PlayerEntity && (OwnerEntity as PlayerEntity)._PlayerStringID == PlayerEntity.ePlayerStringID.wheelchaired )
						nodeName = "_g_head_effect_fore";
					AbilityMoveToDeltaPos.x = OwnerEntity.GetNodeTransform(nodeName).position.x-OwnerEntity.transform.position.x;
					AbilityMoveToDeltaPos.y = 0.2f + (OwnerEntity.GetNodeTransform(nodeName).position.y-OwnerEntity.transform.position.y)/Constants.AnimRotationXCos;
					AbilityMoveToDeltaPos.z = -0.2f;

					float dist = AbilityMoveToEntity.GetNearestX(transform.position.x)-transform.position.x;
					if( 0f <= dist )
					{
						if( !GetFacingRight() )
						   Flip();
					}
					else
					{
						if( GetFacingRight() )
						   Flip();
					}
				}
				else
				{
					EndAbility();
				}
				break;

			// The pig has no in-progress guard, and its DoAbility ends the ability straight away.
			case ePetType.pig:
				AbilityInProgress = true;
				AbilityDone = false;
				DoAbility();
				break;
		}
	}

	/// <summary>
	/// Applies the parameters prepared by DoAbility to the current ability target only; the guards
	/// drop the call while a state change is pending or has happened since the last LateUpdate.
	/// </summary>
	void OnAttackDamage_attack_close()
	{
		if( !IsCurrentAnimatorNameHashValid() )
			return;

		if( IsAnimStateChanging() )
			return;

		if( IsAnimStateChangedSinceLateUpdate() )
			return;


		if( AbilityMoveToEntity != null )
			AbilityMoveToEntity.DoDamage(_DoDamageParameters, EnemyWillBeAttackedFromBack);
	}

	/// <summary>
	/// The same guards as the close-combat handler, but this one hits every qualifying enemy in
	/// front of the pet.
	/// </summary>
	void OnAttackDamage_attack_spray()
	{
		if( !IsCurrentAnimatorNameHashValid() )
			return;

		if( IsAnimStateChanging() )
			return;

		if( IsAnimStateChangedSinceLateUpdate() )
			return;

		// Uses a forward reach of 6 units; the damage parameters are the ones DoAbility last
		// stored.
		DamageEnemies(6f, false);
	}

	/// <summary>
	/// Fills _DoDamageParameters for the pet's type and switches into the matching animation state;
	/// the state's exit or an explicit EndAbility then finishes the ability.
	/// </summary>
	void DoAbility()
	{
		if( AbilityDone )
		   return;

		switch( _Type )
		{
			case ePetType.cat:
			case ePetType.attack_dog:
				// The parameters are cleared before each use because they persist between
				// abilities and are read later by the damage handlers.
				_DoDamageParameters.Clear();
				// The owner, not the pet, is recorded as the attacker.
				_DoDamageParameters.entityWhoAttack = OwnerEntity;
				_DoDamageParameters.damage1.Damage = 5f;
				_DoDamageParameters.damage1.DamageType = eDamageType.bleed;
				_DoDamageParameters.damage2.Damage = 1f;
				_DoDamageParameters.damage2.DamageType = eDamageType.bleed;
				_DoDamageParameters.damage2.DOT = true;
				_DoDamageParameters.damage2.DOTFullSec = 3f;
				_DoDamageParameters.damage2.DOTPeriodSec = 0.5f;
				_DoDamageParameters.damageAnimType = eDamageAnimType.hit;
				_DoDamageParameters.itemType = ItemEntity.eItemType.pet_item;

				EnemyWillBeAttackedFromBack = false;
				// The back-attack check compares the target with the owner's x position, not the
				// pet's. Example: a target to the owner's right that also faces right is hit from
				// behind.
				float distCat = AbilityMoveToEntity.transform.position.x-OwnerEntity.transform.position.x;
				if( 0f <= distCat ) // Entity is right.
				{
					if( AbilityMoveToEntity.GetFacingRight() ) // Entity is looking right also, so we attack from his back.
						EnemyWillBeAttackedFromBack = true;
				}
				else // Entityis left.
				{
					if( !AbilityMoveToEntity.GetFacingRight() ) // Entity is looking left also, so we attack from his back.
						EnemyWillBeAttackedFromBack = true;
				}

				SetAnimState(eAnimState.attack);
				break;
			case ePetType.ram:
				_DoDamageParameters.Clear();
				_DoDamageParameters.entityWhoAttack = OwnerEntity;
				_DoDamageParameters.damage1.Damage = 20f;
				_DoDamageParameters.damage1.DamageType = eDamageType.normal;
				_DoDamageParameters.damageAnimType = eDamageAnimType.knock;
				_DoDamageParameters.itemType = ItemEntity.eItemType.pet_item;

				EnemyWillBeAttackedFromBack = false;
				float distRam = AbilityMoveToEntity.transform.position.x-OwnerEntity.transform.position.x;
				if( 0f <= distRam ) // Entity is right.
				{
					if( AbilityMoveToEntity.GetFacingRight() ) // Entity is looking right also, so we attack from his back.
						EnemyWillBeAttackedFromBack = true;
				}
				else // Entityis left.
				{
					if( !AbilityMoveToEntity.GetFacingRight() ) // Entity is looking left also, so we attack from his back.
						EnemyWillBeAttackedFromBack = true;
				}

				SetAnimState(eAnimState.attack);
				break;
			case ePetType.snake:
				_DoDamageParameters.Clear();
				_DoDamageParameters.entityWhoAttack = OwnerEntity;
				_DoDamageParameters.damage1.Damage = 2f;
				_DoDamageParameters.damage1.DamageType = eDamageType.poison;
				_DoDamageParameters.damage2.Damage = 1f;
				_DoDamageParameters.damage2.DamageType = eDamageType.poison;
				_DoDamageParameters.damage2.DOT = true;
				_DoDamageParameters.damage2.DOTFullSec = 5f;
				_DoDamageParameters.damage2.DOTPeriodSec = 1f;
				_DoDamageParameters.damageAnimType = eDamageAnimType.hit;
				_DoDamageParameters.itemType = ItemEntity.eItemType.pet_item;

				EnemyWillBeAttackedFromBack = false;
				float distSnake = AbilityMoveToEntity.transform.position.x-OwnerEntity.transform.position.x;
				if( 0f <= distSnake ) // Entity is right.
				{
					if( AbilityMoveToEntity.GetFacingRight() ) // Entity is looking right also, so we attack from his back.
						EnemyWillBeAttackedFromBack = true;
				}
				else // Entityis left.
				{
					if( !AbilityMoveToEntity.GetFacingRight() ) // Entity is looking left also, so we attack from his back.
						EnemyWillBeAttackedFromBack = true;
				}

				SetAnimState(eAnimState.attack);
				break;
			case ePetType.ray:
				_DoDamageParameters.Clear();
				_DoDamageParameters.entityWhoAttack = OwnerEntity;
				_DoDamageParameters.damage1.Damage = 1f;
				_DoDamageParameters.damage1.DamageType = eDamageType.electricity;
				_DoDamageParameters.damage1.DOT = true;
				_DoDamageParameters.damage1.DOTFullSec = 5f;
				_DoDamageParameters.damage1.DOTPeriodSec = 1f;
				_DoDamageParameters.damageAnimType = eDamageAnimType.hit;
				_DoDamageParameters.itemType = ItemEntity.eItemType.pet_item;

				EnemyWillBeAttackedFromBack = false;
				float distRay = AbilityMoveToEntity.transform.position.x-OwnerEntity.transform.position.x;
				if( 0f <= distRay ) // Entity is right.
				{
					if( AbilityMoveToEntity.GetFacingRight() ) // Entity is looking right also, so we attack from his back.
						EnemyWillBeAttackedFromBack = true;
				}
				else // Entityis left.
				{
					if( !AbilityMoveToEntity.GetFacingRight() ) // Entity is looking left also, so we attack from his back.
						EnemyWillBeAttackedFromBack = true;
				}

				SetAnimState(eAnimState.attack);
				break;
			case ePetType.elephant:
				_DoDamageParameters.Clear();
				_DoDamageParameters.entityWhoAttack = OwnerEntity;
				_DoDamageParameters.damage1.Damage = 1f;
				_DoDamageParameters.damage1.DamageType = eDamageType.water;
				_DoDamageParameters.damage1.DOT = true;
				_DoDamageParameters.damage1.DOTFullSec = 5f;
				_DoDamageParameters.damage1.DOTPeriodSec = 1f;
				_DoDamageParameters.damageAnimType = eDamageAnimType.hit;
				_DoDamageParameters.itemType = ItemEntity.eItemType.pet_item;

				SetAnimState(eAnimState.attack);
				break;
			case ePetType.sardine:
				_DoDamageParameters.Clear();
				_DoDamageParameters.entityWhoAttack = OwnerEntity;
				_DoDamageParameters.damage1.Damage = 1f;
				_DoDamageParameters.damage1.DamageType = eDamageType.oil;
				_DoDamageParameters.damage1.DOT = true;
				_DoDamageParameters.damage1.DOTFullSec = 5f;
				_DoDamageParameters.damage1.DOTPeriodSec = 1f;
				_DoDamageParameters.damageAnimType = eDamageAnimType.hit;
				_DoDamageParameters.itemType = ItemEntity.eItemType.pet_item;

				SetAnimState(eAnimState.attack);
				break;
			// Heals the owner by 10 at once; ending the heal animation then ends the ability.
			case ePetType.labrador_dog:
				OwnerEntity.Heal(10f);
				SetAnimState(eAnimState.heal);
				break;
			// Takes 5 from a player owner through DecreaseBadgeMondey; for other owner types, only
			// the steal animation plays.
			case ePetType.magpie:
				if( OwnerEntity is PlayerEntity )
				   (OwnerEntity as PlayerEntity).DecreaseBadgeMondey(5);
				SetAnimState(eAnimState.steal);
				break;
			// Drops one randomly chosen entry from the game's auto-pick money item list.
			case ePetType.pig:
				CreateItemAndDrop( GameManager._Instance._Items_autopick_money[Random.Range(0, GameManager._Instance._Items_autopick_money.Length)],
								   0.5f, true);
				EndAbility();
				break;
			// These types fire their projectile and end the ability in the same call; the attack
			// state only plays the animation.
			case ePetType.dragon:
			case ePetType.bee:
			case ePetType.polar_bear:
				CreateProjectile(GetNodeTransform("_projectile"), Vector3.zero, ProjectilePrefab, ProjectileForce, 0f, true, 0.02f);
				SetAnimState(eAnimState.attack);
				EndAbility();
				break;
		}

		// AbilityDone is set here for every type, including those that have already called
		// EndAbility.
		AbilityDone = true;

		++NumAbilityDone;

		PlayPetSfx();
	}

	/// <summary>
	/// Resets all ability state and, when the auto ability is enabled, schedules the next one.
	/// </summary>
	void EndAbility()
	{
		AbilityDone = true;
		AbilityMoveToEntity = null;
		AbilityMoveToDeltaPos = Vector3.zero;
		AbilityInProgress = false;

		if( AutoAbilityTimePeriodInSec > 0 )
			CalculateAutoAbilityTime();
	}

	/// <summary>
	/// Example: a period of 10 gives a next activation 7 to 13 seconds from now, or 3.5 to 6.5
	/// seconds if the owner has unlocked ability_animal_trainer; a magpie never gets the halving.
	/// </summary>
	void CalculateAutoAbilityTime()
	{
		float period = Random.Range(0.7f*AutoAbilityTimePeriodInSec, 1.3f*AutoAbilityTimePeriodInSec);
		if( OwnerEntity != null && OwnerEntity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_animal_trainer) && _Type != ePetType.magpie )
			period *= 0.5f;

		AutoAbilityTime = Time.time+period;
	}

	/// <summary>
	/// Returns the nearest damageable, non-teammate character to the given position, or null if
	/// none lies within range.
	/// </summary>
	protected DamageableEntity FindClosestEnemyToCloseCombatAttack(float range, Vector3 position)
	{
		DamageableEntity closestEntity = null;
		float closestMagnitude = Mathf.Infinity;

		for( int i = 0; i < MapData.GetDamageableEntities().Count; ++i )
		{
			DamageableEntity e = MapData.GetDamageableEntities()[i];

			if( e == this )
				continue;

			if( AreWeInSameTeam(e) )
				continue;

			if( !e.IsDamageable(this) )
				continue;

			if( !(e is CharacterEntity) )
				continue;

			// Distance is measured in the x/z plane only, using the enemy's nearest x point;
			// height is ignored.
			DiffVector2.x = e.GetNearestX(position.x)-position.x;
			DiffVector2.y = e.transform.position.z-position.z;

			float magnitude = DiffVector2.sqrMagnitude;
			if( magnitude < closestMagnitude )
			{
				closestEntity = e;
				closestMagnitude = magnitude;
			}
		}

		// Range is compared in squared form. Example: with range 4 the limit is 16, so an enemy 3
		// units away in x and 2 in z (13) is accepted.
		if( closestMagnitude > range*range )
			closestEntity = null;

		return closestEntity;
	}

	public override void SetMapData(MapData mapData)
	{
		base.SetMapData(mapData);

		if( Shadow )
			Shadow.SetMapData(mapData);
	}

	#region Sfx.
	/// <summary>
	/// Plays the type's sound with a 50% chance; it is called once on initialize and after each
	/// ability.
	/// </summary>
	private void PlayPetSfx()
	{
		if( Random.value < 0.5f )
			return;

		switch( _Type )
		{
			case ePetType.cat:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "cat", true, true, false);
				break;
			case ePetType.labrador_dog:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "dog", true, true, false);
				break;
			case ePetType.attack_dog:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "attack_dog", true, true, false);
				break;
			case ePetType.pig:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "pig", true, true, false);
				break;
			case ePetType.dragon:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "dragon", true, true, false);
				break;
			case ePetType.bee:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "bee", true, true, false);
				break;
			case ePetType.elephant:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "elephant", true, true, false);
				break;
			case ePetType.polar_bear:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "polar_bear", true, true, false);
				break;
			case ePetType.ram:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "ram", true, true, false);
				break;
			case ePetType.ray:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "ray", true, true, false);
				break;
			case ePetType.sardine:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "sardine", true, true, false);
				break;
			case ePetType.snake:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "snake", true, true, false);
				break;
			case ePetType.magpie:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "magpie", true, true, false);
				break;
		}
	}
	#endregion
}
