using System.Collections.Generic;
using fortress;

/// <summary>
/// The prefab, under Prefabs/NGUI/, of each pane that NGUIMenuMgr opens by name. A prefab bears
/// the name of the pane class it holds, as the item prefabs' ResPaths do (GameMain looks the shop
/// up as "PaymentMenuCS"): the class whose component the opener takes from the pane, or whose
/// OnInitWithData reads the opener's data (the siege: the siege screen that nothing else opens).
/// A content pane that is no NGUIMenuPane (TutorialPane, MountDetailPopMenu,
/// KnightSkillUnlockPane...) sits in an NGUIPopMenuPane frame in its prefab. Names with no pane
/// class in the code keep the pane's name.
/// </summary>
public static class NGUIMenuPaneNameMap
{
    public static readonly Dictionary<NGUIMenuPaneName, string> NameMenuMap = new Dictionary<NGUIMenuPaneName, string>
    {
        { NGUIMenuPaneName.AllianceWar, "AllianceWarInfoPane" },
        { NGUIMenuPaneName.AllianceWarSiege, "SelectSiegeTroopPane" },
        { NGUIMenuPaneName.BFGamePane, "ShootGameMenuPane" },
        { NGUIMenuPaneName.BlueLightDetail, "BlueLightDetail" },
        { NGUIMenuPaneName.BlueLightReward, "RewardChestInfo" },
        { NGUIMenuPaneName.BuyItemConfirm, "BuyItemConfirm" },
        { NGUIMenuPaneName.BuyItemPop, "BuyItemPop" },
        { NGUIMenuPaneName.CardGameSymbolPopPane, "CardGameSymbolPopPane" },
        { NGUIMenuPaneName.CardGameTutorial, "TutorialPane" },
        { NGUIMenuPaneName.CommonOffer, "MysteryOffer" },
        { NGUIMenuPaneName.ComposeOffer, "ComposeOffer" },
        { NGUIMenuPaneName.ConfirmDialog, "ConfirmDialogCS" },
        { NGUIMenuPaneName.ConfirmDialogWithTex, "ConfirmDialogWithTex" },
        { NGUIMenuPaneName.ErrorPopup, "ErrorPopCS" },
        { NGUIMenuPaneName.FlashSalesEntry, "FlashSalesEntry" },
        { NGUIMenuPaneName.FreebieOffer, "FreebieOffer" },
        { NGUIMenuPaneName.GAMECENTER_LEADERBOARD_UI_MENU, "WorldBossMenuPane" },
        { NGUIMenuPaneName.GloryIconSettingPane, "GloryIconSettingPane" },
        { NGUIMenuPaneName.HelpController, "GambleHelpPop" },
        { NGUIMenuPaneName.HorseRacePopMenu, "MountEquipMenu" },
        { NGUIMenuPaneName.ItemBuyAndUseDialog, "ItemBuyAndUseDialog" },
        { NGUIMenuPaneName.KnightSkillUnlockPane, "KnightSkillUnlockPane" },
        { NGUIMenuPaneName.MENUPANE_NAME_BAD_NET, "MaintenancePop" },
        { NGUIMenuPaneName.MemGame, "CardFlipGameMainPane" },
        { NGUIMenuPaneName.MountDetailPop, "MountDetailPopMenu" },
        { NGUIMenuPaneName.MountDetailPopMenu, "MountDetailPopMenu" },
        { NGUIMenuPaneName.MysteryOffer, "MysteryOffer" },
        { NGUIMenuPaneName.MysteryOfferDetail, "MysteryOfferDetail" },
        { NGUIMenuPaneName.NGUI_MENU_GENERAL_SKILL, "SkillLearningMenuPane" },
        { NGUIMenuPaneName.RewardChestOffer, "RewardChestOffer" },
        { NGUIMenuPaneName.SKILL_INFO_POP_VIEW, "SkillInfoPop" },
        { NGUIMenuPaneName.ShadowMithril, "ShadowMithril" },
        { NGUIMenuPaneName.ShopNew, "PaymentMenuCS" },
        { NGUIMenuPaneName.SkillInfoPop, "SkillInfoPop" },
        { NGUIMenuPaneName.SymbolClaimRetPane, "SymbolClaimRetPane" },
        { NGUIMenuPaneName.WorldBossMenu, "WorldBossMenuPane" },
        { NGUIMenuPaneName.WorldMergeInfoMenu, "WorldMergeInfoPane" },
        { NGUIMenuPaneName.WorldMergeMainMenu, "WorldMergeMainPane" },
    };
}
