/*
 * Shows localized text in an animated speech bubble driven by two animator states, bubble_on and
 * bubble_off. Awake caches the Animator and the Text on the child named "speech_text", inactive
 * children included. Calling SetText while the bubble is on plays the off animation first;
 * OffAnimEnded then shows the bubble again only if the text ID changed since it was last shown.
 * For example, with "A" on screen, SetText("B") hides the bubble, and OffAnimEnded sees "A"
 * differs from "B", so it shows "B".
 */
using UnityEngine;
using UnityEngine.UI;


public class SpeechBubble : MonoBehaviour
{
	/// <summary>
	/// Replaced in Awake when a child named "speech_text" is found.
	/// </summary>
	public Text				SpeechText = null;
	private Animator		_Animator = null;

	private string	TextID = string.Empty;
	/// <summary>
	/// Holds the last ID actually shown, which OffAnimEnded compares against TextID.
	/// </summary>
	private string	PrevTextID = string.Empty;

	/// <summary>
	/// Hashed once so they can be compared with shortNameHash and passed to Animator.Play.
	/// </summary>
	private static int _Hash_on = Animator.StringToHash ("bubble_on");
	private static int _Hash_off	= Animator.StringToHash("bubble_off");

	//--------------------------------------------------------------------------------------------------------------
	void Awake()
	{
		//anim
		_Animator = GetComponent<Animator> ();

		//get component
		Component[] texts = gameObject.GetComponentsInChildren< Transform >( true );
		foreach (Component c in texts) {

			if( c.gameObject.name == "speech_text" ) {

				//get speech text
				SpeechText = c.gameObject.GetComponent< Text >();

				// Only the first child with that name is used.
				break;
			}
		}
		
	}

	//--------------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start ()
	{
	}

	//--------------------------------------------------------------------------------------------------------------
	public void SetText( string id )
	{
		TextID = id;

		AnimatorStateInfo state = _Animator.GetCurrentAnimatorStateInfo( 0 );

		if (state.shortNameHash == _Hash_on) {

			Hide();

		} else {

			Show();
		}
	}

	//--------------------------------------------------------------------------------------------------------------
	public void Show()
	{
		// With an empty ID the bubble still plays its on animation but keeps its old text.
		if ( TextID.Length > 0 ) {

			PrevTextID = TextID;

			SpeechText.text = LocalizationManager._Instance.GetLocalizedText(TextID);
		}

		// Restarts the on state from time zero on layer 0, even if it was already playing.
		_Animator.Play( _Hash_on, 0, 0 );
	}

	//--------------------------------------------------------------------------------------------------------------
	public void Hide()
	{
		// Cancels any pending Invoke of Hide, so a scheduled call does not replay the off
		// animation later.
		CancelInvoke ("Hide");

		_Animator.Play( _Hash_off, 0, 0 );
	}

	//--------------------------------------------------------------------------------------------------------------
	void OffAnimEnded()
	{
		// After a hide with no new text the IDs match, so the bubble stays hidden.
		if (PrevTextID != TextID) {

			Show();
		}
	}
}
