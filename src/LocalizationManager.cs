using System.Collections.Generic;
using UnityEngine;
using System.IO;

[System.Serializable]
public class LocalizationData
{
    /// <summary>
    /// Field names must match the JSON keys, since JsonUtility maps by name.
    /// </summary>
    public LocalizationItem[] localized_text;
}

[System.Serializable]
public class LocalizationItem
{
    public string id;
    public string text;
}

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager _Instance;

    private Dictionary<string, string> LocalizedText;
    private bool Loaded;
    private string LocalizedTextTmp;

    public Variables _Variables;
    /// <summary>
    /// Holds the values for the next GetLocalizedText call, with one list per placeholder kind.
    /// </summary>
    public class Variables
    {
        public List<int> IntVariables;
        public List<float> FloatVariables;
        public List<int> MoneyVariables;
        public List<string> StringVariables;

        public Variables()
        {
            IntVariables = new List<int>();
            FloatVariables = new List<float>();
            MoneyVariables = new List<int>();
            StringVariables = new List<string>();
        }

        public void Clear()
        {
            IntVariables.Clear();
            FloatVariables.Clear();
            MoneyVariables.Clear();
            StringVariables.Clear();
        }

        public void AddInt(int variable)
        {
            IntVariables.Add(variable);
        }

        public void AddFloat(float variable)
        {
            FloatVariables.Add(variable);
        }

        public void AddMoney(int variable)
        {
            MoneyVariables.Add(variable);
        }

        public void AddString(string variable)
        {
            StringVariables.Add(variable);
        }

        public bool IsEmpty()
        {
            if (IntVariables.Count != 0)
            {
                return false;
            }
            if (FloatVariables.Count != 0)
            {
                return false;
            }
            if (MoneyVariables.Count != 0)
            {
                return false;
            }
            if (StringVariables.Count != 0)
            {
                return false;
            }
            return true;
        }
    }

    private void Awake()
    {
        if (_Instance == null)
        {
            _Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_Instance != this)
        {
            // Returning here keeps a discarded duplicate from loading text.
            Destroy(gameObject);
            return;
        }

        // English is always loaded here, whatever language GlobalManager has stored.
        LoadLocalizedText("localizedText_en.json");

        _Variables = new Variables();
    }

    public void LoadLocalizedText(string fileName)
    {
        // The table is replaced on every call, so a missing file leaves it empty and every lookup
        // returns the "***" marker. Loaded is set even then.
        LocalizedText = new Dictionary<string, string>();
        
        string filePath = Path.Combine(Application.streamingAssetsPath, fileName);

        if (File.Exists(filePath))
        {
            string dataAsJson = File.ReadAllText(filePath);
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);

            for (int i = 0; i < loadedData.localized_text.Length; ++i)
            {
                // Add throws on a duplicate id. Every "#" becomes a newline, so text cannot hold a
                // literal "#".
                LocalizedText.Add(loadedData.localized_text[i].id, loadedData.localized_text[i].text.Replace("#", "\n"));
            }


            Debug.Log("Data loaded, dictionary contains: " + LocalizedText.Count + " entries");
        }
        else
        {
            Debug.LogError("Cannot find file!");
        }

        Loaded = true;
    }

    public string GetLocalizedText(string id)
    {
        if (LocalizedText.TryGetValue(id, out LocalizedTextTmp))
        {
            if (_Variables.IsEmpty())
            {
                return LocalizedTextTmp;
            }
            int i;
            for (i = 0; i < _Variables.FloatVariables.Count; i++)
            {
                // Floats use two decimals and the current culture's separator, so 3.14159 becomes
                // "3.14".
                LocalizedTextTmp = LocalizedTextTmp.Replace("@FLOAT" + (i + 1).ToString() + "@", _Variables.FloatVariables[i].ToString("0.00"));
            }
            for (i = 0; i < _Variables.IntVariables.Count; i++)
            {
                LocalizedTextTmp = LocalizedTextTmp.Replace("@INT" + (i + 1).ToString() + "@", _Variables.IntVariables[i].ToString());
            }
            for (i = 0; i < _Variables.MoneyVariables.Count; i++)
            {
                // Money is written like an int, with no grouping or symbol.
                LocalizedTextTmp = LocalizedTextTmp.Replace("@MONEY" + (i + 1).ToString() + "@", _Variables.MoneyVariables[i].ToString());
            }
            // Strings are substituted last, so a string value that itself contains a placeholder
            // stays literal.
            for (i = 0; i < _Variables.StringVariables.Count; i++)
            {
                LocalizedTextTmp = LocalizedTextTmp.Replace("@STRING" + (i + 1).ToString() + "@", _Variables.StringVariables[i].ToString());
            }

            _Variables.Clear();

            return LocalizedTextTmp;
        } else
        {
            // A missing ID shows as "***" followed by the ID.
            return "***" + id;
        }
    }

    public bool IsLoaded()
    {
        return Loaded;
    }
}
