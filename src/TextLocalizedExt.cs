using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/TextLocalizedExt", 10)]
public class TextLocalizedExt : Text
{
    private TextLocalizedExt _TextLocalizedExt;
    private string LocalizedTextID;

    protected override void Awake()
    {
        _TextLocalizedExt = GetComponent<TextLocalizedExt>();
        // GetComponent returns this same component. The text authored in the editor is kept as the
        // lookup ID before Start overwrites it.
        LocalizedTextID = _TextLocalizedExt.text;
    }

    protected override void Start()
    {
        base.Start();

        if (Application.isPlaying == true)
        {
            // LocalizationManager._Instance must already exist when Start runs.
            _TextLocalizedExt.text = LocalizationManager._Instance.GetLocalizedText(LocalizedTextID);
        }
    }
}
