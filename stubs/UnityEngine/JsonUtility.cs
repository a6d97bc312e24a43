// Stand-in for UnityEngine.JsonUtility: Newtonsoft.Json with Unity's serialization rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MaxDepth = 64,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // This stub creates an instance for any type, including subclasses of
            // UnityEngine.Object. Unity's FromJson throws an ArgumentException for types that
            // derive from UnityEngine.Object, such as MonoBehaviour or ScriptableObject.
            object obj = Serialization.Create(type);
            JsonConvert.PopulateObject(json, obj, s_Settings);
            Serialization.FillNulls(obj, 0);
            return obj;
        }

        /// <summary>Only fields Unity serializes: public or [SerializeField], not [NonSerialized], of serializable types;
        /// null strings, lists and serializable classes are written as "", [] and {}.</summary>
        sealed class UnityFieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                foreach (var f in Serialization.Fields(objectType)) list.Add(f.Field);
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                var inner = p.ValueProvider;
                var type = ((FieldInfo)member).FieldType;
                p.ValueProvider = new NullFilling(inner, type);
                return p;
            }
        }

        sealed class NullFilling : IValueProvider
        {
            readonly IValueProvider m_Inner;
            readonly Type m_Type;
            public NullFilling(IValueProvider inner, Type type) { m_Inner = inner; m_Type = type; }
            public void SetValue(object target, object value) => m_Inner.SetValue(target, value);
            public object GetValue(object target) => m_Inner.GetValue(target) ?? Serialization.DefaultFor(m_Type, 0);
        }
    }

    /// <summary>Unity's serialization rules, shared by JsonUtility and Instantiate.</summary>
    internal static class Serialization
    {
        internal readonly struct SField
        {
            public readonly FieldInfo Field;
            public readonly bool StandIn;   // declared in the stand-in: every field but [NonSerialized] is copied
            public SField(FieldInfo f, bool standIn) { Field = f; StandIn = standIn; }
        }

        static readonly Assembly s_StandIn = typeof(Serialization).Assembly;
        static readonly Dictionary<(Type, bool), SField[]> s_Fields = new Dictionary<(Type, bool), SField[]>();

        /// <summary>The fields Unity serializes on the type (game rules for every field).</summary>
        internal static SField[] Fields(Type type) => Fields(type, false);

        /// <summary>With <paramref name="standInRule"/>, fields declared in the stand-in itself are all taken
        /// except [NonSerialized] ones (they stand for the engine's own serialized state).</summary>
        internal static SField[] Fields(Type type, bool standInRule)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue((type, standInRule), out var arr)) return arr;
                var list = new List<SField>();
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        bool standIn = standInRule && t.Assembly == s_StandIn;
                        if (standIn) { list.Add(new SField(f, true)); continue; }
                        if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                        if (IsSerializable(f.FieldType)) list.Add(new SField(f, false));
                    }
                return s_Fields[(type, standInRule)] = list.ToArray();
            }
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
            return IsCustom(t);
        }

        static bool IsElement(Type t) => !t.IsArray && !IsList(t) && IsSerializable(t);

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>A [Serializable] class or struct of the game or the stand-in (Unity's own value types too).</summary>
        internal static bool IsCustom(Type t)
        {
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsValueType ? t.Assembly == s_StandIn || t.IsDefined(typeof(SerializableAttribute), false)
                                 : t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        /// <summary>What Unity reads back for a null field: "" for a string, an empty list or array,
        /// a new instance of a serializable class (up to Unity's depth limit).</summary>
        internal static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && IsCustom(t) && depth < 7)
            {
                var o = Create(t);
                FillNulls(o, depth + 1);
                return o;
            }
            return null;
        }

        /// <summary>Replaces null serialized fields by what Unity reads back for them.</summary>
        internal static void FillNulls(object obj, int depth)
        {
            if (obj == null || depth > 7 || obj is Object) return;
            foreach (var sf in Fields(obj.GetType()))
            {
                var f = sf.Field;
                object v = f.GetValue(obj);
                if (v == null) { f.SetValue(obj, DefaultFor(f.FieldType, depth)); continue; }
                if (v is IList list && !(v is Array && f.FieldType.GetElementType().IsValueType))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == null) { var d = DefaultFor(ElementType(f.FieldType), depth + 1); if (d != null) list[i] = d; }
                        else if (!(list[i] is Object) && IsCustom(list[i].GetType()) && !list[i].GetType().IsValueType) FillNulls(list[i], depth + 1);
                    }
                }
                else if (!f.FieldType.IsValueType && !(v is Object) && IsCustom(f.FieldType)) FillNulls(v, depth + 1);
            }
        }

        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
    }
}
