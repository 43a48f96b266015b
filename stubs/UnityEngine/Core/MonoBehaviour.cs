// Stand-in for the game engine: MonoBehaviour, the base of the game's scripts (coroutines, timed calls).
using System.Collections;

namespace UnityEngine {
    public partial class MonoBehaviour : Behaviour {
        // awoken: Awake ran; live: OnEnable ran and OnDisable not since; started: Start ran.
        internal bool awoken, live, started;

        public bool useGUILayout { get; set; } = true;
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine, null);
        public Coroutine StartCoroutine_Auto(IEnumerator routine) => Scheduler.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => Scheduler.Start(this, methodName);
        public void StopCoroutine(string methodName) => Scheduler.Stop(this, c => c.method == methodName);
        public void StopAllCoroutines() => Scheduler.Stop(this, c => true);

        public void Invoke(string methodName, float time) => Scheduler.AddTimer(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Scheduler.AddTimer(this, methodName, time, repeatRate);
        public void CancelInvoke() => Scheduler.CancelTimers(this, null);
        public void CancelInvoke(string methodName) => Scheduler.CancelTimers(this, methodName);
        public bool IsInvoking(string methodName) => Scheduler.HasTimer(this, methodName);
    }
}
