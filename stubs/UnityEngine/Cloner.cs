// Stand-in for Unity's Instantiate: a deep copy of a hierarchy and its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)Serialization.Create(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = Build(src, map);
            foreach (var kv in map)
                if (kv.Key is Component c) CopyFields(c, kv.Value, map, 0);
            root.m_Name = src.m_Name + "(Clone)";
            var t = root.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (parent.gameObject.IsAsset) root.IsAsset = true;
            }
            else Transform.s_Roots.Add(t);
            if (position.HasValue)
            {
                t.rotation = rotation.Value;
                t.position = position.Value;
            }
            else if (worldStays || parent == null)
            {
                // Without a parent the copy keeps the original's world position and rotation.
                if (parent != null)
                {
                    Vector3 ls = src.transform.lossyScale, ps = parent.lossyScale;
                    t.m_LocalScale = new Vector3(ps.x == 0 ? 0 : ls.x / ps.x, ps.y == 0 ? 0 : ls.y / ps.y, ps.z == 0 ? 0 : ls.z / ps.z);
                }
                t.rotation = src.transform.rotation;
                t.position = src.transform.position;
            }
            Lifecycle.Refresh(root);
            return original is Component oc ? (Object)map[oc] : root;
        }

        /// <summary>Makes the objects and (constructed, not yet filled) components of the copy.</summary>
        static GameObject Build(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_Name, src.transform.GetType(), false)
            {
                tag = src.tag, layer = src.layer, m_ActiveSelf = src.m_ActiveSelf,
            };
            map[src] = go;
            map[src.transform] = go.transform;
            for (int i = 1; i < src.m_Components.Count; i++)
            {
                var sc = src.m_Components[i];
                if (sc.m_Destroyed) continue;
                var c = (Component)Serialization.Create(sc.GetType());
                c.m_GameObject = go;
                go.m_Components.Add(c);
                map[sc] = c;
            }
            foreach (var child in src.transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                var cg = Build(child.gameObject, map);
                cg.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cg.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var sf in Serialization.Fields(from.GetType(), true))
            {
                var f = sf.Field;
                object v = Copy(f.GetValue(from), map, depth);
                if (v == null && !sf.StandIn) v = Serialization.DefaultFor(f.FieldType, depth);
                f.SetValue(to, v);
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth), i);
                return na;
            }
            if (Serialization.IsList(t))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t, src.Count);
                foreach (var e in src) nl.Add(Copy(e, map, depth));
                return nl;
            }
            if (t.IsValueType && t.Assembly == typeof(Cloner).Assembly) return v;
            if (depth < 8 && Serialization.IsCustom(t))
            {
                var copy = Serialization.Create(t);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return v;
        }
    }
}
