using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.SceneManagement;

public partial class GameManager : MonoBehaviour
{
    // ------------------------------------------------ PUBLIC ATTRIBUTES ------------------------------------------------------

    //JUST FOR DEBUG TEST
    public bool DebugTestKeysEnabled;
    public GameObject MainCamera;
    [HideInInspector]
    public CameraScript _CameraScript;
    public bool UseFixCameraOrthoTest;
    public float CameraOrthographicSize = 4f;
    public float CameraOrthographicSizeZoom = 1.8f;

    public string SceneToLoadTest = string.Empty;

    public bool AllBluePrintUnlockedTest;
    public bool ChiefDropsLotOfBluePrintsTest;
    public bool ChiefDropsLotOfActiveItemsTest;
    public bool BigPlayerDamageTest;
    public bool PlayerNoDieTest;
    public bool SpellFastRechargeTest;
    public bool SkipMissionTest;
    public bool PetTest;
    public bool PlayerTopPanelVisible = true;
    public bool ExecutionTest;
    public GameObject[] _ExecutionTestCharacters;
    private CharacterSelection _CharacterSelection;
    public bool UseCharacterSelectionScreen = true;
    public int _NumPlayerCharacters = 1;//this are player characters, since we are using also bots, this is NOT the number of players (ie observers). Do not rename them properties, it is serialized
    public int _NumControllers = 1;//this is the number of observers, since we are using also bots, this is NOT the number of player characters. Do not rename them properties, it is serialized
    public GameObject[] _PlayableCharacters;//we spawn playable characters for the selection screen (the player and the bot ones),then we spawn the winning character(player or bot) before the mission begins. Do not rename them properties, it is serialized

    public GameObject BluePrintAcquiredUIPrefab;
    private GameObject BluePrintAcquiredUI;
    public GameObject DeathUIPrefab;
    public GameObject BossVanquishedUIPrefab;
    private GameObject DeathUI;
    private bool SaveEnabled = true;
    public bool PVPEnabled;


    private bool UpgradeBluePrintUIEnabled;
    public int _MaxNumCreatedEnemies = 50;
    public EnemyTypeProperty[] _Enemies; //do not rename this property, it is serialized

    public int GlobalNumCellsToUnlock;//do not rename this property, it is serialized
    public int[] GlobalNumCellsToUpgrade = new int[5];
    public BluePrintProperty[] _BluePrintCatalogueAbilities;  //do not rename this property, it is serialized
    public BluePrintProperty[] _BluePrintCatalogueWeapons;//do not rename this property, it is serialized
    public BluePrintProperty[] _BluePrintCatalogueClothes;//do not rename this property, it is serialized
    public BluePrintProperty[] _BluePrintCatalogueSpells;//do not rename this property, it is serialized
    public BluePrintProperty[] _BluePrintCatalogueRelics;//do not rename this property, it is serialized

    public GameObject[] _Items_autopick_money;
    public GameObject[] _Items_autopick_cell;
    public GameObject[] _Items_autopick_heal;
    public GameObject[] _Items_food_small_hp;
    public GameObject[] _Items_food_medium_hp;
    public GameObject[] _Items_food_big_hp;
    public GameObject[] _Items_drink_good_better;
    public GameObject[] _Items_drink_good;
    public GameObject[] _Items_drink_bad;
    public PendantTypeProperty[] _Items_pendant;  //do not rename this property, it is serialized
    public RelicTypeProperty[] _Items_relic;  //do not rename this property, it is serialized
    public ActiveItemTypeProperty[] _Items_active;  //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_guitar_level_1; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_guitar_level_2; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_guitar_level_3; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_guitar_level_4; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_guitar_level_5; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_wheelchair_level_1; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_wheelchair_level_2; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_wheelchair_level_3; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_wheelchair_level_4; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_wheelchair_level_5; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_belt_level_1; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_belt_level_2; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_belt_level_3; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_belt_level_4; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_belt_level_5; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_crutch_level_1; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_crutch_level_2; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_crutch_level_3; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_crutch_level_4; //do not rename this property, it is serialized
    public DefaultPlayerItemProperty[] _Items_crutch_level_5; //do not rename this property, it is serialized
    public ClothTypeProperty[] _Items_cloth_level_1; //do not rename this property, it is serialized
    public ClothTypeProperty[] _Items_cloth_level_2; //do not rename this property, it is serialized
    public ClothTypeProperty[] _Items_cloth_level_3; //do not rename this property, it is serialized
    public ClothTypeProperty[] _Items_cloth_level_4; //do not rename this property, it is serialized
    public ClothTypeProperty[] _Items_cloth_level_5; //do not rename this property, it is serialized
    public SpellTypeProperty[] _Items_spell_level_1; //do not rename this property, it is serialized
    public SpellTypeProperty[] _Items_spell_level_2; //do not rename this property, it is serialized
    public SpellTypeProperty[] _Items_spell_level_3; //do not rename this property, it is serialized
    public SpellTypeProperty[] _Items_spell_level_4; //do not rename this property, it is serialized
    public SpellTypeProperty[] _Items_spell_level_5; //do not rename this property, it is serialized
    public WeaponTypeProperty[] _Items_weapon_level_1; //do not rename this property, it is serialized
    public WeaponTypeProperty[] _Items_weapon_level_2; //do not rename this property, it is serialized
    public WeaponTypeProperty[] _Items_weapon_level_3; //do not rename this property, it is serialized
    public WeaponTypeProperty[] _Items_weapon_level_4; //do not rename this property, it is serialized
    public WeaponTypeProperty[] _Items_weapon_level_5; //do not rename this property, it is serialized
    public WeaponTypeProperty[] _Items_weapon_remaining; //do not rename this property, it is serialized
    public PetTypeProperty[] _Items_pet_level_1; //do not rename this property, it is serialized
    public PetTypeProperty[] _Items_pet_level_2; //do not rename this property, it is serialized
    public PetTypeProperty[] _Items_pet_level_3; //do not rename this property, it is serialized
    public PetTypeProperty[] _Items_pet_level_4; //do not rename this property, it is serialized
    public PetTypeProperty[] _Items_pet_level_5; //do not rename this property, it is serialized

    public GameObject BuffIconUIPrefab;
    public GameObject WeaponPickUpButtonUIPrefab;
    public GameObject ExecutionButtonUIPrefab;
    public GameObject ExecutionSignUIPrefab;
    public GameObject HPBarUIPrefab;//Enemy UI
    public GameObject HPBarEliteUIPrefab;//Enemy UI
    public GameObject HPBarBossPhase1UIPrefab;//Enemy UI
    public GameObject HPBarBossPhase2UIPrefab;//Enemy UI
    public GameObject HPBarBossPhase3UIPrefab;//Enemy UI
    public GameObject ButtonBarUIPrefab;//Player UI
    public GameObject PlayerTopPanelUIPrefab;//Player UI
    public GameObject PlayerStatusPanelUIPrefab;//Player UI
    public GameObject PlayerSpellPanelUIPrefab;//Player UI
    public GameObject PlayerPointerUIPrefab;//Player UI
    public GameObject[] PlayerPointerUIMultiPrefabs;//Player UI
    public GameObject DamageNumberUIPrefab;//Player UI
    public GameObject DamageNumberAnimatedUIPrefab;//Player UI
    public GameObject DamageCriticalUIPrefab;//Player UI
    public GameObject[] _SpecialAttackButtonUIPrefabs;//Player UI, FX Buttons
    public GameObject CPRSignUIPrefab;
    public GameObject[] CPRButtonUIPrefabs;
    public GameObject[] CPRReadyButtonUIPrefabs;
    public GameObject CounterAttackButtonUIPrefab;
    public GameObject NPCTalkButtonUIPrefab;
    public GameObject InventoryPickUpButtonUIPrefab;
    public GameObject InventoryNotPickableSignUIPrefab;
    public GameObject InventoryPickUpBottomPanelUIPrefab;
    public GameObject InventoryBuyButtonUIPrefab;
    public GameObject InventoryNotBuyableSignUIPrefab;

    [Header("Common Bodyparts")]
    public GameObject EyePrefab;
    public GameObject BrainPrefab;
    public GameObject HeartPrefab;
    public GameObject StomachPrefab;
    public GameObject ChestSmallPrefab;
    public GameObject ChestMediumPrefab;
    public GameObject ChestBigPrefab;
    public GameObject ChestCampPrefab;
    public GameObject SpeechBubbleUIPrefab;

    [Space(10)]
    public EntityEffectProto[] _EntityEffectProtos;
    public EffectProperty[] _Effects;
    private int LayerCollision;

    public PlayerColorProperty[] _PlayerColors;

    //Status
    [HideInInspector]
    public bool Win;
    [HideInInspector]
    public bool Lost;
    [HideInInspector]
    public bool ResetTimeScaleEnabled = true;

    //Weather
    public WeatherProperty[] Weathers;
    private eWeatherID GlobalOutsideWeather;
    private eWeatherID GlobalInsideWeather;
    private float LightningTimer = float.PositiveInfinity;
    public SpellProperty[] Spells;
    public TraitProperty[] Traits;
    public BuffProperty[] Buffs;
    public DOTProperty[] DOTs;
    public bool EnemyAttackEnemyEnabled;

    //Rooms
    public RoomProperty[] _RoomCatalogue;
    public MissionTemplate[] _MissionTemplates;
    public int TestMissionVariation = 0;
    public int TestEnemySpawnVariation = 0;
    private int ActiveMissionIdx = -1;
    public string TestMissionID;
    private bool MissionGenerated = false;

    public eMissionType ActiveMissionType;


    public MissionBiomeVariationTemplate[] MissionBiomeVariations;
    private int MissionBiomeVariatonIdx = -1;
    public int TestMissionBiomeVariatonIdx = -1;

    private List<MissionRoom> _MissionRooms;
    public bool ShowMissionRoomsConnection;
    private int NumSceneLoaded = 0;
    private int _MissionRoomPrevActive = -1;
    private int _MissionRoomActive = -1;
    private int _MissionRoomNextActive = -1;
    private MapData ActiveMapData;
    private GameManager.eDoorType MissionRoomForbiddenExitDoor = GameManager.eDoorType.left;
    private Scene ActiveScene;
    private int LastMainMissionRoomIdx = -1;
    //MOVING SCENES
    [HideInInspector]
    public bool MovePlayersToNextSceneInProgress = false;
    [HideInInspector]
    public bool ModalUIVisible = false;
    public bool DoNotGenerateMission = true;

    private List<PlayerProgress> _PlayerProgresses;
    [HideInInspector]
    public int[] LastSelected_PlayerProgress = new int[4];
    [HideInInspector]
    public int[] LastSelected_CharacterCameraCoordY = new int[4];

    [HideInInspector]
    public bool NeedTutorial;
    //Metrics

    //Since Mission Rooms start (Real Time)
    [HideInInspector]
    public float SinceMissionStart_RealTime;

    //Since Mission Starts, per Player
    [HideInInspector]
    public float SinceMissionStart_EnergyCellsPerPlayer;
    [HideInInspector]
    public List<SinceMissionStart_BluePrintsParameters> SinceMissionStart_BluePrintsCollected;
    [HideInInspector]
    public int SinceMissionStart_BluePrintsCollected_UI_Idx;
    //Since Mission Starts
    [HideInInspector]
    public List<eEnemyType> SinceMissionStart_EnemiesDied;
    private Color[] _PlayerColorsInThisRun = new Color[4];
    private int HitNumInRowMaxEnemy;
    // ------------------------------------------------ PUBLIC ACCESS METHODS (interface) ------------------------------------------------------

    void Awake()
    {
        // Only the first instance survives; later copies destroy themselves and skip all setup.
        if (_Instance == null)
        {
            _Instance = this;
        }
        else if (_Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        for (int i = 0; i < _EntityEffectProtos.Length; ++i)
        {
            // Each proto's UniqueNum is its array index, so reordering the array changes these
            // numbers.
            _EntityEffectProtos[i].UniqueNum = i;
        }


        if (MainCamera != null)
        {
            _CameraScript = MainCamera.GetComponent<CameraScript>();
        }
        else
        {
            _CameraScript = FindObjectOfType(typeof(CameraScript)) as CameraScript;
        }

        LayerCollision = LayerMask.NameToLayer("Collision");
    }

    // Use this for initialization
    void Start()
    {
        // The subscriptions are removed in OnDestroy; keeping both in step stops callbacks from
        // reaching a destroyed manager.
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.sceneUnloaded += OnSceneUnloaded;
        SceneManager.activeSceneChanged += OnActiveSceneChanged;

        //Metrics
        SinceMissionStart_RealTime = Time.realtimeSinceStartup;

        SinceMissionStart_EnergyCellsPerPlayer = 0;
        SinceMissionStart_BluePrintsCollected = new List<SinceMissionStart_BluePrintsParameters>();
        SinceMissionStart_EnemiesDied = new List<eEnemyType>();

        for (int i = 0; i < _PlayerColorsInThisRun.Length; ++i)
        {
            _PlayerColorsInThisRun[i] = GetRandomPlayerColor();
        }
        if (_PlayerProgresses == null)
        {
            _PlayerProgresses = new List<PlayerProgress>();
        }
        // Four progress slots, matching the four-entry LastSelected arrays; -1 means nothing has
        // been selected yet.
        for (int i = 0; i < 4; ++i)
        {
            PlayerProgress PlayerProgressTMP = new PlayerProgress();
            _PlayerProgresses.Add(PlayerProgressTMP);
            LastSelected_PlayerProgress[i] = -1;
            LastSelected_CharacterCameraCoordY[i] = 0;
        }


        if (DoNotGenerateMission)
        {
            if (SceneToLoadTest.Length > 0)
            {
                SceneManager.LoadScene(SceneToLoadTest, LoadSceneMode.Additive);
            }
            else
            {
                InitializeSingleScene();
            }

        }
        else if (!MissionGenerated)
        {
            if (ActiveMissionType == GameManager.eMissionType.invalid)
            {
                ActiveMissionType = GameManager.eMissionType.mission_1;
            }

            SetMissionBiomeVariaton();

            GenerateMission();
            // Reset before any load so OnSceneLoaded fills _MissionRooms from index 0.
            NumSceneLoaded = 0;

            // The first room is always loaded; mission_1 also loads the second room right away.
            // The rest arrive through OnSceneLoaded.
            SceneManager.LoadScene(_RoomCatalogue[_MissionRooms[0].Room_RoomCatalogueIdx].SceneID, LoadSceneMode.Additive);

            if (ActiveMissionType == eMissionType.mission_1)
            {
                SceneManager.LoadScene(_RoomCatalogue[_MissionRooms[1].Room_RoomCatalogueIdx].SceneID, LoadSceneMode.Additive);
            }
        }
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
        SceneManager.activeSceneChanged -= OnActiveSceneChanged;
    }

    private void InitializeSingleScene()
    {
        // Takes the last loaded scene, so an extra scene loaded first (for example during testing)
        // is ignored.
        ActiveScene = SceneManager.GetSceneAt(SceneManager.sceneCount-1); //if another scene is loaded (because unit testing, we want this one)

        SceneManager.SetActiveScene(ActiveScene);

        GameObject[] allGO = ActiveScene.GetRootGameObjects();

        for (int i = 0; i < allGO.Length; ++i)
        {
            if (allGO[i].activeSelf)
            {
                MapData tmpMapData = allGO[i].GetComponent<MapData>();
                if (tmpMapData != null)
                {
                    ActiveMapData = tmpMapData;
                    break;
                }
            }
        }

        // Debug.Break only pauses the editor, so a missing MapData still reaches Initialize below
        // and throws.
        if (ActiveMapData == null)
        {
            Debug.LogError("Every map needs a MapData object (with valid settings) in the scene hierarchy!");
            Debug.Break();
        }

        ActiveMapData.Initialize();
        SetWeatherOnActiveScene();
        SetReverbOnActiveScene();

        if (UseCharacterSelectionScreen)
        {
            // Players already placed in the scene are hidden while selection runs.
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

            if (players != null)
            {
                foreach (GameObject player in players)
                {
                    player.SetActive(false);
                }
            }

            ActivateCharacterSelectionUI();
        }
        else
        {

            CreatePlayers();
            ActiveMapData.AddItemsToStands();
            ActiveMapData.AddCageAndPrisonerToCageSpawnPoint();
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Only additive loads are handled; a single-mode load replaces every scene and is not part
        // of a mission.
        if (mode != LoadSceneMode.Additive)
            return;

        // In the single-test-scene path the loaded scene is treated as a standalone map, not as a
        // mission room.
        if (SceneToLoadTest.Length > 0)
        {
            InitializeSingleScene();
        }
        else
        {
            InitializeLoadedScene(scene, false);
        }
    }

    private void InitializeLoadedScene(Scene scene, bool alreadyLoaded)
    {
        // Loaded scenes are matched to mission rooms by load order, so scenes must finish loading
        // in the same order as _MissionRooms.
        _MissionRooms[NumSceneLoaded].SceneInstance = scene;

        GameObject[] allGO = _MissionRooms[NumSceneLoaded].SceneInstance.GetRootGameObjects();
        //Primer paso: detectar objetos que estén dentro de la escena
        for (int i = 0; i < allGO.Length; ++i)
        {
            // The first and last loaded rooms keep their root names; the rest get a two-digit
            // prefix such as "03-" so roots of different rooms stay apart.
            if (NumSceneLoaded > 0 && NumSceneLoaded < _MissionRooms.Count - 1)
            {
                // The name checks below use Contains, so the prefix leaves "_dynamic_map",
                // "_static_map" and the rest still detectable.
                allGO[i].name = NumSceneLoaded.ToString("D2") + "-" + allGO[i].name;
            }




            DoorEntity[] doors = allGO[i].GetComponentsInChildren<DoorEntity>(true);

            foreach (DoorEntity door in doors)
            {
                // Door matching is by door type only, so two doors of the same type in one scene
                // leave the last one found assigned.
                GameManager.eDoorType tmpDoorType = _RoomCatalogue[_MissionRooms[NumSceneLoaded].Room_RoomCatalogueIdx].Doors[_MissionRooms[NumSceneLoaded].DoorEnter_RoomCatalogueDoorIdx];
                if (door.DoorType == tmpDoorType)
                {
                    _MissionRooms[NumSceneLoaded].DoorEnter = door;
                }


                if (_MissionRooms[NumSceneLoaded].DoorExit1st_RoomCatalogueDoorIdx >= 0)
                {
                    tmpDoorType = _RoomCatalogue[_MissionRooms[NumSceneLoaded].Room_RoomCatalogueIdx].Doors[_MissionRooms[NumSceneLoaded].DoorExit1st_RoomCatalogueDoorIdx];
                    if (door.DoorType == tmpDoorType)
                    {
                        _MissionRooms[NumSceneLoaded].DoorExit1st = door;
                    }
                }

                if (_MissionRooms[NumSceneLoaded].DoorExit2nd_RoomCatalogueDoorIdx >= 0)
                {
                    tmpDoorType = _RoomCatalogue[_MissionRooms[NumSceneLoaded].Room_RoomCatalogueIdx].Doors[_MissionRooms[NumSceneLoaded].DoorExit2nd_RoomCatalogueDoorIdx];
                    if (door.DoorType == tmpDoorType)
                    {
                        _MissionRooms[NumSceneLoaded].DoorExit2nd = door;
                    }
                }

            }
        }

        if (NumSceneLoaded > 0)
        {
            Vector3 DoorExitPos = Vector3.zero;

            DoorEntity tmpDoor;

            // When the previous room is the one loaded just before this one, a filled second exit
            // means this room sits on the branch side, so it is entered through that room's second
            // exit door; otherwise the first exit is used.
            if (_MissionRooms[NumSceneLoaded].PreviousMissionRoom_MissionRoomIdx == NumSceneLoaded - 1) //this room is acting as a branch to the next room (not visited): this room will load the next room too in a potential branch situation
            {
                if (_MissionRooms[NumSceneLoaded - 1].NextRoom2nd_RoomCatalogueIdx >= 0)
                {
                    tmpDoor = _MissionRooms[NumSceneLoaded - 1].DoorExit2nd;
                }
                else
                {
                    tmpDoor = _MissionRooms[NumSceneLoaded - 1].DoorExit1st;
                }
            }
            else
            {
                // A room reached from an earlier, non-adjacent room always enters through that
                // room's first exit.
                tmpDoor = _MissionRooms[_MissionRooms[NumSceneLoaded].PreviousMissionRoom_MissionRoomIdx].DoorExit1st;
            }

            DoorExitPos = tmpDoor.GetCameraPosition();

            // Offsets accumulate along the room chain: this room's shift aligns its entry door's
            // camera position with the previous room's exit door, plus that previous room's own
            // shift.
            _MissionRooms[NumSceneLoaded].SceneDeltaVector = DoorExitPos - _MissionRooms[NumSceneLoaded].DoorEnter.GetCameraPosition() + _MissionRooms[_MissionRooms[NumSceneLoaded].PreviousMissionRoom_MissionRoomIdx].SceneDeltaVector;

            if (ShowMissionRoomsConnection)
            {
                for (int i = 0; i < allGO.Length; ++i)
                {
                    allGO[i].transform.position += _MissionRooms[NumSceneLoaded].SceneDeltaVector;
                }

                _MissionRooms[NumSceneLoaded].DoorEnter.gameObject.AddComponent<LineRenderer>();
                _MissionRooms[NumSceneLoaded].DoorEnter.gameObject.GetComponent<LineRenderer>().SetPosition(0, tmpDoor.transform.position);
                _MissionRooms[NumSceneLoaded].DoorEnter.gameObject.GetComponent<LineRenderer>().SetPosition(1, _MissionRooms[NumSceneLoaded].DoorEnter.transform.position);
            }

        }

        //Segundo paso: localizar el RootGameObject de mapa dinámico y de mapa estático, y deshabilitarlo
        for (int i = 0; i < allGO.Length; ++i)
        {
            if (!ShowMissionRoomsConnection)
            {
                Vector3 pos = allGO[i].transform.position;
                // Without the debug layout, each room is stacked on its own height band: room 0 at
                // y=100, room 1 at y=200, and so on.
                pos.y = (NumSceneLoaded + 1) * 100;
                allGO[i].transform.position = pos;
            }

            if (allGO[i].name.Contains("_dynamic_map"))
            {
                _MissionRooms[NumSceneLoaded].DynamicRootObject = allGO[i];
            }
            else
                if (allGO[i].name.Contains("_static_map"))
            {
                _MissionRooms[NumSceneLoaded].StaticRootObject = allGO[i];
            }
            else
                if (allGO[i].name.Contains("MapData"))
            {
                if (allGO[i].activeSelf)
                {
                    MapData tmpMapData = allGO[i].GetComponent<MapData>();
                    tmpMapData.Initialize();
                    _MissionRooms[NumSceneLoaded].MapData = tmpMapData;
                }
            }
            else
                if (allGO[i].name.Contains("_weather"))
            {
                _MissionRooms[NumSceneLoaded].WeatherRootObject = allGO[i];

                // Weather children start disabled on first load; a reinitialised scene keeps its
                // current weather state.
                if (!alreadyLoaded)
                {
                    foreach (Transform weatherTransform in allGO[i].transform)
                    {
                        weatherTransform.gameObject.SetActive(false);
                    }
                }
            }
        }

        // Must run after every per-room assignment above, because everything before it indexes the
        // room being loaded by NumSceneLoaded.
        NumSceneLoaded++;

        //ES EL PRIMER NIVEL DE LA MISION
        if (NumSceneLoaded == 1)
        {
            if (BluePrintAcquiredUI != null)
            {
                UnityEngine.Object.Destroy(BluePrintAcquiredUI);
            }
            if (DeathUI != null)
            {
                UnityEngine.Object.Destroy(DeathUI);
            }
            _MissionRoomPrevActive = -1;
            _MissionRoomActive = 0;
            _MissionRoomNextActive = -1;

            SetActiveScene_by_MissionRoomActive();

            if (!alreadyLoaded)
            {
                SetWeatherOnActiveScene();
                SetReverbOnActiveScene();

                this.RefreshCampObjects(true);

                // Delayed so the remaining room scenes can start loading before the selection UI
                // opens.
                Invoke("ActivateCharacterSelectionUI", 0.1f);
            }

        }

        // Second trigger for moving players once every room is loaded, used in mission_1 without
        // tutorial when going from room 2 to 3; without it the players' dynamic map was not
        // reloaded.
        bool forMission1 = !NeedTutorial && ActiveMissionType == eMissionType.mission_1 && _MissionRoomActive == 2 && _MissionRoomNextActive == 3;
        //cuando estén todas cargadas, meteré los players en la habitación 0
        if (_MissionRoomActive == 0 || forMission1)  //03/05/2021 he añadido la room 2-3 como gancho, porque si no, no recargaba el mapa dinámico de los players
        {
            // Players are moved only after the last room scene has finished loading.
            if (NumSceneLoaded == _MissionRooms.Count)
            {
                //Pongo a todos los players en la próxima habitación
                foreach (PlayerEntity player in ActiveMapData._Players)
                {
                    // Player and PlayerStuff are separate roots, so both must be moved or the
                    // stuff stays behind in the old scene.
                    SceneManager.MoveGameObjectToScene(player.gameObject, _MissionRooms[_MissionRoomNextActive].SceneInstance);
                    SceneManager.MoveGameObjectToScene(player.PlayerStuff.gameObject, _MissionRooms[_MissionRoomNextActive].SceneInstance);
                }

                InvokeWaitForEndOfFrame(MovePlayersToNextScene_Pt3);
            }
        }
    }

    void SetActiveScene_by_MissionRoomActive()
    {
        // Players are taken from the old MapData and re-added to the new one, so each player stays
        // registered with exactly one map.
        List<PlayerEntity> auxPlayers = new List<PlayerEntity>();
        if (ActiveMapData)
        {
            // Entities of the room being left recompute their ground position and enemies drop
            // their targets, since players are leaving.
            Entity[] entities = ActiveMapData.GetComponentsInChildren<Entity>(true);
            foreach (Entity entity in entities)
            {
                entity.ForceCalculateGroundPos = true;
                if (entity is EnemyEntity)
                {
                    (entity as EnemyEntity).ClearTargets();
                }
            }
            foreach (PlayerEntity player in ActiveMapData._Players)
            {
                auxPlayers.Add(player);
            }
            ActiveMapData._Players.Clear();
        }

        ActiveScene = _MissionRooms[_MissionRoomActive].SceneInstance;

        SceneManager.SetActiveScene(ActiveScene);

        ActiveMapData = _MissionRooms[_MissionRoomActive].MapData;

        // Entities of the new room recompute their ground position too, since rooms are offset in
        // space.
        Entity[] allActiveMapDataEntities = ActiveMapData.GetComponentsInChildren<Entity>(true);
        foreach (Entity entity in allActiveMapDataEntities)
        {
            entity.ForceCalculateGroundPos = true;
        }


        foreach (PlayerEntity player in auxPlayers)
        {
            ActiveMapData.AddPlayer(player);
            player.SetMapData(ActiveMapData);

            //Compruebo todas las entidades que cuelgan del player
            Entity[] allPlayerEntities = player.GetComponentsInChildren<Entity>(true);
            foreach (Entity entity in allPlayerEntities)
            {
                entity.SetMapData(ActiveMapData);
            }

            //Compruebo todas las entidades que cuelgan del playerstuff
            Entity[] allPlayerStuffEntities = player.PlayerStuff.GetComponentsInChildren<Entity>(true);
            foreach (Entity entity in allPlayerStuffEntities)
            {
                entity.SetMapData(ActiveMapData);
            }

        }

        ActiveMapData.AddItemsToStands();

        ActiveMapData.AddCageAndPrisonerToCageSpawnPoint();

        // Enemies are created at most once per room, so coming back to a room does not spawn its
        // pack again.
        if (!_MissionRooms[_MissionRoomActive].EnemiesCreated)
        {
            _MissionRooms[_MissionRoomActive].EnemiesCreated = true;

            if (_MissionRooms[_MissionRoomActive].EnemyPack != null)
            {
                ActiveMapData.CreateEnemiesOnSpawnPoints(_MissionRooms[_MissionRoomActive].EnemyPack);
            }
        }
    }

    private void OnSceneUnloaded(Scene scene)
    {
    }

    private void OnActiveSceneChanged(Scene previousScene, Scene newScene)
    {
    }


    void CreatePlayers()
    {
        GameObject player;
        PlayerEntity entity;
        int counter = 1;
        // Ratio of player characters (capped at 10) to controllers (capped at 4); e.g. 4
        // characters over 2 controllers gives 2, so characters 1-2 map to controller 1 and 3-4 to
        // controller 2. A zero controller count makes this infinite and every id 0.
        float mult = (float)Mathf.Min(10, _NumPlayerCharacters) / Mathf.Min(4, _NumControllers);

        GameObject[] manualPlayers = GameObject.FindGameObjectsWithTag("Player");
        if (manualPlayers != null)
        {
            foreach (GameObject mp in manualPlayers)
            {
                _PlayerProgresses[counter - 1].Initialize(counter - 1);

                entity = mp.GetComponent<PlayerEntity>();
                // The 0.9 bias rounds the fraction up to the owning controller: with mult 2,
                // counter 1 gives (int)1.4 = 1 and counter 2 gives (int)1.9 = 1.
                entity.SetPlayerControllerId((int)(0.9f + counter / mult));
                // Player ids stay in 0..3, so from the fourth character on they all share id 3.
                entity._PlayerId = Mathf.Min(4, counter) - 1;
                entity.LoadBadgeAndCell(_PlayerProgresses[counter - 1], false);

                entity.SetMapData(ActiveMapData);
                entity.Initialize();
                entity.CharacterSelectionUIAlmostDeactivated();

                ActiveMapData.AddPlayer(entity);

                entity.RefreshItemParametersOnStatusPanel();
                counter++;
            }
        }

        // Continues counting after the characters already placed in the scene, so scene players
        // plus spawned ones total Min(10, _NumPlayerCharacters).
        for (; counter < Mathf.Min(10, _NumPlayerCharacters) + 1; counter++)
        {
            // _PlayerProgresses holds four entries (filled in Start), so from the fourth character
            // on they share the last entry, like the player ids.
            _PlayerProgresses[Mathf.Min(4, counter) - 1].Initialize(Mathf.Min(4, counter) - 1);

            Vector3 entranceMissionRoomPos = GetDoorEnterPlayPos(Mathf.Min(4, counter));
            // Random.Range with ints excludes the upper bound, so only the first two playable
            // characters are ever picked here.
            player = CreateGameObject(_PlayableCharacters[UnityEngine.Random.Range(0, 2)], entranceMissionRoomPos, Quaternion.identity,
            GameManager.eParentType.nothing, ActiveMapData);

            entity = player.GetComponent<PlayerEntity>();
            entity.SetPlayerControllerId((int)(0.9f + counter / mult));
            entity._PlayerId = Mathf.Min(4, counter) - 1;
            entity.LoadBadgeAndCell(_PlayerProgresses[Mathf.Min(4, counter) - 1], false);

            entity.SetMapData(ActiveMapData);
            entity.Initialize();
            entity.CharacterSelectionUIAlmostDeactivated();

            ActiveMapData.AddPlayer(entity);

            entity.RefreshItemParametersOnStatusPanel();

            //Si el mapa ya está cargado, que empiece con una animación de entrada
            if (_MissionRoomActive >= 0)
            {
                entity.SetAnimState(CharacterEntity.eAnimState.door_enter);
            }
        }

        // All doors of the active map close once the players are created.
        foreach (DoorEntity door in GetActiveMapData()._Doors)
        {
            door.CloseTheDoor();
        }

        if (GetActiveMapData().BossUIPrefab != null)
        {
            GetActiveMapData().StartBossUIInProgress();
        }
    }

    public void AddPlayer(PlayerEntity player)
    {
        //para el DontDestroyOnLoad en PlayerEntity no me vale, me deja que hijo se trate
        player.transform.parent = null;
        player.PlayerStuff.transform.parent = null;

        ActiveMapData.AddPlayer(player);
    }
}
