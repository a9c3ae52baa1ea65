// Stand-in for Unity's engine (UnityEngine.dll): Object.Instantiate's copying of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var comp = original as Component;
            var go = comp != null ? comp.go : original as GameObject;
            if (go == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(go, null, map);
            root.name = go.name + "(Clone)";
            if (position.HasValue) root.tr.position = position.Value;
            if (rotation.HasValue) root.tr.rotation = rotation.Value;
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            if (root.activeInHierarchy) Frame.ActiveChanged(root);
            return (Object)map[comp != null ? (object)comp : go];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name);
            map[src] = g;
            map[src.tr] = g.tr;
            g.activeSelf = src.activeSelf;
            g.layer = src.layer;
            if (parent != null) { g.tr.parentTr = parent; parent.children.Add(g.tr); }
            g.tr.localPosition = src.tr.localPosition;
            g.tr.localRotation = src.tr.localRotation;
            g.tr.localScale = src.tr.localScale;
            foreach (var c in src.comps)
                if (!(c is Transform) && !c.destroyed) map[c] = g.Attach(c.GetType());
            foreach (var child in src.tr.children) CopyTree(child.go, g.tr, map);
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    var v = f.GetValue(from);
                    // Like Unity, what it does not serialize (dictionaries, sets, delegates) stays as the copy's constructor made it.
                    if (v is Delegate || (v is IEnumerable && !(v is string) && !(v is Array) && !IsList(v.GetType()))) continue;
                    f.SetValue(to, Remap(v, map));
                }
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // References into the copied hierarchy point at the copies; arrays and lists are copied.
        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object copy;
            if (map.TryGetValue(v, out copy)) return copy;
            var type = v.GetType();
            if (type.IsArray && !type.GetElementType().IsValueType)
            {
                var a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            if (type.IsArray) return ((Array)v).Clone();
            if (IsList(type))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)v) l.Add(Remap(x, map));
                return l;
            }
            // Any other reference, such as an instance of a plain class, is returned as the same
            // object, so the original and the copy share it. Unity instead copies a serializable
            // class by value, giving the copy its own instance.
            return v;
        }
    }
}
