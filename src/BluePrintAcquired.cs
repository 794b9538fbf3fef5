/*
 * Shows a full-screen card announcing one collected blueprint. Awake finds the canvas, title, name
 * and icon among its own children by object name, including inactive ones, and Start points the
 * canvas at the game camera and fills in the text and sprite. Each instance reads the blueprint at
 * GameManager's shared UI index and then advances that index, so instances created one after
 * another walk the collected list in order.
 */
using UnityEngine;
using UnityEngine.UI;

public class BluePrintAcquired : MonoBehaviour {
	
	GameObject _UIGfx;
	GameObject ItemCanvasObject;
	Text ItemTitle;
	Text ItemName;
	Image ItemIcon;
	
	// unity messages
	void Awake() {
		// Passing true includes inactive children, so the lookup still works while the canvas is
		// hidden.
		Transform[] tTransforms = GetComponentsInChildren<Transform>(true);
		foreach ( Transform item in tTransforms ) {
			if ( item.gameObject.name == "full_screen_canvas" )
				_UIGfx = item.gameObject;

			if ( item.gameObject.name == "item_title" )
				ItemTitle = item.gameObject.GetComponent<Text>();
			if ( item.gameObject.name == "item_name" )
				ItemName = item.gameObject.GetComponent<Text>();
			if ( item.gameObject.name == "item_icon" )
				ItemIcon = item.gameObject.GetComponent<Image>();
		}
	}

	void Start() {
		
		// set canvas' rendering camera
		_UIGfx.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		_UIGfx.GetComponent<Canvas>().worldCamera = GameManager._Instance._CameraScript.GetComponent<Camera>();
      	_UIGfx.GetComponent<Canvas>().sortingLayerName = "UI";
      	_UIGfx.GetComponent<Canvas>().sortingOrder = 60;

		ItemTitle.text = LocalizationManager._Instance.GetLocalizedText ( "blueprint_acquired" );
		ItemName.text = GameManager._Instance.GetBluePrintItemName ( GameManager._Instance.SinceMissionStart_BluePrintsCollected[GameManager._Instance.SinceMissionStart_BluePrintsCollected_UI_Idx].Category, GameManager._Instance.SinceMissionStart_BluePrintsCollected[GameManager._Instance.SinceMissionStart_BluePrintsCollected_UI_Idx].Type );
		ItemIcon.sprite = GameManager._Instance.GetBluePrintItemSprite ( GameManager._Instance.SinceMissionStart_BluePrintsCollected[GameManager._Instance.SinceMissionStart_BluePrintsCollected_UI_Idx].Category, GameManager._Instance.SinceMissionStart_BluePrintsCollected[GameManager._Instance.SinceMissionStart_BluePrintsCollected_UI_Idx].Type );
		
		// The index must be below the list's count when Start runs, since it is used unchecked
		// above; advancing it makes the next instance show the next blueprint.
		GameManager._Instance.SinceMissionStart_BluePrintsCollected_UI_Idx++;
	}
}
