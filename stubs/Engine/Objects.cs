// Stand-in for the game engine's object model (UnityEngine): objects, components, the transform hierarchy,
// behaviours with coroutines, and serialization as the engine does it. Only what the launcher's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, equality is not overloaded, so a destroyed object still compares unequal to
    /// null.
    /// </summary>
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        internal bool IsDestroyed => destroyed || (this is Component component && component.gameObject.destroyed);

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Serialization.Instantiate(original, parent);

        public override string ToString() => name + " (" + GetType().Name + ")";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool isRoot)
        {
            this.name = name;
            // Unity gives a new GameObject a plain Transform; this stub always gives it a
            // RectTransform.
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            if (isRoot) Engine.rootList.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unlike Unity, deactivating calls no OnDisable, and only a change from inactive to active
        /// in the hierarchy calls anything.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) Engine.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            Serialization.Fill(component, 0);
            components.Add(component);
            if (activeInHierarchy && component is Behaviour behaviour) Engine.Enable(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public void SendMessage(string methodName)
        {
            // A method no behaviour has is silently skipped here, whereas Unity's default
            // SendMessage logs an error when nothing receives it.
            foreach (var behaviour in GetComponents<MonoBehaviour>()) Engine.Call(behaviour, methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        /// <summary>
        /// These are independent fields here; Unity derives position and localPosition from each
        /// other and the parent, and SetParent does not adjust them.
        /// </summary>
        public Vector3 position;
        public Vector3 localPosition;
        public Vector3 eulerAngles;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount => children.Count;

        public void SetParent(Transform newParent)
        {
            bool was = gameObject.activeInHierarchy;
            Attach(newParent);
            if (!was && gameObject.activeInHierarchy) Engine.Activate(gameObject);
        }

        internal void Attach(Transform newParent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.rootList.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Engine.rootList.Add(gameObject);
        }

        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parentTransform == null ? Engine.rootList.IndexOf(gameObject) : parentTransform.children.IndexOf(this);

        public void SetAsFirstSibling()
        {
            // A root object keeps its place here, whereas Unity moves it to the front of the
            // scene's roots.
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(0, this);
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>
        /// Empty here, so no layout is recalculated.
        /// </summary>
        public void ForceUpdateRectTransforms()
        {
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken;
        internal bool started;
    }

    public class Coroutine
    {
        internal readonly IEnumerator routine;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            if (routine.MoveNext()) coroutines.Add(coroutine);
            return coroutine;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            // Unlike Unity's CreateInstance, no Awake or OnEnable is called on the new asset.
            var instance = new T();
            Serialization.Fill(instance, 0);
            return instance;
        }
    }

    /// <summary>
    /// What the engine's serializer does: fills the serialized fields a new component or asset leaves null,
    /// and copies objects with their hierarchy, pointing references inside the copy at the copies.
    /// </summary>
    internal static class Serialization
    {
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly)
                        yield return field;
                }
            }
        }

        private static bool IsSerializableClass(Type type) =>
            type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) &&
            !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) &&
            type.Namespace?.StartsWith("System") != true && type.GetConstructor(Type.EmptyTypes) != null;

        internal static void Fill(object target, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (type == typeof(string) && value == null) field.SetValue(target, "");
                else if (type.IsArray && value == null) field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value == null) field.SetValue(target, Activator.CreateInstance(type));
                else if (IsSerializableClass(type) && value == null)
                {
                    value = Activator.CreateInstance(type);
                    Fill(value, depth + 1);
                    field.SetValue(target, value);
                }
                else if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace?.StartsWith("System") != true)
                {
                    Fill(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            }
            copy.transform.Attach(parent);
            if (copy.activeInHierarchy) Engine.Activate(copy);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, false);
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, map).transform.Attach(copy.transform);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo field in SerializedFields(from.GetType()))
                field.SetValue(to, Remap(field.GetValue(from), map));
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Events.UnityEventBase unityEvent) return unityEvent.Copy(map);
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Instances of serializable classes are shared between original and clone here,
            // whereas Unity copies them by value.
            return value;
        }
    }
}
