/*
 * Keeps the 800 by 800 world map as one byte per tile, cached in a per-world file. After
 * getInstance and Init set the file name, GetMapData stores a full server dump to that file and
 * reloads from it, or reloads the existing cache when the dump is short; GetTileInfo then decodes
 * tiles from the loaded bytes. User and alliance lists are rebuilt wholesale from server hashes.
 * ClearData drops both the bytes and the singleton, so the next getInstance starts over and needs
 * Init again.
 */
using System;
using System.IO;
using HutongGames.PlayMaker;

using System.Collections.Generic;
using System.Collections;

using fortress;

/// <summary>
/// -1 in a field means it was not filled in; GetTileInfo sets only type and level.
/// </summary>
public class TileInfo
{
	
	public int	iType;
	public int	iLevel;	
	public bool	bUser;
	public int	iUserId;
	public int	iAllianceId;
	
	public TileInfo()
	{
		iType = -1;
		iLevel = -1;
		bUser = false;
		iUserId	= -1;
		iAllianceId = -1;
	}
}

public class MapData
{
	
	#region "MapData"
	private static MapData _instance;
	
	
	private const int	mapSizeX = 800;
	private const int	mapSizeY = 800;
	
	
	private byte[] m_mapData;
	
	
	private List<UserInfo> m_userList = new List<UserInfo>();
	private List<AllianceInfo> m_allianceList = new List<AllianceInfo>();
	
	private List<MapChunk> m_chunkList;

	private const string mapFileName = "mapData_";
	public string m_fileName;
	
	public	bool	m_Loaded;
	
	#endregion
	public MapData()
	{	
		m_Loaded = false;
	}
	
	#region "Static methods"
	
	public static MapData getInstance()
	{
		if(_instance==null)
		{
			_instance = new MapData();
			
		}
		
		return _instance;
	}
	
	public static void free(){
		
		_instance = null;
	}
	
	
	
	#endregion
	
	#region "Methods"
	
	public void Init(){

		string fileDir;

		if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
		{
			//Iphone??
			fileDir = UnityEngine.Application.temporaryCachePath + "/mapData";
		}
		else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
		{
			//Android??
			fileDir = UnityEngine.Application.temporaryCachePath + "/mapData";
		}
		else{

			fileDir = UnityEngine.Application.persistentDataPath + "/txt/mapData";
		}
		
		// The world id gives each world its own cache file, e.g. ".../mapData_12.txt" for world
		// 12.
		m_fileName = fileDir + "_" + Datas.instance().worldid() + ".txt";
	}
	
	public void GetMapData(byte[] bytes)
	{		
		// 640000 is 800 times 800: only a full map overwrites the cache; anything shorter reloads
		// the cached file and leaves m_Loaded false.
		if (bytes.Length >= 640000)
		{
			writeToFile(bytes, m_fileName);
			LoadDataFromFile();
			m_Loaded = true;
		}
		else
		{
			LoadDataFromFile();
			m_Loaded = false;
		}
		
	}
	
	public	bool IsMapFileExist()
	{
		FileInfo fileInfo = new FileInfo(m_fileName);
		
		if(!fileInfo.Exists)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// On any exception the partly written file is deleted so a later load cannot pick up a
	/// truncated map, and false is returned.
	/// </summary>
	public bool writeToFile(byte[] result, String fileName)
	{
		
		bool ret = true;
		FileStream stream = null;
		try
		{	
			stream = new FileStream(fileName, FileMode.Create);
			UnityEngine.Debug.Log(fileName);
			if(stream != null)
				stream.Write(result, 0, result.Length);
			else
				ret = false;
		}
		catch (Exception)
		{
			UnityEngine.Debug.Log("error"+fileName);
			FileInfo fileInfo = new FileInfo(fileName);
			if(fileInfo!=null && fileInfo.Exists)
				fileInfo.Delete();
			ret = false;
		}
		finally
		{
			if (stream != null)
			{
				stream.Flush();
				stream.Close();
			}
		}
		
		return ret;
	}
	
	public void UpdateMap(){
		
	}

	public void UpdateMapChunk(HashObject obj){
		Hashtable hObj = obj.Table;
	}
	
	public void UpdateUserInfo(HashObject obj){
	
		// The list is replaced, not merged; each key is a user id and fields n, m, t and r give
		// name, might, level and race.
		m_userList.Clear();
		Hashtable hObj = obj.Table;
       	foreach( DictionaryEntry pair in hObj)
       	{
          	HashObject pObj = (HashObject)pair.Value;
			
			UserInfo userInfo = new UserInfo();
          
			userInfo.iId =	Global.INT32( pair.Key );
			userInfo.sUserName = pObj["n"].ToString();
			userInfo.iMight = Global.INT64( pObj["m"] );
			userInfo.iLevel = Global.INT32( pObj["t"] );
			userInfo.iRaceId = Global.INT32( pObj["r"] );
			m_userList.Add(	userInfo );
		}
	}
	
	
	public	void	UpdateAllianceInfo(HashObject obj){
		
		m_allianceList.Clear();
		Hashtable hObj = obj.Table;
       	foreach( DictionaryEntry pair in hObj)
       	{
          	HashObject pObj = (HashObject)pair.Value;
			
			AllianceInfo allianceInfo = new AllianceInfo();
          
			allianceInfo.iId =	Global.INT32( pair.Key );
			allianceInfo.sAllianceName = pObj["n"].ToString();
			allianceInfo.iMight = Global.INT64( pObj["m"] );
			m_allianceList.Add(	allianceInfo );
		}
	}
	
	public	bool	needConnectMenu()
	{
		if(m_mapData!=null)
			return false;
	
		return true;
	}
	
	/// <summary>
	/// Returns false only when the file is missing; a read error is logged and leaves m_mapData as
	/// it was.
	/// </summary>
	public bool LoadDataFromFile()
	{	
		int mapSize = mapSizeX * mapSizeY;
	
		FileInfo fileInfo = new FileInfo(m_fileName);
		FileStream fileStream = null;
		if(!fileInfo.Exists)
			return false;
			
		try
		{
			fileStream = new FileStream(fileInfo.FullName, FileMode.Open);
			BinaryReader br = new BinaryReader(fileStream);
			// ReadBytes stops at end of file, so a short file gives a short array whose missing
			// tiles GetTileInfo treats as out of range.
			m_mapData = br.ReadBytes(mapSize);
			
		}
		catch (Exception e)
		{
			UnityEngine.Debug.Log("error=="+e.Message);
		}
		finally
		{
			if (fileStream != null)
			{
				fileStream.Flush();
				fileStream.Close();
			}
		}
		
		return true;
	}
	
	
	public TileInfo GetTileInfo(int xCoord, int yCoord)
	{
		// Coordinates are 1-based: (1,1) maps to index 0 and (800,800) to 639999.
		int index = (xCoord - 1) + mapSizeX * (yCoord - 1);
		TileInfo tileInfo = new TileInfo();
		
		// An out-of-range index, or no loaded data, returns the all -1 TileInfo.
		if(m_mapData != null && index >= m_mapData.Length || index < 0)
			return tileInfo;
			
		if(m_mapData!=null){
			byte ByteType = m_mapData[index];
			tileInfo.iType = GetTypeFromData( ByteType );
			tileInfo.iLevel = GetLevelFromData( ByteType );
		}
		return tileInfo;
	}
	
	public void ClearData(){
		
		m_mapData = null;
		_instance = null;
		

	}
	
	/// <summary>
	/// The high nibble picks the type from the table below, with 8 to 15 giving 0; byte 0x35 gives
	/// type 20, and GetLevelFromData gives level 5 from the low nibble.
	/// </summary>
	public int GetTypeFromData(byte data)
	{
		int ret = Convert.ToInt32((data & 0xF0) >> 4 );
		int typeId = 0;
		switch(ret)	
		{
			case	0:
				typeId = 0;
				break;
				
			case	1:
				typeId = 10;
				break;
				
			case	2:
				typeId = 11;
				break;
				
			case	3:
				typeId = 20;
				break;
				
			case	4:
				typeId = 30;
				break;
				
			case	5:
				typeId = 40;
				break;
				
			case	6:
				typeId = 50;
				break;
				
			case	7:
				typeId = 51;
				break;
		}
		
		return typeId;
	}
	
	public int GetLevelFromData(byte data)
	{
		int ret = Convert.ToInt32((data & 0x0F));
		return ret;
	}
	
	
	#endregion
}
