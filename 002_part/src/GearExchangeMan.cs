/*
 * Tracks which of the player's gear items are picked to hand in when claiming an artifact or event
 * reward, and sends those claims to the server. One lazily created instance holds the current
 * target artifact or event and a single selection map from gear GDS id to chosen player gear ids.
 * Switching to a different target clears that map. A claim for anything with a gear piece may
 * first show a confirm dialog, then sends the map as comma-joined strings and clears the selection
 * in the response callback. Claims without gear go through the plain requests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ICallable = Boo.Lang.ICallable;

[Serializable()]
public class GearExchangeMan
{
    private Artifact targetArtifact;

    private EventEntity targetEvent;

    /// <summary>
    /// Key is a gear GDS id and value is the list of chosen player gear ids; artifact and event
    /// targets share this one map.
    /// </summary>
    private Dictionary<int, List<int>> selectMap;

    [NonSerialized()]
    private static GearExchangeMan instance;

    private GearExchangeMan()
    {
        selectMap = new Dictionary<int, List<int>>();
    }

    /// <summary>
    /// Creates the instance on first call and returns the same object afterwards; the private
    /// constructor leaves this as the only way to get one.
    /// </summary>
    public static GearExchangeMan Instance()
    {
        if ((object.ReferenceEquals(instance, null)))
        {
            instance = new GearExchangeMan();
        }

        return instance;
    }

    /// <summary>
    /// Stops at the first gear piece; an artifact with no pieces needs no exchange.
    /// </summary>
    public static bool IsArtifactNeedExchangeGear(Artifact artifact)
    {
        foreach (Piece piece in artifact.pieces)
        {
            if (piece.isGear)
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsEventNeedExchangeGear(EventEntity eventEntity)
    {
        foreach (EventEntity.EventPiece piece in eventEntity.pieces)
        {
            if (piece.isGear)
            {
                return true;
            }
        }

        return false;
    }

    public static void ClaimNormalArtifact(Artifact artifact, ICallable callback)
    {
        UnityNet.ClaimArtifact(artifact.artifactId, (int) artifact.batch, callback, null);
    }

    /// <summary>
    /// Unlike the normal claim, no batch is sent, only the artifact id and the flattened selection.
    /// </summary>
    public static void ClaimGearArtifact(Artifact artifact, Dictionary<int, List<int>> selectMap, ICallable callback)
    {
        Dictionary<int, string> idStrMap = GenerateIdStrMap(selectMap);
        UnityNet.ClaimArtifactWithGear(artifact.artifactId, idStrMap, callback,
                                       null);
    }

    /// <summary>
    /// True if any chosen gear has a skill level above 1 or any experience; star level is only
    /// logged. For example, a gear with SkillLevel 1 and Experence 0 passes, while Experence 5
    /// triggers the warning.
    /// </summary>
    public static bool AreSelectedGearsEnhancedOrUpgraded(Dictionary<int, List<int>> selectMap)
    {
        foreach (int gearGdsId in selectMap.Keys)
        {
            var list = selectMap[gearGdsId];
            foreach (int playerId in list)
            {
                Arm arm = GearManager.Instance().GearWeaponry.GetArm(playerId);
                UnityEngine.Debug.Log("arm.StarLevel:" + arm.StarLevel);
                UnityEngine.Debug.Log("arm.Experence:" + arm.Experence);
                UnityEngine.Debug.Log("arm.SkillLevel:" + arm.SkillLevel);
                if (arm.SkillLevel > 1 || arm.Experence > 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static void ClaimNormalEvent(EventEntity eventEntity, ICallable callback)
    {
        UnityNet.reqClaimEvent(eventEntity.id, eventEntity.batch,
                               callback, null);
    }

    public static void ClaimGearEvent(EventEntity eventEntity, Dictionary<int, List<int>> selectMap, ICallable callback)
    {
        Dictionary<int, string> idStrMap = GenerateIdStrMap(selectMap);
        UnityNet.reqClaimEventWithGear(eventEntity.id, idStrMap, callback,
                                       null);
    }

    /// <summary>
    /// Turns each id list into a comma-separated string under the same key, e.g. {101: [5, 7, 9],
    /// 102: []} becomes {101: "5,7,9", 102: ""}.
    /// </summary>
    private static Dictionary<int, string> GenerateIdStrMap(Dictionary<int, List<int>> selectMap)
    {
        var idStrMap = new Dictionary<int, string>();
        foreach (int id in selectMap.Keys)
        {
            var playerIds = selectMap[id];
            string ids = string.Empty;
            bool first = true;
            foreach (int playerId in playerIds)
            {
                // The first flag puts a comma before every id except the first, so there is no
                // leading or trailing comma.
                if (first)
                    first = false;
                else
                    ids = ids + ",";
                ids = ids + playerId;
            }

            idStrMap[id] = ids;
        }

        return idStrMap;
    }

    public virtual Artifact TargetArtifact
    {
        get
        {
            return targetArtifact;
        }
        set
        {
            targetArtifact = value;
        }
    }

    /// <summary>
    /// Re-targeting the same artifact id keeps the current selection; a null or different target
    /// clears it first. The event target is left as it was.
    /// </summary>
    public virtual void UpdateTargetArtifact(Artifact artifact)
    {
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(TargetArtifact, null) ||
            TargetArtifact.artifactId != artifact.artifactId)
        {
            ClearSelection();
            TargetArtifact = artifact;
        }
    }

    public virtual EventEntity TargetEvent
    {
        get
        {
            return targetEvent;
        }
        set
        {
            targetEvent = value;
        }
    }

    /// <summary>
    /// Same rule as UpdateTargetArtifact, keyed on the event id.
    /// </summary>
    public virtual void UpdateTargetEvent(EventEntity eventEntity)
    {
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(TargetEvent, null) ||
            TargetEvent.id != eventEntity.id)
        {
            ClearSelection();
            TargetEvent = eventEntity;
        }
    }

    /// <summary>
    /// Stores the caller's list itself, so later edits to that list show up in the selection.
    /// </summary>
    public virtual void StoreExchangePlayerIdList(int gearGdsId, List<int> playerIdList)
    {
        selectMap[gearGdsId] = playerIdList;
    }

    /// <summary>
    /// An unknown id yields a fresh empty list that is not stored, so adding to it records nothing.
    /// </summary>
    public virtual List<int> GetSelectedGears(int gearGdsId)
    {
        return !selectMap.ContainsKey(gearGdsId)
                   ? new List<int>()
                   : selectMap[gearGdsId];
    }

    /// <summary>
    /// Returns the live dictionary, not a copy.
    /// </summary>
    public virtual Dictionary<int, List<int>> GetSelectMap()
    {
        return selectMap;
    }

    public virtual void ClearAll()
    {
        ClearSelection();
        targetArtifact = null;
        targetEvent = null;
    }

    public virtual void ClearSelection()
    {
        (selectMap).Clear();
    }

    /// <summary>
    /// Gear artifacts take the gear request, behind a confirm dialog if a chosen gear has been
    /// enhanced; other artifacts take the plain request, and their selection is left untouched.
    /// </summary>
    public virtual void ClaimArtifact(Artifact artifact, ICallable callback)
    {
        if (IsArtifactNeedExchangeGear(artifact))
        {
            if (AreSelectedGearsEnhancedOrUpgraded(selectMap))
            {
                // The claim only runs if the player presses Continue in the dialog.
                ShowConfirmDialog(new CallableAction(args => ClaimGearArtifactAndProcess(artifact, callback)));
            }
            else
            {
                ClaimGearArtifactAndProcess(artifact, callback);
            }
        }
        else
        {
            ClaimNormalArtifact(artifact,
                                new CallableAction(args =>
                                {
                                    // The first callback argument is expected to be the server
                                    // result as a HashObject; it is passed on to the artifact and
                                    // then to the caller.
                                    var result = (HashObject) args[0];
                                    artifact.OnClaimOK(result);
                                    callback.Call(new object[] {result});
                                }));
        }
    }

    private void ClaimGearArtifactAndProcess(Artifact artifact, ICallable callback)
    {
        ClaimGearArtifact(artifact, selectMap,
                          new CallableAction(args =>
                          {
                              var result = (HashObject) args[0];
                              // The selection is cleared before the artifact and caller are
                              // notified, so they see an empty map.
                              ClearSelection();
                              artifact.OnClaimOK(result);
                              callback.Call(new object[] {result});
                          }));
    }

    /// <summary>
    /// Mirrors ClaimArtifact for events, with the museum service told of the result instead of the
    /// artifact.
    /// </summary>
    public virtual void ClaimEvent(EventEntity eventEntity, ICallable callback)
    {
        if (IsEventNeedExchangeGear(eventEntity))
        {
            if (AreSelectedGearsEnhancedOrUpgraded(selectMap))
            {
                ShowConfirmDialog(new CallableAction(args => ClaimGearEventAndProcess(eventEntity, callback)));
            }
            else
            {
                ClaimGearEventAndProcess(eventEntity, callback);
            }
        }
        else
        {
            ClaimNormalEvent(eventEntity,
                             new CallableAction(args =>
                             {
                                 var result = (HashObject) args[0];
                                 ServiceLocator.GetMuseum().OnClaimEventOk(eventEntity.id, result);
                                 callback.Call(new object[] {result});
                             }));
        }
    }

    private void ClaimGearEventAndProcess(EventEntity eventEntity, ICallable callback)
    {
        ClaimGearEvent(eventEntity, selectMap,
                       new CallableAction(args =>
                       {
                           var result = (HashObject) args[0];
                           ClearSelection();
                           ServiceLocator.GetMuseum().OnClaimEventOk(eventEntity.id, result);
                           callback.Call(new object[] {result});
                       }));
    }

    public virtual bool TargetArtifactNeedExchangeGear
    {
        get
        {
            return IsArtifactNeedExchangeGear(targetArtifact);
        }
    }

    public virtual bool TargetEventNeedExchangeGear
    {
        get
        {
            return IsEventNeedExchangeGear(targetEvent);
        }
    }

    /// <summary>
    /// Each gear piece needs at least piece.need selected gears under its id, and each other piece
    /// must report IsEnough; only then is the artifact's own CanClaim asked. For example, need 2
    /// with selection [5] gives false.
    /// </summary>
    public virtual bool CanClaimTargetArtifact
    {
        get
        {
            foreach (Piece piece in targetArtifact.pieces)
            {
                if (piece.isGear)
                {
                    if (!selectMap.ContainsKey(piece.id))
                    {
                        return false;
                    }

                    var list = selectMap[piece.id];
                    if (list.Count < piece.need)
                    {
                        return false;
                    }
                }
                else if (!piece.IsEnough)
                {
                    return false;
                }
            }

            return targetArtifact.CanClaim();
        }
    }

    /// <summary>
    /// The event's canClaim flag is checked first, and only gear pieces are then checked against
    /// the selection.
    /// </summary>
    public virtual bool CanClaimTargetEvent
    {
        get
        {
            if (!targetEvent.canClaim)
            {
                return false;
            }

            foreach (EventEntity.EventPiece piece in targetEvent.pieces)
            {
                if (piece.isGear)
                {
                    if (!selectMap.ContainsKey(piece.id))
                    {
                        return false;
                    }

                    var list = selectMap[piece.id];
                    if (list.Count < piece.needNum)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// For the current target the selection decides; for any other artifact there is no selection,
    /// so one that needs gear reports false.
    /// </summary>
    public virtual bool CanClaimArtifact(Artifact artifact)
    {
        return (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(targetArtifact, null) &&
                artifact.artifactId == targetArtifact.artifactId)
                   ? CanClaimTargetArtifact
                   : (!IsArtifactNeedExchangeGear(artifact) && artifact.CanClaim());
    }

    /// <summary>
    /// Same split as CanClaimArtifact, using the event id and canClaim flag.
    /// </summary>
    public virtual bool CanClaimEvent(EventEntity eventEntity)
    {
        return (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(targetEvent, null) &&
                eventEntity.id == targetEvent.id)
                   ? CanClaimTargetEvent
                   : (!IsEventNeedExchangeGear(eventEntity) && eventEntity.canClaim);
    }

    /// <summary>
    /// False when the GDS id has no entry, otherwise whether that player gear id is in its list.
    /// </summary>
    public virtual bool IsGearSelected(int gearGdsId, int gearPlayerId)
    {
        bool gdsIdExists = selectMap.ContainsKey(gearGdsId);
        if (gdsIdExists)
        {
            gdsIdExists = selectMap[gearGdsId].Contains(gearPlayerId);
        }

        return gdsIdExists;
    }

    /// <summary>
    /// Sets up the shared confirm dialog's size and text layout, then shows the exchange notice.
    /// Continue pops the menu and then runs onOK; Cancel has no callback.
    /// </summary>
    private void ShowConfirmDialog(ICallable onOK)
    {
        ConfirmDialog dlg = MenuMgr.getInstance().getConfirmDialog();
        dlg.setLayout(600, 380);
        dlg.setTitleY(60);
        dlg.setContentRect(70, 140, 0, 100);
        MenuMgr.getInstance()
               .PushConfirmDialog(fortress.Data.getArString(
                                  "GearExchange.NoticeExchange"),
                                  string.Empty,
                                  new CallableAction(args =>
                                  {
                                      MenuMgr.instance.PopMenu(string.Empty);
                                      onOK.Call(new object[0]);
                                  }),
                                  null);
        // Button labels are set after the push, on the same dialog object fetched above.
        dlg.setButtonText(fortress.Data.getArString("Common.Continue"),
                          fortress.Data.getArString("Common.Cancel"));
    }

    /// <summary>
    /// Wraps a C# delegate as a Boo ICallable so lambdas can be passed to the network and menu
    /// calls; Call always returns null.
    /// </summary>
    private sealed class CallableAction : ICallable
    {
        private readonly Action<object[]> action;

        public CallableAction(Action<object[]> action)
        {
            this.action = action;
        }

        public object Call(object[] args)
        {
            action(args);
            return null;
        }
    }
}
