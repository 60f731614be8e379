/*
 * Base behaviour for AI characters, giving subclasses shared audio, coroutine and debug-log
 * helpers and a hook that runs whenever the LineOfSight component acquires targets. Awake caches
 * the navigation, sight and child animator components and starts the default audio loop. OnEnable
 * and OnDisable add and remove OnTargetsAcquired on the LineOfSight event, so subclasses react to
 * sightings by overriding that one method.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fungus;

/// <summary>
/// These attributes make sure both components exist, so the GetComponent calls in Awake can find
/// them.
/// </summary>
[RequireComponent(typeof(LineOfSight))]
[RequireComponent(typeof(AINavigation))]
public class AIBehaviour : MonoBehaviour
{

    #region Components

    protected AINavigation navigator;
    protected LineOfSight los;
    protected Animator animator;

    #endregion Components

    #region Behaviour Debug

    protected string debugLogTag = "AI Behaviour - ";
    [Header("AI Behaviour - Debug")]
    [SerializeField] protected bool showBehaviourLogs = false;

	protected enum LogType {
		Message,
		Warning,
		Error
	}

	#endregion Behaviour Debug

	#region Audio

    [Header("AI Behaviour - Audio")]
    [SerializeField] protected AudioSource loopSource;
    [SerializeField] protected AudioSource sfxSource;

    [SerializeField] protected AudioClip defaultLoop;

    #endregion Audio

    #region MonoBehaviour Methods

    protected virtual void Awake() {
    	navigator = GetComponent<AINavigation>();
    	los = GetComponent<LineOfSight>();
        animator = GetComponentInChildren<Animator>();

        SetAudioLoop(defaultLoop);
    }

    protected virtual void Start() {
		
	}

    public virtual void OnTargetsAcquired() {

    }
    
    #endregion MonoBehaviour Methods

    /// <summary>
    /// Stopping before swapping the clip means a null clip leaves the source silent instead of
    /// still playing the old loop.
    /// </summary>
    protected void SetAudioLoop(AudioClip loop)
    {
        if (loopSource != null)
        {
            loopSource.Stop();
            loopSource.clip = loop;

            if (loop != null)
            {
                loopSource.Play();
            }
        }
    }

    /// <summary>
    /// If there is no dedicated effects source, the effect is layered onto the loop source with
    /// PlayOneShot, which leaves the loop clip in place.
    /// </summary>
    protected void PlaySoundEffect(AudioClip clip)
    {
        if (clip != null)
        {
            if (sfxSource != null)
            {
                sfxSource.PlayOneShot(clip);
            }
            else if (loopSource != null)
            {
                loopSource.PlayOneShot(clip);
            }
        }
    }

    /// <summary>
    /// The cached handle is passed by ref, so any earlier coroutine stored in the same slot is
    /// stopped before the new one starts, and each slot holds at most one running coroutine.
    /// </summary>
    protected void RunCoroutine(ref Coroutine cachedCoroutine, IEnumerator coroutineToRun) {
		if(cachedCoroutine != null) {
			StopCoroutine(cachedCoroutine);
		}

		cachedCoroutine = StartCoroutine(coroutineToRun);
	}

	protected void ShowDebugLog(string message, LogType logType = LogType.Message) {
		// Only plain messages depend on showBehaviourLogs, so warnings and errors are always
		// written.
		if(!showBehaviourLogs && logType == LogType.Message) {
			return;
		}

		switch(logType) {
			case LogType.Message:
				Debug.Log(debugLogTag + message);
				break;
			case LogType.Warning:
				Debug.LogWarning(debugLogTag + message);
				break;
			case LogType.Error:
				Debug.LogError(debugLogTag + message);
                break;
            default:
                break;
		}
	}

    protected virtual void OnEnable() {
        // Unity runs Awake before OnEnable on the same component, so los is already set when the
        // handler is added here.
        los.OnTargetsAcquired += OnTargetsAcquired;
    }

    protected virtual void OnDisable() {
        los.OnTargetsAcquired -= OnTargetsAcquired;
    }
}
