// Engine stand-in: script callbacks and SendMessage by reflection (any access level, declared
// anywhere in the class chain, 0 or 1 parameter), as Unity finds them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_callbacks = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // Methods of that name with at most one parameter, from the most derived class that has any.
        internal static MethodInfo[] Find(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_cache.TryGetValue(type, out byName)) s_cache[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            found = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                List<MethodInfo> list = new List<MethodInfo>();
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
                if (list.Count > 0) { found = list.ToArray(); break; }
            }
            byName[name] = found;
            return found;
        }

        // A parameterless callback (Awake, Start, Update ...).
        internal static MethodInfo FindCallback(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_callbacks.TryGetValue(type, out byName)) s_callbacks[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo found;
            if (byName.TryGetValue(name, out found)) return found;
            found = null;
            foreach (MethodInfo m in Find(type, name))
                if (m.GetParameters().Length == 0) { found = m; break; }
            byName[name] = found;
            return found;
        }

        internal static object InvokeLogged(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError((e.InnerException ?? e).ToString());
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            return null;
        }

        // Calls methodName on one behaviour. Returns whether a method was found and called.
        // A method returning IEnumerator is started as a coroutine, as Unity does.
        internal static bool Call(MonoBehaviour mb, string methodName, object value, bool startCoroutine = true)
        {
            MethodInfo[] methods = Find(mb.GetType(), methodName);
            if (methods.Length == 0) return false;
            MethodInfo chosen = null;
            object[] args = null;
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value))
                {
                    chosen = m; args = new object[] { value }; break;
                }
            }
            if (chosen == null)
                foreach (MethodInfo m in methods)
                    if (m.GetParameters().Length == 0) { chosen = m; break; }
            if (chosen == null && value == null)
            {
                MethodInfo m = methods[0];
                Type pt = m.GetParameters()[0].ParameterType;
                chosen = m;
                args = new object[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
            }
            if (chosen == null)
            {
                Debug.LogError("SendMessage " + methodName + ": no overload of " + mb.GetType().Name + " takes " + value.GetType().Name);
                return false;
            }
            object result = InvokeLogged(mb, chosen, args);
            IEnumerator routine = result as IEnumerator;
            if (routine != null && startCoroutine && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
                mb.StartCoroutine(routine);
            return true;
        }

        /// <summary>
        /// Unlike Unity's SendMessage, whose default RequireReceiver option logs an error when no
        /// component has the method, this only returns false and logs nothing.
        /// </summary>
        internal static bool Send(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed) continue;
                if (Call(mb, methodName, value)) received = true;
            }
            return received;
        }
    }
}
