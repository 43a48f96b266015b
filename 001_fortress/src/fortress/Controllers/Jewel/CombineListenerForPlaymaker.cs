/*
 * Forwards jewel-combine results from the combine model into a PlayMaker FSM. Start finds the
 * model through the provider and registers this component as an observer. Each success or failure
 * callback then writes the result count and the source jewel id into named FSM int variables. It
 * then fires the matching FSM event.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using fortress.Models.Jewel.GDS;
using fortress.Models.Jewel;

namespace fortress.Controllers.Jewel {
public class CombineListenerForPlaymaker : MonoBehaviour, IJewelCombineModelObserver {
    [SerializeField]
    protected PlayMakerFSM fsm;
    [SerializeField]
    protected JewelModelProviderBase modelProvider;
    [SerializeField]
    protected string fsmCombineSucceedEventName;
    [SerializeField]
    protected string fsmCombineFailedEventName;
    [SerializeField]
    protected string fsmCombineSourceJewelId;
    [SerializeField]
    protected string fsmResultCountVarName;
    protected IJewelCombineModel model;

    private void Start() {
        if (modelProvider == null) {
            // Falls back to a provider higher in the hierarchy, so the component works without an
            // inspector link.
            modelProvider = GetComponentInParent<JewelModelProviderBase>();
        }
        model = modelProvider.GetJewelCombineModel();
        if (model != null) {
            model.RegisterObserver(this);
        }
    }

    #region IJewelCombineModelObserver implementation

    public void OnJewelCombineSucceed (JewelData sourceJewelData, int count)
    {
        SendDataToFsm (sourceJewelData, count, fsmCombineSucceedEventName);
    }

    public void OnJewelCombineFailed (JewelData sourceJewelData, int count)
    {
        SendDataToFsm (sourceJewelData, count, fsmCombineFailedEventName);
    }

    #endregion
    /// <summary>
    /// The variables are written before SendEvent so that states entered by the event read this
    /// result. A name that matches no FsmInt is skipped. A null source jewel is written as id 0.
    /// </summary>
    private void SendDataToFsm(JewelData sourceJewelData, int count, string eventName) {
        FsmInt resultCount = fsm.FsmVariables.FindFsmInt(fsmResultCountVarName);
        if (resultCount != null) {
            resultCount.Value = count;
        }
        
        FsmInt sourceJewelId = fsm.FsmVariables.FindFsmInt(fsmCombineSourceJewelId);
        if (sourceJewelId != null) {
            sourceJewelId.Value = sourceJewelData == null ? 0 : sourceJewelData.id;
        }
        
        fsm.SendEvent(eventName);
    }
}
}
