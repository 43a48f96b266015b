/*
 * Holds fixed values for the new-player guide feature, grouped into nested classes by purpose.
 * Most are string keys, such as node, step, condition, action, layout, reward and server-node
 * field names. The rest are integer codes: one guide id and the task type values. Every member is
 * a compile-time const except TaskType.InValid, which is static readonly and is read at run time.
 */
#region

using System;

#endregion

[Serializable]
public class NewFteConstants
    {
        [Serializable]
        public class FteIds
        {
            /// <summary>
            /// Being const, this id is copied into each caller when it is compiled, so changing it
            /// means recompiling every assembly that uses it.
            /// </summary>
            public const int ChangeEquipFteId = 10002;
        }

        [Serializable]
        public class TaskType
        {
            /// <summary>
            /// InValid is static readonly rather than const, so it cannot serve as a switch case
            /// label the way the other codes can. Its value -1 differs from every other code.
            /// </summary>
            public static readonly int InValid = -1;
            /// <summary>
            /// The codes are spaced out (0, 5, 10, 15, 16) rather than consecutive, so code that
            /// relies on one of these values must use the exact number.
            /// </summary>
            public const int PlotLine = 0;
            public const int BranchLine = 5;
            public const int Daily = 10;
            public const int NewGuideOnce = 15;
            public const int NewGuideRepeate = 16;
        }

        [Serializable]
        public class FteNodeKey
        {
            /// <summary>
            /// Each value here equals its constant's name, so a key looked up by this name matches
            /// the same text.
            /// </summary>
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

        [Serializable]
        public class StepNodeKey
        {
            /// <summary>
            /// Some keys here repeat FteNodeKey values such as Id, Name, IsCanSkip and Rewards, but
            /// they are separate constants and can be changed independently.
            /// </summary>
            public const string Id = "Id";
            public const string Name = "Name";
            public const string IsCanSkip = "IsCanSkip";
            /// <summary>
            /// The constant's name is spelled differently from its value "IsNotifyServer". Matching
            /// uses the value, not the name.
            /// </summary>
            public const string IsNofityServer = "IsNotifyServer";
            public const string SkipPhpNames = "SkipPhpNames";
            public const string FakeDatas = "FakeDatas";
            public const string Rewards = "Rewards";
            public const string CompleteConditions = "CompleteConditions";
            public const string GuideAction = "GuideAction";
            public const string HasNextArrow = "HasNextArrow";
            public const string HasPlayButton = "HasPlayButton";
            public const string HasDialog = "HasDialog";
            public const string DialogAvatar = "DialogAvatar";
            public const string DialogContent = "DialogContent";
            public const string DialogLayout = "DialogLayout";
            public const string HasGuideArrow = "HasGuideArrow";
            public const string GuideArrowLayout = "GuideArrowLayout";
            public const string IsTileObject = "IsTileObject";

            /// <summary>
            /// Three keys form one group, with a receiver, a function name and its parameters.
            /// Their values keep the same spelling as their names.
            /// </summary>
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
            /// The value "IsFinish_NoticeServer" does not match the constant's name, so searching
            /// by the name will not find the key.
            /// </summary>
            public const string NoticeServerDoneAtThisStep = "IsFinish_NoticeServer";
        }

        [Serializable]
        public class DoneFunctionType
        {
            public const string HitSlot = "HitSlot";
            public const string BtnHandler = "BtnHandler";
        }

        [Serializable]
        public class TraceObjectType
        {
            /// <summary>
            /// Two string values that name kinds of traced object, one for UI and one for the
            /// scene.
            /// </summary>
            public const string UIObject = "UIObject";
            public const string SceneObject = "SceneObject";
        }

        [Serializable]
        public class ConditionTypeKey
        {
            public const string PrevFteId = "PrevFteId";
            public const string Building = "Building";
            public const string OpenMenu = "OpenMenu";
            public const string TabControlIndex = "TabControlIndex";
            public const string ClickWorldMap = "ClickWorldMap";
            public const string ClickCity = "ClickCity";
        }

        [Serializable]
        public class FteActionOp
        {
            public const string ShowTabFlag = "ShowTabFlag";
            public const string ShowDialog = "ShowDialog";
            public const string GuideButton = "GuideButton";
            public const string GuideDragDrop = "GuideDragDrop";
        }

        [Serializable]
        public class AvatarName
        {
            /// <summary>
            /// The value carries an "Avatar" suffix that the constant's name lacks.
            /// </summary>
            public const string Bard = "BardAvatar";
        }

        [Serializable]
        public class GUILayout
        {
            /// <summary>
            /// Reached as NewFteConstants.GUILayout, so it is a separate type from
            /// UnityEngine.GUILayout. This file does not import UnityEngine.
            /// </summary>
            public const string Top = "Top";
            public const string Bottom = "Bottom";
            public const string Left = "Left";
            public const string Right = "Right";
            public const string Center = "Center";
            public const string TopCenter = "TopCenter";
            public const string BottomCenter = "BottomCenter";

            /// <summary>
            /// The arrow values drop the "Arrow" prefix used in the constant names, for example
            /// ArrowUpwards holds "Upwards".
            /// </summary>
            public const string ArrowUpwards = "Upwards";
            public const string ArrowDownwards = "Downwards";
            public const string ArrowLeftwards = "Leftwards";
            public const string ArrowRightwards = "Rightwards";

            public const string Wrap = "Wrap";
        }

        [Serializable]
        public class RewardsKey
        {
            /// <summary>
            /// Reward keys fall into three groups (Items, Gears, Knights), each a plural key
            /// followed by its singular field keys.
            /// </summary>
            public const string Items = "Items";
            public const string ItemId = "ItemId";
            public const string ItemCount = "ItemCount";

            public const string Gears = "Gears";
            public const string GearId = "GearId";
            public const string GearCount = "GearCount";
            public const string GearStarLevel = "GearStarLevel";
            public const string GearSkillLevel = "GearSkillLevel";
            /// <summary>
            /// There are four numbered gear skill keys, 1 to 4, with nothing beyond GearSkill4.
            /// </summary>
            public const string GearSkill1 = "GearSkill1";
            public const string GearSkill2 = "GearSkill2";
            public const string GearSkill3 = "GearSkill3";
            public const string GearSkill4 = "GearSkill4";

            public const string Knights = "Knights";
            public const string KnightId = "KnightId";
            public const string KnightLevel = "KnightLevel";
        }

        [Serializable]
        public class FteServerNodeKey
        {
            /// <summary>
            /// Three keys, Id, PhpName and Results, make up the fields of a server node.
            /// </summary>
            public const string Id = "Id";
            public const string PhpName = "PhpName";
            public const string Results = "Results";
        }
    }
