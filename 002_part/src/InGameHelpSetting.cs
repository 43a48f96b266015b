/*
 * Serializable help entry: unique name, category, lookup key, attached object.
 */
using System;

[System.Serializable]
public class InGameHelpSetting
{
	//名字唯一
	public string name;
	
	//对应的类别 
	public string type;
	
	public string key;
	
	public System.Object entity;
	
}
