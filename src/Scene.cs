using UnityEngine.SceneManagement;

/// <summary>
/// Loadings scene
/// </summary>
public class Scene
{
    /// <summary>
    /// Current scene
    /// </summary>
    public static SceneName current;

    /// <summary>
    /// Sets current before loading, so scripts of the new scene already see the right value.
    /// </summary>
    public static void Load(SceneName sceneName)
    {
        current = sceneName;
        // The enum value must equal the scene's build index.
        SceneManager.LoadScene((int)sceneName);
    }
}
