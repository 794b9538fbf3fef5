// Stand-in for UnityEngine.Object and ScriptableObject (Unity engine API, not available here): ids, Unity's null rule, Destroy, DontDestroyOnLoad, Instantiate, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        readonly int m_Id = ++s_NextId;
        readonly int m_Generation = EngineLoop.Generation;
        internal bool m_Destroyed;
        string m_Name = "";

        // EngineLoop.Reset makes every object made before it read as destroyed.
        internal bool IsDestroyed => m_Destroyed || m_Generation != EngineLoop.Generation;

        public virtual string name { get => m_Name; set => m_Name = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => m_Id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => (object)o == null || o.IsDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => m_Id;

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj))
                EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
                EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go))
                return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SceneManager.MoveToDontDestroyOnLoad(go);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in SceneManager.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    return go;
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c))
                        return c;
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = SourceOf(original);
            return Clone(original, source, source.transform.position, source.transform.rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, SourceOf(original), position, rotation);
        }

        static GameObject SourceOf(Object original)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            // Unlike Unity, which also clones a ScriptableObject or any other asset, this stub
            // copies GameObjects and Components only and throws for anything else.
            if (go == null)
                throw new NotSupportedException("Instantiate copies GameObjects and Components only: " + original);
            return go;
        }

        static T Clone<T>(T original, GameObject source, Vector3 position, Quaternion rotation) where T : Object
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component)pair.Value, map);

            root.name = source.name + "(Clone)";
            root.transform.localPosition = position;
            root.transform.localRotation = rotation;
            SceneManager.AddRoot(root);
            EngineLoop.Activate(root);
            return (T)map[original];
        }

        // The copies are made outside every scene, so that no message runs before all fields are set.
        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, null);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.hideFlags = source.hideFlags;
            copy.SetActiveRaw(source.activeSelf);
            map[source] = copy;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform t)
                {
                    if (t is RectTransform rt)
                        ((RectTransform)copy.AddComponent(typeof(RectTransform))).sizeDelta = rt.sizeDelta;
                    copy.transform.localPosition = t.localPosition;
                    copy.transform.localRotation = t.localRotation;
                    copy.transform.localScale = t.localScale;
                    map[t] = copy.transform;
                }
                else
                {
                    Component cc = copy.AddComponentRaw(c.GetType());
                    if (c is Behaviour b)
                        ((Behaviour)cc).SetEnabledRaw(b.enabled);
                    map[c] = cc;
                }
            }
            foreach (Transform child in source.transform.m_Children)
                CloneTree(child.gameObject, map).transform.SetParentRaw(copy.transform);
            return copy;
        }

        // Unity's serialization rule: public or [SerializeField] fields of the game's types (every field of the
        // engine's own types), holding values, engine objects, arrays, Lists and [Serializable] classes.
        static bool IsSerializedField(FieldInfo f, bool engine)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute)))
                return false;
            return (engine || f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializedType(f.FieldType);
        }

        static bool IsSerializedType(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializedElement(t.GetElementType());
            if (IsList(t))
                return IsSerializedElement(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType)
                return true;
            bool system = t.Namespace != null && t.Namespace.StartsWith("System");
            return !system && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsSerializedElement(Type t) => !t.IsArray && !IsList(t) && IsSerializedType(t);
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static void CopyFields(object source, object copy, Dictionary<object, object> map, int depth = 0)
        {
            for (Type t = source.GetType(); t != null && !EngineLoop.IsBaseType(t); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerializedField(f, engine))
                        f.SetValue(copy, CopyValue(f.GetValue(source), map, depth));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string)
                return value;
            if (value is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t.Assembly == typeof(Object).Assembly && t.IsValueType)
                return value;
            if (value is Array array)
            {
                Type e = t.GetElementType();
                if (e.IsPrimitive || e.IsEnum || e == typeof(string))
                    return array.Clone();
                Array a = Array.CreateInstance(e, array.Length);
                for (int i = 0; i < array.Length; ++i)
                    a.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return a;
            }
            if (value is IList list && IsList(t))
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object element in list)
                    l.Add(CopyValue(element, map, depth + 1));
                return l;
            }
            // A [Serializable] class or struct; Unity stops at 10 levels of nesting.
            if (depth > 10)
                return null;
            object copy = t.IsValueType ? value : Activator.CreateInstance(t, true);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }

    // A data object that lives outside every scene.
    public class ScriptableObject : Object { }
}
