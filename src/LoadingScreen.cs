using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Loading scene's script: loads the scene named in SCENE, which the scene before it sets.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    public static string SCENE;

    void Start()
    {
        SceneManager.LoadScene(SCENE);
    }
}
