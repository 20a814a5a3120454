// Stand-in for UnityEngine.SceneManagement: scene loading requests served by Engine at the end of the frame.

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name { get; internal set; }
}

public static class SceneManager
{
    /// <summary>Applied at the end of the current frame.</summary>
    public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
    public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
}
