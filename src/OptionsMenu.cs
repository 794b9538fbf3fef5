/*
 * Options hub page that sends each button choice to a sub-menu. Clicks from the serialized button
 * list and the cancel input both go through OnClickButton, which starts the page's end animation
 * and records the choice. DoMenuButton later reads that recorded choice and asks whichever menu
 * manager is present to show the matching page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class OptionsMenu : MenuPage
{
	public enum eButtonType
	{
		invalid = 0,

		gameplay_button = 100,
		controls_button = 200,
		video_button = 300,
		audio_button = 400,

		cancel_button = 9999
	}

	[System.Serializable]
	public class ButtonTypeProperty
	{
		public eButtonType		Type;
		public ButtonExt		Button;
	}
	
	public ButtonTypeProperty[]	_Buttons;



	/// <summary>
	/// Last choice made. It stays invalid until a button or cancel is pressed, and DoMenuButton has
	/// no case for invalid.
	/// </summary>
	private eButtonType			ButtonPressed = eButtonType.invalid;



	protected override void Start()
	{
		base.Start();

		for (int i = 0; i < _Buttons.Length; ++i)
		{
			// Copied into a local so each listener captures its own type; capturing i would make
			// every listener read the index left after the loop ends.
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



	/// <summary>
	/// Ignored while EventsEnabled is false; otherwise starts the end animation and remembers which
	/// button to act on.
	/// </summary>
	public void OnClickButton(eButtonType buttonType)
	{
		if (EventsEnabled == false)
			return;

		StartEndAnim();

		ButtonPressed = buttonType;
	}

	public override void DoMenuButton()
	{
		// Which manager is used depends only on whether MenuManager._Instance is set; with either
		// one, cancel leads to that manager's main_menu page.
		if (MenuManager._Instance != null)
		{
			// main menu

			switch (ButtonPressed)
			{
			case eButtonType.gameplay_button:
				MenuManager._Instance.ShowMenu( MenuManager.eMenuType.gameplay_menu );
				break;
			case eButtonType.controls_button:
				MenuManager._Instance.ShowMenu( MenuManager.eMenuType.controls_menu );
				break;
			case eButtonType.video_button:
				MenuManager._Instance.ShowMenu( MenuManager.eMenuType.video_menu );
				break;
			case eButtonType.audio_button:
				MenuManager._Instance.ShowMenu( MenuManager.eMenuType.audio_menu );
				break;
			case eButtonType.cancel_button:
				MenuManager._Instance.ShowMenu( MenuManager.eMenuType.main_menu );
				break;
			}
		}
		else
		{
			// pause screen

			switch (ButtonPressed)
			{
			case eButtonType.gameplay_button:
				IngameMenuManager._Instance.ShowMenu( IngameMenuManager.eMenuType.gameplay_menu );
				break;
			case eButtonType.controls_button:
				IngameMenuManager._Instance.ShowMenu( IngameMenuManager.eMenuType.controls_menu );
				break;
			case eButtonType.video_button:
				IngameMenuManager._Instance.ShowMenu( IngameMenuManager.eMenuType.video_menu );
				break;
			case eButtonType.audio_button:
				IngameMenuManager._Instance.ShowMenu( IngameMenuManager.eMenuType.audio_menu );
				break;
			case eButtonType.cancel_button:
				IngameMenuManager._Instance.ShowMenu( IngameMenuManager.eMenuType.main_menu );
				break;
			}
		}
	}
}
