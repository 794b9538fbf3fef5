/*
 * Hides the cursor on wake; End shows the loading screen while the splash_screen_controller scene
 * loads asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
	void Awake()
	{
		Cursor.visible = false;
	}
	
	void End()
	{
		LoadingScreen._Instance.Show( SceneManager.LoadSceneAsync("splash_screen_controller") );
	}
}
