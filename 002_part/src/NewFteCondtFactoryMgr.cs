/*
 * Maps condition-type keys to factories that build NewFteCondition objects from JSON entries. A
 * lazily created singleton registers seven factories in Init. It also registers a restart callback
 * with GameMain that frees the map and drops the instance, so the next Instance() call rebuilds
 * everything. CreateCondition matches an entry key against the registered keys by substring and
 * delegates to the matching factory. That factory constructs the condition from the entry's value
 * and then calls ParseJson on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using fortress;
using UnityScript.Lang;

[Serializable]
public class NewFteCondtFactoryMgr
{
    [NonSerialized]
    private static NewFteCondtFactoryMgr instance;

    protected Dictionary<string, IConditionBaseFactory> conditionFactoryMap;

    private NewFteCondtFactoryMgr()
    {
    }

    public static NewFteCondtFactoryMgr Instance()
    {
        // The first call builds, initializes and hooks the restart callback; later calls return
        // the same instance until a restart clears it.
        if (RuntimeServices.EqualityOperator(null, instance))
        {
            instance = new NewFteCondtFactoryMgr();
            instance.Init();

            GameMain.instance().resgisterRestartFunc(new CallableAction(delegate()
            {
                // Free runs before the reference is dropped so the old factory map is emptied too.
                instance.Free();
                instance = null;
            }));
        }

        return instance;
    }
    
    public virtual void Init()
    {
        RegisterAllFactories();
    }

    public virtual void Free()
    {
        UnregisterAllFactories();
    }

    protected virtual void RegisterAllFactories()
    {
        // Keys are matched by substring in CreateCondition, so JSON keys such as "Building2" or
        // "PrevFteId_a" still resolve. This lets one JSON object hold several conditions of the
        // same kind under distinct keys.
        RegisterFactory("PrevFteId", new ConditionPrevFteIdFactory());
        RegisterFactory("Building", new ConditionBuildingFactory());
        RegisterFactory("OpenMenu", new ConditionOpenMenuFactory());
        RegisterFactory("OpenNGUIMenu", new ConditionOpenNGUIMenuFactory());
        RegisterFactory("TabControlIndex", new ConditionTabIndexFactory());
        RegisterFactory("ClickWorldMap", new ConditionClickWorldFactory());
        RegisterFactory("ClickCity", new ConditionClickCityFactory());
    }

    protected virtual void UnregisterAllFactories()
    {
        conditionFactoryMap.Clear();
    }

    protected virtual void RegisterFactory(String type, IConditionBaseFactory factory)
    {
        // The map is created on first registration rather than in the constructor.
        if (RuntimeServices.EqualityOperator(null, conditionFactoryMap))
            conditionFactoryMap = new Dictionary<string, IConditionBaseFactory>();

        // A repeated type key is ignored, so the first registered factory wins.
        if (conditionFactoryMap.ContainsKey(type))
            return;

        conditionFactoryMap[type] = factory;
    }

    public virtual NewFteCondition CreateCondition(DictionaryEntry jsonEnt)
    {
        string key = Global.GetString(jsonEnt.Key);
        // Returns the first registered key found inside the entry key, in dictionary enumeration
        // order; if none matches, the result is null.
        foreach (KeyValuePair<string, IConditionBaseFactory> keyVp in conditionFactoryMap)
        {
            if (key.Contains(keyVp.Key))
            {
                IConditionBaseFactory factory = keyVp.Value;
                // The value is cast with as, so a value that is not a HashObject reaches the
                // factory as null.
                return factory.CreateCondition(jsonEnt.Value as HashObject);
            }
        }

        return null;
    }
};

[Serializable]
public class ConditionPrevFteIdFactory : IConditionBaseFactory
{
    public ConditionPrevFteIdFactory()
    {
    }

    public virtual NewFteCondition CreateCondition(HashObject data)
    {
        // The subclass constructor reads its own fields first, then the base ParseJson runs on the
        // same data. Every factory below follows this order.
        NewFteCondition fteCondition = new NewFteConditionPrevFteId(data);
        fteCondition.ParseJson(data);
        return fteCondition;
    }
};

[Serializable]
public class ConditionBuildingFactory : IConditionBaseFactory
{
    public ConditionBuildingFactory()
    {
    }

    public virtual NewFteCondition CreateCondition(HashObject data)
    {
        NewFteCondition fteCondition = new NewFteConditionBuilding(data);
        fteCondition.ParseJson(data);
        return fteCondition;
    }
};


[Serializable]
public class ConditionOpenMenuFactory : IConditionBaseFactory
{
    public ConditionOpenMenuFactory()
    {
    }

    public virtual NewFteCondition CreateCondition(HashObject data)
    {
        NewFteCondition fteCondition = new NewFteConditionMenu(data);
        fteCondition.ParseJson(data);
        return fteCondition;
    }
};

[Serializable]
public class ConditionOpenNGUIMenuFactory : IConditionBaseFactory
{
    public ConditionOpenNGUIMenuFactory()
    {
    }

    public virtual NewFteCondition CreateCondition(HashObject data)
    {
        NewFteCondition fteCondition = new NewFteConditionNGUIMenu(data);
        fteCondition.ParseJson(data);
        return fteCondition;
    }
};

[Serializable]
public class ConditionClickWorldFactory : IConditionBaseFactory
{
    public ConditionClickWorldFactory()
    {
    }

    public virtual NewFteCondition CreateCondition(HashObject data)
    {
        NewFteCondition fteCondition = new NewFteConditionClickWorldMap(data);
        fteCondition.ParseJson(data);
        return fteCondition;
    }
};

[Serializable]
public class ConditionTabIndexFactory : IConditionBaseFactory
{
    public ConditionTabIndexFactory()
    {
    }

    public virtual NewFteCondition CreateCondition(HashObject data)
    {
        NewFteCondition fteCondition = new NewFteConditionTabIndex(data);
        fteCondition.ParseJson(data);
        return fteCondition;
    }
};

[Serializable]
public class ConditionClickCityFactory : IConditionBaseFactory
{
    public ConditionClickCityFactory()
    {
    }

    public virtual NewFteCondition CreateCondition(HashObject data)
    {
        NewFteCondition fteCondition = new NewFteConditionClickCity(data);
        fteCondition.ParseJson(data);
        return fteCondition;
    }
};
