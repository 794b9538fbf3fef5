/*
 * Runs the light aerial attack state and the logic shared by both air attacks. Enter and Exit
 * mirror the heavy variant but track AttackComboPhaseLight. Update_air_attack_common keeps the
 * shadow under the character, toggles the mid-air flag and switches to jump_landing near the
 * ground. Animation-event handlers advance the light combo, turn gravity back on partway through
 * the swing, or end an air attack by switching to jump_down.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity {
	void Enter_air_attack_light () {
		if (OnAnimStateEnter ()) {
			CheckPlayerInputBlockDisabledAndRollEnabled = true;	
			AttackStartTime = Time.time;
			AttackStartPosX = transform.position.x + (GetFacingRight () ? -1f : 1f);
			OnAttackEndDisabledBecauseOfCombo = false;
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;
			AttackComboPhaseLight = 1;
			AnimatorPlay (_Hash_air_attack);
			UseGravity (false);
			LastDistanceFromGround = 0f;
			LastDistanceFromGroundPrev = 0f;
			LastDistanceFromGroundPrevPrev = 0f;
			SetShadowVisible (true);
			CalculateGroundPos (transform.position);
			SetShadowPositionToGroundPos ();
			Enter_air_attack_light_OnAnimStateEnter ();
		}
	}
    protected virtual void Enter_air_attack_light_OnAnimStateEnter () {
        // NOTE: Must not use EnableAnimStateChange!
    }
	protected virtual void Update_air_attack_light () {
		Update_air_attack_common ();
	}
	protected virtual void Exit_air_attack_light () {
		if (OnAnimStateExit ()) {
			// Air attacks are disabled only if the light combo reached exactly phase 3. Each
			// OnAirAttackComboPhaseLight call adds one, so from the starting phase 1 two such
			// events are needed.
			if (AttackComboPhaseLight == 3) {
				AttackAirLightEnabled = false;
				AttackAirHeavyEnabled = false;
			}
            OnAttackEndDisabledBecauseOfCombo = false;
			AttackComboPhaseLight = 1;
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;
			AttackStartTime = 0f;
			EnemyWillBeDamaged = null;
			LastDistanceFromGround = 0f;
			LastDistanceFromGroundPrev = 0f;
			LastDistanceFromGroundPrevPrev = 0f;
			UseGravity (true);
			SetShadowVisible (false);
			CheckPlayerInputBlockDisabledAndRollEnabled = false;
		}
	}
	/// <summary>
	/// Returns true after switching to jump_landing and false otherwise. The two air-attack Update
	/// methods call it but ignore the result.
	/// </summary>
	protected virtual bool Update_air_attack_common () {
		CalculateGroundPos (transform.position);
		SetShadowPositionToGroundPos ();
		float dist = transform.position.y - GroundPos.y;
		// Crossing MidAirDistance in either direction flips the mid-air flag only on the frame it
		// changes, not on every frame.
		if (!IsMidAir() && dist > Constants.MidAirDistance) 
			SetMidAir(true);
		else if (IsMidAir () && dist <= Constants.MidAirDistance)
			SetMidAir (false);
		// A height under 0.1 above the ground counts as landed. On that frame the distance history
		// is left unchanged.
		if (dist < 0.1f) {
			SetAnimState (eAnimState.jump_landing);
			return true;
		}
		// Shifts the three-frame history: PrevPrev takes Prev, Prev takes the last value, and the
		// last value becomes this frame's distance.
		LastDistanceFromGroundPrevPrev = LastDistanceFromGroundPrev;
		LastDistanceFromGroundPrev = LastDistanceFromGround;
		LastDistanceFromGround = dist;
		return false;
	}
	/// <summary>
	/// Each animation-event handler returns early while the animator hash is invalid, a state
	/// change is pending, or a change happened since LateUpdate. Events arriving around a state
	/// switch therefore have no effect.
	/// </summary>
	void OnAirAttackComboPhaseLight () {
		if (!IsCurrentAnimatorNameHashValid ())
			return;
		if (IsAnimStateChanging ())
			return;
		if (IsAnimStateChangedSinceLateUpdate ())
			return;
		AttackPhase_AttackEnabled = true;
		AttackComboPhaseLight++;
	}
	void OnAirAttackUseGravity () {
		if (!IsCurrentAnimatorNameHashValid ())
			return;
		if (IsAnimStateChanging ())
			return;
		if (IsAnimStateChangedSinceLateUpdate ())
			return;
		UseGravity (true);
	}
	void OnAirAttackEnd () {
		if (!IsCurrentAnimatorNameHashValid ())
			return;
		if (IsAnimStateChanging ())
			return;
		if (IsAnimStateChangedSinceLateUpdate ())
			return;
		// A combo can set OnAttackEndDisabledBecauseOfCombo to suppress this end event. The switch
		// below also limits the change to jump_down to the two air attack states.
		if (OnAttackEndDisabledBecauseOfCombo)
			return;
		switch (_AnimState) {
		case eAnimState.air_attack_light:
		case eAnimState.air_attack_heavy:
			break;
		default:
			return;
		}
		SetAnimState (eAnimState.jump_down);
	}
}
