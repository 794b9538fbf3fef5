/*
 * Play page: a pressed button or the cancel input starts the end animation and records the choice.
 * Continue and new game also fade the menu out. DoMenuButton then starts the single-player game
 * coroutine or returns to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlayMenu : MenuPage
{
	public enum eButtonType
	{
		invalid = 0,

		continue_button = 100,
		new_game_button = 200,
		daily_challenge_button = 300,
		weekly_challenge_button = 400,

		cancel_button = 9999
	}

	[System.Serializable]
	public class ButtonTypeProperty
	{
		public eButtonType		Type;
		public ButtonExt		Button;
	}
	
	public ButtonTypeProperty[]	_Buttons;



	private eButtonType			ButtonPressed = eButtonType.invalid;



	protected override void Start()
	{
		base.Start();

		for (int i = 0; i < _Buttons.Length; ++i)
		{
			// Local copy so each listener keeps its own button type rather than the final loop
			// index.
			eButtonType type = _Buttons[i].Type;
			
			_Buttons[i].Button.onClick.AddListener( delegate ()
			{
				this.OnClickButton( type );
			});
		}
	}

	void Update()
	{
		if (EventsEnabled == false)
			return;

		if (IsCancelPressed() == true)
		{
			OnClickButton( eButtonType.cancel_button );
		}
	}



	public void OnClickButton(eButtonType buttonType)
	{
		if (EventsEnabled == false)
			return;

		StartEndAnim();

		ButtonPressed = buttonType;

		switch (buttonType)
		{
		case eButtonType.continue_button:
		case eButtonType.new_game_button:
			MenuManager._Instance.FadeOut();
			break;
		}
	}

	public override void DoMenuButton()
	{
		switch (ButtonPressed)
		{
		case eButtonType.continue_button:
		case eButtonType.new_game_button:
			// Continue and new game both start the same coroutine with a 0.5 / 3 second argument
			// (about 0.167).
			StartCoroutine(  MenuManager._Instance.DoSinglePlayerGame(0.5f / 3.0f) );
			break;

		// The daily and weekly challenges only lead back to the main menu.
		case eButtonType.daily_challenge_button:
			MenuManager._Instance.ShowMenu( MenuManager.eMenuType.main_menu );
			break;
		case eButtonType.weekly_challenge_button:
			MenuManager._Instance.ShowMenu( MenuManager.eMenuType.main_menu );
			break;

		case eButtonType.cancel_button:
			MenuManager._Instance.ShowMenu( MenuManager.eMenuType.main_menu );
			break;
		}
	}
}
