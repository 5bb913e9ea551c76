// The stand-in's engine core: scene objects, life cycle (Awake, OnEnable, Start, Update, OnGUI...),
// coroutines, deferred destroy, Instantiate, scene loading. Host.cs is the face the Player uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static bool building;
        static List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Object> destroyQueue = new List<Object>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Reset() {
            objects.Clear();
            startQueue.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            building = false;
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        static bool Live(GameObject go) { return go.inScene && !go.destroyed && !building; }

        internal static IEnumerable<GameObject> SceneObjects() {
            foreach (GameObject go in objects.ToArray())
                if (go.inScene && !go.destroyed && go.activeInHierarchy) yield return go;
        }

        internal static List<T> FindAll<T>() where T : Object {
            List<T> list = new List<T>();
            foreach (GameObject go in SceneObjects()) {
                if (go is T g) list.Add(g);
                foreach (Component c in go.components)
                    if (!c.destroyed && c is T t) list.Add(t);
            }
            return list;
        }

        // ---- messages ----

        static MethodInfo Method(Type type, string name) {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
            methods[(type, name)] = m;
            return m;
        }

        internal static object CallMethod(object target, string name, object arg) {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null) return null;
            try {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            } catch (TargetInvocationException e) {
                Host.Exception(e.InnerException);
                return null;
            }
        }

        static void Message(MonoBehaviour mb, string name, object arg = null) {
            object result = CallMethod(mb, name, arg);
            if (result is IEnumerator e && !mb.destroyed) StartCoroutine(mb, e);
        }

        internal static void SendMessage(GameObject go, string name, object arg = null) {
            // A name that no behaviour defines is skipped silently here, whereas Unity's
            // SendMessage by default logs an error that the message has no receiver.
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Message(mb, name, arg);
        }

        // ---- life cycle ----

        static void Wake(MonoBehaviour mb) {
            if (mb.destroyed) return;
            if (!mb.awoken) {
                mb.awoken = true;
                Message(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy) {
                mb.onEnableCalled = true;
                Message(mb, "OnEnable");
                if (!mb.started && !mb.startQueued) {
                    mb.startQueued = true;
                    startQueue.Add(mb);
                }
            }
        }

        static void Sleep(MonoBehaviour mb) {
            if (mb.onEnableCalled) {
                mb.onEnableCalled = false;
                Message(mb, "OnDisable");
            }
        }

        static void WakeObject(GameObject go) {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && go.activeInHierarchy) Wake(mb);
        }

        static void ActivateTree(GameObject go) {
            if (!go.activeSelf || go.destroyed) return;
            WakeObject(go);
            foreach (Transform child in go.transform.children.ToArray()) ActivateTree(child.gameObject);
        }

        static void DeactivateTree(GameObject go) {
            if (!go.activeSelf) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb) Sleep(mb);
            coroutines.RemoveAll(co => co.owner.gameObject == go);
            foreach (Transform child in go.transform.children.ToArray()) DeactivateTree(child.gameObject);
        }

        /// The awake pass of a freshly built scene: every active object, in creation order.
        internal static void AwakeScene() {
            foreach (GameObject go in objects.ToArray())
                if (go.inScene && !go.destroyed && go.activeInHierarchy) WakeObject(go);
        }

        internal static void SetActive(GameObject go, bool value) {
            if (go.activeSelfFlag == value) return;
            bool was = go.activeInHierarchy;
            if (!value && was && Live(go)) DeactivateTree(go);
            go.activeSelfFlag = value;
            if (value && go.activeInHierarchy && Live(go)) ActivateTree(go);
        }

        internal static void ParentChanged(GameObject go, bool wasActive) {
            if (!Live(go)) return;
            bool now = go.activeInHierarchy;
            if (wasActive && !now) {
                go.activeSelfFlag = true;
                // already detached: deactivate what was active below it
                foreach (Component c in go.GetComponentsInChildren<MonoBehaviour>(true)) Sleep((MonoBehaviour)c);
            } else if (!wasActive && now) ActivateTree(go);
        }

        internal static void EnabledChanged(Behaviour b) {
            if (!(b is MonoBehaviour mb) || !Live(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(mb); else Sleep(mb);
        }

        internal static Component NewComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type, true);
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) && f.GetValue(c) == null) {
                        // Only null arrays and Lists get a value here; Unity's serializer also
                        // gives a null field of a serializable class a new instance, but such a
                        // field stays null in this stub.
                        if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                        else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                            f.SetValue(c, Activator.CreateInstance(f.FieldType));
                    }
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type) {
            Component c = NewComponent(type);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb && Live(go) && go.activeInHierarchy) Wake(mb);
            return c;
        }

        // ---- frame ----

        internal static void RunStarts() {
            foreach (MonoBehaviour mb in startQueue.ToArray()) {
                if (mb.destroyed) { startQueue.Remove(mb); continue; }
                if (!mb.enabled || !mb.gameObject.activeInHierarchy || !Live(mb.gameObject)) continue;
                startQueue.Remove(mb);
                mb.startQueued = false;
                mb.started = true;
                Message(mb, "Start");
            }
        }

        static List<MonoBehaviour> Running() {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (go.inScene && !go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb && mb.enabled && mb.started) list.Add(mb);
            return list;
        }

        internal static void Broadcast(string message) {
            foreach (MonoBehaviour mb in Running())
                if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Message(mb, message);
        }

        internal static void StepCoroutines(bool endOfFrame) {
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.done || co.owner.destroyed) continue;
                if (endOfFrame) {
                    if (co.endOfFrame) { co.endOfFrame = false; Step(co); }
                    continue;
                }
                if (co.endOfFrame) continue;
                if (co.waitFor != null) {
                    if (!co.waitFor.done) continue;
                    co.waitFor = null;
                } else if (Time.frameCount < co.resumeFrame || Time.time < co.resumeAt) continue;
                Step(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            // Nothing here checks that the owner's GameObject is active; Unity refuses to start a
            // coroutine on an inactive object and logs an error instead.
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co) {
            while (co.stack.Count > 0) {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try {
                    moved = top.MoveNext();
                } catch (Exception e) {
                    Host.Exception(e);
                    co.stack.Clear();
                    break;
                }
                if (!moved) { co.stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.resumeAt = 0;
                co.resumeFrame = Time.frameCount + 1;
                if (cur is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                else if (cur is WaitForEndOfFrame) co.endOfFrame = true;
                else if (cur is Coroutine other && !other.done) co.waitFor = other;
                return;
            }
            co.done = true;
        }

        // ---- destroy ----

        internal static void DestroyLater(Object obj) {
            if (obj != null && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void FlushDestroys() {
            Object[] queue = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in queue) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj) {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go) {
                if (go.activeInHierarchy && Live(go)) DeactivateTree(go);
                DestroyTree(go);
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                go.transform.parentT = null;
            } else if (obj is Transform t) {
                // Destroying a Transform takes its whole GameObject with it here, while Unity
                // refuses to destroy a Transform and logs an error.
                DestroyNow(t.gameObject);
            } else if (obj is Component c) {
                if (c is MonoBehaviour mb) {
                    Sleep(mb);
                    if (mb.awoken) Message(mb, "OnDestroy");
                    coroutines.RemoveAll(co => co.owner == mb);
                }
                c.destroyed = true;
                c.go.components.Remove(c);
            } else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go) {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken) Message(mb, "OnDestroy");
            foreach (Component c in go.components) c.destroyed = true;
            coroutines.RemoveAll(co => co.owner.gameObject == go);
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation) {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasBuilding = building;
            building = true;
            GameObject clone;
            try {
                clone = CloneTree(src, null, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            } finally {
                building = wasBuilding;
            }
            clone.name = src.name + "(Clone)";
            clone.transform.localPosition = position ?? src.transform.position;
            clone.transform.localRotation = rotation ?? src.transform.rotation;
            clone.transform.localScale = src.transform.lossyScale;
            if (Live(clone) && clone.activeInHierarchy) ActivateTree(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
            GameObject go = new GameObject(src.name, src.transform.GetType());
            map[src] = go;
            map[src.transform] = go.transform;
            go.tag = src.tag;
            go.activeSelfFlag = src.activeSelfFlag;
            CopyFields(src.transform, go.transform, map);
            if (parent != null) {
                go.transform.parentT = parent;
                parent.children.Add(go.transform);
            }
            foreach (Component c in src.components) {
                if (c is Transform || c.destroyed) continue;
                Component copy = NewComponent(c.GetType());
                copy.go = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static bool EngineType(Type t) { return t.Assembly == typeof(Engine).Assembly; }

        static bool IsSerialized(FieldInfo f) {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            // UnityEvent fields are never copied here, so a clone keeps the event its own
            // constructor made, whereas Unity serializes such fields along with their persistent
            // listeners.
            if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType)) return false;
            if (EngineType(f.DeclaringType)) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!IsSerialized(f)) continue;
                    if (CloneValue(f.GetValue(from), f.FieldType, map, out object value)) f.SetValue(to, value);
                }
        }

        static bool CloneValue(object v, Type type, Dictionary<Object, Object> map, out object result) {
            result = v;
            if (v == null) return true;
            if (v is Object o) {
                if (map.TryGetValue(o, out Object mapped)) result = mapped;
                return true;
            }
            Type vt = v.GetType();
            if (vt.IsPrimitive || vt.IsEnum || v is string || vt.IsValueType) return true;
            if (v is Array arr) {
                Array copy = Array.CreateInstance(vt.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) {
                    CloneValue(arr.GetValue(i), vt.GetElementType(), map, out object e);
                    copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>)) {
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)v) {
                    CloneValue(item, vt.GetGenericArguments()[0], map, out object e);
                    list.Add(e);
                }
                result = list;
                return true;
            }
            if (vt.IsSerializable && !(v is Delegate) && !(v is IDictionary)) {
                object copy = Activator.CreateInstance(vt, true);
                CopyFields(v, copy, map);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
