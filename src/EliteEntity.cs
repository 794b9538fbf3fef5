/*
 * Runs the elite enemies on top of EnemyEntity, branching on _EnemyType for the tracked robot, the
 * infected bladearm and the infected woodcutter. Animation events drive the attacks: each handler
 * first drops events from a stale or changing animator state, then fills the shared
 * _DoDamageParameters and calls DamageEnemies, or spawns objects from the two prefabs. For the
 * bladearm, BladeThrow creates the blade and ligament objects, LateUpdate keeps the ligament line
 * stretched between the two each frame, BladePull retracts the blade, and BladeDestroy or leaving
 * the heavy attack removes them. Below 30% HP an elite enters the comeback attack, and
 * ChooseAIState checks this before any other choice except guarding a position.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class EliteEntity : EnemyEntity
{
    /// <summary>
    /// Prefab1 is spawned as the robot's heavy-attack strike or the bladearm's blade; Prefab2 as
    /// the robot's comeback projectile or the bladearm's ligament.
    /// </summary>
    [Space(10)]
    public GameObject EliteObjectPrefab1;

    public GameObject EliteObjectPrefab2;

    /// <summary>
    /// Live blade instance; it is non-null only between BladeThrow and the blade being destroyed.
    /// </summary>
    private GameObject EliteObject1;

    /// <summary>
    /// Live ligament instance, created and destroyed together with the blade.
    /// </summary>
    private GameObject EliteObject2;

    /// <summary>
    /// Taken from the ligament object; its two points are moved to LineRendererPos0 and
    /// LineRendererPos1 every LateUpdate.
    /// </summary>
    private LineRenderer _LineRenderer;

    /// <summary>
    /// Ligament anchor on this entity ("_ligament_start_z"), set in Initialize for the bladearm
    /// type only.
    /// </summary>
    private Transform LineRendererPos0;

    /// <summary>
    /// Ligament end node on the thrown blade, set in BladeThrow.
    /// </summary>
    private Transform LineRendererPos1;

    /// <summary>
    /// Sixteen muzzle nodes for the robot; the comeback event's intParameter (1 to 16) selects one.
    /// </summary>
    private Transform[] ProjectileTransforms = new Transform[16];

    public override void Initialize()
    {
        // Repeated calls return here, so base.Initialize and the node lookups run once.
        if (_Initialized)
        {
            return;
        }

        base.Initialize();

        this.CalculateNearestXFromWidth = true;

        if (this._EnemyType == GameManager.eEnemyType.elite_army_tracked_robot)
        {
            for (int i = 0; i < this.ProjectileTransforms.Length; i = i + 1)
            {
                // Node names are 1-based while the array is 0-based: slot 0 holds "_projectile_1"
                // and slot 15 holds "_projectile_16", matching the intParameter - 1 lookup in the
                // comeback handler.
                this.ProjectileTransforms[i] = base.GetNodeTransform("_projectile_" + (i + 1));
            }

            if (this._AnimNode)
            {
                // Only direct children of the animation node are searched for "_pivot", and the
                // break after filling the list stops at the first match.
                Transform[] topLevelChildren = Utils.GetTopLevelChildren(this._AnimNode.transform);
                for (int j = 0; j < topLevelChildren.Length; j = j + 1)
                {
                    Transform child = topLevelChildren[j];
                    if (child.gameObject.name == "_pivot")
                    {
                        // The list is replaced with the renderers found under the pivot, inactive
                        // nodes included because of the true argument; the "laser" and
                        // "laser_source" nodes and nodes without a Renderer are left out.
                        this._RendersToColoring = new List<Renderer>();
                        Transform[] pivotNodes = child.gameObject.GetComponentsInChildren<Transform>(true);
                        for (int k = 0; k < pivotNodes.Length; k = k + 1)
                        {
                            Transform node = pivotNodes[k];
                            string name = node.gameObject.name;
                            switch (name)
                            {
                                case "laser":
                                    break;
                                case "laser_source":
                                    break;
                                default:
                                    {
                                        Renderer partRenderer = node.GetComponent<Renderer>();
                                        if (partRenderer)
                                        {
                                            this._RendersToColoring.Add(partRenderer);
                                        }

                                        break;
                                    }

                            }

                        }

                        break;
                    }

                }

            }

        }
        else
        {
            // The bladearm needs only the ligament start node here; the end node exists only once
            // a blade is thrown.
            if (this._EnemyType == GameManager.eEnemyType.elite_infected_bladearm)
            {
                this.LineRendererPos0 = base.GetNodeTransform("_ligament_start_z");
            }
        }

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The blade and ligament are created under the map data rather than as children of this
        // entity, so they are destroyed explicitly here.
        if (this.EliteObject1)
        {
            Destroy(this.EliteObject1.gameObject);
            this.EliteObject1 = null;
        }

        if (this.EliteObject2)
        {
            Destroy(this.EliteObject2.gameObject);
            this.EliteObject2 = null;
        }

    }

    protected override void Update()
    {
        // While the game is paused (timeScale 0) the whole update is skipped, base logic included.
        if (Time.timeScale == 0f)
        {
            return;
        }

        base.Update();
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (this._EnemyType == GameManager.eEnemyType.elite_infected_bladearm)
        {
            // The line is updated only while both thrown objects exist. Running after
            // base.LateUpdate lets the endpoints follow this frame's animated node positions, and
            // the sorting order is copied so the line sorts together with the entity.
            if (this.EliteObject1 && this.EliteObject2)
            {
                this._LineRenderer.sortingOrder = this._SortingOrder;
                this._LineRenderer.SetPosition(0, this.LineRendererPos0.position);
                this._LineRenderer.SetPosition(1, this.LineRendererPos1.position);
            }

        }

    }

    protected override void Enter_attack_light_OnAnimStateEnter()
    {
        // The robot's attack sound goes to the character category and the bladearm's to
        // enemy_voice; the robot's sound is stopped again on exit.
        base.SetEnemyWillBeDamaged(false, this._LightAttackMaxDistance, this._LightAttackMinDistance, true, Constants.DistanceXMatch, Constants.DistanceXMatch, false);
        switch (this._EnemyType)
        {
            case GameManager.eEnemyType.elite_army_tracked_robot:
                SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.character, "elite_army_tracked_robot_attack", true, true, false);
                break;
            case GameManager.eEnemyType.elite_infected_bladearm:
                SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.enemy_voice, "elite_infected_bladearm_attack", true, true, false);
                break;
        }

    }

    protected override void Exit_attack_light_OnAnimStateExit()
    {
        // The robot's attack sound started on entry is stopped when the light attack ends, unless
        // the next state is idle, in which case it keeps playing.
        if (this._EnemyType == GameManager.eEnemyType.elite_army_tracked_robot)
        {
            if (this._AnimStateNew != eAnimState.idle)
            {
                SoundManager._Instance.StopSfx(base.gameObject, "elite_army_tracked_robot_attack", false);
            }

        }

    }

    private void OnAttackDamage_attack_army_tracked_robot(AnimationEvent animationEvent)
    {
        // Animation events can fire during a transition or from a state that was left since the
        // last LateUpdate; these three checks drop such events so no damage comes from an attack
        // that was already abandoned.
        if (!base.IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        if (base.IsAnimStateChanging())
        {
            return;
        }

        if (base.IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }

        this.AttackPhase_CounterAttackPossible = false;
        this.EnemyWillBeDamaged = null;
        this._DoDamageParameters.Clear();
        this._DoDamageParameters.entityWhoAttack = this;
        // The robot hits for three times the unarmed base damage before the unarmed_damage
        // modifier (base 10 gives 30). Its reach comes from the event's floatParameter, so each
        // clip event sets its own range.
        this._DoDamageParameters.damage1.Damage = base.GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 3f * this._UnarmedBaseDamage);
        this._DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.hit;
        this._DoDamageParameters.itemType = ItemEntity.eItemType.invalid;
        bool attackSuccess = base.DamageEnemies(animationEvent.floatParameter, 0f, true, false, 0.4f, 0.33f, false, true);
        if (attackSuccess)
        {
            this.AttackStartTime = 0f;
        }

    }

    private void OnAttackDamage_attack_infected_bladearm(AnimationEvent animationEvent)
    {
        if (!base.IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        if (base.IsAnimStateChanging())
        {
            return;
        }

        if (base.IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }

        this.AttackPhase_CounterAttackPossible = false;
        this.EnemyWillBeDamaged = null;
        // Integer Random.Range excludes the maximum, so one of "unarmed_attack_1" to
        // "unarmed_attack_6" plays.
        SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.character, "unarmed_attack_" + UnityEngine.Random.Range(1, 7), true, true, false);
        this._DoDamageParameters.Clear();
        this._DoDamageParameters.entityWhoAttack = this;
        // Case 1 is a plain hit at 1x base damage tagged unarmed. Case 2 knocks for 2x base,
        // tagged as a sword, and adds an acid DOT of 3 damage with a 1 second period over 5
        // seconds. Any other value leaves the parameters as Clear set them.
        switch (animationEvent.intParameter)
        {
            case 1:
                this._DoDamageParameters.damage1.Damage = base.GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, this._UnarmedBaseDamage);
                this._DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.hit;
                this._DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;
                break;
            case 2:
                this._DoDamageParameters.damage1.Damage = base.GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 2f * this._UnarmedBaseDamage);
                this._DoDamageParameters.damageAnimType = DamageableEntity.eDamageAnimType.knock;
                this._DoDamageParameters.itemType = ItemEntity.eItemType.sword;
                this._DoDamageParameters.damage2.DOT = true;
                this._DoDamageParameters.damage2.DOTFullSec = 5f;
                this._DoDamageParameters.damage2.DOTPeriodSec = 1f;
                this._DoDamageParameters.damage2.Damage = 3f;
                this._DoDamageParameters.damage2.DamageType = DamageableEntity.eDamageType.acid;
                break;
        }

        // Unlike the robot's hit, the reach here is the fixed light-attack damage range rather
        // than the event's float parameter.
        bool attackSuccess = base.DamageEnemies(this._LightAttackDamageRange, 0f, true, false, 0.4f, 0.33f, false, false);
        if (attackSuccess)
        {
            this.AttackStartTime = 0f;
            // The collision effect plays only when a hit lands.
            base.PlayEffect("damage_collision", this.GetFacingRight(), true);
        }

    }

    protected override void Enter_attack_heavy_OnAnimStateEnter()
    {
        if (this._EnemyType == GameManager.eEnemyType.elite_army_tracked_robot)
        {
            // The default target is 4 units ahead in the facing direction at ground height; a
            // random player's position replaces it when there is one.
            Vector3 vector = new Vector3(base.transform.position.x + 4f * (this.GetFacingRight() ? 1f : -1f), this.GroundPos.y, base.transform.position.z);
            DamageableEntity randomPlayer = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
            if (randomPlayer)
            {
                vector = randomPlayer.transform.position;
            }

            // The ground height is probed from 10 units above the target over a 40 unit range; if
            // no ground is found, no strike is spawned. The strike is not kept in EliteObject1, so
            // OnDestroy does not remove it.
            vector.y = GameManager._Instance.GetGroundY(vector + 10f * Vector3.up, 40f);
            if (Constants.GroundPosInvalid != vector.y)
            {
                GameObject gameObject = GameManager._Instance.CreateGameObject(this.EliteObjectPrefab1, vector, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
                SpecialEntity strike = gameObject.GetComponent<SpecialEntity>();
                strike.SetTeamLeaderEntity(this);
                strike.Initialize();
            }

        }
        else
        {
            if (this._EnemyType == GameManager.eEnemyType.elite_infected_bladearm)
            {
                SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.enemy_voice, "elite_infected_bladearm_h_attack", true, true, false);
            }
        }

    }

    protected override void Exit_attack_heavy_OnAnimStateExit()
    {
        // Leaving the heavy attack removes the blade and ligament just as BladeDestroy does,
        // setting the blade to nothing before it is destroyed. _LineRenderer stays set, but
        // LateUpdate reads it only while both objects exist.
        if (this._EnemyType == GameManager.eEnemyType.elite_infected_bladearm)
        {
            if (this.EliteObject1)
            {
                SpecialEntity blade = this.EliteObject1.GetComponent<SpecialEntity>();
                blade.SetAnimState(SpecialEntity.eAnimState.nothing);
                Destroy(this.EliteObject1.gameObject);
                this.EliteObject1 = null;
            }

            if (this.EliteObject2)
            {
                Destroy(this.EliteObject2.gameObject);
                this.EliteObject2 = null;
            }

        }

    }

    private void On_infected_bladearm_BladeThrow(AnimationEvent animationEvent)
    {
        if (!base.IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        if (base.IsAnimStateChanging())
        {
            return;
        }

        if (base.IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }

        Transform nodeTransform = base.GetNodeTransform("_right_blade");
        // The blade starts at the blade node's x but at this entity's own y and z.
        Vector3 position = new Vector3(nodeTransform.position.x, base.transform.position.y, base.transform.position.z);
        this.EliteObject1 = GameManager._Instance.CreateGameObject(this.EliteObjectPrefab1, position, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
        SpecialEntity blade = this.EliteObject1.GetComponent<SpecialEntity>();
        blade.SetTeamLeaderEntity(this);
        blade.Initialize();
        // The spawned blade is flipped when needed so that it faces the same way as this entity.
        if (blade.GetFacingRight() != this.GetFacingRight())
        {
            blade.Flip();
        }

        this.EliteObject2 = GameManager._Instance.CreateGameObject(this.EliteObjectPrefab2, position, Quaternion.identity, GameManager.eParentType.mapdata, this.MapData);
        Entity ligament = this.EliteObject2.GetComponent<Entity>();
        ligament.Initialize();
        // The line's sorting layer is set once here and its order every LateUpdate; its far end
        // follows the blade's "_ligament_end_z" node.
        this._LineRenderer = this.EliteObject2.GetComponent<LineRenderer>();
        this._LineRenderer.sortingLayerName = "Playfield";
        this.LineRendererPos1 = blade.GetNodeTransform("_ligament_end_z");
    }

    private void On_infected_bladearm_BladePull(AnimationEvent animationEvent)
    {
        if (!base.IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        if (base.IsAnimStateChanging())
        {
            return;
        }

        if (base.IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }

        // This expects the blade created by BladeThrow to still exist when the pull event fires.
        SpecialEntity blade = this.EliteObject1.GetComponent<SpecialEntity>();
        blade.SetAnimState(SpecialEntity.eAnimState.bladearm_pull);
    }

    private void On_infected_bladearm_BladeDestroy(AnimationEvent animationEvent)
    {
        if (!base.IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        if (base.IsAnimStateChanging())
        {
            return;
        }

        if (base.IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }

        if (this.EliteObject1)
        {
            SpecialEntity blade = this.EliteObject1.GetComponent<SpecialEntity>();
            blade.SetAnimState(SpecialEntity.eAnimState.nothing);
            Destroy(this.EliteObject1.gameObject);
            this.EliteObject1 = null;
        }

        if (this.EliteObject2)
        {
            Destroy(this.EliteObject2.gameObject);
            this.EliteObject2 = null;
            // The renderer reference is dropped together with the ligament that owns it.
            this._LineRenderer = null;
        }

    }

    protected override void Enter_weapon_item_attack_OnAnimStateEnter()
    {
        if (this._EnemyType == GameManager.eEnemyType.elite_infected_woodcutter)
        {
            SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.enemy_voice, "elite_infected_woodcutter_attack", true, true, false);
        }

    }

    private void OnAttackDamage_comeback_attack_x(AnimationEvent animationEvent)
    {
        if (!base.IsCurrentAnimatorNameHashValid())
        {
            return;
        }

        if (base.IsAnimStateChanging())
        {
            return;
        }

        if (base.IsAnimStateChangedSinceLateUpdate())
        {
            return;
        }

        if (this._EnemyType == GameManager.eEnemyType.elite_army_tracked_robot)
        {
            // The flamethrower sound plays on every fourth event, for intParameter 4, 8, 12 and
            // 16.
            if (animationEvent.intParameter%4==0)
            {
                SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.character, "flamethrower", true, true, false);
            }

            // intParameter must lie between 1 and 16 for the node lookup; event 1 fires from
            // "_projectile_1".
            this.CreateProjectile(this.ProjectileTransforms[animationEvent.intParameter - 1], Vector3.zero, this.EliteObjectPrefab2, 8f, animationEvent.floatParameter, false, 0.02f);
        }

    }

    protected override void DoHPZeroThings(DamageableEntity.eDamageAnimType damageAnimType, DamageableEntity.eDamageType damageType, ItemEntity.eItemType itemType, DamageableEntity entityWhoAttack, float hpBeforeDamage)
    {
        // The flag is cleared before anything else, so later damage at zero HP does not run the
        // death handling a second time.
        if (!this.DoHPZeroThingsCallEnabled)
        {
            return;
        }

        this.DoHPZeroThingsCallEnabled = false;
        base.DoHPZeroPreThings();
        DamageableEntity damageableEntity = base.DoHPZeroAttackerSet_EnemyEntity(entityWhoAttack);
        // Luck comes from the attacker returned by DoHPZeroAttackerSet_EnemyEntity; with no
        // attacker, 100 is used.
        float luck = damageableEntity ? damageableEntity.GetModifiedLuck() : 100f;
        base.DoHPZeroItemDrops_EnemyEntity(luck, this._EnemyCategory);
        if (this._EnemyType == GameManager.eEnemyType.elite_army_tracked_robot)
        {
            // The oil effect is placed 0.5 behind the robot: facing right at x 10 puts it at 9.5.
            Vector3 pos = new Vector3(base.transform.position.x + ((!this.GetFacingRight()) ? 1f : -1f) * 0.5f, base.transform.position.y, base.transform.position.z);
            GameManager._Instance.PlayEffectInAreaRandomIdx(this.MapData, "ground_oil_big_", 1, 3, pos, 0f, 1);
            SoundManager._Instance.PlaySfx(base.gameObject, SoundManager.eSfxCategory.other, "break_car", true, true, false);
        }

        // A kill in any of the frozen states adds the die_frozen effect on top of the death
        // animation chosen below.
        if (this._AnimState == eAnimState.frozen || this._AnimState == eAnimState.frozen_hit || this._AnimState == eAnimState.frozen_hit_from_back)
        {
            base.PlayEffect("die_frozen", this.GetFacingRight(), true);
        }

        // Only "alone" damage picks an element death: smoke gives die_gas, electricity gives
        // die_electricity and acid gives die_acid, each falling back to die_alone when the
        // animator lacks that state on layer 0. Other damage types give die_alone. Any other
        // damage animation plays die and locks further state changes.
        if (damageAnimType == DamageableEntity.eDamageAnimType.alone)
        {
            if (damageType == DamageableEntity.eDamageType.smoke)
            {
                if (this._Animator.HasState(0, _Hash_die_gas))
                {
                    base.SetAnimState(eAnimState.die_gas);
                }
                else
                {
                    base.SetAnimState(eAnimState.die_alone);
                }

            }
            else
            {
                if (damageType == DamageableEntity.eDamageType.electricity)
                {
                    if (this._Animator.HasState(0, _Hash_die_electricity))
                    {
                        base.SetAnimState(eAnimState.die_electricity);
                    }
                    else
                    {
                        base.SetAnimState(eAnimState.die_alone);
                    }

                }
                else
                {
                    if (damageType == DamageableEntity.eDamageType.acid)
                    {
                        if (this._Animator.HasState(0, _Hash_die_acid))
                        {
                            base.SetAnimState(eAnimState.die_acid);
                        }
                        else
                        {
                            base.SetAnimState(eAnimState.die_alone);
                        }

                    }
                    else
                    {
                        base.SetAnimState(eAnimState.die_alone);
                    }

                }

            }

        }
        else
        {
            base.SetAnimState(eAnimState.die);
            this.EnableAnimStateChange = false;
        }

    }

    public override bool DoDamage(DamageableEntity.DoDamageParameters p, bool attackedFromBack)
    {
        // Below the comeback threshold, with FirstComebackAttack set, combat buffs are applied
        // before the damage is processed.
        if (this.NeedComebackAttack() && this.FirstComebackAttack)
        {
            this.DoCombatAttackBuffs();
        }

        return base.DoDamage(p, attackedFromBack);
    }

    private bool NeedComebackAttack()
    {
        // The ratio uses current HP over the modified max HP: 25 of 100 is 0.25, below 0.3, so it
        // returns true, while 30 of 100 does not. Non-elite categories never qualify.
        if (this._EnemyCategory == EnemyEntity.eEnemyCategory.elite && this._CurrentHP / this.GetModifiedPrimaryStatistic(ePrimaryStatistic.hp, this._MaxHP) < 0.3f)
        {
            return true;
        }

        return false;
    }

    private bool ChooseAI_NeedComebackAttack()
    {
        if (this.NeedComebackAttack())
        {
            // The first call switches into comeback_attack. Once in it, a move target is picked
            // with x within 2 of the camera and z within 3 of a random player (or of this entity
            // when there is no player), then x is clamped to within 5 of that position. Camera x
            // 10 and player x 2 give 8 to 12, clamped to 7.
            if (this._AIState != eAIState.comeback_attack)
            {
                base.SetAIState(eAIState.comeback_attack);
            }
            else
            {
                Vector3 position = base.transform.position;
                DamageableEntity randomPlayer = GameManager._Instance.GetActiveMapData().GetRandomPlayer(this);
                if (randomPlayer)
                {
                    position = randomPlayer.transform.position;
                }

                this.AI_TargetPos = new Vector3(UnityEngine.Random.Range(GameManager._Instance._CameraScript.transform.position.x - 2f, GameManager._Instance._CameraScript.transform.position.x + 2f), 0f, UnityEngine.Random.Range(position.z - 3f, position.z + 3f));
                this.AI_TargetPos.x = Mathf.Clamp(this.AI_TargetPos.x, position.x - 5f, position.x + 5f);
                base.SetAIState(eAIState.move_to_pos);
            }

            // True whenever the HP is below the threshold, so ChooseAIState stops here.
            return true;
        }

        return false;
    }

    protected override void ChooseAIState()
    {
        // After a loss the enemy just idles.
        if (GameManager._Instance.Lost)
        {
            base.SetAIState(eAIState.idle);
            return;
        }

        // The order of the checks sets their priority: guard position, comeback, unique item
        // throw, teleport, jump, jump attack, attacking in range, then the weighted random choice.
        if (this.ChooseAI_NeedGuardPosition())
        {
            return;
        }

        if (this.ChooseAI_NeedComebackAttack())
        {
            return;
        }

        if (this.NeedThrowUniqueItem())
        {
            // Each special action advances the armed or unarmed attack index, depending on whether
            // a weapon is held.
            if (this.WeaponItemInHand)
            {
                this.Increase_AIArmedAttackIdx();
            }
            else
            {
                this.Increase_AIUnarmedAttackIdx();
            }

            base.SetAIState(eAIState.throw_unique_item);
            return;
        }

        if (this.NeedTeleport())
        {
            if (this.WeaponItemInHand)
            {
                this.Increase_AIArmedAttackIdx();
            }
            else
            {
                this.Increase_AIUnarmedAttackIdx();
            }

            base.SetAIState(eAIState.teleport);
            return;
        }

        if (this.NeedAIJump())
        {
            if (this.WeaponItemInHand)
            {
                this.Increase_AIArmedAttackIdx();
            }
            else
            {
                this.Increase_AIUnarmedAttackIdx();
            }

            base.SetAIState(eAIState.jump);
            return;
        }

        if (this.NeedAIJumpAttack())
        {
            if (this.WeaponItemInHand)
            {
                this.Increase_AIArmedAttackIdx();
            }
            else
            {
                this.Increase_AIUnarmedAttackIdx();
            }

            this.JumpAttack = true;
            base.SetAIState(eAIState.jump);
            return;
        }

        bool need_retreat = this.NeedRetreat();
        bool unarmed_run_attack = this.NeedUnarmedAttackRun();
        // Normally any opponent in range is attacked. While retreating or set on a run attack,
        // this happens only while HitEnabledTime or KnockedEnabledTime is still in the future.
        if (!need_retreat && !unarmed_run_attack)
        {
            if (this.AI_AttackAnyOpponentsInAttackRange())
            {
                return;
            }
        }
        else
        {
            if (Time.time < this.HitEnabledTime || Time.time < this.KnockedEnabledTime)
            {
                if(this.AI_AttackAnyOpponentsInAttackRange())
                {
                    return;
                }
            }

        }

        // Indices 0 to 3 map to the switch below; any other value sets no state.
        int state_idx = GameManager._Instance.RandomChoose(this.AI_UpdateRandomTargetWeight);

        // A run attack forces 3, but becomes 1 if 3 was also the last choice, so the same
        // behaviour is not picked twice in a row; a retreat forces 1.
        if (unarmed_run_attack)
        {
            this.Increase_AIUnarmedAttackIdx();
            state_idx = 3;
            if (this.LastChooseAIBehavior == state_idx)
            {
                state_idx = 1;
            }

        }
        else
        {
            if (need_retreat)
            {
                if (this.WeaponItemInHand)
                {
                    this.Increase_AIArmedAttackIdx();
                }
                else
                {
                    this.Increase_AIUnarmedAttackIdx();
                }

                state_idx = 1;
            }

        }

        // Choosing 2 twice within 0.8 seconds turns it into 1 and asks for a further target: a 2
        // at time 5.0 followed by another at 5.5 becomes 1.
        if (state_idx == 2 && this.LastChooseAIBehavior == 2 && UnityEngine.Time.time - this.LastChooseAIBehaviorTime < 0.8f)
        {
            state_idx = 1;
            this.ChooseAITargetPosFurther = true;
        }

        // The previous choice is saved before being overwritten so that the retreat chooser can
        // still see it.
        int lastChooseAIBehavior = this.LastChooseAIBehavior;
        this.LastChooseAIBehavior = state_idx;
        this.LastChooseAIBehaviorTime = UnityEngine.Time.time;
        switch (state_idx)
        {
            case 0:
                base.SetAIState(eAIState.idle);
                break;
            case 1:
                this.ChooseAIState_retreat_OR_move_to_weapon_OR_move_to_pos(need_retreat, lastChooseAIBehavior, state_idx);
                break;
            case 2:
                this.ChooseAIState_move_to_weapon_OR_move_to_attack_distance();
                break;
            case 3:
                this.ChooseAIState_move_to_run_attack_distance();
                break;
        }

    }

    protected override void CreateHPBar()
    {
        // The elite HP bar prefab is used, tilted by the animation X rotation and placed under the
        // map data.
        GameObject gameObject = GameManager._Instance.CreateGameObject(GameManager._Instance.HPBarEliteUIPrefab, base.transform.position, Quaternion.Euler(Constants.AnimRotationX, 0f, 0f), GameManager.eParentType.mapdata, this.MapData);
        this.HPBar = gameObject.GetComponent<HPBar>();
    }

}
