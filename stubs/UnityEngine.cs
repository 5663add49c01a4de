// Stand-in for UnityEngine (not Unity's code): the objects, components and frame loop the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDead, mDestroying;
        public virtual string name { get; set; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.mDead;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!Alive(a) && !Alive(b));
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Destroying a component removes its whole GameObject here; Unity destroys only that
        /// component. Both wait until the end of the frame.
        /// </summary>
        public static void Destroy(Object o) => Engine.Destroy((o as GameObject) ?? ((Component)o).gameObject);

        // Deep copy of the tree; fields that point inside it are remapped to the copy.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Behaviour)
                    for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            object v = f.GetValue(pair.Key);
                            if (v is Object o) f.SetValue(pair.Value, map.TryGetValue(o, out Object m) ? m : o);
                            else if (f.FieldType.IsValueType || f.FieldType == typeof(string)) f.SetValue(pair.Value, v);
                        }
            copy.transform.SetParent(parent);
            return copy;
        }

        static GameObject Clone(GameObject g, Dictionary<Object, Object> map)
        {
            var c = new GameObject(g.name) { mActive = g.mActive };
            map[g] = c;
            map[g.transform] = c.transform;
            c.transform.mPos = g.transform.mPos;
            c.transform.mSize = g.transform.mSize;
            c.transform.localScale = g.transform.localScale;
            foreach (Component comp in g.mComponents.Skip(1)) map[comp] = c.AddComponent(comp.GetType());
            foreach (Transform child in g.transform.mChildren) Clone(child.gameObject, map).transform.SetParent(c.transform);
            return c;
        }
    }

    public class GameObject : Object
    {
        internal bool mActive = true, mAsset = Resources.sLoading > 0;
        internal readonly List<Component> mComponents = new();
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(RectTransform));
            if (!mAsset) Engine.sObjects.Add(this);
        }

        public bool activeSelf => mActive;
        public bool activeInHierarchy => mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes: there is no OnEnable or OnDisable, and Awake waits for the next
        /// step.
        /// </summary>
        public void SetActive(bool value) => mActive = value;

        public T GetComponent<T>() => mComponents.OfType<T>().FirstOrDefault();
        internal Component GetComponent(Type t) => mComponents.FirstOrDefault(t.IsInstanceOfType);

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            T found = GetComponent<T>();
            foreach (Transform child in transform.mChildren)
                if (found == null) found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.mGo = this;
            mComponents.Add(c);
            // As with Instantiate, Awake is deferred to the next step instead of running inside
            // AddComponent.
            if (c is MonoBehaviour b && !mAsset) Engine.sBehaviours.Add(b);
            return c;
        }
    }

    public class Component : Object
    {
        internal GameObject mGo;
        public GameObject gameObject => mGo;
        public Transform transform => mGo.transform;
        public override string name { get => mGo.name; set => mGo.name = value; }
        public T GetComponent<T>() => mGo.GetComponent<T>();
        public T GetComponentInChildren<T>() => mGo.GetComponentInChildren<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken, mStarted;

        /// <summary>
        /// Starts even on an inactive object, where Unity refuses to start a coroutine.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            Engine.sCoroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.sCoroutines)
                if (c.mOwner == this) c.mDone = true;
        }
    }

    // A yielded IEnumerator runs nested at once; null resumes next frame.
    public class Coroutine
    {
        internal readonly MonoBehaviour mOwner;
        internal bool mDone;
        readonly Stack<IEnumerator> mStack = new();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            mStack.Push(routine);
        }

        internal void Advance()
        {
            while (!mDone)
            {
                // Only destruction of the owner ends a coroutine; Unity also stops them when the
                // object is deactivated.
                if (!mOwner || mStack.Count == 0) { mDone = true; return; }
                IEnumerator top = mStack.Peek();
                // Any other yielded value waits one frame, where Unity's wait instructions such as
                // WaitForSeconds wait their full time.
                if (!top.MoveNext()) mStack.Pop();
                else if (top.Current is IEnumerator inner) mStack.Push(inner);
                else return;
            }
        }
    }

    // Every GameObject's transform is a RectTransform; position = parent position + anchoredPosition.
    public class Transform : Component
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new();
        internal Vector2 mPos, mSize;
        public Vector3 localScale = Vector3.one;

        public Transform parent => mParent;
        public int childCount => mChildren.Count;
        public Transform GetChild(int index) => mChildren[index];
        public Vector3 position => (mParent == null ? Vector3.zero : mParent.position) + (Vector3)mPos;
        public Vector3 InverseTransformPoint(Vector3 point) => point - position;

        public void SetParent(Transform p)
        {
            mParent?.mChildren.Remove(this);
            mParent = p;
            p?.mChildren.Add(this);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string n in path.Split('/'))
                if ((t = t.mChildren.FirstOrDefault(c => c.name == n)) == null) return null;
            return t;
        }

        public int GetSiblingIndex() => mParent == null ? 0 : mParent.mChildren.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            mParent.mChildren.Remove(this);
            mParent.mChildren.Insert(Math.Min(index, mParent.mChildren.Count), this);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchoredPosition { get => mPos; set => mPos = value; }
        public Vector2 sizeDelta { get => mSize; set => mSize = value; }
        /// <summary>
        /// Offsets are taken around the centre, as if both anchors sat at a centred pivot, and
        /// scale plays no part.
        /// </summary>
        public Vector2 offsetMin { get => mPos - mSize * 0.5f; set => SetOffsets(value, offsetMax); }
        public Vector2 offsetMax { get => mPos + mSize * 0.5f; set => SetOffsets(offsetMin, value); }
        public Rect rect => new Rect { width = mSize.x, height = mSize.y };

        void SetOffsets(Vector2 min, Vector2 max)
        {
            mPos = (min + max) * 0.5f;
            mSize = max - min;
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Vertical) mSize.y = size;
            else mSize.x = size;
        }
    }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// Empty here; Unity updates every canvas's layout.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    // The frame loop: Awake and Start by reflection, coroutines, then destroys at the end of the frame.
    public static class Engine
    {
        internal static readonly List<GameObject> sObjects = new();
        internal static readonly List<MonoBehaviour> sBehaviours = new();
        internal static readonly List<Coroutine> sCoroutines = new();
        static readonly List<GameObject> sDestroyed = new();

        public static bool Idle => sCoroutines.Count == 0 && sDestroyed.Count == 0 && sBehaviours.All(b => b.mStarted || !b.gameObject.activeInHierarchy);

        public static void Step()
        {
            List<MonoBehaviour> behaviours = sBehaviours.Where(b => b.gameObject.activeInHierarchy).ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.mAwoken).ToList())
            {
                b.mAwoken = true;
                Call(b, "Awake");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => !b.mStarted).ToList())
            {
                b.mStarted = true;
                Call(b, "Start");
            }
            foreach (Coroutine c in sCoroutines.ToList()) c.Advance();
            foreach (GameObject g in sDestroyed.ToList()) Kill(g);
            sDestroyed.Clear();
            sCoroutines.RemoveAll(c => c.mDone || !c.mOwner);
        }

        public static void RunUntilIdle(int maxFrames = 1000)
        {
            for (int i = 0; i < maxFrames && !Idle; i++) Step();
        }

        // Drops the whole scene, so a new one can be built.
        public static void Reset()
        {
            foreach (GameObject g in sObjects.ToList()) Kill(g);
            sCoroutines.Clear();
            sDestroyed.Clear();
        }

        internal static void Destroy(GameObject g)
        {
            g.mDestroying = true;
            sDestroyed.Add(g);
        }

        static void Call(MonoBehaviour b, string method) =>
            b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);

        static void Kill(GameObject g)
        {
            g.transform.SetParent(null);
            foreach (Transform child in g.transform.mChildren.ToList()) Kill(child.gameObject);
            g.mDead = true;
            foreach (Component c in g.mComponents) c.mDead = true;
            sObjects.Remove(g);
            sBehaviours.RemoveAll(b => b.mDead);
        }
    }
}
