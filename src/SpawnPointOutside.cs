/*
 * Spawns one enemy, picked at random from Enemies, at this object's exact position without
 * checking for blocks, and plays its spawn animation. The enemy is linked to the team leader of
 * the first boss found among the map's damageable entities, if there is one.
 */
using UnityEngine;

/*
 * SPAWN POINT
 * 
 **/
public class SpawnPointOutside : MonoBehaviour {

	public GameManager.EnemyInSpawnPointProperty[] Enemies;


	// Funcs
	public void CreateRandomEnemy () {
		
		if ( Enemies.Length == 0 )
			return;
		
		// Random.Range with int arguments excludes the upper bound, so any index from 0 to
		// Length-1 can be picked.
		GameManager.EnemyInSpawnPointProperty enemyInSpawnPoint = Enemies[UnityEngine.Random.Range ( 0, Enemies.Length )];
		Vector3 vTargetPosition = transform.position;
		GameObject enemyGameObject = GameManager._Instance.CreateGameObject ( GameManager._Instance.GetEnemyPrefab ( enemyInSpawnPoint.Type ), vTargetPosition, Quaternion.identity, GameManager.eParentType.mapdata, GameManager._Instance.GetActiveMapData() );
		EnemyEntity enemyEntity = enemyGameObject.GetComponent<EnemyEntity>();
		
		// set weapon before call Initialize()
		if ( enemyInSpawnPoint.WeaponType != ItemEntity.eWeaponType.invalid )
			enemyEntity.DefaultWeaponTypeForced = enemyInSpawnPoint.WeaponType;


		// connect the boss's team leader entity to the new spawned enemy
		for ( int i = 0; i < GameManager._Instance.GetActiveMapData().GetDamageableEntities().Count; i++ ) {
			if ( GameManager._Instance.GetActiveMapData().GetDamageableEntities()[i] is BossEntity ) {
				enemyEntity.SetTeamLeaderEntity ( ( GameManager._Instance.GetActiveMapData().GetDamageableEntities()[i] as BossEntity ).GetTeamLeaderEntity() );
				break;
			}
		}


		enemyEntity.Initialize();
		// After Initialize, the enemy is forced idle with an end time half a second ahead while
		// spawn_enter plays.
		enemyEntity.SetAIState ( CharacterEntity.eAIState.idle );
		enemyEntity.AI_idle_EndTime = Time.time + 0.5f;		// wait for character's full appearance
		enemyEntity.SetAnimState ( CharacterEntity.eAnimState.spawn_enter );
		
		GameManager._Instance.GetActiveMapData().NumCreatedEnemies++;
	}
}
