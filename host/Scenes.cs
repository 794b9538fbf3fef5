// The scene builders: each creates a scene's objects, the real classes of src/ with the serialized fields their code reads.
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    public static void Register()
    {
        SceneManager.RegisterSceneBuilder("boot", Boot);
    }

    static void Boot()
    {
    }
}
