/*
 * Drives the heavy aerial attack state. Enter starts the heavy air animation with gravity off and
 * the shadow placed under the character. Each frame defers to the shared air-attack update. Exit
 * turns gravity back on, hides the shadow and clears the attack phase flags. Enter and Exit only
 * do their work when OnAnimStateEnter or OnAnimStateExit returns true.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity {
	void Enter_air_attack_heavy () {
		if (OnAnimStateEnter ()) {
			CheckPlayerInputBlockDisabledAndRollEnabled = true;
			AttackStartTime = Time.time;
			// AttackStartPosX is one unit behind the character for its facing: facing right at x =
			// 5 gives 4, facing left gives 6.
			AttackStartPosX = transform.position.x + (GetFacingRight () ? -1f : 1f);
			OnAttackEndDisabledBecauseOfCombo = false;
			AttackPhase_MoveEnabled = false;
			AttackPhase_AttackEnabled = false;
			AttackPhase_CounterAttackPossible = false;
			AttackComboPhaseHeavy = 1;
			AnimatorPlay (_Hash_air_h_attack);
			UseGravity (false);
			LastDistanceFromGround = 0f;
			LastDistanceFromGroundPrev = 0f;
			LastDistanceFromGroundPrevPrev = 0f;
			SetShadowVisible (true);
			CalculateGroundPos (transform.position);
			SetShadowPositionToGroundPos ();
			Enter_air_attack_heavy_OnAnimStateEnter ();
		}
	}
    protected virtual void Enter_air_attack_heavy_OnAnimStateEnter () {
        // NOTE: Must not use EnableAnimStateChange!
    }
	protected virtual void Update_air_attack_heavy () {
		Update_air_attack_common ();
	}
	protected virtual void Exit_air_attack_heavy () {
		if (OnAnimStateExit ()) {
			// If the heavy combo is still at phase 1 when the state ends, both air attacks are
			// disabled. They stay disabled until Enter_jump_up sets them back to true.
			if (AttackComboPhaseHeavy == 1) {
				AttackAirLightEnabled = false;
				AttackAirHeavyEnabled = false;
			}
            OnAttackEndDisabledBecauseOfCombo = false;
			AttackComboPhaseHeavy = 1;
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
}
