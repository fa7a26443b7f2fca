/*
 * Switches scenes by name through Unity's SceneManager, replacing the current scene.
 */
using UnityEngine.SceneManagement;

/// <summary>
/// 场景加载管理器
/// </summary>
public class LoadingManager : Singleton<LoadingManager>
{
    public void LoadNextScene(string name)
    {
        SceneManager.LoadScene(name);
    }
}
