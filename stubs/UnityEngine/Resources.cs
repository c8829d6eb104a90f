// Stand-in for Unity 4's Resources folder and Object.Instantiate: Unity can't be had here.
// Prefabs are the stand-in's own JSON format (see README): {"name", "layer", "active", "position", "rotation", "scale",
// "components": {"TypeName": {"field": value}}, "children": [...]}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object obj;
            if (s_cache.TryGetValue(path, out obj)) return obj;
            // Only .prefab, .json and .txt files are looked for, so any other kind of asset loads
            // as null in this stub, unlike Unity, which also loads imported textures, audio,
            // materials and similar assets from a Resources folder.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (File.Exists(file + ".prefab"))
                obj = PrefabLoader.Load(File.ReadAllText(file + ".prefab"));
            else if (File.Exists(file + ".json"))
                obj = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".json") };
            else if (File.Exists(file + ".txt"))
                obj = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".txt") };
            s_cache[path] = obj;
            return obj;
        }
    }

    static class PrefabLoader
    {
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        internal static GameObject Load(string json)
        {
            JsonElement root = JsonDocument.Parse(json).RootElement;
            List<KeyValuePair<Component, JsonElement>> fields = new List<KeyValuePair<Component, JsonElement>>();
            GameObject go = Build(root, null, fields);
            foreach (KeyValuePair<Component, JsonElement> f in fields)
                foreach (JsonProperty p in f.Value.EnumerateObject())
                {
                    Type type = f.Key.GetType();
                    FieldInfo fi = type.GetField(p.Name);
                    PropertyInfo pi = fi == null ? type.GetProperty(p.Name) : null;
                    if (fi == null && pi == null)
                        throw new Exception("Prefab " + go.name + ": no field " + type.Name + "." + p.Name);
                    object value = Convert(p.Value, fi != null ? fi.FieldType : pi.PropertyType, go);
                    if (fi != null) fi.SetValue(f.Key, value); else pi.SetValue(f.Key, value);
                }
            return go;
        }

        static GameObject Build(JsonElement e, Transform parent, List<KeyValuePair<Component, JsonElement>> fields)
        {
            GameObject go = new GameObject(e.GetProperty("name").GetString(), true);
            go.transform.SetParentRaw(parent);
            JsonElement v;
            if (e.TryGetProperty("layer", out v))
                go.layer = v.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(v.GetString()) : v.GetInt32();
            if (e.TryGetProperty("active", out v)) go.m_bActiveSelf = v.GetBoolean();
            if (e.TryGetProperty("position", out v)) go.transform.localPosition = Vec(v);
            if (e.TryGetProperty("rotation", out v)) go.transform.localRotation = Quaternion.Euler(Vec(v));
            if (e.TryGetProperty("scale", out v)) go.transform.localScale = Vec(v);
            if (e.TryGetProperty("components", out v))
                foreach (JsonProperty p in v.EnumerateObject())
                {
                    Component c = p.Name == "Transform" ? go.transform : go.AddComponent(FindType(p.Name));
                    fields.Add(new KeyValuePair<Component, JsonElement>(c, p.Value));
                }
            if (e.TryGetProperty("children", out v))
                foreach (JsonElement child in v.EnumerateArray())
                    Build(child, go.transform, fields);
            return go;
        }

        static Type FindType(string name)
        {
            Type type;
            if (s_types.TryGetValue(name, out type)) return type;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in new[] { a.GetType(name), a.GetType("UnityEngine." + name) })
                    if (t != null && typeof(Component).IsAssignableFrom(t)) type = t;
            if (type == null) throw new Exception("Prefab component type not found: " + name);
            return s_types[name] = type;
        }

        static Vector3 Vec(JsonElement v) { return new Vector3(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle()); }

        static object Convert(JsonElement v, Type type, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(int)) return v.GetInt32();
            if (type == typeof(float)) return v.GetSingle();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type == typeof(string)) return v.GetString();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (type == typeof(Vector3)) return Vec(v);
            if (type == typeof(Color)) return new Color(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle(), v.GetArrayLength() > 3 ? v[3].GetSingle() : 1f);
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), v.GetArrayLength());
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(Convert(v[i], type.GetElementType(), root), i);
                return array;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string path = v.GetString();
                GameObject go = path.StartsWith("@") ? Resources.Load(path.Substring(1)) as GameObject : Child(root, path);
                if (go == null) throw new Exception("Prefab " + root.name + ": no object " + path);
                return type == typeof(GameObject) ? go : (type == typeof(Transform) ? go.transform : (object)go.GetComponent(type));
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // A reference to an asset such as a material or texture gets a new empty instance
                // that carries only the name, unlike Unity, where the field points to the real
                // shared asset with its data.
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.name = v.GetString();
                return asset;
            }
            // A serializable class: its public fields from a JSON object.
            object obj = Activator.CreateInstance(type);
            foreach (JsonProperty p in v.EnumerateObject())
            {
                FieldInfo fi = type.GetField(p.Name);
                fi.SetValue(obj, Convert(p.Value, fi.FieldType, root));
            }
            return obj;
        }

        static GameObject Child(GameObject root, string path)
        {
            Transform t = root.transform;
            if (path.Length > 0)
                foreach (string name in path.Split('/'))
                    t = t.m_children.Find(c => c.name == name);
            return t == null ? null : t.gameObject;
        }
    }

    /// <summary>Object.Instantiate: clones the hierarchy, copies serialized fields, re-points references into the clone.</summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            Component comp = original as Component;
            GameObject src = comp != null ? comp.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(src, null, map);
            clone.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Key is Component && !(kv.Key is Transform))
                    CopyFields(kv.Key, kv.Value, map);
            clone.transform.position = position.HasValue ? position.Value : src.transform.position;
            clone.transform.rotation = rotation.HasValue ? rotation.Value : src.transform.rotation;
            if (clone.activeSelf) StandIn.AwakeTree(clone);
            return comp != null ? map[comp] : clone;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            go.layer = src.layer;
            go.m_bActiveSelf = src.m_bActiveSelf;
            go.transform.SetParentRaw(parent);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_bDestroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_go = go;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_children)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (Serialized(f.FieldType))
                        f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        // What Unity serializes: primitives, enums, strings, its structs, object references, arrays and lists of
        // those, and [Serializable] classes. Everything else gets the clone's own field initializer.
        static bool Serialized(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            // Of Unity's structs only these four count, so fields such as Rect, Vector4 or Bounds
            // are not copied by this stub's Instantiate, while Unity copies them.
            if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Quaternion) || type == typeof(Color)) return true;
            if (type.IsArray) return Serialized(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(type.GetGenericArguments()[0]);
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type);
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type type = value.GetType();
            if (type.IsArray)
            {
                Array src = (Array)value, dst = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), map), i);
                return dst;
            }
            if (value is IList && type.IsGenericType)
            {
                IList dst = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) dst.Add(Copy(item, map));
                return dst;
            }
            if (type.IsClass && type != typeof(string))
            {
                object dst = Activator.CreateInstance(type);
                CopyFields(value, dst, map);
                return dst;
            }
            return value;
        }
    }
}
