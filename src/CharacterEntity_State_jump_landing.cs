/*
 * Plays the landing after a jump, choosing among four animations by held item and JumpAttack. A
 * landing jump attack also starts an attack with the weapon combo counter at 1. Update waits for
 * the chosen animation, lets CheckJumpAgainEnabled hold the state, and returns to idle once the
 * clip completes. The OnJumpAgainEnabled animation event sets JumpAgainEnabled, and Exit clears
 * the jump-attack and jump-again flags.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity {
	void Enter_jump_landing () {
		if (OnAnimStateEnter ()) {
			CheckPlayerInputBlockDisabledAndRollEnabled = true;
			// Cleared on Enter so a jump-again window can only come from an OnJumpAgainEnabled
			// event during this landing.
			JumpAgainEnabled = false;
			if (JumpAttack) {
				AttackStartTime = Time.time;
				AttackStartPosX = transform.position.x + (GetFacingRight () ? -1f : 1f);
				AttackPhase_MoveEnabled = false;
				AttackPhase_AttackEnabled = false;
				AttackPhase_CounterAttackPossible = false;
				AttackComboWeapon = 1;
			}
			if (WeaponItemInHandEntity) {
				if (JumpAttack) 
					AnimatorPlay (WeaponItemInHandEntity.Get_CharacterAnim_Hash_jump_attack_landing ());
				else
					AnimatorPlay (WeaponItemInHandEntity.Get_CharacterAnim_Hash_jump_landing ());
			}
			else {
				if (JumpAttack) 
					AnimatorPlay (_Hash_jump_attack_landing);
				else
					AnimatorPlay (_Hash_jump_landing);
			}
			// Integer Random.Range excludes its maximum, giving jump_landing_1 or jump_landing_2.
			SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.character, "jump_landing_" + Random.Range (1, 2+1));
		}
	}
	protected virtual void Update_jump_landing () {
		if (!IsCurrentAnimatorNameHashValid ())
			return;
		// The expected hash must match the branch taken in Enter_jump_landing. JumpAttack is only
		// cleared in Exit, so it stays consistent throughout the state.
		if (WeaponItemInHandEntity) {
			if (JumpAttack) {
				if (_Animator.GetCurrentAnimatorStateInfo (0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_jump_attack_landing ())
					return;
			}
			else {
				if (_Animator.GetCurrentAnimatorStateInfo (0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_jump_landing ())
					return;
			}
		}
		else {
			if (JumpAttack) {
				if (_Animator.GetCurrentAnimatorStateInfo (0).shortNameHash != _Hash_jump_attack_landing)
					return;
			}
			else {
				if (_Animator.GetCurrentAnimatorStateInfo (0).shortNameHash != _Hash_jump_landing)
					return;
			}
		}
		if (CheckJumpAgainEnabled ())
			return;
		if (_Animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1f) {
			SetAnimState (eAnimState.idle);
		}
	}
	protected virtual void Exit_jump_landing () {
		if (OnAnimStateExit ()) {
            AttackAirLightWithoutCombo = 1;
			JumpAttack = false;
			JumpAgainEnabled = false;
			CheckPlayerInputBlockDisabledAndRollEnabled = false;
		}
	}
    /// <summary>
    /// The base version never interrupts the landing. An override returning true makes
    /// Update_jump_landing return before the idle transition.
    /// </summary>
    protected virtual bool CheckJumpAgainEnabled () {
        return false;
    }
    void OnJumpAgainEnabled () {
        if (!IsCurrentAnimatorNameHashValid ())
			return;
		if (IsAnimStateChanging ())
			return;
		if (IsAnimStateChangedSinceLateUpdate ())
			return;
        JumpAgainEnabled = true;
    }
}
