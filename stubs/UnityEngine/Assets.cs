// A stand-in for the Unity engine's saved settings, curves, gradients, application, gizmos and
// effects. It records what is asked of it; it draws and plays nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>Whole numbers saved by key in a text file, one "key=value" a line.</summary>
    public static class PlayerPrefs
    {
        /// <summary>The file the values are kept in; tests point it at a temporary one.</summary>
        public static string path = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in", "PlayerPrefs.txt");

        static Dictionary<string, int> Load() {
            Dictionary<string, int> values = new Dictionary<string, int>();
            if (!File.Exists(path)) return values;
            foreach (string line in File.ReadAllLines(path)) {
                int eq = line.LastIndexOf('=');
                if (eq > 0 && int.TryParse(line.Substring(eq + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v)) {
                    values[line.Substring(0, eq)] = v;
                }
            }
            return values;
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Load().TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value) {
            Dictionary<string, int> values = Load();
            values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> kv in values) lines.Add(kv.Key + "=" + kv.Value.ToString(CultureInfo.InvariantCulture));
            // Each SetInt rewrites the whole file at once, unlike Unity, which keeps changes in
            // memory until PlayerPrefs.Save or quitting.
            File.WriteAllLines(path, lines);
        }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Straight lines between its keys, holding the end values outside them.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float time) {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; ++i) {
                if (time <= keys[i].time) {
                    Keyframe a = keys[i - 1], b = keys[i];
                    // Keys are joined by straight lines here, with no tangents, unlike Unity,
                    // which joins them by smooth curves shaped by each key's tangents.
                    return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    /// <summary>Colours blended in straight lines between its keys, alpha included.</summary>
    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];

        public Color Evaluate(float time) {
            if (colorKeys.Length == 0) return new Color(1f, 1f, 1f);
            if (time <= colorKeys[0].time) return colorKeys[0].color;
            for (int i = 1; i < colorKeys.Length; ++i) {
                if (time <= colorKeys[i].time) {
                    GradientColorKey a = colorKeys[i - 1], b = colorKeys[i];
                    return Color.Lerp(a.color, b.color, (time - a.time) / (b.time - a.time));
                }
            }
            return colorKeys[colorKeys.Length - 1].color;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Always true here, unlike Unity, which gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>Set by Quit; the host reads it and stops.</summary>
        public static bool quitRequested { get; internal set; }

        public static void Quit() { quitRequested = true; }
    }

    /// <summary>Each drawing is recorded in drawn, with the colour in force.</summary>
    public static class Gizmos
    {
        public static Color color = new Color(1f, 1f, 1f);
        public static readonly List<(string shape, Color color, Vector3 from, Vector3 to, float radius)> drawn =
            new List<(string, Color, Vector3, Vector3, float)>();

        public static void DrawLine(Vector3 from, Vector3 to) { drawn.Add(("line", color, from, to, 0f)); }
        public static void DrawSphere(Vector3 center, float radius) { drawn.Add(("sphere", color, center, center, radius)); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        /// <summary>
        /// Nothing ever sets isPlaying back to false here, unlike Unity, where it is read-only and
        /// turns false once the system stops.
        /// </summary>
        public void Play() { isPlaying = true; }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = new Color(1f, 1f, 1f);
        public float fillAmount = 1f;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = string.Empty;
        public float alpha = 1f;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}

namespace UnityEngine.Playables
{
    public class PlayableAsset : Object
    {
        /// <summary>How long it plays, in seconds.</summary>
        public double duration;
    }

    public class PlayableDirector : Component
    {
        public PlayableAsset playableAsset;
        PlayableAsset m_played;
        double m_playedAt;

        /// <summary>What Play last started, until its duration has passed; else null.</summary>
        public PlayableAsset playing => m_played != null && Time.s_time + 1e-6 < m_playedAt + m_played.duration ? m_played : null;

        public void Play() {
            m_played = playableAsset;
            m_playedAt = Time.s_time;
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Records the snapshot it was last moved to.</summary>
    public class AudioMixer : Object
    {
        public readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
        public AudioMixerSnapshot current;

        public AudioMixer(params string[] snapshotNames) {
            foreach (string n in snapshotNames) snapshots.Add(new AudioMixerSnapshot { name = n, audioMixer = this });
            current = snapshots.Count > 0 ? snapshots[0] : null;
        }

        public AudioMixerSnapshot FindSnapshot(string snapshotName) => snapshots.Find(s => s.name == snapshotName);
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;
        /// <summary>
        /// The seconds are ignored and the switch is instant, unlike Unity, which blends to the
        /// snapshot over that time.
        /// </summary>
        public void TransitionTo(float seconds) { audioMixer.current = this; }
    }
}
