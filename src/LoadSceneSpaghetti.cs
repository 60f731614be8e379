/*
 * Routes a level load by name through LoadSceneManager, always with the fading loading screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneSpaghetti : MonoBehaviour
{
    public void Shirogany(string levelToLoad)
    {
        
        LoadSceneManager.Instance.LoadScene(levelToLoad, LoadSceneManager.LoadMode.AdditiveWithLoadScreen);
    }
}
