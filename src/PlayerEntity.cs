using UnityEngine;
using System.Collections.Generic;

#if UNITY_WEBGL || UNITY_IOS || UNITY_ANDROID
#else
using Rewired;
#endif

public partial class PlayerEntity : CharacterEntity
{
	[HideInInspector] public GameObject PlayerStuff;

	public PlayerBaseStatistics _PlayerBaseStatistics;

	private ItemEntity.PrimaryStatisticsModifierWithValue[] PrimaryStatisticsModifiers;

	[Space(10f)] public Vector3 PlayerPointerDelta = new Vector3(0, 2.2f, 0);
	[HideInInspector] public PlayerPanel PlayerTopPanel;
	protected PlayerPanel PlayerSpellPanel;
	private bool PlayerSpellPanelShouldBeVisible = false;

	private float SpellBoostTimer = 0;

	private GameObject SpellObjectPrefab_drone_attack = null;
	private bool SpellFacingRight_drone_attack = false;
	private GameObject SpellObjectPrefab_eagle_attack = null;
	private bool SpellFacingRight_eagle_attack = false;
	private GameObject SpellObjectPrefab_meteor_shower = null;
	private bool SpellFacingRight_meteor_shower = false;
	private GameObject SpellObjectPrefab_electric_orb_attack = null;
	private bool SpellFacingRight_electric_orb_attack = false;

	private GameObject SpellObjectPrefab_skeleton = null;

	private Vector3 SpellPosition = Vector3.zero;
	private Vector3 SpellPosition_drone_attack = Vector3.zero;
	private Vector3 SpellPosition_eagle_attack = Vector3.zero;
	private Vector3 SpellPosition_meteor_shower = Vector3.zero;
	private Vector3 SpellPosition_electric_orb_attack = Vector3.zero;
	private Quaternion SpellRotation_electric_orb_attack = Quaternion.identity;
	private Vector3 SpellPosition_skeleton = Vector3.zero;

	private GameObject InventoryItemObjectPrefab_meteor_shower = null;
	private bool InventoryItemFacingRight_meteor_shower = false;
	private Vector3 InventoryItemPosition_meteor_shower = Vector3.zero;

	private GameObject InventoryItemObjectPrefab_shockwave_medal = null;
	private bool InventoryItemFacingRight_shockwave_medal = false;
	private Vector3 InventoryItemPosition_shockwave_medal = Vector3.zero;
	private Quaternion InventoryItemRotation_shockwave_medal = Quaternion.identity;

	private GameObject InventoryItemObjectPrefab_skull = null;

	[HideInInspector] public PlayerStatusPanel StatusPanel;
	private bool StatusPanelVisible = false;

	[HideInInspector] public PlayerPointer PlayerPointer;
	[HideInInspector] public PlayerPointer PlayerPointerMulti;
	[HideInInspector] public SpeechBubble SpeechBubble;
	private Vector3 PlayerPointerDeltaFacingLeft;
	
	private int _PlayerControllerId = -1;
	[HideInInspector] public int _PlayerId = -1;
	public ePlayerStringID _PlayerStringID;
	[HideInInspector] public string PlayerName;

	private PlayerInputRewired _PlayerInput;
	private PlayerInputRewired _PlayerInputCache;

	protected EnemyEntity ExecutableEntityNearby;
	protected EnemyEntity ExecutableEntity;
	
	protected DamageableEntity CuttedHalfExecutableEntity;
	private EnemyEntity.eEnemyCategory CuttedHalfExecutableEntity_EnemyCategory;
	private GameManager.eEnemyType CuttedHalfExecutableEntity_EnemyType;

	private Vector3 ExecutionPos;
	
	protected NPCEntity NPCEntityNearby;

	protected ItemEntity WeaponItemEntityNearby;
	protected ItemEntity InventoryItemEntityNearby;
	protected ItemEntity AutoPickItemEntityNearby;

	private ItemEntity InventoryNotBuyableOrPickableEntityNearby;

	[HideInInspector] public EnemyEntity SpecialAttackerEnemy;
	private List<Entity> SpecialAttackButtonUIs;
	private int SpecialAttackButtonIdx = 0;
	protected ButtonBar SpecialAttackButtonBar;
	
	public float SpecialAttackEnemyDeltaX_S1 = 0.1f;
	public float SpecialAttackEnemyDeltaX_S2 = 0;

	[HideInInspector] public bool CPRNeeded = false;
	private PlayerEntity CPRNeededEntityNearby;

	private PlayerEntity CPRInProgressEntity;
	[HideInInspector] public bool CPRInProgress = false;
	private int CPRInProgressPhase = 0;
	private float CPRInProgressActivateTimer = 0;

	private Entity CPRSignUI;
	public float CPRSignUIDeltaY = 0;
	private Vector3 CPRSignUIDelta;

	private Vector3 CPRButtonUIDelta;
	private Vector3 CPRButtonUIDeltaFacingLeft;
	[HideInInspector] public List<Entity> CPRButtonUIs;
	[HideInInspector] public int CPRButtonIdx;
	protected ButtonBar CPRButtonBar;

	[HideInInspector] public List<Entity> CPRReadyButtonUIs;
	[HideInInspector] public int CPRReadyButtonIdx;

	private Entity CounterAttackButtonUI;
	[HideInInspector] public float CounterAttackButtonStartTime = 0;

	public float _LightAttackDamageRangeC1 = 1;
	public float _LightAttackDamageRangeC2 = 1;
	public float _LightAttackDamageRangeC3 = 1;
	public float _LightAttackDamageRangeC4 = 1;

	public float _HeavyAttackDamageRangeC1 = 1;
	public float _HeavyAttackDamageRangeC2 = 1;

	public float _LightAirAttackDamageRangeC1 = 1;
	public float _LightAirAttackDamageRangeC2 = 1;
	public float _LightAirAttackDamageRangeC3 = 1;

	public float _HeavyAirAttackDamageRange = 1;

	public float _PushAttackDamageRange = 1;
	public float _YXAttackDamageRange = 1;
	public float _RunAttackDamageRange = 1;

	private Color _PlayerColor;

	private bool BlockPhase_CounterAttackReady = false;
	
	protected ButtonBar NPCTalkButtonBar;
	protected Entity NPCTalkButtonUI;
	
	protected ButtonBar InventoryPickUpOrBuyButtonBar;
	protected Entity InventoryPickUpButtonUI;
	protected Entity InventoryNotPickableSignUI;
	protected Entity InventoryBuyButtonUI;
	protected Entity InventoryNotBuyableSignUI;

	protected Entity WeaponPickUpButtonUI;

	protected Entity ExecutionButtonUI;

	protected ItemBottomPanel InventoryPickUpBottomPanel;
	private ItemEntity.eItemType InventoryPickUpBottomPanelItemType = ItemEntity.eItemType.invalid;

	private List<ItemEntity> _InventoryItemsUsable;
	private List<ItemEntity> _InventoryItemsPassive;
	private List<ItemEntity> _InventoryItemsPendant;
	private List<ItemEntity> _InventoryItemsPet;
	private List<ItemEntity> _InventoryItemsBlueprint;
	private List<ItemEntity> _InventoryItemsSpell;

	private int _InventoryItemsUsableIdx = -1;
	private int _InventoryItemsPassiveIdx = -1;
	private int _InventoryItemsPendantIdx = -1;
	private int _InventoryItemsPetIdx = -1;
	private int _InventoryItemsBlueprintIdx = -1;
	private int _InventoryItemsSpellIdx = -1;
	
	[HideInInspector] private List<ItemUIProperty> _InventoryItemsUsableUI;
	private List<ItemUIProperty> _InventoryItemsPassiveUI;
	private List<ItemUIProperty> _InventoryItemsPetUI;
	private List<ItemUIProperty> _InventoryItemsPendantUI;
	private List<ItemUIProperty> _InventoryItemsBlueprintUI;
	private List<ItemUIProperty> _InventoryItemsSpellUI;
	
	private int _InventoryItemsUsableUIIdx = -1;
	private int _InventoryItemsPassiveUIIdx = -1;
	private int _InventoryItemsPetUIIdx = -1;
	private int _InventoryItemsPendantUIIdx = -1;
	private int _InventoryItemsBlueprintUIIdx = -1;
	private int _InventoryItemsSpellUIIdx = -1;
	
	private bool InventorySliding;
	
	private bool InventoryItemPickUpOrBuyButtonReleased = true;
	private bool NPCTalkButtonReleased = true;

	private ItemEntity _InventoryItemDefaultPlayerItem;
	private ItemEntity _InventoryItemDefaultCloth;
	public float _BadgeMoney = 0;
	public float _EnergyCell = 0;

	[HideInInspector] public int NumVariablePassiveItem_monster_eye = 0;
	[HideInInspector] public int NumVariablePassiveItem_cursed_ring = 0;
	
	[HideInInspector] public string[] StatisticsID = new string[16];
	[HideInInspector] public string[] StatisticsValue = new string[16];
	[HideInInspector] public Color[] StatisticsColor = new Color[16];
	
	[HideInInspector] public List<eTrait> Traits;
	private eTrait TraitOriginal;
	private float TraitTimer_eTrait_small_belly = 0;
	private float LastTime_eTrait_natural_healer = 0;
	private float LastTime_ePassiveType_blood_bag = 0;
	private int AutoComboAttack_eTrait_involuntary_muscles = 1;

	private List<int> DefaultSpellIndices;

	private float LastPushTime = 0;
	private int NumPushInRow = 0;

	[HideInInspector] public int RandomHeadIdx = -1; 
	[HideInInspector] public int RandomDefaultClothIdx = -1; 
	[HideInInspector] public int RandomDefaultPlayerItemIdx = -1; 
	[HideInInspector] public int RandomTraitIdx = -1;

	protected int NumVariablePassive_devils_agreement = 0;
	
	protected int NumVariableAbility_guardian_angel = 0;
	[HideInInspector] public int NumVariableAbility_ability_present_of_the_chief = 0;
	
	private int DefaultPlayerItemIdx = -1; 
	private int DefaultClothIdx = -1; 
	private int HeadOriginalSpritesIdx = -1;

	// Random heads come from the first 12 sets of _HeadSprites; the buff heads follow them.
	public enum eCharacterHeadIndices
	{
		uglyface = 12,
		shithead = 13
	}

	public GameObject DefaultActiveItemPrefab;

	private float LieAndStandUpAutomaticallyEndTime = Mathf.Infinity;

	private bool SpellCreatedEarly = false;
	
	private bool SpellCreated = false;
	
	protected override void Awake()
	{
		base.Awake();

		gameObject.layer = LayerMask.NameToLayer("Player");

		_UnarmedBaseDamage = 10;
		_MaxHP_Original = _MaxHP;
		_UnarmedBaseDamage_Original = _UnarmedBaseDamage;
		_CriticalDamagePercent_Original = _CriticalDamagePercent;
		_SpellRechargeSpeed_Original = _SpellRechargeSpeed;
		_Luck_Original = _Luck;
	}
}
