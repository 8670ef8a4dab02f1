// Engine stand-in: UnityEngine.GameObject (components, active state, messages, lookups).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_transform;
        internal List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        // Made by the prefab builder (or cloned from such an object): missing children and
        // components are made on demand (see PrefabBuilder).
        internal bool m_built;
        // A prefab asset (from Resources.Load or an AssetBundle): never in the scene, no callbacks.
        internal bool m_asset;
        string m_tag = "Untagged";

        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_asset = asset;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Engine.Register(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }

        public string tag
        {
            get { return m_tag; }
            set { m_tag = value ?? "Untagged"; }
        }

        // ---- active state ----

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_asset || m_destroyed) return false;
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) Engine.ActivateTree(this);
            else Engine.DeactivateTree(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        internal Component FindComponent(Type type)
        {
            for (int i = 0; i < m_components.Count; i++)
            {
                Component c = m_components[i];
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            // For an object made by the prefab builder, a type that is not found is created on the
            // spot by PrefabBuilder.AddMissing, so this stub can return a component that Unity
            // would not have. Unity returns null here.
            if (c == null && m_built) c = PrefabBuilder.AddMissing(this, type);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components)
                if (!c.m_destroyed && c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        internal void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !(m_asset ? m_activeSelf : activeInHierarchy)) return;
            CollectTree(type, includeInactive, list);
        }

        void CollectTree(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !m_activeSelf) return;
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
            foreach (Transform child in m_transform.m_children.ToArray())
                child.m_gameObject.CollectTree(type, includeInactive, list);
        }

        public Component GetComponentInChildren(Type type)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, false, list);
            if (list.Count > 0) return list[0];
            // Children behave the same way: a built object with no active match gets a new
            // component from PrefabBuilder.AddMissing, where Unity returns null.
            if (m_built) return PrefabBuilder.AddMissing(this, type);
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T));
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list);
            T[] result = new T[list.Count];
            for (int i = 0; i < list.Count; i++) result[i] = (T)(object)list[i];
            return result;
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.m_gameObject.activeInHierarchy && !m_asset) continue;
                Component c = t.m_gameObject.FindComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        // Unity 4 shortcut properties.
        public Collider collider { get { return (Collider)GetComponent(typeof(Collider)); } }
        public Camera camera { get { return (Camera)GetComponent(typeof(Camera)); } }

        // ---- messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        bool Broadcast(string methodName, object parameter)
        {
            if (!activeInHierarchy) return false;
            bool received = Messages.Send(this, methodName, parameter);
            foreach (Transform child in m_transform.m_children.ToArray())
                received |= child.m_gameObject.Broadcast(methodName, parameter);
            return received;
        }

        // ---- static lookups ----

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            // In this stub, a tag that is not defined just gives an empty array. Unity throws a
            // UnityException for an undefined tag.
            foreach (GameObject go in Engine.SceneObjects())
                if (go.m_tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }
}
