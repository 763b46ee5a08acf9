// A stand-in for the Unity engine's keyboard and mouse, camera, screen and physics ray tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, A, D, X, Z, Escape }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
        static readonly bool[] s_buttons = new bool[3];

        /// <summary>Set by the host: the mouse's position in screen pixels.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>True during the one frame after the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) => s_pressed.Contains(key);

        public static bool GetMouseButton(int button) => s_buttons[button];

        /// <summary>The host presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key) { s_pressed.Add(key); }

        /// <summary>The host holds or releases a mouse button.</summary>
        public static void SetMouseButton(int button, bool held) { s_buttons[button] = held; }

        internal static void EndFrame() { s_pressed.Clear(); }

        internal static void Reset() {
            s_pressed.Clear();
            Array.Clear(s_buttons, 0, s_buttons.Length);
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    /// <summary>A perspective camera looking along its transform's forward axis.</summary>
    public class Camera : Component
    {
        public float fieldOfView = 60f;

        float TanHalfFov => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
        float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 pixel) {
            float x = (2f * pixel.x / Screen.width - 1f) * TanHalfFov * Aspect;
            float y = (2f * pixel.y / Screen.height - 1f) * TanHalfFov;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }

        /// <summary>Pixel x and y of a world point, and its depth along the view in z.</summary>
        public Vector3 WorldToScreenPoint(Vector3 world) {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            return new Vector3((v.x / (v.z * TanHalfFov * Aspect) + 1f) * 0.5f * Screen.width,
                (v.y / (v.z * TanHalfFov) + 1f) * 0.5f * Screen.height, v.z);
        }
    }

    /// <summary>An axis-aligned box in its object's space: centre and size, scaled by the transform.</summary>
    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class LayerMask
    {
        /// <summary>The built-in layers and this project's own "Collision" layer; -1 for other names.</summary>
        public static int NameToLayer(string layerName) {
            switch (layerName) {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                case "Collision": return 8;
                default: return -1;
            }
        }
    }

    public static class Physics
    {
        /// <summary>True if the ray meets an active box collider on a layer in the mask within maxDistance.</summary>
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) {
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>()) {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Vector3 centre = box.transform.TransformPoint(box.center);
                Vector3 half = Vector3.Scale(box.transform.lossyScale, box.size) * 0.5f;
                if (Hits(ray, centre, half, maxDistance)) return true;
            }
            return false;
        }

        static bool Hits(Ray ray, Vector3 centre, Vector3 half, float maxDistance) {
            float near = 0f, far = maxDistance;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] c = { centre.x, centre.y, centre.z };
            float[] h = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
            for (int i = 0; i < 3; ++i) {
                if (Math.Abs(d[i]) < 1e-8f) {
                    if (o[i] < c[i] - h[i] || o[i] > c[i] + h[i]) return false;
                    continue;
                }
                float t1 = (c[i] - h[i] - o[i]) / d[i], t2 = (c[i] + h[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            return true;
        }
    }
}
