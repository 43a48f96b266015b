/*
 * Shared constants for the guide system: key names read from guide and step data, condition and
 * action tags, layout and arrow direction names, reward keys, and the separator for dotted object
 * paths. The widget classes use these values as switch case labels, so they must stay compile-time
 * constants.
 */
using System;

public class NewFteConstants
{
    /// <summary>
    /// Splits a traced object path such as "Menu.Panel.Button": the first segment names an NGUI
    /// menu and the rest name nested children under it, as NewFteDragIndicatorNGUI reads it.
    /// </summary>
    public const char TraceObjPath_Separator = '.';

    public class FteIds
    {
        public const int ChangeEquipFteId = 10002;
    }

    /// <summary>
    /// Integer task categories; the values are not consecutive, so code must compare against these
    /// constants rather than assume a range.
    /// </summary>
    public class TaskType
    {
        public const int InValid = -1;
        public const int PlotLine = 0;
        public const int BranchLine = 5;
        public const int Daily = 10;
        public const int NewGuideOnce = 15;
        public const int NewGuideRepeate = 16;
    }

    /// <summary>
    /// Key names for fields of a guide entry; the string value is what is looked up in the data, so
    /// changing a value breaks existing data while renaming the identifier does not.
    /// </summary>
    public class FteNodeKey
    {
        public const string Id = "Id";
        public const string Type = "Type";
        public const string Name = "Name";
        public const string Description = "Description";
        public const string IsCanSkip = "IsCanSkip";
        public const string OpenConditions = "OpenConditions";
        public const string CompleteConditions = "CompleteConditions";
        public const string FakeDatas = "FakeDatas";
        public const string Rewards = "Rewards";
        public const string StepsFileName = "StepsFileName";
        public const string UpdateMenu = "UpdateMenu";
    }

    public class StepNodeKey
    {
        public const string Id = "Id";
        public const string Name = "Name";
        public const string IsCanSkip = "IsCanSkip";
        /// <summary>
        /// The identifier and its value are spelled differently; the value "IsNotifyServer" is the
        /// key that is matched.
        /// </summary>
        public const string IsNofityServer = "IsNotifyServer";
        public const string SkipPhpNames = "SkipPhpNames";
        public const string FakeDatas = "FakeDatas";
        public const string Rewards = "Rewards";
        public const string CompleteConditions = "CompleteConditions";
        public const string GuideAction = "GuideAction";
        public const string IsNGUIFte = "IsNGUIFte";
        public const string IsNGUITab = "IsNGUITab";
        public const string HasNextArrow = "HasNextArrow";
        public const string HasPlayButton = "HasPlayButton";
        public const string HasDialog = "HasDialog";
        public const string DialogAvatar = "DialogAvatar";
        public const string DialogContent = "DialogContent";
        public const string DialogLayout = "DialogLayout";
        public const string HasGuideArrow = "HasGuideArrow";
        public const string GuideArrowLayout = "GuideArrowLayout";
        public const string IsTileObject = "IsTileObject";
        public const string StepDoneReciver = "StepDoneReciver";
        public const string StepDoneFunctionName = "StepDoneFunctionName";
        public const string StepDoneFunctionParams = "StepDoneFunctionParams";
        public const string HasHighlightBorder = "HasHighlightBorder";
        public const string HighlightLayout = "HighlightLayout";
        public const string TraceUIObject = "TraceUIObject";
        public const string HasDragIndicator = "HasDragIndicator";
        public const string IndicatorText = "IndicatorText";
        public const string TraceDragDroppedTargetObj = "TraceDragDroppedTargetObj";
        public const string TraceTargetType = "TraceTargetType";
        public const string TraceSourceType = "TraceSourceType";
        public const string WaitTime = "WaitTime";
        /// <summary>
        /// Identifier and key differ here too; data must use the key "IsFinish_NoticeServer".
        /// </summary>
        public const string NoticeServerDoneAtThisStep = "IsFinish_NoticeServer";
    }

    /// <summary>
    /// Values a step's done-function type may take.
    /// </summary>
    public class DoneFunctionType
    {
        public const string HitSlot = "HitSlot";
        public const string BtnHandler = "BtnHandler";
    }

    /// <summary>
    /// Distinguishes a traced NGUI object from a traced scene object.
    /// </summary>
    public class TraceObjectType
    {
        public const string UIObject = "UIObject";
        public const string SceneObject = "SceneObject";
    }

    /// <summary>
    /// Condition kind names.
    /// </summary>
    public class ConditionTypeKey
    {
        public const string PrevFteId = "PrevFteId";
        public const string Building = "Building";
        public const string OpenMenu = "OpenMenu";
        public const string OpenNGUIMenu = "OpenNGUIMenu";
        public const string TabControlIndex = "TabControlIndex";
        public const string ClickWorldMap = "ClickWorldMap";
        public const string ClickCity = "ClickCity";
    }

    public class FteActionOp
    {
        public const string ShowTabFlag = "ShowTabFlag";
        public const string ShowDialog = "ShowDialog";
        public const string GuideButton = "GuideButton";
        public const string GuideDragDrop = "GuideDragDrop";
    }

    public class AvatarName
    {
        public const string Bard = "BardAvatar";//抒情诗人
        
    }

    public class FteName
    {
        public const string LakeTown = "LakeTown City1"; //临水镇
    }

    /// <summary>
    /// Dialog and arrow layout names. The four arrow values are the case labels in
    /// NewFteGuideArrowNGUI, where they give the direction the arrow points, not the side it sits
    /// on: an Upwards arrow is placed below its target.
    /// </summary>
    public class GUILayout
    {
        public const string Top = "Top";
        public const string Bottom = "Bottom";
        public const string Left = "Left";
        public const string Right = "Right";
        public const string Center = "Center";
        public const string TopCenter = "TopCenter";
        public const string BottomCenter = "BottomCenter";

        public const string ArrowUpwards = "Upwards";
        public const string ArrowDownwards = "Downwards";
        public const string ArrowLeftwards = "Leftwards";
        public const string ArrowRightwards = "Rightwards";

        public const string Wrap = "Wrap";
    }
    
    /// <summary>
    /// Key names for reward entries, grouped by kind: items by id and count, gears with count, star
    /// level, skill level and four skill slots, and knights by id and level.
    /// </summary>
    public class RewardsKey
    {
        public const string Items = "Items";
        public const string ItemId = "ItemId";
        public const string ItemCount = "ItemCount";

        public const string Gears = "Gears";
        public const string GearId = "GearId";
        public const string GearCount = "GearCount";
        public const string GearStarLevel = "GearStarLevel";
        public const string GearSkillLevel = "GearSkillLevel";
        public const string GearSkill1 = "GearSkill1";
        public const string GearSkill2 = "GearSkill2";
        public const string GearSkill3 = "GearSkill3";
        public const string GearSkill4 = "GearSkill4";

        public const string Knights = "Knights";
        public const string KnightId = "KnightId";
        public const string KnightLevel = "KnightLevel";
    }

    /// <summary>
    /// Key names for server result entries.
    /// </summary>
    public class FteServerNodeKey
    {
        public const string Id = "Id";
        public const string PhpName = "PhpName";
        public const string Results = "Results";
    }

}
