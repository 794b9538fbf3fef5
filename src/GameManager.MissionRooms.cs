/*
 * Builds a mission as an ordered list of rooms drawn from a room catalogue, then moves the players
 * between those rooms' scenes. GenerateMission picks a mission template matching the active
 * mission type and biome. For each room template it calls AddMissionRoomByTemplate, which filters
 * the catalogue by room type, biome, door count and door directions, picks one candidate at random
 * and links it to the last main room through the shared _MissionRooms list and
 * LastMainMissionRoomIdx. A room transition runs in three steps: MovePlayersToNextScene chooses
 * the target index and fades out, MovePlayersToNextScene_Pt2 loads scenes or moves the players
 * 0.25 s later, and MovePlayersToNextScene_Pt3 switches the active index at end of frame. The door
 * helpers open and close the active room's entry and exit doors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;

public partial class GameManager : MonoBehaviour
{
	#region Mission Room Generation

	/// <summary>
	/// Rebuilds _MissionRooms for ActiveMissionType and sets MissionGenerated. Every room template
	/// adds one main room and, when its NextRoom2nd is set, one branch room directly after it. A
	/// branch room's index is therefore always its main room's index plus one, and
	/// MovePlayersToNextScene relies on that layout.
	/// </summary>
	private void GenerateMission()
	{
		MissionRoomForbiddenExitDoor = eDoorType.south; // Just so the first find doesn't return -1
		MissionGenerated = true;
		// Holds indices into _MissionTemplates whose type and outside biome both match. At least
		// one template must match, or the random pick below indexes an empty list.
		List<int> NumGenerateableMissionTemplates = new List<int>();
		for (int i = 0; i < _MissionTemplates.Length; ++i)
		{
			if (_MissionTemplates[i].MissionType == ActiveMissionType)
			{
				// BiomeTypes is read at GetActiveMissionNum() - 1, so mission number 1 compares
				// against the variation's first biome entry.
				if (_MissionTemplates[i].MissionOutsideBiome == MissionBiomeVariations[MissionBiomeVariatonIdx].BiomeTypes[GetActiveMissionNum() - 1])
				{
					NumGenerateableMissionTemplates.Add(i);
				}
			}
		}
		// Random.Range with int bounds excludes the upper bound, so every candidate can be chosen
		// and the list end is never passed.
		ActiveMissionIdx = NumGenerateableMissionTemplates[UnityEngine.Random.Range(0, NumGenerateableMissionTemplates.Count)];
		// TestMissionVariation is a 1-based override clamped to the candidate count; with 3
		// candidates, a value of 5 gives Min(4, 2) = 2, the last one.
		if (TestMissionVariation > 0)
		{
			ActiveMissionIdx = NumGenerateableMissionTemplates[Mathf.Min(TestMissionVariation - 1, NumGenerateableMissionTemplates.Count - 1)];
		}
		// A matching TestMissionID wins over both picks above and is searched across all
		// templates, ignoring type and biome; if no ID matches, the earlier pick stays.
		if (TestMissionID.Length > 0)
		{
			for (int i = 0; i < _MissionTemplates.Length; ++i)
			{
				if(TestMissionID == _MissionTemplates[i].MissionID)
				{
					ActiveMissionIdx = i;
					break;
				}
			}
		}
		Debug.Log(_MissionTemplates[ActiveMissionIdx].MissionID);

		// Weather is only rolled when the outside weather is still not_set, and the inside weather
		// is only chosen in that same case and only if the template lists any.
		if (GlobalOutsideWeather == eWeatherID.not_set)
		{
			SetRandomGlobalOutsideWeather();
			if (_MissionTemplates[ActiveMissionIdx].InsideWeathers.Length > 0)
			{
				GlobalInsideWeather = _MissionTemplates[ActiveMissionIdx].InsideWeathers[UnityEngine.Random.Range(0, _MissionTemplates[ActiveMissionIdx].InsideWeathers.Length)];
			}
		}

		if (_MissionRooms == null)
		{
			_MissionRooms = new List<MissionRoom>();
		}
		_MissionRooms.Clear();
		// -1 marks that no main room exists yet, so AddMissionRoomByTemplate adds the first room
		// without linking it to a predecessor.
		LastMainMissionRoomIdx = -1;

		for (int i = 0; i < _MissionTemplates[ActiveMissionIdx].RoomTemplates.Length; ++i)
		{
			eBiomeType NonForcedBiome = _MissionTemplates[ActiveMissionIdx].RoomTemplates[i].Biome;
			eRoomType NonForcedRoom = _MissionTemplates[ActiveMissionIdx].RoomTemplates[i].Room;
			eRoomType NextRoom = eRoomType.no_room;
			// The last template has no following room, so its main room gets no_room and therefore
			// needs one door fewer.
			if(i < _MissionTemplates[ActiveMissionIdx].RoomTemplates.Length - 1)
			{
				NextRoom = _MissionTemplates[ActiveMissionIdx].RoomTemplates[i + 1].Room;
			}
			// Second room Stuff
			eRoomType Next1stRoomType = _MissionTemplates[ActiveMissionIdx].RoomTemplates[i].NextRoom2nd;
			// The room two templates ahead is passed on so the first exit can avoid a left door
			// when that room is dungeon_end.
			eRoomType NextNext1stRoomType = eRoomType.no_room;
			if (i < _MissionTemplates[ActiveMissionIdx].RoomTemplates.Length - 2)
			{
				NextNext1stRoomType = _MissionTemplates[ActiveMissionIdx].RoomTemplates[i + 2].Room;
			}

			// Calculate the door enter
			eDoorType DoorEnterType = eDoorType.left;
			// The first room is entered through a left door. Each later main room enters through
			// the door opposite the previous main room's first exit, so a previous exit to the
			// north gives a south entry.
			if (_MissionRooms.Count > 0)
			{
				// LastMainMissionRoomIdx, not the list end, is used because the list end may be
				// the previous template's branch room.
				int PrevRoomPropertyIdx = _MissionRooms[LastMainMissionRoomIdx].Room_RoomCatalogueIdx;
				int PrevRoomExitDoorIdx = _MissionRooms[LastMainMissionRoomIdx].DoorExit1st_RoomCatalogueDoorIdx;
				eDoorType PrevRoomExitDoor = _RoomCatalogue[PrevRoomPropertyIdx].Doors[PrevRoomExitDoorIdx];
				DoorEnterType = GetDoorEnterType(PrevRoomExitDoor);
			}

			// Find non forced Enemy Pack ID
			EnemyPack NonForcedMissionTemplateEnemy = null;
			int MissionTemplateEnemyCount = _MissionTemplates[ActiveMissionIdx].RoomTemplates[i].EnemyPacksInRoom.Length;
			if (MissionTemplateEnemyCount > 0)
			{
				int MissionTemplateEnemyIdx = UnityEngine.Random.Range(0, MissionTemplateEnemyCount);

				// Works like TestMissionVariation: a 1-based override clamped to the last enemy
				// pack.
				if (TestEnemySpawnVariation > 0)
				{
					MissionTemplateEnemyIdx = Mathf.Min(TestEnemySpawnVariation - 1, MissionTemplateEnemyCount - 1);
				}
				NonForcedMissionTemplateEnemy = _MissionTemplates[ActiveMissionIdx].RoomTemplates[i].EnemyPacksInRoom[MissionTemplateEnemyIdx];
			}

			// Add main and First NEXT
			AddMissionRoomByTemplate(true, DoorEnterType, NonForcedBiome, NonForcedRoom, NextRoom, Next1stRoomType, NextNext1stRoomType, NonForcedMissionTemplateEnemy);
			// Add Second Next
			if (Next1stRoomType != eRoomType.no_room)
			{
				// LastMainMissionRoomIdx now points at the main room just added, so the branch
				// room is placed behind that room's second exit.
				int PrevRoomPropertyIdx = _MissionRooms[LastMainMissionRoomIdx].Room_RoomCatalogueIdx; 
				int PrevRoomExitDoorIdx = _MissionRooms[LastMainMissionRoomIdx].DoorExit2nd_RoomCatalogueDoorIdx;
				eDoorType PrevRoomExitDoor = _RoomCatalogue[PrevRoomPropertyIdx].Doors[PrevRoomExitDoorIdx];
				DoorEnterType = GetDoorEnterType(PrevRoomExitDoor);
				EnemyPack NonForcedMissionTemplateEnemyNext2nd = null;
				int MissionTemplateEnemyCountNext2nd = _MissionTemplates[ActiveMissionIdx].RoomTemplates[i].EnemyPacksInNextRoom2nd.Length;
				if (MissionTemplateEnemyCountNext2nd > 0)
				{
					int MissionTemplateEnemyIdx = UnityEngine.Random.Range(0, MissionTemplateEnemyCountNext2nd);
					NonForcedMissionTemplateEnemyNext2nd = _MissionTemplates[ActiveMissionIdx].RoomTemplates[i].EnemyPacksInNextRoom2nd[MissionTemplateEnemyIdx];
				}
				// The branch room gets no next rooms, so it must have exactly one door. Because it
				// is not a main room, the next main room still links to the main room added above.
				AddMissionRoomByTemplate(false, DoorEnterType, NonForcedBiome, Next1stRoomType, eRoomType.no_room, eRoomType.no_room, eRoomType.no_room, NonForcedMissionTemplateEnemyNext2nd);
			}
		}
	}

	/// <summary>
	/// Every catalogue entry that fits the requested room type, biome, door count and door
	/// directions becomes a candidate MissionRoom holding its chosen door indices. One candidate is
	/// then picked, appended to _MissionRooms and linked to the last main room. It does not return
	/// the room; callers read it from _MissionRooms.
	/// </summary>
	private void AddMissionRoomByTemplate(bool mainMissionRoom, eDoorType doorEnter, eBiomeType biomeType, eRoomType roomType, eRoomType next1stRoomType, eRoomType next2ndRoomType, eRoomType nextNext1stRoomType, EnemyPack enemyPack)
	{
		List<MissionRoom> AvailableMissionRooms = new List<MissionRoom>();

		for (int i = 0; i < _RoomCatalogue.Length; ++i)
		{
			if(_RoomCatalogue[i].Room != roomType)
			{
				continue;
			}
			// not_defined turns the biome filter off, so rooms of any biome with the right type
			// qualify.
			if(biomeType != eBiomeType.not_defined)
			{
				if (_RoomCatalogue[i].Biome != biomeType)
				{
					continue;
				}
			}
			// Aboveground rooms already placed in this mission are excluded outright, whereas
			// other room types only fall back to reuse further below.
			if(_RoomCatalogue[i].Room == eRoomType.aboveground)
			{
				// Make sure not to use aboveground room twice...
				bool CheckIfUsed = false;
				for (int j = 0; j < _MissionRooms.Count; ++j)
				{
					if (_MissionRooms[j].Room_RoomCatalogueIdx == i)
					{
						CheckIfUsed = true;
						break;
					}
				}
				if (CheckIfUsed)
				{
					continue;
				}
			}
			// One door is needed for the entry, one for each next room that exists. A dead-end
			// branch needs 1 door, a corridor 2 and a fork 3, and the catalogue room must match
			// exactly.
			int NumDoorsNeeded = 3;
			if (next1stRoomType == eRoomType.no_room)
			{
				--NumDoorsNeeded;
			}
			if (next2ndRoomType == eRoomType.no_room)
			{
				--NumDoorsNeeded;
			}
			if (NumDoorsNeeded != _RoomCatalogue[i].Doors.Length)
			{
				continue;
			}

			// Find First Door to Enter
			int DoorIdxEnter = -1;
			// Only the first door of the required entry type is tried, even if the room has
			// several of that type.
			for(int j = 0; j < _RoomCatalogue[i].Doors.Length; ++j)
			{
				if(doorEnter == _RoomCatalogue[i].Doors[j])
				{
					DoorIdxEnter = j;
					break;
				}
			}
			if(DoorIdxEnter < 0)
			{
				continue;
			}

			// Rooms flagged EnterFirstDoorOnly qualify only when the entry door is at index 0.
			if(_RoomCatalogue[i].EnterFirstDoorOnly == true && DoorIdxEnter > 0)
			{
				continue;
			}

			// Find First Door to Exit
			int DoorIdxExit1st = -1;
			int DoorIdxExit2nd = -1;

			// GetDoorExitType returns not_defined for room types it does not map, and no_room is
			// one of them; the scans below treat not_defined as accepting any door.
			eDoorType Exit1stDoor = GetDoorExitType(next1stRoomType);
			eDoorType Exit2ndDoor = GetDoorExitType(next2ndRoomType);

			if (next1stRoomType != eRoomType.no_room)
			{
				// The coin flip decides whether the scan starts at the lowest or the highest door
				// index. When several doors qualify, either end's first match can become the main
				// exit.
				bool StartLeft = UnityEngine.Random.value < 0.5f;
				if (StartLeft == true)
				{
					for(int j = 0; j < _RoomCatalogue[i].Doors.Length; ++j)
					{
						if (j == DoorIdxEnter)
						{
							continue;
						}
						else if(IsForbiddenExitDoorType(_RoomCatalogue[i].Doors[j], nextNext1stRoomType))
						{
							continue;
						}
						else if (Exit1stDoor == _RoomCatalogue[i].Doors[j])
						{
							DoorIdxExit1st = j;
							break;
						}
						else if (Exit1stDoor == eDoorType.not_defined)
						{
							// When the main exit is unconstrained and a branch exists, a door of
							// the branch's required type is skipped so it stays free for the
							// second exit.
							if(next2ndRoomType == eRoomType.no_room)
							{
								DoorIdxExit1st = j;
								break;
							}
							else if (Exit2ndDoor != _RoomCatalogue[i].Doors[j])
							{
								DoorIdxExit1st = j;
								break;
							}
						}
					}

					// The room cannot route to the next main room, so it is dropped as a
					// candidate.
					if (DoorIdxExit1st < 0)
					{
						continue;
					}
				}
				else
				{
					// Mirrors the forward scan with the same rules, walking from the last door
					// down.
					for (int j = _RoomCatalogue[i].Doors.Length - 1; j >= 0; --j)
					{
						if (j == DoorIdxEnter)
						{
							continue;
						}
						else if (IsForbiddenExitDoorType(_RoomCatalogue[i].Doors[j], nextNext1stRoomType))
						{
							continue;
						}
						else if (Exit1stDoor == _RoomCatalogue[i].Doors[j])
						{
							DoorIdxExit1st = j;
							break;
						}
						else if (Exit1stDoor == eDoorType.not_defined)
						{
							if (next2ndRoomType == eRoomType.no_room)
							{
								DoorIdxExit1st = j;
								break;
							}
							else if (Exit2ndDoor != _RoomCatalogue[i].Doors[j])
							{
								DoorIdxExit1st = j;
								break;
							}
						}
					}

					if (DoorIdxExit1st < 0)
					{
						continue;
					}
				}
			}
			

			if(next2ndRoomType != eRoomType.no_room)
			{
				// The second exit always scans upward and skips the entry and first exit. It
				// passes no_room to the forbidden check, so only MissionRoomForbiddenExitDoor can
				// exclude a door here.
				for (int j = 0; j < _RoomCatalogue[i].Doors.Length; ++j)
				{
					if (j == DoorIdxEnter)
					{
						continue;
					}
					if (j == DoorIdxExit1st)
					{
						continue;
					}
					else if (IsForbiddenExitDoorType(_RoomCatalogue[i].Doors[j], eRoomType.no_room))
					{
						continue;
					}
					else if (Exit2ndDoor == _RoomCatalogue[i].Doors[j])
					{
						DoorIdxExit2nd = j;
						break;
					}
					else if (Exit2ndDoor == eDoorType.not_defined)
					{
						DoorIdxExit2nd = j;
						break;
					}
				}
				if (DoorIdxExit2nd < 0)
				{
					continue;
				}
			}

			// The next-room links start at -1 and are filled in later, when the following main or
			// branch room is added.
			MissionRoom utilize = new MissionRoom();
			utilize.Room_RoomCatalogueIdx = i;
			utilize.NextRoom1st_MissionRoomIdx = -1;
			utilize.NextRoom2nd_MissionRoomIdx = -1;
			utilize.NextRoom1st_RoomCatalogueIdx = -1;
			utilize.NextRoom2nd_RoomCatalogueIdx = -1;
			utilize.DoorEnter_RoomCatalogueDoorIdx = DoorIdxEnter;
			utilize.DoorExit1st_RoomCatalogueDoorIdx = DoorIdxExit1st;
			utilize.DoorExit2nd_RoomCatalogueDoorIdx = DoorIdxExit2nd;
			
			AvailableMissionRooms.Add(utilize);
		}

		// Debug.Break pauses the editor player when no catalogue room fits the request.
		if(AvailableMissionRooms.Count == 0)
		{
			Debug.Break();
		}

		// Candidates whose catalogue room already appears anywhere in this mission are filtered
		// out, so repeats are avoided where possible.
		List<MissionRoom> AvailableMissionRoomsForBlockedByPrevMission = new List<MissionRoom>();
		for (int i = 0; i < AvailableMissionRooms.Count; ++i)
		{
			bool BlockPickingThisRoomCatalogueIdx = false;
			for (int j = 0; j < _MissionRooms.Count; ++j)
			{
				if (_MissionRooms[j].Room_RoomCatalogueIdx == AvailableMissionRooms[i].Room_RoomCatalogueIdx)
				{
					BlockPickingThisRoomCatalogueIdx = true;
					break;
				}
			}
			if (BlockPickingThisRoomCatalogueIdx == false)
			{
				AvailableMissionRoomsForBlockedByPrevMission.Add(AvailableMissionRooms[i]);
			}
		}

		// If every candidate was used before, reuse is allowed but not the same catalogue room as
		// the last main room, so two consecutive scenes differ.
		if(AvailableMissionRoomsForBlockedByPrevMission.Count == 0 && LastMainMissionRoomIdx >= 0)
		{
			for (int i = 0; i < AvailableMissionRooms.Count; ++i)
			{
				if (_MissionRooms[LastMainMissionRoomIdx].Room_RoomCatalogueIdx != AvailableMissionRooms[i].Room_RoomCatalogueIdx)
				{
					AvailableMissionRoomsForBlockedByPrevMission.Add(AvailableMissionRooms[i]);
				}
			}
		}

		MissionRoom add = new MissionRoom();
		if (AvailableMissionRoomsForBlockedByPrevMission.Count > 0)
		{
			add = AvailableMissionRoomsForBlockedByPrevMission[UnityEngine.Random.Range(0, AvailableMissionRoomsForBlockedByPrevMission.Count)];
		}
		else
		{
			// This is the final fallback when even that filter leaves nothing, for example when
			// the only candidate equals the last main room.
			add = AvailableMissionRooms[UnityEngine.Random.Range(0, AvailableMissionRooms.Count)];
		}
		add.EnemyPack = enemyPack;
		_MissionRooms.Add(add);
		if (LastMainMissionRoomIdx >= 0)
		{
			// A branch room's previous index is its main room, which is how MovePlayersToNextScene
			// returns from a branch through its entry.
			_MissionRooms[_MissionRooms.Count - 1].PreviousMissionRoom_MissionRoomIdx = LastMainMissionRoomIdx;
			if(mainMissionRoom)
			{
				_MissionRooms[LastMainMissionRoomIdx].NextRoom1st_MissionRoomIdx = _MissionRooms.Count - 1;
				_MissionRooms[LastMainMissionRoomIdx].NextRoom1st_RoomCatalogueIdx = add.Room_RoomCatalogueIdx;
			}
			else
			{
				_MissionRooms[LastMainMissionRoomIdx].NextRoom2nd_MissionRoomIdx = _MissionRooms.Count - 1;
				_MissionRooms[LastMainMissionRoomIdx].NextRoom2nd_RoomCatalogueIdx = add.Room_RoomCatalogueIdx;
			}
		}

		if(mainMissionRoom)
		{
			// Only main rooms advance the chain, so branch rooms never become a predecessor.
			LastMainMissionRoomIdx = _MissionRooms.Count - 1;
		}
	}

	/// <summary>
	/// Maps the previous room's exit door to the door the next room must be entered through:
	/// opposite sides for compass doors and fixed pairs for the special entrances. Any other type
	/// returns not_defined.
	/// </summary>
	private eDoorType GetDoorEnterType(eDoorType prevRoomExitDoor)
	{
		switch (prevRoomExitDoor)
		{
			case eDoorType.left: return eDoorType.right;
			case eDoorType.right: return eDoorType.left;
			case eDoorType.north: return eDoorType.south;
			case eDoorType.south: return eDoorType.north;
			case eDoorType.aboveground_dungeon_entrance: return eDoorType.left;
			case eDoorType.dungeon_exit_to_aboveground: return eDoorType.aboveground_dungeon_exit;
			case eDoorType.aboveground_shop_entrance: return eDoorType.south;
			case eDoorType.aboveground_pvp_entrance: return eDoorType.south;
		}
		return eDoorType.not_defined;
	}

	/// <summary>
	/// Gives the exit door type a room must use to lead into the given next room type, or
	/// not_defined when any door may serve.
	/// </summary>
	private eDoorType GetDoorExitType(eRoomType nextRoomType)
	{
		switch (nextRoomType)
		{
			case eRoomType.camp_middle_mission: return eDoorType.right;
			case eRoomType.camp_after_mission: return eDoorType.right;
			case eRoomType.aboveground_camp_to_biome: return eDoorType.right;
			case eRoomType.aboveground_tutorial: return eDoorType.right;
			case eRoomType.aboveground: return eDoorType.right;
			case eRoomType.aboveground_from_dungeon: return eDoorType.dungeon_exit_to_aboveground;
			case eRoomType.aboveground_shop: return eDoorType.aboveground_shop_entrance;
			case eRoomType.camp_main_shop: return eDoorType.aboveground_shop_entrance;
			case eRoomType.aboveground_pvp: return eDoorType.aboveground_pvp_entrance;
			case eRoomType.aboveground_interesting: return eDoorType.right;
			case eRoomType.aboveground_boss: return eDoorType.right;
			case eRoomType.aboveground_forest_to_city: return eDoorType.right;
			case eRoomType.dungeon_start: return eDoorType.aboveground_dungeon_entrance;
			case eRoomType.dungeon_end: return eDoorType.right;
		}
		return eDoorType.not_defined;
	}

	/// <summary>
	/// Rejects MissionRoomForbiddenExitDoor, which GenerateMission sets to south, and rejects left
	/// doors whenever the room after the next one is dungeon_end.
	/// </summary>
	private bool IsForbiddenExitDoorType(eDoorType door, eRoomType nextNextRoomType)
	{
		if(MissionRoomForbiddenExitDoor == door)
		{
			return true;
		}
		if (nextNextRoomType == eRoomType.dungeon_end && door == eDoorType.left )
		{
			return true;
		}
		return false;
	}

	#endregion

	public MapData GetActiveMapData()
	{
		return ActiveMapData;
	}

	public Scene GetActiveScene()
	{
		return ActiveScene;
	}

	public int GetMissionRoomNumActive()
	{
		return _MissionRoomActive;
	}

	/// <summary>
	/// Returns the index of the mission room that owns the given MapData. A missing list or no
	/// match also yields 0, which cannot be told apart from the first room.
	/// </summary>
	public int GetMissionRoomNumByMapData(MapData m)
	{
		if(_MissionRooms == null)
		{
			return 0;
		}
		for(int i = 0; i < _MissionRooms.Count; ++i)
		{
			if (_MissionRooms[i].MapData == m)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Picks the door the players arrive at by comparing the room they came from with the active
	/// room's links. Coming from the predecessor, or with no previous room, gives the entry; coming
	/// back from the next main room gives the first exit; coming back from the branch gives the
	/// second exit. It returns null when no link matches, and the position getters call it without
	/// a null check.
	/// </summary>
	private  DoorEntity GetDoorEnter()
	{
		if(_MissionRoomPrevActive < 0)
		{
			return _MissionRooms[_MissionRoomActive].DoorEnter;
		}
		if(_MissionRoomPrevActive == _MissionRooms[_MissionRoomActive].PreviousMissionRoom_MissionRoomIdx)
		{
			return _MissionRooms[_MissionRoomActive].DoorEnter;
		}
		if (_MissionRoomPrevActive == _MissionRooms[_MissionRoomActive].NextRoom1st_MissionRoomIdx)
		{
			return _MissionRooms[_MissionRoomActive].DoorExit1st;
		}
		if (_MissionRoomPrevActive == _MissionRooms[_MissionRoomActive].NextRoom2nd_MissionRoomIdx)
		{
			return _MissionRooms[_MissionRoomActive].DoorExit2nd;
		}
		return null;
	}

	/// <summary>
	/// With no active mission room, it falls back to the map's first door, or to the map's own
	/// position when the map has no doors. The play and camera getters below follow the same
	/// pattern.
	/// </summary>
	public Vector3 GetDoorEnterSpawnPos(int playerNum)
	{
		if (_MissionRoomActive < 0)
		{
			if (ActiveMapData._Doors.Count > 0)
			{
				return ActiveMapData._Doors[0].GetSpawnPosition(playerNum);
			}
			else
			{
				return ActiveMapData.transform.position + Vector3.zero;
			}
		}

		DoorEntity doorEnter = GetDoorEnter();
		return doorEnter.GetSpawnPosition(playerNum);
	}

	public Vector3 GetDoorEnterPlayPos(int playerNum)
	{
		if (_MissionRoomActive < 0)
		{
			if (ActiveMapData._Doors.Count > 0)
			{
				return ActiveMapData._Doors[0].GetPlayPosition(playerNum);
			}
			else
			{
				return ActiveMapData.transform.position + Vector3.zero;
			}
		}

		DoorEntity doorEnter = GetDoorEnter();
		return doorEnter.GetPlayPosition(playerNum);
	}

	public Vector3 GetDoorEnterCameraPos()
	{
		if (_MissionRoomActive < 0)
		{
			if (ActiveMapData._Doors.Count > 0)
			{
				return ActiveMapData._Doors[0].GetCameraPosition();
			}
			else
			{
				return ActiveMapData.transform.position + Vector3.zero;
			}
		}

		DoorEntity doorEnter = GetDoorEnter();
		return doorEnter.GetCameraPosition();
	}

	/// <summary>
	/// Starts a room transition through exitDoor by resolving _MissionRoomNextActive, playing the
	/// exit animation and fade, and scheduling part 2. It does nothing when no room is active or
	/// when the players use the first room's entry door.
	/// </summary>
	public void MovePlayersToNextScene(DoorEntity exitDoor)
	{
		if (_MissionRoomActive < 0)
		{
			return;
		}

		if(_MissionRoomActive == 0 && _MissionRooms[_MissionRoomActive].DoorEnter == exitDoor)
		{
			return;
		}

		// Cleared again at the end of MovePlayersToNextScene_Pt3.
		MovePlayersToNextSceneInProgress = true;

		// Find where to spawn in next scene
		if (_MissionRooms[_MissionRoomActive].DoorEnter == exitDoor)
		{
			// Leaving through the entry goes back to the predecessor; from a branch room that is
			// its main room.
			_MissionRoomNextActive = _MissionRooms[_MissionRoomActive].PreviousMissionRoom_MissionRoomIdx;
		}
		else if (_MissionRooms[_MissionRoomActive].DoorExit2nd == exitDoor)
		{
			// The branch room sits right after its main room, so the second exit leads to index +
			// 1.
			_MissionRoomNextActive = _MissionRoomActive + 1;
		}
		else if (_MissionRooms[_MissionRoomActive].DoorExit1st == exitDoor)
		{
			// Without a branch the next main room is index + 1; with a branch it is index + 2. For
			// a main room at 4 whose branch is at 5, the first exit leads to 6.
			if(_MissionRooms[_MissionRoomActive].DoorExit2nd == null)
			{
				_MissionRoomNextActive = _MissionRoomActive + 1;
				// From rooms 1 to 3 this jumps near the end. With 12 rooms the target is 9 and the
				// active index becomes 8, or 7 when room 8 has no first exit. Part 3 then records
				// that rewritten index as the previous room, so GetDoorEnter resolves the arrival
				// door.
				if(SkipMissionTest)
				{
					if (_MissionRoomActive == 1 || _MissionRoomActive == 2 || _MissionRoomActive == 3)
					{
						_MissionRoomNextActive = _MissionRooms.Count - 3;
						_MissionRoomActive = _MissionRoomNextActive - 1;
						if (_MissionRooms[_MissionRoomActive].DoorExit1st == null)
						{
							_MissionRoomActive--;
						}
					}
				}
			}
			else
			{
				_MissionRoomNextActive = _MissionRoomActive + 2;
			}
		}

		foreach (PlayerEntity p in ActiveMapData._Players)
		{
			p.SetAnimState(CharacterEntity.eAnimState.door_exit);
			p.CloseStatusPanel();
		}
		_CameraScript.SetCameraBehavior(CameraScript.eCameraBehavior.door_exit, exitDoor.GetCameraPosition());
		_CameraScript.DoCameraAnimation(CameraScript.eCameraAnimationPriority.highest, "fade_out", Vector3.zero);

		// Invoke calls by method name; the 0.25 s delay covers the fade-out started above.
		Invoke("MovePlayersToNextScene_Pt2", 0.25f);
	}

	/// <summary>
	/// Decides between loading the mission's room scenes additively, which happens when leaving
	/// room 0, and moving the players into an already loaded room scene.
	/// </summary>
	private void MovePlayersToNextScene_Pt2()
	{
		bool DeactiveSceneAndLoadNewScene = false;
		int LoadSceneCountStart = 1;
		if (ActiveMissionType == eMissionType.mission_1)
		{
			// In mission_1, going from room 0 to room 2 loads scenes from index 2 on and does not
			// load room 1. When NeedTutorial is false, the target becomes 3 and the active index
			// 2, so the arrival is treated as coming from the predecessor.
			if (_MissionRoomActive == 0 && _MissionRoomNextActive == 2)
			{
				DeactiveSceneAndLoadNewScene = true;
				LoadSceneCountStart = 2;
				if (NeedTutorial == false)
				{
					_MissionRoomNextActive = 3;
					_MissionRoomActive = _MissionRoomNextActive - 1;
				}
			}
		}
		else if(_MissionRoomActive == 0)
		{
			DeactiveSceneAndLoadNewScene = true;
			LoadSceneCountStart = 1;
		}

		if (DeactiveSceneAndLoadNewScene)
		{
			for (int i = LoadSceneCountStart; i < _MissionRooms.Count; ++i)
			{
				string sceneID = _RoomCatalogue[_MissionRooms[i].Room_RoomCatalogueIdx].SceneID;
				if(_RoomCatalogue[_MissionRooms[i].Room_RoomCatalogueIdx].Room == eRoomType.camp_after_mission)
				{
					// BiomeTypes is read at GetActiveMissionNum() without the -1 used in
					// GenerateMission, so mission 1 reads the second entry. The camp scene ID gets
					// a suffix for that biome and stays unchanged for any other value.
					switch (MissionBiomeVariations[MissionBiomeVariatonIdx].BiomeTypes[GetActiveMissionNum()])
					{
						case eBiomeType.forest:
							sceneID += "_to_forest";
							break;
						case eBiomeType.city:
							sceneID += "_to_city";
							break;
						case eBiomeType.mountain:
							sceneID += "_to_mountain";
							break;
						case eBiomeType.desert:
							sceneID += "_to_desert";
							break;
						default:
							break;
					}
				}
				// LoadSceneMode.Additive keeps the current scene loaded next to the new ones. This
				// branch does not move the players or call part 3.
				SceneManager.LoadScene(sceneID, LoadSceneMode.Additive);
			}
		}
		else
		{
			foreach (PlayerEntity p in ActiveMapData._Players)
			{
				// Both the player object and its PlayerStuff object are moved so that both belong
				// to the target room's scene.
				SceneManager.MoveGameObjectToScene(p.gameObject, _MissionRooms[_MissionRoomNextActive].SceneInstance);
				SceneManager.MoveGameObjectToScene(p.PlayerStuff.gameObject, _MissionRooms[_MissionRoomNextActive].SceneInstance);
			}
			// Part 3 runs only after this frame ends, once the moved objects are settled in the
			// new scene.
			InvokeWaitForEndOfFrame(new Function(MovePlayersToNextScene_Pt3));
		}
	}

	/// <summary>
	/// Makes the target room active. It keeps the old index as the previous room for GetDoorEnter,
	/// switches weather, doors, camera, reverb and pets over, and on the mission's last room
	/// unloads the earlier scenes and advances the mission.
	/// </summary>
	private void MovePlayersToNextScene_Pt3()
	{
		_MissionRoomPrevActive = _MissionRoomActive;
		_MissionRoomActive = _MissionRoomNextActive;
		_MissionRoomNextActive = -1;
		for(int i = 0; i < _MissionRooms.Count; ++i)
		{
			if(_MissionRooms[i].WeatherRootObject)
			{
				// Only the active room's weather root stays enabled; the roots of all other rooms
				// are turned off.
				_MissionRooms[i].WeatherRootObject.SetActive(i == _MissionRoomActive);
			}
		}

		SetActiveScene_by_MissionRoomActive();
		// Except on the last room of a non-final mission, doors this room does not use are removed
		// from their map's dynamic polygon blocking.
		if(_MissionRoomActive != _MissionRooms.Count - 1 || ActiveMissionType == eMissionType.mission_4)
		{
			GameObject[] Roots = _MissionRooms[_MissionRoomActive].SceneInstance.GetRootGameObjects();
			for (int i = 0; i < Roots.Length; ++i)
			{
				DoorEntity[] doors = Roots[i].GetComponentsInChildren<DoorEntity>(true);
				foreach (DoorEntity door in doors)
				{
					if (_MissionRooms[_MissionRoomActive].DoorEnter != door && _MissionRooms[_MissionRoomActive].DoorExit1st != door && _MissionRooms[_MissionRoomActive].DoorExit2nd != door)
					{
						door.GetMapData().RemoveDynamicPolygonBlockMap(door);
					}
				}
			}
		}

		// CloseTheDoors reads ActiveMapData, so it must follow the scene switch above.
		CloseTheDoors();
		SetWeatherOnActiveScene();
		SetReverbOnActiveScene();

		_CameraScript.SetCameraBehavior(CameraScript.eCameraBehavior.door_enter, GetDoorEnterCameraPos());
		_CameraScript.DoCameraAnimation(CameraScript.eCameraAnimationPriority.highest, "fade_in", Vector3.zero);

		MovePlayersToNextSceneInProgress = false;

		if(_MissionRoomActive == _MissionRooms.Count - 1 )
		{
			// lock the first door
			if(_MissionRooms[_MissionRoomActive].DoorEnter)
			{
				_MissionRooms[_MissionRoomActive].DoorEnter.CloseTheDoor();
			}
			// Unload Previous Scenes
			for (int i = 0; i < _MissionRooms.Count - 1; ++i)
			{
				SceneManager.UnloadSceneAsync(_MissionRooms[i].SceneInstance);
			}

			// Activate Next Mission
			if (ActiveMissionType != eMissionType.mission_4)
			{
				// The next mission type is the following value in Enum.GetValues order, and
				// mission_max_enum marks that no further mission exists.
				Array missionTypes = System.Enum.GetValues(typeof(eMissionType));
				int currentMissionType = Array.IndexOf(missionTypes, ActiveMissionType);
				ActiveMissionType = (eMissionType)missionTypes.GetValue(currentMissionType + 1);
				if(ActiveMissionType != eMissionType.mission_max_enum)
				{
					GenerateMission();
					NumSceneLoaded = 0;
					// NumSceneLoaded is reset to 0 before the freshly generated mission is
					// initialised on ActiveScene.
					InitializeLoadedScene(ActiveScene, true);
					HitNumInRowMaxEnemy = 0;
				}
			}
			else
			{
				// Schedules ten spawns at 4 * i + 1 seconds, which gives 1, 5, 9 and so on up to
				// 37 s.
				for (int i = 0; i < 10; ++i)
				{
					Invoke("CreateWorkInProgressSceneEnemy", 4.0f * i + 1.0f);

				}
			}
		}

		foreach (PlayerEntity p in ActiveMapData._Players)
		{
			p.SetAnimState(CharacterEntity.eAnimState.door_enter);
			List<PetEntity> temp = p.GetPetEntities();
			foreach (PetEntity t in temp)
			{
				// Pets are re-bound to the new map and snapped to position so they do not stay
				// attached to the room that was left.
				t.SetMapData(ActiveMapData);
				t.MoveToPositionImmediately();
			}
		}

		SoundManager._Instance.OnActiveSceneChanged();
	}

	private void CreateWorkInProgressSceneEnemy()
	{
		eEnemyType enemyType = eEnemyType.invalid;
		// The int overload of Random.Range returns 0, 1 or 2, so each of the three elite types is
		// equally likely.
		switch (UnityEngine.Random.Range(0, 3))
		{
			case 0: enemyType = eEnemyType.elite_army_tracked_robot;	break;
			case 1: enemyType = eEnemyType.elite_infected_bladearm;		break;
			case 2: enemyType = eEnemyType.elite_infected_woodcutter;	break;
		}

		CreateEnemy(GetEnemyPrefab(enemyType), ActiveMapData);
	}

	public void CloseTheDoors()
	{
		if(_MissionRoomActive < 0)
		{
			return;
		}

		// A room without created enemies keeps its exits open and only shows the guidance effect
		// on the second exit, provided any player has that ability. Camps still close their entry.
		if(ActiveMapData.NumCreatedEnemies == 0)
		{
			if (_MissionRooms[_MissionRoomActive].DoorExit2nd)
			{
				foreach(PlayerEntity p in ActiveMapData._Players)
				{
					if(p.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_guidance_of_the_ancients))
					{
						_MissionRooms[_MissionRoomActive].DoorExit2nd.PlayEffect_ability_guidance_of_the_ancients();
						break;
					}
				}
			}
			if(IsMissionRoomActiveCamp() && _MissionRoomActive >= 0)
			{
				_MissionRooms[_MissionRoomActive].DoorEnter.CloseTheDoor();
			}
			return;
		}

		// With enemies present, all existing doors are closed and the guidance effect is stopped
		// until OpenTheDoors runs.
		if (_MissionRooms[_MissionRoomActive].DoorEnter)
		{
			_MissionRooms[_MissionRoomActive].DoorEnter.CloseTheDoor();
		}
		if (_MissionRooms[_MissionRoomActive].DoorExit1st)
		{
			_MissionRooms[_MissionRoomActive].DoorExit1st.CloseTheDoor();
		}
		if (_MissionRooms[_MissionRoomActive].DoorExit2nd)
		{
			_MissionRooms[_MissionRoomActive].DoorExit2nd.CloseTheDoor();
			foreach (PlayerEntity p in ActiveMapData._Players)
			{
				if (p.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_guidance_of_the_ancients))
				{
					_MissionRooms[_MissionRoomActive].DoorExit2nd.StopEffect_ability_guidance_of_the_ancients();
					break;
				}
			}
		}
	}

	public void OpenTheDoors()
	{
		if (_MissionRoomActive < 0)
		{
			return;
		}

		// The entry is reopened only in a dead end with no exits, outside camps and outside
		// aboveground_work_in_progress rooms, so players can walk back out.
		int OpenedTheDoorCount = 0;
		if (_MissionRooms[_MissionRoomActive].DoorExit1st)
		{
			++OpenedTheDoorCount;
			_MissionRooms[_MissionRoomActive].DoorExit1st.OpenTheDoor();
		}
		if (_MissionRooms[_MissionRoomActive].DoorExit2nd)
		{
			++OpenedTheDoorCount;
			_MissionRooms[_MissionRoomActive].DoorExit2nd.OpenTheDoor();
			foreach (PlayerEntity p in ActiveMapData._Players)
			{
				if (p.IsAbilityUnlocked(ItemEntity.eBluePrintType.ability_guidance_of_the_ancients))
				{
					_MissionRooms[_MissionRoomActive].DoorExit2nd.PlayEffect_ability_guidance_of_the_ancients();
					break;
				}
			}
		}
		if (OpenedTheDoorCount == 0 && _MissionRooms[_MissionRoomActive].DoorEnter && !IsMissionRoomActiveCamp()
			&& _RoomCatalogue[_MissionRooms[_MissionRoomActive].Room_RoomCatalogueIdx].Room != eRoomType.aboveground_work_in_progress)
		{
			_MissionRooms[_MissionRoomActive].DoorEnter.OpenTheDoor();
		}

		// Any boss exit door on the map is opened as well, whatever the room links are.
		DoorEntity bossExit = ActiveMapData.GetBossDoor(eDoorType.boss_exit);
		if(bossExit)
		{
			bossExit.OpenTheDoor();
		}
	}

	public bool IsMissionRoomActiveCamp()
	{
		if (_MissionRoomActive < 0)
		{
			return false;
		}
		// camp_main and the middle, after and before camps all count as camps;
		// IsMissionRoomMiddleOrEndCamp below excludes camp_main.
		switch (_RoomCatalogue[_MissionRooms[_MissionRoomActive].Room_RoomCatalogueIdx].Room)
		{
			case eRoomType.camp_main:
			case eRoomType.camp_middle_mission:
			case eRoomType.camp_after_mission:
			case eRoomType.camp_before_mission:
				return true;
		}
		return false;
	}

	public bool IsMissionRoomMainCamp()
	{
		if (_MissionRoomActive < 0)
		{
			return false;
		}
		eRoomType RoomType = _RoomCatalogue[_MissionRooms[_MissionRoomActive].Room_RoomCatalogueIdx].Room;
		if (RoomType == eRoomType.camp_main)
		{
			return true;
		}
		return false;
	}

	public bool IsMissionRoomMiddleOrEndCamp()
	{
		if (_MissionRoomActive < 0)
		{
			return false;
		}
		switch (_RoomCatalogue[_MissionRooms[_MissionRoomActive].Room_RoomCatalogueIdx].Room)
		{
			case eRoomType.camp_middle_mission:
			case eRoomType.camp_after_mission:
			case eRoomType.camp_before_mission:
				return true;
		}
		return false;
	}

	#region Coroutines to invoke next frame and wait for end of frame
	/// <summary>
	/// The coroutine yields null once, so the function runs on the next frame. Exceptions thrown
	/// while starting the coroutine are logged here, but exceptions from the function itself occur
	/// later inside the coroutine and are not caught.
	/// </summary>
	public void InvokeNextFrame(Function function)
	{
		try
		{
			StartCoroutine(_InvokeNextFrame(function));
		}
		catch
		{
			Debug.Log("Trying to invoke " + function + " but it doesnt seem to exist");
		}
	}

	IEnumerator _InvokeNextFrame(Function function)
	{
		yield return null;
		function();
	}

	// Hack for changing scenes, killing some invalidated method call
	public void InvokeWaitForEndOfFrame(Function function)
	{
		try
		{
			// Same as InvokeNextFrame, except that the function runs after the current frame has
			// finished rendering, not on the next frame.
			StartCoroutine(_InvokeWaitForEndOfFrame(function));
		}
		catch
		{
			Debug.Log("Trying to invoke " + function + " but it doesnt seem to exist");
		}
	}

	IEnumerator _InvokeWaitForEndOfFrame(Function function)
	{
		yield return new WaitForEndOfFrame();
		function();
	}
	#endregion
}
