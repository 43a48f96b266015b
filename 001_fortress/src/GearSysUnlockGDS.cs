/*
 * Gives lazy single-instance access to a gear unlock config table built on GDS. instance() creates
 * and calls Init() on first use, and free() drops the object so the next instance() builds a new
 * one. Load and set both pass the fixed name gearSysUnlock to the base class, whose parsed m_Data
 * GetConditions reads by key.
 */
using System.IO;
using UnityEngine;
using fortress;
/// <summary>
/// 装备系统相关配置表
/// </summary>
public class GearSysUnlockGDS : GDS
{
  private static GearSysUnlockGDS singleton = null;

  private GearSysUnlockGDS()
  {
  }

  public static GearSysUnlockGDS instance()
  {
    if (singleton == null)
    {
      singleton = new GearSysUnlockGDS();
      if (singleton != null)
      {
        singleton.Init();
      }
    }
    return singleton;
  }

  public static void free()
  {
    singleton = null;
  }

  public string GetFullFileName()
  {
    // Joins the fixed name and the current world id with an underscore.
    return GetFileName() + "_" + Datas.instance().worldid();
  }

  public string GetFileName()
  {
    return "gearSysUnlock";
  }

  public bool IsGDSFileExist()
  {
    string fullPathFileName = this.getFullFilePath();
    if (!File.Exists(fullPathFileName))
    {
      return false;
    }
    return true;
  }

  public void LoadGearDataFromLocal()
  {
    loadDataFromLocal(GetFileName());
  }

  public void SetGearData(byte[] bytes, bool load2RAM, bool bReload)
  {
    setData(bytes, GetFileName(), load2RAM, bReload);
  }

  /// <summary>
  /// Returns null until data has been loaded into m_Data; after that, the entry stored under type.
  /// </summary>
  public HashObject GetConditions(string type)
  {
    if (m_Data != null)
    {
      return m_Data[type];
    }
    return null;
  }
}
