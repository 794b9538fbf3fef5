/*
 * Runs the per-state logic of the character's animation state machine: walking, running, rolling,
 * dashing, attacks and item pickups. Each state has Enter_, Update_ and Exit_ methods, and Enter
 * and Exit do nothing when OnAnimStateEnter or OnAnimStateExit return false. Update methods poll
 * Animator layer 0, and when the expected clip's normalizedTime reaches 1 they call SetAnimState
 * to move on. Methods marked as called in animation only set phase flags, and only while no state
 * change is pending. Enter methods reset shared fields such as AttackStartTime, the AttackPhase_
 * flags, _CurrentMoveSpeed and CheckPlayerInputBlockAndRollEnabled, and Exit methods clear them.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity
{
	#region Moving

	/// <summary>
	/// Called each frame with the input axes while moving. It works in three stages: a pending
	/// start request picks a start clip; an active transition clip is polled until it finishes;
	/// otherwise the character is moved and its facing handled. The character is not moved on a
	/// frame where a transition is in progress.
	/// </summary>
	protected virtual void Update_move_common_MoveTransitionAnimationsAllowed(float horizMoving, float vertMoving)
	{
		if (MoveTransitionAnimationStartToMoveNeeded)
		{
			// Cleared at once so the start clip is chosen only once per request.
			MoveTransitionAnimationStartToMoveNeeded = false;

			// With no input at the start there is nothing to move toward, so the method goes
			// straight to idle and plays no transition.
			if (Mathf.Abs(horizMoving) == 0f && Mathf.Abs(vertMoving) == 0f)
			{
				SetAnimState(eAnimState.idle);
				return;
			}

			MoveTransitionAnimationInProgress = true;

			// Input points against the facing, for example horizMoving = -1 while facing right; a
			// horizontal input of zero counts as matching the facing.
			if ((horizMoving > 0f && !GetFacingRight()) || (horizMoving < 0f && GetFacingRight()))
			{
				// In move-back mode the facing is kept and a step-back clip plays; otherwise the
				// character turns to face the input and walks forward.
				if (MoveBackModeEnabled)
				{
					MovingBackNow = true;
					AnimatorPlay(_Hash_idle_to_move_back, animationLayer: 0, normalizedTime: 0f);
				}
				else
				{
					MovingBackNow = false;
					Flip();
					AnimatorPlay(_Hash_idle_to_move, animationLayer: 0, normalizedTime: 0f);
				}
			}
			else
			{
				MovingBackNow = false;
				AnimatorPlay(_Hash_idle_to_move, animationLayer: 0, normalizedTime: 0f);
			}
		}

		if (MoveTransitionAnimationInProgress)
		{
			// Until the Animator reports a valid state there is nothing to compare, so the check
			// waits for a later frame.
			if (!IsCurrentAnimatorNameHashValid())
				return;

			// Each transition clip leads to one follow-up: the clips into move or move-back start
			// those loops, and the clips into idle hand over to the idle state. Until the clip
			// reaches normalizedTime 1 nothing changes and the character stays in place.
			if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_idle_to_move)
			{
				if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
				{
					AnimatorPlay(_Hash_move, animationLayer: 0, normalizedTime: 0f);
					MoveTransitionAnimationInProgress = false;
				}
			}
			else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_idle_to_move_back)
			{
				if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
				{
					AnimatorPlay(_Hash_move_back, animationLayer: 0, normalizedTime: 0f);
					MoveTransitionAnimationInProgress = false;
				}
			}
			else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_to_idle)
			{
				if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
				{
					SetAnimState(eAnimState.idle);
					MoveTransitionAnimationInProgress = false;
				}
			}
			else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_back_to_idle)
			{
				if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
				{
					SetAnimState(eAnimState.idle);
					MoveTransitionAnimationInProgress = false;
				}
			}
			else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_to_move_back)
			{
				if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
				{
					AnimatorPlay(_Hash_move_back, animationLayer: 0, normalizedTime: 0f);
					MoveTransitionAnimationInProgress = false;
				}
			}
			else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_move_back_to_move)
			{
				if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
				{
					AnimatorPlay(_Hash_move, animationLayer: 0, normalizedTime: 0f);
					MoveTransitionAnimationInProgress = false;
				}
			}
		}
		else
		{
			// Releasing the input plays the stop clip that matches the current walk direction,
			// then returns without moving on this frame.
			if (Mathf.Abs(horizMoving) == 0f && Mathf.Abs(vertMoving) == 0f)
			{
				if (MovingBackNow)
					AnimatorPlay(_Hash_move_back_to_idle, animationLayer: 0, normalizedTime: 0f);
				else
					AnimatorPlay(_Hash_move_to_idle, animationLayer: 0, normalizedTime: 0f);

				MoveTransitionAnimationInProgress = true;
				return;
			}

			// GetRunSpeed sets RunSpeedCheck again while the sprint buff or runner trait applies,
			// so speed is recomputed each frame while either holds. Once neither applies, the last
			// recompute leaves the flag false and the speed stays fixed.
			if (RunSpeedCheck && Running)
			{
				RunSpeedCheck = false;
				_CurrentMoveSpeed = GetRunSpeed();
			}

			_CurrentMovementDirection.Set(horizMoving, 0f, vertMoving);
			// Y is forced to 0, so vertMoving moves along Z. Example: input (1,1), speed 4 and
			// smoothDeltaTime 0.02 give (0.707, 0, 0.707) × 0.08 ≈ (0.057, 0, 0.057).
			_CurrentMovementDirection = _CurrentMovementDirection.normalized * _CurrentMoveSpeed * Time.smoothDeltaTime;
			_NextPlannedPos = transform.position + _CurrentMovementDirection;

			FoundGoodMovePosition = true;

			// When the straight step is blocked, the step is rotated about Y from the unrotated
			// lastDir, in this order: +10, -10, +20, -20 … +50, -50 degrees. That is ten tries,
			// and the first free one is taken.
			if (IsBlockOrHigh(transform.position, _NextPlannedPos, GroundUnit))
			{
				FoundGoodMovePosition = false;

				bool sign = true;
				Vector3 lastDir = _CurrentMovementDirection;
				int angle = 10;
				while (angle <= 50)
				{
					_CurrentMovementDirection = Quaternion.Euler(0f, (sign ? 1 : -1) * angle, 0f) * lastDir;
					_NextPlannedPos = transform.position + _CurrentMovementDirection;
					if (!IsBlockOrHigh(transform.position, _NextPlannedPos, GroundUnit))
					{
						FoundGoodMovePosition = true;
						break;
					}
					sign = !sign;
					// Angle grows only after both signs have been tried. After -50 the angle
					// becomes 60 and the loop ends.
					if (sign)
						angle += 10;
				}

				// With no free direction, the planned position is the current one, so the
				// character stands still. The direction vector is rebuilt from the input but is
				// not applied.
				if (!FoundGoodMovePosition)
				{
					_CurrentMovementDirection.Set(horizMoving, 0f, vertMoving);
					_CurrentMovementDirection = _CurrentMovementDirection.normalized * _CurrentMoveSpeed * Time.smoothDeltaTime;
					_NextPlannedPos = transform.position;
				}
			}

			// The sorting order is refreshed only when depth (Z) actually changes.
			if (Mathf.Abs(_NextPlannedPos.z - transform.position.z) > 0f)
				SetSortingOrder(_NextPlannedPos.z);

			transform.position = _NextPlannedPos;

			// Facing is handled after the move. In move-back mode, changing between forward and
			// backward starts a transition clip. Without move-back mode the character just flips.
			if ((horizMoving > 0f && !GetFacingRight()) || (horizMoving < 0f && GetFacingRight()))
			{
				if (MoveBackModeEnabled)
				{
					if (!MovingBackNow)
					{
						MovingBackNow = true;
						AnimatorPlay(_Hash_move_to_move_back, animationLayer: 0, normalizedTime: 0f);
						MoveTransitionAnimationInProgress = true;
					}
				}
				else
				{
					Flip();
				}
			}
			else
			{
				// Input now matches the facing, or is purely vertical. If the character was
				// walking backward, it switches back to forward walking through a transition clip.
				if (MoveBackModeEnabled)
				{
					if (MovingBackNow)
					{
						MovingBackNow = false;
						AnimatorPlay(_Hash_move_back_to_move, animationLayer: 0, normalizedTime: 0f);
						MoveTransitionAnimationInProgress = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// The base version returns false, so the pickup Update methods only return early on it when a
	/// derived class overrides it.
	/// </summary>
	protected virtual bool CheckMoveEnabled()
	{
		return false;
	}

	void OnMoveAndBlockAndRollEnabled()
	{
		// Like the other animation events here, this one is ignored when the Animator hash isn't
		// valid, a state change is pending, or the state changed since LateUpdate. This keeps
		// events from a clip being left from setting flags for the new state.
		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (IsAnimStateChanging())
			return;
		if (IsAnimStateChangedSinceLateUpdate())
			return;

		MoveEnabled = true;
		CheckPlayerInputBlockAndRollEnabled = true;
	}

	#endregion

	#region Running and Move speed

	/// <summary>
	/// Starts running, and recomputes the speed with run bonuses before playing a run clip that
	/// depends on the weapon.
	/// </summary>
	protected void StartRunning()
	{
		if (HasBuff(eBuffType.slug))
		{
			// Under the slug buff, running is retried by method name after
			// Constants.StartRunningWaitTime until the buff is gone. Renaming the method breaks
			// this Invoke call, and StopRunning cancels it by the same name.
			Invoke("StartRunning", Constants.StartRunningWaitTime);
			return;
		}
		RunningTimeStart = Time.time;
		Running = true;
		_CurrentMoveSpeed = GetRunSpeed();

		if (WeaponItemInHandEntity)
			AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_run(), animationLayer: 0, normalizedTime: 0f);
		else
			AnimatorPlay(_Hash_run, animationLayer: 0, normalizedTime: 0f);
	}

	protected void StopRunning()
	{
		// An infinite start time marks that no run is in progress.
		RunningTimeStart = Mathf.Infinity;
		Running = false;
		CancelInvoke("StartRunning");
		_CurrentMoveSpeed = GetMoveSpeed();
	}

	/// <summary>
	/// Adds up all percentage bonuses and applies them once. Example: RunSpeed 6 with the racing
	/// helmet (+20) and the runner trait (+20) gives 6 × 0.01 × 140 = 8.4. It also sets
	/// RunSpeedCheck when a bonus from a buff or trait applied.
	/// </summary>
	public float GetRunSpeed()
	{
		float value = RunSpeed;
		float percentChange = 0f;
		if (GetExtraStatistic(eExtraStatistic.low_wind_resistance))
			percentChange += Constants.eExtraStatistic_low_wind_resistance;
		if (HasPassiveItem(ItemEntity.ePassiveType.racing_helmet))
			percentChange += 20f;
		if (HasBuff(eBuffType.sprint))
		{
			RunSpeedCheck = true;
			percentChange += Constants.eExtraStatistic_sprint;
		}
		if (GetTrait(eTrait.runner))
		{
			RunSpeedCheck = true;
			percentChange += 20f;
		}
		value *= 0.01f * (100f + percentChange);
		return value;
	}

	#endregion

	#region MoveSpeed

	public float GetMoveSpeed()
	{
		// Example: MoveSpeed 5 with Multiplier 1 under the slug buff gives 5 × 0.8 = 4.
		float value = MoveSpeed * Multiplier;
		if (HasBuff(eBuffType.slug))
		{
			value *= 0.8f;
		}
		return value;
	}

	#endregion

	#region Move

	public bool IsMoving()
	{
		// Reads the logical state only, not the clip the Animator is playing.
		return _AnimState == eAnimState.move;
	}

	#endregion

	#region Roll

	/// <summary>
	/// The character can't take damage from entry until OnRollPhase_DamageEnabled fires or the roll
	/// exits. The shadow is shown and placed on the ground below.
	/// </summary>
	protected virtual void Enter_roll()
	{
		if (OnAnimStateEnter() == false)
			return;

		_CurrentMoveSpeed = GetMoveSpeed();
		RollPhase_VerticalMovingEnabled = true;
		SetDamageable(false);

		if (WeaponItemInHandEntity)
			AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_roll(), animationLayer: 0, normalizedTime: 0f);
		else
			AnimatorPlay(_Hash_roll, animationLayer: 0, normalizedTime: 0f);

		// Random.Range with ints excludes the upper bound, so this picks "roll_1" or "roll_2".
		SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "roll_" + Random.Range(1, 3), true, true, false);

		// This hook runs after the roll clip starts but before the shadow is placed.
		Enter_roll_OnAnimStateEnter();

		SetShadowVisible(true);
		CalculateGroundPos(transform.position, false);
		SetShadowPositionToGroundPos();
	}

	protected virtual void Enter_roll_OnAnimStateEnter()
	{

	}

	protected virtual void Update_roll()
	{
		CalculateGroundPos(transform.position, false);
		SetShadowPositionToGroundPos();

		// Mid-air is set when the height above the ground is greater than Constants.MidAirDistance
		// and cleared at or below it. It only toggles when the height crosses that line.
		float diffUnitY = transform.position.y - GroundPos.y;
		if (!IsMidAir() && diffUnitY > Constants.MidAirDistance)
			SetMidAir(true);
		else if (IsMidAir() && diffUnitY <= Constants.MidAirDistance)
			SetMidAir(false);

		if (!IsCurrentAnimatorNameHashValid())
			return;

		// The finished-clip check compares against the same clip Enter_roll chose, with or without
		// a weapon.
		if (WeaponItemInHandEntity)
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_roll())
				return;
		}
		else
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_roll)
				return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			SetAnimState(eAnimState.idle);
		}
	}

	/// <summary>
	/// Restores damage, speed, shadow and mid-air on exit, so the roll ends in a normal state even
	/// when its animation events never fired.
	/// </summary>
	protected virtual void Exit_roll()
	{
		if (OnAnimStateExit() == false)
			return;

		RollPhase_VerticalMovingEnabled = false;
		_CurrentMoveSpeed = 0f;
		SetDamageable(true);
		SetShadowVisible(false);
		SetMidAir(false);

		Exit_roll_OnAnimStateExit();
	}

	protected virtual void Exit_roll_OnAnimStateExit()
	{

	}

	//- CALLED IN ANIMATION

	void OnRollPhase_DamageEnabled()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (IsAnimStateChanging())
			return;
		if (IsAnimStateChangedSinceLateUpdate())
			return;

		// Ends the invulnerability before the roll clip finishes, at the point the clip sets.
		SetDamageable(true);
	}

	void OnRollPhase_VerticalMovingDisabled()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (IsAnimStateChanging())
			return;
		if (IsAnimStateChangedSinceLateUpdate())
			return;

		// Ends the vertical movement allowed during the roll, at a point the clip sets.
		RollPhase_VerticalMovingEnabled = false;
	}

	#endregion

	#region Dash Forward and Back

	protected virtual void Enter_dash_forward()
	{
		if (OnAnimStateEnter() == false)
			return;

		AnimatorPlay(_Hash_dash_forward, animationLayer: 0, normalizedTime: 0f);
	}

	/// <summary>
	/// Returns to idle once the dash clip finishes. Frames where the Animator is still on another
	/// clip are skipped.
	/// </summary>
	protected virtual void Update_dash_forward()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_dash_forward)
			return;

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			SetAnimState(eAnimState.idle);
		}
	}

	protected virtual void Exit_dash_forward()
	{
		if (OnAnimStateExit() == false)
			return;

		// Clears the unstoppable flag on leaving. Enter_dash_forward does not set it itself.
		SetUnstoppable(false);
	}

	protected virtual void Enter_dash_back()
	{
		if (OnAnimStateEnter() == false)
			return;

		AnimatorPlay(_Hash_dash_back, animationLayer: 0, normalizedTime: 0f);
	}

	protected virtual void Update_dash_back()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_dash_back)
			return;

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			SetAnimState(eAnimState.idle);
		}
	}

	protected virtual void Exit_dash_back()
	{
		if (OnAnimStateExit() == false)
			return;

		// Same as the forward dash: the unstoppable flag is cleared on exit, not set on entry.
		SetUnstoppable(false);
	}

	#endregion

	#region AttackRun

	void Enter_attack_run()
	{
		if (OnAnimStateEnter() == false)
			return;

		CheckPlayerInputBlockAndRollEnabled = true;
		AttackStartTime = Time.time;
		// The start mark is one unit behind the facing. For example, at x = 3 facing right it is
		// 2.
		AttackStartPosX = transform.position.x + (GetFacingRight() ? (-1f) : (1f));

		AnimatorPlay(_Hash_r_attack, animationLayer: 0, normalizedTime: 0f);

		Enter_attack_run_OnAnimStateEnter();
	}

	protected virtual void Enter_attack_run_OnAnimStateEnter()
	{
	}

	/// <summary>
	/// Pushes the character along its facing at the current speed, which running sets. Hitting a
	/// block ends the attack in idle. When the clip finishes, the character goes back to move.
	/// </summary>
	protected virtual void Update_attack_run()
	{
		// The move happens before the clip check, so the character slides even on frames before
		// the Animator reports the attack clip.
		_NextPlannedPos = transform.position;
		_NextPlannedPos.x += (GetFacingRight() ? 1 : -1) * _CurrentMoveSpeed * Time.smoothDeltaTime;

		if (!IsBlockOrHigh(transform.position, _NextPlannedPos, GroundUnit))
			transform.position = _NextPlannedPos;
		else
		{
			SetAnimState(eAnimState.idle);
			return;
		}

		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_r_attack)
			return;

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			SetAnimState(eAnimState.move);
		}
	}

	protected virtual void Exit_attack_run()
	{
		if (OnAnimStateExit() == false)
			return;

		// Running continues only when the next state is move. Otherwise StopRunning resets the
		// speed to walking speed, and the line after sets it to zero.
		if (_AnimStateNew != eAnimState.move)
		{
			StopRunning();
			_CurrentMoveSpeed = 0f;
		}

		AttackStartTime = 0f;
		CheckPlayerInputBlockAndRollEnabled = false;
	}

	#endregion

	#region AttackLight

	/// <summary>
	/// Resets every attack phase flag and starts the light combo at phase 1. Animation events then
	/// open the windows and advance the phase.
	/// </summary>
	void Enter_attack_light()
	{
		if (OnAnimStateEnter() == false)
			return;

		CheckPlayerInputBlockAndRollEnabled = true;
		AttackStartTime = Time.time;
		AttackStartPosX = transform.position.x + (GetFacingRight() ? (-1f) : (1f));
		OnAttackEndDisabledBecauseOfCombo = false;
		AttackPhase_MoveEnabled = false;
		AttackPhase_AttackEnabled = false;
		AttackPhase_CounterAttackPossible = false;
		AttackComboPhaseLight = 1;

		AnimatorPlay(_Hash_attack, animationLayer: 0, normalizedTime: 0f);

		Enter_attack_light_OnAnimStateEnter();
	}

	protected virtual void Enter_attack_light_OnAnimStateEnter()
	{

	}

	protected virtual void Update_attack_light()
	{
	}

	protected virtual void Exit_attack_light()
	{
		if (OnAnimStateExit() == false)
			return;

		// Puts back the same defaults Enter set and drops the pending damage target, so the next
		// attack starts fresh.
		OnAttackEndDisabledBecauseOfCombo = false;
		AttackComboPhaseLight = 1;
		AttackPhase_MoveEnabled = false;
		AttackPhase_AttackEnabled = false;
		AttackPhase_CounterAttackPossible = false;
		AutoComboAttack = 0;
		AttackStartTime = 0f;

		EnemyWillBeDamaged = null;

		CheckPlayerInputBlockAndRollEnabled = false;

		Exit_attack_light_OnAnimStateExit();
	}

	protected virtual void Exit_attack_light_OnAnimStateExit()
	{
	}

	//- CALLED IN ANIMATION

	void OnAttackComboPhaseLight()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (IsAnimStateChanging())
			return;
		if (IsAnimStateChangedSinceLateUpdate())
			return;

		// Each combo event opens the attack window and advances the phase. For example, two events
		// take phase 1 to 3.
		AttackPhase_AttackEnabled = true;
		AttackComboPhaseLight++;
	}

	void OnAttackPhase_AttackEnabled()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (IsAnimStateChanging())
			return;
		if (IsAnimStateChangedSinceLateUpdate())
			return;

		AttackPhase_AttackEnabled = true;
	}

	void OnAttackPhase_AttackDisabled()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (IsAnimStateChanging())
			return;
		if (IsAnimStateChangedSinceLateUpdate())
			return;

		AttackPhase_AttackEnabled = false;
	}

	void OnAttackPhase_MoveEnabled()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (IsAnimStateChanging())
			return;
		if (IsAnimStateChangedSinceLateUpdate())
			return;

		AttackPhase_MoveEnabled = true;
	}

	void OnAttackPhase_CounterAttackPossible()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (IsAnimStateChanging())
			return;
		if (IsAnimStateChangedSinceLateUpdate())
			return;

		// Also plays the held weapon's attack sound at this point in the clip.
		AttackPhase_CounterAttackPossible = true;

		if (WeaponItemInHandEntity != null)
			WeaponItemInHandEntity.PlayWeaponAttackAnimSound();
	}

	void OnAttackEnd()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (IsAnimStateChanging())
			return;
		if (IsAnimStateChangedSinceLateUpdate())
			return;
		// While a combo has disabled it, the end event is ignored and the combo carries on.
		if (OnAttackEndDisabledBecauseOfCombo)
			return;

		// Only the five attack states listed below return to idle. In any other state the event
		// changes nothing.
		switch (_AnimState)
		{
			default: return;
			case eAnimState.attack_light:
			case eAnimState.attack_heavy:
			case eAnimState.attack_back:
			case eAnimState.weapon_item_attack:
			case eAnimState.special_weapon_attack:
				break;
		}

		SetAnimState(eAnimState.idle);
	}

	#endregion

	#region AttackHeavy

	/// <summary>
	/// Heavy version of the light attack entry: the same flag resets, with its own combo counter
	/// starting at 1.
	/// </summary>
	void Enter_attack_heavy()
	{
		if (OnAnimStateEnter() == false)
			return;

		CheckPlayerInputBlockAndRollEnabled = true;
		AttackStartTime = Time.time;
		AttackStartPosX = transform.position.x + (GetFacingRight() ? (-1f) : (1f));
		OnAttackEndDisabledBecauseOfCombo = false;
		AttackPhase_MoveEnabled = false;
		AttackPhase_AttackEnabled = false;
		AttackPhase_CounterAttackPossible = false;
		AttackComboPhaseHeavy = 1;

		AnimatorPlay(_Hash_h_attack, animationLayer: 0, normalizedTime: 0f);

		Enter_attack_heavy_OnAnimStateEnter();
	}

	protected virtual void Enter_attack_heavy_OnAnimStateEnter()
	{

	}

	protected virtual void Update_attack_heavy()
	{
	}

	protected virtual void Exit_attack_heavy()
	{
		if (OnAnimStateExit() == false)
			return;

		// Resets the same fields as the light attack exit, with the heavy combo counter in place
		// of the light one.
		OnAttackEndDisabledBecauseOfCombo = false;
		AttackComboPhaseHeavy = 1;
		AttackPhase_MoveEnabled = false;
		AttackPhase_AttackEnabled = false;
		AttackPhase_CounterAttackPossible = false;
		AutoComboAttack = 0;
		AttackStartTime = 0f;

		EnemyWillBeDamaged = null;

		CheckPlayerInputBlockAndRollEnabled = false;

		Exit_attack_heavy_OnAnimStateExit();
	}

	protected virtual void Exit_attack_heavy_OnAnimStateExit()
	{
	}

	//- CALLED IN ANIMATION

	void OnAttackComboPhaseHeavy()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (IsAnimStateChanging())
			return;
		if (IsAnimStateChangedSinceLateUpdate())
			return;

		// Opens the attack window and advances the heavy combo phase by one.
		AttackPhase_AttackEnabled = true;
		AttackComboPhaseHeavy++;
	}

	#endregion

	#region AttackBack

	void Enter_attack_back()
	{
		if (OnAnimStateEnter() == false)
			return;

		AttackStartTime = Time.time;
		// Unlike the other attacks, the start mark is the current X with no offset.
		AttackStartPosX = transform.position.x;
		AttackPhase_MoveEnabled = false;
		AttackPhase_AttackEnabled = false;
		AttackPhase_CounterAttackPossible = false;

		AnimatorPlay(_Hash_back_attack, animationLayer: 0, normalizedTime: 0f);

		Enter_attack_back_OnAnimStateEnter();
		// The flip comes after the hook, so overrides see the facing from before the turn.
		Flip();
	}

	protected virtual void Enter_attack_back_OnAnimStateEnter()
	{

	}

	protected virtual void Update_attack_back()
	{
	}

	protected virtual void Exit_attack_back()
	{
		if (OnAnimStateExit() == false)
			return;

		// Leaves CheckPlayerInputBlockAndRollEnabled and the combo counters alone, since
		// Enter_attack_back never set them.
		AttackPhase_MoveEnabled = false;
		AttackPhase_AttackEnabled = false;
		AttackPhase_CounterAttackPossible = false;
		AutoComboAttack = 0;
		AttackStartTime = 0f;

		EnemyWillBeDamaged = null;
	}

	#endregion

	#region AttackSpecial

	void Enter_attack_special()
	{
		if (OnAnimStateEnter() == false)
			return;

		// The last-use time is stamped on entry and again on exit.
		_SpecialAttackLastTime = Time.time;
		AttackStartTime = Time.time;
		AttackStartPosX = transform.position.x;

		AnimatorPlay(_Hash_s_attack_ph1, animationLayer: 0, normalizedTime: 0f);
		SetUnstoppable(true);
		PlayEffect("unstoppable", GetFacingRight(), true);

		SpecialAttackedPlayer = null;

		Enter_attack_special_OnAnimStateEnter();
	}

	protected virtual void Enter_attack_special_OnAnimStateEnter()
	{
	}

	protected virtual void Update_attack_special()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;

		// Phase 1 finishing goes to idle, and the last phase finishing goes to standup. Clips
		// between them just play on.
		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_s_attack_ph1)
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				SetAnimState(eAnimState.idle);
			}
		}
		else if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == _Hash_s_attack_ph_last)
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
			{
				SetAnimState(eAnimState.standup);
			}
		}
	}

	protected virtual void Exit_attack_special()
	{
		if (OnAnimStateExit() == false)
			return;

		// Releases a player still held by this attack when the state is left.
		if (SpecialAttackedPlayer != null)
			SpecialAttackedPlayer.FinalizeUnderAttackSpecialBecauseEnemyDamagedFromOther();

		_SpecialAttackLastTime = Time.time;
		AttackStartTime = 0f;
		SetUnstoppable(false);
	}

	#endregion

	protected virtual void Enter_under_attack_special()
	{
		// This state only runs the shared enter guard; its Update and Exit hold no further logic.
		if (OnAnimStateEnter() == false)
			return;
	}

	protected virtual void Update_under_attack_special()
	{
	}

	protected virtual void Exit_under_attack_special()
	{
		if (OnAnimStateExit() == false)
			return;
	}

	#region ItemPickups

	/// <summary>
	/// Locks movement and input, attaches the held item to the character, and plays a pickup sound
	/// chosen by item type. Pet items use the default sound.
	/// </summary>
	void Enter_inventory_item_pickup()
	{
		if (OnAnimStateEnter() == false)
			return;

		MoveEnabled = false;
		CheckPlayerInputBlockAndRollEnabled = false;

		AddInventoryItem(InventoryItemInHandEntity);

		if (WeaponItemInHandEntity)
			AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_pickup(), animationLayer: 0, normalizedTime: 0f);
		else
			AnimatorPlay(_Hash_inventory_item_pickup, animationLayer: 0, normalizedTime: 0f);

		switch (InventoryItemInHandEntity._ItemType)
		{
			default:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "pick_up_item", true, true, false);
				break;
			case ItemEntity.eItemType.cloth:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "pick_up_cloth", true, true, false);
				break;
			case ItemEntity.eItemType.blueprint_item:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "pick_up_blueprint", true, true, false);
				break;
			case ItemEntity.eItemType.pet_item:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "pick_up_item", true, true, false);
				break;
		}
	}

	protected virtual void Update_inventory_item_pickup()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;

		if (WeaponItemInHandEntity)
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_pickup())
				return;
		}
		else
		{
			if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_inventory_item_pickup)
				return;
		}

		// Cloth pickups always wait for the clip to end. Other items return early whenever
		// CheckMoveEnabled is true.
		if (InventoryItemInHandEntity._ItemType == ItemEntity.eItemType.cloth)
		{
			//do nothing
		}
		else
		{
			if (CheckMoveEnabled())
				return;
		}

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			// Picking up cloth leads to the happy state. Any other item leads to idle.
			if (InventoryItemInHandEntity._ItemType == ItemEntity.eItemType.cloth)
				SetAnimState(eAnimState.happy);
			else
				SetAnimState(eAnimState.idle);
		}
	}

	protected virtual void Exit_inventory_item_pickup()
	{
		if (OnAnimStateExit() == false)
			return;

		// Drops the reference once the item has been stored.
		InventoryItemInHandEntity = null;
		MoveEnabled = false;
		CheckPlayerInputBlockAndRollEnabled = false;
	}

	/// <summary>
	/// Hides the item, matches its facing to the character, and makes it and its shadow children of
	/// the character at local origin.
	/// </summary>
	protected virtual void AddInventoryItem(ItemEntity item)
	{
		item.SetItemInUse(true);
		item.SetVisible(false);
		item.SetShadowVisible(false);
		item.SetAnimState(ItemEntity.eAnimState.idle);
		if (item.GetFacingRight() != GetFacingRight())
			item.Flip();

		// World position and rotation are reset before parenting. Because the parent setter keeps
		// world pose, local position and rotation are zeroed again afterwards.
		item.transform.position = Vector3.zero;
		item.transform.rotation = Quaternion.identity;
		item.ModifyAnimNodeRotation(0f, 0f, 0f);
		item.UniqueSortingOrder = false;
		item.transform.parent = transform;
		if (item.Shadow)
			item.Shadow.transform.parent = transform;
		item.transform.localPosition = Vector3.zero;
		item.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// The weapon is marked as held but can't be used until Exit_weapon_item_pickup marks it
	/// usable.
	/// </summary>
	void Enter_weapon_item_pickup()
	{
		if (OnAnimStateEnter() == false)
			return;

		MoveEnabled = false;
		CheckPlayerInputBlockAndRollEnabled = false;
		WeaponItemInHand = true;
		WeaponItemInHandUsable = false;

		AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_pickup(), animationLayer: 0, normalizedTime: 0f);

		WeaponItemInHandEntity.SetItemInUse(true);
		WeaponItemInHandEntity.SetAnimState(ItemEntity.eAnimState.idle);

		SetWeaponItemInHand();

		SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.other, "pick_up_item", true, true, false);
		switch (WeaponItemInHandEntity._ItemType)
		{
			case ItemEntity.eItemType.chainsaw:
				SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "chainsaw_pre_idle", true, true, false);
				break;
		}

	}

	protected virtual void Update_weapon_item_pickup()
	{
		if (!IsCurrentAnimatorNameHashValid())
			return;
		if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_pickup())
			return;

		// Stops the wait for the clip to end whenever CheckMoveEnabled is true.
		if (CheckMoveEnabled())
			return;

		if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
		{
			SetAnimState(eAnimState.idle);
		}
	}

	protected virtual void Exit_weapon_item_pickup()
	{
		if (OnAnimStateExit() == false)
			return;

		// Usable only if the weapon is still held when the pickup ends.
		if (WeaponItemInHand)
			WeaponItemInHandUsable = true;
		MoveEnabled = false;
		CheckPlayerInputBlockAndRollEnabled = false;
	}

	/// <summary>
	/// Resets the attack phase flags, then plays a clip or starts the weapon animation depending on
	/// item type. For melee weapons it also picks a target in reach.
	/// </summary>
	void Enter_weapon_item_attack()
	{
		if (OnAnimStateEnter() == false)
			return;

		AttackStartTime = Time.time;
		AttackStartPosX = transform.position.x + (GetFacingRight() ? (-1f) : (1f));
		OnAttackEndDisabledBecauseOfCombo = false;
		AttackPhase_MoveEnabled = false;
		AttackPhase_AttackEnabled = false;
		AttackPhase_CounterAttackPossible = false;
		AttackComboWeapon = 1;

		// A weapon with no uses left ends the attack in idle at once, after the flags have already
		// been reset.
		if (WeaponItemInHandEntity.NumUseBeforeBreak <= 0)
		{
			SetAnimState(eAnimState.idle);
			return;
		}

		switch (WeaponItemInHandEntity._ItemType)
		{
			case ItemEntity.eItemType.throwable_light:
			case ItemEntity.eItemType.throwable_heavy:
			case ItemEntity.eItemType.molotov:
			case ItemEntity.eItemType.frag_grenade:
			case ItemEntity.eItemType.gas_grenade:
			case ItemEntity.eItemType.acid_bottle:
				// Throwables don't go through this state, so they are logged as errors and no clip
				// plays.
				Debug.LogError("Invalid eItemType in Enter_item_attack()");
				break;
			case ItemEntity.eItemType.shotgun:
			case ItemEntity.eItemType.pistol:
			case ItemEntity.eItemType.flare_gun:
			case ItemEntity.eItemType.shock_gun:
			case ItemEntity.eItemType.assault_rifle:
			case ItemEntity.eItemType.crossbow:
			case ItemEntity.eItemType.rpg:
			case ItemEntity.eItemType.flamethrower:
				AnimatorPlay(WeaponItemInHandEntity.Get_CharacterAnim_Hash_attack_ph1(), animationLayer: 0, normalizedTime: 0f);
				break;
			case ItemEntity.eItemType.sword:
				// For a player holding a sword, no character clip is started here; only the
				// weapon's own animation runs.
				if (!(this is PlayerEntity))
				{
					AnimatorPlay(GetAttackAnimHash_weapon_item_attack(), animationLayer: 0, normalizedTime: 0f);
				}
				WeaponItemInHandEntity.StartWeaponAttackAnim(0f);
				WeaponItemInHandEntity.CreateSpecObjectOnWeaponAttack(this);
				break;
			default:
				AnimatorPlay(GetAttackAnimHash_weapon_item_attack(), animationLayer: 0, normalizedTime: 0f);
				WeaponItemInHandEntity.StartWeaponAttackAnim(0f);
				WeaponItemInHandEntity.CreateSpecObjectOnWeaponAttack(this);
				break;
		}

		WeaponItemInHandEntity.PlayWeaponAttackEffectLoop();

		if (!WeaponItemInHandEntity.IsRangedWeapon())
		{
			// The reach is the weapon's AttackDistance plus 0.3. For example, 1.2 becomes 1.5.
			SetEnemyWillBeDamaged(
				onlyCharacterEntities: false,
				maxDistanceXAttack: WeaponItemInHandEntity.AttackDistance + 0.3f,
				minDistanceXAttack: 0f,
				matchTarget: true,
				distanceXBeforeMatch: Constants.DistanceXMatch,
				distanceXAfterMatch: Constants.DistanceXMatch,
				airAttack: false
			);
		}

		Enter_weapon_item_attack_OnAnimStateEnter();
	}

	protected virtual void Enter_weapon_item_attack_OnAnimStateEnter()
	{

	}

	#endregion
}
