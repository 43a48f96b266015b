/*
 * Lazily built singleton that loads and holds the gear system unlock table, stored per world.
 * GetConditions looks up one entry of the loaded table by type.
 */
using System;
using System.IO;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;


public class GearSysUnlockGDS : fortress.GDS {
	
	[NonSerialized]
	private static GearSysUnlockGDS singleton;
	
	private GearSysUnlockGDS() {}

	private class ResetSingletonCallable : ICallable {
		public object Call(object[] args) {
			GearSysUnlockGDS.singleton = null;
			return null;
		}
	}

	public static GearSysUnlockGDS instance(){
		if(GearSysUnlockGDS.singleton == null){
			// Registering the reset callback with GameMain makes a game restart drop this
			// instance, so the next instance() call builds and initialises a fresh one.
			GameMain.instance().resgisterRestartFunc(new ResetSingletonCallable());
			GearSysUnlockGDS.singleton = new GearSysUnlockGDS();
			if(GearSysUnlockGDS.singleton != null) GearSysUnlockGDS.singleton.Init();
		}
		return GearSysUnlockGDS.singleton;
	}

	public static void free(){
		GearSysUnlockGDS.singleton = null;
	}
	
	public override string GetFullFileName()
	{
		// For example, world id 3 gives "gearSysUnlock_3".
		return GetFileName() + "_" +	Datas.instance().worldid();
	}
	
	public override string GetFileName()
	{
		return "gearSysUnlock";
	}
	
	public override bool IsGDSFileExist()
	{
		string filename = getFullFilePath();
		return File.Exists(filename);
	}
	
	public virtual void LoadGearDataFromLocal()
	{
		loadDataFromLocal(GetFileName());
	}
	
	//从文件中加载出来的数据，保存到这类　如果是load2RAM为true的时候，还保存数据到RAM中
	public virtual void SetGearData(byte[] bytes, bool load2RAM, bool bReload)
	{
		setData(bytes, GetFileName(), load2RAM, bReload);
	}
	
	public virtual HashObject GetConditions(string type)
	{
		// The as cast yields null when the entry is not a HashObject.
		return m_Data[type] as HashObject;
	}
}
