// Stand-in for the Unity player loop: the host side that Unity itself plays. It runs frames
// (Start, FixedUpdate, physics, Update, coroutines, destroys), sends messages by reflection,
// clones objects for Instantiate, makes prefabs, and takes the host's input. Only example/ and
// tests/ call its public members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int frameCount;

        /// <summary>Empties the scene, coroutines, time and input, and forgets loaded PlayerPrefs.</summary>
        public static void Reset()
        {
            foreach (GameObject go in scene.ToList()) MarkDestroyed(go);
            scene.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            frameCount = 0;
            Time.time = 0f;
            Input.Clear();
            PlayerPrefs.Forget();
            Physics.Clear();
            Unity.Netcode.NetworkManager.ResetStandIn();
            Unity.Services.Relay.RelayService.ResetStandIn();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            // The time step is always FrameTime here, while in Unity it is the real time the last
            // frame took.
            Time.deltaTime = FrameTime;
            foreach (MonoBehaviour behaviour in Behaviours())
                StartOnce(behaviour);

            // Exactly one FixedUpdate and one physics step run per frame here, while Unity runs as
            // many fixed steps as the elapsed time calls for, which can be none or several.
            Time.inFixedStep = true;
            foreach (MonoBehaviour behaviour in Behaviours())
                if (behaviour.isActiveAndEnabled && behaviour.started) Send(behaviour, "FixedUpdate");
            Physics.Step(Time.fixedDeltaTime);
            Time.inFixedStep = false;

            foreach (MonoBehaviour behaviour in Behaviours())
            {
                StartOnce(behaviour);
                if (behaviour.isActiveAndEnabled) Send(behaviour, "Update");
            }

            // No LateUpdate is sent here, unlike Unity, which calls it after Update and after
            // coroutines waiting on null have resumed.
            foreach (Coroutine coroutine in coroutines.ToList()) Step(coroutine);
            coroutines.RemoveAll(c => c.finished || c.stopped || c.owner.destroyed);

            foreach (Object obj in destroyQueue.ToList()) DestroyNow(obj);
            destroyQueue.Clear();

            Input.EndFrame();
            frameCount++;
            Time.time = frameCount * FrameTime;
        }

        // ---- Host calls: input, prefabs ----

        public static void PressKey(KeyCode key) => Input.Press(key);
        public static void ReleaseKey(KeyCode key) => Input.Release(key);
        public static void MoveMouse(float dx, float dy) => Input.mouseDelta = new Vector2(dx, dy);

        /// <summary>What Unity does for the collider under the centre of a locked cursor.</summary>
        public static void Click(GameObject target)
        {
            // No collider or raycast is checked: both messages go straight to every behaviour on
            // the target, and OnMouseUpAsButton, which Unity also sends when press and release
            // land on the same collider, is not sent.
            SendToAll(target, "OnMouseDown");
            SendToAll(target, "OnMouseUp");
        }

        /// <summary>Makes a prefab root: an asset outside the scene that gets no messages.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, false);

        /// <summary>Turns a hierarchy built in the scene into an asset.</summary>
        public static GameObject MakePrefab(GameObject root)
        {
            root.transform.parent?.children.Remove(root.transform);
            SetAsset(root, true);
            return root;
        }

        // ---- Messages ----

        static IEnumerable<MonoBehaviour> Behaviours() =>
            scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>()
                .Where(b => b.enabled).ToList();

        static void StartOnce(MonoBehaviour behaviour)
        {
            if (behaviour.started || !behaviour.isActiveAndEnabled || !behaviour.awoken) return;
            behaviour.started = true;
            Send(behaviour, "Start");
        }

        internal static void Send(object target, string message, params object[] args)
        {
            if (target is Object o && o.destroyed) return;
            MethodInfo method = FindMessage(target.GetType(), message, args.Length);
            if (method == null) return;
            try
            {
                object result = method.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour behaviour) StartCoroutine(behaviour, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError($"{e.InnerException.GetType().Name} in {target.GetType().Name}.{message}: {e.InnerException.Message}\n{e.InnerException.StackTrace}");
            }
        }

        internal static void SendToAll(GameObject go, string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>()) Send(behaviour, message, args);
        }

        static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            if (messages.TryGetValue((type, name), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; found == null && t != null && t.Assembly != typeof(EngineLoop).Assembly; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            if (found == null && type.Assembly == typeof(EngineLoop).Assembly)
                found = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return messages[(type, name)] = found;
        }

        internal static void Activate(Component component)
        {
            if (component.destroyed) return;
            if (!component.awoken)
            {
                component.awoken = true;
                Send(component, "Awake");
            }
            if (component is Behaviour behaviour && behaviour.enabled && component.owner.activeInHierarchy)
                SendEnable(behaviour, true);
        }

        internal static void SendEnable(Behaviour behaviour, bool enable)
        {
            if (behaviour.enableSent == enable) return;
            behaviour.enableSent = enable;
            Send(behaviour, enable ? "OnEnable" : "OnDisable");
        }

        static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        /// <summary>Runs a change and sends Awake / OnEnable or OnDisable to what it switched on or off.</summary>
        internal static void ChangeActivation(GameObject root, Action change)
        {
            var tree = Tree(root).ToList();
            var before = tree.Select(g => g.activeInHierarchy).ToList();
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                bool now = tree[i].activeInHierarchy;
                if (now == before[i]) continue;
                if (now)
                    foreach (Component c in tree[i].components.ToList()) Activate(c);
                else
                    Deactivate(tree[i]);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
                if (b.enableSent) SendEnable(b, false);
            foreach (Coroutine c in coroutines)
                if (c.owner.owner == go) c.stopped = true;
        }

        internal static void SetAsset(GameObject root, bool asset)
        {
            foreach (GameObject go in Tree(root))
            {
                go.isAsset = asset;
                if (asset) scene.Remove(go);
                else if (!scene.Contains(go)) scene.Add(go);
            }
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.owner.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            if (coroutine.finished || coroutine.stopped || coroutine.owner.destroyed) return;
            switch (coroutine.waitingFor)
            {
                case WaitForSeconds _ when Time.time + 1e-4f < coroutine.resumeAt: return;
                case Coroutine inner when !inner.finished && !inner.stopped: return;
            }
            Advance(coroutine);
        }

        static void Advance(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError($"{e.GetType().Name} in a coroutine of {coroutine.owner.GetType().Name}: {e.Message}\n{e.StackTrace}");
                more = false;
            }
            if (!more)
            {
                coroutine.finished = true;
                return;
            }
            object current = coroutine.routine.Current;
            if (current is IEnumerator nested) current = StartCoroutine(coroutine.owner, nested);
            if (current is WaitForSeconds wait) coroutine.resumeAt = Time.time + wait.seconds;
            coroutine.waitingFor = current;
        }

        // ---- Destroy ----

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (GameObject child in Tree(go).ToList()) Deactivate(child);
                foreach (GameObject child in Tree(go).Reverse())
                    foreach (Component c in child.components.ToList())
                        if (c.awoken) Send(c, "OnDestroy");
                go.transform.Detach();
                MarkDestroyed(go);
            }
            else if (obj is Component component)
            {
                // Destroying a Transform is silently ignored here, while Unity also refuses it but
                // logs an error telling you to destroy the game object instead.
                if (component is Transform) return;
                if (component is Behaviour b && b.enableSent) SendEnable(b, false);
                if (component.awoken) Send(component, "OnDestroy");
                component.destroyed = true;
                component.owner.components.Remove(component);
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject root)
        {
            foreach (GameObject go in Tree(root).ToList())
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
                scene.Remove(go);
            }
        }

        // ---- Instantiate ----

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original is ScriptableObject || !(original is GameObject || original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            clone.name = source.name + "(Clone)";

            Transform t = clone.transform;
            if (parent != null)
            {
                t.SetParentSilently(parent);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            }
            else
            {
                t.localPosition = position ?? source.transform.position;
                t.localRotation = rotation ?? source.transform.rotation;
            }

            SetAsset(clone, parent != null && parent.gameObject.isAsset);
            if (clone.activeInHierarchy)
                foreach (GameObject go in Tree(clone).ToList())
                    if (go.activeInHierarchy)
                        foreach (Component c in go.components.ToList()) Activate(c);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
            if (!source.activeSelf) clone.SetActiveSilently(false);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParentSilently(clone.transform);
            return clone;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Unity's serialized fields: public ones without [NonSerialized] and others with
        /// [SerializeField]. The stand-in's own types copy their whole state instead.
        /// </summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool own = t.Assembly == typeof(EngineLoop).Assembly;
                    if (own || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) fields.Add(f);
                }
            return fieldCache[type] = fields.ToArray();
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            Type type = value.GetType();
            if (value is Object uo) return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || depth > 10) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            // Dictionaries are copied entry by entry here, though Unity does not serialize them,
            // so a clone made by Unity would not carry the original's entries.
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dictionary) copy[e.Key] = CopyValue(e.Value, map, depth + 1);
                return copy;
            }
            bool serializable = type.IsValueType || type.IsSerializable || type.Assembly == typeof(EngineLoop).Assembly;
            if (!serializable || typeof(Delegate).IsAssignableFrom(type)) return value;
            object result = type.IsValueType ? value : (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type));
            foreach (FieldInfo f in SerializedFields(type))
                f.SetValue(result, CopyValue(f.GetValue(value), map, depth + 1));
            return result;
        }
    }
}
