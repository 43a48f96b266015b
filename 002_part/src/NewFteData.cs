/*
 * Holds one Fte's definition: its id, type, texts, open and complete condition sets, fake items,
 * rewards, and a step list loaded from a separate JSON text asset. ParseJson fills the fields from
 * a HashObject, then loads the step file and sorts the steps by id. The IsReachConditions
 * overloads let a trigger source (menu, NGUI pane, toolbar, building, city, world tile, previous
 * id) ask whether the open conditions contain its kind of condition. If they do, the overload
 * answers whether every open condition currently holds, via IsCanOpened. TaskDataTables is the
 * container that JsonFx fills from a "datas" array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Boo.Lang.Runtime;
using JsonFx.Json;
using UnityEngine;
using fortress;
using fortress.Views.Common;
using UnityScript.Lang;

[Serializable]
public class TaskDataTables
{
    /// <summary>
    /// JsonFx maps the JSON key "datas" onto this list.
    /// </summary>
    [JsonNameAttribute("datas")]
    public List<NewFteData> tables;

    public TaskDataTables()
    {
    }
};

[Serializable]
public class NewFteData
{
    public int id;
    public string type;
    public string name;
    public string updateMenu;
    public string description;
    public bool isCanSkip; //该引导是否可以跳过，为一些特殊的引导服务
    public NewFteConditions openConditions;
    public NewFteConditions completeConditions;
    public NewFteRewards fakeItems;
    public NewFteRewards rewards;
    public string stepsFileName;

    /// <summary>
    /// Filled only by LoadStepDatasFromJson and exposed, as the same list object, through
    /// StepDatas.
    /// </summary>
    private List<NewFteStepData> stepDatas;

    public NewFteData()
    {
        InitVariables();
    }

    public NewFteData(HashObject jsonData)
    {
        InitVariables();
        ParseJson(jsonData);
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder(1024);
        sb.Append("NewFteData:\n");
        sb.AppendFormat("id:{0}\n", id);
        sb.AppendFormat("name:{0}\n", name);
        sb.AppendFormat("type:{0}\n", type);
        sb.AppendFormat("description:{0}\n", description);
        return sb.ToString();
    }

    public static NewFteData BuildFromJson(String jsonString)
    {
        // A failed parse yields null instead of an object.
        HashObject jsonData = JSONParse.defaultInst().Parse(jsonString);
        return !RuntimeServices.EqualityOperator(null, jsonData)
            ? BuildFromJson(jsonData)
            : null;
    }

    public static NewFteData BuildFromJson(HashObject jsonData)
    {
        return new NewFteData();
    }


    private void InitVariables()
    {
        // An id of -1 marks an entry whose JSON has not been parsed. openConditions stays null
        // until ParseJson runs, and every condition query below dereferences it.
        id = -1;
        type = String.Empty;
        name = String.Empty;
        description = String.Empty;
        openConditions = null;
        completeConditions = null;
        fakeItems = null;
        rewards = null;
        stepDatas = new List<NewFteStepData>();
    }

    private void ParseJson(HashObject jsonData)
    {
        id = Global.INT32(jsonData["Id"]);
        type = Global.GetString(jsonData["Type"]);
        name = Global.GetString(jsonData["Name"]);
        description = Global.GetString(jsonData["Description"]);
        isCanSkip = _Global.GetBoolean(jsonData["IsCanSkip"]);

        string strConditions = Global.GetString(jsonData["OpenConditions"]);
        HashObject childData = jsonData["OpenConditions"];
        // The OpenConditions child object becomes the set that IsCanOpened evaluates.
        openConditions = NewFteConditions.BuildFromJson(childData);

        strConditions = Global.GetString(jsonData["CompleteConditions"]);
        childData = jsonData["CompleteConditions"];
        completeConditions = NewFteConditions.BuildFromJson(childData);

        childData = jsonData["FakeDatas"];
        fakeItems = NewFteRewards.BuildFromJson(childData);

        childData = jsonData["Rewards"];
        rewards = NewFteRewards.BuildFromJson(childData);

        stepsFileName = Global.GetString(jsonData["StepsFileName"]);
        // Steps live in a separate text asset under "Data/Ftes/"; if it cannot be loaded,
        // stepDatas stays empty.
        TextAsset textAsset = TextureMgr.instance().LoadText(stepsFileName, "Data/Ftes/");
        updateMenu = Global.GetString(jsonData["UpdateMenu"]);
        Global.Log("Fte step fileName: " + stepsFileName);
        if (null != textAsset)
        {
            HashObject hashObj = JSONParse.defaultInst().Parse(textAsset.text);
            // Each entry under the steps file's "Datas" object becomes one NewFteStepData.
            LoadStepDatasFromJson(hashObj["Datas"]);
        }
    }

    private void LoadStepDatasFromJson(HashObject jsonData)
    {
        // Hashtable enumeration order is not defined, which is why the list is sorted afterwards.
        foreach (DictionaryEntry ent in jsonData.Table)
        {
            NewFteStepData newStepData = new NewFteStepData(ent.Value as HashObject);
            stepDatas.Add(newStepData);
        }

        //sort for id
        stepDatas.Sort(delegate(NewFteStepData a, NewFteStepData b)
        {
            // Ascending by id; e.g. step ids 5, 2, 9 end up as 2, 5, 9.
            return a.id - b.id;
        });
    }


    public virtual void MergeFromServer(HashObject seed)
    {
    }

    public virtual List<NewFteStepData> StepDatas
    {
        get
        {
            // Callers receive the internal list itself, so any change they make alters this
            // entry's steps.
            return stepDatas;
        }
    }

    public virtual bool IsCompleted
    {
        get
        {
            return true;
        }
    }

    public virtual bool HasConditionType(Type type)
    {
        bool bObj = false;
        // Compares each open condition's GetType() result with type and stops at the first match.
        for (int i = 0; i < openConditions.AndConditions.Count; i++)
        {
            if (RuntimeServices.EqualityOperator(openConditions.AndConditions[i].GetType(), type))
            {
                bObj = true;
                break;
            }
        }
        return bObj;
    }

    public virtual bool IsReachConditions(HashObject tileData)
    {
        NewFteConditionMenu menuCond = null;
        for (int i = 0; i < openConditions.AndConditions.Count; i++)
        {
            // True only when a click-world-map condition is present and all open conditions are
            // reached.
            if ((openConditions.AndConditions[i]) is NewFteConditionClickWorldMap)
            {
                return IsCanOpened();
            }
        }
        return false;
    }

    public virtual bool IsReachConditions(int buildingId, int buildingLevel)
    {
        NewFteConditionBuilding menuCond = null;
        for (int i = 0; i < openConditions.AndConditions.Count; i++)
        {
            // Requires a building condition with exactly this id and level, not a level at or
            // above it. For example, a condition level of 5 and an argument of 6 gives false.
            if (openConditions.AndConditions[i] is NewFteConditionBuilding)
            {
                menuCond = openConditions.AndConditions[i] as NewFteConditionBuilding;
                if (menuCond.buildingId == buildingId && menuCond.buildingLevel == buildingLevel)
                {
                    return IsCanOpened();
                }
            }
        }
        return false;
    }

    public virtual bool IsReachConditions(Menu menu)
    {
        NewFteConditionMenu menuCond = null;
        for (int i = 0; i < openConditions.AndConditions.Count; i++)
        {
            // Only the presence of a menu condition is checked here; the menu argument itself is
            // not compared.
            if (openConditions.AndConditions[i] is NewFteConditionMenu)
            {
                return IsCanOpened();
            }
        }
        return false;
    }

    public virtual bool IsReachConditions(NGUIMenuPane menu)
    {
        NewFteConditionMenu menuCond = null;
        for (int i = 0; i < openConditions.AndConditions.Count; i++)
        {
            if (openConditions.AndConditions[i] is NewFteConditionNGUIMenu)
            {
                return IsCanOpened();
            }
        }
        return false;
    }

    public virtual bool IsEqualCondition(Menu menu)
    {
        NewFteConditionMenu menuCond = null;
        for (int i = 0; i < openConditions.AndConditions.Count; i++)
        {
            if (openConditions.AndConditions[i] is NewFteConditionMenu)
            {
                menuCond = openConditions.AndConditions[i] as NewFteConditionMenu;
                // Matches when any menu condition names this menu, regardless of whether other
                // conditions hold.
                if (menuCond.menuName.Equals(menu.menuName))
                    return true;
            }
        }
        return false;
    }

    public virtual bool IsEqualCondition(NGUIMenuPane menu)
    {
        NewFteConditionMenu menuCond = null;
        for (int i = 0; i < openConditions.AndConditions.Count; i++)
        {
            if (openConditions.AndConditions[i] is NewFteConditionMenu)
            {
                menuCond = openConditions.AndConditions[i] as NewFteConditionMenu;
                if (menuCond.menuName.Equals(menu.MenuName))
                    return true;
            }
        }
        return false;
    }

    public virtual bool IsReachConditions(ToolBar toolbar)
    {
        for (int i = 0; i < openConditions.AndConditions.Count; i++)
        {
            if (openConditions.AndConditions[i] is NewFteConditionTabIndex)
            {
                return IsCanOpened();
            }
        }
        return false;
    }

    public virtual bool IsReachConditions(int prevFteId)
    {
        for (int i = 0; i < openConditions.AndConditions.Count; i++)
        {
            if (openConditions.AndConditions[i] is NewFteConditionPrevFteId)
            {
                return IsCanOpened();
            }
        }
        return false;
    }

    public virtual bool IsReachConditions(City cityInfo)
    {
        NewFteConditionClickCity cityCond = null;
        for (int i = 0; i < openConditions.AndConditions.Count; i++)
        {
            if (openConditions.AndConditions[i] is NewFteConditionClickCity)
            {
                cityCond = openConditions.AndConditions[i] as NewFteConditionClickCity;
                // Matches by citySequence alone before evaluating all open conditions.
                if (cityCond.cityInfo.citySequence == cityInfo.citySequence)
                    return IsCanOpened();
            }
        }
        return false;
    }

    public virtual bool IsCanOpened()
    {
        bool bRet = true;
        // Uses &= without short-circuiting, so every condition's IsReached runs even after one
        // fails. An empty condition list yields true.
        for (int i = 0; i < openConditions.AndConditions.Count; i++)
        {
            NewFteCondition fteCond = openConditions.AndConditions[i];
            bRet &= fteCond.IsReached();
        }
        return bRet;
    }
};
