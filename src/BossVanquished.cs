/*
 * Finds a child named full_screen_canvas, renders its Canvas through the game camera on the UI
 * sorting layer at order 70, and destroys the whole object eight seconds after Start.
 */
using UnityEngine;

public class BossVanquished : MonoBehaviour{

GameObject _UIGfx;









private void Awake(){

// The true argument includes inactive children. If several match, the last one found is kept.
Transform [] all_kids = transform.GetComponentsInChildren<Transform>(true); 
foreach( Transform g in all_kids){

	if(g.gameObject.name == "full_screen_canvas"){
	
	    _UIGfx = g.gameObject;
	 }
}
}


// Use this for initialization
void Start () {

	//set the ui canvas properly
 
  _UIGfx.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera; 
 _UIGfx.GetComponent<Canvas>().worldCamera = GameManager._Instance._CameraScript.GetComponent<Camera>();
 _UIGfx.GetComponent<Canvas>().sortingLayerName = "UI";
 _UIGfx.GetComponent<Canvas>().sortingOrder = 70;
 
   Destroy(this.gameObject, 8f);
}


}
