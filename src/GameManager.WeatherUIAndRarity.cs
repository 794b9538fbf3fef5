/*
 * Chooses and applies weather to the active scene, sets the audio reverb snapshot from the active
 * room, opens and closes the character-selection and blueprint screens, and looks up prefabs,
 * sprites, names and rarities in the catalogue arrays by linear search. Weather is resolved into
 * ActiveMapData.CurrentWeather and then pushed out in three ways: matching child objects are
 * switched on, LightningTimer is scheduled, and the camera script gets the colour texture and
 * sound. ActivateCharacterSelectionUI moves the CharacterSelection object into the active scene
 * and sets ModalUIVisible and MovePlayersToNextSceneInProgress.
 * CharacterSelectionUIAlmostDeactivated clears those flags, and CharacterSelectionUIDeactivated
 * moves the object back, so it relies on _CharacterSelection having been found by the activation
 * call. Every lookup returns the first match in array order and falls back to null, an empty
 * string or common.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using Rewired; // Import the Rewired namespace


public partial class GameManager : MonoBehaviour
{

    #region Toggle Gameplay Weather

    /// <summary>
    /// Picks a random outside weather for the active mission, weighted by darkness. Midnight and
    /// midnight rain get weight 5 and all other weathers get 10. For example, the list
    /// [outside_day, outside_midnight, outside_day_rain] yields weights [10, 5, 10], so midnight
    /// carries half the weight of each of the others.
    /// </summary>
    private void SetRandomGlobalOutsideWeather()
    {
        // With no active mission, GlobalOutsideWeather keeps whatever value it had.
        if (ActiveMissionIdx < 0) return;

        // An empty OutsideWeathers list also leaves GlobalOutsideWeather unchanged, and it avoids
        // building an empty weight array.
        if (_MissionTemplates[ActiveMissionIdx].OutsideWeathers.Length > 0)
        {
            // weathers that occur in the dark
            float[] weatherRandomValues = new float[_MissionTemplates[ActiveMissionIdx].OutsideWeathers.Length];
            // The weight array runs parallel to OutsideWeathers, so index nIdx in one matches
            // index nIdx in the other.
            for (int nIdx = 0; nIdx < _MissionTemplates[ActiveMissionIdx].OutsideWeathers.Length; nIdx++)
            {
                switch (_MissionTemplates[ActiveMissionIdx].OutsideWeathers[nIdx])
                {
                    case eWeatherID.outside_midnight:
                    case eWeatherID.outside_midnight_rain:
                        weatherRandomValues[nIdx] = 5.0f;
                        break;
                    default:
                        weatherRandomValues[nIdx] = 10.0f;
                        break;
                }
            }

            // The index returned by RandomChoose is used directly on OutsideWeathers, so it has to
            // fall within the weight array's length.
            GlobalOutsideWeather = _MissionTemplates[ActiveMissionIdx].OutsideWeathers[RandomChoose(weatherRandomValues)];
        }
    }

    /// <summary>
    /// Resolves the weather for the current room, enables its scene objects, schedules lightning
    /// for rain, and hands the result to the camera. The choice is made in this order: the map
    /// default first, then the global outside weather if the map enables it, otherwise the global
    /// inside weather if that is enabled.
    /// </summary>
    private void SetWeatherOnActiveScene()
    {
        // Starting from the map's default means a room without global weather, or one whose global
        // value is still not_set, ends up with the default.
        ActiveMapData.CurrentWeather = ActiveMapData.DefaultWeather;

        // set weather global variable
        WeatherProperty theWeather = new WeatherProperty();


        // Global weathers only override the default while a mission room is active.
        if (_MissionRoomActive >= 0)
        {
            // Outside is checked before inside, so a map that enables both only ever takes the
            // outside weather.
            if (ActiveMapData.GlobalOutsideWeatherEnabled)
            {
                // set the outside weather to sunset everytime the player moves to the city (after exiting from dungeon)
                if (_RoomCatalogue[_MissionRooms[_MissionRoomActive].Room_RoomCatalogueIdx].Room == eRoomType.aboveground_from_dungeon
                    && _MissionRoomPrevActive >= 0 && _RoomCatalogue[_MissionRooms[_MissionRoomPrevActive].Room_RoomCatalogueIdx].Room == eRoomType.dungeon_end)
                {
                    // A new random outside weather is rolled only when the player enters an
                    // aboveground_from_dungeon room straight from a dungeon_end room. Entering any
                    // other room reuses the last GlobalOutsideWeather, so consecutive outdoor
                    // rooms share one weather.
                    SetRandomGlobalOutsideWeather();
                }

                // not_set means no global weather has been chosen yet, so the default from above
                // stays.
                if (GlobalOutsideWeather != eWeatherID.not_set) ActiveMapData.CurrentWeather = GlobalOutsideWeather;
            }
            else if (ActiveMapData.GlobalInsideWeatherEnabled)
            {
                // Inside weather is never rerolled here; it is only applied if something has
                // already set it.
                if (GlobalInsideWeather != eWeatherID.not_set) ActiveMapData.CurrentWeather = GlobalInsideWeather;
            }
        }

        // This search takes the first Weathers entry whose ID matches. If nothing matches,
        // theWeather stays as the freshly constructed WeatherProperty.
        for (int nIdx = 0; nIdx < Weathers.Length; nIdx++)
        {
            if (Weathers[nIdx].WeatherID == ActiveMapData.CurrentWeather)
            {
                theWeather = Weathers[nIdx];
                break;
            }
        }

        // Only root objects whose name contains "_weather" count as weather containers. Every
        // child of such a container is switched off, then any child whose name equals
        // WeatherObjectName is switched back on. An empty WeatherObjectName leaves all of them
        // off.
        GameObject[] rootObjs = ActiveScene.GetRootGameObjects();

        for (int nIdx = 0; nIdx < rootObjs.Length; nIdx++)
        {
            if (rootObjs[nIdx].name.Contains("_weather"))
            {
                foreach (Transform child in rootObjs[nIdx].transform)
                {
                    child.gameObject.SetActive(false);
                    if (theWeather.WeatherObjectName.Length > 0 && child.gameObject.name == theWeather.WeatherObjectName)
                    {
                        child.gameObject.SetActive(true);
                    }
                }
            }
        }

        // configure the lightning property of the weather object, if there's any
        switch (theWeather.WeatherID)
        {
            // Only the two rain weathers get lightning. The first bolt is scheduled 5 to 30
            // seconds of game time after now.
            case eWeatherID.outside_day_rain:
            case eWeatherID.outside_midnight_rain:
                LightningTimer = Time.time + UnityEngine.Random.Range(5.0f, 30.0f);
                break;
            default:
                // Infinity keeps Time.time below the timer forever, so no bolt is due for weathers
                // without rain.
                LightningTimer = Mathf.Infinity;
                break;
        }

        // The camera receives the resolved weather's ID, colour lookup texture and sound ID
        // together. A weather that was not found therefore passes the fields of a default
        // WeatherProperty.
        _CameraScript.SetWeather(theWeather.WeatherID, theWeather.AmplifyColorLutTexture, theWeather.SoundID);
    }

    /// <summary>
    /// Returns the last weather SetWeatherOnActiveScene resolved. Before that method first runs,
    /// this is whatever CurrentWeather holds on the map data.
    /// </summary>
    public eWeatherID GetWeatherOnActiveScene()
    {
        return ActiveMapData.CurrentWeather;
    }

    /// <summary>
    /// Fires one lightning bolt and reschedules the next. Because each call pushes LightningTimer
    /// forward again, bolts keep coming every 5 to 30 seconds for as long as rain weather keeps the
    /// timer finite.
    /// </summary>
    private void DoLightning()
    {
        // Rescheduling happens before the bolt is shown, so the timer is already in the future
        // when the camera call runs.
        LightningTimer = Time.time + UnityEngine.Random.Range(5.0f, 30.0f);

        // determine what bolt of lightning to be displayed
        int nLightningIdx = UnityEngine.Random.Range(1, 4);

        // The integer overload of Random.Range excludes its maximum, so the bolt index is 1, 2 or
        // 3.
        _CameraScript.DoLightning(nLightningIdx);
    }

    /// <summary>
    /// Blends the sound-effects mixer toward a reverb snapshot chosen by room type. For dungeon
    /// room types the room's biome decides between two dungeon reverbs and the default.
    /// </summary>
    private void SetReverbOnActiveScene()
    {
        // With no active room the mixer is left on whatever snapshot it already had.
        if (_MissionRoomActive < 0)
            return;

        switch (_RoomCatalogue[_MissionRooms[_MissionRoomActive].Room_RoomCatalogueIdx].Room)
        {
            case eRoomType.dungeon_start:
            case eRoomType.dungeon:
            case eRoomType.dungeon_shop:
            case eRoomType.dungeon_treasure_room:
            case eRoomType.dungeon_mine_to_laboratory:
            case eRoomType.dungeon_city_shelter_to_mine:
            case eRoomType.dungeon_end:
                // Shelter and laboratory share reverb_dungeon_1, mine and hideout share
                // reverb_dungeon_2, and any other biome inside a dungeon room falls back to the
                // default snapshot.
                switch (_RoomCatalogue[_MissionRooms[_MissionRoomActive].Room_RoomCatalogueIdx].Biome)
                {
                    case eBiomeType.shelter:
                    case eBiomeType.laboratory:
                        SoundManager._Instance.BlendSfxMixerSnapshots((int)SoundManager.eSfxMixerSnapshots.reverb_dungeon_1);
                        break;
                    case eBiomeType.mine:
                    case eBiomeType.hideout:
                        SoundManager._Instance.BlendSfxMixerSnapshots((int)SoundManager.eSfxMixerSnapshots.reverb_dungeon_2);
                        break;
                    default:
                        SoundManager._Instance.BlendSfxMixerSnapshots((int)SoundManager.eSfxMixerSnapshots.snapshot_default);
                        break;
                }
                break;
            // These three shop and PvP rooms are treated as indoor spaces, whatever their biome.
            case eRoomType.aboveground_shop:
            case eRoomType.aboveground_pvp:
            case eRoomType.camp_main_shop:
                SoundManager._Instance.BlendSfxMixerSnapshots((int)SoundManager.eSfxMixerSnapshots.reverb_indoor);
                break;
            // Every other room type gets the default snapshot, including camp_main and the
            // aboveground rooms not listed above.
            default:
                SoundManager._Instance.BlendSfxMixerSnapshots((int)SoundManager.eSfxMixerSnapshots.snapshot_default);
                break;
        }
    }

    #endregion


    #region Toggle Character Selection UI

    /// <summary>
    /// Opens the character-selection screen in the active scene. It sets players idle, marks a
    /// modal UI and a scene move as in progress, switches the camera, then applies weather, reverb
    /// and camp-object visibility for the room.
    /// </summary>
    private void ActivateCharacterSelectionUI()
    {
        // Real time since startup ignores Time.timeScale, so this start mark is unaffected by
        // pauses or slow motion.
        SinceMissionStart_RealTime = Time.realtimeSinceStartup;
        foreach (PlayerEntity player in ActiveMapData._Players)
            player.SetAnimState(CharacterEntity.eAnimState.idle);

        // find the character selecton ui script
        GameObject[] rootObjects = gameObject.scene.GetRootGameObjects();
        // The search runs over the GameManager's own scene, not ActiveScene, because
        // CharacterSelection is kept there between uses. Passing true also finds it while it is
        // inactive.
        for (int nIdx = 0; nIdx < rootObjects.Length; nIdx++)
        {
            // The field is overwritten on every root. After the loop it holds the first hit, or
            // null if no root contains a CharacterSelection.
            _CharacterSelection = rootObjects[nIdx].GetComponentInChildren<CharacterSelection>(true);

            // Moving it into ActiveScene lets it live alongside the room.
            // CharacterSelectionUIDeactivated moves it back to this scene.
            if (_CharacterSelection != null)
            {
                // move this script to the active scene
                SceneManager.MoveGameObjectToScene(_CharacterSelection.gameObject, ActiveScene);
                break;
            }
        }

        // The call below dereferences _CharacterSelection, so a CharacterSelection must exist in
        // the GameManager's scene.
        _CharacterSelection.ActivateWithoutPlayers();

        // Both flags stay true until CharacterSelectionUIAlmostDeactivated clears them.
        MovePlayersToNextSceneInProgress = true;
        ModalUIVisible = true;
        // The character_selection camera behavior is given Vector3.zero as its position argument.
        _CameraScript.SetCameraBehavior(CameraScript.eCameraBehavior.character_selection, Vector3.zero);

        // set weather
        SetWeatherOnActiveScene();
        SetReverbOnActiveScene();

        // refresh displayed camp objects visibility
        RefreshCampObjects(true);
    }

    /// <summary>
    /// Updates camp objects, but only while the active room is camp_main. It scans the room's own
    /// SceneInstance, inactive objects included, rather than ActiveScene. With visibilityOnly true
    /// each object only recomputes its visibility. With false, objects that end up not visible are
    /// also deactivated. The character-selection screen calls it with true on opening and false
    /// when closing.
    /// </summary>
    public void RefreshCampObjects(bool visibilityOnly)
    {
        // force the visibility of camp objects to be properly set
        if (_MissionRoomActive >= 0 && _RoomCatalogue[_MissionRooms[_MissionRoomActive].Room_RoomCatalogueIdx].Room == eRoomType.camp_main)
        {
            // _MissionRoomActive is checked above, so the index into _MissionRooms is non-negative
            // here.
            GameObject[] rootObjects = _MissionRooms[_MissionRoomActive].SceneInstance.GetRootGameObjects();
            for (int nIdx = 0; nIdx < rootObjects.Length; nIdx++)
            {
                // Passing true includes camp objects on inactive GameObjects, so hidden objects
                // can be made visible again.
                CampObject[] campObjs = rootObjects[nIdx].GetComponentsInChildren<CampObject>(true);
                foreach (CampObject campObj in campObjs)
                {
                    if (visibilityOnly)
                    {
                        campObj.SetVisibility();
                    }
                    else
                    {
                        campObj.SetVisibility();
                        campObj.DeActivateIfNotVisible();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs as the character-selection screen finishes closing. It clears the modal flags, settles
    /// door and camera, restores each player's HUD and physics, fills stands and cage spawn points,
    /// resets NPC speech, counts a new run for each present player and saves progress.
    /// </summary>
    public void CharacterSelectionUIAlmostDeactivated()
    {
        MovePlayersToNextSceneInProgress = false;
        ModalUIVisible = false;

        // set camera behavior
        if (_MissionRoomActive >= 0)
        {
            // In camp_main the entry door is closed and the camera is not touched here. In any
            // other active room nothing happens in this block. Only when no room is active does
            // the camera switch to door_enter.
            if (_RoomCatalogue[_MissionRooms[_MissionRoomActive].Room_RoomCatalogueIdx].Room == eRoomType.camp_main)
            {
                GetDoorEnter().CloseTheDoor();
            }
        }
        else
            _CameraScript.SetCameraBehavior(CameraScript.eCameraBehavior.door_enter, GetDoorEnterCameraPos());

        // refresh displayed camp objects visibility
        RefreshCampObjects(false);

        // reactivate players
        foreach (PlayerEntity player in ActiveMapData._Players)
        {
            // The top panel, gravity and door_enter animation are restored on every player present
            // on the map.
            player.PlayerTopPanel.gameObject.SetActive(true);
            player.CharacterSelectionUIAlmostDeactivated();
            player.UseGravity(true);
            player.SetAnimState(CharacterEntity.eAnimState.door_enter);
            player.Position_After_Update = player.transform.position;   // necessary, since the player position could be changed using Lerp function

            // A lone player gets the single-player pointer; with two or more players, each gets
            // the multi-player pointer.
            if (ActiveMapData._Players.Count == 1)
                player.PlayerPointer.gameObject.SetActive(true);
            else
                player.PlayerPointerMulti.gameObject.SetActive(true);
        }

        // Stand items and the cage with its prisoner are placed only after selection closes, once
        // the player set is final.
        ActiveMapData.AddItemsToStands();
        ActiveMapData.AddCageAndPrisonerToCageSpawnPoint();

        // Every NPC on the active map restarts its speech index, so dialogue begins again for the
        // new run.
        if (GetActiveMapData()._NPCs.Count > 0)
            foreach (NPCEntity npc in GetActiveMapData()._NPCs) npc.InitSpeechIdx();

        // increase the number of runs of the players
        for (int nIdx = 0; nIdx < ActiveMapData._Players.Count; nIdx++)
        {
            // _PlayerId is used directly as an index into _PlayerProgresses, so ids must stay
            // within that array. Each call to this method adds exactly one run per player present.
            int nPlayerId = ActiveMapData._Players[nIdx]._PlayerId;
            _PlayerProgresses[nPlayerId].AddNumRuns();
        }
        // Progress is saved after the run counters are increased, so the new counts are persisted.
        SavePlayerProgresses(false);
        // A flag on the global manager is set so controller glyphs are refreshed for the players
        // now in play.
        GlobalManager._Instance.RefreshControllerGlyphs = true;
    }

    /// <summary>
    /// Finishes closing character selection. Moving the object back into the GameManager's scene
    /// means unloading the active scene will not destroy it. This needs _CharacterSelection to have
    /// been set by ActivateCharacterSelectionUI.
    /// </summary>
    public void CharacterSelectionUIDeactivated()
    {
        // move the camera selection script back to this scene
        SceneManager.MoveGameObjectToScene(_CharacterSelection.gameObject, gameObject.scene);

        // set camera behavior
        _CameraScript.SetCameraBehavior(CameraScript.eCameraBehavior.follow_players, GetDoorEnterCameraPos());
    }

    #endregion


    #region Toggle Blue Print UI

    /// <summary>
    /// Opens the first BluePrintUI found in ActiveScene, inactive objects included. If there is
    /// none, nothing is activated and ModalUIVisible stays as it was.
    /// </summary>
    public void ActivateBluePrintUI()
    {
        GameObject[] rootObjects = ActiveScene.GetRootGameObjects();
        for (int nIdx = 0; nIdx < rootObjects.Length; nIdx++)
        {
            BluePrintUI BluePrintUI = rootObjects[nIdx].GetComponentInChildren<BluePrintUI>(true);
            if (BluePrintUI != null)
            {
                BluePrintUI.Activate();
                ModalUIVisible = true;
                break;
            }
        }
    }

    /// <summary>
    /// Closes the blueprint screen. It saves progress, then deletes the item instances held by the
    /// weapon, clothes, spell and relic catalogues. Those are the same four categories whose names
    /// GetBluePrintItemName reads through GetItemInstance; the abilities catalogue is left alone.
    /// Finally, the first NPC named exactly "chief" advances its dialogue.
    /// </summary>
    public void BluePrintUIDeactivated()
    {
        ModalUIVisible = false;
        // Progress is saved before the catalogue instances are deleted.
        SavePlayerProgresses(false);

        // delete instances of blue print prefabs
        for (int nIdx = 0; nIdx < _BluePrintCatalogueWeapons.Length; nIdx++)
            _BluePrintCatalogueWeapons[nIdx].DeleteItemInstance();
        for (int nIdx = 0; nIdx < _BluePrintCatalogueClothes.Length; nIdx++)
            _BluePrintCatalogueClothes[nIdx].DeleteItemInstance();
        for (int nIdx = 0; nIdx < _BluePrintCatalogueSpells.Length; nIdx++)
            _BluePrintCatalogueSpells[nIdx].DeleteItemInstance();
        for (int nIdx = 0; nIdx < _BluePrintCatalogueRelics.Length; nIdx++)
            _BluePrintCatalogueRelics[nIdx].DeleteItemInstance();

        // advance dialog after BluePrintUIDeactivated event is done
        if (GetActiveMapData()._NPCs.Count > 0)
            foreach (NPCEntity npc in GetActiveMapData()._NPCs)
                if (npc.gameObject.name == "chief")
                {
                    // Only the first NPC with that name advances; the break stops the search.
                    npc.ShowNextSpeechText();
                    break;
                }
    }

    #endregion


    #region Get Item Prefabs

    /// <summary>
    /// Linear search of _Enemies by type. The first match wins, and null is returned if there is
    /// none.
    /// </summary>
    public GameObject GetEnemyPrefab(eEnemyType type)
    {
        for (int nIdx = 0; nIdx < _Enemies.Length; nIdx++)
            if (_Enemies[nIdx].Type == type)
                return _Enemies[nIdx].GameObject;

        return null;
    }

    /// <summary>
    /// Looks for the weapon type in the remaining list first, then in levels 1 to 5. A type listed
    /// in several arrays resolves to the earliest one, and null means no array contains it.
    /// </summary>
    public GameObject GetWeaponPrefab(ItemEntity.eWeaponType type)
    {
        for (int nIdx = 0; nIdx < _Items_weapon_remaining.Length; nIdx++)
            if (_Items_weapon_remaining[nIdx].WeaponType == type)
                return _Items_weapon_remaining[nIdx].GameObject;

        for (int nIdx = 0; nIdx < _Items_weapon_level_1.Length; nIdx++)
            if (_Items_weapon_level_1[nIdx].WeaponType == type)
                return _Items_weapon_level_1[nIdx].GameObject;

        for (int nIdx = 0; nIdx < _Items_weapon_level_2.Length; nIdx++)
            if (_Items_weapon_level_2[nIdx].WeaponType == type)
                return _Items_weapon_level_2[nIdx].GameObject;

        for (int nIdx = 0; nIdx < _Items_weapon_level_3.Length; nIdx++)
            if (_Items_weapon_level_3[nIdx].WeaponType == type)
                return _Items_weapon_level_3[nIdx].GameObject;

        for (int nIdx = 0; nIdx < _Items_weapon_level_4.Length; nIdx++)
            if (_Items_weapon_level_4[nIdx].WeaponType == type)
                return _Items_weapon_level_4[nIdx].GameObject;

        for (int nIdx = 0; nIdx < _Items_weapon_level_5.Length; nIdx++)
            if (_Items_weapon_level_5[nIdx].WeaponType == type)
                return _Items_weapon_level_5[nIdx].GameObject;

        return null;
    }

    /// <summary>
    /// Searches pet levels 1 to 5 in order and returns the first prefab with a matching PetType, or
    /// null.
    /// </summary>
    public GameObject GetPetPrefab(PetEntity.ePetType type)
    {
        for (int nIdx = 0; nIdx < _Items_pet_level_1.Length; nIdx++)
            if (_Items_pet_level_1[nIdx].PetType == type)
                return _Items_pet_level_1[nIdx].GameObject;

        for (int nIdx = 0; nIdx < _Items_pet_level_2.Length; nIdx++)
            if (_Items_pet_level_2[nIdx].PetType == type)
                return _Items_pet_level_2[nIdx].GameObject;

        for (int nIdx = 0; nIdx < _Items_pet_level_3.Length; nIdx++)
            if (_Items_pet_level_3[nIdx].PetType == type)
                return _Items_pet_level_3[nIdx].GameObject;

        for (int nIdx = 0; nIdx < _Items_pet_level_4.Length; nIdx++)
            if (_Items_pet_level_4[nIdx].PetType == type)
                return _Items_pet_level_4[nIdx].GameObject;

        for (int nIdx = 0; nIdx < _Items_pet_level_5.Length; nIdx++)
            if (_Items_pet_level_5[nIdx].PetType == type)
                return _Items_pet_level_5[nIdx].GameObject;

        return null;
    }

    /// <summary>
    /// Returns the first pendant prefab whose PendantType matches, or null.
    /// </summary>
    public GameObject GetPendantPrefab(ItemEntity.ePassiveType type)
    {
        for (int nIdx = 0; nIdx < _Items_pendant.Length; nIdx++)
            if (_Items_pendant[nIdx].PendantType == type)
                return _Items_pendant[nIdx].GameObject;

        return null;
    }

    /// <summary>
    /// Looks up the blueprint object in the catalogue for the given category. If the category is
    /// not one of the five handled cases, or no entry has the type, the break falls through to
    /// null.
    /// </summary>
    public GameObject GetBluePrintPrefab(ItemEntity.eBluePrintCategory category, ItemEntity.eBluePrintType type)
    {
        switch (category)
        {
            case ItemEntity.eBluePrintCategory.abilities:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueAbilities.Length; nIdx++)
                    if (_BluePrintCatalogueAbilities[nIdx].Type == type)
                        return _BluePrintCatalogueAbilities[nIdx].BluePrintObject;
                break;
            case ItemEntity.eBluePrintCategory.clothes:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueClothes.Length; nIdx++)
                    if (_BluePrintCatalogueClothes[nIdx].Type == type)
                        return _BluePrintCatalogueClothes[nIdx].BluePrintObject;
                break;
            case ItemEntity.eBluePrintCategory.relics:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueRelics.Length; nIdx++)
                    if (_BluePrintCatalogueRelics[nIdx].Type == type)
                        return _BluePrintCatalogueRelics[nIdx].BluePrintObject;
                break;
            case ItemEntity.eBluePrintCategory.spells:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueSpells.Length; nIdx++)
                    if (_BluePrintCatalogueSpells[nIdx].Type == type)
                        return _BluePrintCatalogueSpells[nIdx].BluePrintObject;
                break;
            case ItemEntity.eBluePrintCategory.weapons:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueWeapons.Length; nIdx++)
                    if (_BluePrintCatalogueWeapons[nIdx].Type == type)
                        return _BluePrintCatalogueWeapons[nIdx].BluePrintObject;
                break;
        }

        return null;
    }

    /// <summary>
    /// Uses the same category and type search as GetBluePrintPrefab but returns the item sprite,
    /// with null as the fallback.
    /// </summary>
    public Sprite GetBluePrintItemSprite(ItemEntity.eBluePrintCategory category, ItemEntity.eBluePrintType type)
    {
        switch (category)
        {
            case ItemEntity.eBluePrintCategory.abilities:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueAbilities.Length; nIdx++)
                    if (_BluePrintCatalogueAbilities[nIdx].Type == type)
                        return _BluePrintCatalogueAbilities[nIdx].BluePrintItemSprite;
                break;
            case ItemEntity.eBluePrintCategory.clothes:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueClothes.Length; nIdx++)
                    if (_BluePrintCatalogueClothes[nIdx].Type == type)
                        return _BluePrintCatalogueClothes[nIdx].BluePrintItemSprite;
                break;
            case ItemEntity.eBluePrintCategory.relics:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueRelics.Length; nIdx++)
                    if (_BluePrintCatalogueRelics[nIdx].Type == type)
                        return _BluePrintCatalogueRelics[nIdx].BluePrintItemSprite;
                break;
            case ItemEntity.eBluePrintCategory.spells:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueSpells.Length; nIdx++)
                    if (_BluePrintCatalogueSpells[nIdx].Type == type)
                        return _BluePrintCatalogueSpells[nIdx].BluePrintItemSprite;
                break;
            case ItemEntity.eBluePrintCategory.weapons:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueWeapons.Length; nIdx++)
                    if (_BluePrintCatalogueWeapons[nIdx].Type == type)
                        return _BluePrintCatalogueWeapons[nIdx].BluePrintItemSprite;
                break;
        }

        return null;
    }

    /// <summary>
    /// Abilities are named from a localization key built from the blueprint type, with no catalogue
    /// search. The other four categories ask the matching catalogue entry's item instance for its
    /// localized name with argument 0. An empty string comes back when nothing matches.
    /// </summary>
    public string GetBluePrintItemName(ItemEntity.eBluePrintCategory category, ItemEntity.eBluePrintType type)
    {
        switch (category)
        {
            case ItemEntity.eBluePrintCategory.abilities:
                return LocalizationManager._Instance.GetLocalizedText(ItemEntity.GetBluePrintTypeString(type));
            case ItemEntity.eBluePrintCategory.clothes:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueClothes.Length; nIdx++)
                    if (_BluePrintCatalogueClothes[nIdx].Type == type)
                        return _BluePrintCatalogueClothes[nIdx].GetItemInstance().GetLocalizedItemName(0);
                break;
            case ItemEntity.eBluePrintCategory.relics:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueRelics.Length; nIdx++)
                    if (_BluePrintCatalogueRelics[nIdx].Type == type)
                        return _BluePrintCatalogueRelics[nIdx].GetItemInstance().GetLocalizedItemName(0);
                break;
            case ItemEntity.eBluePrintCategory.spells:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueSpells.Length; nIdx++)
                    if (_BluePrintCatalogueSpells[nIdx].Type == type)
                        return _BluePrintCatalogueSpells[nIdx].GetItemInstance().GetLocalizedItemName(0);
                break;
            case ItemEntity.eBluePrintCategory.weapons:
                for (int nIdx = 0; nIdx < _BluePrintCatalogueWeapons.Length; nIdx++)
                    if (_BluePrintCatalogueWeapons[nIdx].Type == type)
                        return _BluePrintCatalogueWeapons[nIdx].GetItemInstance().GetLocalizedItemName(0);
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the sprite of the first enemy entry with the given type, or null.
    /// </summary>
    public Sprite GetEnemyItemSprite(eEnemyType type)
    {
        for (int nIdx = 0; nIdx < _Enemies.Length; nIdx++)
            if (_Enemies[nIdx].Type == type)
                return _Enemies[nIdx].CharacterSprite;

        return null;
    }

    #endregion


    #region General Logic

    /// <summary>
    /// True only when the integer value of ActiveMissionType is strictly greater than 100. A value
    /// of 101 returns true, and 100 returns false.
    /// </summary>
    public bool IsEnemyBlockEnabled()
    {
        if ((int)ActiveMissionType > 100)
            return true;

        return false;
    }

    /// <summary>
    /// Matches objectName against the GameObject names in the relic array using exact,
    /// case-sensitive string equality. Any name not found, including a modified or suffixed one, is
    /// reported as common.
    /// </summary>
    public eItemRarity GetPassiveItemRarity(string objectName)
    {
        for (int nIdx = 0; nIdx < _Items_relic.Length; nIdx++)
            if (_Items_relic[nIdx].GameObject.name == objectName)
                return _Items_relic[nIdx].Rarity;

        return eItemRarity.common;
    }

    /// <summary>
    /// Uses the same exact-name search as the other rarity lookups, over the pendant array, with
    /// common as the fallback.
    /// </summary>
    public eItemRarity GetPendantRarity(string objectName)
    {
        for (int nIdx = 0; nIdx < _Items_pendant.Length; nIdx++)
            if (_Items_pendant[nIdx].GameObject.name == objectName)
                return _Items_pendant[nIdx].Rarity;

        return eItemRarity.common;
    }

    /// <summary>
    /// Searches the active-item array by exact GameObject name and returns common when there is no
    /// match.
    /// </summary>
    public eItemRarity GetActiveItemRarity(string objectName)
    {
        for (int nIdx = 0; nIdx < _Items_active.Length; nIdx++)
            if (_Items_active[nIdx].GameObject.name == objectName)
                return _Items_active[nIdx].Rarity;

        return eItemRarity.common;
    }

    /// <summary>
    /// Searches guitar levels 1 to 5 in order, so a name present at two levels takes the rarity of
    /// the lower level. Unknown names give common.
    /// </summary>
    public eItemRarity GetGuitarItemRarity(string objectName)
    {
        for (int nIdx = 0; nIdx < _Items_guitar_level_1.Length; nIdx++)
            if (_Items_guitar_level_1[nIdx].GameObject.name == objectName)
                return _Items_guitar_level_1[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_guitar_level_2.Length; nIdx++)
            if (_Items_guitar_level_2[nIdx].GameObject.name == objectName)
                return _Items_guitar_level_2[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_guitar_level_3.Length; nIdx++)
            if (_Items_guitar_level_3[nIdx].GameObject.name == objectName)
                return _Items_guitar_level_3[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_guitar_level_4.Length; nIdx++)
            if (_Items_guitar_level_4[nIdx].GameObject.name == objectName)
                return _Items_guitar_level_4[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_guitar_level_5.Length; nIdx++)
            if (_Items_guitar_level_5[nIdx].GameObject.name == objectName)
                return _Items_guitar_level_5[nIdx].Rarity;

        return eItemRarity.common;
    }

    /// <summary>
    /// Searches wheelchair levels 1 to 5 in order by exact name. The first hit's rarity wins, and
    /// common is returned otherwise.
    /// </summary>
    public eItemRarity GetWheelChairItemRarity(string objectName)
    {
        for (int nIdx = 0; nIdx < _Items_wheelchair_level_1.Length; nIdx++)
            if (_Items_wheelchair_level_1[nIdx].GameObject.name == objectName)
                return _Items_wheelchair_level_1[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_wheelchair_level_2.Length; nIdx++)
            if (_Items_wheelchair_level_2[nIdx].GameObject.name == objectName)
                return _Items_wheelchair_level_2[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_wheelchair_level_3.Length; nIdx++)
            if (_Items_wheelchair_level_3[nIdx].GameObject.name == objectName)
                return _Items_wheelchair_level_3[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_wheelchair_level_4.Length; nIdx++)
            if (_Items_wheelchair_level_4[nIdx].GameObject.name == objectName)
                return _Items_wheelchair_level_4[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_wheelchair_level_5.Length; nIdx++)
            if (_Items_wheelchair_level_5[nIdx].GameObject.name == objectName)
                return _Items_wheelchair_level_5[nIdx].Rarity;

        return eItemRarity.common;
    }

    /// <summary>
    /// Searches belt levels 1 to 5 in order by exact name, with common as the fallback.
    /// </summary>
    public eItemRarity GetBeltItemRarity(string objectName)
    {
        for (int nIdx = 0; nIdx < _Items_belt_level_1.Length; nIdx++)
            if (_Items_belt_level_1[nIdx].GameObject.name == objectName)
                return _Items_belt_level_1[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_belt_level_2.Length; nIdx++)
            if (_Items_belt_level_2[nIdx].GameObject.name == objectName)
                return _Items_belt_level_2[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_belt_level_3.Length; nIdx++)
            if (_Items_belt_level_3[nIdx].GameObject.name == objectName)
                return _Items_belt_level_3[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_belt_level_4.Length; nIdx++)
            if (_Items_belt_level_4[nIdx].GameObject.name == objectName)
                return _Items_belt_level_4[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_belt_level_5.Length; nIdx++)
            if (_Items_belt_level_5[nIdx].GameObject.name == objectName)
                return _Items_belt_level_5[nIdx].Rarity;

        return eItemRarity.common;
    }

    /// <summary>
    /// Searches crutch levels 1 to 5 in order by exact name, with common as the fallback.
    /// </summary>
    public eItemRarity GetCrutchItemRarity(string objectName)
    {
        for (int nIdx = 0; nIdx < _Items_crutch_level_1.Length; nIdx++)
            if (_Items_crutch_level_1[nIdx].GameObject.name == objectName)
                return _Items_crutch_level_1[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_crutch_level_2.Length; nIdx++)
            if (_Items_crutch_level_2[nIdx].GameObject.name == objectName)
                return _Items_crutch_level_2[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_crutch_level_3.Length; nIdx++)
            if (_Items_crutch_level_3[nIdx].GameObject.name == objectName)
                return _Items_crutch_level_3[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_crutch_level_4.Length; nIdx++)
            if (_Items_crutch_level_4[nIdx].GameObject.name == objectName)
                return _Items_crutch_level_4[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_crutch_level_5.Length; nIdx++)
            if (_Items_crutch_level_5[nIdx].GameObject.name == objectName)
                return _Items_crutch_level_5[nIdx].Rarity;

        return eItemRarity.common;
    }

    /// <summary>
    /// Searches cloth levels 1 to 5 in order by exact name, with common as the fallback.
    /// </summary>
    public eItemRarity GetClothItemRarity(string objectName)
    {
        for (int nIdx = 0; nIdx < _Items_cloth_level_1.Length; nIdx++)
            if (_Items_cloth_level_1[nIdx].GameObject.name == objectName)
                return _Items_cloth_level_1[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_cloth_level_2.Length; nIdx++)
            if (_Items_cloth_level_2[nIdx].GameObject.name == objectName)
                return _Items_cloth_level_2[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_cloth_level_3.Length; nIdx++)
            if (_Items_cloth_level_3[nIdx].GameObject.name == objectName)
                return _Items_cloth_level_3[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_cloth_level_4.Length; nIdx++)
            if (_Items_cloth_level_4[nIdx].GameObject.name == objectName)
                return _Items_cloth_level_4[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_cloth_level_5.Length; nIdx++)
            if (_Items_cloth_level_5[nIdx].GameObject.name == objectName)
                return _Items_cloth_level_5[nIdx].Rarity;

        return eItemRarity.common;
    }

    /// <summary>
    /// Searches spell levels 1 to 5 in order by exact name, with common as the fallback.
    /// </summary>
    public eItemRarity GetSpellItemRarity(string objectName)
    {
        for (int nIdx = 0; nIdx < _Items_spell_level_1.Length; nIdx++)
            if (_Items_spell_level_1[nIdx].GameObject.name == objectName)
                return _Items_spell_level_1[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_spell_level_2.Length; nIdx++)
            if (_Items_spell_level_2[nIdx].GameObject.name == objectName)
                return _Items_spell_level_2[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_spell_level_3.Length; nIdx++)
            if (_Items_spell_level_3[nIdx].GameObject.name == objectName)
                return _Items_spell_level_3[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_spell_level_4.Length; nIdx++)
            if (_Items_spell_level_4[nIdx].GameObject.name == objectName)
                return _Items_spell_level_4[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_spell_level_5.Length; nIdx++)
            if (_Items_spell_level_5[nIdx].GameObject.name == objectName)
                return _Items_spell_level_5[nIdx].Rarity;

        return eItemRarity.common;
    }

    /// <summary>
    /// Searches the same pet arrays as GetPetPrefab, but matches by GameObject name instead of
    /// PetType. Common is returned when no name matches.
    /// </summary>
    public eItemRarity GetPetItemRarity(string objectName)
    {
        for (int nIdx = 0; nIdx < _Items_pet_level_1.Length; nIdx++)
            if (_Items_pet_level_1[nIdx].GameObject.name == objectName)
                return _Items_pet_level_1[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_pet_level_2.Length; nIdx++)
            if (_Items_pet_level_2[nIdx].GameObject.name == objectName)
                return _Items_pet_level_2[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_pet_level_3.Length; nIdx++)
            if (_Items_pet_level_3[nIdx].GameObject.name == objectName)
                return _Items_pet_level_3[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_pet_level_4.Length; nIdx++)
            if (_Items_pet_level_4[nIdx].GameObject.name == objectName)
                return _Items_pet_level_4[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_pet_level_5.Length; nIdx++)
            if (_Items_pet_level_5[nIdx].GameObject.name == objectName)
                return _Items_pet_level_5[nIdx].Rarity;

        return eItemRarity.common;
    }

    /// <summary>
    /// The remaining list is searched first, then levels 1 through 5. A name that is not found
    /// falls back to common.
    /// </summary>
    public eItemRarity GetWeaponItemRarity(string objectName)
    {
        // Unlike GetWeaponPrefab, which matches on WeaponType, this lookup matches the GameObject
        // name against objectName exactly.
        for (int nIdx = 0; nIdx < _Items_weapon_remaining.Length; nIdx++)
            if (_Items_weapon_remaining[nIdx].GameObject.name == objectName)
                return _Items_weapon_remaining[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_weapon_level_1.Length; nIdx++)
            if (_Items_weapon_level_1[nIdx].GameObject.name == objectName)
                return _Items_weapon_level_1[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_weapon_level_2.Length; nIdx++)
            if (_Items_weapon_level_2[nIdx].GameObject.name == objectName)
                return _Items_weapon_level_2[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_weapon_level_3.Length; nIdx++)
            if (_Items_weapon_level_3[nIdx].GameObject.name == objectName)
                return _Items_weapon_level_3[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_weapon_level_4.Length; nIdx++)
            if (_Items_weapon_level_4[nIdx].GameObject.name == objectName)
                return _Items_weapon_level_4[nIdx].Rarity;

        for (int nIdx = 0; nIdx < _Items_weapon_level_5.Length; nIdx++)
            if (_Items_weapon_level_5[nIdx].GameObject.name == objectName)
                return _Items_weapon_level_5[nIdx].Rarity;

        return eItemRarity.common;
    }

    #endregion
}
