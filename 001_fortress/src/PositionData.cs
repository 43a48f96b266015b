/*
 * Static tables map tile tokens to positions. The city table is parsed from text lines like
 * token:x,y,z held in a byte buffer. InitCityPositions replaces that table, and lookups return
 * Vector3.zero when the table or key is missing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// 大世界城市、野外，位置数据
/// </summary>
public static class PositionData
{

	/// <summary>
	/// 地块ID令牌与城市平面坐标映射
	/// </summary>
    public static IDictionary<string,Vector3> CityPositionDict = null;

    public static IDictionary<string,Vector3> FieldPositionDict;

	/// <summary>
	/// 初始化城市位置数据，覆盖已有数据
	/// </summary>
    public static void InitCityPositions(byte[] bytes)
	{
        using (Stream stream = new MemoryStream(bytes))
		{
            CityPositionDict = parseStream(stream);
		}
	}

    public static void Clear()
    {
        CityPositionDict = null;
        FieldPositionDict = null;
    }
	
	public static Vector3 GetCityTilePosition(string pos)
	{
        if (CityPositionDict != null && CityPositionDict.ContainsKey(pos))
		{
            return CityPositionDict[pos];
		}
        
		return Vector3.zero;
    }

    public static bool IsEmpty()
    {

        // Reports empty if either table is null or has no entries, so a loaded city table alone
        // still counts as empty.
        return (CityPositionDict == null || (CityPositionDict.Count == 0) ) || ( FieldPositionDict == null || FieldPositionDict.Count == 0);

    }

    /// <summary>
    /// 解析位置，将坐标文本转为键/值的字典，其中键为地格令牌，值为地格的平面位置
    /// </summary>
    /// <param name="stream"></param>
    private static IDictionary<string,Vector3> parseStream(Stream stream)
	{
		using (StreamReader reader = new StreamReader(stream))
		{
			string line = string.Empty;
			string[] items;
            string[] split = {":",","};
			IDictionary<string,Vector3> posDict = new Dictionary<string, Vector3>();
			// Reading stops at the first empty line as well as at the end of the stream. The line
			// A1:1.5,0,2 gives key A1 and position (1.5, 0, 2). A repeated key keeps its last
			// value.
			while(!string.IsNullOrEmpty(line = reader.ReadLine()))
			{
				items = line.Split(split,System.StringSplitOptions.RemoveEmptyEntries);
				
				float lx = float.Parse(items[1]);
				float ly = float.Parse(items[2]);
				float lz = float.Parse(items[3]);
				
				posDict[items[0]] = new Vector3(lx,ly,lz);
			}
			
			return posDict;
		}
	}
}
