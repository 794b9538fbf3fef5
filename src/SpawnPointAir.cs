/*
 * Spawns one enemy, picked at random from the configured list, at this object's position in the
 * active map, then initializes it and adds it to the map's created-enemy count.
 */
using UnityEngine;

public class SpawnPointAir : MonoBehaviour
{
	public GameManager.EnemyInSpawnPointProperty[] Enemies;

	public void CreateRandomEnemy ()
	{
		if (Enemies.Length == 0)
			return;

		GameManager.EnemyInSpawnPointProperty enemyProperty = Enemies [Random.Range (0, Enemies.Length)];

		Vector3 pos = this.transform.position;

		GameObject go = GameManager._Instance.CreateGameObject (GameManager._Instance.GetEnemyPrefab(enemyProperty.Type), pos, Quaternion.identity, GameManager.eParentType.mapdata, GameManager._Instance.GetActiveMapData ());
		EnemyEntity et = go.GetComponent<EnemyEntity> ();
		// invalid keeps the enemy's own default weapon.
		if(enemyProperty.WeaponType != ItemEntity.eWeaponType.invalid)
        {
            et.DefaultWeaponTypeForced = enemyProperty.WeaponType;
        }

        // Check boss group.
        for (int i = 0; i < GameManager._Instance.GetActiveMapData().GetDamageableEntities().Count; ++i)
        {
            // The first BossEntity found supplies the team leader; this runs before Initialize,
            // and with no boss present the leader stays unset.
            DamageableEntity de = GameManager._Instance.GetActiveMapData().GetDamageableEntities()[i];
            if (de is BossEntity)
            {
                et.SetTeamLeaderEntity((de as BossEntity).GetTeamLeaderEntity());
                break;
            }
        }

        et.Initialize ();

		GameManager._Instance.GetActiveMapData().NumCreatedEnemies++;
	}
}
