using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class Loader : MonoBehaviour
{
    public GameObject _GlobalManager;
    public GameObject _LocalizationManager;
    public GameObject _GameManager;
    public GameObject _SoundManager;

    /// <summary>
    /// Each manager prefab is created only when no instance exists, so reloading this scene adds no
    /// duplicates, and unassigned prefab fields are skipped. Awake of an active instantiated object
    /// runs during Instantiate, so _Instance is already set before any later check.
    /// </summary>
    void Awake()
    {
        if (_GlobalManager != null)
        {
            if (GlobalManager._Instance == null)
            {
                Instantiate(_GlobalManager);
            }
        }

        if (_LocalizationManager != null)
        {
            if (LocalizationManager._Instance == null)
            {
                Instantiate(_LocalizationManager);
            }
        }

        if (_GameManager != null)
        {
            if (GameManager._Instance == null)
            {
                Instantiate(_GameManager);
            }
        }

        if (_SoundManager != null)
        {
            if (SoundManager._Instance == null)
            {
                Instantiate(_SoundManager);
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }
}
