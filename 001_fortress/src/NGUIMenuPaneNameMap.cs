using System.Collections.Generic;
using fortress;

/// <summary>
/// The prefab, under Prefabs/NGUI/, of each pane that NGUIMenuMgr opens by name: a pane's
/// prefab bears its name.
/// </summary>
public static class NGUIMenuPaneNameMap
{
    public static readonly Dictionary<NGUIMenuPaneName, string> NameMenuMap = new Dictionary<NGUIMenuPaneName, string>
    {
        { NGUIMenuPaneName.AllianceWar, "AllianceWar" },
        { NGUIMenuPaneName.AllianceWarSiege, "AllianceWarSiege" },
        { NGUIMenuPaneName.BFGamePane, "BFGamePane" },
        { NGUIMenuPaneName.BlueLightDetail, "BlueLightDetail" },
        { NGUIMenuPaneName.BlueLightReward, "BlueLightReward" },
        { NGUIMenuPaneName.BuyItemConfirm, "BuyItemConfirm" },
        { NGUIMenuPaneName.BuyItemPop, "BuyItemPop" },
        { NGUIMenuPaneName.CardGameSymbolPopPane, "CardGameSymbolPopPane" },
        { NGUIMenuPaneName.CardGameTutorial, "CardGameTutorial" },
        { NGUIMenuPaneName.CommonOffer, "CommonOffer" },
        { NGUIMenuPaneName.ComposeOffer, "ComposeOffer" },
        { NGUIMenuPaneName.ConfirmDialog, "ConfirmDialog" },
        { NGUIMenuPaneName.ConfirmDialogWithTex, "ConfirmDialogWithTex" },
        { NGUIMenuPaneName.ErrorPopup, "ErrorPopup" },
        { NGUIMenuPaneName.FlashSalesEntry, "FlashSalesEntry" },
        { NGUIMenuPaneName.FreebieOffer, "FreebieOffer" },
        { NGUIMenuPaneName.GAMECENTER_LEADERBOARD_UI_MENU, "GAMECENTER_LEADERBOARD_UI_MENU" },
        { NGUIMenuPaneName.GloryIconSettingPane, "GloryIconSettingPane" },
        { NGUIMenuPaneName.HelpController, "HelpController" },
        { NGUIMenuPaneName.HorseRacePopMenu, "HorseRacePopMenu" },
        { NGUIMenuPaneName.ItemBuyAndUseDialog, "ItemBuyAndUseDialog" },
        { NGUIMenuPaneName.KnightSkillUnlockPane, "KnightSkillUnlockPane" },
        { NGUIMenuPaneName.MENUPANE_NAME_BAD_NET, "MENUPANE_NAME_BAD_NET" },
        { NGUIMenuPaneName.MemGame, "MemGame" },
        { NGUIMenuPaneName.MountDetailPop, "MountDetailPop" },
        { NGUIMenuPaneName.MountDetailPopMenu, "MountDetailPopMenu" },
        { NGUIMenuPaneName.MysteryOffer, "MysteryOffer" },
        { NGUIMenuPaneName.MysteryOfferDetail, "MysteryOfferDetail" },
        { NGUIMenuPaneName.NGUI_MENU_GENERAL_SKILL, "NGUI_MENU_GENERAL_SKILL" },
        { NGUIMenuPaneName.RewardChestOffer, "RewardChestOffer" },
        { NGUIMenuPaneName.SKILL_INFO_POP_VIEW, "SKILL_INFO_POP_VIEW" },
        { NGUIMenuPaneName.ShadowMithril, "ShadowMithril" },
        { NGUIMenuPaneName.ShopNew, "ShopNew" },
        { NGUIMenuPaneName.SkillInfoPop, "SkillInfoPop" },
        { NGUIMenuPaneName.SymbolClaimRetPane, "SymbolClaimRetPane" },
        { NGUIMenuPaneName.WorldBossMenu, "WorldBossMenu" },
        { NGUIMenuPaneName.WorldMergeInfoMenu, "WorldMergeInfoMenu" },
        { NGUIMenuPaneName.WorldMergeMainMenu, "WorldMergeMainMenu" },
    };
}
