/*
 * Keeps one player's saved progress in a single PlayerProgressData, written to and read from a
 * binary file for each ID: blueprint phases per category, rescued camp people, boss state,
 * currencies and run count. Initialize must run first. It clears old state, builds the file path,
 * starts from empty data and loads the file if it parses and carries the current version string.
 * It then merges in the default phase of every blueprint in GameManager's catalogues. All phase
 * updates go through one merge routine that only ever raises a phase, and setter changes stay in
 * memory until Save is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;


public class PlayerProgress
{
	#region Serialized
	/// <summary>
	/// Holds every saved value. CreateNewPlayerProgressData and Load replace the whole object, so
	/// entries fetched earlier through GetBluePrintProgressProperty may stop belonging to it.
	/// </summary>
	private PlayerProgressData Data;
	/// <summary>
	/// The value -1 marks the uninitialized state that IsInitialized checks, and UnInitialize
	/// restores it.
	/// </summary>
	public int ID = -1;
	/// <summary>
	/// Load throws away any saved data whose Version string differs from this one, so changing it
	/// resets every existing save.
	/// </summary>
	private string CurrentVersion = "0.0.1.0";
	#endregion

	#region runtime variables
	private string FileNameWithPath = string.Empty;
	#endregion

	/// <summary>
	/// These thresholds are compared against the raw integer value of a phase by the UI counts
	/// below.
	/// </summary>
	private const int PhaseAtLeastFound = 190;
	private const int PhaseAtLeastUnlocked = 300;

	#region Initialize functions
	public PlayerProgress()
	{
	}
	public void Initialize(int playerProgressDataID)
	{
		// once this is called, all blueprint items are set. Once this is initialized you cannot change the blueprint set
		// which means that you need to call UnInitialize first and then initialize with the new blueprint set

		UnInitialize();
		// A negative ID still builds a path and loads, but IsInitialized keeps reporting false.
		ID = playerProgressDataID;
		// For ID 3 this gives persistentDataPath followed by /player_progress_3.dbg, so each ID
		// has its own save file.
		FileNameWithPath =  Application.persistentDataPath + "/player_progress_" + ID.ToString() + ".dbg";
		// Data starts empty, so that when no file exists the catalogue sync below still has lists
		// to fill.
		CreateNewPlayerProgressData();
		Load();
		// in case a new blue print item is included in the code
		// need to sync up the current data with the blueprintcatalogue
		SynchronizeDataWithBluePrintCatalogue();
	}

	public void UnInitialize()
	{
		// can be called multiple times
		ID = -1;
		FileNameWithPath = string.Empty;
		if (Data != null)
		{
			Data.Clear();
		}
	}
	public bool IsInitialized()
	{
		return ID >= 0;
	}

	// create an empty structure and sync up with the blueprint catalogue
	private void CreateNewPlayerProgressData()
	{
		Data = new PlayerProgressData();
		Data.BluePrintProgressAbilities = new List<PlayerProgressData.BluePrintProgressProperty>();
		Data.BluePrintProgressWeapons = new List<PlayerProgressData.BluePrintProgressProperty>();
		Data.BluePrintProgressClothes = new List<PlayerProgressData.BluePrintProgressProperty>();
		Data.BluePrintProgressSpells = new List<PlayerProgressData.BluePrintProgressProperty>();
		Data.BluePrintProgressRelics = new List<PlayerProgressData.BluePrintProgressProperty>();

		// MinValue marks data that has never been saved, and GetDateString returns an empty string
		// for it.
		Data.Date = DateTime.MinValue;
		// Stamping the current version lets freshly created data pass the version check in Load.
		Data.Version = CurrentVersion;	
	}

	#endregion

	#region save helper functions

	public void Save(bool clearInvalidPhasesBeforeSave)
	{
		if (clearInvalidPhasesBeforeSave)
		{
			// Entries still in the dropped_in_this_run phase are removed from the in-memory lists
			// themselves, not only from the written file.
			ClearInvalidPhasesBeforeSave();
		}
		// The timestamp is set on the in-memory data, so GetDateString shows it even if
		// serialization below fails.
		Data.Date = System.DateTime.Now;
		BinaryFormatter bf = new BinaryFormatter();
		// File.Create overwrites any earlier save at this path.
		FileStream file = File.Create(FileNameWithPath);
		try 
		{
			bf.Serialize(file, Data);
		}
		catch (System.Exception )
		{
			// A failed serialization is only logged, and the caller is not told.
			Debug.Log("Couldn't save Progress File: " + FileNameWithPath);
		}
		file.Close();
    }

	public void Load()
	{
		if (!File.Exists(FileNameWithPath))
		{
			// With no file, Data keeps the empty structure Initialize created, and Initialize
			// syncs it afterwards.
			return;
		}

		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Open(FileNameWithPath, FileMode.Open);
		try
		{
			// A successful read replaces Data wholesale, including its Version, which is checked
			// below.
			Data = (PlayerProgressData)bf.Deserialize(file);
		}
		catch
		{
			// For unreadable content, this falls back to fresh data synced with the catalogue.
			// That data carries CurrentVersion, so the version check below leaves it alone.
			Debug.Log("Couldn't deserialize Saved Progress File: " + FileNameWithPath);
			CreateNewPlayerProgressData();
			SynchronizeDataWithBluePrintCatalogue(); // need to sync it with the latest data
		}

		// in case you have some saved state from previous versions. You can check here
		if (Data.Version != CurrentVersion)
		{
			// A save from any other version is discarded rather than migrated and restarts from
			// the catalogue defaults.
			CreateNewPlayerProgressData();
			SynchronizeDataWithBluePrintCatalogue(); // need to sync it with the latest data
		}

		file.Close();
    }

	public void DeleteProgress()
	{
		// The result of the delete is ignored, so the object ends uninitialized whether or not a
		// file was removed.
		DeleteSavedProgressFile();
		UnInitialize();
	}

	/// <summary>
	/// Returns true only when a file existed and was deleted. Any exception from File.Delete
	/// becomes false.
	/// </summary>
	private bool DeleteSavedProgressFile()
	{
		if (!File.Exists(FileNameWithPath))
		{
			return false;
		}
		try
		{
			File.Delete(FileNameWithPath);
		}
		catch (System.Exception )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Merges one phase into a category list. The first entry of the same type is raised to the
	/// given phase only if that phase comes later in enum order. A missing type is appended unless
	/// the phase is not_known or earlier.
	/// </summary>
	private void SynchronizeOneBluePrintPhase(ItemEntity.eBluePrintType type, GameManager.BluePrintProperty.eBluePrintPhase phase, List<PlayerProgressData.BluePrintProgressProperty> listBluePrintProgress)
	{
		bool matchingTypeFound = false;
		for (int i = 0; i < listBluePrintProgress.Count; ++i)
		{
			// The property type is a reference type (GetBluePrintProgressProperty can return null
			// for it), so changes made through this local update the list entry.
			PlayerProgressData.BluePrintProgressProperty bluePrintProgress = listBluePrintProgress[i];
			if (type == bluePrintProgress.Type)
			{
				matchingTypeFound = true;
				if (phase > bluePrintProgress.Phase)
				{
					// need to override
					bluePrintProgress.Phase = phase;
					// Moving into a new phase restarts its cell count at zero.
					bluePrintProgress.NumCellsSpentInThisPhase = 0;
				}
				else
				{
					// trust the state you have already
				}
                // Only the first matching entry is considered, so any later duplicate of the same
                // type is left untouched.
                break;
			}
			else
			{
				// continue searching for the item type
			}
            
        }
        if (!matchingTypeFound)
		{
			// the type of the blue print item never got initialized...
			// most likely we are upgrading and the blueprint has new entry
			// need to initialize now
			if (phase > GameManager.BluePrintProperty.eBluePrintPhase.not_known)
			{
				PlayerProgressData.BluePrintProgressProperty bluePrintProgress = new PlayerProgressData.BluePrintProgressProperty();
				bluePrintProgress.Type = type;
				bluePrintProgress.Phase = phase;
				bluePrintProgress.NumCellsSpentInThisPhase = 0;
				listBluePrintProgress.Add(bluePrintProgress);
			}
        }
    }

	/// <summary>
	/// Sets the cell count on the first entry of the type, overwriting it in either direction, and
	/// never creates an entry.
	/// </summary>
	private void SynchronizeOneBluePrintNumCellsSpent(ItemEntity.eBluePrintType type, int numCellsSpent, List<PlayerProgressData.BluePrintProgressProperty> listBluePrintProgress)
	{
		bool matchingTypeFound = false;
		for (int i = 0; i < listBluePrintProgress.Count; ++i)
		{
			PlayerProgressData.BluePrintProgressProperty bluePrintProgress = listBluePrintProgress[i];
			if (type == bluePrintProgress.Type)
			{
				matchingTypeFound = true;
				if (numCellsSpent != bluePrintProgress.NumCellsSpentInThisPhase)
				{
					// need to override
					bluePrintProgress.NumCellsSpentInThisPhase = numCellsSpent;
				}
				else
				{
					// trust the state you have already
				}
				break;
			}
			else
			{
				// continue searching for the item type
			}
		}
		if (!matchingTypeFound)
		{
			// Debug.Break pauses the editor. The value itself is dropped because no entry exists
			// for the type.
			Debug.Break(); // there is an error in sync or this function was called incorrectly
		}
	}

	/// <summary>
	/// Merges each catalogue's default phase into the matching list. Saved progress keeps any later
	/// phase, while new catalogue items and raised defaults are picked up. This needs
	/// GameManager._Instance and Data to exist.
	/// </summary>
	private void SynchronizeDataWithBluePrintCatalogue()
	{
		for (int j = 0; j < GameManager._Instance._BluePrintCatalogueAbilities.Length; ++j)
		{
			GameManager.BluePrintProperty dataj = GameManager._Instance._BluePrintCatalogueAbilities[j];
			List<PlayerProgressData.BluePrintProgressProperty> listBluePrintProperty = Data.BluePrintProgressAbilities;
			SynchronizeOneBluePrintPhase(dataj.Type, dataj.PhaseDefault, listBluePrintProperty);
		}
		for (int j = 0; j < GameManager._Instance._BluePrintCatalogueWeapons.Length; ++j)
		{
			GameManager.BluePrintProperty dataj = GameManager._Instance._BluePrintCatalogueWeapons[j];
			List<PlayerProgressData.BluePrintProgressProperty> listBluePrintProperty = Data.BluePrintProgressWeapons;
			SynchronizeOneBluePrintPhase(dataj.Type, dataj.PhaseDefault, listBluePrintProperty);
		}
		for (int j = 0; j < GameManager._Instance._BluePrintCatalogueClothes.Length; ++j)
		{
			GameManager.BluePrintProperty dataj = GameManager._Instance._BluePrintCatalogueClothes[j];
			List<PlayerProgressData.BluePrintProgressProperty> listBluePrintProperty = Data.BluePrintProgressClothes;
			SynchronizeOneBluePrintPhase(dataj.Type, dataj.PhaseDefault, listBluePrintProperty);
		}
		for (int j = 0; j < GameManager._Instance._BluePrintCatalogueSpells.Length; ++j)
		{
			GameManager.BluePrintProperty dataj = GameManager._Instance._BluePrintCatalogueSpells[j];
			List<PlayerProgressData.BluePrintProgressProperty> listBluePrintProperty = Data.BluePrintProgressSpells;
			SynchronizeOneBluePrintPhase(dataj.Type, dataj.PhaseDefault, listBluePrintProperty);
		}
		for (int j = 0; j < GameManager._Instance._BluePrintCatalogueRelics.Length; ++j)
		{
			GameManager.BluePrintProperty dataj = GameManager._Instance._BluePrintCatalogueRelics[j];
			List<PlayerProgressData.BluePrintProgressProperty> listBluePrintProperty = Data.BluePrintProgressRelics;
			SynchronizeOneBluePrintPhase(dataj.Type, dataj.PhaseDefault, listBluePrintProperty);
		}
	}

	
	/// <summary>
	/// Returns the live list entry, so changes to it alter the saved data. Returns null when the
	/// type is absent or the category matches no case.
	/// </summary>
	public PlayerProgressData.BluePrintProgressProperty GetBluePrintProgressProperty(ItemEntity.eBluePrintCategory category, ItemEntity.eBluePrintType bluePrintType)
	{
		switch (category)
		{
			case ItemEntity.eBluePrintCategory.abilities:
				for (int i = 0; i < Data.BluePrintProgressAbilities.Count; ++i)
				{
					PlayerProgressData.BluePrintProgressProperty bluePrintItem = Data.BluePrintProgressAbilities[i];
					if (bluePrintType == bluePrintItem.Type)
					{
						return bluePrintItem;
					}
				}
				break;
			case ItemEntity.eBluePrintCategory.weapons:
				for (int i = 0; i < Data.BluePrintProgressWeapons.Count; ++i)
				{
					PlayerProgressData.BluePrintProgressProperty bluePrintItem = Data.BluePrintProgressWeapons[i];
					if (bluePrintType == bluePrintItem.Type)
					{
						return bluePrintItem;
					}
				}
				break;
			case ItemEntity.eBluePrintCategory.clothes:
				for (int i = 0; i < Data.BluePrintProgressClothes.Count; ++i)
				{
					PlayerProgressData.BluePrintProgressProperty bluePrintItem = Data.BluePrintProgressClothes[i];
					if (bluePrintType == bluePrintItem.Type)
					{
						return bluePrintItem;
					}
				}
				break;
			case ItemEntity.eBluePrintCategory.spells:
				for (int i = 0; i < Data.BluePrintProgressSpells.Count; ++i)
				{
					PlayerProgressData.BluePrintProgressProperty bluePrintItem = Data.BluePrintProgressSpells[i];
					if (bluePrintType == bluePrintItem.Type)
					{
						return bluePrintItem;
					}
				}
				break;
			case ItemEntity.eBluePrintCategory.relics:
				for (int i = 0; i < Data.BluePrintProgressRelics.Count; ++i)
				{
					PlayerProgressData.BluePrintProgressProperty bluePrintItem = Data.BluePrintProgressRelics[i];
					if (bluePrintType == bluePrintItem.Type)
					{
						return bluePrintItem;
					}
				}
				break;
		}
		return null;
	}

	/// <summary>
	/// Same lookup as above, but it returns only the phase, with not_known for a missing entry or
	/// an unmatched category.
	/// </summary>
	public GameManager.BluePrintProperty.eBluePrintPhase GetBluePrintPhase(ItemEntity.eBluePrintCategory category, ItemEntity.eBluePrintType bluePrintType)
	{
		switch (category)
		{
			case ItemEntity.eBluePrintCategory.abilities:
				for (int i = 0; i < Data.BluePrintProgressAbilities.Count; ++i)
				{
					PlayerProgressData.BluePrintProgressProperty bluePrintItem = Data.BluePrintProgressAbilities[i];
					if (bluePrintType == bluePrintItem.Type)
					{
						return bluePrintItem.Phase;
					}
				}
			    break;
			case ItemEntity.eBluePrintCategory.weapons:
				for (int i = 0; i < Data.BluePrintProgressWeapons.Count; ++i)
				{
					PlayerProgressData.BluePrintProgressProperty bluePrintItem = Data.BluePrintProgressWeapons[i];
					if (bluePrintType == bluePrintItem.Type)
					{
						return bluePrintItem.Phase;
					}
				}
				break;
			case ItemEntity.eBluePrintCategory.clothes:
				for (int i = 0; i < Data.BluePrintProgressClothes.Count; ++i)
				{
					PlayerProgressData.BluePrintProgressProperty bluePrintItem = Data.BluePrintProgressClothes[i];
					if (bluePrintType == bluePrintItem.Type)
					{
						return bluePrintItem.Phase;
					}
				}
				break;
			case ItemEntity.eBluePrintCategory.spells:
				for (int i = 0; i < Data.BluePrintProgressSpells.Count; ++i)
				{
					PlayerProgressData.BluePrintProgressProperty bluePrintItem = Data.BluePrintProgressSpells[i];
					if (bluePrintType == bluePrintItem.Type)
					{
						return bluePrintItem.Phase;
					}
				}
				break;
			case ItemEntity.eBluePrintCategory.relics:
				for (int i = 0; i < Data.BluePrintProgressRelics.Count; ++i)
				{
					PlayerProgressData.BluePrintProgressProperty bluePrintItem = Data.BluePrintProgressRelics[i];
					if (bluePrintType == bluePrintItem.Type)
					{
						return bluePrintItem.Phase;
					}
				}
				break;
        }
        return GameManager.BluePrintProperty.eBluePrintPhase.not_known;
    }
	/// <summary>
	/// Goes through the merge routine, so this can only raise a phase or add an entry. Asking for a
	/// phase earlier in the enum than the stored one changes nothing.
	/// </summary>
	public void SetBluePrintPhase(ItemEntity.eBluePrintCategory category, ItemEntity.eBluePrintType bluePrintType, GameManager.BluePrintProperty.eBluePrintPhase bluePrintPhase)
	{
		switch (category)
		{
			case ItemEntity.eBluePrintCategory.abilities:
				SynchronizeOneBluePrintPhase(bluePrintType, bluePrintPhase, Data.BluePrintProgressAbilities);
				break;
			case ItemEntity.eBluePrintCategory.weapons:
				SynchronizeOneBluePrintPhase(bluePrintType, bluePrintPhase, Data.BluePrintProgressWeapons);
				break;
			case ItemEntity.eBluePrintCategory.clothes:
				SynchronizeOneBluePrintPhase(bluePrintType, bluePrintPhase, Data.BluePrintProgressClothes);
				break;
			case ItemEntity.eBluePrintCategory.spells:
				SynchronizeOneBluePrintPhase(bluePrintType, bluePrintPhase, Data.BluePrintProgressSpells);
				break;
			case ItemEntity.eBluePrintCategory.relics:
				SynchronizeOneBluePrintPhase(bluePrintType, bluePrintPhase, Data.BluePrintProgressRelics);
				break;
        }
    }

	/// <summary>
	/// Unlike SetBluePrintPhase, this needs an existing entry. A missing one pauses the editor
	/// through SynchronizeOneBluePrintNumCellsSpent.
	/// </summary>
	public void SetBluePrintNumCellsSpent(ItemEntity.eBluePrintCategory category, ItemEntity.eBluePrintType bluePrintType, int numCellsSpent)
	{
		switch (category)
		{
			case ItemEntity.eBluePrintCategory.abilities:
				SynchronizeOneBluePrintNumCellsSpent(bluePrintType, numCellsSpent, Data.BluePrintProgressAbilities);
				break;
			case ItemEntity.eBluePrintCategory.weapons:
				SynchronizeOneBluePrintNumCellsSpent(bluePrintType, numCellsSpent, Data.BluePrintProgressWeapons);
				break;
			case ItemEntity.eBluePrintCategory.clothes:
				SynchronizeOneBluePrintNumCellsSpent(bluePrintType, numCellsSpent, Data.BluePrintProgressClothes);
				break;
			case ItemEntity.eBluePrintCategory.spells:
				SynchronizeOneBluePrintNumCellsSpent(bluePrintType, numCellsSpent, Data.BluePrintProgressSpells);
				break;
			case ItemEntity.eBluePrintCategory.relics:
				SynchronizeOneBluePrintNumCellsSpent(bluePrintType, numCellsSpent, Data.BluePrintProgressRelics);
				break;
        }
    }


    #endregion

    #region save person in the camp
    public void SavePerson(CampObject.eType type)
	{
		// Types outside the five listed are ignored, and the flag reaches disk only on Save.
		switch (type)
		{
			case CampObject.eType.gunsmith:
				Data.SavedPerson_gunsmith = true;
				break;
			case CampObject.eType.medic:
				Data.SavedPerson_medic = true;
				break;
			case CampObject.eType.supply_specialist:
				Data.SavedPerson_supply_specialist = true;
				break;
			case CampObject.eType.vr_specialist:
				Data.SavedPerson_vr_specialist = true;
				break;
			case CampObject.eType.camp_trader:
				Data.SavedPerson_camp_trader = true;
				break;
		}
	}

	public bool IsPersonSaved(CampObject.eType type)
	{
		// The test switch makes every person count as saved without touching the stored flags.
		if (GameManager._Instance.AllBluePrintUnlockedTest)
        {
			return true;
        }
		switch (type)
		{
			case CampObject.eType.medic:
				return Data.SavedPerson_medic;
			case CampObject.eType.supply_specialist:
				return Data.SavedPerson_supply_specialist;
			case CampObject.eType.camp_trader:
				return Data.SavedPerson_camp_trader;
			case CampObject.eType.gunsmith:
				return Data.SavedPerson_gunsmith;
			case CampObject.eType.vr_specialist:
				return Data.SavedPerson_vr_specialist;
			default:
				return false;
        }
    }
    #endregion

    #region boss defeated
    public void BossDefeated()
	{
		Data.BossDefeated = true;
    }

	public bool IsBossDefeated()
	{
		return Data.BossDefeated;
    }

    #endregion

    #region badgemoney and energycell

    public void SetBadgeMoney(int value)
    {
		// The value is stored as given, with no range check, and like every setter here it reaches
		// disk only on Save.
		Data.BadgeMoney = value;
    }
	public void SetEnergyCell(int value)
	{
		Data.EnergyCell = value;
	}

	public int GetBadgeMoney()
	{
		return Data.BadgeMoney;
	}
	public int GetEnergyCell()
	{
		return Data.EnergyCell;
	}

	#endregion


    /// <summary>
    /// Save calls this only when asked to, and it prunes all five lists in place.
    /// </summary>
    private void ClearInvalidPhasesBeforeSave()
    {
		ClearInvalidPhasesBeforeSaveInternal(Data.BluePrintProgressAbilities);
		ClearInvalidPhasesBeforeSaveInternal(Data.BluePrintProgressWeapons);
		ClearInvalidPhasesBeforeSaveInternal(Data.BluePrintProgressClothes);
		ClearInvalidPhasesBeforeSaveInternal(Data.BluePrintProgressSpells);
		ClearInvalidPhasesBeforeSaveInternal(Data.BluePrintProgressRelics);
    }

    private void ClearInvalidPhasesBeforeSaveInternal(List<PlayerProgressData.BluePrintProgressProperty> listBluePrintProgress)
    {
		// Walks backward so that removing an entry does not shift the indices still to be visited.
		for (int i = listBluePrintProgress.Count-1; i >= 0; --i)
		{
			if (listBluePrintProgress[i].Phase == GameManager.BluePrintProperty.eBluePrintPhase.dropped_in_this_run)
			{
				listBluePrintProgress.Remove(listBluePrintProgress[i]);
			}
		}
	}



    #region UI

    /// <summary>
    /// Counts entries at or above PhaseAtLeastFound, then subtracts the catalogue items whose
    /// default phase is at least use_cells_to_unlock. For example, 9 qualifying entries and 4 such
    /// defaults give 5.
    /// </summary>
    public int GetNumFoundBluePrints()
	{
        //get num found blue prints
		int numFoundBluePrints = 0;
		for (int i = 0; i < Data.BluePrintProgressAbilities.Count; ++i)
		{
			if ((int)Data.BluePrintProgressAbilities[i].Phase >= PhaseAtLeastFound)
			{
				numFoundBluePrints++;
			}
		}
		for (int i = 0; i < Data.BluePrintProgressWeapons.Count; ++i)
		{
			if ((int)Data.BluePrintProgressWeapons[i].Phase >= PhaseAtLeastFound)
			{
				numFoundBluePrints++;
			}
		}
		for (int i = 0; i < Data.BluePrintProgressClothes.Count; ++i)
		{
			if ((int)Data.BluePrintProgressClothes[i].Phase >= PhaseAtLeastFound)
			{
				numFoundBluePrints++;
			}
		}
		for (int i = 0; i < Data.BluePrintProgressSpells.Count; ++i)
		{
			if ((int)Data.BluePrintProgressSpells[i].Phase >= PhaseAtLeastFound)
			{
				numFoundBluePrints++;
			}
		}
		for (int i = 0; i < Data.BluePrintProgressRelics.Count; ++i)
		{
			if ((int)Data.BluePrintProgressRelics[i].Phase >= PhaseAtLeastFound)
			{
				numFoundBluePrints++;
			}
		}

		// exclude all blueprints that are found by default
		numFoundBluePrints -= GetNumDefaultBluePrints(ItemEntity.eBluePrintCategory.abilities, GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock);
		numFoundBluePrints -= GetNumDefaultBluePrints(ItemEntity.eBluePrintCategory.weapons, GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock);
		numFoundBluePrints -= GetNumDefaultBluePrints(ItemEntity.eBluePrintCategory.clothes, GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock);
		numFoundBluePrints -= GetNumDefaultBluePrints(ItemEntity.eBluePrintCategory.spells, GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock);
		numFoundBluePrints -= GetNumDefaultBluePrints(ItemEntity.eBluePrintCategory.relics, GameManager.BluePrintProperty.eBluePrintPhase.use_cells_to_unlock);
		return numFoundBluePrints;
	}

	/// <summary>
	/// Same scheme with PhaseAtLeastUnlocked and the unlocked default. For example, 6 qualifying
	/// entries minus 2 items unlocked by default give 4.
	/// </summary>
	public int GetNumUnlockedBluePrints()
	{
		//get num unlocked blue prints
		int numUnlockedBluePrints = 0;
		for (int i = 0; i < Data.BluePrintProgressAbilities.Count; ++i)
		{
			if ((int)Data.BluePrintProgressAbilities[i].Phase >= PhaseAtLeastUnlocked)
			{
				numUnlockedBluePrints++;
			}
		}
		for (int i = 0; i < Data.BluePrintProgressWeapons.Count; ++i)
		{
			if ((int)Data.BluePrintProgressWeapons[i].Phase >= PhaseAtLeastUnlocked)
			{
				numUnlockedBluePrints++;
			}
		}
		for (int i = 0; i < Data.BluePrintProgressClothes.Count; ++i)
		{
			if ((int)Data.BluePrintProgressClothes[i].Phase >= PhaseAtLeastUnlocked)
			{
				numUnlockedBluePrints++;
			}
		}
		for (int i = 0; i < Data.BluePrintProgressSpells.Count; ++i)
		{
			if ((int)Data.BluePrintProgressSpells[i].Phase >= PhaseAtLeastUnlocked)
			{
				numUnlockedBluePrints++;
			}
		}
		for (int i = 0; i < Data.BluePrintProgressRelics.Count; ++i)
		{
			if ((int)Data.BluePrintProgressRelics[i].Phase >= PhaseAtLeastUnlocked)
			{
				numUnlockedBluePrints++;
			}
		}

		// exclude all blueprints that are default unlocked
		numUnlockedBluePrints -= GetNumDefaultBluePrints(ItemEntity.eBluePrintCategory.abilities, GameManager.BluePrintProperty.eBluePrintPhase.unlocked);
		numUnlockedBluePrints -= GetNumDefaultBluePrints(ItemEntity.eBluePrintCategory.weapons, GameManager.BluePrintProperty.eBluePrintPhase.unlocked);
		numUnlockedBluePrints -= GetNumDefaultBluePrints(ItemEntity.eBluePrintCategory.clothes, GameManager.BluePrintProperty.eBluePrintPhase.unlocked);
		numUnlockedBluePrints -= GetNumDefaultBluePrints(ItemEntity.eBluePrintCategory.spells, GameManager.BluePrintProperty.eBluePrintPhase.unlocked);
		numUnlockedBluePrints -= GetNumDefaultBluePrints(ItemEntity.eBluePrintCategory.relics, GameManager.BluePrintProperty.eBluePrintPhase.unlocked);
		return numUnlockedBluePrints;
	}

	/// <summary>
	/// Counts the catalogue items of one category whose default phase is at or after the given
	/// phase in enum order. An unmatched category counts 0.
	/// </summary>
	private int GetNumDefaultBluePrints(ItemEntity.eBluePrintCategory category, GameManager.BluePrintProperty.eBluePrintPhase phase)
	{
		switch (category)
		{
			case ItemEntity.eBluePrintCategory.abilities:
				int numAbilities = 0;
				for (int i = 0; i < GameManager._Instance._BluePrintCatalogueAbilities.Length; ++i)
				{
					if (GameManager._Instance._BluePrintCatalogueAbilities[i].PhaseDefault >= phase)
					{
						numAbilities++;
					}
				}
				return numAbilities;
			case ItemEntity.eBluePrintCategory.weapons:
				int numWeapons = 0;
				for (int i = 0; i < GameManager._Instance._BluePrintCatalogueWeapons.Length; ++i)
				{
					if (GameManager._Instance._BluePrintCatalogueWeapons[i].PhaseDefault >= phase)
					{
						numWeapons++;
					}
				}
				return numWeapons;
			case ItemEntity.eBluePrintCategory.clothes:
				int numClothes = 0;
				for (int i = 0; i < GameManager._Instance._BluePrintCatalogueClothes.Length; ++i)
				{
					if (GameManager._Instance._BluePrintCatalogueClothes[i].PhaseDefault >= phase)
					{
						numClothes++;
					}
				}
				return numClothes;
			case ItemEntity.eBluePrintCategory.spells:
				int numSpells = 0;
				for (int i = 0; i < GameManager._Instance._BluePrintCatalogueSpells.Length; ++i)
				{
					if (GameManager._Instance._BluePrintCatalogueSpells[i].PhaseDefault >= phase)
					{
						numSpells++;
					}
				}
				return numSpells;
			case ItemEntity.eBluePrintCategory.relics:
				int numRelics = 0;
				for (int i = 0; i < GameManager._Instance._BluePrintCatalogueRelics.Length; ++i)
				{
					if (GameManager._Instance._BluePrintCatalogueRelics[i].PhaseDefault >= phase)
					{
						numRelics++;
					}
				}
				return numRelics;
			default:
				return 0;
		}
	}

	public string GetDateString()
	{
		if (Data.Date > DateTime.MinValue) // do not forget to add this since MinValue will be overflowed if you sybtract a small number
		{
			// The "g" format gives the current culture's short date plus short time.
			return Data.Date.ToString("g");
        }
		else
		{
			return string.Empty;
		}
    }

	public void AddNumRuns()
	{
		// The count changes in memory only and is written on the next Save.
		Data.NumRuns += 1;
	}
	public int GetNumRuns()
	{
		return Data.NumRuns;
	}
	#endregion
}
