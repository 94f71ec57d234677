// Stand-in for UnityEngine.SceneManagement (engine not available here): scenes have no content; loading one clears the old scene's objects.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

public struct Scene
{
    public string name { get; internal set; }
}

// LoadScene takes effect at the end of the frame: root objects not kept by DontDestroyOnLoad are
// destroyed, then sceneLoaded runs (the host may build the new scene's objects there).
public static class SceneManager
{
    static string active = "", pending;

    public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

    // Names of the scenes loaded, in order.
    public static List<string> LoadedScenes { get; } = new();

    public static Scene GetActiveScene() => new Scene { name = active };
    public static void LoadScene(string sceneName) => pending = sceneName;

    internal static void FinishLoad()
    {
        if (pending == null)
            return;
        active = pending;
        pending = null;
        foreach (GameObject go in EngineHost.objects.Where(o => o.transform.parentT == null && !o.keepOnLoad).ToArray())
            EngineHost.DestroyNow(go, true);
        LoadedScenes.Add(active);
        sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
    }

    internal static void ResetState()
    {
        active = "";
        pending = null;
        LoadedScenes.Clear();
        sceneLoaded = null;
    }
}
