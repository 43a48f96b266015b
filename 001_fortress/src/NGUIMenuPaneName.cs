/*
 * Makes fortress.NGUIMenuPaneName a global alias, so any file of the project can name the enum
 * without importing the namespace, and declares the enum. Its values have no explicit numbers, so
 * each value's number is its position in the list, and inserting or reordering entries shifts the
 * numbers of all those after it.
 */
global using NGUIMenuPaneName = fortress.NGUIMenuPaneName;

namespace fortress;

/// <summary>
/// The widget-UI panes that NGUIMenuMgr opens by name; NGUIMenuPaneNameMap gives each one's prefab.
/// </summary>
public enum NGUIMenuPaneName
{
    AllianceWar,
    AllianceWarSiege,
    BFGamePane,
    BlueLightDetail,
    BlueLightReward,
    BuyItemConfirm,
    BuyItemPop,
    CardGameSymbolPopPane,
    CardGameTutorial,
    CommonOffer,
    ComposeOffer,
    ConfirmDialog,
    ConfirmDialogWithTex,
    ErrorPopup,
    FlashSalesEntry,
    FreebieOffer,
    GAMECENTER_LEADERBOARD_UI_MENU,
    GloryIconSettingPane,
    HelpController,
    HorseRacePopMenu,
    ItemBuyAndUseDialog,
    KnightSkillUnlockPane,
    MENUPANE_NAME_BAD_NET,
    MemGame,
    MountDetailPop,
    MountDetailPopMenu,
    MysteryOffer,
    MysteryOfferDetail,
    NGUI_MENU_GENERAL_SKILL,
    RewardChestOffer,
    SKILL_INFO_POP_VIEW,
    ShadowMithril,
    ShopNew,
    SkillInfoPop,
    SymbolClaimRetPane,
    WorldBossMenu,
    WorldMergeInfoMenu,
    WorldMergeMainMenu,
}
