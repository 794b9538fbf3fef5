/*
 * Builds an end-of-mission summary screen from the stats GameManager kept since the mission began.
 * Awake finds the named child objects and creates the icon lists. Start then fills in the play
 * time and energy-cell count, makes one hidden icon per collected blueprint and per dead enemy,
 * and lays each set out in a centred row. The show methods later reveal the icons one at a time on
 * a timer, using a shared index per list. OnDeathUIEnd passes control back to GameManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeathUI : MonoBehaviour {
	private GameObject _UIGfx;
		
	private UnityEngine.UI.Text Playtime;
	private UnityEngine.UI.Text EnergyCells;

	public GameObject BluePrintIconUIPrefab;
	private GameObject BluePrintIconsParent;
	/// <summary>
	/// Holds icons in collection order; BluePrintIconsIdx is the next one to reveal.
	/// </summary>
	List<GameObject> BluePrintIcons;
	int BluePrintIconsIdx;

	public GameObject EnemyIconUIPrefab;
	private GameObject EnemyIconsParent;
	List<GameObject> EnemyIcons;
	int EnemyIconsIdx;

	// Use this for initialization
	void Awake() {
		// Passing true also finds inactive children. If two children share a name, the last one
		// found wins.
		Transform[] allChildren = this.transform.GetComponentsInChildren<Transform> (true);
		foreach (Transform child in allChildren) {
			if ( child.gameObject.name == "canvas" ){
				_UIGfx = child.gameObject;
			}
			if ( child.gameObject.name == "playtime_time" ){
				Playtime = child.gameObject.GetComponent<UnityEngine.UI.Text> ();
			}
			if ( child.gameObject.name == "samples_number" ){
				EnergyCells = child.gameObject.GetComponent<UnityEngine.UI.Text> ();
			} 
			if ( child.gameObject.name == "blueprints" ){
				BluePrintIconsParent = child.gameObject;
			}
			if ( child.gameObject.name == "enemies" ){
				EnemyIconsParent = child.gameObject;
			}
		}

		// The lists are made here so they exist before Start fills them.
		BluePrintIcons = new List<GameObject> ();
		EnemyIcons = new List<GameObject> ();
	}

	void Start(){
		// Renders the canvas through the game camera, on the "UI" sorting layer at order 99.
		_UIGfx.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceCamera;
		_UIGfx.GetComponent<Canvas> ().worldCamera = GameManager._Instance._CameraScript.GetComponent<Camera> ();
		_UIGfx.GetComponent<Canvas> ().sortingLayerName = "UI";
		_UIGfx.GetComponent<Canvas> ().sortingOrder = 99;

		// The cast drops fractional seconds. For example, 3725 seconds splits into 1 hour, 125
		// left, then 2 minutes, 5 left, giving "01:02:05".
		int s_diff = (int)( Time.realtimeSinceStartup - GameManager._Instance.SinceMissionStart_RealTime ) ;

		int hours = s_diff / (60 * 60 );
		s_diff -= ( hours  * 60 * 60) ;
		int minutes = s_diff / ( 60 );
		s_diff -= ( minutes * 60 );
		int s = s_diff;
		Playtime.text = hours.ToString("D2") + ":" + minutes.ToString ("D2") + ":" +  s.ToString("D2") ;
		EnergyCells.text = GameManager._Instance.SinceMissionStart_EnergyCellsPerPlayer.ToString ();

		for ( int i = 0; i < GameManager._Instance.SinceMissionStart_BluePrintsCollected.Count; ++i ) {
			Sprite blueprint_sprite = GameManager._Instance.GetBluePrintItemSprite(
				GameManager._Instance.SinceMissionStart_BluePrintsCollected[i].Category,
				GameManager._Instance.SinceMissionStart_BluePrintsCollected[i].Type
			);

			GameObject new_bp = Instantiate(BluePrintIconUIPrefab, Vector3.zero, Quaternion.identity);
			new_bp.GetComponent<UnityEngine.UI.Image> ().sprite = blueprint_sprite;
			new_bp.transform.SetParent(BluePrintIconsParent.transform);
			// Icons start hidden; ShowNextBluePrintIcon turns them on later.
			new_bp.SetActive (false);
			BluePrintIcons.Add (new_bp);

		}

		float totalWidth = 0.0f;
		float vertical_offset = 135.0f;
		for ( int i = 0; i < BluePrintIcons.Count; ++i ) {
			totalWidth += BluePrintIcons[i].GetComponent<UnityEngine.UI.Image> ().sprite.rect.width;
		}

		float scale = 1.0f;
		// If the row is wider than 1600 units it is shrunk to fit. A total of 2000 gives a scale
		// of 0.8.
		if ( totalWidth > 1600 ) {
			scale = 1600 / totalWidth;
		}

		// Centres the row on zero. With widths 100 and 200 the start is -150 + 50 = -100, and the
		// next centre is -100 + 50 + 100 = 50.
		float start_pos = -0.5f * totalWidth * scale;
		if ( BluePrintIcons.Count > 0 ) {
			start_pos += 0.5f * BluePrintIcons[0].GetComponent<UnityEngine.UI.Image> ().sprite.rect.width * scale;
		}

		float current_pos = start_pos;

		for ( int i = 0; i < BluePrintIcons.Count; ++i ) {
			RectTransform rectTransform = BluePrintIcons [i].GetComponent<RectTransform> ();

			rectTransform.localScale = new Vector3 (1.7f, 1.7f, 1.7f);
			rectTransform.localRotation = Quaternion.identity;

			// The spacing uses the scaled sprite widths, but every icon gets a fixed local scale
			// of 1.7.
			if ( i == 0 ) {
				rectTransform.localPosition = new Vector3(current_pos, -vertical_offset, 0);
			} else {
				Sprite prev = BluePrintIcons [i - 1].GetComponent<UnityEngine.UI.Image> ().sprite;
				Sprite cur = BluePrintIcons [i].GetComponent<UnityEngine.UI.Image> ().sprite;

				current_pos +=  0.5f * prev.rect.width * scale +
					0.5f * cur.rect.width * scale;
				rectTransform.localPosition = new Vector3(current_pos, -vertical_offset, 0);
			}
		}


		for ( int i = 0; i < GameManager._Instance.SinceMissionStart_EnemiesDied.Count; ++i ) {
			Sprite enemy_sprite = GameManager._Instance.GetEnemyItemSprite(
				GameManager._Instance.SinceMissionStart_EnemiesDied[i]
			);

			GameObject new_enemy = Instantiate(EnemyIconUIPrefab, Vector3.zero, Quaternion.identity);
			new_enemy.GetComponent<UnityEngine.UI.Image> ().sprite = enemy_sprite;
			new_enemy.transform.SetParent(EnemyIconsParent.transform);
			new_enemy.SetActive (false);
			EnemyIcons.Add (new_enemy);

		}

		float totalWidthEnemy = 0.0f;
		float vertical_offset_enemy = 220.0f;
		for ( int i = 0; i < EnemyIcons.Count; ++i ) {
			Rect sprite_rect = EnemyIcons [i].GetComponent<UnityEngine.UI.Image> ().sprite.rect;
			totalWidthEnemy += sprite_rect.width;

			// Pushes the row further down when a sprite is tall. A height of 200 exceeds 140, so
			// the offset becomes 280.
			if ( sprite_rect.height > vertical_offset_enemy - 80 ) {
				vertical_offset_enemy = sprite_rect.height + 80;
			}
		}

		float enemy_scale = 1.0f;
		if ( totalWidthEnemy > 1600 ) {
			enemy_scale = 1600 / totalWidthEnemy;
		}

		float start_pos_enemy = -0.5f * totalWidthEnemy * enemy_scale;
		if ( EnemyIcons.Count > 0 ) {
			start_pos_enemy += 0.5f * EnemyIcons[0].GetComponent<UnityEngine.UI.Image> ().sprite.rect.width * enemy_scale;
		}

		float current_pos_enemy = start_pos_enemy;

		for ( int i = 0; i < EnemyIcons.Count; ++i ) {
			RectTransform rectTransform = EnemyIcons [i].GetComponent<RectTransform> ();

			rectTransform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			rectTransform.localRotation = Quaternion.identity;

			Sprite cur = EnemyIcons [i].GetComponent<UnityEngine.UI.Image> ().sprite;

			// Sizes each enemy icon's rect to its sprite's own pixel size.
			rectTransform.SetSizeWithCurrentAnchors ( RectTransform.Axis.Horizontal, cur.rect.width );
			rectTransform.SetSizeWithCurrentAnchors ( RectTransform.Axis.Vertical, cur.rect.height );

			if ( i == 0 ) {
				rectTransform.localPosition = new Vector3(current_pos_enemy, -vertical_offset_enemy, 0);
			} else {
				Sprite prev = EnemyIcons [i - 1].GetComponent<UnityEngine.UI.Image> ().sprite;


				current_pos_enemy +=  0.5f * prev.rect.width * enemy_scale +
					0.5f * cur.rect.width * enemy_scale;
				rectTransform.localPosition = new Vector3(current_pos_enemy, -vertical_offset_enemy, 0);
			}
		}


	}
	
	void OnShowBluePrintIcons(){
		// Spreads the reveals so the whole row shows within 3 seconds, at most 0.5 s apart. Four
		// icons are revealed at 0, 0.5, 1 and 1.5 s. With no icons the loop schedules nothing.
		float time = Mathf.Min (0.5f, 3.0f / BluePrintIcons.Count);

		for (int i = 0; i < BluePrintIcons.Count; ++i) {
			Invoke ("ShowNextBluePrintIcon", i * time );
		}
	}
	/// <summary>
	/// Each call reveals the icon at the shared index, so the icons appear in list order whichever
	/// invoke fires. It restarts the icon's child particle system from a cleared state.
	/// </summary>
	void ShowNextBluePrintIcon(){
		BluePrintIcons [BluePrintIconsIdx].SetActive (true);
		var ps = BluePrintIcons[BluePrintIconsIdx].GetComponentInChildren<ParticleSystem>();
		ps.Stop (); 
		ps.Clear(); 
		ps.Play();
		BluePrintIconsIdx += 1;
	}

	void OnShowEnemyIcons(){
		// Uses the same 3-second spread, capped at 0.3 s per icon. Ten icons are therefore 0.3 s
		// apart.
		float time = Mathf.Min (0.3f, 3.0f / EnemyIcons.Count );

		for (int i = 0; i < EnemyIcons.Count; ++i) {
			Invoke ("ShowNextEnemyIcon", i * time );
		}

	}
	void ShowNextEnemyIcon(){
		EnemyIcons [EnemyIconsIdx].SetActive (true);
		var ps = EnemyIcons[EnemyIconsIdx].GetComponentInChildren<ParticleSystem>();
		ps.Stop (); 
		ps.Clear(); 
		ps.Play();
		EnemyIconsIdx += 1;
	}

	void OnDeathUIEnd(){
		// Asks GameManager to run DeathUIEnd after 0.1 s instead of calling it directly.
		GameManager._Instance.Invoke ("DeathUIEnd", 0.1f);
	}


}
