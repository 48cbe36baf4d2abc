// Stand-in for Unity's scene manager: not Unity's code. The host hands it the builder of a scene's objects.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement;

public struct Scene { public string name; }

public static class SceneManager
{
    public static Action<string> builder;
    static Scene active;

    public static Scene GetActiveScene() => active;

    public static void LoadScene(string sceneName)
    {
        foreach (var g in Object.scene.Where(g => !g.kept).ToList()) Object.Destroy(g);
        active.name = sceneName;
        builder(sceneName);
    }
}
