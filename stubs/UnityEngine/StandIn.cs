// Host-facing part of the Unity stand-in (not Unity API): the frame loop that plays the engine's part.
// Tick runs one frame: Start, Update, coroutines, physics messages, then the destroys asked for during the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
        }

        public static float FrameTime = 0.02f;

        static readonly List<GameObject> s_scene = new List<GameObject>();
        static readonly List<Object> s_destroy = new List<Object>();
        static readonly List<Routine> s_routines = new List<Routine>();
        static readonly HashSet<long> s_contacts = new HashSet<long>();
        static readonly Dictionary<Collider, int> s_ids = new Dictionary<Collider, int>();
        static int s_nextId;
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        internal static List<GameObject> SceneObjects { get { return s_scene; } }

        /// <summary>The scene's active root objects.</summary>
        public static List<GameObject> Roots
        {
            get { return s_scene.FindAll(go => go.transform.parent == null && go.activeSelf); }
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += FrameTime)
                Tick(FrameTime);
        }

        /// <summary>
        /// Each frame sends only Start and Update; no FixedUpdate, LateUpdate, OnEnable or
        /// OnDisable is sent here, unlike Unity's player loop.
        /// </summary>
        public static void Tick(float dt)
        {
            Time.deltaTime = dt;
            Time.fixedDeltaTime = dt;
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.m_bStarted && mb.m_bAwoken)
                {
                    mb.m_bStarted = true;
                    Call(mb, "Start", null);
                }
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_bStarted && !mb.m_bDestroyed && mb.enabled)
                    Call(mb, "Update", null);
            RunRoutines();
            Collide();
            FlushDestroys();
        }

        /// <summary>Destroys every scene object at once and clears the frame state (between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_scene.ToArray())
                Kill(go);
            s_scene.Clear();
            s_destroy.Clear();
            s_routines.Clear();
            s_contacts.Clear();
            s_ids.Clear();
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_scene.ToArray())
                if (!go.m_bDestroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_components.ToArray())
                        if (c is MonoBehaviour && ((MonoBehaviour)c).enabled)
                            list.Add((MonoBehaviour)c);
            return list;
        }

        internal static void Register(GameObject go) { s_scene.Add(go); }

        internal static void Awake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_bAwoken) return;
            mb.m_bAwoken = true;
            // Only Awake is sent, whereas Unity also sends OnEnable to an enabled behaviour right
            // after Awake.
            Call(mb, "Awake", null);
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeSelf) return;
            foreach (Component c in go.m_components.ToArray())
                Awake(c);
            foreach (Transform child in go.transform.m_children.ToArray())
                AwakeTree(child.gameObject);
        }

        /// <summary>Calls a Unity message method by name: any access, the most derived declaration wins.</summary>
        internal static void Call(Component target, string name, object arg)
        {
            Type type = target.GetType();
            string key = type.FullName + "." + name;
            MethodInfo method;
            if (!s_methods.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1) { method = m; break; }
                s_methods[key] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 1 ? new object[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            if (Step(r))
                s_routines.Add(r);
            return new Coroutine();
        }

        static bool Step(Routine r)
        {
            try
            {
                return r.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }

        static void RunRoutines()
        {
            foreach (Routine r in s_routines.ToArray())
            {
                s_routines.Remove(r);
                if (r.owner == null || !r.owner.gameObject.activeInHierarchy)
                    continue;
                WWW www = r.body.Current as WWW;
                if (www != null)
                    www.Wait();
                // Every live routine advances one step per frame whatever it yielded, so a yielded
                // WaitForSeconds or nested coroutine resumes on the next frame rather than after
                // its time or its end as in Unity; only a WWW is waited for, by blocking.
                if (Step(r))
                    s_routines.Add(r);
            }
        }
        #endregion

        #region Physics
        internal static List<BoxCollider> ActiveColliders()
        {
            List<BoxCollider> list = new List<BoxCollider>();
            foreach (GameObject go in s_scene)
                if (!go.m_bDestroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_components)
                        if (c is BoxCollider && ((BoxCollider)c).enabled && !c.m_bDestroyed)
                            list.Add((BoxCollider)c);
            return list;
        }

        internal static void Bounds(BoxCollider box, out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            Vector3 half = box.size * 0.5f;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = box.center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                Vector3 p = box.transform.TransformPoint(corner);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }

        static int Id(Collider c)
        {
            int id;
            if (!s_ids.TryGetValue(c, out id))
                s_ids[c] = id = ++s_nextId;
            return id;
        }

        static void Collide()
        {
            // Only BoxColliders take part, each as the axis-aligned box around its world corners,
            // so a rotated box collides over a larger area than in Unity; no Rigidbody is needed,
            // whereas Unity sends trigger and collision messages only when one of the pair has
            // one.
            List<BoxCollider> boxes = ActiveColliders();
            Vector3[] min = new Vector3[boxes.Count], max = new Vector3[boxes.Count];
            for (int i = 0; i < boxes.Count; i++)
                Bounds(boxes[i], out min[i], out max[i]);
            const float eps = 1e-3f;
            int ui = LayerMask.NameToLayer("UI");
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider, Collider>> enter = new List<KeyValuePair<Collider, Collider>>();
            Dictionary<long, KeyValuePair<Collider, Collider>> pairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    if (boxes[i].gameObject == boxes[j].gameObject) continue;
                    // The project's layer collision matrix: the UI layer only collides with itself.
                    if ((boxes[i].gameObject.layer == ui) != (boxes[j].gameObject.layer == ui)) continue;
                    if (min[i].x + eps < max[j].x && min[j].x + eps < max[i].x && min[i].y + eps < max[j].y && min[j].y + eps < max[i].y
                        && min[i].z + eps < max[j].z && min[j].z + eps < max[i].z)
                    {
                        int a = Id(boxes[i]), b = Id(boxes[j]);
                        long key = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
                        now.Add(key);
                        if (!s_contacts.Contains(key))
                            enter.Add(new KeyValuePair<Collider, Collider>(boxes[i], boxes[j]));
                    }
                }
            List<long> exits = new List<long>();
            foreach (long key in s_contacts)
                if (!now.Contains(key)) exits.Add(key);
            // Only OnTriggerExit is sent when a pair separates; no OnCollisionExit, OnTriggerStay
            // or OnCollisionStay is sent, unlike Unity.
            foreach (long key in exits)
            {
                Collider a = null, b = null;
                foreach (KeyValuePair<Collider, int> kv in s_ids)
                {
                    if (kv.Value == (int)(key >> 32)) a = kv.Key;
                    if (kv.Value == (int)(key & 0xffffffff)) b = kv.Key;
                }
                // Unity sends no exit message for an object that was destroyed or switched off inside the trigger.
                if (a != null && b != null && (a.isTrigger || b.isTrigger) && a && b && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                {
                    a.gameObject.SendMessage("OnTriggerExit", b);
                    b.gameObject.SendMessage("OnTriggerExit", a);
                }
            }
            s_contacts.Clear();
            s_contacts.UnionWith(now);
            foreach (KeyValuePair<Collider, Collider> p in enter)
            {
                if (p.Key.isTrigger || p.Value.isTrigger)
                {
                    p.Key.gameObject.SendMessage("OnTriggerEnter", p.Value);
                    p.Value.gameObject.SendMessage("OnTriggerEnter", p.Key);
                }
                else
                {
                    p.Key.gameObject.SendMessage("OnCollisionEnter", new Collision(p.Value.gameObject));
                    p.Value.gameObject.SendMessage("OnCollisionEnter", new Collision(p.Key.gameObject));
                }
            }
        }
        #endregion

        #region Destroy
        internal static void QueueDestroy(Object obj)
        {
            if (!ReferenceEquals(obj, null)) s_destroy.Add(obj);
        }

        static void FlushDestroys()
        {
            while (s_destroy.Count > 0)
            {
                Object obj = s_destroy[0];
                s_destroy.RemoveAt(0);
                GameObject go = obj as GameObject;
                if (go != null)
                {
                    go.transform.SetParentRaw(null);
                    Kill(go);
                }
                else if (obj is Component && !(obj is Transform))
                {
                    obj.m_bDestroyed = true;
                    ((Component)obj).gameObject.m_components.Remove((Component)obj);
                }
            }
        }

        static void Kill(GameObject go)
        {
            // No OnDisable or OnDestroy message is sent to the destroyed behaviours, unlike Unity.
            go.m_bDestroyed = true;
            s_scene.Remove(go);
            foreach (Component c in go.m_components)
            {
                c.m_bDestroyed = true;
                if (c is Collider) s_ids.Remove((Collider)c);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                Kill(child.gameObject);
        }
        #endregion
    }
}
