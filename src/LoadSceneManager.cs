/*
 * Keeps one persistent manager that swaps scenes, optionally behind a fading loading screen held
 * in a child CanvasGroup. LoadScene records the active scene's build index. It then either loads
 * the new scene additively and starts a coroutine that waits for that load before unloading the
 * recorded scene and fading the screen out, or it does a plain single-mode load. SetLoadingScreen
 * owns the fade coroutine and stops any running fade first, so a fade-in and a fade-out never
 * fight over the alpha. Awake must have run before LoadScene is called, since it sets Instance and
 * finds the CanvasGroup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneManager : MonoBehaviour
{
    public static LoadSceneManager Instance;
    public float loadingScreenFadeTime = 2f;
    private int previousScene;
    private AsyncOperation loadingOperation;
    private IEnumerator currentLoadingScreenFade;
    private CanvasGroup loadingScreenGroup;
    public enum LoadMode
    {
        AdditiveWithLoadScreen,
        AdditiveWithoutLoadScreen,
        Single
    }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // A duplicate goes with its GameObject, so no second loading screen is kept.
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }

        // Loading Screen stuff
        loadingScreenGroup = GetComponentInChildren<CanvasGroup>();
        if (loadingScreenGroup == null)
        {
            Debug.LogError($"There is no Canvas Group in the children of {name}! {name} is unable to perform loading screen operations!");
        }

        // Snaps alpha to 0 without starting a fade, so the screen is hidden from the first frame.
        SetLoadingScreen(false, false, true); // Disable the loading screen on start

        DontDestroyOnLoad(this); // Make manager persist between scenes
    }

    private void SetLoadingScreen(bool newEnabled, bool fade = true, bool snapAlpha = false)
    {
        if (currentLoadingScreenFade != null)
        {
            // Stop the fading loading screen coroutine to prevent loading screens from conflicting
            StopCoroutine(currentLoadingScreenFade);
        }

        // Snapping happens before any fade, and FadeLoadingScreen reads the current alpha as its
        // start, so a following fade starts from the snapped value.
        if (snapAlpha)
        {
            loadingScreenGroup.alpha = newEnabled ? 1 : 0;
        }

        if (fade)
        {
            currentLoadingScreenFade = FadeLoadingScreen(newEnabled);
            StartCoroutine(currentLoadingScreenFade);
        }
    }

    public void LoadScene(string sceneName, LoadMode loadMode = LoadMode.AdditiveWithLoadScreen)
    {
        
        // Captured before loading so that UnloadPreviousScene knows which scene to drop once the
        // additive load is done.
        previousScene = SceneManager.GetActiveScene().buildIndex;

        switch (loadMode)
        {
            case LoadMode.AdditiveWithLoadScreen:       // Used for normal loading screens
                SetLoadingScreen(true);
                loadingOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                StartCoroutine(UnloadPreviousScene());
                break;
            case LoadMode.AdditiveWithoutLoadScreen:    // Used when there is no need for a loading screen, such as loading a skybox
                loadingOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                StartCoroutine(UnloadPreviousScene());
                break;
            case LoadMode.Single:
                // Single mode closes the other loaded scenes itself, so no unload coroutine or
                // loading screen is used.
                SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
                break;
        }
    }

    private IEnumerator FadeLoadingScreen(bool fadeIn)
    {

        float startAlpha = loadingScreenGroup.alpha;
        float endAlpha = fadeIn ? 1 : 0;
        // Example: with a fade time of 2 seconds, progress rises 0.5 per unscaled second, so the
        // fade still takes about 2 seconds while Time.timeScale is 0.
        float fadeSpeed = (1f / loadingScreenFadeTime);

        float progress = 0f;
        while (progress < 1f)
        {
            loadingScreenGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, progress);
            progress += fadeSpeed * Time.unscaledDeltaTime;
            yield return null;
        }

        // The loop exits once progress passes 1, before a lerp at exactly 1, so the final alpha is
        // set here.
        loadingScreenGroup.alpha = endAlpha;
    }

    private IEnumerator UnloadPreviousScene()
    {
        // Polls once per frame until the additive load reports full progress, so the old scene is
        // unloaded only after the new one is in.
        while (loadingOperation.progress < 1f)
        {
            yield return null;
        }
                
        // In the mode without a loading screen, this fade-out starts from an alpha that is already
        // 0.
        SceneManager.UnloadSceneAsync(previousScene);
        SetLoadingScreen(false);
    }
}
