using UnityEngine;
using System;

public partial class EnemyEntity : CharacterEntity
{

	[Serializable]
	public class ResistanceModifierWithValue
	{
		public Entity.eResistance ID;
		public float Value;
		public ResistanceModifierWithValue() {
		}
	}

	/// <summary>
	/// Values are grouped in spaced bands so new kinds can be inserted without renumbering;
	/// serialized fields store the number, so changing an existing value remaps saved assets.
	/// </summary>
	public enum eAIArmedAttack
	{
		// Perform light or heavy attack with equipment object
		weapon = 0,
		// This enum value has to contain any attack with weapon
		weapon_or_last = 300,

		// Perform call blue fire
		create_spell = 400,

		// enemy, which uses this cannot move and must be placed near wall or any vertical Collider2D
		hang_attack = 500,

		// spawn object, when character doesn't hold any object in hand. Then run script associated with it.
		throw_unique_item = 600,

		teleport = 610,

		jump = 700,
		jump_attack = 705,

		retreat = 1000
	}

	public enum eLightAttackCategory
	{
		unarmed = 0,
		// Use this attack if character has vomit equipped
		vomit = 100
	}

	public enum eHeavyAttackCategory
	{
		unarmed = 0,
		// Use this attack if character has vomit equipped
		vomit = 100
	}

	public enum eSpecialAttackCategory
	{
		nothing = 0,
		// special_s1
		s1 = 100,
		// special_s2
		s2 = 200
	}

	/// <summary>
	/// Unlike the armed list, these values differ for the same kinds, so a value cannot be passed
	/// between the two enums unchanged.
	/// </summary>
	public enum eAIUnarmedAttack
	{
		// Use light attack from animator
		light_attack = 0,
		// Use heavy attack from animator
		heavy_attack = 100,
		back_attack = 150,

		// Use attack from animator with this category (different attacks for different categories)
		special_attack = 200,

		// Randomly select between light_attack or heavy_attack
		light_or_heavy_attack = 300,

		dash_forward = 350,

		combination_attack = 400,

		run_attack = 500,

		// Perform call blue fire
		create_spell = 600,

		// enemy, which uses this cannot move and must be placed near wall or any vertical Collider2D
		hang_attack = 700,

		drone_control = 800,

		deploy_weapon = 900,

		throw_unique_item = 930,

		teleport = 940,

		jump = 950,
		jump_attack = 955,

		retreat = 1000,

		boss_attack_01 = 2000,
		boss_attack_02 = 2020,
		boss_attack_03 = 2030,
		boss_attack_04 = 2040,
		boss_attack_05 = 2050,
		boss_attack_06 = 2060,
	}

	private enum eAIRunAttackPhase
	{
		nothing = 0,

		prepare_to_run = 50,

		run = 100,
		attack = 200,

		run_after_attack = 300,

		pushed = 400
	}

	/// <summary>
	/// Values rise with rank, from civilians through infected and army to elite and boss.
	/// </summary>
	public enum eEnemyCategory
	{
		undefined = 0,

		npc = 200,
		npc_animal = 210,

		infected_human = 1000,
		infected_animal = 1050,

		army_human = 1100,
		army_machine = 1150,

		ally = 1200,

		elite = 10000,

		boss = 100000
	}

	public enum eBackAttackCategory
	{
		nothing = 0,
		poo = 100,
		// Use this attack if character has vomit equipped
		vomit = 200
	}
}
