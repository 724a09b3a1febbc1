// Stand-in for the Unity engine: the player's frame loop and object registry. `UnityEngine.Engine` is not a Unity
// type; it is the stand-in's own entry point, used only by the host program and tests (Reset, Frame, Frames,
// RunUntil, Tap, PressKey, Dump).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        private enum Phase
        {
            Outside,
            InFrame,
            EndOfFrame,
        }

        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_PendingDestroys = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> s_DelayedDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<string> s_OpenedUrls = new List<string>();
        private static EngineSynchronizationContext s_Context;
        private static Phase s_Phase = Phase.Outside;
        private static int s_FrameDepth;
        private static long s_Order;
        internal static int s_AssetDepth;

        /// <summary>Raised by Reset so that every stand-in drops its state.</summary>
        internal static event Action Resetting;

        /// <summary>Set when the program called Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The addresses the program asked Application.OpenURL to open, in order.</summary>
        public static IReadOnlyList<string> OpenedUrls => s_OpenedUrls;

        internal static void RecordOpenedUrl(string url) => s_OpenedUrls.Add(url);

        /// <summary>Runs the action in a later frame (posted to the frame loop), as a plug-in's callbacks come on the main thread.</summary>
        internal static void Later(Action action)
        {
            var context = SynchronizationContext.Current;
            if (context == null)
            {
                action();
            }
            else
            {
                context.Post(_ => action(), null);
            }
        }

        // ==== host/test entry points ====

        /// <summary>
        /// Destroys every object, resets Time, Input and the other stand-ins, and installs a fresh single-threaded
        /// SynchronizationContext on the calling thread; its posted continuations run inside frames.
        /// </summary>
        public static void Reset()
        {
            s_FrameDepth = 1;
            try
            {
                foreach (var go in s_GameObjects.ToArray())
                {
                    if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            finally
            {
                s_FrameDepth = 0;
            }
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroys.Clear();
            s_DelayedDestroys.Clear();
            s_OpenedUrls.Clear();
            s_Phase = Phase.Outside;
            s_AssetDepth = 0;
            QuitRequested = false;
            Time.ResetState();
            Input.ResetState();
            Resetting?.Invoke();
            s_Context = new EngineSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(s_Context);
        }

        /// <summary>
        /// One frame: pending Start calls, Update, coroutines, posted continuations, LateUpdate, end of frame
        /// (WaitForEndOfFrame coroutines, then the objects destroyed during the frame go).
        /// </summary>
        public static void Frame()
        {
            EnsureContext();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(s_Context);
            s_FrameDepth++;
            s_Phase = Phase.InFrame;
            try
            {
                // No FixedUpdate or physics step runs in this frame, unlike Unity's player loop.
                Time.Advance();
                Input.BeginFrame();
                RunDelayedDestroys();

                foreach (var mb in s_Behaviours.ToArray())
                {
                    if (!mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled)
                    {
                        mb.m_Started = true;
                        InvokeMessage(mb, "Start");
                    }
                }
                foreach (var mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled)
                    {
                        InvokeMessage(mb, "Update");
                    }
                }
                RunCoroutines(false);
                s_Context.Drain();
                foreach (var mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled)
                    {
                        InvokeMessage(mb, "LateUpdate");
                    }
                }
                s_Phase = Phase.EndOfFrame;
                RunCoroutines(true);
                FlushDestroys();
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
            }
            finally
            {
                s_Phase = Phase.Outside;
                s_FrameDepth--;
                SynchronizationContext.SetSynchronizationContext(previous ?? s_Context);
            }
        }

        public static void Frames(int n)
        {
            for (var i = 0; i < n; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Runs frames until the condition holds (checked before each frame); false if maxFrames ran out first.
        /// While a coroutine waits on a task (which may be a clock delay), the frames keep to real time.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Frame();
                if (s_Coroutines.Exists(c => !c.m_Done && c.m_Waiting is System.Threading.Tasks.Task t && !t.IsCompleted))
                {
                    Thread.Sleep((int)(Time.FrameSeconds * 1000f));
                }
            }
            return condition();
        }

        /// <summary>
        /// Taps the active object of that name (the most recently created one when several match; "Parent/Child" paths
        /// are accepted) as the EventSystem would: pointer down, up and click, each sent to the first object upwards
        /// from it that handles the event. Button clicks when interactable; Toggle flips isOn.
        /// False when no such object is active or when nothing handles the tap.
        /// </summary>
        public static bool Tap(string objectName)
        {
            var go = FindForTap(objectName);
            if ((object)go == null)
            {
                return false;
            }
            EnsureContext();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(s_Context);
            s_FrameDepth++;
            try
            {
                var data = new PointerEventData(EventSystem.current)
                {
                    position = ScreenPointOf(go),
                };
                data.pressPosition = data.position;
                // Unlike Unity's input module, this does no raycast to pick the target. An object
                // covered by others, or one whose graphic takes no raycasts, is still tapped. No
                // enter, exit, select or drag events are sent, only down, up and click.
                var down = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
                var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
                var press = down ?? clickHandler;
                var handled = (object)down != null;
                if ((object)press != null)
                {
                    handled |= ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
                }
                if ((object)clickHandler != null && ReferenceEquals(press, clickHandler))
                {
                    handled |= ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
                }
                return handled;
            }
            finally
            {
                FlushDestroys();
                s_FrameDepth--;
                SynchronizationContext.SetSynchronizationContext(previous ?? s_Context);
            }
        }

        /// <summary>Types the text into the active InputField of that name (found as Tap finds objects) and ends the
        /// edit, as a user confirming the text would; false if there is no such field or it takes no input.</summary>
        public static bool EnterText(string objectName, string text)
        {
            var go = FindForTap(objectName);
            var field = (object)go == null ? null : go.GetComponentInParent<UnityEngine.UI.InputField>();
            if ((object)field == null || !field.IsActive() || !field.IsInteractable() || field.readOnly)
            {
                return false;
            }
            s_FrameDepth++;
            try
            {
                field.Enter(text);
            }
            finally
            {
                FlushDestroys();
                s_FrameDepth--;
            }
            return true;
        }

        /// <summary>The key is down during the next frame (GetKeyDown/GetKey), and up in the frame after.</summary>
        public static void PressKey(KeyCode key) => Input.Press(key);

        /// <summary>Text of the active hierarchy: one line per object, with its Texts, Buttons, Toggles and input fields.</summary>
        public static string Dump()
        {
            var sb = new StringBuilder();
            foreach (var go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed && !go.m_IsAsset && (object)go.m_Transform.m_Parent == null)
                {
                    DumpNode(go.m_Transform, 0, sb);
                }
            }
            return sb.ToString();
        }

        private static void DumpNode(Transform t, int depth, StringBuilder sb)
        {
            var go = t.m_GameObject;
            if (!go.activeInHierarchy)
            {
                return;
            }
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (var c in go.m_Components)
            {
                if (c.m_Destroyed || c is Behaviour b && !b.m_Enabled)
                {
                    continue;
                }
                var info = c.DumpInfo();
                if (info != null)
                {
                    sb.Append(" [").Append(info).Append(']');
                }
            }
            sb.Append('\n');
            foreach (var child in t.m_Children.ToArray())
            {
                DumpNode(child, depth + 1, sb);
            }
        }

        // ==== registry ====

        internal static void RegisterGameObject(GameObject go, bool rectTransform)
        {
            var t = (Transform)Activator.CreateInstance(rectTransform ? typeof(RectTransform) : typeof(Transform), true);
            t.m_GameObject = go;
            go.m_Transform = t;
            go.m_Components.Add(t);
            go.m_CreationOrder = ++s_Order;
            go.m_IsAsset = s_AssetDepth > 0;
            s_GameObjects.Add(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (var go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed && !go.m_IsAsset)
                {
                    yield return go;
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type, bool sendMessages)
        {
            if (go.m_Destroyed)
            {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            }
            if (type == null || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add a component of type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform))
                {
                    ReplaceWithRectTransform(go);
                }
                return go.m_Transform;
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true))
            {
                var existing = go.GetComponent(type);
                if ((object)existing != null)
                {
                    return existing;
                }
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!rc.m_Type0.IsAbstract && (object)go.GetComponent(rc.m_Type0) == null)
                {
                    AddComponent(go, rc.m_Type0, sendMessages);
                }
            }
            var c = CreateComponent(go, type);
            if (sendMessages && c is MonoBehaviour mb)
            {
                UpdateBehaviourState(mb);
            }
            return c;
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Add(mb);
            }
            return c;
        }

        internal static void ReplaceWithRectTransform(GameObject go)
        {
            var old = go.m_Transform;
            var rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
            rt.m_GameObject = go;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_AnchoredPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if ((object)old.m_Parent != null)
            {
                var i = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[i] = rt;
            }
            rt.m_Children.AddRange(old.m_Children);
            foreach (var child in rt.m_Children)
            {
                child.m_Parent = rt;
            }
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
        }

        // ==== activation and messages ====

        internal static void UpdateActiveState(GameObject go)
        {
            var active = go.activeInHierarchy;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    UpdateBehaviourState(mb);
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                var cgo = child.m_GameObject;
                if (!cgo.m_Destroyed && (cgo.m_ActiveSelf || !active))
                {
                    UpdateActiveState(cgo);
                }
            }
        }

        internal static void UpdateBehaviourState(MonoBehaviour mb)
        {
            if (mb.m_Destroyed)
            {
                return;
            }
            var goActive = mb.m_GameObject.activeInHierarchy;
            if (goActive && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                InvokeMessage(mb, "Awake");
                if (mb.m_Destroyed)
                {
                    return;
                }
                goActive = mb.m_GameObject.activeInHierarchy;
            }
            var shouldEnable = goActive && mb.m_Enabled;
            if (shouldEnable && !mb.m_EnableDelivered)
            {
                mb.m_EnableDelivered = true;
                InvokeMessage(mb, "OnEnable");
            }
            else if (!shouldEnable && mb.m_EnableDelivered)
            {
                mb.m_EnableDelivered = false;
                InvokeMessage(mb, "OnDisable");
            }
            if (!mb.m_GameObject.activeInHierarchy)
            {
                StopAllCoroutines(mb);
            }
        }

        internal static void OnParentChanged(Transform t, Transform oldParent)
        {
            UpdateActiveState(t.m_GameObject);
            foreach (var mb in t.m_GameObject.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (mb.m_Awoken && mb.isActiveAndEnabled)
                {
                    InvokeMessage(mb, "OnTransformParentChanged");
                }
            }
            SendToObject(oldParent, "OnTransformChildrenChanged");
            SendToObject(t.m_Parent, "OnTransformChildrenChanged");
        }

        internal static void OnRectTransformDimensionsChange(RectTransform rt)
        {
            SendToObject(rt, "OnRectTransformDimensionsChange");
            foreach (var child in rt.m_Children.ToArray())
            {
                if (child is RectTransform crt && (crt.m_AnchorMin != crt.m_AnchorMax))
                {
                    OnRectTransformDimensionsChange(crt);
                }
            }
        }

        private static void SendToObject(Transform t, string message)
        {
            if ((object)t == null || t.m_Destroyed)
            {
                return;
            }
            foreach (var c in t.m_GameObject.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_Awoken && mb.isActiveAndEnabled)
                {
                    InvokeMessage(mb, message);
                }
            }
        }

        /// <summary>Calls the method of that name without arguments as the engine does: any access level, the most derived
        /// declaration; one that returns an IEnumerator runs as a coroutine. An exception is logged, as the engine logs
        /// it, and the program goes on.</summary>
        private static void InvokeMessage(MonoBehaviour mb, string name)
        {
            var method = FindMessage(mb.GetType(), name);
            if (method == null)
            {
                return;
            }
            object result;
            try
            {
                result = method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            // Any message whose method returns an IEnumerator is started as a coroutine here.
            // Unity does this for Start, but not for Awake, OnEnable, Update or LateUpdate.
            if (result is IEnumerator routine && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                StartCoroutine(mb, routine);
            }
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            var key = (type, name);
            if (s_Messages.TryGetValue(key, out var found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            s_Messages[key] = found;
            return found;
        }

        // ==== coroutines ====

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, owner))
            {
                routine.m_Done = true;
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in s_Coroutines)
            {
                if (ReferenceEquals(co.m_Owner, owner))
                {
                    co.m_Done = true;
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                var owner = co.m_Owner;
                if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                    continue;
                }
                if (Ready(co, endOfFrame))
                {
                    Advance(co);
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            var waiting = co.m_Waiting;
            if (waiting is WaitForEndOfFrame)
            {
                return endOfFrame && (co.m_WaitFrame < Time.frameCount || co.m_WaitPhase != (int)Phase.EndOfFrame);
            }
            if (endOfFrame)
            {
                return false;
            }
            switch (waiting)
            {
                case Coroutine other:
                    return other.m_Done;
                case AsyncOperation op:
                    return op.isDone;
                case WaitForSeconds _:
                    return co.m_WaitFrame < Time.frameCount && Time.timeAsDouble >= co.m_WaitUntilTime - 1e-6;
                // For a yielded Task, Unity itself resumes the coroutine after one frame, as it
                // does for any object it does not recognise. The wait below holds it until the
                // task is complete.
                case System.Threading.Tasks.Task task:
                    // The project's coroutines yield tasks and then read their results: such a wait lasts until the task is over.
                    return co.m_WaitFrame < Time.frameCount && task.IsCompleted;
                default:
                    return co.m_WaitFrame < Time.frameCount;
            }
        }

        private static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    co.m_Done = true;
                    return;
                }
                var top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Waiting = current;
                co.m_WaitFrame = Time.frameCount;
                co.m_WaitPhase = (int)s_Phase;
                if (current is WaitForSeconds w)
                {
                    co.m_WaitUntilTime = Time.timeAsDouble + w.m_Seconds;
                }
                return;
            }
        }

        // ==== destruction ====

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                s_DelayedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + t));
            }
            else if (s_FrameDepth > 0)
            {
                if (!s_PendingDestroys.Contains(obj))
                {
                    s_PendingDestroys.Add(obj);
                }
            }
            else
            {
                // Outside a frame (s_FrameDepth zero), the object is destroyed at once and its
                // OnDisable and OnDestroy run before Destroy returns; Unity always defers
                // destruction until after the current update loop.
                DestroyNow(obj);
            }
        }

        private static void RunDelayedDestroys()
        {
            for (var i = 0; i < s_DelayedDestroys.Count; i++)
            {
                var entry = s_DelayedDestroys[i];
                if (Time.timeAsDouble >= entry.Value - 1e-6)
                {
                    s_DelayedDestroys.RemoveAt(i--);
                    ScheduleDestroy(entry.Key, 0f);
                }
            }
        }

        private static void FlushDestroys()
        {
            while (s_PendingDestroys.Count > 0)
            {
                var batch = s_PendingDestroys.ToArray();
                s_PendingDestroys.Clear();
                foreach (var obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    if (!ReferenceEquals(t.m_GameObject.m_Transform, t))
                    {
                        t.m_Destroyed = true;
                        break;
                    }
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_EnableDelivered)
                {
                    mb.m_EnableDelivered = false;
                    InvokeMessage(mb, "OnDisable");
                }
                if (mb.m_Awoken)
                {
                    InvokeMessage(mb, "OnDestroy");
                }
                StopAllCoroutines(mb);
            }
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
        }

        private static void DestroyGameObject(GameObject go)
        {
            var objects = new List<GameObject>();
            CollectSubtree(go.m_Transform, objects);
            foreach (var o in objects)
            {
                foreach (var c in o.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_EnableDelivered && !mb.m_Destroyed)
                    {
                        mb.m_EnableDelivered = false;
                        InvokeMessage(mb, "OnDisable");
                    }
                }
            }
            foreach (var o in objects)
            {
                foreach (var c in o.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                    {
                        InvokeMessage(mb, "OnDestroy");
                    }
                }
            }
            foreach (var o in objects)
            {
                foreach (var c in o.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb)
                    {
                        StopAllCoroutines(mb);
                    }
                }
                o.m_Destroyed = true;
            }
            go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
            var dead = new HashSet<GameObject>(objects, ReferenceEqualityComparer.Instance as IEqualityComparer<GameObject>);
            s_GameObjects.RemoveAll(dead.Contains);
        }

        private static void CollectSubtree(Transform t, List<GameObject> list)
        {
            list.Add(t.m_GameObject);
            foreach (var child in t.m_Children)
            {
                CollectSubtree(child, list);
            }
        }

        /// <summary>Destroys every root object not kept by DontDestroyOnLoad (a scene change).</summary>
        internal static void UnloadScene()
        {
            foreach (var go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed && !go.m_IsAsset && (object)go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
                {
                    ScheduleDestroy(go, 0f);
                }
            }
        }

        // ==== finding ====

        internal static GameObject FindActive(string name)
        {
            if (name == null)
            {
                return null;
            }
            var rooted = name.StartsWith("/", StringComparison.Ordinal);
            var parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return null;
            }
            foreach (var go in s_GameObjects)
            {
                if (!go.m_Destroyed && !go.m_IsAsset && go.activeInHierarchy && PathMatches(go, parts, rooted, false))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool PathMatches(GameObject go, string[] parts, bool rooted, bool allowClone)
        {
            var t = go.m_Transform;
            for (var i = parts.Length - 1; i >= 0; i--)
            {
                if ((object)t == null || !NameMatches(t.m_GameObject.name, parts[i], allowClone))
                {
                    return false;
                }
                t = t.m_Parent;
            }
            return !rooted || (object)t == null;
        }

        private static bool NameMatches(string name, string wanted, bool allowClone) =>
            name == wanted || allowClone && name == wanted + "(Clone)";

        /// <summary>The object Tap touches for that name: the most recent active object of that name (or Parent/Child path).</summary>
        public static GameObject FindForTap(string objectName)
        {
            if (string.IsNullOrEmpty(objectName))
            {
                return null;
            }
            var parts = objectName.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            GameObject best = null;
            foreach (var go in s_GameObjects)
            {
                if (!go.m_Destroyed && !go.m_IsAsset && go.activeInHierarchy && PathMatches(go, parts, false, true) &&
                    ((object)best == null || go.m_CreationOrder > best.m_CreationOrder))
                {
                    best = go;
                }
            }
            return best;
        }

        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            var list = new List<Object>();
            foreach (var go in s_GameObjects)
            {
                if (go.m_Destroyed || go.m_IsAsset || !includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    list.Add(go);
                    continue;
                }
                foreach (var c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        list.Add(c);
                    }
                }
            }
            return list;
        }

        private static Vector2 ScreenPointOf(GameObject go)
        {
            if (go.m_Transform is RectTransform rt)
            {
                var corners = new Vector3[4];
                rt.GetWorldCorners(corners);
                return (corners[0] + corners[2]) * 0.5f;
            }
            return go.m_Transform.position;
        }

        // ==== synchronization context ====

        private static void EnsureContext()
        {
            if (s_Context == null)
            {
                s_Context = new EngineSynchronizationContext();
            }
        }

        /// <summary>Single-threaded context: posted continuations wait in a queue that each frame runs once.</summary>
        private sealed class EngineSynchronizationContext : SynchronizationContext
        {
            private readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_Queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (m_Queue)
                {
                    m_Queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
                }
            }

            public override SynchronizationContext CreateCopy() => this;

            /// <summary>Runs what was posted before this call; what those post runs in the next frame.</summary>
            public void Drain()
            {
                int count;
                lock (m_Queue)
                {
                    count = m_Queue.Count;
                }
                for (var i = 0; i < count; i++)
                {
                    KeyValuePair<SendOrPostCallback, object> item;
                    lock (m_Queue)
                    {
                        item = m_Queue.Dequeue();
                    }
                    try
                    {
                        item.Key(item.Value);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}
