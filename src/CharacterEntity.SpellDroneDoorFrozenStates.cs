/*
 * Supplies the enter, update and exit handlers for a group of character animation states: spell
 * casting, enrage, dance, maul, hanging entries, drone summoning, a deployable special weapon,
 * door and spawn walk-ins, a running start, CPR and being frozen. Each Enter_ and Exit_ handler
 * first asks OnAnimStateEnter or OnAnimStateExit and does nothing when that returns false. Most
 * Update_ handlers wait until animator layer 0 is really playing the expected hash, then switch
 * state once normalizedTime reaches 1. Paired enter and exit handlers change and later restore
 * shared state such as animator speed, gravity, shadow visibility, damageability, unstoppability
 * and membership in the map's damageable list. The drone and special weapon states carry a saved
 * normalized time in SpecObjectAnimSavedPlayTime, so a looping clip interrupted by a hit resumes
 * where it stopped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract partial class CharacterEntity : DamageableEntity
{
#region create_spell
	private void Enter_create_spell()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		MoveEnabled = false;
		CheckPlayerInputBlockAndRollEnabled = false;

		// The enrage spell keeps the weapon out and plays the weapon's own casting clip; every
		// other spell hides the weapon, sets its animation to nothing and plays the bare-handed
		// clip.
		switch (SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.SpellID)
		{
		case GameManager.eSpellID.enrage:
			if (WeaponItemInHandEntity)
			{
				AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_create_spell());
			}
			else
			{
				AnimatorPlay(_Hash_create_spell);
			}

			break;
		default:
			if (WeaponItemInHandEntity)
			{
				WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.nothing);

				WeaponItemInHandEntity.SetVisible(false);
			}

			AnimatorPlay(_Hash_create_spell);

			break;
		}

		// Subclass hook, called only after the clip has been started.
		Enter_create_spell_OnAnimStateEnter();
	}

	protected virtual void Enter_create_spell_OnAnimStateEnter()
	{}

	protected virtual void Update_create_spell()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		// The expected hash is chosen the same way as in Enter_create_spell, so the check only
		// passes once the clip picked at entry is really playing.
		switch (SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.SpellID)
		{
		case GameManager.eSpellID.enrage:
			if (WeaponItemInHandEntity)
			{
				if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_create_spell())
				{
					return;
				}
			}
			else
			{
				if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_create_spell)
				{
					return;
				}
			}

			break;
		default:
			if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_create_spell)
			{
				return;
			}

			break;
		}

		if (CheckMoveEnabled())
		{
			return;
		}

		// A normalizedTime of 1 or more means the clip has played through once, so the character
		// returns to idle.
		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.idle);
		}
	}

	protected virtual void Exit_create_spell()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		// Undoes the entry's weapon hiding for every spell except enrage, which never hid it.
		switch (SpellsSelection[SpellsSelectionIdx].SpellParameters.SpellProperty.SpellID)
		{
		case GameManager.eSpellID.enrage:
			
			break;
		default:
			if (WeaponItemInHandEntity)
			{
				WeaponItemInHandEntity.SetVisible(true);

				WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.idle);
			}

			break;
		}

		// Movement and the input-block check stay disabled after leaving, just as they were during
		// the cast.
		MoveEnabled = false;
		CheckPlayerInputBlockAndRollEnabled = false;

		Exit_create_spell_OnAnimStateExit();
	}

	protected virtual void Exit_create_spell_OnAnimStateExit()
	{}
#endregion

#region enraged
	private void Enter_enraged()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		// Random speed between 0.8 and 1; at 0.9 the clip lasts about 11 percent longer.
		// Exit_enraged resets the speed to 1.
		SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1));

		if (WeaponItemInHandEntity)
		{
			AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_enraged());
		}
		else
		{
			AnimatorPlay(_Hash_enraged);
		}

		Enter_enraged_OnAnimStateEnter();
	}

	protected virtual void Enter_enraged_OnAnimStateEnter()
	{}

	protected virtual void Update_enraged()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (WeaponItemInHandEntity)
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_enraged())
			{
				return;
			}
		}
		else
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_enraged)
			{
				return;
			}
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.idle);
		}
	}

	protected virtual void Exit_enraged()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		SetAnimatorSpeed(1);
	}

	protected bool Update_NeedEnraged()
	{
		// While unstoppable or mid-change, the method returns without touching the flag, so the
		// request waits until the character can react.
		if (IsUnstoppable())
		{
			return false;
		}

		if (IsAnimStateChanging())
		{
			return false;
		}

		// A raised enrage flag is consumed, and the actual enrage is scheduled 0 to 1 second
		// later. For example, a flag seen at Time.time 10 with a roll of 0.4 fires on the first
		// call after 10.4.
		if (Buff_NeedEnraged)
		{
			Buff_NeedEnraged = false;

			Buff_NeedEnragedTime = UnityEngine.Random.Range(0f, 1f) + Time.time;

			return false;
		}
		else
		{
			if (Buff_NeedEnragedTime < Time.time)
			{
				// Pushing the deadline to infinity makes each scheduled enrage fire only once.
				Buff_NeedEnragedTime = Mathf.Infinity;

				return true;
			}
		}

		return false;
	}
#endregion

#region dance
	private void Enter_dance()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1));

		// Non-elite characters drop their weapon before dancing; elites keep theirs.
		if (WeaponItemInHandEntity && !(this is EliteEntity))
		{
			DropWeaponItem();
		}

		AnimatorPlay(_Hash_dance);

		// The start time lets Update_dance hand control back to a player after one second.
		AnimStateStartTime = Time.time;

		MoveEnabled = false;
		CheckPlayerInputBlockAndRollEnabled = false;

		Enter_dance_OnAnimStateEnter();
	}

	protected virtual void Enter_dance_OnAnimStateEnter()
	{}

	protected virtual void Update_dance()
	{
		// Losing the dance buff ends the state, but the rest of the method still runs in this
		// frame.
		if (!HasBuff(eBuffType.dance))
		{
			SetAnimState(eAnimState.idle);
		}

		// Only players get movement back, once more than one second has passed since entry:
		// entered at 5.0, they are free just after 6.0.
		if (this is PlayerEntity)
		{
			if (AnimStateStartTime + 1 < Time.time)
			{
				MoveEnabled = true;
				CheckPlayerInputBlockAndRollEnabled = true;
			}
		}

		if (CheckMoveEnabled())
		{
			return;
		}
	}

	protected virtual void Exit_dance()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		// Stops the dance buff so it does not outlive the state when something else ends the
		// dance.
		StopBuffByType(eBuffType.dance);

		AnimStateStartTime = 0;

		MoveEnabled = false;
		CheckPlayerInputBlockAndRollEnabled = false;

		SetAnimatorSpeed(1);
	}

	protected bool Update_NeedDance()
	{
		if (IsUnstoppable())
		{
			return false;
		}

		if (IsAnimStateChanging())
		{
			return false;
		}

		// Consumes the flag, so each request starts one dance.
		if (Buff_NeedDance)
		{
			Buff_NeedDance = false;

			return true;
		}

		return false;
	}
#endregion

#region maul
	private void Enter_maul()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1));

		if (WeaponItemInHandEntity && !(this is EliteEntity))
		{
			DropWeaponItem();
		}

		AnimatorPlay(_Hash_maul);

		AnimStateStartTime = Time.time;
	}

	/// <summary>
	/// No update logic; the maul state ends only when another caller changes the state.
	/// </summary>
	protected virtual void Update_maul()
	{}

	protected virtual void Exit_maul()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		AnimStateStartTime = 0;

		SetAnimatorSpeed(1);
	}
#endregion

#region hang_up
	private void Enter_hang_up()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		// The character cannot be damaged while hanging in; Exit_hang_up restores this as its last
		// step.
		SetDamageable(false);

		SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1));

		AnimatorPlay(_Hash_hang_up);

		// Gravity is off so the animation alone drives height, while the shadow is pinned to the
		// ground point below.
		UseGravity(false);

		SetShadowVisible(true);

		CalculateGroundPos(transform.position, false);

		SetShadowPositionToGroundPos();

		// Ally enemies fade their shadow over 2 and, when the clip ends, are destroyed instead of
		// attacking.
		if ((this is EnemyEntity) && (this as EnemyEntity)._EnemyCategory == EnemyEntity.eEnemyCategory.ally)
		{
			if (Shadow)
			{
				Shadow.FadeOut(2);
			}
		}
	}

	protected virtual void Update_hang_up()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_hang_up)
		{
			return;
		}

		CalculateGroundPos(transform.position, false);

		SetShadowPositionToGroundPos();

		if (!IsMidAir())
		{
			// Marks mid-air once the body is more than Constants.MidAirDistance above the ground
			// point; this state only ever sets the flag.
			if (transform.position.y - GroundPos.y > Constants.MidAirDistance)
			{
				SetMidAir(true);
			}
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			if ((this is EnemyEntity) && (this as EnemyEntity)._EnemyCategory == EnemyEntity.eEnemyCategory.ally)
			{
				// The Destroying check keeps the fade-out from starting again on later frames
				// while the clip stays at its end.
				if (!Destroying)
				{
					FadeOutAndDestroy(0.1f);
				}
			}
			else
			{
				SetAnimState(eAnimState.hang_attack);
			}
		}
	}

	protected virtual void Exit_hang_up()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		UseGravity(true);

		SetShadowVisible(false);

		SetAnimatorSpeed(1);

		if (WeaponItemInHandEntity)
		{
			DeleteWeaponItemInHand();
		}

		if (!WeaponItemInHand && AutoGeneratedWeaponTypes.Length > 0)
		{
			GenerateWeaponItemInHand(GameManager._Instance.GetWeaponPrefab(AutoGeneratedWeaponTypes[UnityEngine.Random.Range(0, AutoGeneratedWeaponTypes.Length)]));
		}

		SetDamageable(true);
	}
#endregion

#region hang_down
	private void Enter_hang_down()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		SetDamageable(false);

		SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1));

		// Armed characters play the weapon's own hang-down clip, and Update_hang_down checks for
		// the matching hash.
		if (WeaponItemInHandEntity)
		{
			AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_hang_down());
		}
		else
		{
			AnimatorPlay(_Hash_hang_down);
		}

		UseGravity(false);

		SetShadowVisible(true);

		CalculateGroundPos(transform.position, false);

		SetShadowPositionToGroundPos();
	}

	protected virtual void Update_hang_down()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (WeaponItemInHandEntity)
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_hang_down())
			{
				return;
			}
		}
		else
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_hang_down)
			{
				return;
			}
		}

		CalculateGroundPos(transform.position, false);

		SetShadowPositionToGroundPos();

		if (!IsMidAir())
		{
			if (transform.position.y - GroundPos.y > Constants.MidAirDistance)
			{
				SetMidAir(true);
			}
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			// At clip end, reinforcement and army_commando enemies attack from hanging, and other
			// enemy types drop with jump_down; a non-enemy stays in this state.
			if (this is EnemyEntity)
			{
				switch ((this as EnemyEntity)._EnemyType)
				{
				case GameManager.eEnemyType.reinforcement:
				case GameManager.eEnemyType.army_commando:
					SetAnimState(eAnimState.hang_attack);

					break;
				default:
					SetAnimState(eAnimState.jump_down);

					break;
				}
			}
		}
	}

	protected virtual void Exit_hang_down()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		UseGravity(true);

		SetShadowVisible(false);

		SetAnimatorSpeed(1);

		SetDamageable(true);
	}
#endregion

#region hang_attack
	private void Enter_hang_attack()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1));

		// The hash is read from the held weapon, so entry relies on WeaponItemInHandEntity being
		// set.
		AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_hang_attack());

		UseGravity(false);

		SetShadowVisible(true);

		CalculateGroundPos(transform.position, false);

		SetShadowPositionToGroundPos();
	}

	protected virtual void Update_hang_attack()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		// With no weapon held, the hash check is skipped and the rest runs every frame.
		if (WeaponItemInHandEntity)
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_hang_attack())
			{
				return;
			}
		}

		CalculateGroundPos(transform.position, false);

		SetShadowPositionToGroundPos();

		float Height = transform.position.y - GroundPos.y;

		// Here the mid-air flag follows height both ways: it is set above Constants.MidAirDistance
		// and cleared at or below it.
		if (!IsMidAir() &&
			Height > Constants.MidAirDistance)
		{
			SetMidAir(true);
		}
		else if (IsMidAir() &&
			Height <= Constants.MidAirDistance)
		{
			SetMidAir(false);
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.jump_down);
		}
	}

	protected virtual void Exit_hang_attack()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		SetAnimatorSpeed(1);

		UseGravity(true);

		SetShadowVisible(false);

		SetMidAir(false);
	}
#endregion

#region drone_call
	private void Enter_drone_call()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		// While unstoppable, Update_NeedEnraged and Update_NeedDance both return false, so neither
		// can interrupt the call.
		SetUnstoppable(true);

		SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1));

		AnimatorPlay(_Hash_drone_call);

		// Spawns SpecObjectPrefab one unit behind the caller (x - 1 when facing right, x + 1 when
		// facing left), Constants.EntityCreateYFromGround above the ground point, parented under
		// the map data.
		GameObject p = GameManager._Instance.CreateGameObject(SpecObjectPrefab,
			new Vector3(transform.position.x +
							(GetFacingRight() ?
									-1 :
									1),
						GroundPos.y + Constants.EntityCreateYFromGround,
						transform.position.z),
			Quaternion.identity,
			GameManager.eParentType.mapdata, this.MapData);

		SpecialEntity s = p.GetComponent<SpecialEntity>();

		// The team leader is set before Initialize runs; afterwards the spawned entity is flipped
		// to face the same way as its leader.
		s.SetTeamLeaderEntity(this);
		s.Initialize();

		if (s.GetFacingRight() != GetFacingRight())
		{
			s.Flip();
		}

		// Resetting the saved time makes drone_control start from the beginning of its clip after
		// a fresh call.
		SpecObjectAnimSavedPlayTime = 0;
	}

	protected virtual void Update_drone_call()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_drone_call)
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.drone_control);
		}
	}

	protected virtual void Exit_drone_call()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		SetAnimatorSpeed(1);

		SetUnstoppable(false);
	}
#endregion

#region drone_control
	private void Enter_drone_control()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1));

		// Starts at SpecObjectAnimSavedPlayTime: 0 after drone_call, or the interrupted position
		// when coming back from drone_hit.
		AnimatorPlay(_Hash_drone_control, 0, SpecObjectAnimSavedPlayTime);

		// Height shrinks to 70 percent (2.0 becomes 1.4) while controlling; the original is kept
		// in _HeightTemp and restored in Exit_drone_control.
		_HeightTemp = _Height;
		_Height *= 0.7f;
	}

	protected virtual void Update_drone_control()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_drone_control)
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.idle);
		}
	}

	protected virtual void Exit_drone_control()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		_Height = _HeightTemp;

		SetAnimatorSpeed(1);

		// Only a move to drone_hit saves the current position; any other next state leaves the
		// saved value unchanged.
		switch (_AnimStateNew)
		{
		case eAnimState.drone_hit:
			SpecObjectAnimSavedPlayTime = _Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;

			break;
		}
	}
#endregion

#region drone_hit
	private void Enter_drone_hit()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1));

		AnimatorPlay(_Hash_drone_hit);
	}

	protected virtual void Update_drone_hit()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_drone_hit)
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			// Returns to drone_control, which resumes from the position saved when the hit began.
			SetAnimState(eAnimState.drone_control);
		}
	}

	protected virtual void Exit_drone_hit()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		SetAnimatorSpeed(1);
	}
#endregion

#region special_weapon_deploy
	private void Enter_special_weapon_deploy()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		SetUnstoppable(true);

		AnimatorPlay(_Hash_special_weapon_deploy);

		// The special object becomes the weapon in hand, and the saved time is reset so the first
		// attack starts from its beginning.
		GenerateWeaponItemInHand(SpecObjectPrefab);

		SpecObjectAnimSavedPlayTime = 0;
	}

	protected virtual void Update_special_weapon_deploy()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_special_weapon_deploy)
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			SetAnimState(eAnimState.special_weapon_attack);
		}
	}

	protected virtual void Exit_special_weapon_deploy()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		SetUnstoppable(false);

		// The deployed weapon is kept only when moving straight on to special_weapon_attack; any
		// other next state drops it.
		if (WeaponItemInHandEntity && _AnimStateNew != eAnimState.special_weapon_attack)
		{
			DropWeaponItem();
		}
	}
#endregion

#region special_weapon_attack
	private void Enter_special_weapon_attack()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		AttackStartTime = Time.time;
		AttackStartPosX = transform.position.x;

		// The character clip and the weapon animation both start at SpecObjectAnimSavedPlayTime,
		// which keeps them in step when resuming after special_weapon_hit.
		AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_attack(), 0, SpecObjectAnimSavedPlayTime);

		WeaponItemInHandEntity.StartWeaponAttackAnim(SpecObjectAnimSavedPlayTime);

		// Melee weapons only: targets are searched within AttackDistance + 0.3, so a reach of 1.5
		// becomes 1.8. Ranged weapons skip this.
		if (!WeaponItemInHandEntity.IsRangedWeapon())
		{
			SetEnemyWillBeDamaged(false, WeaponItemInHandEntity.AttackDistance + 0.3f, 0, true, Constants.DistanceXMatch, Constants.DistanceXMatch, false);
		}
	}

	protected virtual void Update_special_weapon_attack()
	{
	}

	protected virtual void Exit_special_weapon_attack()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		// Going to special_weapon_hit saves the attack position for resuming; any other next state
		// drops the weapon.
		switch (_AnimStateNew)
		{
		case eAnimState.special_weapon_hit:
			if (WeaponItemInHandEntity)
			{
				SpecObjectAnimSavedPlayTime = _Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
			}

			break;
		default:
			if (WeaponItemInHandEntity)
			{
				DropWeaponItem();
			}

			break;
		}

		AttackStartTime = 0;

		// Clears the start time and target search set up on entry.
		EnemyWillBeDamaged = null;
	}

	/// <summary>
	/// Both handlers do nothing while the animator hash is invalid, a state change is pending, or
	/// the state changed since the last LateUpdate, so they act only on a state that is still
	/// current. This one makes the character unstoppable.
	/// </summary>
	private void OnAttackDeployedWeapon_DamageDisabled()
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

		SetUnstoppable(true);
	}

	private void OnAttackDeployedWeapon_DamageEnabled()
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

		// Ends unstoppability and drops the deployed weapon.
		SetUnstoppable(false);

		DropWeaponItem();
	}
#endregion

#region special_weapon_hit
	private void Enter_special_weapon_hit()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1));

		// The hit clip and the weapon's hit state both come from the held weapon.
		AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_hit());

		WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.hit);
	}

	protected virtual void Update_special_weapon_hit()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_hit())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			// Back to the attack, which resumes from the position saved in
			// Exit_special_weapon_attack.
			SetAnimState(eAnimState.special_weapon_attack);
		}
	}

	protected virtual void Exit_special_weapon_hit()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		SetAnimatorSpeed(1);
	}
#endregion

#region door_exit
	private void Enter_door_exit()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		SetSortingOrder(transform.position.z);

		if (WeaponItemInHandEntity)
		{
			AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_idle());
		}
		else
		{
			AnimatorPlay(_Hash_idle);
		}

		// Passing true includes inactive children. Child items leave the map's item list and the
		// character leaves the damageable list; Exit_door_exit adds both back the same way.
		var itementitys = GetComponentsInChildren<ItemEntity>(true);

		foreach (var item in itementitys)
		{
			this.MapData.GetItems().Remove(item);
		}

		this.MapData.RemoveDamageableEntity(this);
	}

	protected virtual void Update_door_exit()
	{}

	protected virtual void Exit_door_exit()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		var itementitys = GetComponentsInChildren<ItemEntity>(true);

		foreach (var item in itementitys)
		{
			this.MapData.GetItems().Add(item);
		}

		this.MapData.AddDamageableEntity(this);
	}
#endregion

#region door_enter
	private void Enter_door_enter()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		StopRunning();

		// Move speed is sampled once on entry and used by Update_door_enter every frame.
		_CurrentMoveSpeed = GetMoveSpeed();

		SetAnimatorSpeed(Multiplier);

		if (WeaponItemInHandEntity)
		{
			AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_move());
		}
		else
		{
			AnimatorPlay(_Hash_move);
		}

		MovingBackNow = false;

		this.MapData.RemoveDamageableEntity(this);

		// Door slot number: _PlayerId + 1 for players, so player 0 uses slot 1; non-players always
		// use slot 1.
		int player_id_1 = 1;
		if (this is PlayerEntity)
		{
			player_id_1 = (this as PlayerEntity)._PlayerId + 1;
		}

		// SpawnToPlayPos first holds the spawn point, where the character is snapped to the
		// ground; it is then reused as the walk target.
		SpawnToPlayPos = GameManager._Instance.GetDoorEnterSpawnPos(player_id_1);

		CalculateGroundPos(SpawnToPlayPos, false);
		transform.position = GroundPos;

		SetSortingOrder(transform.position.z);

		SpawnToPlayPos = GameManager._Instance.GetDoorEnterPlayPos(player_id_1);

		if (this.MapData.BossUIPrefab != null)
		{
			// With a boss UI prefab, MonoBehaviour.Invoke runs StartBossUIInProgress on the map
			// data one second later.
			this.MapData.Invoke("StartBossUIInProgress", 1);
		}
	}

	protected virtual void Update_door_enter()
	{
		float MovX = 0;
		float MovZ = 0;
		Vector3 EnterPos = SpawnToPlayPos;

		{
			float DiffZ = EnterPos.z - transform.position.z;
			float DiffX = EnterPos.x - transform.position.x;

			// Z moves whenever its gap exceeds 0.1, and x only when its gap exceeds 0.1 and the z
			// gap. With gaps of x 2 and z 3, the character walks along z alone until the z gap
			// drops below 2, then moves diagonally.
			if (Mathf.Abs(DiffZ) > 0.1f)
			{
				MovZ = DiffZ;
			}

			if (Mathf.Abs(DiffX) > 0.1f && Mathf.Abs(DiffX) > Mathf.Abs(DiffZ))
			{
				MovX = DiffX;
			}
		}

		// Arrival means both gaps are within 0.1: maps with a boss UI go idle, and others switch
		// to move.
		if (Mathf.Abs(MovX) == 0 && Mathf.Abs(MovZ) == 0)
		{
			if (this.MapData.BossUIPrefab != null)
			{
				SetAnimState(eAnimState.idle);
			}
			else
			{
				SetAnimState(eAnimState.move);
			}
		
			return;
		}

		_CurrentMovementDirection.Set(MovX, 0, MovZ);
		// Normalizing before scaling by speed and deltaTime keeps diagonal steps as long as
		// straight ones.
		_CurrentMovementDirection = _CurrentMovementDirection.normalized * _CurrentMoveSpeed * Time.deltaTime;

		_NextPlannedPos = transform.position + _CurrentMovementDirection;

		// Sorting order is refreshed only when the step changes z.
		if (Mathf.Abs(_NextPlannedPos.z - transform.position.z) > 0)
		{
			SetSortingOrder(_NextPlannedPos.z);
		}

		transform.position = _NextPlannedPos;
		
		// Faces the x direction of travel; steps along z alone keep the current facing.
		if (MovX > 0 && !GetFacingRight() || MovX < 0 && GetFacingRight())
		{
			Flip();
		}
	}

	protected virtual void Exit_door_enter()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		this.MapData.AddDamageableEntity(this);

		SetAnimatorSpeed(1);

		// Resets the per-room damage flags once the walk-in finishes.
		DamagedInThisRoom = false;
		AlmostFatalDamageInThisRoom = false;

		Exit_door_enter_OnAnimStateExit();
	}

	protected virtual void Exit_door_enter_OnAnimStateExit()
	{}
#endregion

#region spawn_enter
	private void Enter_spawn_enter()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		StopRunning();

		_CurrentMoveSpeed = GetMoveSpeed();

		SetAnimatorSpeed(Multiplier);

		if (WeaponItemInHandEntity)
		{
			AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_move());
		}
		else
		{
			AnimatorPlay(_Hash_move);
		}

		MovingBackNow = false;

		this.MapData.RemoveDamageableEntity(this);

		// The target is the enemy spawn position nearest the current location; Update_spawn_enter
		// walks there with the same axis rule and goes idle on arrival.
		SpawnToPlayPos = this.MapData.GetNearestEnemySpawnPosition(transform.position);
	}

	protected virtual void Update_spawn_enter()
	{
		float MovX = 0;
		float MovZ = 0;
		Vector3 EnterPos = SpawnToPlayPos;

		{
			float DiffZ = EnterPos.z - transform.position.z;
			float DiffX = EnterPos.x - transform.position.x;

			if (Mathf.Abs(DiffZ) > 0.1f)
			{
				MovZ = DiffZ;
			}

			if (Mathf.Abs(DiffX) > 0.1f && Mathf.Abs(DiffX) > Mathf.Abs(DiffZ))
			{
				MovX = DiffX;
			}
		}

		if (Mathf.Abs(MovX) == 0 && Mathf.Abs(MovZ) == 0)
		{
			SetAnimState(eAnimState.idle);

			return;
		}

		_CurrentMovementDirection.Set(MovX, 0, MovZ);
		_CurrentMovementDirection = _CurrentMovementDirection.normalized * _CurrentMoveSpeed * Time.deltaTime;

		_NextPlannedPos = transform.position + _CurrentMovementDirection;

		if (Mathf.Abs(_NextPlannedPos.z - transform.position.z) > 0)
		{
			SetSortingOrder(_NextPlannedPos.z);
		}

		transform.position = _NextPlannedPos;

		if (MovX > 0 && !GetFacingRight() || MovX < 0 && GetFacingRight())
		{
			Flip();
		}
	}

	protected virtual void Exit_spawn_enter()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		this.MapData.AddDamageableEntity(this);

		SetAnimatorSpeed(1);
	}
#endregion

#region prepare_to_run
	private void Enter_prepare_to_run()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1));

		AnimatorPlay(_Hash_prepare_to_run);
	}

	protected virtual void Update_prepare_to_run()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_prepare_to_run)
		{
			return;
		}

		// Switches only when the clip is done and EnableAnimStateChange is true.
		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f && EnableAnimStateChange)
		{
			// MoveBackModeEnabled is cleared both before and after SetAnimState(move), so it is
			// false when StartRunning runs, whatever the move state's entry does.
			MoveBackModeEnabled = false;

			SetAnimState(eAnimState.move);

			MoveBackModeEnabled = false;

			StartRunning();
		}
	}

	protected virtual void Exit_prepare_to_run()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		SetAnimatorSpeed(1);

		Exit_prepare_to_run_OnAnimStateExit();
	}

	protected virtual void Exit_prepare_to_run_OnAnimStateExit()
	{}
#endregion

#region do_cpr

	/// <summary>
	/// The base versions only run the enter and exit checks; subclasses override them.
	/// </summary>
	protected virtual void Enter_do_cpr()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}
	}

	protected virtual void Update_do_cpr()
	{
	}

	protected virtual void Exit_do_cpr()
	{
		if (!OnAnimStateExit())
		{
			return;
		}
	}

#endregion

#region frozen
	private void Enter_frozen()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		SetSortingOrder(transform.position.z);

		// Non-elite characters drop their weapon, and unstoppability is cleared so the frozen
		// state can be interrupted.
		if (WeaponItemInHandEntity && !(this is EliteEntity))
		{
			DropWeaponItem();
		}

		AnimatorPlay(_Hash_frozen);

		SetUnstoppable(false);
	}

	protected virtual void Update_frozen()
	{
		// Frozen lasts as long as the ice damage-over-time is active, with no clip-end check.
		if (!HasDOT(eDamageType.ice))
		{
			SetAnimState(eAnimState.idle);
		}
	}

	protected virtual void Exit_frozen()
	{
		if (!OnAnimStateExit())
		{
			return;
		}
	}
#endregion

#region frozen_hit
	private void Enter_frozen_hit()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1));

		AnimatorPlay(_Hash_frozen_hit);

		// Plays the hit_frozen effect oriented to the character's facing.
		PlayEffect("hit_frozen", GetFacingRight(), true);
	}

	protected virtual void Update_frozen_hit()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_frozen_hit)
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			// At clip end, the character goes back to frozen only while the ice effect lasts and
			// no invulnerability buff is active; otherwise it goes to idle.
			if (HasDOT(eDamageType.ice) && !HasBuff(eBuffType.invulnerability))
			{
				SetAnimState(eAnimState.frozen);
			}
			else
			{
				SetAnimState(eAnimState.idle);
			}
		}
	}

	protected virtual void Exit_frozen_hit()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		SetAnimatorSpeed(1);
	}
#endregion

#region frozen_hit_from_back
	private void Enter_frozen_hit_from_back()
	{
		if (!OnAnimStateEnter())
		{
			return;
		}

		SetAnimatorSpeed(UnityEngine.Random.Range(0.8f, 1));

		AnimatorPlay(_Hash_frozen_hit_from_back);

		PlayEffect("hit_frozen", GetFacingRight(), true);
	}

	protected virtual void Update_frozen_hit_from_back()
	{
		if (!IsCurrentAnimatorNameHashValid())
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_frozen_hit_from_back)
		{
			return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			// Same outcome rule as frozen_hit, used with the clip for hits from behind.
			if (HasDOT(eDamageType.ice) && !HasBuff(eBuffType.invulnerability))
			{
				SetAnimState(eAnimState.frozen);
			}
			else
			{
				SetAnimState(eAnimState.idle);
			}
		}
	}

	protected virtual void Exit_frozen_hit_from_back()
	{
		if (!OnAnimStateExit())
		{
			return;
		}

		SetAnimatorSpeed(1);
	}
#endregion
}
