/*
 * Makes a non-AI animal flee once, the first time a player comes within 3 units on the x/z plane.
 * On that frame it turns away from the player, or toward a fixed configured side, and drops
 * gravity if it is a flying type. It then restarts its move animation and schedules its own
 * destruction after SelfDestroyTime seconds. Update runs this check on every unpaused frame
 * through FindPlayerNearby, and LateUpdate records the post-update position before the base late
 * update runs.
 */
using UnityEngine;


public class NPCAnimalEntity : EnemyEntity
{
    [Header("NPC Animal")]
    public float SelfDestroyTime = 5.0f;
    public bool UseFixedEscapeDirection;
    public bool FixedEscapeDirectionRight = false;
    

    public override void Initialize()
    {
        if (_Initialized)
        {
            return;
        }
        base.Initialize();

        _EnemyCategory = EnemyEntity.eEnemyCategory.npc_animal;

        SetAIState(CharacterEntity.eAIState.no_ai);
    }

    protected override void ChooseAIState()
    {
        SetAIState(CharacterEntity.eAIState.no_ai);
    }

    protected override void Update()
    {
        if (Time.timeScale == 0) return;
        base.Update();

        if (!Destroyed)
        {
            // The escape runs once: on the first frame a player is near, DestroyEntity marks the
            // animal destroyed, so the !Destroyed guard skips this block on later frames.
            PlayerEntity pe = FindPlayerNearby(3.0f);
            if (pe)
                {
                    if (UseFixedEscapeDirection)
                    {
                        // Flips only when the current facing differs from the configured side, so
                        // an animal already facing that way keeps its orientation.
                        if ((FixedEscapeDirectionRight && !GetFacingRight()) || (!FixedEscapeDirectionRight && GetFacingRight()))
                        {
                            Flip();
                        }
                    }
                    else
                    {
                        // A positive dx means the player is to the right; for example, player at
                        // x=5 and animal at x=2 gives dx=3, so an animal facing right flips to run
                        // left, away from the player.
                        float dx = pe.transform.position.x - transform.position.x;
                        if ((dx > 0 && GetFacingRight()) || (dx < 0 && !GetFacingRight()))
                        {
                            Flip();
                        }
                    }

                    switch (_EnemyType)
                    {
                        case GameManager.eEnemyType.npc_animal_flying:                                         
                            UseGravity(false);
                            break;                       
                    }

                    // Destruction is delayed by SelfDestroyTime so the animal can still be seen
                    // running off before it is removed.
                    DestroyEntity(SelfDestroyTime);                  

                    _Animator.Play(CharacterEntity._Hash_move, 0, 0.0f);

                }

        }
    }

    protected override void LateUpdate()
    {
        Position_After_Update = transform.position;

        base.LateUpdate();
    }

    protected PlayerEntity FindPlayerNearby(float range)
    {
        PlayerEntity tpe = null;
        float fMinDistanceSqr = float.PositiveInfinity;
        // Keeps the nearest player, measured on the x and z axes only; height (y) is ignored.
        foreach (PlayerEntity pe in MapData._Players)
        {
            DiffVector2.x = pe.transform.position.x - transform.position.x;
            DiffVector2.y = pe.transform.position.z - transform.position.z;
            float fDistSqr = DiffVector2.sqrMagnitude;
            if (fDistSqr < fMinDistanceSqr)
            {
                tpe = pe;                
                fMinDistanceSqr = fDistSqr;                
            }
        }

        // Squared distances avoid a square root: with range 3 the limit is 9, so a player offset
        // by (2, 2) (squared distance 8) is returned. With no players the minimum stays infinite
        // and null is returned.
        if (fMinDistanceSqr > range * range) { tpe = null; }

        return tpe;
    }

}
