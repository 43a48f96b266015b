/*
 * PlayMaker action that calls a named method on a component by reflection and writes the result
 * into a variable of another FSM. OnEnter resolves the method and the target FSM and caches them.
 * It then copies the value once. If everyFrame is set, OnUpdate copies it again on each frame.
 */
using System;
using System.Reflection;
using UnityEngine;
using HutongGames.PlayMaker;


namespace fortress.PlayMaker.Actions
{
    /// <summary>
    /// Replacement for GetProperty, for support llcpp compiler.
    /// </summary>
    [ActionCategory("SELSAREN")]
    [Tooltip("Replacement for GetProperty, for supporting llcpp compiler.")]
    public class SELSARENGetProperty : FsmStateAction
    {
        /// <summary>
        /// Selects which FSM variable getter is used and how the invoked result is converted.
        /// </summary>
        public enum VariableType
        {
            INT = 0,
            STRING = 1,
            FLOAT = 2,
            BOOL = 3
        };
        /// <summary>
        /// The behaviour to get the property from.
        ///</summary>
		[ObjectType(typeof(MonoBehaviour))]
        [Tooltip("Store the component in an Object variable.\n" + 
        "NOTE: Set theObject variable's Object Type to get a component of that type. E.g., set Object Type to UnityEngine.AudioListener to get the AudioListener component on the camera.")]
        public FsmObject behaviour;

		/// <summary>
		/// The property name.
		/// </summary>
		[Tooltip("Name of the property of the component")]
		public FsmString getMethodName;
		/// <summary>
		/// The FSM that receives the value.
		/// </summary>
		[Tooltip("The FSM who receive set")]
		public GameObject myFsmGo;

		/// <summary>
		/// Name of FSMVariable
		/// </summary>
		[Tooltip("Name of FSM variable")]
		public FsmString setFsmValName;

		public VariableType variableType;
		
        public bool everyFrame;

        /// <summary>
        /// These fields are filled by OnEnter and read by SetFsmVal, so SetFsmVal depends on
        /// OnEnter having run first.
        /// </summary>
        private System.Type mCachedType;
		private UnityEngine.Object cachedBehaviour;
		private MethodInfo cachedMethodInfo;
		private Fsm mSetFsm;
		
		/// <summary>
		/// Reset
		/// </summary>
        public override void Reset()
        {
            everyFrame = false;
        }

		/// <summary>
		/// The copy is skipped when OnEnter found no type or no PlayMakerFSM on myFsmGo.
		/// </summary>
		private void SetFsmVal()
		{
			if(mCachedType==null || mSetFsm==null) return;
			switch(variableType)
			{
					case VariableType.INT:
						// INT goes through the result's string form, so any result that prints as
						// an integer works; for example a long 42 becomes "42" and then 42. The
						// other cases cast the boxed result directly.
						mSetFsm.Variables.GetFsmInt(setFsmValName.ToString()).Value = int.Parse(cachedMethodInfo.Invoke(cachedBehaviour, null).ToString());
						break;
					case VariableType.FLOAT:
						mSetFsm.Variables.GetFsmFloat(setFsmValName.ToString()).Value = (float)cachedMethodInfo.Invoke(cachedBehaviour, null);
						break;
					case VariableType.STRING:
						mSetFsm.Variables.GetFsmString(setFsmValName.ToString()).Value = (string)cachedMethodInfo.Invoke(cachedBehaviour, null);
						break;
					case VariableType.BOOL:
						mSetFsm.Variables.GetFsmBool(setFsmValName.ToString()).Value = (bool)cachedMethodInfo.Invoke(cachedBehaviour, null);
						break;
					default:
						break;
			}
		}
		
		/// <summary>
		/// OnEnter
		/// </summary>
        public override void OnEnter()
        {
			// The method is looked up by name alone and invoked with no arguments.
			mCachedType = behaviour.Value.GetType();
			// This cast gives null when the object is not a MonoBehaviour.
			cachedBehaviour = behaviour.Value as UnityEngine.MonoBehaviour;
			cachedMethodInfo = mCachedType.GetMethod(getMethodName.Value);
			if (myFsmGo!=null)
			{
				PlayMakerFSM fsm = myFsmGo.GetComponent<PlayMakerFSM>();
				if (fsm!=null)
					mSetFsm = fsm.Fsm;
			}
			
			this.SetFsmVal ();

            // With everyFrame set, the action stays active so that OnUpdate keeps refreshing the
            // value.
            if (!this.everyFrame)
            {
                this.Finish();
            }
        }

        /// <summary>
        /// OnUpdate
        /// </summary>
        public override void OnUpdate()
        {
			this.SetFsmVal ();
        }
    }
}
