/*
 * Shared declarations with no behaviour of their own: enums that name states, kinds and filters,
 * interfaces that other classes implement to receive gestures, build conditions from a HashObject
 * or react to event and item actions, and one static int held for the whole process.
 */
using System;
using System.Collections.Generic;

using Boo.Lang;

[Serializable]
public enum CityState {
    ALIVE,
    LOCKED,
    WAITINGBUILD,
    INCOMING
}

/// <summary>
/// Numbering starts at 1, so default(BookMarkTag) is 0 and matches no name.
/// </summary>
[Serializable]
public enum BookMarkTag {
    Favorite = 1,
    Friendly,
    Hostile
}

/// <summary>
/// The values differ from BookMarkTag: Friendly is 2 there and 3 here, so a numeric cast between
/// the two enums does not keep the name.
/// </summary>
[Serializable]
public enum BookMarkMenuType {
    All,
    Favorite,
    Hostile,
    Friendly
}

public interface GestureReceiver {
    void OnGesture(GestureManager.GestureEventType type, List<ITouchable> touchables, object t);
    /// <summary>
    /// Takes a Boo.Lang ICallable rather than a .NET delegate.
    /// </summary>
    void SetReceiverActiveFunction(ICallable Activated);
}

[Serializable]
public enum ProgressType {
    PROGRESS_VERTICAL,
    PROGRESS_HORIZONTAL
}

[Serializable]
public enum MENUSTATE {
    Disappear,
    FadeIn,
    FadeOut,
    Show,
    /// <summary>
    /// Its value, 4, equals the number of members declared before it.
    /// </summary>
    StateNum
}

[Serializable]
internal enum ViewStatus {
    None,
    Servers,
    Waiting,
    Story,
    Races
}

[Serializable]
public enum ActionType {
    Browse = 1,
    Query
}

[Serializable]
public enum RateImgPos {
    IMAGE_RIGHT,
    IMAGE_DOWN
}

[Serializable]
public enum DragDropEvent {
    Begin,
    Update,
    Canceled,
    Done,
    OnTarget
}

[Serializable]
public enum StoryNodeType {
    pveLevel,
    pveChapter,
    common,
    periodChapter
}

/// <summary>
/// Several names below share one value, so ToString on such a value may return either name.
/// </summary>
[Serializable]
public enum GodBuffType {
    UNKNOWN = 0,
    ATTACK = 1,
    LIFE,
    TRAINSPEED,
    RESOURCE,
    RIDER,
    ARCHER,
    FOOTMAN,
    RIDER_LIFE,
    ARCHER_LIFE,
    FOOTMAN_LIFE,
    RIDER_DEATTACK,
    ARCHER_DEATTACK,
    FOOTMAN_DEATTACK,
    RIDER_DELIFE,
    ARCHER_DELIFE,
    FOOTMAN_DELIFE,
    // The troop buffs under the names of the equipment attributes they raise.
    GB_EQU_RIDER_ATTACK = RIDER,
    GB_EQU_ARCHER_ATTACK = ARCHER,
    GB_EQU_FOOT_MAN_ATTACK = FOOTMAN,
    GB_EQU_RIDER_LIVE = RIDER_LIFE,
    GB_EQU_ARCHER_LIVE = ARCHER_LIFE,
    GB_EQU_FOOT_MAN_LIVE = FOOTMAN_LIFE,
    GB_EQU_RIDER_ATTACK_DEBUFF = RIDER_DEATTACK,
    GB_EQU_ARCHER_ATTACK_DEBUFF = ARCHER_DEATTACK,
    GB_EQU_FOOT_MAN_ATTACK_DEBUFF = FOOTMAN_DEATTACK,
    GB_EQU_RIDER_LIVE_DEBUFF = RIDER_DELIFE,
    GB_EQU_ARCHER_LIVE_DEBUFF = ARCHER_DELIFE,
    GB_EQU_FOOT_MAN_LIVE_DEBUFF = FOOTMAN_DELIFE
}

[Serializable]
public enum MessageCacheType {
    inbox = 0,
    report = 1,
    outbox = 2,
    sysbox = 3
}

[Serializable]
public enum SystemCfgConditionType {
    BuildingLevel = 1,
    RoleLevel = 1,
    BuildingLevelInAnyCity = 3
}

public interface IConditionBaseFactory {
    NewFteCondition CreateCondition(HashObject data);
}

public interface IEventDataUpdateDelegate {
    void onDataUpdatedDelegate(int eventId);
}

public interface IEventHandler {
    void handleItemAction(string action, object @params);
}

public static class PrivetorBI {
    /// <summary>
    /// Being static, this one value is shared by every caller in the process and starts at 0.
    /// </summary>
    [NonSerialized]
    public static int BIPosition;
}
