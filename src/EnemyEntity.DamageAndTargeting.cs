/*
 * Handles how an enemy takes damage and how its AI picks targets and attack ranges. DoDamage
 * refuses hits through IsDamageable and IsProtectedFromDamage, rolls a block, calls DoDamageBase,
 * then starts at most one hit reaction. It may also mark the enemy ReadyForExecutable, which
 * IsDamageable and IsAddBuffEnabled read to refuse further hits and buffs. On the AI side,
 * AI_AttackAnyOpponentsInAttackRange sets the Z multiplier and asks AI_CanAttackThisOpponent,
 * which writes AttackAnimState and measures reach through AI_CanAttackThisOpponentFromThisDistance
 * with ranges from GetAttackMaxDistance and GetAttackMinDistance. OnAttackDamage_attack fills the
 * shared _DoDamageParameters for an unarmed light hit.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public partial class EnemyEntity : CharacterEntity {

    /// <summary>
    /// Returns false only when IsDamageable or IsProtectedFromDamage refuses the hit. Every other
    /// path applies damage through DoDamageBase and returns true, whether or not a reaction
    /// animation is started. p is changed in place: successfulBlock and damageAnimType may be
    /// rewritten before the reaction is chosen.
    /// </summary>
    public override bool DoDamage(DamageableEntity.DoDamageParameters p, bool attackedFromBack) {

        if (!IsDamageable(p.entityWhoAttack)) {
            return false;
        }

        if (IsProtectedFromDamage(p)) {
            return false;
        }

        // Block roll while in the block state. Integer Random.Range returns 0..BlockSuccess, and 0
        // or 1 succeed. A counter of 0 gives a sure block and raises the counter to 3. At 3 the
        // chance is 2 in 4, and at 6 it is 2 in 7. Any failed roll resets the counter to 0, so the
        // next block succeeds again.
        if (_AnimState == eAnimState.block) {
            if (Random.Range(0, BlockSuccess + 1) < 2) {
                p.successfulBlock = true;
                BlockSuccess += 3;
            } else {
                BlockSuccess = 0;
            }
        }

        // These four checks run after the roll. They cancel any block and reset the streak, so
        // attackers in an auto combo, unstoppable attackers, and yx or push hits always get
        // through.
        if (p.entityWhoAttack && p.entityWhoAttack.AutoComboAttack > 0) {
            p.successfulBlock = false;
            BlockSuccess = 0;
        }

        if (p.entityWhoAttack && p.entityWhoAttack.IsUnstoppable()) {
            p.successfulBlock = false;
            BlockSuccess = 0;
        }

        if (p.damageAnimType == eDamageAnimType.yx) {
            p.successfulBlock = false;
            BlockSuccess = 0;
        }

        if (p.damageAnimType == eDamageAnimType.push) {
            p.successfulBlock = false;
            BlockSuccess = 0;
        }

        // Cleared before damage so that only the execution logic further down can mark this hit as
        // making the enemy executable.
        ReadyForExecutable = false;
        // HP from before the hit, kept so DoHPZeroThings receives the value the enemy had before
        // DoDamageBase ran.
        float CurrentHP_temp = _CurrentHP;

        DoDamageBase(p, attackedFromBack);

        // needIceHitAnim marks hits that need a proper reaction: a grounded yx hit when a
        // yx_hit_up state exists, an active ice DOT, or a bear trap. It is passed to the
        // back-attack reaction and keeps the unstoppable shortcut below from skipping the
        // reaction.
        bool needIceHitAnim = false;
        if (p.damageAnimType == eDamageAnimType.yx && !IsMidAir() &&
            _Animator.HasState(0, _Hash_yx_hit_up)) {
            needIceHitAnim = true;
        }

        if (HasDOT(eDamageType.ice)) {
            needIceHitAnim = true;
        }

        if (p.damageAnimType == eDamageAnimType.bear_trap) {
            needIceHitAnim = true;
        }

        if (attackedFromBack) {
            ReactForAttackFromBack(_CurrentHP <= 0f, needIceHitAnim);
        }

        // Integer Random.Range excludes the upper bound, so one of the clips hit_1 to hit_4 is
        // picked.
        SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character,
            "hit_" + Random.Range(1, 5), true, true);

        // Death is handled here, which skips the loot roll and every hit reaction below.
        if (_CurrentHP <= 0f) {

            DoHPZeroThings(p.damageAnimType, p.damage1.DamageType, p.itemType, p.entityWhoAttack, CurrentHP_temp);
            return true;
        }

        // On each surviving hit there is a 20% chance of dropping one randomly chosen entry of the
        // autopick money items. This only applies when the attacker's team leader is a player with
        // the thiefs_handcuff passive.
        if (p.entityWhoAttack) {
            PlayerEntity teamLeader = p.entityWhoAttack.GetTeamLeaderIfPlayerEntity();
            if (teamLeader && teamLeader.HasPassiveItem(ItemEntity.ePassiveType.thiefs_handcuff) && Random.value < 0.2f) {

                CreateItemAndDrop(GameManager._Instance._Items_autopick_money[
                    Random.Range(0, GameManager._Instance._Items_autopick_money.Length)], 1, true);
            }
        }

        // Reaction priority: the first matching case wins and returns. An enemy with an ice DOT
        // gets frozen_hit even while controlling a drone, and a successful block only yields
        // block_hit when none of the earlier cases apply.
        if (p.damageAnimType == eDamageAnimType.no_damageanim) {
            return true;
        } else if (p.damageAnimType == eDamageAnimType.alone) {
            if (HasDOT(eDamageType.ice) && !HasBuff(eBuffType.invulnerability)) {
                SetAnimState(eAnimState.frozen);
            }
            return true;
        } else if (p.damageAnimType == eDamageAnimType.hit_anim_from_code) {
            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
            return true;
        } else if (HasDOT(eDamageType.ice) && !HasBuff(eBuffType.invulnerability)) {
            SetAnimState(eAnimState.frozen_hit);
            return true;
        } else if (_AnimState == eAnimState.drone_control || _AnimState == eAnimState.drone_hit) {
            SetAnimState(eAnimState.drone_hit);
            return true;
        } else if ((_AnimState == eAnimState.special_weapon_attack ||
                    _AnimState == eAnimState.special_weapon_hit) &&
                    WeaponItemInHandEntity) {
            SetAnimState(eAnimState.special_weapon_hit);
            return true;
        } else if (_AnimState == eAnimState.bear_trapped && HasBuff(eBuffType.bear_trapped)) {
            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
            return true;
        } else if (p.successfulBlock) {
            SetAnimState(eAnimState.block_hit);
            return true;
        }

        // An unstoppable enemy only gets DoHitEffectAndAnimFromCode instead of a new anim state,
        // unless needIceHitAnim asks for a full reaction.
        if (IsUnstoppable() && !needIceHitAnim) {
            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
            return true;
        }

        // A plain hit during the special attack is upgraded to a knock.
        if (_AnimState == eAnimState.attack_special && p.damageAnimType == eDamageAnimType.hit) {
            p.damageAnimType = eDamageAnimType.knock;
        }

        // Only infected_human and army_human enemies can become executable; other categories skip
        // this block.
        bool readyForChangeToKnock = false;
        switch (_EnemyCategory) {
        case eEnemyCategory.infected_human:
        case eEnemyCategory.army_human: {
            readyForChangeToKnock = true;
            break;
        }
        }
        if (readyForChangeToKnock) {

            // ExecutionTest turns every hit on these categories into an executable knock, before
            // any HP or chance check.
            if (GameManager._Instance.ExecutionTest) {
                ReadyForExecutable = true;
                p.damageAnimType = eDamageAnimType.knock;
            }

            // An execution is only rolled for grounded, non-explosion hits of type knock or hit,
            // and only when HP is low. HP must be below 30% of the modified max HP, below 20, or
            // below 50 for chainsaw or sword hits. For example, 55 HP of 200 is 0.275 and
            // qualifies.
            if (p.damage1.DamageType != eDamageType.explosion && !IsMidAir()) {
                if (p.damageAnimType == eDamageAnimType.knock || p.damageAnimType == eDamageAnimType.hit) {

                    bool isChainsaw = p.itemType == ItemEntity.eItemType.chainsaw ||
                                        ItemEntity.eItemType.sword == p.itemType;
                    if (_CurrentHP / GetModifiedPrimaryStatistic(ePrimaryStatistic.hp, _MaxHP) < 0.3f ||
                        _CurrentHP < 20f ||
                        isChainsaw && _CurrentHP < 50f) {

                        // The base chance is 20%, or 70% when a player attacks with a usable
                        // weapon in hand. With cute_executioner it is 95%; that check comes last,
                        // so it wins over the 70%.
                        float probability = 0.2f;
                        if (p.entityWhoAttack && (p.entityWhoAttack as PlayerEntity) &&
                                        (p.entityWhoAttack as PlayerEntity).WeaponItemInHandUsable) {

                            probability = 0.7f;
                        }
                        if (p.entityWhoAttack && (p.entityWhoAttack as PlayerEntity) &&
                                        (p.entityWhoAttack as PlayerEntity).GetExtraStatistic(eExtraStatistic.cute_executioner)) {

                            probability = 0.95f;
                        }
                        if (Random.value < probability) {

                            bool readyForExecution = true;
                            // When another enemy landed the hit, the execution stands only if the
                            // nearest player that IsDamageable reports as hittable by this enemy
                            // is within 4 units on the XZ plane.
                            if (p.entityWhoAttack && (p.entityWhoAttack as EnemyEntity)) {
                                readyForExecution = false;

                                float range = 4f;
                                DamageableEntity execTargetEntity = null;
                                float minSqrMagnitude = float.PositiveInfinity;
                                Vector3 position = transform.position;
                                for (int i = 0; i < MapData._Players.Count; ++i) {
                                    PlayerEntity entity = MapData._Players[i];
                                    if (!entity.IsDamageable(this)) {
                                        continue;
                                    }

                                    // Height is ignored: x and z go into the 2D vector. A player 3
                                    // units away in x and 3 in z has squared distance 18 and fails
                                    // the limit of 16.
                                    DiffVector2.x = entity.transform.position.x - position.x;
                                    DiffVector2.y = entity.transform.position.z - position.z;
                                    float sqrMagnitude = DiffVector2.sqrMagnitude;

                                    if (sqrMagnitude < minSqrMagnitude) {
                                        execTargetEntity = entity;
                                        minSqrMagnitude = sqrMagnitude;
                                    }
                                }

                                // The comparison is squared, so 4 becomes 16. With no players, or
                                // none damageable, the minimum stays infinite and no target is
                                // found.
                                if (minSqrMagnitude > range * range) {
                                    execTargetEntity = null;
                                }

                                if (execTargetEntity != null) {
                                    readyForExecution = true;
                                }
                            }

                            if (readyForExecution) {
                                ReadyForExecutable = true;
                                p.damageAnimType = eDamageAnimType.knock;
                            }
                        }
                    }
                }
            }
        }

        // Unless this hit made the enemy executable, a knock inside the KnockedEnabledTime window
        // only plays the code-driven effect once KnockedNumInRow has reached its maximum, so the
        // enemy is not knocked down again.
        if (p.damageAnimType == eDamageAnimType.knock) {
            if (!ReadyForExecutable && Time.time < KnockedEnabledTime && KnockedNumInRow >= Constants.KnockedNumInRowMax) {
                DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
                return true;
            } else if (IsMidAir()) {
                SetAnimState(eAnimState.air_knocked);
            } else if (p.itemType == ItemEntity.eItemType.shotgun &&
                _Animator.HasState(0, _Hash_knocked_shotgun_ph_start)) {
                // The shotgun knock is used only when the animator has that state; otherwise the
                // generic knocked state plays.
                SetAnimState(eAnimState.knocked_shotgun);
            } else {
                SetAnimState(eAnimState.knocked);
            }
        } else if (p.damageAnimType == eDamageAnimType.hit) {
            // Airborne hit. If the attacker is also in the air, the air hit counters and the enemy
            // air maximum apply. If the attacker is grounded, the ordinary hit counters apply,
            // with the maximum from GameManager. Past the limit only the effect plays.
            if (IsMidAir()) {
                if (p.entityWhoAttack && p.entityWhoAttack.IsMidAir()) {
                    if (Time.time < HitAirEnabledTime && HitAirNumInRow >= Constants.HitAirNumInRowMaxEnemy) {
                        DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, false);
                        return true;
                    }
                } else {
                    if (Time.time < HitEnabledTime && HitNumInRow >= GameManager._Instance.GetHitNumInRowMaxEnemy()) {
                        DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
                        return true;
                    }
                }
                // Enemies without an air_hit state fall back to air_knocked.
                if (_Animator.HasState(0, _Hash_air_hit_ph_start)) {
                    SetAnimState(eAnimState.air_hit);
                } else {
                    SetAnimState(eAnimState.air_knocked);
                }
            } else {

                // A grounded enemy hit by an airborne attacker skips the hit limit and always gets
                // the hit state.
                if (p.entityWhoAttack && p.entityWhoAttack.IsMidAir()) {
                    ;
                } else {
                    if (Time.time < HitEnabledTime && HitNumInRow >= GameManager._Instance.GetHitNumInRowMaxEnemy()) {
                        DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
                        return true;
                    }
                }
                SetAnimState(eAnimState.hit);
            }
        } else if (p.damageAnimType == eDamageAnimType.trap_hit) {
            SetAnimState(eAnimState.trap_hit);
        } else if (p.damageAnimType == eDamageAnimType.bear_trap) {
            // The effect plays, then the enemy is held in bear_trapped. While it keeps the
            // bear_trapped buff, later hits take the bear_trapped branch above instead.
            DoHitEffectAndAnimFromCode(p.damageAnimType, p.entityWhoAttack, !IsMidAir());
            SetAnimState(eAnimState.bear_trapped);
        } else if (p.damageAnimType == eDamageAnimType.push) {

            // push, like yx below, uses air_knocked in the air and knocked when the animator lacks
            // its own state.
            if (IsMidAir()) {
                SetAnimState(eAnimState.air_knocked);
            } else if (_Animator.HasState(0, _Hash_pushed)) {
                SetAnimState(eAnimState.pushed);
            } else {
                SetAnimState(eAnimState.knocked);
            }
        } else if (p.damageAnimType == eDamageAnimType.yx) {

            if (IsMidAir()) {
                SetAnimState(eAnimState.air_knocked);
            } else if (_Animator.HasState(0, _Hash_yx_hit_up)) {
                SetAnimState(eAnimState.yx_hit_up);
            } else {
                SetAnimState(eAnimState.knocked);
            }
        }
        return true;
    }

    /// <summary>
    /// Order matters. During the kill-all sweep every enemy is hittable, even if
    /// ReadyForExecutable. Outside it, an enemy marked executable refuses all hits. During
    /// attack_special only PlayerEntity attackers get through, so other enemies and null or
    /// non-player sources are refused.
    /// </summary>
    public override bool IsDamageable(DamageableEntity entityWhoAttack) {
        if (MapData.KillAllRemainingEnemiesInProgress) {
            return true;
        }

        if (ReadyForExecutable) {
            return false;
        }

        if (_AnimState == eAnimState.attack_special &&
            !(entityWhoAttack is PlayerEntity)) {
            return false;
        }

        return base.IsDamageable(entityWhoAttack);
    }

    /// <summary>
    /// Buffs are refused while the enemy is in any execution stage, is at or below 0 HP, or is in
    /// break_away.
    /// </summary>
    public bool IsAddBuffEnabled() {

        if (ReadyForExecutable) {
            return false;
        }

        if (Executable) {
            return false;
        }

        if (ExecutionStarted) {
            return false;
        }

        if (_CurrentHP <= 0f) {
            return false;
        }

        if (_AnimState == eAnimState.break_away) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Only players are checked, in MapData._Players order, and only when AI_PlayerIsMyEnemy. The
    /// first player in reach switches the AI to attack, with a flip first if that player is behind.
    /// A boss that would need to flip returns false at once, without checking the remaining
    /// players.
    /// </summary>
    protected virtual bool AI_AttackAnyOpponentsInAttackRange() {

        if (AI_PlayerIsMyEnemy) {
            for (int i = 0; i < MapData._Players.Count; ++i) {
                PlayerEntity entity = MapData._Players[i];

                if (AreWeInSameTeam(entity)) {
                    continue;
                }

                bool needFlip;
                bool pushEnabled = false;
                // pushEnabled lets a ranged weapon accept an opponent closer than the weapon's
                // minimum distance, provided the animator has the weapon's push state.
                if (HasRangedWeaponInHand() && _Animator.HasState(0,
                    WeaponItemInHandEntity.Get_CharacterAnim_Hash_push())) {

                    pushEnabled = true;
                }
                // Refreshed before each check because AI_CanAttackThisOpponent reads it to build
                // the Z band.
                EntityInteractionDistanceZMultiplier = GetEntityInteractionDistanceZMultiplier();
                if (AI_CanAttackThisOpponent(entity, 1f, out needFlip, pushEnabled)) {
                    if (needFlip) {
                        if (_EnemyCategory == eEnemyCategory.boss) {
                            return false;
                        }
                        Flip();
                    }
                    SetAIState(eAIState.attack);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Besides the result, this sets AttackAnimState to the attack that would be used. It resets
    /// AttackAnimState to invalid whenever it returns false, so the value only means something
    /// after a true result.
    /// </summary>
    protected virtual bool AI_CanAttackThisOpponent(DamageableEntity opponent, float distanceXModifier, out bool needFlip, bool pushEnabled) {

        if (WeaponItemInHand) {
            // Throwable items map to the throw state; every other weapon uses the generic weapon
            // attack state.
            switch (WeaponItemInHandEntity._ItemType) {
            case ItemEntity.eItemType.throwable_light:
            case ItemEntity.eItemType.throwable_heavy:
            case ItemEntity.eItemType.molotov:
            case ItemEntity.eItemType.frag_grenade:
            case ItemEntity.eItemType.gas_grenade:
            case ItemEntity.eItemType.acid_bottle:
                AttackAnimState = eAnimState.weapon_item_throw;
                break;
            default:
                AttackAnimState = eAnimState.weapon_item_attack;
                break;
            }

            if (AI_CanAttackThisOpponentFromThisDistance(opponent, GetAttackMaxDistance(), distanceXModifier,
                EntityInteractionDistanceZMultiplier * Constants._EntityInteractionDistanceZ, out needFlip)) {
                // With a weapon, the opponent must be within the max distance and, unless
                // pushEnabled, at least GetAttackMinDistance away on X. An opponent that is too
                // close falls through to false.
                if (pushEnabled) {
                    return true;
                }
                if (Mathf.Abs(transform.position.x - opponent.transform.position.x)
                    < GetAttackMinDistance()) {
                    ;
                } else {
                    return true;
                }
            }
        } else {
            AttackAnimState = eAnimState.invalid;
            float distance = 0f;
            // Maps the current unarmed variation to an animation. For light_or_heavy_attack, a
            // weighted pick of 0 gives light and 1 gives heavy; any other result leaves the state
            // invalid.
            switch (AI_UnarmedAttackVariations[AIUnarmedAttackIdx]) {
            case eAIUnarmedAttack.light_attack:
                AttackAnimState = eAnimState.attack_light;
                break;
            case eAIUnarmedAttack.heavy_attack:
                AttackAnimState = eAnimState.attack_heavy;
                break;
            case eAIUnarmedAttack.back_attack:
                AttackAnimState = eAnimState.attack_back;
                break;
            case eAIUnarmedAttack.special_attack:
                AttackAnimState = eAnimState.attack_special;
                break;
            case eAIUnarmedAttack.dash_forward:
                AttackAnimState = eAnimState.dash_forward;
                break;
            case eAIUnarmedAttack.combination_attack:
                AttackAnimState = AI_UnarmedAttackCombination[0];
                break;
            case eAIUnarmedAttack.light_or_heavy_attack:
                switch (GameManager._Instance.RandomChoose(AI_Unarmed_light_or_heavy_attack_Weight)) {
                case 0:
                    AttackAnimState = eAnimState.attack_light;
                    break;
                case 1:
                    AttackAnimState = eAnimState.attack_heavy;
                    break;
                }
                break;
            default:
                AttackAnimState = eAnimState.attack_light;
                break;
            }
            // light_or_heavy_attack measures with the shorter of the two max distances, whichever
            // attack was picked, so the opponent is in reach of both. For example, light 1.2 and
            // heavy 1.8 give 1.2.
            if (AI_UnarmedAttackVariations[AIUnarmedAttackIdx] == eAIUnarmedAttack.light_or_heavy_attack) {

                if (_LightAttackMaxDistance <= _HeavyAttackMaxDistance) {
                    distance = _LightAttackMaxDistance;
                } else {
                    distance = _HeavyAttackMaxDistance;
                }
            } else {
                switch (AttackAnimState) {
                case eAnimState.attack_light:
                    distance = _LightAttackMaxDistance;
                    break;
                case eAnimState.attack_heavy:
                    distance = _HeavyAttackMaxDistance;
                    break;
                case eAnimState.attack_back:
                    distance = _BackAttackDamageRange;
                    break;
                case eAnimState.attack_special:
                    // A special attack becomes a light attack against another EnemyEntity, when
                    // this enemy has no special attack category, or within 3 seconds of the last
                    // special.
                    if ((opponent as EnemyEntity) ||
                        _SpecialAttackCategory == eSpecialAttackCategory.nothing ||
                        Time.time - _SpecialAttackLastTime < 3f) {

                        AttackAnimState = eAnimState.attack_light;
                        distance = _LightAttackMaxDistance;
                    } else {
                        AttackAnimState = eAnimState.attack_special;
                        distance = _SpecialAttackMaxDistance;
                    }
                    break;
                case eAnimState.dash_forward:
                    // dash_forward takes its reach from GetAttackMaxDistance, which holds per-type
                    // dash ranges.
                    distance = GetAttackMaxDistance();
                    break;
                default:
                    distance = _LightAttackMaxDistance;
                    break;
                }
            }
            // The unarmed path applies no minimum distance.
            if (AI_CanAttackThisOpponentFromThisDistance(opponent, distance, distanceXModifier,
                EntityInteractionDistanceZMultiplier * Constants._EntityInteractionDistanceZ, out needFlip)) {

                return true;
            }
        }
        AttackAnimState = eAnimState.invalid;
        return false;
    }

    /// <summary>
    /// Tests for an opponent ahead or behind within distanceX after the modifier, inside the Z band
    /// and the Y band from GetEntityInteractionDistanceY. needFlip is set when the opponent is
    /// behind. A zero scaled distance, an opponent that cannot be damaged, or one at exactly the
    /// same X never passes.
    /// </summary>
    protected bool AI_CanAttackThisOpponentFromThisDistance(DamageableEntity opponent, float distanceX, float distanceXModifier, float interactionDistanceZ, out bool needFlip) {
        if (!opponent.IsDamageable(this)) {
            needFlip = false;
            return false;
        }

        distanceX *= distanceXModifier;
        needFlip = false;
        if (distanceX == 0f) {
            return false;
        }

        Vector3 position = transform.position;

        if (Mathf.Abs(opponent.transform.position.z - position.z) < interactionDistanceZ) {
            if (Mathf.Abs(opponent.transform.position.y - position.y) < GetEntityInteractionDistanceY(opponent, position)) {

                // Example: facing right at x 10 with distanceX 2. An opponent at 11 passes with no
                // flip. One at 8.5 fails the first test (-1.5) but passes the second (1.5) with
                // needFlip. One at 7.5 fails both.
                if (GetFacingRight()) {
                    float distance = opponent.transform.position.x - position.x;
                    if (distance > 0 && distance < distanceX) {
                        return true;
                    }

                    distance = position.x - opponent.transform.position.x;
                    if (distance > 0 && distance < distanceX) {
                        needFlip = true;
                        return true;
                    }
                } else {
                    float distance = position.x - opponent.transform.position.x;
                    if (distance > 0 && distance < distanceX) {
                        return true;
                    }

                    distance = opponent.transform.position.x - position.x;
                    if (distance > 0 && distance < distanceX) {
                        needFlip = true;
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the nearest hittable non-teammate within range of position, measured on XZ, or null.
    /// It always returns null unless EnemyAttackEnemyEnabled. position may differ from this enemy's
    /// transform, but the team, damage and mid-air checks still use this enemy.
    /// </summary>
    protected DamageableEntity AI_FindClosestEnemy(float range, bool allEnemyCategory, Vector3 position) {
        if (!GameManager._Instance.EnemyAttackEnemyEnabled) {
            return null;
        }

        DamageableEntity closest = null;
        float minSqrMagnitude = float.PositiveInfinity;
        for (int i = 0; i < MapData.GetDamageableEntities().Count; ++i) {
            DamageableEntity entity = MapData.GetDamageableEntities()[i];
            if (entity == this) {
                continue;
            }

            if (AreWeInSameTeam(entity)) {
                continue;
            }

            if (!entity.IsDamageable(this)) {
                continue;
            }

            // Without allEnemyCategory, only EnemyEntity candidates can qualify. They qualify if
            // they are allies, if this enemy has magnet_of_betrayal (then any enemy counts), or if
            // their category is listed in AI_MyEnemies. Players are then never chosen.
            if (!allEnemyCategory) {
                bool eligible = false;
                if (entity as EnemyEntity) {
                    if ((entity as EnemyEntity)._EnemyCategory == eEnemyCategory.ally) {
                        eligible = true;
                    }
                    if (HasBuff(eBuffType.magnet_of_betrayal)) {
                        eligible = true;
                    }
                    if (!eligible) {
                        for (int j = 0; j < AI_MyEnemies.Length; ++j) {
                            if (AI_MyEnemies[j] == (entity as EnemyEntity)._EnemyCategory) {
                                eligible = true;
                                break;
                            }
                        }
                    }
                }
                if (!eligible) {
                    continue;
                }
            }

            // A grounded enemy skips players that are in the air.
            if ((entity as PlayerEntity) && !IsMidAir() && entity.IsMidAir()) {
                continue;
            }

            if (Mathf.Abs(entity.transform.position.y - position.y) >= GetEntityInteractionDistanceY(entity, position)) {
                continue;
            }

            // The X offset uses the candidate's GetNearestX for position.x rather than its pivot;
            // Z uses its transform.
            DiffVector2.x = entity.GetNearestX(position.x) - position.x;
            DiffVector2.y = (entity.gameObject.transform.position.z) - position.z;
            float sqrMagnitude = DiffVector2.sqrMagnitude;

            if (sqrMagnitude < minSqrMagnitude) {
                closest = entity;
                minSqrMagnitude = sqrMagnitude;
            }
        }
        // With no candidate the minimum stays infinite, so this range test also yields null.
        if (minSqrMagnitude > range * range) {
            closest = null;
        }

        return closest;
    }

    /// <summary>
    /// Max reach for the current attack. With a weapon, reach comes from the held item, except an
    /// infected_rocker with a one-handed melee weapon, which is fixed at 3.1. Unarmed, any
    /// variation or enemy type not listed keeps the light max distance.
    /// </summary>
    protected virtual float GetAttackMaxDistance() {
        if (WeaponItemInHand) {
            if (WeaponItemInHandEntity._ItemType == ItemEntity.eItemType.melee_1handed &&
                _EnemyType == GameManager.eEnemyType.infected_rocker) {

                return 3.1f;
            }
            return WeaponItemInHandEntity.AttackDistance;
        } else {
            float distance = _LightAttackMaxDistance;
            switch (AI_UnarmedAttackVariations[AIUnarmedAttackIdx]) {
            case eAIUnarmedAttack.light_attack:
                distance = _LightAttackMaxDistance;
                break;
            case eAIUnarmedAttack.heavy_attack:
                distance = _HeavyAttackMaxDistance;
                break;
            case eAIUnarmedAttack.back_attack:
                distance = _BackAttackDamageRange;
                break;
            case eAIUnarmedAttack.special_attack:
                distance = _SpecialAttackMaxDistance;
                break;
            case eAIUnarmedAttack.dash_forward:
                switch (_EnemyType) {
                case GameManager.eEnemyType.infected_woman:
                    distance = 3.75f;
                    break;
                case GameManager.eEnemyType.army_soldier:
                    distance = 5f;
                    break;
                }
                break;
            case eAIUnarmedAttack.throw_unique_item:
                switch (_EnemyType) {
                case GameManager.eEnemyType.infected_holidaymaker:
                    distance = 4f;
                    break;
                }
                break;
            // Side effect: AttackAnimState becomes the first combination step, or the second step
            // when the first is not one of the four attack states and a second step exists. The
            // array must hold at least one step. If neither step is an attack state, the light
            // distance stays.
            case eAIUnarmedAttack.combination_attack:
                AttackAnimState = AI_UnarmedAttackCombination[0];
                switch (AttackAnimState) {
                case eAnimState.attack_light:
                case eAnimState.attack_heavy:
                case eAnimState.attack_back:
                case eAnimState.attack_special:
                    break;
                default:
                    if (AI_UnarmedAttackCombination.Length > 1) {
                        AttackAnimState = AI_UnarmedAttackCombination[1];
                    }
                    break;
                }
                switch (AttackAnimState) {
                case eAnimState.attack_light:
                    distance = _LightAttackMaxDistance;
                    break;
                case eAnimState.attack_heavy:
                    distance = _HeavyAttackMaxDistance;
                    break;
                case eAnimState.attack_back:
                    distance = _BackAttackDamageRange;
                    break;
                case eAnimState.attack_special:
                    distance = _SpecialAttackMaxDistance;
                    break;
                }
                break;
            // Uses the smaller of the light and heavy max distances when it is positive; when that
            // smaller value is 0 or less, the light value is kept.
            case eAIUnarmedAttack.light_or_heavy_attack:
                float minDistance = Mathf.Min(distance, _HeavyAttackMaxDistance);
                if (minDistance > 0f) {
                    distance = minDistance;
                }
                break;
            }
            return distance;
        }
    }

    /// <summary>
    /// Follows the cases of GetAttackMaxDistance, including its AttackAnimState side effect for
    /// combinations. Weapons use a share of their attack distance: 20% for melee and 50% for
    /// ranged, so a ranged weapon with AttackDistance 8 needs at least 4 on X. The rocker case is
    /// fixed at 2.2.
    /// </summary>
    protected virtual float GetAttackMinDistance() {
        if (WeaponItemInHand) {
            if (WeaponItemInHandEntity._ItemType == ItemEntity.eItemType.melee_1handed &&
                 _EnemyType == GameManager.eEnemyType.infected_rocker) {

                return 2.2f;
            }
            if (!WeaponItemInHandEntity.IsRangedWeapon()) {
                return 0.2f * WeaponItemInHandEntity.AttackDistance;
            } else {
                return 0.5f * WeaponItemInHandEntity.AttackDistance;
            }
        } else {
            float distance = _LightAttackMinDistance;
            switch (AI_UnarmedAttackVariations[AIUnarmedAttackIdx]) {
            case eAIUnarmedAttack.light_attack:
                distance = _LightAttackMinDistance;
                break;
            case eAIUnarmedAttack.heavy_attack:
                distance = _HeavyAttackMinDistance;
                break;
            case eAIUnarmedAttack.back_attack:
                distance = _BackAttackDamageRange;
                break;
            case eAIUnarmedAttack.special_attack:
                distance = _SpecialAttackMinDistance;
                break;
            case eAIUnarmedAttack.dash_forward:
                switch (_EnemyType) {
                case GameManager.eEnemyType.infected_woman:
                    distance = 3.0f;
                    break;
                case GameManager.eEnemyType.army_soldier:
                    distance = 4.0f;
                    break;
                }
                break;
            case eAIUnarmedAttack.throw_unique_item:
                switch (_EnemyType) {
                case GameManager.eEnemyType.infected_holidaymaker:
                    distance = 3f;
                    break;
                }
                break;
            case eAIUnarmedAttack.combination_attack:
                AttackAnimState = AI_UnarmedAttackCombination[0];
                switch (AttackAnimState) {
                case eAnimState.attack_light:
                case eAnimState.attack_heavy:
                case eAnimState.attack_back:
                case eAnimState.attack_special:
                    break;
                default:
                    if (AI_UnarmedAttackCombination.Length > 1) {
                        AttackAnimState = AI_UnarmedAttackCombination[1];
                    }
                    break;
                }
                switch (AttackAnimState) {
                case eAnimState.attack_light:
                    distance = _LightAttackMinDistance;
                    break;
                case eAnimState.attack_heavy:
                    distance = _HeavyAttackMinDistance;
                    break;
                case eAnimState.attack_back:
                    distance = _BackAttackDamageRange;
                    break;
                case eAnimState.attack_special:
                    distance = _SpecialAttackMinDistance;
                    break;
                }
                break;
            // As in the max version, the smaller of the light and heavy minimums is used only when
            // it is positive.
            case eAIUnarmedAttack.light_or_heavy_attack:
                float minDistance = Mathf.Min(distance, _HeavyAttackMinDistance);
                if (minDistance > 0f) {
                    distance = minDistance;
                }
                break;
            }
            return distance;
        }
    }

    /// <summary>
    /// Standoff distance, decided by the first match. Heavy-attack elite tracked robots and bats
    /// have their own factors. Dash and unique-item throws stay at plain reach. Weapons use 2.5
    /// (melee) or 1.3 (ranged) times Multiplier times reach. The listed unarmed abilities get fixed
    /// distances.
    /// </summary>
    protected virtual float GetKeepDistance() {
        if (_EnemyType == GameManager.eEnemyType.elite_army_tracked_robot &&
            AI_UnarmedAttackVariations[AIUnarmedAttackIdx] == eAIUnarmedAttack.heavy_attack) {

            return 1f * GetAttackMaxDistance();

        } else if (_EnemyType == GameManager.eEnemyType.infected_bat &&
            AI_UnarmedAttackVariations[AIUnarmedAttackIdx] == eAIUnarmedAttack.heavy_attack) {

            return 1.5f * Multiplier * GetAttackMaxDistance();

        } else if (AI_UnarmedAttackVariations[AIUnarmedAttackIdx] == eAIUnarmedAttack.dash_forward) {

            return 1f * GetAttackMaxDistance();

        } else if (AI_UnarmedAttackVariations[AIUnarmedAttackIdx] == eAIUnarmedAttack.throw_unique_item) {

            return 1f * GetAttackMaxDistance();

        } else if (WeaponItemInHand) {
            if (!WeaponItemInHandEntity.IsRangedWeapon()) {
                return 2.5f * Multiplier * GetAttackMaxDistance();
            } else {
                return 1.3f * Multiplier * GetAttackMaxDistance();
            }
        } else if (NeedUnarmedDroneControl()) {
            return 6f * Multiplier;
        } else if (NeedUnarmedDeployWeapon()) {
            return 6f * Multiplier;
        } else if (NeedThrowUniqueItem()) {
            return 1.5f * Multiplier;
        } else if (NeedTeleport()) {
            return 3f * Multiplier;
        } else {
            // The fallback is 3 times Multiplier times reach, capped at 6. With Multiplier 1, a
            // reach of 1.5 gives 4.5 and a reach of 2.5 gives 6.
            return Mathf.Min(6f, 3f * Multiplier * GetAttackMaxDistance());
        }
    }

    /// <summary>
    /// Deals the unarmed light hit. The call is dropped when the animator hash is not valid, or the
    /// anim state is changing or has changed since LateUpdate. This way a call that arrives after
    /// the enemy has left its attack state deals no damage.
    /// </summary>
    void OnAttackDamage_attack() {

        if (!IsCurrentAnimatorNameHashValid()) {
            return;
        }

        if (IsAnimStateChanging()) {
            return;
        }

        if (IsAnimStateChangedSinceLateUpdate()) {
            return;
        }

        // Closes the counter-attack window and clears the pending target. It then clears the
        // shared _DoDamageParameters so nothing from an earlier attack carries over.
        AttackPhase_CounterAttackPossible = false;
        EnemyWillBeDamaged = null;

        _DoDamageParameters.Clear();
        _DoDamageParameters.entityWhoAttack = this;

        // Vomit deals 1.5 times base unarmed damage, modified by stats, plus an acid DOT of 2
        // damage every second for 5 seconds. The hit is tagged as acid_bottle.
        if (_LightAttackCategory == eLightAttackCategory.vomit) {
            _DoDamageParameters.damageAnimType = eDamageAnimType.hit;
            _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, 1.5f * _UnarmedBaseDamage);
            _DoDamageParameters.damage2.DOT = true;
            _DoDamageParameters.damage2.DOTFullSec = 5f;
            _DoDamageParameters.damage2.DOTPeriodSec = 1f;
            _DoDamageParameters.damage2.Damage = 2f;
            _DoDamageParameters.damage2.DamageType = eDamageType.acid;
            _DoDamageParameters.itemType = ItemEntity.eItemType.acid_bottle;

            bool attackSuccess = DamageEnemies(_LightAttackDamageRange, 0f, true, false, 0.4f, 0.33f);
            // On a hit, AttackStartTime is reset to 0 and the damage_collision effect plays.
            if (attackSuccess) {
                AttackStartTime = 0f;
                PlayEffect("damage_collision", GetFacingRight(), true);
            }
            // The ground vomit effect spawns 1 unit in front of the enemy on its facing side,
            // whether or not anything was hit.
            GameManager._Instance.PlayEffectInAreaRandomIdx(MapData, "ground_vomit_small_", 1, 3,
                new Vector3(transform.position.x + (GetFacingRight() ? 1f : -1f), transform.position.y, transform.position.z),
                0.5f, 2);
        } else {
            // Random.Range(1, 7) picks one of the clips unarmed_attack_1 to unarmed_attack_6.
            SoundManager._Instance.PlaySfx(gameObject, SoundManager.eSfxCategory.character,
                 "unarmed_attack_" + Random.Range(1, 7), true, true);

            _DoDamageParameters.damage1.Damage = GetModifiedPrimaryStatistic(ePrimaryStatistic.unarmed_damage, _UnarmedBaseDamage);
            _DoDamageParameters.damageAnimType = eDamageAnimType.hit;
            _DoDamageParameters.itemType = ItemEntity.eItemType.unarmed;

            bool attackSuccess = DamageEnemies(_LightAttackDamageRange, 0f, true, false, 0.4f, 0.33f);
            if (attackSuccess) {
                AttackStartTime = 0f;
                PlayEffect("damage_collision", GetFacingRight(), true);
            }
        }

        // While a combination is in progress, the enemy becomes unstoppable after this hit.
        if (AIUnarmedAttackCombinationProgress) {
            SetUnstoppable(true);
        }
    }
}
