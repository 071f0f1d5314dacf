// Stand-in for the engine's inner loop (UnityEngine, internal): the registry of live objects,
// messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, SendMessage), coroutines,
// Invoke, deferred destruction, Instantiate's cloning and scene loading. Host.cs drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const int DontDestroyOnLoadHandle = -1;

        internal static readonly List<Object> live = new List<Object>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time, int frame)> invokes =
            new List<(MonoBehaviour, string, float, int)>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();

        internal static Scene activeScene = new Scene(0, "");
        internal static string pendingScene;
        internal static int sceneCount;

        /// <summary>While a scene builder runs, Awake is held back for the objects it makes.</summary>
        internal static bool holding;
        internal static readonly List<GameObject> held = new List<GameObject>();

        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static MethodInfo FindMethod(Type type, string name, int parameters) =>
            type.GetMethods(Members).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);

        static object Run(MethodInfo method, object target, object[] args)
        {
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        /// <summary>Calls a message method with no parameter, if the object has one.</summary>
        internal static void Call(object target, string name)
        {
            var method = FindMethod(target.GetType(), name, 0);
            if (method != null) Run(method, target, null);
        }

        /// <summary>Calls the method by name on every behaviour of an active object; true if any had it.</summary>
        internal static bool Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            var found = false;
            if (go.activeInHierarchy)
            {
                foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (behaviour.destroyed) continue;
                    var methods = behaviour.GetType().GetMethods(Members).Where(m => m.Name == name).ToArray();
                    var withValue = hasValue ? methods.FirstOrDefault(m => m.GetParameters().Length == 1 &&
                        (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value))) : null;
                    var method = withValue ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
                    if (method == null) continue;
                    found = true;
                    Run(method, behaviour, method.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
            // Unity only logs an error when a required receiver is missing; this stub throws an
            // InvalidOperationException instead.
            if (!found && options == SendMessageOptions.RequireReceiver)
                throw new InvalidOperationException($"SendMessage {name} has no receiver");
            return found;
        }

        /// <summary>Awake, then OnEnable, for the behaviours of an object that is active.</summary>
        internal static void WakeComponents(GameObject go)
        {
            if (holding && held.Contains(go)) return;
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (behaviour.destroyed) continue;
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
                if (behaviour.enabled && !behaviour.onEnableCalled && go.activeInHierarchy) SetEnabledState(behaviour, true);
            }
        }

        internal static void Wake(GameObject go)
        {
            WakeComponents(go);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) Wake(child.gameObject);
        }

        /// <summary>OnDisable for an object, and its children, that has left the active hierarchy.</summary>
        internal static void Sleep(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToArray())
                if (behaviour.onEnableCalled) SetEnabledState(behaviour, false);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Sleep(child.gameObject);
        }

        internal static void SetEnabledState(MonoBehaviour behaviour, bool enabled)
        {
            if (behaviour.onEnableCalled == enabled) return;
            behaviour.onEnableCalled = enabled;
            Call(behaviour, enabled ? "OnEnable" : "OnDisable");
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Sleep(go);
                    foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                    foreach (var component in go.components.Where(c => !(c is Transform)).ToArray()) DestroyNow(component);
                    go.transform.parent?.children.Remove(go.transform);
                    go.transform.destroyed = true;
                    live.Remove(go.transform);
                    break;
                // Unity refuses to destroy a Transform and logs an error; this stub ignores the
                // request without any message.
                case Transform _:
                    return;
                case MonoBehaviour behaviour:
                    if (behaviour.onEnableCalled) SetEnabledState(behaviour, false);
                    if (behaviour.awoken) Call(behaviour, "OnDestroy");
                    behaviours.Remove(behaviour);
                    break;
                case ScriptableObject _:
                    Call(obj, "OnDisable");
                    Call(obj, "OnDestroy");
                    break;
            }
            if (obj is Component c) c.gameObject.components.Remove(c);
            obj.destroyed = true;
            live.Remove(obj);
        }

        /// <summary>
        /// Copies a GameObject with its children and components. References into the copied tree point
        /// at the copy's parts; other objects are shared; serialized data is copied.
        /// </summary>
        internal static GameObject Clone(GameObject original, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var copies = map;

            GameObject CopyTree(GameObject from)
            {
                var to = new GameObject(from.name, from.transform.GetType()) { layer = from.layer, tag = from.tag };
                to.active = from.active;
                copies[from] = to;
                copies[from.transform] = to.transform;
                pairs.Add((from.transform, to.transform));
                foreach (var component in from.components.Where(c => !(c is Transform)))
                {
                    var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                    copy.go = to;
                    to.components.Add(copy);
                    copies[component] = copy;
                    pairs.Add((component, copy));
                    if (copy is MonoBehaviour behaviour) behaviours.Add(behaviour);
                }
                foreach (var child in from.transform.children)
                {
                    var childCopy = CopyTree(child.gameObject);
                    childCopy.transform.parentTransform = to.transform;
                    to.transform.children.Add(childCopy.transform);
                }
                return to;
            }

            var clone = CopyTree(original);
            foreach (var (from, to) in pairs) Serialization.CopyFields(from, to, map);
            if (clone.activeInHierarchy) Wake(clone);
            return clone;
        }

        internal static void LoadScene(string name)
        {
            var old = activeScene;
            foreach (var root in old.GetRootGameObjects()) DestroyNow(root);
            if (!sceneBuilders.TryGetValue(name, out var build))
                throw new InvalidOperationException($"No builder registered for scene {name}");

            activeScene = new Scene(++sceneCount, name);
            holding = true;
            try { build(); }
            finally { holding = false; }
            var made = held.ToArray();
            held.Clear();
            foreach (var go in made)
                if (go.activeInHierarchy) WakeComponents(go);
            SceneManager.RaiseActiveSceneChanged(old, activeScene);
        }

        /// <summary>One frame: scene load, Start, Update, coroutines and Invokes, tweens, destroys.</summary>
        internal static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }

            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.started || !behaviour.isActiveAndEnabled) continue;
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            // Unity also sends FixedUpdate and LateUpdate each frame; this stub calls neither.
            foreach (var behaviour in behaviours.ToArray())
                if (behaviour.started && behaviour.isActiveAndEnabled) Call(behaviour, "Update");

            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.startFrame == Time.frameCount) continue;
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy || !coroutine.routine.MoveNext())
                    coroutines.Remove(coroutine);
            }
            foreach (var invoke in invokes.ToArray())
            {
                if (invoke.frame == Time.frameCount || invoke.time > Time.time) continue;
                invokes.Remove(invoke);
                if (!invoke.owner.destroyed) Run(FindMethod(invoke.owner.GetType(), invoke.method, 0), invoke.owner, null);
            }

            DG.Tweening.DOTween.Step(Time.deltaTime);

            foreach (var obj in destroyQueue.ToArray()) DestroyNow(obj);
            destroyQueue.Clear();
            Input.EndFrame();
        }
    }

    /// <summary>The engine's serialization rules, for fresh components, loaded assets and clones.</summary>
    internal static class Serialization
    {
        internal static IEnumerable<System.Reflection.FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static bool IsSerializableClass(Type type) =>
            type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && (type.Attributes & TypeAttributes.Serializable) != 0
            && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        /// <summary>As the engine does, a serialized array, list or serializable class is never null.</summary>
        internal static void InitFields(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                var type = f.FieldType;
                if (type.IsArray) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(type));
                else if (IsSerializableClass(type))
                {
                    var value = Activator.CreateInstance(type, true);
                    InitFields(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map));
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object obj: return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case string _: return value;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) arrayCopy.SetValue(Copy(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) listCopy.Add(Copy(item, map));
                    return listCopy;
                case UnityEngine.Events.UnityEventBase _:
                    // Runtime listeners are not serialized.
                    return Activator.CreateInstance(value.GetType(), true);
            }
            var type = value.GetType();
            if (type.IsValueType) return value;
            if (!IsSerializableClass(type)) return null;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
