/*
 * A PlayMaker state action base that lazily looks up a component of type T on the FSM's owner and
 * caches it for later calls.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace Assets.Script.Common
{
    public class FsmBaseAction<T> : FsmStateAction where T : MonoBehaviour
    {
        private T _monoBehaviour;

        protected virtual T Behaviour
        {
            get
            {
                return _monoBehaviour ?? (_monoBehaviour = base.Owner.GetComponent<T>());
            }
        }
    }
}
