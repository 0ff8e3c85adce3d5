// Stand-in for Unity's serialization as Instantiate and AddComponent use it: the fields Unity serializes
// (public or [SerializeField], of a serializable type) are copied; references into the copied tree (in
// serializable classes and structs too) are re-pointed to the copies; null strings, arrays, lists and
// [Serializable] objects become empty ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        /// <summary>
        /// Nesting of serializable classes is followed only to this depth in the stub, both when
        /// filling defaults and when copying; Unity's serializer has a depth limit of ten.
        /// </summary>
        const int MaxDepth = 7;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] found;
            if (fieldCache.TryGetValue(type, out found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializable(f.FieldType, 0)) continue;
                    bool engine = f.DeclaringType.Assembly == typeof(Object).Assembly;
                    if (f.IsPublic || engine || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
                }
            found = list.ToArray();
            fieldCache[type] = found;
            return found;
        }

        static bool IsSystem(Type t) { return t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System"); }

        static bool IsSerializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || depth > 1) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], depth + 1);
            if (IsSystem(t) || t.IsGenericTypeDefinition || t.ContainsGenericParameters) return false;
            if (t.IsValueType) return Marked(t) || t.Assembly == typeof(Object).Assembly;
            return t.IsClass && !t.IsAbstract && Marked(t);
        }

        static bool Marked(Type t) { return t.IsDefined(typeof(SerializableAttribute), false); }
        static bool IsPlainClass(Type t) { return t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !t.IsGenericType; }

        // What Unity's serializer leaves in a fresh object: no null strings, arrays, lists or serializable objects.
        internal static void FillDefaults(object obj) { FillDefaults(obj, 0); }
        static void FillDefaults(object obj, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                var t = f.FieldType;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                    else if (IsPlainClass(t) && depth < MaxDepth)
                    {
                        try { v = NewInstance(t); } catch (Exception) { continue; }
                    }
                    else continue;
                    f.SetValue(obj, v);
                }
                if (IsPlainClass(t)) FillDefaults(v, depth + 1);
            }
        }

        // A placeholder prefab's parts (Resources): each null public or [SerializeField] GameObject or Component field of a
        // component gets a blank child object carrying that type (a sprite renderer a blank sprite), whose own parts are filled
        // the same way; a field of a game class the object or one of its parents carries (a widget's dialog) points there instead, and a field named as a
        // prefab gets a blank prefab of its own (an asset, as a prefab's reference to another prefab is); a GameObject prefab
        // field named after a game component (LeagueElementPrefab) carries that component. The parts in a game's [Serializable]
        // class field (a selector's sides) are the component's too; the parts of a UI element (a RectTransform) are UI too.
        const int MaxPartDepth = 3;
        internal static void FillParts(Component c, int depth) { FillParts(c, c, depth); }
        static void FillParts(Component c, object holder, int depth)
        {
            foreach (var f in SerializedFields(holder.GetType()))
            {
                var t = f.FieldType;
                object value = f.GetValue(holder);
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                if (value != null && IsPlainClass(t) && Marked(t) && t.Assembly != typeof(Object).Assembly) FillParts(c, value, depth);
                if (t.IsAbstract || value != null || t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) continue;
                bool game = t.Assembly != typeof(Object).Assembly;
                Object part = game ? c.GetComponentInParent(t) : null;
                if (part == null)
                {
                    var go = new GameObject(f.Name);
                    if (c.transform is RectTransform) go.AddComponent<RectTransform>();
                    if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0) go.transform.SetParent(c.transform, false);
                    part = t == typeof(GameObject) ? go : go.GetComponent(t) ?? go.AddComponent(t);
                    if (part is SpriteRenderer renderer) renderer.sprite = BlankSprite();
                    if (game && depth < MaxPartDepth) FillParts((Component)part, depth + 1);
                    var carried = t == typeof(GameObject) ? NamedComponent(c.GetType().Assembly, f.Name) : null;
                    if (carried != null && depth < MaxPartDepth) FillParts(go.AddComponent(carried), depth + 1);
                }
                f.SetValue(holder, part);
            }
        }

        // Missing art on a placeholder's sprite renderer: a blank unit square.
        internal static Sprite BlankSprite() { return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 1f); }

        static readonly Dictionary<string, Type> namedComponents = new Dictionary<string, Type>();
        static Type NamedComponent(Assembly assembly, string field)
        {
            if (!field.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase)) return null;
            string name = field.Substring(0, field.Length - 6);
            Type found;
            if (!namedComponents.TryGetValue(name, out found))
                namedComponents[name] = found = assembly.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract);
            return found;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            var t = v.GetType();
            // A game's [Serializable] struct is copied field by field, as a class is (its references re-pointed).
            if (t.IsValueType && (IsSystem(t) || t.Assembly == typeof(Object).Assembly || !Marked(t)) || t == typeof(string) || depth > MaxDepth) return v;
            if (v is Array a)
            {
                var et = t.GetElementType();
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(CopyValue(x, et, map, depth + 1));
                return nl;
            }
            var copy = NewInstance(t);
            CopyFields(v, copy, map, depth + 1);
            (copy as Events.UnityEventBase)?.CopyPersistentCalls((Events.UnityEventBase)v, map);
            return copy;
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Tuple<Vector3, Quaternion> placement)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var clones = new List<GameObject>();
            foreach (var s in EngineLoop.Subtree(srcGo.tr))
            {
                var g = new GameObject(s.go.name, false, s is RectTransform)
                {
                    activeSelfFlag = s.go.activeSelfFlag, layer = s.go.layer, tag = s.go.tag, hideFlags = s.go.hideFlags
                };
                clones.Add(g);
                map[s.go] = g;
                map[s] = g.tr;
                pairs.Add(new KeyValuePair<Component, Component>(s, g.tr));
                if (s != srcGo.tr)
                {
                    var pt = (Transform)map[s.parentTr];
                    g.tr.parentTr = pt;
                    pt.children.Add(g.tr);
                }
                foreach (var c in s.go.components)
                {
                    if (c is Transform || c.destroyed) continue;
                    var cc = (Component)NewInstance(c.GetType());
                    cc.go = g;
                    g.components.Add(cc);
                    map[c] = cc;
                    pairs.Add(new KeyValuePair<Component, Component>(c, cc));
                }
            }
            foreach (var p in pairs)
            {
                (p.Key as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                CopyFields(p.Key, p.Value, map, 0);
                (p.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            }

            var root = clones[0];
            root.name = srcGo.name + "(Clone)";
            if (parent != null && !parent.destroyed)
            {
                root.tr.parentTr = parent;
                parent.children.Add(root.tr);
            }
            if (placement != null)
            {
                root.tr.position = placement.Item1;
                root.tr.rotation = placement.Item2;
            }
            else if (root.tr.parentTr == null || worldPositionStays)
            {
                root.tr.position = srcGo.tr.position;
                root.tr.rotation = srcGo.tr.rotation;
            }
            root.isAsset = parent != null && parent.go.isAsset;
            foreach (var g in clones) g.isAsset = root.isAsset;
            if (!root.isAsset)
            {
                foreach (var g in clones) EngineLoop.RegisterClone(g);
                if (root.activeInHierarchy)
                    foreach (var g in clones)
                        foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) EngineLoop.Refresh(b);
            }
            return map[original];
        }

        static Object CloneAsset(Object original)
        {
            Object copy;
            if (original is ScriptableObject)
            {
                copy = (Object)NewInstance(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
            }
            else copy = original.CloneAsset();
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so) EngineLoop.AddScriptable(so);
            return copy;
        }
    }
}
