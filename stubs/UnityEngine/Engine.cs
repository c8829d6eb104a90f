// Stand-in for Unity 4's engine services (Time, Debug, Application, physics types, renderer types, WWW, attributes):
// Unity can't be had here.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android, WP8Player }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum Space { World, Self }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 1 and read-only here, unlike Unity, where timeScale can be set and scales the
        /// game's time.
        /// </summary>
        public static float timeScale { get { return 1f; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine("[" + type + "] " + text);
            if (Application.s_logCallback != null)
                Application.s_logCallback(text, Environment.StackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        internal static LogCallback s_logCallback;

        /// <summary>
        /// Always WindowsEditor here, whatever the machine, unlike Unity, which reports the
        /// platform it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsEditor; } }
        /// <summary>The game's Assets folder: saves go to ../Data and logs to ../Log beside it. Settable for tests.</summary>
        public static string dataPath { get; set; } = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "Assets");
        /// <summary>
        /// Both paths are the same folder as dataPath here, unlike Unity, where each is a separate
        /// folder.
        /// </summary>
        public static string persistentDataPath { get { return dataPath; } }
        public static string temporaryCachePath { get { return dataPath; } }

        public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }
        /// <summary>
        /// Only prints the URL here, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public sealed class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public sealed class Mesh : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        Material m_material;
        public Material material { get { if (m_material == null) m_material = new Material(); return m_material; } }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Does nothing here, unlike Unity, where it sets the named trigger parameter of the
        /// animator.
        /// </summary>
        public void SetTrigger(string name) { }
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1f;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Collision
    {
        internal Collision(GameObject other) { gameObject = other; }
        public GameObject gameObject { get; private set; }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public struct LayerMask
    {
        int m_Mask;
        public static implicit operator LayerMask(int mask) { LayerMask m; m.m_Mask = mask; return m; }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Ground", "Border" };
        /// <summary>
        /// Names come from a fixed table here, unlike Unity, which reads the project's layer
        /// settings.
        /// </summary>
        public static int NameToLayer(string layerName) { return Array.IndexOf(s_names, layerName); }
    }

    public static class Physics
    {
        /// <summary>
        /// Only BoxColliders are tested here, and each hit fills in only transform, unlike Unity,
        /// which tests every collider and whose hits also carry point, normal and distance.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            Vector3 d = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (BoxCollider box in StandIn.ActiveColliders())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Vector3 min, max;
                StandIn.Bounds(box, out min, out max);
                float t0 = 0, t1 = distance;
                if (Slab(origin.x, d.x, min.x, max.x, ref t0, ref t1) && Slab(origin.y, d.y, min.y, max.y, ref t0, ref t1) && Slab(origin.z, d.z, min.z, max.z, ref t0, ref t1))
                    hits.Add(new RaycastHit { transform = box.transform });
            }
            return hits.ToArray();
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) { float t = a; a = b; b = t; }
            t0 = Math.Max(t0, a);
            t1 = Math.Min(t1, b);
            return t0 <= t1;
        }
    }

    /// <summary>A real HTTP POST. A coroutine that yields it waits until the reply is there.</summary>
    public class WWW
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task m_task;

        public string error { get; private set; }
        public byte[] bytes { get; private set; }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_task = Post(url, postData, headers);
        }

        async Task Post(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new ByteArrayContent(postData);
                foreach (KeyValuePair<string, string> h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false);
                bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
                bytes = new byte[0];
            }
        }

        internal void Wait() { m_task.Wait(); }
    }
}
