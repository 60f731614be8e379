/*
 * Shows or hides a CanvasGroup either instantly or through a timed alpha fade run as a coroutine.
 * Each new request stops the running fade first, and raycasts are blocked only while visible or
 * fading in.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class UIFader : MonoBehaviour {
	[SerializeField] private float fadeInTime = 1f;
	[SerializeField] private float fadeOutTime = 1f;
	[SerializeField] private bool startVisible;
	private bool visible;
	private IEnumerator currentFade;
	private CanvasGroup group;

	private void Awake() {
		group = GetComponent<CanvasGroup>();
	}

	private void Start() {
		SetVisible(startVisible);
	}

	public void SetVisible(bool newVisible) {
		CancelFade();

		visible = newVisible;
		group.alpha = newVisible ? 1 : 0;
		group.blocksRaycasts = newVisible;
	}

	public void FadeIn(bool fadeIn = true) {
		CancelFade();

		currentFade = Fade(fadeIn);
		StartCoroutine(currentFade);
	}
	
	[ContextMenu("Toggle Fade")]
	public void ToggleFade() {
		FadeIn(!visible);
	}

	private void CancelFade() {
		if (currentFade != null) {
			StopCoroutine(currentFade);
		}
	}

	private IEnumerator Fade(bool fadeIn) {
		visible = fadeIn;
		group.blocksRaycasts = fadeIn;

		// A 0.5 s fade gives speed 2, so progress reaches 1 after about half a second.
		float fadeSpeed = 1f / (fadeIn ? fadeInTime : fadeOutTime);
		// Always starts from fully hidden or shown, so reversing mid-fade makes alpha jump.
		float startAlpha = fadeIn ? 0 : 1;
		float endAlpha = fadeIn ? 1 : 0;
		float progress = 0f;
		
		while (progress < 1f) {
			group.alpha = Mathf.Lerp(startAlpha, endAlpha, progress);
			progress += fadeSpeed * Time.deltaTime;
			yield return null;
		}
		
		// The loop exits before drawing progress 1, so the end value is set here.
		group.alpha = endAlpha;
	}
}
