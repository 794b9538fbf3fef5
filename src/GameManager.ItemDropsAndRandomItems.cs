using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GameManager : MonoBehaviour {
	public List<GameObject> GetItemDropByEliteEnemy() {
		List<GameObject> item_objs = new List<GameObject>();

		// Integer division happens before conversion to float, so the count is whole. With 3
		// players, 20 / 3 gives 6 cells; with 0 players Mathf.Max keeps the divisor at 1 and the
		// count at 20.
		float energyCellNum = 20 / Mathf.Max(1, ActiveMapData._Players.Count);
		// The loop runs from 1 up to and including the count, so it draws exactly the whole part
		// of the count. A slot whose chosen prefab is null adds nothing, so the list can come back
		// shorter than the count.
		for (int i = 1; i <= energyCellNum; i++) {
			GameObject item_prefab = _Items_autopick_cell[(UnityEngine.Random.Range(0, _Items_autopick_cell.Length))];
			if (item_prefab != null) {
				item_objs.Add(item_prefab);
			}
		}

		return item_objs;
	}

	public List<GameObject> GetItemDropByBossEnemyDuringPhaseChange() {
		// boss special drop: energy cell
		List<GameObject> item_objs = new List<GameObject>();
		// Each player with the booster ability multiplies the count, so the bonus compounds. With
		// two such players the count is 10 * 1.3 * 1.3 = 16.9, and the loop below draws 16 cells.
		float energyCellNum = 10f;

		// rewards are increased by 30% for each characters who have ability_energy_cell_booster unlocked
		foreach (PlayerEntity player_entity in ActiveMapData._Players) {
			if (player_entity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_energy_cell_booster)) {
				energyCellNum *= 1.3f;
			}
		}

		// The fractional part of the boosted count is dropped by the <= comparison. With one
		// boosted player the count is 13, so 13 cells.
		for (int i = 1; i <= energyCellNum; i++) {
			GameObject item_prefab = _Items_autopick_cell[(UnityEngine.Random.Range(0, _Items_autopick_cell.Length))];
			if (item_prefab != null) {
				item_objs.Add(item_prefab);
			}
		}

		return item_objs;
	}

	public List<GameObject> GetItemDropByBossEnemyWhenDie() {
		// boss special drop: health small x 4, energy cell x 30
		List<GameObject> item_objs = new List<GameObject>();
		// The four health pickups are added before the cells, so they always lead the returned
		// list.
		for (int i = 0; i < 4; i++) {
			GameObject item_prefab = _Items_autopick_heal[(UnityEngine.Random.Range(0, _Items_autopick_heal.Length))];
			if (item_prefab != null) {
				item_objs.Add(item_prefab);
			}
		}

		// This uses the same compounding as the phase-change drop. With one boosted player the
		// count is 30 * 1.3 = 39; with two it is 50.7, which gives 50 cells.
		float energyCellNum = 30f;

		// rewards are increased by 30% for each characters who have ability_energy_cell_booster unlocked 
		foreach (PlayerEntity player_entity in ActiveMapData._Players) {
			if (player_entity.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_energy_cell_booster)) {
				energyCellNum *= 1.3f;
			}
		}

		for (int i = 1; i <= energyCellNum; i++) {
			GameObject item_prefab = _Items_autopick_cell[(UnityEngine.Random.Range(0, _Items_autopick_cell.Length))];
			if (item_prefab != null) {
				item_objs.Add(item_prefab);
			}
		}
		
		return item_objs;
	}

	public List<GameObject> GetItemDropByChiefAtCamp() {
		// chief drop: health small x 3
		List<GameObject> item_objs = new List<GameObject>();
		for (int i = 0; i < 3; i++) {
			GameObject item_prefab = _Items_autopick_heal[(UnityEngine.Random.Range(0, _Items_autopick_heal.Length))];
			if (item_prefab != null) {
				item_objs.Add(item_prefab);
			}
		}
		return item_objs;
	}


	/// <summary>
	/// Only numItemsWeight and randomItemWeight are set here; the rolling is done in
	/// GetItemDropInternal. The numItemsWeight and randomItemWeight arrays do not have to be the
	/// same length.
	/// </summary>
	public List<GameObject> GetItemDropBySmashableSmallMoneyOnly(float luckPercent) {
		List<GameObject> item_objs = new List<GameObject>();

		float[] numItemsWeight = { 5.0f, 10.0f, 20.0f, 30.0f, 40.0f, 50.0f, 60.0f, 70.0f };

		float[] randomItemWeight = { 1.0f, 90f, 0f, 0f, 0.0f, 0f, 0.0f, 0f, 0.0f, 0f, 0f, 0f };

		return GetItemDropInternal(item_objs, randomItemWeight, numItemsWeight, luckPercent);

	}
	public List<GameObject> GetItemDropBySmashableSmall(float luckPercent) {
		List<GameObject> item_objs = new List<GameObject>();

		float[] numItemsWeight = { 70.0f, 20.0f, 10.0f, 1f };

		float[] randomItemWeight = { 200f, 60f, 0f, 0f, 1.0f, 0f, 0.0f, 3.0f, 0f, 0f, 0f, 0f };

		return GetItemDropInternal(item_objs, randomItemWeight, numItemsWeight, luckPercent);

	}
	public List<GameObject> GetItemDropBySmashableMedium(float luckPercent) {
		List<GameObject> item_objs = new List<GameObject>();

		float[] numItemsWeight = { 20f, 70f, 20.0f, 10.0f, 1.0f };

		float[] randomItemWeight = { 84f, 15f, 0f, 0f, 0.0f, 1f, 0.0f, 3.0f, 1.0f, 0f, 1.0f, 0f };

		return GetItemDropInternal(item_objs, randomItemWeight, numItemsWeight, luckPercent);

	}
	public List<GameObject> GetItemDropBySmashableBig(float luckPercent) {
		List<GameObject> item_objs = new List<GameObject>();

		float[] numItemsWeight = { 1f, 20f, 70f, 20.0f, 10.0f, 1.0f };

		float[] randomItemWeight = { 200f, 20f, 0f, 0f, 0.0f, 2f, 1.0f, 25.0f, 1.0f, 1.0f, 30f, 3.0f };

		return GetItemDropInternal(item_objs, randomItemWeight, numItemsWeight, luckPercent);
	}



	public List<GameObject> GetItemDropByChestCamp(PlayerEntity player) {
		List<GameObject> item_objs = new List<GameObject>();

		float[] numItemsWeightNormal = { 1f, 10.0f, 80f, 90.0f, 10.0f, 1.0f };

		// the total amount of the first two entries is split by the number of players
		int numRest = 0;
		// The total of 240 is split between the first two randomItemWeightNormal entries. With 4
		// players, numPerPlayer = 60 and numRest = 180, and the two always add back to 240 up to
		// integer truncation. With 0 players the Mathf.Max keeps this at 240 and 0.
		int numPerPlayer = 240 / Mathf.Max(1, ActiveMapData._Players.Count);
		numRest = numRest + 240 - numPerPlayer;

		float[] randomItemWeightNormal = { numRest, numPerPlayer, 0, 0, 36f, 24f, 0, 0, 12f, 0, 32f, 1f };

		if (PetTest) {
			// Setting the last randomItemWeightNormal entry this high applies only while PetTest is on.
			randomItemWeightNormal[11] = 9999999.0f;
		}

		// Luck comes from this player's modified luck, not from a caller argument. That makes camp
		// chest drops depend on who opened the chest.
		float luck = player.GetModifiedLuck();

		// With the supply specialist at camp, every entry except the last two is overwritten with
		// 0, 100, 200, and so on by index. For six entries that gives 0, 100, 200, 300, 10, 1.
		// Luck is also multiplied by 4.5.
		if (IsMissionRoomActiveCamp() && player.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_supply_specialist)) {
			for (int i = 0; i < numItemsWeightNormal.Length - 2; i++) {
				numItemsWeightNormal[i] = 100 * i;
			}
			luck *= 4.5f;
		}

		return GetItemDropInternal(item_objs, randomItemWeightNormal, numItemsWeightNormal, luck);
	}
	public List<GameObject> GetItemDropByChestSmall(float luckPercent) {
		List<GameObject> item_objs = new List<GameObject>();

		float[] numItemsWeight = { 1f, 10.0f, 20.0f, 40.0f, 50.0f, 20.0f };

		int numRest = 0;
		// The same split as the camp chest, with a total of 40. With 3 players it becomes 13 per
		// player and a rest of 27.
		int numPerPlayer = 40 / Mathf.Max(1, ActiveMapData._Players.Count);
		numRest = numRest + 40 - numPerPlayer;

		float[] randomItemWeight = { numRest, numPerPlayer, 0, 0, 3f, 2f, 0, 2f, 5f, 0, 0, 0 };

		return GetItemDropInternal(item_objs, randomItemWeight, numItemsWeight, luckPercent);
	}
	public List<GameObject> GetItemDropByChestMedium(float luckPercent) {
		List<GameObject> item_objs = new List<GameObject>();

		float[] numItemsWeight = { 1f, 10.0f, 20.0f, 40.0f, 50.0f, 20.0f, 10.0f, 1.0f };

		int numRest = 0;
		// With a total of 100 and 3 players, the split is 33 per player and a rest of 67.
		int numPerPlayer = 100 / Mathf.Max(1, ActiveMapData._Players.Count);
		numRest = numRest + 100 - numPerPlayer;

		float[] randomItemWeight = { numRest, numPerPlayer, 0f, 0f, 2f, 2f, 1.0f, 3.0f, 5f, 0f, 1f, 0f };

		return GetItemDropInternal(item_objs, randomItemWeight, numItemsWeight, luckPercent);
	}
	public List<GameObject> GetItemDropByChestBig(float luckPercent) {
		List<GameObject> item_objs = new List<GameObject>();

		// final prob of item out of bound specified in randomItemWeight
		float[] numItemsWeight = { 1f, 1f, 1f, 1f, 1f, 1f, 1f, 20f, 50.0f, 20.0f, 20f, 20.0f, 1.0f };

		int numRest = 0;
		// With a total of 180 and 4 players, the split is 45 per player and a rest of 135.
		int numPerPlayer = 180 / Mathf.Max(1, ActiveMapData._Players.Count);
		numRest = numRest + 180 - numPerPlayer;

		float[] randomItemWeight = { numRest, numPerPlayer, 0, 0, 2f, 5f, 5f, 10.0f, 15.0f, 1f, 15f, 1.0f };

		return GetItemDropInternal(item_objs, randomItemWeight, numItemsWeight, luckPercent);
	}


	/// <summary>
	/// This picks one default player item weighted by rarity. An item that has already dropped at
	/// least once in this run is never picked again. The pick increments its counter, so the
	/// caller's array is modified.
	/// </summary>
	private GameObject GetRandomDefaultPlayerItemPrefabInternal(float luckPercent, DefaultPlayerItemProperty[] items) {
		float[] probabilities = new float[items.Length];

		// apply luck for rare and legendary
		float luck = 0.01f * luckPercent;
		float luckLegendary = Constants.ItemLegendaryPercent * luck;
		float luckEpic = Constants.ItemEpicPercent * luck;
		float luckRare = Constants.ItemRarePercent * luck;
		// The common weight is kept at 1 or more so common items stay selectable even when rare
		// weights take up more than 100.
		float luckCommon = Mathf.Max(1f, 100f - luckLegendary - luckRare - luckEpic); // this number will just serve as a multiplier and will be normalized anyway, so we add max 1 guarantee


		for (int i = 0; i < items.Length; i++) {
			switch (items[i].Rarity) {
				case eItemRarity.common:
					probabilities[i] = luckCommon;
					break;

				case eItemRarity.rare:
					probabilities[i] = luckRare;
					break;

				case eItemRarity.epic:
					probabilities[i] = luckEpic;
					break;

				case eItemRarity.legendary:
					probabilities[i] = luckLegendary;
					break;
			}

			// Any earlier drop in this run zeroes the weight, no matter how many players there
			// are. Clothes and spells instead allow up to the player count.
			if (items[i].NumDroppedInThisRun > 0) {
				probabilities[i] = 0;
			}
		}

		int num_non_zero_probabilities = 0;
		for (int i = 0; i < probabilities.Length; i++) {
			if (probabilities[i] > 0) {
				num_non_zero_probabilities += 1;
			}
		}

		// When fewer than 3 candidates remain, half the calls return null even though an item
		// could be picked. That makes the last few items in a pool drop more slowly.
		if (num_non_zero_probabilities < 3) {
			// if not very much to choose, drop nothing half of the time
			if (UnityEngine.Random.value < 0.5) {
				return null;
			}
		}

		// With zero candidates the result is null, whatever the coin flip above returned.
		if (num_non_zero_probabilities > 0) {
			int r = RandomChoose(probabilities);
			items[r].NumDroppedInThisRun += 1;

			return items[r].GameObject;
		}
		else {
			return null;
		}

	}
	public GameObject GetRandomGuitarPrefab(float luckPercent) {
		GameObject item_obj = null;

		// The pool is chosen by mission type; any mission type beyond 4 uses level 5.
		DefaultPlayerItemProperty[] specified_ones = _Items_guitar_level_1;

		switch (ActiveMissionType) {
			case eMissionType.mission_1:
				specified_ones = _Items_guitar_level_1;
				break;
			case eMissionType.mission_2:
				specified_ones = _Items_guitar_level_2;
				break;
			case eMissionType.mission_3:
				specified_ones = _Items_guitar_level_3;
				break;
			case eMissionType.mission_4:
				specified_ones = _Items_guitar_level_4;
				break;
			default:
				specified_ones = _Items_guitar_level_5;
				break;
		}

		// An empty pool skips the pick but not the fallback. An empty level-5 pool still falls
		// through to level 4 and below.
		if (specified_ones.Length > 0) {
			item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
		}

		// if no guitar specified for higher ones, we drop using lower ones
		if (item_obj == null) {
			// Each step compares array references and then reassigns specified_ones. The steps
			// therefore cascade one level at a time, from the starting level down to level 1.
			// Starting at mission_1 there is no fallback. If two level fields hold the same array,
			// a step can match the wrong level.
			if (specified_ones == _Items_guitar_level_5) {
				specified_ones = _Items_guitar_level_4;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_guitar_level_4) {
				specified_ones = _Items_guitar_level_3;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_guitar_level_3) {
				specified_ones = _Items_guitar_level_2;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_guitar_level_2) {
				specified_ones = _Items_guitar_level_1;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}

		return item_obj;
	}
	public GameObject GetRandomWheelchairPrefab(float luckPercent) {
		GameObject item_obj = null;

		// This repeats the guitar lookup, using the wheelchair pools.
		DefaultPlayerItemProperty[] specified_ones = _Items_wheelchair_level_1;

		switch (ActiveMissionType) {
			case eMissionType.mission_1:
				specified_ones = _Items_wheelchair_level_1;
				break;
			case eMissionType.mission_2:
				specified_ones = _Items_wheelchair_level_2;
				break;
			case eMissionType.mission_3:
				specified_ones = _Items_wheelchair_level_3;
				break;
			case eMissionType.mission_4:
				specified_ones = _Items_wheelchair_level_4;
				break;
			default:
				specified_ones = _Items_wheelchair_level_5;
				break;
		}

		if (specified_ones.Length > 0) {
			item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
		}

		// if no wheelchair specified for higher ones, we drop using lower ones
		if (item_obj == null) {
			if (specified_ones == _Items_wheelchair_level_5) {
				specified_ones = _Items_wheelchair_level_4;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_wheelchair_level_4) {
				specified_ones = _Items_wheelchair_level_3;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_wheelchair_level_3) {
				specified_ones = _Items_wheelchair_level_2;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_wheelchair_level_2) {
				specified_ones = _Items_wheelchair_level_1;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}


		return item_obj;
	}
	public GameObject GetRandomBeltPrefab(float luckPercent) {
		GameObject item_obj = null;

		// This repeats the guitar lookup, using the belt pools.
		DefaultPlayerItemProperty[] specified_ones = _Items_belt_level_1;

		switch (ActiveMissionType) {
			case eMissionType.mission_1:
				specified_ones = _Items_belt_level_1;
				break;
			case eMissionType.mission_2:
				specified_ones = _Items_belt_level_2;
				break;
			case eMissionType.mission_3:
				specified_ones = _Items_belt_level_3;
				break;
			case eMissionType.mission_4:
				specified_ones = _Items_belt_level_4;
				break;
			default:
				specified_ones = _Items_belt_level_5;
				break;
		}

		if (specified_ones.Length > 0) {
			item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
		}

		// if no belt specified for higher ones, we drop using lower ones
		if (item_obj == null) {
			if (specified_ones == _Items_belt_level_5) {
				specified_ones = _Items_belt_level_4;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_belt_level_4) {
				specified_ones = _Items_belt_level_3;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_belt_level_3) {
				specified_ones = _Items_belt_level_2;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_belt_level_2) {
				specified_ones = _Items_belt_level_1;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}

		return item_obj;
	}
	public GameObject GetRandomCrutchPrefab(float luckPercent) {
		GameObject item_obj = null;

		// This repeats the guitar lookup, using the crutch pools.
		DefaultPlayerItemProperty[] specified_ones = _Items_crutch_level_1;

		switch (ActiveMissionType) {
			case eMissionType.mission_1:
				specified_ones = _Items_crutch_level_1;
				break;
			case eMissionType.mission_2:
				specified_ones = _Items_crutch_level_2;
				break;
			case eMissionType.mission_3:
				specified_ones = _Items_crutch_level_3;
				break;
			case eMissionType.mission_4:
				specified_ones = _Items_crutch_level_4;
				break;
			default:
				specified_ones = _Items_crutch_level_5;
				break;
		}

		if (specified_ones.Length > 0) {
			item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
		}

		// if no crutch specified for higher ones, we drop using lower ones
		if (item_obj == null) {
			if (specified_ones == _Items_crutch_level_5) {
				specified_ones = _Items_crutch_level_4;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_crutch_level_4) {
				specified_ones = _Items_crutch_level_3;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_crutch_level_3) {
				specified_ones = _Items_crutch_level_2;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_crutch_level_2) {
				specified_ones = _Items_crutch_level_1;
				item_obj = GetRandomDefaultPlayerItemPrefabInternal(luckPercent, specified_ones);
			}
		}

		return item_obj;
	}


	/// <summary>
	/// This has the same rarity weighting as default items. A cloth is eligible only when its
	/// blueprint has reached unlocked, unless AllBluePrintUnlockedTest is on. After
	/// that, each cloth can drop up to once per player in a run.
	/// </summary>
	private GameObject GetRandomClothPrefabInternal(float luckPercent, ClothTypeProperty[] clothes) {
		float[] probabilities = new float[clothes.Length];

		// apply luck for rare and legendary
		float luck = 0.01f * luckPercent;
		float luckLegendary = Constants.ItemLegendaryPercent * luck;
		float luckEpic = Constants.ItemEpicPercent * luck;
		float luckRare = Constants.ItemRarePercent * luck;
		float luckCommon = Mathf.Max(1f, 100f - luckLegendary - luckRare - luckEpic); // this number will just serve as a multiplier and will be normalized anyway, so we add max 1 guarantee


		for (int i = 0; i < clothes.Length; i++) {
			switch (clothes[i].Rarity) {
				case eItemRarity.common:
					probabilities[i] = luckCommon;
					break;

				case eItemRarity.rare:
					probabilities[i] = luckRare;
					break;

				case eItemRarity.epic:
					probabilities[i] = luckEpic;
					break;

				case eItemRarity.legendary:
					probabilities[i] = luckLegendary;
					break;
			}

			// test to make sure all the blueprints are unlocked
			if (!AllBluePrintUnlockedTest && GetBluePrintPhaseHighest(ItemEntity.eBluePrintCategory.clothes, clothes[i].BluePrintType) < BluePrintProperty.eBluePrintPhase.unlocked) {
				probabilities[i] = 0;

			}
			// cannot drop the same item more than the number of players
			else if (clothes[i].NumDroppedInThisRun >= ActiveMapData._Players.Count) {
				probabilities[i] = 0;
			}
		}

		int num_non_zero_probabilities = 0;
		for (int i = 0; i < probabilities.Length; i++) {
			if (probabilities[i] > 0) {
				num_non_zero_probabilities += 1;
			}
		}

		// if not very much to choose, won't drop anything so that dropping items will be rare
		if (num_non_zero_probabilities < 3) {
			if (UnityEngine.Random.value < 0.5f) {
				return null;
			}
		}

		if (num_non_zero_probabilities > 0) {
			int r = RandomChoose(probabilities);
			// The counter is raised on the shared array element, so the cap holds across every
			// call in the run.
			clothes[r].NumDroppedInThisRun += 1;

			return clothes[r].GameObject;
		}
		else {
			return null;
		}

	}
	public GameObject GetRandomClothPrefab(float luckPercent) {
		GameObject item_obj = null;

		ClothTypeProperty[] specified_ones = _Items_cloth_level_1;
		switch (ActiveMissionType) {
			case eMissionType.mission_1:
				specified_ones = _Items_cloth_level_1;
				break;
			case eMissionType.mission_2:
				specified_ones = _Items_cloth_level_2;
				break;
			case eMissionType.mission_3:
				specified_ones = _Items_cloth_level_3;
				break;
			case eMissionType.mission_4:
				specified_ones = _Items_cloth_level_4;
				break;
			default:
				specified_ones = _Items_cloth_level_5;
				break;
		}

		if (specified_ones.Length > 0) {
			item_obj = GetRandomClothPrefabInternal(luckPercent, specified_ones);
		}

		// if no cloth specified for higher ones, we drop using lower ones
		if (item_obj == null) {
			if (specified_ones == _Items_cloth_level_5) {
				specified_ones = _Items_cloth_level_4;
				item_obj = GetRandomClothPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_cloth_level_4) {
				specified_ones = _Items_cloth_level_3;
				item_obj = GetRandomClothPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_cloth_level_3) {
				specified_ones = _Items_cloth_level_2;
				item_obj = GetRandomClothPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_cloth_level_2) {
				specified_ones = _Items_cloth_level_1;
				item_obj = GetRandomClothPrefabInternal(luckPercent, specified_ones);
			}
		}

		return item_obj;
	}

	/// <summary>
	/// Only blueprints whose lowest phase is still not_known can be picked. Marking the chosen
	/// one dropped_in_this_run removes it from later picks. This path does not apply the
	/// fewer-than-3 coin flip.
	/// </summary>
	private GameObject GetRandomClothBluePrintPrefabInternal(float luckPercent, ClothTypeProperty[] blueprints) {
		float[] probabilities = new float[blueprints.Length];

		// apply luck for rare and legendary
		float luck = 0.01f * luckPercent;
		float luckLegendary = Constants.ItemLegendaryPercent * luck;
		float luckEpic = Constants.ItemEpicPercent * luck;
		float luckRare = Constants.ItemRarePercent * luck;
		float luckCommon = Mathf.Max(1f, 100f - luckLegendary - luckRare - luckEpic); // this number will just serve as a multiplier and will be normalized anyway, so we add max 1 guarantee


		for (int i = 0; i < blueprints.Length; i++) {
			switch (blueprints[i].Rarity) {
				case eItemRarity.common:
					probabilities[i] = luckCommon;
					break;

				case eItemRarity.rare:
					probabilities[i] = luckRare;
					break;

				case eItemRarity.epic:
					probabilities[i] = luckEpic;
					break;

				case eItemRarity.legendary:
					probabilities[i] = luckLegendary;
					break;
			}

			if (GetBluePrintPhaseLowest(ItemEntity.eBluePrintCategory.clothes, blueprints[i].BluePrintType) != BluePrintProperty.eBluePrintPhase.not_known) {
				probabilities[i] = 0;
			}
		}

		bool found = false;
		for (int i = 0; i < probabilities.Length; i++) {
			if (probabilities[i] > 0) {
				found = true;
				break;
			}
		}

		if (found) {
			int r = RandomChoose(probabilities);

			// The phase is set before the item is fetched. Calling GetBluePrintItem without this
			// would let the same blueprint drop again on the next call.
			SetBluePrintPhase(ItemEntity.eBluePrintCategory.clothes, blueprints[r].BluePrintType, BluePrintProperty.eBluePrintPhase.dropped_in_this_run);
			return GetBluePrintItem(ItemEntity.eBluePrintCategory.clothes, blueprints[r].BluePrintType);
		}
		else {
			return null;
		}

	}
	public GameObject GetRandomClothBluePrintPrefab(float luckPercent) {
		GameObject item_obj = null;

		// Blueprint pools start one level above the mission: mission_1 offers level-2 blueprints,
		// and mission_4 or higher offers level 5.
		ClothTypeProperty[] specified_ones = _Items_cloth_level_2;
		switch (ActiveMissionType) {
			case eMissionType.mission_1:
				specified_ones = _Items_cloth_level_2;
				break;
			case eMissionType.mission_2:
				specified_ones = _Items_cloth_level_3;
				break;
			case eMissionType.mission_3:
				specified_ones = _Items_cloth_level_4;
				break;
			default:
				specified_ones = _Items_cloth_level_5;
				break;
		}

		// testing is on, so lots of blueprints
		if (ChiefDropsLotOfBluePrintsTest) {
			specified_ones = _Items_cloth_level_5;
		}

		if (specified_ones.Length > 0) {
			item_obj = GetRandomClothBluePrintPrefabInternal(luckPercent, specified_ones);
		}

		// if no blueprint specified for higher ones, we drop using lower ones
		if (item_obj == null) {
			if (specified_ones == _Items_cloth_level_5) {
				specified_ones = _Items_cloth_level_4;
				item_obj = GetRandomClothBluePrintPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_cloth_level_4) {
				specified_ones = _Items_cloth_level_3;
				item_obj = GetRandomClothBluePrintPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null) {
			if (specified_ones == _Items_cloth_level_3) {
				specified_ones = _Items_cloth_level_2;
				item_obj = GetRandomClothBluePrintPrefabInternal(luckPercent, specified_ones);
			}
		}

		return item_obj;
	}



	/// <summary>
	/// Spells follow the cloth rules: they must be unlocked unless the test flag is on, and each
	/// can drop up to once per player in a run. Unlike cloths, there is no coin flip when few
	/// candidates remain.
	/// </summary>
	private GameObject GetRandomSpellPrefabInternal(float luckPercent, SpellTypeProperty[] spells) {
		float[] probabilities = new float[spells.Length];

		// apply luck for rare and legendary
		float luck = 0.01f * luckPercent;
		float luckLegendary = Constants.ItemLegendaryPercent * luck;
		float luckEpic = Constants.ItemEpicPercent * luck;
		float luckRare = Constants.ItemRarePercent * luck;
		float luckCommon = Mathf.Max(1f, 100f - luckLegendary - luckRare - luckEpic); // this number will just serve as a multiplier and will be normalized anyway, so we add max 1 guarantee


		for (int i = 0; i < spells.Length; i++) {
			switch (spells[i].Rarity) {
				case eItemRarity.common:
					probabilities[i] = luckCommon;
					break;

				case eItemRarity.rare:
					probabilities[i] = luckRare;
					break;

				case eItemRarity.epic:
					probabilities[i] = luckEpic;
					break;

				case eItemRarity.legendary:
					probabilities[i] = luckLegendary;
					break;
			}

			// test to make sure all the blueprints are unlocked
			if (!AllBluePrintUnlockedTest && GetBluePrintPhaseHighest(ItemEntity.eBluePrintCategory.spells, spells[i].BluePrintType) < BluePrintProperty.eBluePrintPhase.unlocked) {
				probabilities[i] = 0;

			}
			// cannot drop the same item more than the number of players
			else if (spells[i].NumDroppedInThisRun >= ActiveMapData._Players.Count) {
				probabilities[i] = 0;
			}
		}

		int num_non_zero_probabilities = 0;
		for (int i = 0; i < probabilities.Length; i++) {
			if (probabilities[i] > 0) {
				num_non_zero_probabilities += 1;
			}
		}

		if (num_non_zero_probabilities > 0) {
			int r = RandomChoose(probabilities);
			spells[r].NumDroppedInThisRun += 1;

			return spells[r].GameObject;
		}
		else {
			return null;
		}
	}
	public GameObject GetRandomSpellPrefab(float luckPercent) {
		GameObject item_obj = null;


		SpellTypeProperty[] specified_ones = _Items_spell_level_1;
		switch (ActiveMissionType) {
			case eMissionType.mission_1:
				specified_ones = _Items_spell_level_1;
				break;
			case eMissionType.mission_2:
				specified_ones = _Items_spell_level_2;
				break;
			case eMissionType.mission_3:
				specified_ones = _Items_spell_level_3;
				break;
			case eMissionType.mission_4:
				specified_ones = _Items_spell_level_4;
				break;
			default:
				specified_ones = _Items_spell_level_5;
				break;
		}
		// by 50% chance, we start from the highest level
		if (UnityEngine.Random.value < 0.5f) {
			specified_ones = _Items_spell_level_5;
		}

		// This is the chance of stepping down a level even after a spell was found. A found spell
		// can be replaced by the lower level's result, including null.
		float randomDropActive = 0.3f;

		// at camp only level 1 is dropped, unless someone has the vr specialist ability
		if (IsMissionRoomActiveCamp()) {
			specified_ones = _Items_spell_level_1;
			foreach (PlayerEntity pe in ActiveMapData._Players) {
				if (pe.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_vr_specialist)) {
					specified_ones = _Items_spell_level_5;
					randomDropActive = 0.1f;
					break;
				}
			}
		}

		if (specified_ones.Length > 0) {
			item_obj = GetRandomSpellPrefabInternal(luckPercent, specified_ones);
		}

		// Every step reads a fresh random value, so from level 5 with 0.3 the chance of going all
		// the way down despite earlier hits is 0.3^4, about 0.8%.
		if (item_obj == null || UnityEngine.Random.value < randomDropActive) {
			// if no spell specified for higher ones, we drop using lower ones
			if (specified_ones == _Items_spell_level_5) {
				specified_ones = _Items_spell_level_4;
				item_obj = GetRandomSpellPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null || UnityEngine.Random.value < randomDropActive) {
			if (specified_ones == _Items_spell_level_4) {
				specified_ones = _Items_spell_level_3;
				item_obj = GetRandomSpellPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null || UnityEngine.Random.value < randomDropActive) {
			if (specified_ones == _Items_spell_level_3) {
				specified_ones = _Items_spell_level_2;
				item_obj = GetRandomSpellPrefabInternal(luckPercent, specified_ones);
			}
		}
		if (item_obj == null || UnityEngine.Random.value < randomDropActive) {
			if (specified_ones == _Items_spell_level_2) {
				specified_ones = _Items_spell_level_1;
				item_obj = GetRandomSpellPrefabInternal(luckPercent, specified_ones);
			}
		}

		// When the step-downs end in null, the search restarts from the mission's own level,
		// without the random start or the camp rule. The fallback is then strict: it moves down
		// only when the result is null.
		if (item_obj == null) {
			switch (ActiveMissionType) {
				case eMissionType.mission_1:
					specified_ones = _Items_spell_level_1;
					break;
				case eMissionType.mission_2:
					specified_ones = _Items_spell_level_2;
					break;
				case eMissionType.mission_3:
					specified_ones = _Items_spell_level_3;
					break;
				case eMissionType.mission_4:
					specified_ones = _Items_spell_level_4;
					break;
				default:
					specified_ones = _Items_spell_level_5;
					break;
			}

			if (specified_ones.Length > 0) {
				item_obj = GetRandomSpellPrefabInternal(luckPercent, specified_ones);
			}

			// if no spell specified for higher ones, we drop using lower ones
			if (item_obj == null) {
				if (specified_ones == _Items_spell_level_5) {
					specified_ones = _Items_spell_level_4;
					item_obj = GetRandomSpellPrefabInternal(luckPercent, specified_ones);
				}
			}
			if (item_obj == null) {
				if (specified_ones == _Items_spell_level_4) {
					specified_ones = _Items_spell_level_3;
					item_obj = GetRandomSpellPrefabInternal(luckPercent, specified_ones);
				}
			}
			if (item_obj == null) {
				if (specified_ones == _Items_spell_level_3) {
					specified_ones = _Items_spell_level_2;
					item_obj = GetRandomSpellPrefabInternal(luckPercent, specified_ones);
				}
			}
			if (item_obj == null) {
				if (specified_ones == _Items_spell_level_2) {
					specified_ones = _Items_spell_level_1;
					item_obj = GetRandomSpellPrefabInternal(luckPercent, specified_ones);
				}
			}
		}

		return item_obj;
	}

	/// <summary>
	/// This has the same rules as cloth blueprints but in the spells category. Only not_known
	/// blueprints qualify, and the pick is marked dropped_in_this_run.
	/// </summary>
	private GameObject GetRandomSpellBluePrintPrefabInternal(float luckPercent, SpellTypeProperty[] blueprints) {
		float[] probabilities = new float[blueprints.Length];

		// apply luck for rare and legendary
		float luck = 0.01f * luckPercent;
		float luckLegendary = Constants.ItemLegendaryPercent * luck;
		float luckEpic = Constants.ItemEpicPercent * luck;
		float luckRare = Constants.ItemRarePercent * luck;
		float luckCommon = Mathf.Max(1f, 100f - luckLegendary - luckRare - luckEpic); // this number will just serve as a multiplier and will be normalized anyway, so we add max 1 guarantee


		for (int i = 0; i < blueprints.Length; i++) {
			switch (blueprints[i].Rarity) {
				case eItemRarity.common:
					probabilities[i] = luckCommon;
					break;

				case eItemRarity.rare:
					probabilities[i] = luckRare;
					break;

				case eItemRarity.epic:
					probabilities[i] = luckEpic;
					break;

				case eItemRarity.legendary:
					probabilities[i] = luckLegendary;
					break;
			}

			if (GetBluePrintPhaseLowest(ItemEntity.eBluePrintCategory.spells, blueprints[i].BluePrintType) != BluePrintProperty.eBluePrintPhase.not_known) {
				probabilities[i] = 0;
			}
		}

		bool found = false;
		for (int i = 0; i < probabilities.Length; i++) {
			if (probabilities[i] > 0) {
				found = true;
				break;
			}
		}

		if (found) {
			int r = RandomChoose(probabilities);

			SetBluePrintPhase(ItemEntity.eBluePrintCategory.spells, blueprints[r].BluePrintType, BluePrintProperty.eBluePrintPhase.dropped_in_this_run);
			return GetBluePrintItem(ItemEntity.eBluePrintCategory.spells, blueprints[r].BluePrintType);
		}
		else {
			return null;
		}

	}
}
