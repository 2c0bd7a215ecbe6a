using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the loading screen in and out, and fades in the loading sound while a theater is made.
/// Kept across scenes so the screen stays up while the game scene loads.
/// </summary>
public class LoadingTransitionManager : MonoBehaviour
{
    public static LoadingTransitionManager Instance { get; private set; }

    [SerializeField] private CanvasGroup loadingScreen;
    [SerializeField] private AudioSource loadingTheaterSound;
    [SerializeField] private float fadeDuration = 0.5f;
    [SerializeField] private float soundVolume = 1f;

    private Coroutine fade;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void FadeIn(Action callback)
    {
        StartFade(1f, callback);
    }

    public void FadeOut(Action callback)
    {
        StartFade(0f, callback);
    }

    public void FILoadingTheaterSound()
    {
        StartCoroutine(FadeInSound());
    }

    // A new fade replaces the running one, so a fade-out on failure is not undone by the fade-in.
    private void StartFade(float target, Action callback)
    {
        if (fade != null) StopCoroutine(fade);
        fade = StartCoroutine(Fade(target, callback));
    }

    private IEnumerator Fade(float target, Action callback)
    {
        float start = loadingScreen.alpha;
        loadingScreen.blocksRaycasts = true;
        for (float elapsed = 0f; elapsed < fadeDuration; elapsed += Time.deltaTime)
        {
            loadingScreen.alpha = Mathf.Lerp(start, target, elapsed / fadeDuration);
            yield return null;
        }
        loadingScreen.alpha = target;
        // Only a visible screen blocks clicks on the UI beneath it.
        loadingScreen.blocksRaycasts = target > 0f;
        Debug.Log($"[LoadingTransitionManager] Faded to {target}");
        callback?.Invoke();
    }

    private IEnumerator FadeInSound()
    {
        loadingTheaterSound.volume = 0f;
        loadingTheaterSound.Play();
        for (float elapsed = 0f; elapsed < fadeDuration; elapsed += Time.deltaTime)
        {
            loadingTheaterSound.volume = Mathf.Lerp(0f, soundVolume, elapsed / fadeDuration);
            yield return null;
        }
        loadingTheaterSound.volume = soundVolume;
    }
}
