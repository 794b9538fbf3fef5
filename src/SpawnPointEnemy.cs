/*
 * Places groups of enemies around this object's position. Awake builds nine fixed offsets scaled
 * by Radius: the centre, four diagonals and four axis points. CreateEnemies scales the requested
 * count by the number of players and calls CreateEnemy for each one, cycling through the group's
 * entries. Each CreateEnemy takes the next offset in turn, jitters it, and falls back to the spawn
 * point itself when that spot is blocked.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * SPAWN POINT
 * 
 **/
public class SpawnPointEnemy : MonoBehaviour {
	/// <summary>
	/// Index of the next offset to hand out; it wraps to 0 after the ninth, so the tenth enemy
	/// reuses the centre.
	/// </summary>
	int NumOccupiedSpawnPositions;
	List<Vector2> SpawnPositions;

	public float Radius = 1.5f;


	// Unity Messages

	void Awake () {

		// init positions where front enemies will be put into
        SpawnPositions = new List<Vector2>();
		
		// With the default Radius of 1.5 this is 0.99, so each diagonal point lies about 1.4 units
		// from the centre.
		float add = Radius * 0.66f;
		Vector2 vSpawnPosition;
		vSpawnPosition.x = 0f;
		vSpawnPosition.y = 0f;
        SpawnPositions.Add ( vSpawnPosition );
		
		vSpawnPosition.x = - add;
		vSpawnPosition.y = + add;
		SpawnPositions.Add ( vSpawnPosition );
		
		vSpawnPosition.x = - add;
		vSpawnPosition.y = - add;
		SpawnPositions.Add ( vSpawnPosition );
		
		vSpawnPosition.x = + add;
		vSpawnPosition.y = - add;
		SpawnPositions.Add ( vSpawnPosition );
		
		vSpawnPosition.x = + add;
		vSpawnPosition.y = + add;
		SpawnPositions.Add ( vSpawnPosition );
		
		vSpawnPosition.x = 0;
		vSpawnPosition.y = + add;
		SpawnPositions.Add ( vSpawnPosition );
		
		vSpawnPosition.x = - add;
		vSpawnPosition.y = 0;
		SpawnPositions.Add ( vSpawnPosition );
		
		vSpawnPosition.x = 0;
		vSpawnPosition.y = - add;
		SpawnPositions.Add ( vSpawnPosition );
		
		vSpawnPosition.x = + add;
		vSpawnPosition.y = 0;
		SpawnPositions.Add ( vSpawnPosition );
	}



	
	// Funcs
	void CreateEnemy ( GameManager.eEnemyType enemyType, ItemEntity.eWeaponType defaultWeaponType ) {

		// elite enemies are skipped when their creation is not enabled
		switch ( enemyType ) {
		case GameManager.eEnemyType.elite_army_tracked_robot:
		case GameManager.eEnemyType.elite_infected_bladearm:
		case GameManager.eEnemyType.elite_infected_woodcutter:
			if ( !GameManager._Instance.IsEliteEnemyCreationEnabled () )
				return;
			break;
		}


        // get unoccupied spawn position
        Vector2 vSpawnPosition = SpawnPositions[NumOccupiedSpawnPositions++];
		if ( NumOccupiedSpawnPositions >= SpawnPositions.Count )
			NumOccupiedSpawnPositions = 0;
		// Adds a random shift of up to Radius * 0.33 in any direction, which is 0.495 at the
		// default.
		vSpawnPosition += UnityEngine.Random.insideUnitCircle * Radius * 0.33f;

		// The 2D offset lies on the ground plane: its x is added to world X and its y to world Z,
		// while the height comes from the spawn point.
		Vector3 vTargetPosition = new Vector3 ( transform.position.x + vSpawnPosition.x, transform.position.y, transform.position.z + vSpawnPosition.y );


		// Make sure to not create an enemy on a block
		if ( GameManager._Instance.GetActiveMapData().IsBlock ( vTargetPosition, true ) ||
		     GameManager._Instance.GetActiveMapData().GetSmashableDamageAutomaticallyEntity ( vTargetPosition ) != null ) {
			
			Debug.Log ( "SpawnPoint - CreateEnemy() I. - trying to create an enemy on a blocked position! " + vTargetPosition + " " + GameManager._Instance.GetActiveScene().name );


			// Retry at the spawn point's own position; if that is also blocked, the enemy is
			// skipped and not counted.
			vTargetPosition = transform.position;
			if ( GameManager._Instance.GetActiveMapData().IsBlock ( vTargetPosition, true ) ||
			     GameManager._Instance.GetActiveMapData().GetSmashableDamageAutomaticallyEntity ( vTargetPosition ) != null ) {
			
				Debug.Log ( "SpawnPoint - CreateEnemy() II. - trying to create an enemy on a blocked position! " + vTargetPosition + " " + GameManager._Instance.GetActiveScene().name );
				return;
			}
		}
		
		
		GameObject enemyGameObject = GameManager._Instance.CreateGameObject ( GameManager._Instance.GetEnemyPrefab ( enemyType ), vTargetPosition, Quaternion.identity, GameManager.eParentType.mapdata, GameManager._Instance.GetActiveMapData() );
		EnemyEntity enemyEntity = enemyGameObject.GetComponent<EnemyEntity>();
		// An invalid weapon type leaves the prefab's default; otherwise the forced type is set
		// before Initialize runs.
		if ( defaultWeaponType != ItemEntity.eWeaponType.invalid ) {
			enemyEntity.DefaultWeaponTypeForced = defaultWeaponType;
		}
		enemyEntity.Initialize();
		
		GameManager._Instance.GetActiveMapData().NumCreatedEnemies++;
	}


	public void CreateEnemies ( GameManager.EnemiesInOneSpawnPoint enemies ) {

		// calculate num enemies
		float fEnemyNumMultiplier = 0f;
		// A player count outside 1–4 leaves the multiplier at 0, so no enemies are created.
		switch ( GameManager._Instance.GetActiveMapData()._Players.Count ) {
		case 1:
			fEnemyNumMultiplier = 1f;
			break;
			
		case 2:
			fEnemyNumMultiplier = Constants.EnemyNumMultiplierWhen2Players;
			break;
			
		case 3:
			fEnemyNumMultiplier = Constants.EnemyNumMultiplierWhen3Players;
			break;
			
		case 4:
			fEnemyNumMultiplier = Constants.EnemyNumMultiplierWhen4Players;
			break;
		}
        // The cast truncates toward zero: a multiplier of 1.5 with 3 entries gives 4 enemies.
        int iEnemyNum = (int) (fEnemyNumMultiplier * enemies.OneSpawnPoint.Length);

        // create enemies
        for ( int i = 0, j = 0; i < iEnemyNum; i++, j++ ) {
			
        	// Wrapping j repeats the entries in order when there are more enemies than entries: 3
        	// entries and 5 enemies use entries 0, 1, 2, 0, 1.
        	if ( j >= enemies.OneSpawnPoint.Length )
				j = 0;
			
	        CreateEnemy ( enemies.OneSpawnPoint[j].Type, enemies.OneSpawnPoint[j].WeaponType );
		}
	}
}
