/*
 * Holds the fixed values of the FTE flow in nested classes: numeric step ids, action strings,
 * numeric data ids, module numbers, element type names and a step type name. Step ids are numbered
 * by module: a step value divided by 100 gives the matching Module number, and the steps inside a
 * module count up from its base, as BUILD_HOUSE_BEGIN 301 runs to BUILD_HOUSE_WAIT 305. Step and
 * Module members are compile-time constants, while the members of the string classes and Data are
 * static fields that can be reassigned at run time.
 */
using UnityEngine;
using System;

[Serializable]
public class FTEConstant{
    /// <summary>
    /// Several names here share a value, and a C# switch cannot list two equal constants as
    /// separate cases.
    /// </summary>
    [Serializable]
    public class Step
    {
        /// <summary>
        /// Both are 201, the same as MAP_1, so the flow begins at the map module and the background
        /// steps 101 and 102 sort below the first step.
        /// </summary>
        [NonSerialized]
        public const int FTE_FIRST_STEP = 201;
        [NonSerialized]
        public const int FTE_SKIPFROM_STEP = 201;
        /// <summary>
        /// Equals COMPLETE_STEP, 9999, which is above every module step, so a skip to it lands past
        /// all modules.
        /// </summary>
        [NonSerialized]
        public const int FTE_SKIP2_STEP = 9999;


        //1.Background module
        [NonSerialized]
        public const int BACKGROUND_1 = 101;
        [NonSerialized]
        public const int BACKGROUND_2 = 102;
        //2.Map module
        [NonSerialized]
        public const int MAP_1 = 201;
        /// <summary>
        /// The map steps 201 to 205 are literals, unlike later modules whose steps are derived as
        /// base plus offset.
        /// </summary>
        [NonSerialized]
        public const int MAP_2 = 202;
        [NonSerialized]
        public const int MAP_3 = 203;
        [NonSerialized]
        public const int MAP_4 = 204;
        [NonSerialized]
        public const int MAP_5 = 205;

        //3.build house
        [NonSerialized]
        public const int BUILD_HOUSE_BEGIN = 301;
        /// <summary>
        /// Derived from the base, so moving BUILD_HOUSE_BEGIN moves all four followers with it;
        /// here 301 + 1 = 302.
        /// </summary>
        [NonSerialized]
        public const int BUILD_HOUSE_CLICK_SLOT = BUILD_HOUSE_BEGIN + 1;
        [NonSerialized]
        public const int BUILD_HOUSE_CLICK_NEXT = BUILD_HOUSE_BEGIN + 2;
        [NonSerialized]
        public const int BUILD_HOUSE_CLICK_BUILD = BUILD_HOUSE_BEGIN + 3;
        [NonSerialized]
        public const int BUILD_HOUSE_WAIT = BUILD_HOUSE_BEGIN + 4;

        /// <summary>
        /// 401 is also TASK_1_CLICK_QUESTS, so finishing the house module and the first step of
        /// task 1 share one id.
        /// </summary>
        [NonSerialized]
        public const int BUILD_HOUSE_COMPLETE = 401;

        //4.task_1
        [NonSerialized]
        public const int TASK_1_CLICK_QUESTS = 401;
        /// <summary>
        /// Task 1 steps run from 401 to 405.
        /// </summary>
        [NonSerialized]
        public const int TASK_1_CLICK_NEXT = TASK_1_CLICK_QUESTS + 1;
        [NonSerialized]
        public const int TASK_1_CLICK_REWARD = TASK_1_CLICK_QUESTS + 2;
        [NonSerialized]
        public const int TASK_1_CLICK_DETAIL = TASK_1_CLICK_QUESTS + 3;
        [NonSerialized]
        public const int TASK_1_CLICK_HOME = TASK_1_CLICK_QUESTS + 4;

        //5.View change
        [NonSerialized]
        public const int VIEW_CHANGE = 501;

        //6.up build
        [NonSerialized]
        public const int UP_BUILD_CLICK_FARM = 601;
        [NonSerialized]
        public const int UP_BUILD_CLICK_UPGRADE = UP_BUILD_CLICK_FARM + 1;
        [NonSerialized]
        public const int UP_BUILD_WAIT = UP_BUILD_CLICK_FARM + 2;
        /// <summary>
        /// 701 is also TASK_2_CLICK_QUEST, so upgrade completion shares an id with task 2's first
        /// step; the upgrade steps themselves run 601 to 603.
        /// </summary>
        [NonSerialized]
        public const int UP_BUILD_COMPLETE = 701;

        //7.Task 2
        [NonSerialized]
        public const int TASK_2_CLICK_QUEST = 701;
        [NonSerialized]
        public const int TASK_2_CLICK_NEXT = TASK_2_CLICK_QUEST + 1;
        [NonSerialized]
        public const int TASK_2_CLICK_REWARD = TASK_2_CLICK_QUEST + 2;
        [NonSerialized]
        public const int TASK_2_CLICK_HOME = TASK_2_CLICK_QUEST + 3;
        /// <summary>
        /// 701 + 4 = 705, the last step of module 7.
        /// </summary>
        [NonSerialized]
        public const int TASK_2_CLICK_SWITCH = TASK_2_CLICK_QUEST + 4;

        //8.build academy
        [NonSerialized]
        public const int BUILD_ACADEMY_CLICK_SLOT = 801;
        [NonSerialized]
        public const int BUILD_ACADEMY_CLICK_NEXT =
            BUILD_ACADEMY_CLICK_SLOT + 1;
        [NonSerialized]
        public const int BUILD_ACADEMY_CLICK_BUILD =
            BUILD_ACADEMY_CLICK_SLOT + 2;
        [NonSerialized]
        public const int BUILD_ACADEMY_CLICK_WAIT =
            BUILD_ACADEMY_CLICK_SLOT + 3;
        /// <summary>
        /// 801 + 4 = 805 stays inside module 8's range, unlike the house and upgrade completions,
        /// which reuse the next module's first id.
        /// </summary>
        [NonSerialized]
        public const int BUILD_ACADEMY_COMPLETE =
            BUILD_ACADEMY_CLICK_SLOT + 4;

        //9.upgrade Technologies
        [NonSerialized]
        public const int UP_TECH_CLICK_ACADEMY = 901;
        [NonSerialized]
        public const int UP_TECH_CLICK_TAB = UP_TECH_CLICK_ACADEMY + 1;
        [NonSerialized]
        public const int UP_TECH_CLICK_NEXT = UP_TECH_CLICK_ACADEMY + 2;
        [NonSerialized]
        public const int UP_TECH_CLICK_RESEARCH =
            UP_TECH_CLICK_ACADEMY + 3;
        /// <summary>
        /// 901 + 4 = 905, the last research step.
        /// </summary>
        [NonSerialized]
        public const int UP_TECH_WAIT = UP_TECH_CLICK_ACADEMY + 4;

        //10.speed up
        [NonSerialized]
        public const int SPEED_UP_OPEN = 1001;
        [NonSerialized]
        public const int SPEED_UP_CLICK_INSTANT = SPEED_UP_OPEN + 1;
        /// <summary>
        /// 1001 + 2 = 1003.
        /// </summary>
        [NonSerialized]
        public const int SPEED_UP_COMPLETE = SPEED_UP_OPEN + 2;

        /// <summary>
        /// 1099 divided by 100 still gives module 10, and it sorts just below LEVEL_UP_CLAIM at
        /// 1101.
        /// </summary>
        [NonSerialized]
        public const int SPEED_UP_2_OPEN_LEVELUP = 1099;

        //11.level up
        [NonSerialized]
        public const int LEVEL_UP_CLAIM = 1101;
        [NonSerialized]
        public const int LEVEL_UP_OK = 1102;

        //12.Items
        [NonSerialized]
        public const int ITEMS_CLICK_ITEMS = 1201;
        [NonSerialized]
        public const int ITEMS_CLICK_TAB_1 = ITEMS_CLICK_ITEMS + 1;
        [NonSerialized]
        public const int ITEMS_CLICK_TAB_2 = ITEMS_CLICK_ITEMS + 2;
        /// <summary>
        /// 1201 + 3 = 1204, the last item step.
        /// </summary>
        [NonSerialized]
        public const int ITEMS_CLICK_USE = ITEMS_CLICK_ITEMS + 3;

        //13.end end
        [NonSerialized]
        public const int END_NPC_1 = 1301;
        [NonSerialized]
        public const int END_NPC_2 = 1302;
        [NonSerialized]
        public const int END_NPC_3 = 1303;

        /// <summary>
        /// The same value as FTE_SKIP2_STEP, so the completed state and the skip target cannot be
        /// told apart by value.
        /// </summary>
        [NonSerialized]
        public const int COMPLETE_STEP = 9999;

    }
    /// <summary>
    /// Fixed action strings; Show_GlobalMask is the only value written in camel case rather than
    /// lower case with underscores.
    /// </summary>
    [Serializable]
    public class Action
    {
        [NonSerialized]
        public static string Next = "next";
        [NonSerialized]
        public static string ShowNext = "shownext";
        [NonSerialized]
        public static string FadeIn_End = "fade_in_end";
        [NonSerialized]
        public static string FadeOut_End = "fade_out_end";
        [NonSerialized]
        public static string Show_GlobalMask = "showGlobalMask";
        [NonSerialized]
        public static string SkipToEnd = "skip_to_end";
    }
    [Serializable]
    public class Data
    {
        /// <summary>
        /// Plain static ints, not constants, so code that reads them sees any value assigned at run
        /// time.
        /// </summary>
        [NonSerialized]
        public static int Slot_Farm = 100;
        [NonSerialized]
        public static int Slot_House = 10;
        [NonSerialized]
        public static int Slot_Academy = 2;

        /// <summary>
        /// Quest_Detail_Id1 and Quest_Comoplete_Id2 below both hold 6010.
        /// </summary>
        [NonSerialized]
        public static int Quest_Comoplete_Id1 = 1051;
        [NonSerialized]
        public static int Quest_Detail_Id1 = 6010;
        [NonSerialized]
        public static int Quest_LeveUPId = 11002;
        [NonSerialized]
        public static int Quest_Comoplete_Id2 = 6010;
        [NonSerialized]
        public static int Quest_BuildAcademy_Id = 1111;
        [NonSerialized]
        public static int Quest_UseChestId = 999020;
        [NonSerialized]
        public static int Quest_ResearchId = 2011;

        /// <summary>
        /// Research_Time is a long while Build_Time is an int, so arithmetic that mixes them is
        /// done in long.
        /// </summary>
        [NonSerialized]
        public static long Research_Time = 30;
        [NonSerialized]
        public static int Build_Time = 5;
        [NonSerialized]
        public static int SpeedUp_ItemId = 7;
        [NonSerialized]
        public static int Used_ItemId = 10020;

    }
    /// <summary>
    /// Each module number equals its steps' value divided by 100, for example UP_TECH 9 with steps
    /// 901 to 905 and END 13 with steps 1301 to 1303.
    /// </summary>
    [Serializable]
    public class Module
    {
        [NonSerialized]
        public const int BACKGROUND = 1;
        [NonSerialized]
        public const int MAP = 2;
        [NonSerialized]
        public const int BUILD_HOUSE = 3;
        [NonSerialized]
        public const int TASK_1 = 4;
        [NonSerialized]
        public const int VIEW_CHANGE = 5;
        [NonSerialized]
        public const int UP_BUILD = 6;
        [NonSerialized]
        public const int TASK_2 = 7;
        [NonSerialized]
        public const int BUILD_ACADEMY = 8;
        [NonSerialized]
        public const int UP_TECH = 9;
        [NonSerialized]
        public const int SPEED_UP = 10;
        [NonSerialized]
        public const int LEVEL_UP = 11;
        [NonSerialized]
        public const int ITEMS = 12;
        [NonSerialized]
        public const int END = 13;
    }
    [Serializable]
    public class ElementType
    {
        /// <summary>
        /// ET_Text and ET_Label both hold "label", so an element tagged with either compares equal
        /// to both.
        /// </summary>
        [NonSerialized]
        public static string ET_Text = "label";
        [NonSerialized]
        public static string ET_TypingText = "typingtext";
        [NonSerialized]
        public static string ET_FloatText = "floattext";
        [NonSerialized]
        public static string ET_Button = "button";
        [NonSerialized]
        public static string ET_Label = "label";
        [NonSerialized]
        public static string ET_Texture = "texture";
        [NonSerialized]
        public static string ET_NpcView = "npcview";
        [NonSerialized]
        public static string ET_Hand = "hand";
        [NonSerialized]
        public static string ET_Light = "light";
        [NonSerialized]
        public static string ET_BlueNext = "bluenext";
        [NonSerialized]
        public static string ET_END = "end";
        [NonSerialized]
        public static string ET_SKIP = "skip";
        [NonSerialized]
        public static string ET_StoreText = "storetext";
        [NonSerialized]
        public static string ET_EffectTexture = "effecttexture";
    }
    [Serializable]
    public class StepType
    {
        /// <summary>
        /// The only step type defined here.
        /// </summary>
        [NonSerialized]
        public static string ST_StoryCard = "storycard";
    }
}
