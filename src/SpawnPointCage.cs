/*
 * Places a cage holding a random prisoner NPC who is not yet saved at this spawn point.
 * GetNextPrisoner filters the configured prisoners, and CreateCageAndPrisoner spawns the cage,
 * parents the NPC under it and links the two. A null result means nothing was created.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPointCage : MonoBehaviour
{
	public GameObject CagePrefab;

	[System.Serializable]
	public class PrisonerProperty {
		public CampObject.eType Type;
		public GameObject GameObject;
	}

	public PrisonerProperty[] _Prisoners;

	PrisonerProperty GetNextPrisoner ()
	{
		List<PrisonerProperty> candi = new List<PrisonerProperty> ();

		for (int i = 0; i < _Prisoners.Length; ++i) {
			if (!GameManager._Instance.IsPersonSaved (_Prisoners [i].Type)) {
				candi.Add (_Prisoners [i]);
			}
		}

        // Returns null when everyone is saved, or when the mission type value is below 100 and
        // three or fewer candidates remain, so those last few are not caged then.
        if (candi.Count == 0)
        {
			return null;
		}
        else if ((int)GameManager._Instance.ActiveMissionType < 100 && candi.Count <= 3)
        {
            return (null);
        }

        return candi [Random.Range (0, candi.Count)];
	}

	public NPCEntity CreateCageAndPrisoner ()
	{
		PrisonerProperty pp = GetNextPrisoner ();
		if (pp == null) {
			return (null);
		}

		GameObject goCage = GameManager._Instance.CreateGameObject (CagePrefab, this.transform.position, Quaternion.identity, GameManager.eParentType.mapdata, GameManager._Instance.GetActiveMapData());
		SmashableEntity csCage = goCage.GetComponent<SmashableEntity> ();
		csCage.UniqueSortingOrder = false;
		csCage.Initialize ();

		GameObject goNPC = GameManager._Instance.CreateGameObject (pp.GameObject, this.transform.position, Quaternion.identity, GameManager.eParentType.mapdata, GameManager._Instance.GetActiveMapData());
		// Parenting to the cage makes the NPC move with it and be destroyed along with it.
		goNPC.transform.parent = csCage.transform;
		NPCEntity csNPC = goNPC.GetComponent<NPCEntity> ();
		csNPC.UniqueSortingOrder = false;
		csNPC.Initialize ();
		csNPC.SetAnimState (CharacterEntity.eAnimState.idle);
		csNPC.BePrisoner ();

		csCage.PrisonerInCage = csNPC;

		return csNPC;
	}
}
