/*
 * Holds shared tuning values in one place as public static fields: distances, timers, counts,
 * colors, trait and stat multipliers, drop percentages and player-count scaling. The fields are
 * not const or readonly, so any code can reassign them at runtime. Static field initializers run
 * in textual order, so a field computed from another must stay below it; otherwise it would read
 * that field's default of zero.
 */
using UnityEngine;

public class Constants {
  /// <summary>
  /// Every other interaction distance should be derived from this base value, as the next field
  /// shows, so changing it scales both.
  /// </summary>
  public static float _EntityInteractionDistanceZ = 0.65f;
  /// <summary>
  /// With the base at 0.65 this gives 1.3 × 0.65 = 0.845, so the player reaches farther than an
  /// entity.
  /// </summary>
  public static float _PlayerInteractionDistanceZ = 1.3f * Constants._EntityInteractionDistanceZ;
  public static float AnimRotationX = 40f;
  /// <summary>
  /// With 40 degrees the tangent is about 0.839 and the cosine about 0.766.
  /// </summary>
  public static float AnimRotationXTan = Mathf.Tan(Mathf.Deg2Rad * Constants.AnimRotationX);
  /// <summary>
  /// Mathf.Tan and Mathf.Cos take radians, so the 40 degrees are first multiplied by Mathf.Deg2Rad.
  /// Both values are computed once, when the class is initialized, from AnimRotationX declared
  /// above, so a later change to AnimRotationX does not update them.
  /// </summary>
  public static float AnimRotationXCos = Mathf.Cos(Mathf.Deg2Rad * Constants.AnimRotationX);
  public static float CounterAttackWaitTimeInSec = 2f;
  /// <summary>
  /// 0.05 is one twentieth of normal speed.
  /// </summary>
  public static float CounterAttackTimeScale = 0.05f;
  /// <summary>
  /// The full time is five whole periods here (5 / 1). The on-ground pair below gives ten (10 / 1).
  /// </summary>
  public static float ContinuousDamageTimeFull = 5f;
  public static float ContinuousDamageTimePeriod = 1f;
  public static float ContinuousOnGroundTimeFull = 10f;
  public static float ContinuousOnGroundTimePeriod = 1f;
  /// <summary>
  /// The three-argument Color constructor sets alpha to 1, and each channel is on a 0 to 1 scale.
  /// </summary>
  public static Color Color_dot_bleed = new Color(1f, 0.33f, 0.33f);
  public static Color Color_dot_fire = new Color(0.2f, 0.2f, 0.2f);
  public static Color Color_dot_electricity = new Color(0.4f, 0.5f, 1f);
  public static Color Color_dot_ice = new Color(0.44f, 0.76f, 1f);
  public static float MidAirDistance = 0.5f;
  public static float DistanceXMatch = 0.5f;
  public static float StartRunningWaitTime = 0.5f;
  public static float AttackRunWaitTime = 0.8f;
  public static float AIAttackDistanceModifier = 0.8f;
  public static float AIKeepDistanceMaxModifier = 1.3f;
  public static float AIKeepDistanceMinModifier = 0.5f;
  public static float AIRunAttackStartRunDistance = 5f;
  /// <summary>
  /// 0.33333334f is the nearest float to one third, so this is about a third of a second.
  /// </summary>
  public static float MenuEndAnimTimeInSec = 0.33333334f;
  public static float GlobalGravity = -30f;
  public static float GroundPosInvalid = -99f;
  public static float EntityCreateYFromGround = 20f;
  public static int KnockedNumInRowMax = 2;
  public static float KnockedEnabledTimeAgain = 3f;
  public static int HitNumInRowMaxPlayer = 2;
  public static float HitEnabledTimeAgain = 3f;
  public static float HitPlayerDamageEnabledTime = 1f;
  public static float HitTrapDamageEnabledTime = 1f;
  public static float HitRollingObjectDamageEnabledTime = 1.5f;
  public static float HitEnabledTime_infected_bat = 0.5f;
  public static float HitEnabledTime_infected_rocker_melee_1h = 0.2f;
  public static float HitEnabledTime_elite_army_tracked_robot = 1f;
  public static float HitEnabledTime_elite_infected_woodcutter = 1f;
  public static float HitEnabledTime_elite_infected_bladearm = 1f;
  public static float HitEnabledTime_boss = 1.2f;
  /// <summary>
  /// The enemy limit of 10 is much higher than the player limit of 2 on the next line.
  /// </summary>
  public static int HitAirNumInRowMaxEnemy = 10;
  public static int HitAirNumInRowMaxPlayer = 2;
  public static float HitAirEnabledTimeAgain = 1f;
  /// <summary>
  /// These colors give alpha explicitly as 1, and their channels are fractions in the 0 to 1 range.
  /// </summary>
  public static Color Color_PrimaryStatisticsModifiers = new Color(0.68235296f, 1f, 0.83137256f, 1f);
  public static Color Color_UnarmedExtraDamageModifiers = new Color(0.03529412f, 0.1254902f, 0.12156863f, 1f);
  public static Color Color_ResistanceModifiers = new Color(0.9764706f, 1f, 0.57254905f, 1f);
  public static Color Color_ExtraStatisticModifiers_1 = new Color(0.38039216f, 0.06666667f, 0.039215688f, 1f);
  public static Color Color_ExtraStatisticModifiers_2 = new Color(0.7254902f, 0.12941177f, 0.078431375f, 1f);
  public static Color Color_PlayerBaseStatistics_1 = new Color(0.7294118f, 0.13333334f, 0.078431375f, 1f);
  public static Color Color_PlayerBaseStatistics_2 = new Color(0.972549f, 1f, 0.5686275f, 1f);
  public static Color Color_PlayerBaseStatistics_3 = new Color(0.13725491f, 1f, 0.15686275f, 1f);
  public static Color Color_ItemRarity_Common = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f);
  public static Color Color_ItemRarity_Rare = new Color(0.011764706f, 0.22745098f, 0.3882353f, 1f);
  public static Color Color_ItemRarity_Epic = new Color(0.73333335f, 0.043137256f, 0.46666667f, 1f);
  public static Color Color_ItemRarity_Legendary = new Color(0.99607843f, 0.70980394f, 0.25490198f, 1f);
  public static int NumPlayerNameWoman = 50;
  public static int NumPlayerNameMan = 50;
  public static int NumPlayerSurname = 50;
  public static float LastEnemyDieAnimationSlowTimeScale = 0.6f;
  /// <summary>
  /// The berserker and lunatic pairs use the same factor for damage dealt and received: 2 and 4.
  /// Values below 1 here reduce damage, for example 0.9 cuts 100 to 90.
  /// </summary>
  public static float eTrait_bruiser_damage_multiplier = 1.5f;
  public static float eTrait_berserker_damage_deal_multiplier = 2f;
  public static float eTrait_berserker_damage_receive_multiplier = 2f;
  public static float eTrait_lunatic_damage_deal_multiplier = 4f;
  public static float eTrait_lunatic_damage_receive_multiplier = 4f;
  public static float eTrait_glass_damage_multiplier = 10f;
  public static float eTrait_finesse_critical = 20f;
  public static float eTrait_finesse_damage_multiplier = 0.9f;
  public static float eTrait_firearm_firearms_damage_multiplier = 1.2f;
  public static float eTrait_firearm_unarmed_damage_multiplier = 0.9f;
  public static float eTrait_pyromaniac_firebased_damage_multiplier = 1.5f;
  public static float eTrait_pyromaniac_unarmed_and_melee_damage_multiplier = 0.9f;
  public static float eTrait_iron_fist_unarmed_damage_multiplier = 1.5f;
  public static float eTrait_iron_fist_firearms_damage_multiplier = 0.9f;
  public static float eTrait_flower_lover_unarmed_damage_multiplier = 0.9f;
  public static float eTrait_big_belly_eat_speed_multiplier = 4f;
  public static float eTrait_irritable_bowel_syndrome_randomvalue = 0.1f;
  public static float eTrait_shaman_unarmed_damage_multiplier = 0.5f;
  /// <summary>
  /// Unlike the float multipliers above, these trait values are plain integers, and the one-hander
  /// and claustrophobia pairs mix positive and negative amounts.
  /// </summary>
  public static int eTrait_sniper = 50;
  public static int eTrait_one_hander_1 = 30;
  public static int eTrait_one_hander_2 = -10;
  public static int eTrait_small_belly_eat_again_time = 10;
  public static int eTrait_claustrophobia_critical_outside = 40;
  public static int eTrait_claustrophobia_damage_inside = -10;
  public static int eTrait_slow_metabolism_extra_hp = 100;
  public static int eTrait_slow_metabolism_extra_damage = 20;
  public static int eTrait_involuntary_muscles_max_combo = 5;
  public static int eExtraStatistic_fast_food = 30;
  public static int eExtraStatistic_firecracker_shoes = 10;
  public static int eExtraStatistic_low_wind_resistance = 20;
  public static int eExtraStatistic_vengeance = 20;
  public static int eExtraStatistic_vengeance_seconds = 3;
  public static int eExtraStatistic_sprint = 50;
  public static int eExtraStatistic_sprint_seconds = 3;
  public static int ItemEntity_eFoodType_pear_healValue = 10;
  public static int ItemEntity_eFoodType_donut_healValue = 25;
  public static int ItemEntity_eFoodType_duck_leg_healValue = 50;
  /// <summary>
  /// The values are on a 0 to 100 scale rather than fractions, and the three tiers total 50.
  /// </summary>
  public static float ItemLegendaryPercent = 10f;
  public static float ItemEpicPercent = 15f;
  public static float ItemRarePercent = 25f;
  /// <summary>
  /// At 50 ticks per second, one tick lasts 1 / 50 = 0.02 seconds.
  /// </summary>
  public static float SoundTickFPS = 50f;
  public static float AudioSource_MaxDistance_ActiveScene_Sfx = 500f;
  /// <summary>
  /// 2 against 500 above: the inactive-scene distance is much shorter.
  /// </summary>
  public static float AudioSource_MaxDistance_InactiveScene_Sfx = 2f;
  public static float MissionTypeMultiplier_HP = 1.3f;
  public static float MissionTypeMultiplier_UnarmedBaseDamage = 1.2f;
  /// <summary>
  /// Each base statistic has the same pair: 80 for small and 120 for big, each 20 from 100.
  /// </summary>
  public static float PlayerBaseStatistics_Endurance_small = 80f;
  public static float PlayerBaseStatistics_Endurance_big = 120f;
  public static float PlayerBaseStatistics_Strenght_small = 80f;
  public static float PlayerBaseStatistics_Strenght_big = 120f;
  public static float PlayerBaseStatistics_Dexterity_small = 80f;
  public static float PlayerBaseStatistics_Dexterity_big = 120f;
  public static float PlayerBaseStatistics_Intelligence_small = 80f;
  public static float PlayerBaseStatistics_Intelligence_big = 120f;
  public static float PlayerBaseStatistics_Serendipity_small = 80f;
  public static float PlayerBaseStatistics_Serendipity_big = 120f;
  public static float SpellBoostTimeMultiplier = 5f;
  /// <summary>
  /// Enemy count grows by 0.9 for each extra player (1.7, 2.6, 3.5), while HP below grows by only
  /// 0.1 (1.2, 1.3, 1.4).
  /// </summary>
  public static float EnemyNumMultiplierWhen2Players = 1.7f;
  public static float EnemyNumMultiplierWhen3Players = 2.6f;
  public static float EnemyNumMultiplierWhen4Players = 3.5f;
  public static float EnemyHPMultiplierWhen2Players = 1.2f;
  public static float EnemyHPMultiplierWhen3Players = 1.3f;
  public static float EnemyHPMultiplierWhen4Players = 1.4f;
  /// <summary>
  /// These are six consecutive zero-based indices, 0 to 5. Renumbering one can make it equal to
  /// another.
  /// </summary>
  public static int Idx_boss_attack_01 = 0;
  public static int Idx_boss_attack_02 = 1;
  public static int Idx_boss_attack_03 = 2;
  public static int Idx_boss_attack_04 = 3;
  public static int Idx_boss_attack_05 = 4;
  public static int Idx_boss_attack_06 = 5;
  /// <summary>
  /// The activation radius of 0.8 is smaller than the damage radius of 1.5 on the next line.
  /// </summary>
  public static float LandMineActivationRadius = 0.8f;
  public static float LandMineDamageRadius = 1.5f;
  public static int GroundSignRendererSortingOrder = 20;
  /// <summary>
  /// The thresholds rise from 40 to 80, so the middle one must stay below the other.
  /// </summary>
  public static int NumFoundBluePrintsMiddle = 40;
  public static int NumFoundBluePrintsALot = 80;
}
