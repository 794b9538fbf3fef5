/*
 * Drives the grab_enemy animation state and performs the grab itself. OnGrabEnemy picks a target
 * through SetEnemyWillBeDamaged and keeps it only if it is a CharacterEntity with a grabbed
 * animator state, no ice DOT and no bear_trapped buff. A kept target is parented to this
 * character's right-hand node and switched to grabbed. When the clip ends, Update_grab_enemy moves
 * on to twirl_enemy if an enemy is held, otherwise to idle.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity
{
    private void Enter_grab_enemy()
    {
        if (OnAnimStateEnter())
        {
            AnimatorPlay(_Hash_grab_enemy, 0, 0.0f);
        }
    }

    protected virtual void Update_grab_enemy()
    {
        if (IsCurrentAnimatorNameHashValid() == false) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_grab_enemy) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            if (EnemyInHandEntity != null)
            {
                SetAnimState(eAnimState.twirl_enemy);
            }
            else
            {
                SetAnimState(eAnimState.idle);
            }
        }
    }

    protected virtual void Exit_grab_enemy()
    {
        if (OnAnimStateExit())
        {
        }
    }

    private void OnGrabEnemy()
    {
        if (IsCurrentAnimatorNameHashValid() == false) return;

        // Skips the grab while a state change is in progress or has happened since the last
        // LateUpdate.
        if (IsAnimStateChanging()) return;
        if (IsAnimStateChangedSinceLateUpdate()) return;

        SetEnemyWillBeDamaged(
            true,
            0.8f,
            0f, false, 0f, 0f, false
            );

        // Each rejected target sends this character back to idle without changing
        // EnemyInHandEntity.
        if (EnemyWillBeDamaged == null)
        {
            SetAnimState(eAnimState.idle);
            return;
        }

        if ((EnemyWillBeDamaged is CharacterEntity) == false)
        {
            SetAnimState(eAnimState.idle);
            return;
        }

        if (EnemyWillBeDamaged._Animator.HasState(0, _Hash_grabbed) == false)
        {
            SetAnimState(eAnimState.idle);
            return;
        }

        if( EnemyWillBeDamaged.HasDOT(eDamageType.ice) == true)
        {
            SetAnimState(eAnimState.idle);
            return;
        }

        if (EnemyWillBeDamaged.HasBuff(eBuffType.bear_trapped) == true)
        {
            SetAnimState(eAnimState.idle);
            return;
        }

        EnemyInHandEntity = EnemyWillBeDamaged;

        if (EnemyInHandEntity.GetFacingRight() != GetFacingRight())
        {
            EnemyInHandEntity.Flip();
        }

        EnemyInHandEntity.UseGravity(false);

        // The world transform is reset before parenting so the local values set below start from a
        // clean state.
        EnemyInHandEntity.transform.position = Vector3.zero;
        EnemyInHandEntity.transform.rotation = Quaternion.identity;
        EnemyInHandEntity.ModifyAnimNodeRotation(0f, 0f, 0f);

        EnemyInHandEntity.UniqueSortingOrder = false;
        EnemyInHandEntity.transform.parent = GetNodeTransform("_right_hand_weapon_z");

        // The shadow goes under this character rather than the hand node.
        if ((EnemyInHandEntity as CharacterEntity).Shadow)
        {
            (EnemyInHandEntity as CharacterEntity).Shadow.transform.parent = transform;
        }

        // The negated "_grab" node position puts that node of the held enemy at the hand node's
        // origin.
        EnemyInHandEntity.transform.localPosition = -(EnemyInHandEntity.GetNodeLocalPos("_grab"));
        EnemyInHandEntity.transform.localRotation = Quaternion.identity;

        SetSortingOrder(transform.position.z);
        (EnemyInHandEntity as CharacterEntity).SetAnimState(eAnimState.grabbed);

        if (EnemyInHandEntity is EnemyEntity) (EnemyInHandEntity as EnemyEntity).HPBar.HideHPBar();

        EnemyInHandEntity.ExtendDOTFullTime(eDamageType.fire, 11f/15f);

        // Both sides stay non-damageable while held; Enter_throw_enemy and Enter_throwed turn it
        // back on.
        SetDamageable(false);
        EnemyInHandEntity.SetDamageable(false);

        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character, "grab_enemy");
    }
}
