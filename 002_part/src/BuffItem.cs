using System;
using UnityEngine;
using fortress;

[System.Serializable()]
public class BuffItem
{
	//id
	public int id = 0;
	//type
	public int type = 0;
	//save item的图标图片
	public string sub_icon = null;
	//save item的描述
	public string sub_des = null;
	//save item的名称
	public string sub_name = null;
	//当前持有的数量
	public int sub_owned = 0;
	//buff的价格
	public int sub_price = 0;
	//单次产生效果后的价格
	public int sub_salePrice = 0;
}
