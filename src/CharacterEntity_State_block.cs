/*
 * Covers short grounded states: block, block hit, counter attack, cough, lie, push, pushed, and
 * the start of the yx attack. Most play a weapon-specific animation when an item is held and a
 * default one otherwise. Their Update waits until the animator reports that state and
 * normalizedTime reaches 1, then returns to idle or block. Cough is triggered through
 * Update_NeedCough, which turns a damage-over-time request into a cough after a random delay.
 * Several Enter handlers end by calling an overridable hook whose name ends in OnAnimStateEnter.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity {
	void Enter_block () {
        if (OnAnimStateEnter ()) {
            BlockStartTime = Time.time;
            if (WeaponItemInHandEntity) {
                AnimatorPlay (WeaponItemInHandEntity.Get_CharacterAnim_Hash_block ());
            } else {
                AnimatorPlay (_Hash_block);
            }
            Enter_block_OnAnimStateEnter ();
        }
    }
    protected virtual void Enter_block_OnAnimStateEnter () {
        // NOTE: Must not use EnableAnimStateChange!
    }
    protected virtual void Update_block () {
		// Block lasts 0.7 s from BlockStartTime, then the state returns to idle and BlockSuccess
		// is reset to 0.
		if (Time.time - BlockStartTime > 0.7f) {
            SetAnimState (eAnimState.idle);
            BlockSuccess = 0;
        }
    }
    protected virtual void Exit_block () {
        if (OnAnimStateExit ()) {
        }
    }
	void Enter_block_hit () {
		if (OnAnimStateEnter ()) {
			SetAnimatorSpeed (Random.Range (0.8f, 1f));
			if (WeaponItemInHandEntity) {
				AnimatorPlay (WeaponItemInHandEntity.Get_CharacterAnim_Hash_block_hit ());
			} else {
				AnimatorPlay (_Hash_block_hit);
			}
		}
	}
    protected virtual void Update_block_hit () {
		if (!IsCurrentAnimatorNameHashValid ())
			return;
		// Both branches compare against the hash the Enter method played, so the end check never
		// reads normalizedTime from a different animator state.
		if (WeaponItemInHandEntity) {
			if (_Animator.GetCurrentAnimatorStateInfo (0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_block_hit ())
				return;
		} else {
			if (_Animator.GetCurrentAnimatorStateInfo (0).shortNameHash != _Hash_block_hit)
				return;
		}
		// After the blocked-hit animation plays once, the character goes back to block rather than
		// idle.
		if (_Animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1f) {
			SetAnimState (eAnimState.block);
		}
    }
    protected virtual void Exit_block_hit () {
		if (OnAnimStateExit ()) {
			SetAnimatorSpeed (1f);
		}
    }
    void Enter_counter_attack () {
        if (OnAnimStateEnter ()) {
            Enter_counter_attack_OnAnimStateEnter ();
        }
    }
    protected virtual void Enter_counter_attack_OnAnimStateEnter () {
        // NOTE: Must not use EnableAnimStateChange!
    }
    protected virtual void Update_counter_attack () {
    }
    protected virtual void Exit_counter_attack () {
        if (OnAnimStateExit ()) {
        }
    }
    void Enter_cough () {
		if (OnAnimStateEnter ()) {
			if (WeaponItemInHandEntity && !(this is EliteEntity)) 
				DropWeaponItem ();
			// Cough speed ranges from 0.8 to 1.2, wider than the hit reactions. Exit resets it to
			// 1.
			SetAnimatorSpeed (Random.Range (0.8f, 1.2f));
			AnimatorPlay (_Hash_cough);
            PlayCoughSfx ();
		}
    }
    protected virtual void Enter_cough_OnAnimStateEnter () {
        // NOTE: Must not use EnableAnimStateChange!
    }
    protected virtual void Update_cough () {
		if (!IsCurrentAnimatorNameHashValid ())
			return;
		if (_Animator.GetCurrentAnimatorStateInfo (0).shortNameHash != _Hash_cough)
			return;
		if (_Animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1f) {
			SetAnimState (eAnimState.idle);
		}
	}
    protected virtual void Exit_cough () {
		if (OnAnimStateExit ()) {
			SetAnimatorSpeed (1f);
		}
	}
    /// <summary>
    /// Called each frame and returns true at most once per request. It returns false without
    /// consuming anything while the character is unstoppable or changing state. A pending
    /// DOT_NeedCough becomes a deadline 0 to 1 s ahead. When the deadline passes, it is set to
    /// infinity so it cannot fire again. Example: the flag is seen at t = 5 and the random value is
    /// 0.4, so the first call after t = 5.4 returns true.
    /// </summary>
    protected bool Update_NeedCough () {
		if (IsUnstoppable ()) 
			return false;
		if (IsAnimStateChanging())
			return false;
		if (DOT_NeedCough) {
			DOT_NeedCough = false;
			DOT_NeedCoughTime = Random.Range (0f, 1f) + Time.time;
			return false;
		}
		if (DOT_NeedCoughTime < Time.time) {
			DOT_NeedCoughTime = float.PositiveInfinity;
			return true;
		}
		return false;
    }
    /// <summary>
    /// Two player characters have cough sounds, and one of them plays both clips. Other player
    /// characters play nothing. The two female enemy types use the woman clip and every other enemy
    /// type uses the man clip.
    /// </summary>
    void PlayCoughSfx () {
	    if (this is PlayerEntity) {
			switch (((PlayerEntity)this)._PlayerStringID) {
			case PlayerEntity.ePlayerStringID.punk_girl:
				SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.player_voice, "cough_woman");
				break;
			case PlayerEntity.ePlayerStringID.wheelchaired:
				SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.player_voice, "cough_woman");
				SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.player_voice, "cough_man");
				break;
			}
		} else if (this is EnemyEntity) {
			switch (((EnemyEntity)this)._EnemyType) {
			case GameManager.eEnemyType.army_woman:
			case GameManager.eEnemyType.infected_woman:
				SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.enemy_voice, "cough_woman");
				break;
			default:
				SoundManager._Instance.PlaySfx (gameObject, SoundManager.eSfxCategory.enemy_voice, "cough_man");
				break;
			}
		}
    }
    protected virtual void Enter_lie () {
		if (OnAnimStateEnter()) {
		}
    }
    protected virtual void Update_lie () {
	}
    protected virtual void Exit_lie () {
		if (OnAnimStateExit()) {
		}
	}
    protected virtual void Enter_lie_and_stand_up_automatically () {
		if (OnAnimStateEnter()) {
		}
	}
    protected virtual void Update_lie_and_stand_up_automatically () {
	}
    protected virtual void Exit_lie_and_stand_up_automatically () {
		if (OnAnimStateExit()) {
		}
	}
	void Enter_push () {
		if (OnAnimStateEnter ()) {
			AttackStartTime = Time.time;
			// The same one-unit offset behind the facing direction used by the air attacks.
			AttackStartPosX = transform.position.x + (GetFacingRight () ? -1f : 1f);
			// Without a held item no animation is started here.
			if (WeaponItemInHandEntity) {
				AnimatorPlay (WeaponItemInHandEntity.Get_CharacterAnim_Hash_push ());
			}
			MoveEnabled = false;
			CheckPlayerInputBlockAndRollEnabled = false;
		}
	}
	protected virtual void Update_push () {
		if (!IsCurrentAnimatorNameHashValid ())
			return;
		if (WeaponItemInHandEntity) {
			if (_Animator.GetCurrentAnimatorStateInfo (0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_push ())
				return;
		}
		// While CheckMoveEnabled returns true, the push does not end through the normalizedTime
		// check below.
		if (CheckMoveEnabled ())
			return;
		if (_Animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1f) {
			SetAnimState (eAnimState.idle);
		}
	}
	protected virtual void Exit_push () {
		if (OnAnimStateExit ()) {
			AttackStartTime = 0f;
			MoveEnabled = false;
			CheckPlayerInputBlockAndRollEnabled = false;
		}
	}
	void Enter_pushed () {
		if (OnAnimStateEnter ()) {
			SetAnimatorSpeed (Random.Range (0.8f, 1f));
			if (WeaponItemInHandEntity) {
				AnimatorPlay (WeaponItemInHandEntity.Get_CharacterAnim_Hash_pushed ());
			} else {
				AnimatorPlay (_Hash_pushed);
			}
		}
	}
	protected virtual void Update_pushed () {
		if (!IsCurrentAnimatorNameHashValid ())
			return;
		if (WeaponItemInHandEntity) {
			if (_Animator.GetCurrentAnimatorStateInfo (0).shortNameHash != WeaponItemInHandEntity.Get_CharacterAnim_Hash_pushed ())
				return;
		} else {
			if (_Animator.GetCurrentAnimatorStateInfo (0).shortNameHash != _Hash_pushed)
				return;
		}
		if (_Animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1f) {
			SetAnimState (eAnimState.idle);
		}
	}
	protected virtual void Exit_pushed () {
		if (OnAnimStateExit ()) {
			SetAnimatorSpeed (1f);
		}
	}
	void Enter_yx_attack () {
		if (OnAnimStateEnter()) {
			AnimatorPlay (_Hash_yx_attack);
			// Zeroes the jump integrator fields and sets AttackAirLightWithoutCombo to 1 before
			// switching off gravity and showing the shadow.
			JumpDeltaYForce = 0f;
			JumpPosY = 0f;
			JumpStartTime = 0f;
			YXAttack_JumpPhase = false;
			AttackAirLightWithoutCombo = 1;
			UseGravity (false);
			SetShadowVisible (true);
			CalculateGroundPos (transform.position);
			SetShadowPositionToGroundPos ();
			Enter_yx_attack_OnAnimStateEnter ();
		}
	}
    protected virtual void Enter_yx_attack_OnAnimStateEnter () {
        // NOTE: Must not use EnableAnimStateChange!
    }
}
