/*
 * Switches the sign's animation between the tutorial and battlefield states whenever GameManager's
 * NeedTutorial flag changes.
 */
using UnityEngine;

public class TutorialSign : MonoBehaviour {
	
	static int _Hash_tutorial = Animator.StringToHash("tutorial");
	static int _Hash_battlefield = Animator.StringToHash("battlefield");
	
	Animator _Animator;
	
	/// <summary>
	/// Because this starts at true, Update plays nothing while the game needs the tutorial; Play
	/// runs only once the flag first differs.
	/// </summary>
	bool NeedTutorial = true;
	
	// unity messages
	void Awake() {
		
		_Animator = GetComponent<Animator>();
	}

	void Update() {

		// change sprite according to state
		if ( GameManager._Instance.NeedTutorial != NeedTutorial ) {

			NeedTutorial = GameManager._Instance.NeedTutorial;
			
			if ( NeedTutorial )
				_Animator.Play ( _Hash_tutorial );
			else
				_Animator.Play ( _Hash_battlefield );
		}
	}
}
