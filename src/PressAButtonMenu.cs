/*
 * Title prompt page: submit input starts the end animation and, after a delay of 0.5 / 3 seconds,
 * shows the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PressAButtonMenu : MenuPage
{
	protected override void Start()
	{
		base.Start();
	}

	void Update()
	{
		if (EventsEnabled == false)
			return;

		if (IsSubmitPressed() == true)
		{
			StartEndAnim();
			
			StartCoroutine(  ShowMainMenu( 0.5f / 3.0f ) );
		}
	}

	public IEnumerator ShowMainMenu(float delayTime)
	{
		yield return new WaitForSeconds( delayTime );
		
		MenuManager._Instance.ShowMenu( MenuManager.eMenuType.main_menu );
	}
}
