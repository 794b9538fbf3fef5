/*
 * Closes the credits page on a submit or cancel press by playing its end animation. Once that
 * animation ends, DoMenuButton returns to the main menu.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

public class CreditsMenu : MenuPage
{
	protected override void Start()
	{
		base.Start();
	}

	private void Update()
	{
		if (!base.EventsEnabled)
		{
			return;
		}
		if (base.IsSubmitPressed() || base.IsCancelPressed())
		{
			base.StartEndAnim();
		}
	}

	public override void DoMenuButton()
	{
		MenuManager._Instance.ShowMenu(MenuManager.eMenuType.main_menu);
	}
}
