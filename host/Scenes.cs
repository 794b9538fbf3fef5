// The scene builders: each creates a scene's objects, the real classes of src/ with the serialized fields their code reads.
// Shared helpers for every builder are here; the scenes are in Scenes.<name>.cs.
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    public static void Register()
    {
        // The manager prefabs are made again for each start, so nothing carries over from an earlier one.
        s_GlobalManager = s_LocalizationManager = s_SoundManager = null;
        SceneManager.RegisterSceneBuilder("boot", Boot);
        SceneManager.RegisterSceneBuilder("splash_screen_controller", SplashScreenControllerScene);
        SceneManager.RegisterSceneBuilder("menu", Menu);
        SceneManager.RegisterSceneBuilder("intro", IntroScene);
        RegisterMission();
    }

    static GameObject s_GlobalManager, s_LocalizationManager, s_SoundManager;

    // A root "Loader" that instantiates the manager prefabs that have no instance yet; gameManagerPrefab may be null.
    public static Loader AddLoader(GameObject gameManagerPrefab)
    {
        Loader loader = new GameObject("Loader").AddComponent<Loader>();
        loader._GlobalManager = s_GlobalManager ?? (s_GlobalManager = GlobalManagerPrefab());
        loader._LocalizationManager = s_LocalizationManager ?? (s_LocalizationManager = Prefab<LocalizationManager>("LocalizationManager").gameObject);
        loader._SoundManager = s_SoundManager ?? (s_SoundManager = SoundManagerPrefab());
        loader._GameManager = gameManagerPrefab;
        return loader;
    }

    // A prefab (outside every scene) with one component.
    public static T Prefab<T>(string name) where T : Component => GameObject.CreatePrefab(name).AddComponent<T>();

    // A child at the parent's place; inside a prefab when the parent is one.
    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = parent != null && parent.scene.name == null ? GameObject.CreatePrefab(name) : new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
        }
        return go;
    }

    // A UI object (RectTransform) at a local position.
    public static GameObject UI(GameObject parent, string name, float x = 0f, float y = 0f)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<RectTransform>();
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    public static Text AddText(GameObject parent, string name, string text, float x = 0f, float y = 0f)
    {
        Text t = UI(parent, name, x, y).AddComponent<Text>();
        t.text = text;
        return t;
    }

    // A placeholder sprite named after what it shows; null for none.
    public static Image AddImage(GameObject parent, string name, string spriteName, float x = 0f, float y = 0f)
    {
        Image image = UI(parent, name, x, y).AddComponent<Image>();
        image.sprite = Placeholder(spriteName);
        return image;
    }

    // A button with a TextLocalizedExt label child: its text is the label's localization id.
    public static ButtonExt AddButton(GameObject parent, string name, string labelID, float x = 0f, float y = 0f)
    {
        ButtonExt button = UI(parent, name, x, y).AddComponent<ButtonExt>();
        UI(button.gameObject, "text").AddComponent<TextLocalizedExt>().text = labelID;
        return button;
    }

    // A fixed label: its text is a localization id, which TextLocalized turns into the localized text at Start.
    public static Text AddLocalizedText(GameObject parent, string name, string textID, float x = 0f, float y = 0f)
    {
        Text t = AddText(parent, name, textID, x, y);
        t.gameObject.AddComponent<TextLocalized>();
        return t;
    }

    // A UI object with a Canvas.
    public static GameObject AddCanvas(GameObject parent, string name)
    {
        GameObject go = UI(parent, name);
        go.AddComponent<Canvas>();
        return go;
    }

    public static Animator AddAnimator(GameObject go, string controller, bool unscaledTime = false)
    {
        Animator animator = go.AddComponent<Animator>();
        animator.controllerName = controller;
        animator.updateMode = unscaledTime ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
        return animator;
    }

    public static Sprite Placeholder(string name) => name == null ? null : new Sprite { name = name };

    // The EventSystem of a scene with menus, with Rewired's UI input module.
    public static EventSystem AddEventSystem()
    {
        GameObject go = new GameObject("EventSystem");
        EventSystem eventSystem = go.AddComponent<EventSystem>();
        go.AddComponent<RewiredStandaloneInputModule>();
        return eventSystem;
    }
}
