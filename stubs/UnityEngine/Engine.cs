// Engine stand-in: internal object registry and lifecycle (Awake/OnEnable/OnDisable/OnDestroy,
// activation, destruction, Instantiate) shared by the other engine stand-in files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static bool s_needsCompact;
        static List<Object> s_pendingDestroy = new List<Object>();
        static List<KeyValuePair<Object, float>> s_timedDestroy = new List<KeyValuePair<Object, float>>();

        // Deferred Awake/OnEnable (PrefabBuilder.DeferAwake, Instantiate, prefab building).
        static int s_deferDepth;
        static bool s_deferInterleaved;
        static List<MonoBehaviour> s_deferred = new List<MonoBehaviour>();
        static HashSet<MonoBehaviour> s_deferredSet = new HashSet<MonoBehaviour>();

        internal static void Register(GameObject go) { s_objects.Add(go); }

        internal static GameObject[] SceneObjects()
        {
            List<GameObject> list = new List<GameObject>(s_objects.Count);
            foreach (GameObject go in s_objects)
                if (!go.m_destroyed && !go.m_asset) list.Add(go);
            return list.ToArray();
        }

        // Objects of a type: GameObjects or components. Without includeAll only those on active
        // scene objects (FindObjectOfType); with it also inactive and prefab ones.
        internal static IEnumerable<Object> FindObjects(Type type, bool includeAll)
        {
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_destroyed) continue;
                if (!includeAll && !go.activeInHierarchy) continue;
                if (wantGo) { yield return go; continue; }
                foreach (Component c in go.m_components.ToArray())
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- components and callbacks ----

        internal static Component AddComponent(GameObject go, Type type, bool withRequired = true)
        {
            if (type == null) throw new ArgumentNullException("componentType");
            if (!typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException("AddComponent: " + type.FullName + " is not a Component");
            if (type == typeof(Transform)) return go.m_transform;
            if (type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent: cannot add abstract type " + type.FullName);
                return null;
            }
            if (withRequired)
            {
                // Only the attribute's first type is added here. Unity adds every type a
                // RequireComponent names, so a component that needs two others gets just one of
                // them from this stub.
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (rc.m_Type0 != null && go.FindComponent(rc.m_Type0) == null && !rc.m_Type0.IsAbstract) AddComponent(go, rc.m_Type0);
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            c.m_gameObject = go;
            go.m_components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                s_behaviours.Add(mb);
                Activate(mb);
            }
            return c;
        }

        internal static object Invoke(MonoBehaviour mb, string method)
        {
            MethodInfo m = Messages.FindCallback(mb.GetType(), method);
            if (m == null) return null;
            return Messages.InvokeLogged(mb, m, null);
        }

        // The object became (or is) active: Awake once, then OnEnable when enabled.
        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.m_destroyed || mb.m_gameObject == null || !mb.m_gameObject.activeInHierarchy) return;
            if (s_deferDepth > 0)
            {
                if (s_deferredSet.Add(mb)) s_deferred.Add(mb);
                return;
            }
            AwakeAndEnable(mb);
        }

        static void AwakeOnly(MonoBehaviour mb)
        {
            if (mb.m_awoken || mb.m_destroyed || !mb.m_gameObject.activeInHierarchy) return;
            mb.m_awoken = true;
            Invoke(mb, "Awake");
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            AwakeOnly(mb);
            if (mb.m_destroyed || !mb.m_enabled || mb.m_onEnableCalled || !mb.m_gameObject.activeInHierarchy) return;
            mb.m_onEnableCalled = true;
            Invoke(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_onEnableCalled) return;
            mb.m_onEnableCalled = false;
            Invoke(mb, "OnDisable");
        }

        sealed class DeferScope : IDisposable
        {
            bool m_disposed;
            public void Dispose()
            {
                if (m_disposed) return;
                m_disposed = true;
                EndDefer();
            }
        }

        // interleaved: Awake+OnEnable per component (Instantiate, as Unity); otherwise every Awake
        // first, then every OnEnable (a scene built by the host).
        internal static IDisposable Defer(bool interleaved)
        {
            if (s_deferDepth == 0) s_deferInterleaved = interleaved;
            s_deferDepth++;
            return new DeferScope();
        }

        static void EndDefer()
        {
            if (--s_deferDepth > 0) return;
            List<MonoBehaviour> list = s_deferred;
            s_deferred = new List<MonoBehaviour>();
            s_deferredSet.Clear();
            if (s_deferInterleaved)
            {
                foreach (MonoBehaviour mb in list) AwakeAndEnable(mb);
            }
            else
            {
                foreach (MonoBehaviour mb in list) AwakeOnly(mb);
                foreach (MonoBehaviour mb in list) AwakeAndEnable(mb);
            }
        }

        static void CollectBehaviours(GameObject go, bool onlyActiveSelf, List<MonoBehaviour> list)
        {
            if (onlyActiveSelf && !go.m_activeSelf) return;
            foreach (Component c in go.m_components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed) list.Add(mb);
            }
            foreach (Transform t in go.m_transform.m_children.ToArray())
                CollectBehaviours(t.m_gameObject, onlyActiveSelf, list);
        }

        internal static void ActivateTree(GameObject go)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            CollectBehaviours(go, true, list);
            using (Defer(true))
            {
                foreach (MonoBehaviour mb in list) Activate(mb);
            }
        }

        internal static void DeactivateTree(GameObject go)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            CollectBehaviours(go, false, list);
            foreach (MonoBehaviour mb in list)
            {
                Disable(mb);
                Coroutines.StopAll(mb);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) s_timedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else if (!s_pendingDestroy.Contains(obj)) s_pendingDestroy.Add(obj);
        }

        internal static void ProcessDestroys()
        {
            if (s_timedDestroy.Count > 0)
            {
                float now = Time.time;
                for (int i = s_timedDestroy.Count - 1; i >= 0; i--)
                {
                    if (s_timedDestroy[i].Value <= now)
                    {
                        s_pendingDestroy.Add(s_timedDestroy[i].Key);
                        s_timedDestroy.RemoveAt(i);
                    }
                }
            }
            int guard = 0;
            while (s_pendingDestroy.Count > 0 && guard++ < 100)
            {
                Object[] batch = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<MonoBehaviour> list = new List<MonoBehaviour>();
                CollectBehaviours(go, false, list);
                foreach (MonoBehaviour mb in list) Disable(mb);
                foreach (MonoBehaviour mb in list)
                {
                    Coroutines.StopAll(mb);
                    if (mb.m_awoken && !mb.m_destroyed) Invoke(mb, "OnDestroy");
                }
                MarkDestroyed(go);
                Transform p = go.m_transform.m_parent;
                if (p != null) p.m_children.Remove(go.m_transform);
                s_needsCompact = true;
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Disable(mb);
                    Coroutines.StopAll(mb);
                    if (mb.m_awoken && !mb.m_destroyed) Invoke(mb, "OnDestroy");
                }
                c.m_destroyed = true;
                if (c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
                s_needsCompact = true;
                return;
            }
            obj.m_destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            foreach (Component c in go.m_components) c.m_destroyed = true;
            foreach (Transform t in go.m_transform.m_children) MarkDestroyed(t.m_gameObject);
        }

        internal static void Compact()
        {
            if (!s_needsCompact) return;
            s_needsCompact = false;
            s_objects.RemoveAll(o => o.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcGo == null && srcComp == null)
            {
                Object copy = original is Material ? new Material((Material)original) : original.CloneObject();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            if (srcGo == null) srcGo = srcComp.m_gameObject;

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            using (Defer(true))
            {
                root = CloneTree(srcGo, null, map, pairs);
                root.name = srcGo.name + "(Clone)";
                // Without a given position, the root keeps the original's local position and
                // rotation and gets no parent. Unity gives a clone without a parent the original's
                // world position and rotation, so the two differ when the original sits under a
                // moved, turned or scaled parent.
                if (position.HasValue) root.m_transform.m_localPosition = position.Value;
                if (rotation.HasValue) root.m_transform.m_localRotation = rotation.Value;
                foreach (KeyValuePair<Component, Component> p in pairs)
                    Cloner.CopyFields(p.Key, p.Value, map);
            }
            if (srcComp != null) return (Object)map[srcComp];
            return root;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name, false);
            go.m_built = src.m_built;
            go.m_activeSelf = src.m_activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            Transform t = go.m_transform;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
            }
            t.m_localPosition = src.m_transform.m_localPosition;
            t.m_localRotation = src.m_transform.m_localRotation;
            t.m_localScale = src.m_transform.m_localScale;
            map[src] = go;
            map[src.m_transform] = t;
            foreach (Component c in src.m_components.ToArray())
            {
                if (c is Transform || c.m_destroyed) continue;
                Component nc = AddComponent(go, c.GetType(), false);
                if (nc == null) continue;
                Behaviour nb = nc as Behaviour;
                if (nb != null) nb.m_enabled = ((Behaviour)c).m_enabled;
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in src.m_transform.m_children.ToArray())
                if (!child.m_destroyed) CloneTree(child.m_gameObject, t, map, pairs);
            return go;
        }

        // ---- reset ----

        internal static void ResetAll()
        {
            s_deferDepth = 0;
            s_deferred.Clear();
            s_deferredSet.Clear();
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_destroyed || go.m_transform.m_parent != null) continue;
                try { DestroyNow(go); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }
            foreach (GameObject go in s_objects) MarkDestroyed(go);
            s_objects.Clear();
            s_behaviours.Clear();
            s_pendingDestroy.Clear();
            s_timedDestroy.Clear();
            s_needsCompact = false;
        }
    }
}
