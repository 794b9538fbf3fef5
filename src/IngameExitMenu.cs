/*
 * Runs the in-game quit prompt through IngameMenuManager. OnClickButton records the choice and
 * fades out on yes, and DoMenuButton acts on that choice after the end animation. On yes the page
 * hides itself and unpauses before GameManager exits to the menu. No and cancel return to the
 * in-game main menu.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class IngameExitMenu : MenuPage
{
	protected override void Start()
	{
		base.Start();
		for (int i = 0; i < this._Buttons.Length; i++)
		{
			// This is a per-pass copy, so each listener reports its own button type.
			IngameExitMenu.eButtonType localType = this._Buttons[i].Type;
			this._Buttons[i].Button.onClick.AddListener(delegate()
			{
				this.OnClickButton(localType);
			});
		}
	}

	private void Update()
	{
		if (!base.EventsEnabled)
		{
			return;
		}
		if (base.IsCancelPressed())
		{
			this.OnClickButton(IngameExitMenu.eButtonType.cancel_button);
		}
	}

	public void OnClickButton(IngameExitMenu.eButtonType buttonType)
	{
		if (!base.EventsEnabled)
		{
			return;
		}
		base.StartEndAnim();
		this.ButtonPressed = buttonType;
		if (buttonType == IngameExitMenu.eButtonType.yes_button)
		{
			IngameMenuManager._Instance.FadeOut();
		}
	}

	public override void DoMenuButton()
	{
		switch (this.ButtonPressed)
		{
		case IngameExitMenu.eButtonType.yes_button:
			// Hiding the page and unpausing come before ExitToMenu, so the pause is already lifted
			// when the game is left.
			base.Activate(false);
			IngameMenuManager._Instance.SetPause(false);
			GameManager._Instance.ExitToMenu();
			return;
		case IngameExitMenu.eButtonType.no_button:
			IngameMenuManager._Instance.ShowMenu(IngameMenuManager.eMenuType.main_menu);
			return;
		case IngameExitMenu.eButtonType.cancel_button:
			IngameMenuManager._Instance.ShowMenu(IngameMenuManager.eMenuType.main_menu);
			return;
		default:
			return;
		}
	}

	public IngameExitMenu.ButtonTypeProperty[] _Buttons;

	private IngameExitMenu.eButtonType ButtonPressed;

	public enum eButtonType
	{
		invalid,
		yes_button = 100,
		no_button = 200,
		cancel_button = 9999
	}

	[Serializable]
	public class ButtonTypeProperty
	{
		public IngameExitMenu.eButtonType Type;

		public ButtonExt Button;
	}
}
