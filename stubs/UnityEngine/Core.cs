// Stand-in for Unity (UnityEngine): time, input, logging, attributes, prefs, cursor, screen, and the
// state-only components (no rendering, no sound mixing).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime => Engine.deltaTime;
        public static float unscaledDeltaTime => Engine.unscaledDeltaTime;
        /// <summary>
        /// This stub fixes it at Unity's default of 0.02 s and makes it read-only; Unity lets it be
        /// set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = value; }
    }

    public static class Input
    {
        static readonly HashSet<string> pressed = new HashSet<string>(), down = new HashSet<string>();

        /// <summary>True for the one frame after the host pressed the button.</summary>
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);

        internal static void Press(string buttonName) => pressed.Add(buttonName);

        internal static void NextFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void Clear() { pressed.Clear(); down.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(params Type[] types) { this.types = types; }
    }

    /// <summary>In memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        /// <summary>
        /// This stub writes nothing, so values last only for the run; Unity writes them to disk.
        /// </summary>
        public static void Save() { }
        internal static void Clear() => ints.Clear();
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public bool flipX;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    /// <summary>Holds its parameters; a trigger reads back as a true bool.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        /// <summary>
        /// The trigger stays set in this stub; in Unity, a transition that uses a trigger resets
        /// it.
        /// </summary>
        public void SetTrigger(string name) => bools[name] = true;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;
    }

    public class AudioClip : Object
    {
        internal float[] data;
        public int samples => data.Length;
        public int frequency { get; private set; }
        public float length => samples / (float)frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, data = new float[lengthSamples], frequency = frequency };

        public bool SetData(float[] values, int offsetSamples)
        {
            Array.Copy(values, 0, data, offsetSamples, Math.Min(values.Length, data.Length - offsetSamples));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        double playStart;
        bool playing;

        /// <summary>Stand-in only: the clips PlayOneShot played, for the host to read.</summary>
        public readonly List<AudioClip> playedOneShots = new List<AudioClip>();

        double playTime => Engine.unscaledTime - playStart;
        public bool isPlaying => playing && clip != null && (loop || playTime < clip.length);

        public void Play()
        {
            playing = true;
            playStart = Engine.unscaledTime;
        }

        public void Stop() => playing = false;

        /// <summary>
        /// This stub only records the clip: volumeScale is ignored and the clip never reaches
        /// GetOutputData. Unity plays it through the source.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => playedOneShots.Add(clip);

        /// <summary>The playing clip's samples from its play position, times volume; zeros when silent.</summary>
        public void GetOutputData(float[] samples, int channel)
        {
            int position = isPlaying ? (int)(playTime * clip.frequency) : 0;
            for (int i = 0; i < samples.Length; i++)
            {
                int index = position + i;
                if (isPlaying && loop) { index %= clip.samples; }
                samples[i] = isPlaying && index < clip.samples ? clip.data[index] * volume : 0f;
            }
        }
    }
}
