/*
 * Map component that keeps the map's pixel size, its row and column chunk grid, its sprite
 * collections and its layers, and rebuilds the rendered map from them. Awake refreshes the bounds,
 * compares stored build keys with those of the current sprite collection instances, and then
 * either ends edit mode or force-builds, with different rules in the editor and in a player. Build
 * needs data and a non-empty sprite collection list; it prepares the data store, sets up
 * materials, records each layer's active state, then hands off to LTMapBuilder and LTMeshBuilder
 * before clearing layer dirty flags and raising OnAfterBuild. The key list runs parallel to the
 * instance list: entry i is the buildKey of instance i when the lists were last rebuilt.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

public class LTMap : MonoBehaviour
{
	
	public static string LAKETOWN_SHADER_NAME = "LakeTown/Blend";
	
	

	/// <summary>
	/// Serialized with the map; EndEditMode clears it, and Build passes it to both builders.
	/// </summary>
	[SerializeField] private bool _inEditMode;
	public bool AllowEdit { get { return _inEditMode; } }


	/// <summary>
	/// Filled by UpdateSelfData from the pixel size, MetrePerPixel and the local scale.
	/// </summary>
	[HideInInspector] public float widthInMetre;
	[HideInInspector] public float heightInMetre;
	
	public GameObject renderData;
	public LTMapData data;
	public string editorDataGUID = string.Empty;
	
	public float width = 2048.0f;
	public float height = 2048.0f;
	public bool centerAtOrigin = false;
	
	public int numberOfRow = 1;
	public int numberOfCol = 1;
	public int yFactor = 10;
	
	[SerializeField] private List<tk2dSpriteCollectionData> spriteCollectionList = null;
	/// <summary>
	/// Assigning rebuilds the instance and key lists from the new list, then the per-collection
	/// prefab arrays in data.
	/// </summary>
	public List<tk2dSpriteCollectionData> Editor__SpriteCollectionList
	{
		get
		{
			return this.spriteCollectionList;
		}
		set
		{
			this.spriteCollectionList = value;
			this.RebuildSpriteCollectionInstList();
			this.RebuildPrefabsList();
		}
	}
	
	/// <summary>
	/// Returns null when the list is null or index is at or past its count.
	/// </summary>
	public tk2dSpriteCollectionData GetEditor_SpriteCollection(int index)
	{
		if (this.Editor__SpriteCollectionList != null && index < this.Editor__SpriteCollectionList.Count)
		{
			return this.Editor__SpriteCollectionList[index];
		}
		return null;
	}
	
	/// <summary>
	/// Has no SerializeField, so it is null after a load until the SpriteCollectionInstList getter
	/// rebuilds it.
	/// </summary>
	private List<tk2dSpriteCollectionData> spriteCollectionInstList = null;
	public List<tk2dSpriteCollectionData> SpriteCollectionInstList 
	{
		get
		{
			if (this.spriteCollectionInstList == null)
			{
				// Rebuilding overwrites the serialized key list with current build keys; the saved
				// list is put back when it has an entry for every instance, so a key change made
				// before the reload can still be detected.
				List<int> savedKeyList = this.spriteCollectionKeyList;
				this.RebuildSpriteCollectionInstList();
				if (savedKeyList != null && this.spriteCollectionInstList != null &&
				    savedKeyList.Count >= this.spriteCollectionInstList.Count)
				{
					this.spriteCollectionKeyList = savedKeyList;
				}
			}
			return this.spriteCollectionInstList;
		}
	}
	
	/// <summary>
	/// Serialized, unlike the instance list, so keys from the last rebuild survive a reload.
	/// </summary>
	[SerializeField] private List<int> spriteCollectionKeyList = new List<int>();
	[SerializeField] private float _metrePerPixel = 0.01f;
	public float MetrePerPixel 
	{
		set
		{
			this._metrePerPixel = value;
		}
		get 
		{
			return this._metrePerPixel;
		}
	}
	
	/// <summary>
	/// Logs one warning per collection instance, listing the instance IDs of its materials
	/// separated by tabs.
	/// </summary>
	[ContextMenu("DebugSpriteCollectionInstance")]
	public void PrintDebugInfo()
	{
		foreach(tk2dSpriteCollectionData dSpriteCollectionInst in this.spriteCollectionInstList)
		{
			string matString = String.Empty;
			foreach(Material mat in dSpriteCollectionInst.materialInsts)
			{
				matString += "\t" + mat.GetInstanceID();
			}
			Debug.LogWarning(matString);
		}
	}
	
	[SerializeField] List<LTLayer> layers = new List<LTLayer>();
	public List<LTLayer> Layers
	{
		set
		{
			this.layers = value;
		}
		get
		{
			return this.layers;
		}
	}
	
	public Bounds bounds;
	
	void Awake()
	{
		this.UpdateSelfData();
		// This goes through the SpriteCollectionInstList getter, which fills the instance list
		// read by the conditions below.
		bool isKeyMatch = this.CheckSpriteCollectionKeyMatch();
		if (Application.platform == RuntimePlatform.WindowsEditor ||
		    Application.platform == RuntimePlatform.OSXEditor)
		{
			// In the editor, play mode while still in edit mode, or a key mismatch, ends edit
			// mode, which force-builds; otherwise a build only happens when collections and data
			// exist but no render data does.
			if ((Application.isPlaying == true && this._inEditMode == true) || (isKeyMatch == false))
			{
				this.EndEditMode();
			}
			else if (this.spriteCollectionList != null && 
			         this.spriteCollectionInstList.Count > 0 && 
			         this.data != null && 
			         this.renderData == null)
			{
				this.Build(BuildFlags.ForceBuild);
			}
		}
		else
		{
			// In a player, a key mismatch force-builds directly instead of going through
			// EndEditMode.
			if (this._inEditMode == true)
			{
				this.EndEditMode();
			}
			else if (isKeyMatch == false)
			{
				this.Build(BuildFlags.ForceBuild);
			}
			else if (this.spriteCollectionList != null && 
				     this.spriteCollectionInstList.Count > 0 && 
				     this.data != null && 
				     this.renderData == null)
			{
				this.Build(BuildFlags.ForceBuild);
			}
		}
	}
	
	public LTLayer GetLayer(int layerId)
	{
		return this.layers[layerId];
	}
	
	/// <summary>
	/// Activates only the layer at layerId and deactivates every other one; an id outside the list
	/// deactivates all layers.
	/// </summary>
	public void ShowLayerOnly(int layerId)
	{
		for (int i = 0; i < this.layers.Count; i++)
		{
			LTLayer layer = this.Layers[i];
			if (i != layerId)
			{
				layer.gameObject.active = false;
			}
			else
			{
				layer.gameObject.active = true;
			}
		}
	}
	
	
	/// <summary>
	/// The bounds are centred on the transform when centerAtOrigin is set, otherwise the transform
	/// is the lower-left corner: 2048 by 2048 pixels at 0.01 and scale 1 from position (0,0) gives
	/// centre (10.24, 10.24). Depth is fixed at 1000.
	/// </summary>
	public void UpdateSelfData()
	{
		float scaleX = transform.localScale.x;
		float scaleY = transform.localScale.y;
		this.widthInMetre = this.width * this.MetrePerPixel * scaleX;
		this.heightInMetre = this.height * this.MetrePerPixel * scaleY;
		Vector3 center;
		if (centerAtOrigin)
		{
			center	= transform.position;
		}
		else
		{
			center	= this.transform.position + new Vector3(this.widthInMetre/2, this.heightInMetre/2, 0);
		}
		Vector3 size	= new Vector3(widthInMetre, heightInMetre, 1000f);
		this.bounds = new Bounds(center, size);	
	}
	
	/// <summary>
	/// Keeps the separate render data object at the map's position and scale; rotation is not
	/// copied.
	/// </summary>
	public void UpdateRenderDataPosition()
	{
		if (this.renderData != null)
		{
			this.renderData.transform.position = this.transform.position;	
			this.renderData.transform.localScale = transform.localScale;
		}
	}
	
	public void DestroyRenderData()
	{
		DestroyImmediate(this.renderData);
	}
	
	/// <summary>
	/// Needs at least one layer with a chunk 0.
	/// </summary>
	public GameObject GetFirstChunkObject()
	{
		LTLayer layer 			= this.layers[0];
		LTChunk firstChunk		= layer.GetChunk(0);
		return firstChunk.gameObject;
	}
	
	/// <summary>
	/// A null source list sets both the instance and key lists to null; otherwise both are rebuilt
	/// with one entry per collection, taken from its inst.
	/// </summary>
	public void RebuildSpriteCollectionInstList()
	{
		if (this.spriteCollectionList == null)
		{
			this.spriteCollectionInstList = null;
			this.spriteCollectionKeyList = null;
			return;
		}
		this.spriteCollectionInstList = new List<tk2dSpriteCollectionData>();
		this.spriteCollectionKeyList = new List<int>();
		for(int i = 0; i < this.spriteCollectionList.Count; ++i)
		{
			tk2dSpriteCollectionData editorSpriteCollection = this.spriteCollectionList[i];
			tk2dSpriteCollectionData instSpriteCollection = editorSpriteCollection.inst;
			this.spriteCollectionInstList.Add(instSpriteCollection);
			this.spriteCollectionKeyList.Add(instSpriteCollection.buildKey);
		}
	}
	
	/// <summary>
	/// Records a spawned prefab object together with the layer, chunk and tile it belongs to.
	/// </summary>
	[System.Serializable]
	public class LTPrefabInstance
	{
		public int layerId;
		public int chunkId;
		public int tileId;
		public GameObject instance;
	}
	
	[SerializeField] public List<LTPrefabInstance> prefabInstanceList = new List<LTPrefabInstance>();
	
	/// <summary>
	/// Destroys the object of the first matching entry only; the entry itself stays in
	/// prefabInstanceList.
	/// </summary>
	public void RemovePrefabInstance(int layerId, int chunkId, int tileId)
	{
		foreach(LTPrefabInstance prefabInstance in prefabInstanceList)
		{
			if (prefabInstance.layerId == layerId && 
				prefabInstance.chunkId == chunkId && 
				prefabInstance.tileId == tileId)
			{
				DestroyImmediate(prefabInstance.instance);
				break;
			}
		}
	}
	
	/// <summary>
	/// Replaces data.prefabsList with one empty GameObject array per collection, sized to that
	/// collection's Count, in list order.
	/// </summary>
	public void RebuildPrefabsList()
	{
		Debug.Log("Rebuild Prefab list");
		if (this.data != null)
		{
			this.data.prefabsList = new List<GameObject[]>();
		}
		for(int i = 0; i < this.spriteCollectionList.Count; ++i)
		{
			tk2dSpriteCollectionData editorSpriteCollection = this.spriteCollectionList[i];
			tk2dSpriteCollectionData instSpriteCollection 	= editorSpriteCollection.inst;
			this.spriteCollectionInstList.Add(instSpriteCollection);
			this.spriteCollectionKeyList.Add(instSpriteCollection.buildKey);
			
			GameObject[] prefabs 	= new GameObject[editorSpriteCollection.Count];
			if (this.data != null)
			{
				this.data.prefabsList.Add(prefabs);
			}
		}
	}
	
	/// <summary>
	/// At the default 0.01, 250 pixels is 2.5 metres.
	/// </summary>
	public float PixelToMetre(int pixels)
	{
		return pixels * MetrePerPixel;	
	}
	
	public Vector2 PixelToMetre(Vector2 posInPixel)
	{
		return posInPixel * MetrePerPixel;
	}
	
	/// <summary>
	/// The cast truncates toward zero: 0.257 metres at 0.01 gives 25 pixels, while the Vector2
	/// overload below keeps the fraction.
	/// </summary>
	public int MetreToPixel(float metre)
	{
		return (int)(metre / MetrePerPixel);
	}
	
	public Vector2 MetreToPixel(Vector2 posInMetre)
	{
		return posInMetre / MetrePerPixel;
	}
	
	public int CalcChunkIndexByColRow(int col, int row)
	{
		// The row stride is numberOfCol: with numberOfCol 3, column 1 of row 2 is index 7.
		return this.numberOfCol * row + col;	
	}
	

	
	/// <summary>
	/// EditMode makes Build skip material setup; ForceBuild makes the mesh builder reinitialise
	/// materials.
	/// </summary>
	[Flags]
	public enum BuildFlags
	{
		Default 	= 0,
		EditMode 	= 1,
		ForceBuild 	= 1 << 1,
	}
	
	public event System.Action OnAfterBuild;
	public void Build()
	{
		this.Build(BuildFlags.Default);	
	}
	public void ForceBuild()
	{
		this.Build(BuildFlags.ForceBuild);
	}
	
	public void Build(BuildFlags buildFlags)
	{
		// Returns without building when data is missing or there are no sprite collections.
		if (this.data != null && this.spriteCollectionList != null && this.spriteCollectionList.Count > 0)
		{
			LTMapBuilder.InitDataStore(this);
		}
		else
		{
			return;
		}
		
		if ((buildFlags & BuildFlags.EditMode) == 0)
		{
			this.InitSpriteCollectionMaterials();
		}
		bool needInitMaterial = (buildFlags & BuildFlags.ForceBuild) == 0 ? false : true;
		// A build-key mismatch forces material reinitialisation even without ForceBuild.
		if (this.CheckSpriteCollectionKeyMatch() == false)
		{
			needInitMaterial = true;
		}
		
		// Active states of existing layers are recorded, keyed by layer, before CreateRenderData
		// runs and are passed to it.
		Dictionary<LTLayer, bool> layerToActiveState = new Dictionary<LTLayer, bool>();
		if (this.layers != null)
		{
			for (int i = 0; i < this.layers.Count; i++)
			{
				var layer = this.layers[i];
				if (layer != null && layer.gameObject != null) 
				{
					layerToActiveState[layer] = layer.gameObject.activeSelf;
				}
			}
		}
		LTMapBuilder.CreateRenderData(this, this._inEditMode, layerToActiveState);
		LTMapBuilder.SpawnPrefabs(this, true);
		LTMeshBuilder.Build(this, _inEditMode, needInitMaterial);
		foreach(var layer in this.layers)
		{
			layer.ClearDirtyFlag();
		}
		if (this.OnAfterBuild != null)
		{
			this.OnAfterBuild();
		}
	}
	
	/// <summary>
	/// Leaves edit mode before building, so the builders receive false for edit mode.
	/// </summary>
	public void EndEditMode()
	{
		this._inEditMode = false;
		this.Build(BuildFlags.ForceBuild);
	}
	
	/// <summary>
	/// Bounds.Contains takes a Vector3, so pos gets z 0, which lies inside the 1000-deep bounds
	/// only when the transform's z is within 500 of zero.
	/// </summary>
	public bool IsPosInside(Vector2 pos)
	{
		return this.bounds.Contains(pos);	
	}
	
	private void InitSpriteCollectionMaterials()
	{
		if (this.SpriteCollectionInstList != null)
		{
			foreach(var spriteCollection in this.SpriteCollectionInstList)
			{
				spriteCollection.InitMaterialIds();
				
				// With the day-night switch on, each non-null material whose shader is not
				// LakeTown/Blend is swapped for a new LakeTown/Blend material that keeps its main
				// texture and hide flags.
				if (fortress.Map.DayNightSwitch.IsEnabled)
				{
					// Laketown DayNight override
					for (int i=0; i<spriteCollection.materialInsts.Length; ++i)
					{
						Material mat = spriteCollection.materialInsts[i];
						if (mat == null) continue;
						if (mat.shader == null || mat.shader.name != LAKETOWN_SHADER_NAME)
						{
							Material blendMaterial = new Material(Shader.Find("LakeTown/Blend"));
							blendMaterial.mainTexture = mat.mainTexture;
							blendMaterial.hideFlags = mat.hideFlags;
							spriteCollection.materialInsts[i] = blendMaterial;
						}
					}
				}
			}
		}
	}
	
	#region SpriteCollection Key Matching
	
	/// <summary>
	/// Only instances that need a material instance are compared; the others count as matching
	/// whatever their key. Entry i of the instance list is checked against entry i of the key list.
	/// </summary>
	private bool CheckSpriteCollectionKeyMatch()
	{
		for (int i = 0; i < this.SpriteCollectionInstList.Count; i++)
		{
			var spriteCollection = this.spriteCollectionInstList[i];
			if (spriteCollection.needMaterialInstance && spriteCollection.buildKey != this.spriteCollectionKeyList[i])
			{
				return false;
			}
		}
		return true;
	}
	
	#endregion
	
	private const string COLOR_PROPERTY_NAME = "_TintColor";
	
	/// <summary>
	/// Reading r.materials makes Unity give the renderer its own material instances; _TintColor is
	/// set to white only where a material has it.
	/// </summary>
	public void ResetTintColor()
	{
		Renderer[] renderers = this.renderData.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in renderers)
		{
			if (r)
			{
				for (int i = 0; i < r.materials.Length; i++)
				{
					if (r.materials[i].HasProperty(COLOR_PROPERTY_NAME))
					{
						r.materials[i].SetColor(COLOR_PROPERTY_NAME, Color.white);
					}
				}
			}
		}
	}
	
	public void TouchMesh(Mesh mesh)
	{
	}
	
	public void DestroyMesh(Mesh mesh)
	{
		tk2dUtil.DestroyImmediate(mesh);
	}
	
	/// <summary>
	/// Removes every OnAfterBuild subscriber.
	/// </summary>
	public void ClearEvents()
	{
		this.OnAfterBuild 	= null;
	}
}
