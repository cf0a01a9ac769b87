// Stand-in for the game engine's player loop (UnityEngine): lifecycle calls in hierarchy order, coroutines,
// the main-thread synchronization context, deferred destruction, and the input that the start feeds it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> rootList = new List<GameObject>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static MainThreadContext context = new MainThreadContext();
        private static Vector2 pointer;

        public static IReadOnlyList<GameObject> roots => rootList;

        /// <summary>Drops every object, tween and queued continuation, and starts time and preferences anew.</summary>
        public static void Reset()
        {
            rootList.Clear();
            pendingDestroy.Clear();
            context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(context);
            Time.time = Time.unscaledTime = Time.deltaTime = 0;
            Input.Reset();
            PlayerPrefs.Reset();
            Application.isQuitting = false;
            Application.openedURLs.Clear();
            EventSystem.current = null;
            DG.Tweening.DOTween.Clear();
        }

        public static void Post(Action action) => context.Post(_ => action(), null);

        public static void Run() => Run(() => Application.isQuitting, double.MaxValue);

        /// <summary>Runs frames in real time until the condition holds; false when the seconds pass first.</summary>
        public static bool Run(Func<bool> until, double seconds)
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!until())
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                Thread.Sleep(15);
                double now = clock.Elapsed.TotalSeconds;
                Step((float)(now - last));
                last = now;
            }
            return true;
        }

        public static void Step(float deltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.unscaledTime += deltaTime;
            Input.BeginFrame();

            List<Behaviour> behaviours = ActiveBehaviours();
            foreach (Behaviour behaviour in behaviours)
            {
                if (!behaviour.started && Alive(behaviour))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            while (Input.events.TryDequeue(out Event e))
            {
                Input.Apply(e);
                Event.current = e;
                foreach (Behaviour behaviour in ActiveBehaviours()) Call(behaviour, "OnGUI");
            }
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour.started && Alive(behaviour)) Call(behaviour, "Update");
            }
            foreach (MonoBehaviour behaviour in behaviours.OfType<MonoBehaviour>())
            {
                foreach (Coroutine coroutine in behaviour.coroutines.ToArray())
                {
                    // Unlike Unity, the value a coroutine yields is never examined: each live
                    // coroutine advances once per Step, so WaitForSeconds, a nested coroutine or a
                    // pending web request does not hold it back.
                    if (!Alive(behaviour) || !Run(() => coroutine.routine.MoveNext())) behaviour.coroutines.Remove(coroutine);
                }
            }
            context.RunPending();
            DestroyPending();
        }

        /// <summary>The window gaining or losing focus, told to every active behaviour.</summary>
        public static void Focus(bool focus)
        {
            foreach (Behaviour behaviour in ActiveBehaviours()) Call(behaviour, "OnApplicationFocus", focus);
        }

        /// <summary>What the event system does on a click: pointer-down handlers, then the button or toggle.</summary>
        public static bool Click(GameObject target)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            // Unlike Unity's event system, no raycast decides what lies under the pointer: only a
            // CanvasGroup with blocksRaycasts off on the target or an ancestor stops the click,
            // and no pointer-up or pointer-click handlers are called.
            if (!target.activeInHierarchy || Blocked(target)) return false;
            var data = new PointerEventData(EventSystem.current);
            bool handled = false;
            foreach (IPointerDownHandler handler in target.GetComponents<IPointerDownHandler>()) handled |= Run(() => handler.OnPointerDown(data));
            Selectable selectable = target.GetComponent<Selectable>();
            if (selectable == null) return handled;
            if (!selectable.IsInteractable()) return false;
            if (selectable is Button button) Run(() => button.onClick.Invoke());
            if (selectable is Toggle toggle) Run(() => toggle.isOn = !toggle.isOn);
            return true;
        }

        public static bool Hover(GameObject target)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            if (!target.activeInHierarchy || Blocked(target)) return false;
            var data = new PointerEventData(EventSystem.current);
            foreach (IPointerEnterHandler handler in target.GetComponents<IPointerEnterHandler>()) Run(() => handler.OnPointerEnter(data));
            return true;
        }

        public static void MouseMove(float x, float y)
        {
            pointer = new Vector2(x, y);
            Input.events.Enqueue(new Event { type = EventType.MouseMove, mousePosition = pointer });
        }

        public static void MouseDown() => Input.events.Enqueue(new Event { type = EventType.MouseDown, mousePosition = pointer });
        public static void MouseUp() => Input.events.Enqueue(new Event { type = EventType.MouseUp, mousePosition = pointer });

        private static bool Blocked(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts) return true;
            }
            return false;
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in PreOrder(root).ToList())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Behaviour behaviour in go.GetComponents<Behaviour>()) Enable(behaviour);
            }
        }

        internal static void Enable(Behaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            // OnEnable is called here even when enabled is false, and neither toggling enabled nor
            // deactivating calls OnEnable or OnDisable, whereas Unity calls OnEnable only for
            // enabled behaviours and pairs it with OnDisable.
            Call(behaviour, "OnEnable");
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null) pendingDestroy.Add(obj);
        }

        private static void DestroyPending()
        {
            foreach (Object obj in pendingDestroy.ToArray())
            {
                // Unlike Unity, destruction calls no OnDisable or OnDestroy; objects are only
                // flagged and unlinked.
                obj.destroyed = true;
                if (obj is GameObject go)
                {
                    foreach (GameObject child in PreOrder(go)) child.destroyed = true;
                    if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                    else rootList.Remove(go);
                }
                else if (obj is Component component)
                {
                    component.gameObject.components.Remove(component);
                }
            }
            pendingDestroy.Clear();
        }

        private static bool Alive(Behaviour behaviour) => !behaviour.gameObject.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        private static IEnumerable<GameObject> PreOrder(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform)
            {
                foreach (GameObject descendant in PreOrder(child.gameObject)) yield return descendant;
            }
        }

        private static List<Behaviour> ActiveBehaviours() =>
            rootList.ToArray().Where(r => r.activeInHierarchy).SelectMany(PreOrder).Where(go => go.activeInHierarchy)
                .SelectMany(go => go.GetComponents<Behaviour>()).Where(b => b.enabled).ToList();

        internal static void Call(Behaviour behaviour, string name, params object[] args)
        {
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(Behaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                }
                methods[(type, name)] = method;
            }
            if (method == null) return;
            Run(() =>
            {
                object result = method.Invoke(behaviour, args);
                if (result is System.Collections.IEnumerator routine && behaviour is MonoBehaviour mono) mono.StartCoroutine(routine);
            });
        }

        private static bool Run(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                return false;
            }
        }

        private static bool Run(Func<bool> step)
        {
            bool result = false;
            Run(() => { result = step(); });
            return result;
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            /// <summary>
            /// Unlike Unity's main-thread context, Send runs the callback at once on the calling
            /// thread instead of waiting for the main thread.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;

            public void RunPending()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var work); n--) Run(() => work.Item1(work.Item2));
            }
        }
    }
}
