/*
 * Plays yx_die at a random speed from 0.7 to 1, with the knocked camera animation. When the clip
 * completes, it optionally leaves big blood, reports an EnemyEntity death to MapData, calls
 * FadeOutAndDestroy(3) and resets the time scale.
 */
using UnityEngine;

public abstract partial class CharacterEntity : DamageableEntity
{
    private void Enter_yx_die()
    {
        if (OnAnimStateEnter())
        {
            SetAnimatorSpeed(Random.Range(0.7f, 1f));

            AnimatorPlay(_Hash_yx_die, 0, 0.0f);

            GameManager._Instance.DoCameraAnimation(this, CameraScript.eCameraAnimationPriority.knocked, "knocked", Vector3.zero);
        }
    }

    protected virtual void Update_yx_die()
    {
        if (IsCurrentAnimatorNameHashValid() == false) return;

        if (_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _Hash_yx_die) return;

        // Destroying must be false, so the death work runs only while destruction has not started.
        if (_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f && Destroying == false)
        {
            if (HasBlood)
            {
                GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_blood_big_", 1, 3, transform.position, 0f, 1);
            }

            if (this is EnemyEntity)
            {
                MapData.EnemyDied((this as EnemyEntity)._EnemyCategory, (this as EnemyEntity)._EnemyType);
            }

            FadeOutAndDestroy(3);

            GameManager._Instance.ResetTimeScale();
        }
    }

    protected virtual void Exit_yx_die()
    {
        if (OnAnimStateExit())
        {
            SetAnimatorSpeed(1f);
        }
    }
}
