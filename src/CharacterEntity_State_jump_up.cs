/*
 * Drives the rising half of a jump without engine gravity. Enter enables both air attacks, plays
 * the matching up animation and resets the jump integrator. It also fires trait and
 * extra-statistic side effects and plays a jump sound. Update computes this frame's rise with
 * CalculateJumpDeltaYForce and applies it through Update_jump_common. It switches to jump_down
 * once the rise reaches zero, and Exit turns gravity back on.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity {
	void Enter_jump_up () {
		if (OnAnimStateEnter ()) {
			CheckPlayerInputBlockDisabledAndRollEnabled = true;
			AttackAirLightEnabled = true;
			AttackAirHeavyEnabled = true;
			if (WeaponItemInHandEntity) {
				if (JumpAttack) 
					AnimatorPlay (WeaponItemInHandEntity.Get_CharacterAnim_Hash_jump_attack_up ());
				else
					AnimatorPlay (WeaponItemInHandEntity.Get_CharacterAnim_Hash_jump_up ());
			}
			else {
				if (JumpAttack) 
					AnimatorPlay (_Hash_jump_attack_up);
				else
					AnimatorPlay (_Hash_jump_up);
			}
			JumpDeltaYForce = 0f;
			JumpPosY = 0f;
			// JumpStartTime feeds the elapsed-time term in CalculateJumpDeltaYForce, so it must be
			// set before the first Update_jump_up.
			JumpStartTime = Time.time;
			AttackAirLightWithoutCombo = 1;
			UseGravity (false);
			SetShadowVisible (true);
			CalculateGroundPos (transform.position);
			SetShadowPositionToGroundPos ();
			if (GetTrait (eTrait.irritable_bowel_syndrome)) {
				// Random.value is between 0 and 1, so the trait triggers with a probability equal
				// to the constant.
				if (Random.value < Constants.eTrait_irritable_bowel_syndrome_randomvalue) {
					DoPooSmall ();
				}
			}
			if (GetExtraStatistic (eExtraStatistic.firecracker_shoes)) {
				DoExtraStatistic (eExtraStatistic.firecracker_shoes);
			}
			SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.character, "jump_up_" + Random.Range (1, 2+1));
		}
	}
	protected virtual void Update_jump_up () {
		CalculateGroundPos (transform.position);
		SetShadowPositionToGroundPos ();
		float deltaY = CalculateJumpDeltaYForce ();
		if (Update_jump_common (deltaY))
			return;
		if (!IsMidAir()) {
			if ((transform.position.y - GroundPos.y) > Constants.MidAirDistance) {
				SetMidAir (true);
			}
		}
		// The flag is set only while the character is higher than twice MidAirDistance, and
		// cleared at or below that height.
		if ((transform.position.y - GroundPos.y) > 2f * Constants.MidAirDistance) { 
			CheckPlayerInputBlockDisabledAndRollEnabled = true;
		} else {
			CheckPlayerInputBlockDisabledAndRollEnabled = false;
		}
		// deltaY is clamped to at least 0, so a value of 0 marks the top of the jump.
		if (deltaY <= 0f) {
			SetAnimState (eAnimState.jump_down);
		}
	}
	protected virtual void Exit_jump_up () {
        if (OnAnimStateExit ()) {
            UseGravity(true);
            SetShadowVisible(false);
			CheckPlayerInputBlockDisabledAndRollEnabled = false;
		}
	}
	/// <summary>
	/// Moves the character to the JumpPosY precomputed by CalculateJumpDeltaYForce, and only when
	/// the step is positive. The base version returns false. Overrides that return true stop
	/// Update_jump_up and Update_jump_down early.
	/// </summary>
	protected virtual bool Update_jump_common (float deltaY) {
		// Update position
		if (deltaY > 0f) {
			transform.position = new Vector3(transform.position.x, JumpPosY, transform.position.z);
		}
		return false;
	}
	/// <summary>
	/// Each frame adds −GlobalGravity × 100 × dt to the accumulator, capped at 11. The step is the
	/// accumulator × dt plus GlobalGravity × time since jump start × dt, floored at 0. Example with
	/// GlobalGravity −9.8 and dt 0.02: the first frame already reaches the cap of 11. At 0.5 s the
	/// step is 0.22 − 0.098 = 0.122.
	/// </summary>
	protected float CalculateJumpDeltaYForce () {
		// Jump have acceleration
		JumpDeltaYForce += -Constants.GlobalGravity * 100f * Time.smoothDeltaTime;
		JumpDeltaYForce = Mathf.Min (11f, JumpDeltaYForce);
		float deltaY = JumpDeltaYForce * Time.smoothDeltaTime + Constants.GlobalGravity * (Time.time - JumpStartTime) * Time.smoothDeltaTime;
		deltaY = Mathf.Max (0f, deltaY);
		// Dividing by the cosine stored in AnimRotationXCos enlarges the vertical step whenever
		// that value is below 1.
		deltaY /= Constants.AnimRotationXCos;
		// JumpPosY is only stored here. Update_jump_common writes it to the transform.
		JumpPosY = transform.position.y + deltaY;
		return deltaY;
	}
}
