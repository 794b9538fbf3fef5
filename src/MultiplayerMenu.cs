/*
 * Runs the multiplayer page. Configured buttons and cancel presses feed OnClickButton, which
 * records the choice, starts the end animation and fades out only for local co-op. After the
 * animation, DoMenuButton starts the local co-op coroutine for that choice. Every other listed
 * choice returns to the main menu.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class MultiplayerMenu : MenuPage
{
	protected override void Start()
	{
		base.Start();
		for (int i = 0; i < this._Buttons.Length; i++)
		{
			// A fresh local is made on each pass, so each listener passes its own type instead of
			// the loop's last one.
			MultiplayerMenu.eButtonType localType = this._Buttons[i].Type;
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
			this.OnClickButton(MultiplayerMenu.eButtonType.cancel_button);
		}
	}

	public void OnClickButton(MultiplayerMenu.eButtonType buttonType)
	{
		if (!base.EventsEnabled)
		{
			return;
		}
		base.StartEndAnim();
		this.ButtonPressed = buttonType;
		if (buttonType == MultiplayerMenu.eButtonType.local_coop_button)
		{
			MenuManager._Instance.FadeOut();
		}
	}

	public override void DoMenuButton()
	{
		switch (this.ButtonPressed)
		{
		case MultiplayerMenu.eButtonType.local_coop_button:
			// The coroutine runs on this page's MonoBehaviour, so deactivating this object would
			// stop it.
			base.StartCoroutine(MenuManager._Instance.DoMultiPlayerLocalCoopGame(0.16666667f));
			return;
		case MultiplayerMenu.eButtonType.local_arena_button:
			MenuManager._Instance.ShowMenu(MenuManager.eMenuType.main_menu);
			return;
		case MultiplayerMenu.eButtonType.online_coop_button:
			MenuManager._Instance.ShowMenu(MenuManager.eMenuType.main_menu);
			return;
		case MultiplayerMenu.eButtonType.online_arena_button:
			MenuManager._Instance.ShowMenu(MenuManager.eMenuType.main_menu);
			return;
		case MultiplayerMenu.eButtonType.cancel_button:
			MenuManager._Instance.ShowMenu(MenuManager.eMenuType.main_menu);
			return;
		// Invalid, the unset value, falls here and does nothing.
		default:
			return;
		}
	}

	public MultiplayerMenu.ButtonTypeProperty[] _Buttons;

	private MultiplayerMenu.eButtonType ButtonPressed;

	public enum eButtonType
	{
		invalid,
		local_coop_button = 100,
		local_arena_button = 200,
		online_coop_button = 300,
		online_arena_button = 400,
		cancel_button = 9999
	}

	[Serializable]
	public class ButtonTypeProperty
	{
		public MultiplayerMenu.eButtonType Type;

		public ButtonExt Button;
	}
}
