// Stand-in for UnityEngine.Resources (not Unity's code): reads Resources/<name>.json (format in README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static int sLoading;
        static readonly Dictionary<string, GameObject> sPrefabs = new();
        static readonly Dictionary<string, Type> sTypes = new();

        public static T Load<T>(string path) where T : Object
        {
            // Reads <path>.json from a Resources folder beside the program, where Unity loads
            // built assets; a missing file gives null in both.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            if (typeof(T) == typeof(TextAsset)) return new TextAsset { text = File.ReadAllText(file) } as T;
            if (!sPrefabs.TryGetValue(path, out GameObject prefab))
            {
                var links = new List<Action>();
                sLoading++;
                sPrefabs[path] = prefab = Build(JsonDocument.Parse(File.ReadAllText(file)).RootElement, null, null, links);
                links.ForEach(link => link());
                sLoading--;
            }
            return prefab as T;
        }

        static GameObject Build(JsonElement e, Transform parent, GameObject root, List<Action> links)
        {
            var g = new GameObject(e.GetProperty("name").GetString());
            root ??= g;
            g.transform.SetParent(parent);
            if (e.TryGetProperty("active", out JsonElement active)) g.SetActive(active.GetBoolean());
            if (e.TryGetProperty("pos", out JsonElement pos)) g.transform.mPos = new Vector2(pos[0].GetSingle(), pos[1].GetSingle());
            if (e.TryGetProperty("size", out JsonElement size)) g.transform.mSize = new Vector2(size[0].GetSingle(), size[1].GetSingle());
            if (e.TryGetProperty("components", out JsonElement components))
                foreach (JsonProperty c in components.EnumerateObject())
                {
                    Component comp = g.AddComponent(FindType(c.Name));
                    foreach (JsonProperty f in c.Value.EnumerateObject())
                    {
                        FieldInfo field = comp.GetType().GetField(f.Name);
                        // Only public fields are set, by name; Unity also fills private fields
                        // marked SerializeField.
                        if (!typeof(Object).IsAssignableFrom(field.FieldType)) field.SetValue(comp, f.Value.Deserialize(field.FieldType));
                        else
                        {
                            string target = f.Value.GetString();
                            links.Add(() => field.SetValue(comp, Resolve(target, root, field.FieldType)));
                        }
                    }
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray()) Build(child, g.transform, root, links);
            return g;
        }

        static Object Resolve(string target, GameObject root, Type type)
        {
            if (target.StartsWith("@")) return Load<GameObject>(target.Substring(1));
            Transform t = target == "" ? root.transform : root.transform.Find(target);
            return type == typeof(GameObject) ? t.gameObject : t.gameObject.GetComponent(type);
        }

        static Type FindType(string name)
        {
            if (!sTypes.TryGetValue(name, out Type type))
                sTypes[name] = type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => a.IsDynamic ? Type.EmptyTypes : a.GetExportedTypes())
                    .First(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
            return type;
        }
    }
}
