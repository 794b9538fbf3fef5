using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextLocalized : MonoBehaviour
{
    private Text _Text;
    private string LocalizedTextID;

    void Awake()
    {
        _Text = GetComponent<Text>();
        // The text authored in the editor is the lookup ID. It is captured here before Start
        // replaces it.
        LocalizedTextID = _Text.text;

    }

    void Start()
    {
        if (Application.isPlaying == true)
        {
            // LocalizationManager must already exist when Start runs.
            _Text.text = LocalizationManager._Instance.GetLocalizedText(LocalizedTextID);
        }
    }
}
