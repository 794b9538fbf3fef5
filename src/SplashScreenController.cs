/*
 * Hides the cursor on wake; End shows the loading screen while the menu scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenController : MonoBehaviour
{
	void Awake()
	{
		Cursor.visible = false;
	}
	
	void End()
	{
		LoadingScreen._Instance.Show( SceneManager.LoadSceneAsync("menu") );
	}
}
