// Replacement for the MMTools types of the Corgi Engine asset that the game's scripts use: events and
// their listeners, the state machine, singletons, input button states, the progress bar, the time
// scale, fades, scene loading, the AI brain, and small helpers. Written from the game's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace MoreMountains.Tools
{
    public interface MMEventListener<T>
    {
        void OnMMEvent(T eventType);
    }

    public static class MMEventManager
    {
        static readonly Dictionary<Type, List<object>> Listeners = new Dictionary<Type, List<object>>();

        public static void AddListener<T>(MMEventListener<T> listener) where T : struct
        {
            if (!Listeners.TryGetValue(typeof(T), out var list)) Listeners[typeof(T)] = list = new List<object>();
            if (!list.Contains(listener)) list.Add(listener);
        }

        public static void RemoveListener<T>(MMEventListener<T> listener) where T : struct
        {
            if (Listeners.TryGetValue(typeof(T), out var list)) list.Remove(listener);
        }

        public static void TriggerEvent<T>(T newEvent) where T : struct
        {
            if (!Listeners.TryGetValue(typeof(T), out var list)) return;
            foreach (var listener in list.ToArray()) ((MMEventListener<T>)listener).OnMMEvent(newEvent);
        }

        internal static void Clear() => Listeners.Clear();
    }

    public static class EventRegister
    {
        public static void MMEventStartListening<T>(this MMEventListener<T> caller) where T : struct => MMEventManager.AddListener(caller);
        public static void MMEventStopListening<T>(this MMEventListener<T> caller) where T : struct => MMEventManager.RemoveListener(caller);
    }

    public class MMStateMachine<T> where T : struct
    {
        public GameObject Target;
        public bool TriggerEvents;
        public T CurrentState { get; protected set; }
        public T PreviousState { get; protected set; }

        public MMStateMachine(GameObject target, bool triggerEvents)
        {
            Target = target;
            TriggerEvents = triggerEvents;
        }

        /// <summary>
        /// TriggerEvents is never read in this stub, so a change sends no event, unlike the
        /// library's state machine, which triggers a state change event on each change when it is
        /// set.
        /// </summary>
        public virtual void ChangeState(T newState)
        {
            if (EqualityComparer<T>.Default.Equals(newState, CurrentState)) return;
            PreviousState = CurrentState;
            CurrentState = newState;
        }

        public virtual void RestorePreviousState() => CurrentState = PreviousState;
    }

    /// <summary>One component of a type for the scene: the one in it, else a new object holding one.</summary>
    public class MMSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                if (!(Object)_instance) _instance = FindObjectOfType<T>();
                if (!(Object)_instance) _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return _instance;
            }
        }

        protected virtual void Awake() => _instance = this as T;
    }

    public static class MMInput
    {
        public enum ButtonStates { Off, ButtonDown, ButtonPressed, ButtonUp }

        public class IMButton
        {
            public MMStateMachine<ButtonStates> State = new MMStateMachine<ButtonStates>(null, false);
            public string ButtonID;
            public IMButton(string buttonID) { ButtonID = buttonID; }
        }
    }

    public class MMProgressBar : MonoBehaviour
    {
        /// <summary>The normalized fill, from 0 to 1.</summary>
        public float BarProgress;
        public void UpdateBar(float currentValue, float minValue, float maxValue) =>
            BarProgress = Mathf.InverseLerp(minValue, maxValue, currentValue);
    }

    public enum MMTimeScaleMethods { For, Reset, Unfreeze }

    /// <summary>Sets Time.timeScale; with a lerp it moves there over lerpSpeed seconds of real time.</summary>
    public struct MMTimeScaleEvent
    {
        /// <summary>
        /// The duration and infinite arguments are ignored, so the new scale holds until the next
        /// call, whereas in the library a For call goes back to the normal scale after the duration
        /// unless infinite is set.
        /// </summary>
        public static void Trigger(MMTimeScaleMethods timeScaleMethod, float timeScale, float duration, bool lerp, float lerpSpeed, bool infinite)
        {
            float target = timeScaleMethod == MMTimeScaleMethods.Unfreeze ? 1f : timeScale;
            MMTimeScaleDriver.MoveTo(target, lerp && timeScaleMethod != MMTimeScaleMethods.Unfreeze ? lerpSpeed : 0f);
        }
    }

    sealed class MMTimeScaleDriver : MonoBehaviour
    {
        static MMTimeScaleDriver _driver;
        float _target, _rate;

        internal static void MoveTo(float target, float seconds)
        {
            if (_driver) _driver.enabled = false;
            if (seconds <= 0)
            {
                Time.timeScale = target;
                return;
            }
            if (!_driver) _driver = new GameObject("MMTimeScaleDriver").AddComponent<MMTimeScaleDriver>();
            _driver._target = target;
            _driver._rate = Mathf.Abs(target - Time.timeScale) / seconds;
            _driver.enabled = true;
        }

        void Update()
        {
            Time.timeScale = Mathf.MoveTowards(Time.timeScale, _target, _rate * Time.unscaledDeltaTime);
            if (Time.timeScale == _target) enabled = false;
        }
    }

    [Serializable]
    public class MMTweenType { }

    public struct MMFadeInEvent
    {
        /// <summary>
        /// Every argument is dropped and the event raised is empty, whereas the library's fade
        /// events carry the duration, tween, id, time scale choice and position to the fader.
        /// </summary>
        public static void Trigger(float duration, MMTweenType tween, int id, bool ignoreTimeScale, Vector3 worldPosition) =>
            MMEventManager.TriggerEvent(new MMFadeInEvent());
    }

    public struct MMFadeOutEvent
    {
        public static void Trigger(float duration, MMTweenType tween, int id, bool ignoreTimeScale, Vector3 worldPosition) =>
            MMEventManager.TriggerEvent(new MMFadeOutEvent());
    }

    public struct MMGameEvent
    {
        public string EventName;
        public static void Trigger(string eventName) => MMEventManager.TriggerEvent(new MMGameEvent { EventName = eventName });
    }

    public class LoadingSceneManager
    {
        /// <summary>
        /// This loads the scene at once, while the library's loading scene manager first shows a
        /// loading scene and loads the target asynchronously.
        /// </summary>
        public static void LoadScene(string sceneToLoad) => SceneManager.LoadScene(sceneToLoad);
    }

    public static class MMColors
    {
        public static readonly Color White = new Color(1, 1, 1), Black = new Color(0, 0, 0), Red = new Color(1, 0, 0),
            Blue = new Color(0, 0, 1), Pink = new Color(1, 0.75f, 0.8f), LimeGreen = new Color(0.2f, 0.8f, 0.2f),
            Aqua = new Color(0, 1, 1), Orange = new Color(1, 0.65f, 0), Salmon = new Color(0.98f, 0.5f, 0.45f),
            SaddleBrown = new Color(0.55f, 0.27f, 0.07f);
    }

    public static class MMMaths
    {
        public static float Remap(float x, float A, float B, float C, float D) => C + (x - A) / (B - A) * (D - C);
    }

    public static class MMLayers
    {
        public static bool LayerInLayerMask(int layer, LayerMask layerMask) => ((1 << layer) & layerMask) != 0;
    }

    public static class MMAnimatorExtensions
    {
        /// <summary>Registers the parameter; the stand-in animator has every parameter it is asked for.</summary>
        public static void AddAnimatorParameterIfExists(this Animator animator, string parameterName, out int parameter,
            AnimatorControllerParameterType type, List<int> parameterList)
        {
            parameter = Animator.StringToHash(parameterName);
            if (animator != null) parameterList.Add(parameter);
        }

        public static void UpdateAnimatorBool(this Animator animator, int parameter, bool value, List<int> parameterList)
        {
            if (animator != null && parameterList.Contains(parameter)) animator.SetBool(parameter, value);
        }

        public static void UpdateAnimatorFloat(this Animator animator, int parameter, float value, List<int> parameterList)
        {
            if (animator != null && parameterList.Contains(parameter)) animator.SetFloat(parameter, value);
        }
    }

    public static class MMExtensions
    {
        public static T MMGetComponentNoAlloc<T>(this GameObject gameObject) => gameObject.GetComponent<T>();
        public static Vector2 MMSetX(this Vector2 vector, float x) { vector.x = x; return vector; }
        public static Vector2 MMSetY(this Vector2 vector, float y) { vector.y = y; return vector; }
    }

    public class MMReadOnlyAttribute : PropertyAttribute { }

    // ----- AI -----

    [Serializable]
    public class AITransition
    {
        public AIDecision Decision;
        public string TrueState, FalseState;
    }

    [Serializable]
    public class AIState
    {
        public string StateName;
        public List<AIAction> Actions = new List<AIAction>();
        public List<AITransition> Transitions = new List<AITransition>();
    }

    /// <summary>Runs its current state's actions every frame, then its transitions.</summary>
    public class AIBrain : MonoBehaviour
    {
        public List<AIState> States;
        public Transform Target;
        public AIState CurrentState { get; protected set; }
        public float TimeInThisState;

        /// <summary>
        /// Start does nothing here, and the first state is entered on the first Update instead,
        /// whereas the library's brain enters its first state at startup.
        /// </summary>
        protected virtual void Start() { }

        protected virtual void Update()
        {
            if (CurrentState == null)
            {
                if (States.Count == 0) return;
                TransitionToState(States[0].StateName);
            }
            var state = CurrentState;
            foreach (var action in state.Actions) action.PerformAction();
            TimeInThisState += Time.deltaTime;
            if (state != CurrentState) return;
            foreach (var transition in state.Transitions)
            {
                string next = transition.Decision.Decide() ? transition.TrueState : transition.FalseState;
                if (!string.IsNullOrEmpty(next) && next != state.StateName)
                {
                    TransitionToState(next);
                    return;
                }
            }
        }

        public virtual void TransitionToState(string newStateName)
        {
            var next = States.FirstOrDefault(s => s.StateName == newStateName);
            if (next == null) return;
            if (CurrentState != null)
                foreach (var action in CurrentState.Actions) action.OnExitState();
            CurrentState = next;
            TimeInThisState = 0;
            foreach (var transition in next.Transitions) transition.Decision.OnEnterState();
            foreach (var action in next.Actions) action.OnEnterState();
        }
    }

    public abstract class AIAction : MonoBehaviour
    {
        public bool ActionInProgress;
        protected AIBrain _brain;

        protected virtual void Awake() => _brain = GetComponent<AIBrain>();
        protected virtual void Start() => Initialization();
        protected virtual void Initialization() { }
        public abstract void PerformAction();
        public virtual void OnEnterState() => ActionInProgress = true;
        public virtual void OnExitState() => ActionInProgress = false;
    }

    public abstract class AIDecision : MonoBehaviour
    {
        protected AIBrain _brain;
        protected virtual void Awake() => _brain = GetComponent<AIBrain>();
        public abstract bool Decide();
        public virtual void OnEnterState() { }
    }

    public class AIActionDoNothing : AIAction
    {
        public override void PerformAction() { }
    }
}
