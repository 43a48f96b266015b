/*
 * Draws a close-up view of an 800 by 800 tile world map from a fixed, screen-sized pool of tile
 * objects. The pool is parented to a plane that jumps by whole tiles as the dragged camera crosses
 * tile borders, and each tile is re-textured from cached server data or from local map data.
 * Update turns the camera position into a top-left tile index and lays the pool out again when
 * that index changes. About 0.7 seconds after a drag ends, it requests the 5x5 tile blocks that
 * cover the view. A periodic Invoke loop refreshes the same blocks while the map is in front, with
 * reqTileFlag keeping that loop and the move-triggered requests from overlapping. Tapping a tile
 * raycasts to it, moves the selection marker there and places an info popup, nudging the camera if
 * needed to keep the popup on screen.
 */
using UnityEngine;
using fortress;
using fortress.Map;

/// <summary>
/// 近距离地图控制器
/// </summary>
[System.Serializable]
public class MapController_2D : LevelController, IWorldController, ITileInfoPopUp.TileInfoPopUpListener
{
	/// <summary>
	/// Request states held in reqTileFlag. NONE means idle. MOVE means a request sent by
	/// moveReqWorldMap is outstanding. AUTO means a periodic autoUpdateMap request is outstanding.
	/// WAITING means constructReqTile built a block list that has not been sent yet;
	/// moveReqWorldMap sends it at once when in front, otherwise ToFront sends it later.
	/// </summary>
	[System.NonSerialized]
	private static int REQ_TILE_NONE = 0;
	[System.NonSerialized]
	private static int REQ_TILE_MOVE = 1;
	[System.NonSerialized]
	private static int REQ_TILE_AUTO = 2;
	[System.NonSerialized]
	private static int REQ_TILE_WAITING = 3;
	private int reqTileFlag = REQ_TILE_NONE;

	public GameObject tilePref;
	public GameObject ground;
	public GameObject selectedTile;
	public GameObject tilePopUpManagerGo;
	private GameObject movePlane;
	
	/// <summary>
	/// Pool size in tiles along each axis; init always makes both odd so the pool has a single
	/// centre tile.
	/// </summary>
	private int screenTileWidth;
	private int screenTileHeight;
	/// <summary>
	/// World size of one tile, taken from the tile prefab's scale divided by 50.
	/// </summary>
	private float tileWorldWidth;
	private float tileWorldHeight;

	private bool isInFront = false;
	private HashObject seed;

	public MapMoveAnimMgr m_mapMoveAnimMgr;

	/// <summary>
	/// 需要显示的绑架区
	/// </summary>
	public UnityScript.Lang.Array CurPostArray;
	
	/// <summary>
	/// World position of the centre of pool tile [0,0]. While the plane sits at the origin this is
	/// map coordinate (1,1): x grows to the right and z decreases downward.
	/// </summary>
	private float xOrg;
	private float yOrg;
	
	/// <summary>
	/// Inclusive, 1-based map range covered by the last built request, widened to whole 5-tile
	/// blocks; -1 means nothing has been requested yet, which makes needReqTile return true.
	/// </summary>
	private int infoStartX = -1;
	private int infoStartY = -1;
	private int infoEndX = -1;
	private int infoEndY = -1;
	
	[System.Serializable]
	public class DisplayData
	{
		public GameObject obj;
	}
	
	/// <summary>
	/// Tile pool indexed [column, row]; its size is fixed in init and never changes.
	/// </summary>
	private DisplayData[,] diplayTiles;
	
	/// <summary>
	/// next* is the top-left map tile that the camera position implies; cur* is what the pool shows
	/// now. show() moves the plane by the difference between them and then copies next into cur.
	/// </summary>
	private int curDisplayTileStartX = 1;
	private int curDisplayTileStartY = 1; 
	private int nextDisplayTileStartX = 1; 
	private int nextDisplayTileStartY = 1;
	
	/// <summary>
	/// Clamp limits for the camera's x and z (Rect y is used as world z), applied after every
	/// moveCamera.
	/// </summary>
	private Rect cameraMoveRange;
	
	/// <summary>
	/// Names of the 5x5 blocks to fetch, in the form bl_{x}_bt_{y}, where x and y are 0-based
	/// multiples of 5.
	/// </summary>
	private UnityScript.Lang.Array reqBlockNames = new UnityScript.Lang.Array();
	
	/// <summary>
	/// Flipped on each pinch start; decides whether barbarian and plain terrain tiles show their
	/// level badge.
	/// </summary>
	private bool displayTileLevel = true;
	private float WAIT_TIME_TO_REQ = 0.7f;
	/// <summary>
	/// -1 means no count is running. onMoveEnd sets it to 0, Update adds frame time, and when it
	/// reaches WAIT_TIME_TO_REQ a tile request is made.
	/// </summary>
	private float moveEndTimer = -1;

	private bool bFirstLoad;
	public float fadeInOutTime;
	private MineData _tmpMineData;
	/// <summary>
	/// Forces Update to call show() even when the displayed rect has not changed, for example after
	/// new data arrives.
	/// </summary>
	private bool m_needUpdate;

	public virtual object currentPostArray
	{
		get { return CurPostArray; }
		// The setter uses an "as" cast, so a value that is not a UnityScript array is stored as
		// null.
		set { this.CurPostArray = value as UnityScript.Lang.Array; }
	}
	
	[System.NonSerialized]
	private static int POP_INFO_EDGE = 10;
	
	public MapGrid mapGrid;
	public GameObject fakeTilePrefab;
	/// <summary>
	/// DisplayRect is the rect computed this frame and oldRect is the one from the start of this
	/// frame; Update compares the two to detect a tile-border crossing.
	/// </summary>
	Rect DisplayRect;
	Rect RemoveRect;
	Rect oldRect;
	
	/// <summary>
	/// Set to false when a touch begins inside the visible popup, so that move and HitSlot ignore
	/// that gesture.
	/// </summary>
	private bool responseTouch = true;
	
	/// <summary>
	/// The camera must be found and viewRect set before init, because init sizes the pool from
	/// viewRect. The restart callback cancels every pending Invoke on this component, which ends
	/// the autoUpdateMap loop.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		
		curCamera = GameObject.Find("mapCamera").camera;
		curCamera.active = false;
		
		this.viewRect = curCamera.pixelRect;
		movePlane = this.gameObject;
		init();
		
		OnLevelLoaded(fortress.GameMainCS.WORLD_SCENCE_LEVEL);

        GameMain.instance().resgisterRestartFunc(new DelegateCallable(() => CancelInvoke()));
	}
	
	public virtual void init()
	{
		seed = GameMain.instance().getSeed();
		
		infoStartX = -1;
		infoStartY = -1;

		// The ground plane is scaled to 960 deep and to a width that keeps the screen's aspect;
		// for example, a 640x960 screen gives an x scale of 640.
		Vector3 groundScale = ground.transform.localScale;
		groundScale.z = 960;
		ground.transform.localScale = groundScale;
		groundScale = ground.transform.localScale;
		groundScale.x = 960 * Screen.width / Screen.height;
		ground.transform.localScale = groundScale;
		
		// The first tile is created early so its scale can give the tile size; it is then reused
		// as pool entry [0,0] instead of being instantiated again.
		GameObject firstTile = (GameObject)Instantiate(tilePref);
		tileWorldWidth = firstTile.transform.localScale.x / 50;
		tileWorldHeight = firstTile.transform.localScale.z / 50;
		
		// World x and z extents that correspond to moving across the view's full pixel width and
		// height.
		float moveWidth = Mathf.Abs( getMoveWorldDis(0, 0, (int)this.viewRect.width, 0).x );
		float moveHeight = Mathf.Abs( getMoveWorldDis(0, 0, 0, (int)this.viewRect.height).z );
		
		// Tile count is the ceiling plus one, so partial tiles at both edges are covered. Example:
		// 10.5 world units of view with 2-unit tiles gives ceil(5.25)+1 = 7 (already odd). A
		// result of 8 would become 9.
		this.screenTileWidth = (int)(Mathf.Ceil(moveWidth / tileWorldWidth) + 1);
		this.screenTileHeight = (int)(Mathf.Ceil(moveHeight / tileWorldHeight) + 1);
		
		if (this.screenTileWidth % 2 == 0) this.screenTileWidth++;
		if (this.screenTileHeight % 2 == 0) this.screenTileHeight++;
	
		float deltaX = tileWorldWidth / 2;
		float deltaZ = tileWorldHeight / 2;
		
		// Puts the pool's centre on the origin. Example: 7 columns of width 2 give xOrg = -7 + 1 =
		// -6, so column centres fall at -6, -4, ..., 6.
		xOrg = -screenTileWidth * tileWorldWidth / 2 + deltaX;
		yOrg = screenTileHeight * tileWorldHeight / 2 - deltaZ;
		
		int i = 0;
		int j = 0;
		
		diplayTiles = (DisplayData[,])System.Array.CreateInstance(typeof(DisplayData), new int[]{screenTileWidth, screenTileHeight});
		
		for(i = 0; i < screenTileWidth; i++)
		{
			for(j = 0; j < screenTileHeight; j++)
			{
				diplayTiles[i, j] = new DisplayData();
				
				if (i == 0 && j == 0)
					diplayTiles[i, j].obj = firstTile;
				else
					diplayTiles[i, j].obj = (GameObject)Instantiate(tilePref);

				Vector3 tilePos = diplayTiles[i, j].obj.transform.localPosition;
				tilePos.x = xOrg + tileWorldWidth * i;
				// Heights are stacked with tiles at y 1, the grid at 2 and the selection marker at
				// 3.
				tilePos.y = 1;
				tilePos.z = yOrg - tileWorldHeight * j;
				diplayTiles[i, j].obj.transform.localPosition = tilePos;
				diplayTiles[i, j].obj.transform.parent = this.movePlane.transform;
				// Every tile and its children start hidden; setTexture enables only what a tile
				// needs.
				diplayTiles[i, j].obj.renderer.enabled = false;

				GameObject flag = diplayTiles[i, j].obj.transform.Find("flag").gameObject;
				flag.renderer.enabled = false;
				
				GameObject level = diplayTiles[i, j].obj.transform.Find("level").gameObject;
				level.renderer.enabled = false;
				
				GameObject TileFlag = diplayTiles[i, j].obj.transform.Find("TileFlag").gameObject;
				TileFlag.renderer.enabled = false;
				
				GameObject casObj = diplayTiles[i, j].obj.transform.Find("castar").gameObject;
				casObj.renderer.enabled = false;
			}
		}
		
		// The grid gets one extra cell on each axis beyond the pool size.
		this.mapGrid.init(tileWorldWidth, tileWorldHeight, screenTileWidth + 1, screenTileHeight + 1);
		Vector3 gridPos = this.mapGrid.transform.position;
		gridPos.y = 2;
		this.mapGrid.transform.position = gridPos;
		this.mapGrid.gameObject.SetActiveRecursively(false);
		
		Vector3 selectedPos = selectedTile.transform.position;
		selectedPos.y = 3;
		selectedTile.transform.position = selectedPos;
		
		TilePopUpManager tilePopUpMgr = (TilePopUpManager)tilePopUpManagerGo.GetComponent("TilePopUpManager");
		tilePopUpMgr.listener = this;
		Rect popUpRect = tilePopUpMgr.GetPopUpDrawRect();
		float popUpHeight = popUpRect.height;
		// Popup height plus the edge margin, converted from pixels into a world z distance.
		float worldPopUpHeight = Mathf.Abs(getMoveWorldDis(0, 0, 0, (int)(popUpHeight + POP_INFO_EDGE)).z);
		// Rect.x and Rect.y move the rect's position and xMax and yMax set its far edges, so this
		// spans 800 tiles right and 800 tiles down from the origin tile. When the popup is taller
		// than half the view, yMax is raised so the camera can move far enough for a popup over
		// the top row to fit.
		this.cameraMoveRange = new Rect();
		cameraMoveRange.x = xOrg;
		cameraMoveRange.xMax = xOrg + tileWorldWidth * 800;
		cameraMoveRange.y = yOrg - tileWorldHeight * 800;
		cameraMoveRange.yMax = Mathf.Max(yOrg + deltaZ, yOrg + deltaZ + worldPopUpHeight - moveHeight/2);
		
		GameMain inst = GameMain.instance();
		HashObject cityInfo = inst.GetCityInfo(inst.getCurCityId());
		// The current city's coordinates are read from its info at Global.ap+2 and Global.ap+3 and
		// shown in the coordinate bar.
		int cx = Global.INT32(cityInfo[Global.ap + 2]);
		int cy = Global.INT32(cityInfo[Global.ap + 3]);
		CoordinateBar cBar = MenuMgr.instance.MainChrom.coordinateBar;
		cBar.setXFieldContent(cx + "");
		cBar.setYFieldContent(cy + "");

        ground.renderer.material.mainTexture = TextureConfig.instance().LoadTextureByKey(
		            		 "map_view_bg", TextureType.BUILDING) as Texture;

		
		// The move animation manager gets the same origin and tile size so it can place things in
		// the same tile space.
		m_mapMoveAnimMgr.init();
		m_mapMoveAnimMgr.setTileWH(xOrg, yOrg, tileWorldWidth, tileWorldHeight);
		bFirstLoad = false;
	}
	
	protected override void scale() { }
	
	/// <summary>
	/// 告诉世界地图移动到某个坐标
	/// </summary>
	/// <param name="cx">中心的x坐标</param>
	/// <param name="cy">中心的y坐标</param>
	public virtual void MoveCityTo (int cx, int cy)
	{
		// Repaint(true) clears the tile cache, so jumping to a city always rebuilds its request;
		// Search below keeps the cache.
		this.recenterMapWithCoor(cx, cy);
		Repaint(true);
		
		// 更新矿源数据
		UpdateMines();
	}
	
	/// <summary>
	/// 找坐标
	/// </summary>
	public virtual void Search(int cx, int cy)
	{
		this.recenterMapWithCoor(cx, cy);
		Repaint(false);
		
		// 更新矿源数据
		UpdateMines();
	}
	
	private void recenterMapWithCoor(int cx, int cy)
	{
		// Clamps the target into the valid 1..800 map range.
		cx = Mathf.Max(cx, 1);
		cx = Mathf.Min(cx, 800);
		cy = Mathf.Max(cy, 1);
		cy = Mathf.Min(cy, 800);
		
		// 将目标挑到中间
		float absoluteX = xOrg + (cx - 1) * tileWorldWidth;
		// World centre of the target tile while the plane sits at the origin, used for the
		// selection marker.
		float absoluteZ = yOrg - (cy - 1) * tileWorldHeight;

		Vector3 selectedPos = selectedTile.transform.position;
		selectedPos.x = absoluteX;
		selectedPos.z = absoluteZ;
		selectedTile.transform.position = selectedPos;
		selectedTile.renderer.enabled = false;

		// Makes the target the centre column and row. Example: cx 400 with 9 columns gives a start
		// of 396, so columns 396..404 are shown with 400 in the middle.
		nextDisplayTileStartX = cx - screenTileWidth/2;
		nextDisplayTileStartY = cy - screenTileHeight/2;
		
		Vector3 nextPos = new Vector3();
		
		// Camera position that computeLeftTopTile maps back to this start tile: camera x 0 means
		// start 1, so each extra start column adds one tile width.
		nextPos.x = (nextDisplayTileStartX - 1) * tileWorldWidth;
		nextPos.z = -(nextDisplayTileStartY - 1) * tileWorldHeight;
		
		Vector3 camPos = curCamera.transform.position;
		// The camera is reset to the origin and then moved through moveCamera, so the target
		// offset is clamped and the ground and grid follow.
		camPos.x = 0;
		camPos.z = 0;
		curCamera.transform.position = camPos;
		mapGrid.recenter(0, 0);
		this.moveCamera(nextPos);
		
		selectedTile.renderer.enabled = true;
	}
	
	public virtual void Repaint (bool forceRefresh)
	{
		// A forced refresh clears the cache. Tiles are requested when no data is cached or when
		// the new view leaves the area covered by the last request.
		if (forceRefresh)
			MapMemCache.instance().clear();
		
		if (!MapMemCache.instance().hasData() || this.needReqTile())
		{
			this.constructReqTile();
			this.moveReqWorldMap();
		}
	}
	
	public override void HitByScreenCoord(Vector3 pos)
	{
		Vector2 screenPoint = new Vector2(pos.x, pos.y);
		float coordinateBarY = MenuMgr.instance.MainChrom.coordinateBar.rect.yMax;
		float	VertRatio = GameMain.vertRatio;
		
		// Unity screen y grows upward while the coordinate bar rect uses top-down GUI units, so y
		// is flipped to test the bar (scaled by vertRatio) and flipped back. Taps over the bar are
		// ignored.
		screenPoint.y = Screen.height - screenPoint.y; 
		if (screenPoint.y < coordinateBarY*VertRatio) return;
		screenPoint.y = Screen.height - screenPoint.y;
		
		
		// A tap inside the visible popup (GUI rect scaled to pixels) is consumed and sets
		// responseTouch false, so the map underneath does not react.
		TilePopUpManager tilePopUpMgr = (TilePopUpManager)tilePopUpManagerGo.GetComponent("TilePopUpManager");
		if (tilePopUpMgr.IsPopUpVisiable())
		{
			Rect popUpRect = tilePopUpMgr.GetPopUpRect();
			float horizRatio = GameMain.horizRatio;
			popUpRect.x *= horizRatio;
			popUpRect.width *= horizRatio;
			
			float vertRatio = GameMain.vertRatio;
			popUpRect.y *= vertRatio;
			popUpRect.height *= vertRatio;
			
			screenPoint.y = Screen.height - screenPoint.y;
			if (popUpRect.Contains(screenPoint))
			{
				responseTouch = false;
				return;
			}
			screenPoint.y = Screen.height - screenPoint.y;
		}
		responseTouch = true;
		
		Ray ray = curCamera.ScreenPointToRay(screenPoint);
		RaycastHit hit = new RaycastHit();
		
		if (Physics.Raycast(ray, out hit) == true)
			this.HitSlot(hit);
	}
	
	/// <summary>
	/// Returns true when the next view extends past the requested range, except on a side where
	/// that range already touches the map edge (1 or 800). Example: range 1..15, start 10, width 9
	/// gives a right edge of 18, which is over 15 while 15 is below 800, so it returns true.
	/// </summary>
	private bool needReqTile()
	{
		if (infoStartX < 0 || infoStartY < 0)
			return true;
		
		int startX = infoStartX;
		int endX = infoEndX;
		int startY = infoStartY;
		int endY = infoEndY;
		
		if (nextDisplayTileStartX < startX && startX > 1)
			return true;

		if (nextDisplayTileStartX + screenTileWidth - 1 > endX && endX < 800)
			return true;
		
		if (nextDisplayTileStartY < startY && startY > 1)
			return true;

		if (nextDisplayTileStartY + screenTileHeight - 1 > endY && endY < 800)
			return true;
		
		return false;
	}
	
	private void constructReqTile()
	{
		// Tiles are grouped into 5x5 blocks with 0-based block index (coordinate-1)/5, clamped to
		// 0..159 (160 blocks cover 800). Integer division truncates, so a start of -3 gives -4/5 =
		// 0.
		this.reqBlockNames.clear();
		
		int rightX = nextDisplayTileStartX + screenTileWidth - 1;
		int rightBottomY = nextDisplayTileStartY + screenTileHeight - 1;
		
		int startBlockX = Mathf.Max((nextDisplayTileStartX - 1) / 5, 0);
		int endBlockX = Mathf.Min((rightX - 1) / 5, 159);
		int startBlockY = Mathf.Max((nextDisplayTileStartY - 1) / 5, 0);
		int endBlockY = Mathf.Min((rightBottomY - 1) / 5, 159);
		
		// Example: start 396 with right edge 404 gives blocks 79..80, so the info range is
		// 396..405 and the names use bl_395 and bl_400.
		infoStartX = startBlockX * 5 + 1;
		infoEndX = (endBlockX + 1) * 5;
		infoStartY = startBlockY * 5 + 1;
		infoEndY = (endBlockY + 1) * 5;
		
		for (int i = startBlockX; i <= endBlockX; i++)
		{
			for (int j = startBlockY; j <= endBlockY; j++)
				this.reqBlockNames.Add("bl_" + (i * 5) + "_bt_" + (j * 5));
		}
		
		// Marks the list as built but not sent; moveReqWorldMap changes this to MOVE only when the
		// map is in front.
		reqTileFlag = REQ_TILE_WAITING;
	}
	
	public override void Update()
	{
		if (GameMain.instance() == null)
			return;
		
		// The previous rect is captured before base.Update, since touch handling there can move
		// the camera during this frame.
		int prevX = curDisplayTileStartX;
		int prevY = curDisplayTileStartY;
		oldRect = new Rect(prevX, prevY,
					screenTileWidth, screenTileHeight);
		base.Update();
		
		computeLeftTopTile();

		if(this.oldRect != DisplayRect || this.m_needUpdate == true)
		{
			show();
			this.m_needUpdate = false;
		}
			
		// The request fires once the idle timer passes 0.7 seconds after a drag ends, so
		// continuous dragging does not trigger a request on every frame.
		if (this.moveEndTimer >= this.WAIT_TIME_TO_REQ)
		{
			computeLeftTopTile();
			this.Repaint(false);
			this.moveEndTimer = -1;
			
			this.UpdateMines();
		}
		else if (this.moveEndTimer >= 0)
			this.moveEndTimer += Time.deltaTime;

		CheckExtraCamera();
	}
	
	/// <summary>
	/// While this map updates, the moon clone object is hidden every frame and its updating is
	/// switched off.
	/// </summary>
	private void CheckExtraCamera()
	{
        GameObject mcolone = MenuMgr.getInstance().MainChrom.MoonFbxObjColone;
        if (mcolone != null)
        {
            MenuMgr.getInstance().MainChrom.enableUpdateMoon = false;
            mcolone.SetActive(false);
        }
	}
	
	protected override void onScaleBegin(Touch touch0, Touch touch1)
	{
		// Flips the level badge flag and forces a relayout, so badges appear or disappear at once.
		displayTileLevel = !displayTileLevel;
		m_needUpdate = true;
	}
	
	protected override void onMoveBegin(Touch touch)
	{
		float coordinateBarY = MenuMgr.instance.MainChrom.coordinateBar.rect.yMax;
		// The centre tile is the start plus half the odd pool size; for example, 396 + 9/2 = 400.
		// The message uses 640-wide GUI units and stays until onMoveEnd calls forceFinish.
		int showCoordinateX = nextDisplayTileStartX + screenTileWidth/2;
		int showCoordinateY = nextDisplayTileStartY + screenTileHeight/2;
		string curCoordinateString = "(" + showCoordinateX + "," + showCoordinateY + ")";
		MenuMgr.instance.scenceMessage.StartShow(curCoordinateString, new Rect(0, coordinateBarY-10, 640, 50), 
		                                         new Rect(0, coordinateBarY-10, 640, 50), Mathf.Infinity, false, false);
	}

	protected override void move(Vector3 trans)
	{
		// Drags are ignored during the first-time tutorial and when the touch began on the popup.
		if (!responseTouch || ServiceLocator.GetNewFteMgr().IsDoingFte)
			return;
		
		TilePopUpManager tilePopUpMgr = (TilePopUpManager)tilePopUpManagerGo.GetComponent("TilePopUpManager");
		tilePopUpMgr.SetPopUpVisiable(false);
		// Stops any pending post-drag request and clears lastHitName, so the next tap on the same
		// tile opens its popup again.
		this.moveEndTimer = -1;
		this.lastHitName = null;
		
		this.mapGrid.gameObject.SetActiveRecursively(true);
		// The camera moves opposite to the drag delta, so the map follows the finger.
		moveCamera(-trans);
		
		selectedTile.renderer.enabled = false;
		
		computeLeftTopTile();
		int showCoordinateX = nextDisplayTileStartX + screenTileWidth/2;
		int showCoordinateY = nextDisplayTileStartY + screenTileHeight/2;
		string curCoordinateString = "(" + showCoordinateX + "," + showCoordinateY + ")";
		MenuMgr.instance.scenceMessage.setMessage(curCoordinateString);
	}
	
	protected override void onMoveEnd(Touch touch)
	{
		// Hides the drag grid and starts the idle timer that Update uses to request tiles.
		this.mapGrid.gameObject.SetActiveRecursively(false);
		this.moveEndTimer = 0;
		
		MenuMgr.instance.scenceMessage.forceFinish();
		
		selectedTile.renderer.enabled = true;
	}

	/// <summary>
	/// Does the same as the touch overload, except it does not re-enable the selection marker.
	/// </summary>
	protected override void onMoveEnd()
	{
		this.mapGrid.gameObject.SetActiveRecursively(false);
		this.moveEndTimer = 0;
		
		MenuMgr.instance.scenceMessage.forceFinish();
	}

	public virtual bool isAutoupdate()
	{
		// AUTO and MOVE are kept apart so callers can tell a periodic refresh from a
		// drag-triggered fetch.
		return (reqTileFlag == REQ_TILE_AUTO);
	}
	
	public virtual bool isFetchingTile()
	{
		return (reqTileFlag == REQ_TILE_MOVE);
	}

	public virtual bool IsAutoUpdate()
	{
		return isAutoupdate();
	}

	/// <summary>
	/// Lays the shown tiles out again on the next update (their textures were reloaded).
	/// </summary>
	public virtual void RefreshMap()
	{
		this.m_needUpdate = true;
	}
	
	private void autoUpdateMap()
	{
		// Does nothing while any request is outstanding or waiting. The loop then resumes when
		// reqWorldMapOk or an error callback schedules it again.
		if (reqTileFlag != REQ_TILE_NONE) //is working ? return
			return;

		// While the map is in the background, it only re-checks at half the refresh period instead
		// of requesting.
		if (!isInFront)
			this.Invoke("autoUpdateMap", MapMemCache.UPDATE_DUARATION/2);
		else
		{
			reqTileFlag = REQ_TILE_AUTO;
                                      
		    GameMain.instance().onReqWorldMap(this.reqBlockNames, new CallableAction(reqWorldMapOk), new DelegateCallable(autoReqWorldMapError));
		}
	}

	public virtual void UpdateMines()
	{
		// Random.Range with int arguments excludes the upper bound, so this is 1 to 4.
		// CurPostArray is set to the same block list that the tile request uses.
		int lRandom = Random.Range(1, 5);
		this.CurPostArray = this.reqBlockNames;
		MapView.instance().UpdateMinesRepeat(this.CurPostArray, UpdateTileCallback, autoReqWorldMapError, false, lRandom);
	}
	
	private void moveReqWorldMap()
	{
		// When the map is not in front, the flag stays WAITING so ToFront can send the request
		// later.
		if (!isInFront)
			return;

		reqTileFlag = REQ_TILE_MOVE;
		MenuMgr.instance.MainChrom.waitingLabel.SetVisible(true);

		// The periodic loop is cancelled so it cannot run alongside this request; both the success
		// and error callbacks schedule it again.
		if (this.IsInvoking("autoUpdateMap"))
			this.CancelInvoke("autoUpdateMap");

        GameMain.instance().onReqWorldMap(this.reqBlockNames, new CallableAction(reqWorldMapOk), new DelegateCallable(moveReqWorldMapError));
	}
	
	private void computeLeftTopTile()
	{
		// Camera x in whole tiles plus one gives the left column; z is negated because rows grow
		// downward. Example: tile size 2 with camera at (5, -5) gives floor(2.5)+1 = 3 and
		// -ceil(-2.5)+1 = 3.
		nextDisplayTileStartX = (int)(Mathf.Floor(curCamera.transform.position.x *100 / ( this.tileWorldWidth * 100 )) + 1);
		nextDisplayTileStartY = (int)(-Mathf.Ceil(curCamera.transform.position.z *100 / ( this.tileWorldHeight * 100 )) + 1);
		DisplayRect = new Rect(nextDisplayTileStartX,nextDisplayTileStartY,
								screenTileWidth, screenTileHeight);
	}
	
	private void moveCamera(Vector3 trans)
	{
		Vector3 prevPs = curCamera.transform.position;
		curCamera.transform.Translate(trans, Space.World);
		
		Vector3 camPos = curCamera.transform.position;
		// The camera is clamped after translating, and the grid gets the actual clamped delta so
		// it stays in step with the camera.
		if (camPos.x < cameraMoveRange.x)
			camPos.x = cameraMoveRange.x;
		else if (camPos.x > cameraMoveRange.xMax)
			camPos.x = cameraMoveRange.xMax;
		
		if (camPos.z < cameraMoveRange.y)
			camPos.z = cameraMoveRange.y;
		else if (camPos.z > cameraMoveRange.yMax)
			camPos.z = cameraMoveRange.yMax;
		curCamera.transform.position = camPos;
		
		Vector3 groundPos = this.ground.transform.position;
		// The ground follows the camera so it always fills the view.
		groundPos.x = curCamera.transform.position.x;
		groundPos.z = curCamera.transform.position.z;
		this.ground.transform.position = groundPos;
		
		this.mapGrid.onCameraMoved(curCamera.transform.position.x - prevPs.x, curCamera.transform.position.z - prevPs.z);
	}
	
	/// <summary>
	/// Also serves as the error callback for UpdateMines. The state is reset only if it is AUTO, so
	/// a MOVE request in flight is not cleared.
	/// </summary>
	private void autoReqWorldMapError(string msg,string errorCode)
	{
		this.Invoke("autoUpdateMap", MapMemCache.UPDATE_DUARATION);
		if(reqTileFlag == REQ_TILE_AUTO)
			reqTileFlag = REQ_TILE_NONE;
	}
	
	/// <summary>
	/// The retry button calls moveReqWorldMap again with the unchanged block list. The periodic
	/// loop is still rescheduled first.
	/// </summary>
	private void moveReqWorldMapError(string msg,string errorCode)
	{
		this.Invoke("autoUpdateMap", MapMemCache.UPDATE_DUARATION);
		reqTileFlag = REQ_TILE_NONE;
		
	 	MenuMgr.instance.MainChrom.waitingLabel.SetVisible(false);
	 	string errorInfo;
	 	if(errorCode == fortress.SELSARENNet.NET_ERROR)
			errorInfo = Data.getArString("Error.Network_error");
		else
			errorInfo = UnityNet.localError(errorCode, msg, null);
        if (errorInfo != null)
            ErrorMgr.instance().PushError("", errorInfo, true, Data.getArString("FTE.Retry"), new DelegateCallable(moveReqWorldMap));
	}
	
	/// <summary>
	/// Shared success callback for both request kinds: it forces a relayout with the new data and
	/// schedules the next periodic refresh.
	/// </summary>
	public virtual void reqWorldMapOk()
	{
		MenuMgr.instance.MainChrom.waitingLabel.SetVisible(false);
		this.m_needUpdate = true;
		this.Invoke("autoUpdateMap", MapMemCache.UPDATE_DUARATION);
		reqTileFlag = REQ_TILE_NONE;
	}
	
	public virtual void UpdateTileCallback(HashObject _datas)
	{
        MineMgr.Instance().UpdateDatas(_datas);
		this.m_needUpdate = true;
	}
	
	/// <summary>
	/// The plane jumps by whole tiles so the pool follows the camera. Example: next 12, cur 10 and
	/// tile width 2 move the plane +4 in x.
	/// </summary>
	private void show()
	{
		float xMove = movePlane.transform.position.x + (this.nextDisplayTileStartX - this.curDisplayTileStartX) * tileWorldWidth;
		float zMove = movePlane.transform.position.z - (this.nextDisplayTileStartY - this.curDisplayTileStartY) * tileWorldHeight;
		Vector3 planePos = this.movePlane.transform.position;
		planePos.x = xMove;
		planePos.z = zMove;
		this.movePlane.transform.position = planePos;
		
		curDisplayTileStartX = nextDisplayTileStartX;
		curDisplayTileStartY = nextDisplayTileStartY;
		
		int i = 0;
		int j = 0;
		
		int curX = 0;
		int curY = 0;
		
		for(i = 0; i < screenTileWidth; i++)
		{
			curX = curDisplayTileStartX + i;
			
			for(j = 0; j < screenTileHeight; j++)
			{
				curY = curDisplayTileStartY + j;
				
				// The name l_{x}_t_{y} is the key that setTexture and HitSlot use to look the tile
				// up in MapMemCache.
				diplayTiles[i, j].obj.name = "l_" + curX +"_t_" + curY;
				this.setTexture(diplayTiles[i, j].obj, curX, curY);
			}
		}
		
		this.selectedTile.renderer.enabled = true;
	}
	
	public virtual void onTileInfoPopUpDismiss()
	{
		// Clearing this lets the next tap on the same tile open the popup again instead of
		// toggling it off.
		lastHitName = null;
	}
	
	public virtual void onTouchBegin(Vector2 touchPos)
	{
		if (ServiceLocator.GetNewFteMgr().IsDoingFte)
			return;

		TilePopUpManager tilePopUpMgr = (TilePopUpManager)tilePopUpManagerGo.GetComponent("TilePopUpManager");
		// Same check as the Touch overload below, but with GameMain's screen ratios. A touch
		// outside the popup hides it and deactivates the popup manager.
		if (tilePopUpMgr.IsPopUpVisiable())
		{
			Vector2 pos = touchPos;
			Rect popUpRect = tilePopUpMgr.GetPopUpRect();
			float horizRatio = GameMain.horizRatio;
			popUpRect.x *= horizRatio;
			popUpRect.width *= horizRatio;
			
			float vertRatio = GameMain.vertRatio;
			popUpRect.y *= vertRatio;
			popUpRect.height *= vertRatio;
			
			pos.y = Screen.height - pos.y;
			if (popUpRect.Contains(pos))
			{
				responseTouch = false;
				return;
			}
			pos.y = Screen.height - pos.y;
		}
		responseTouch = true;
		
		tilePopUpMgr.SetPopUpVisiable(false);
		tilePopUpManagerGo.SetActiveRecursively(false);
	}
	
	protected override void onTouchBegin(Touch touch)
	{
		if (ServiceLocator.GetNewFteMgr().IsDoingFte)
			return;

		TilePopUpManager tilePopUpMgr = (TilePopUpManager)tilePopUpManagerGo.GetComponent("TilePopUpManager");
		if (tilePopUpMgr.IsPopUpVisiable())
		{
			Vector2 pos = touch.position;
			Rect popUpRect = tilePopUpMgr.GetPopUpRect();
			// Here the ratios are derived from a 640x960 reference layout.
			float horizRatio = Screen.width/640f;
			popUpRect.x *= horizRatio;
			popUpRect.width *= horizRatio;
			
			float vertRatio = Screen.height/960f;
			popUpRect.y *= vertRatio;
			popUpRect.height *= vertRatio;
			
			pos.y = Screen.height - pos.y;
			if (popUpRect.Contains(pos))
			{
				responseTouch = false;
				return;
			}
			pos.y = Screen.height - pos.y;
		}
		responseTouch = true;
		
		tilePopUpMgr.SetPopUpVisiable(false);
		tilePopUpManagerGo.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Name of the tile whose popup was opened last; a second tap on that tile clears it instead of
	/// opening it again.
	/// </summary>
	private string lastHitName = null;
	protected override void HitSlot(RaycastHit raycastHit)
	{
		if (ServiceLocator.GetNewFteMgr().IsDoingFte)
			return;
		
		// Hidden tiles, which include tiles outside the map because setTexture disables them,
		// ignore taps.
		if (!responseTouch || raycastHit.transform.gameObject.renderer.enabled == false)
			return;
		
		if (isClickOnCoordinateBar(raycastHit.point) == true)
			return;
		SoundMgr.instance().PlayEffect("on_tap", false);
		if (lastHitName == raycastHit.transform.name)
				lastHitName = null;
		else
		{
			HashObject hitTileInfo = MapMemCache.instance().getTileInfoData(raycastHit.transform.name);
			// Tiles with no cached server info get no popup.
			if (hitTileInfo == null) return;
			lastHitName = raycastHit.transform.name;
			
			Vector3 selectedPos = selectedTile.transform.position;
			selectedPos.x = raycastHit.transform.position.x;
			selectedPos.z = raycastHit.transform.position.z;
			selectedTile.transform.position = selectedPos;
			
			float horizRatio = GameMain.horizRatio;
			float vertRatio = GameMain.vertRatio;
			
			Rect camPixelRect = curCamera.pixelRect;
			TilePopUpManager tilePopUpMgr = (TilePopUpManager)tilePopUpManagerGo.GetComponent("TilePopUpManager");
			tilePopUpMgr.Display(hitTileInfo);
			Rect popUpRect = tilePopUpMgr.GetPopUpDrawRect();
			popUpRect.width *= horizRatio;
			popUpRect.height *= vertRatio;
			float x = raycastHit.transform.position.x;
			// The popup is anchored at the tile's top edge, half a tile height up in z.
			float z = raycastHit.transform.position.z + this.tileWorldHeight / 2;
			
			Vector3 tileScreenPos = curCamera.WorldToScreenPoint(new Vector3(x, 0, z));
			float anchorX = tileScreenPos.x;
			float anchorY = tileScreenPos.y;
			// The coordinate bar is taken as 80 units of a 960-tall layout, scaled to the screen.
			// The anchor is pushed down so the popup clears the bar and the margin; otherwise, if
			// the tile's bottom edge is below the view, it is lifted by that overshoot.
			float coordinateBarHeight = 80f * Screen.height / 960;
			int minSafeY = (int)(camPixelRect.yMax - popUpRect.height - POP_INFO_EDGE - coordinateBarHeight);
			if (anchorY > minSafeY)
				anchorY = minSafeY;
			else
			{
				float bottomZ = z - this.tileWorldHeight;
				Vector3 bottomScreenPos = curCamera.WorldToScreenPoint(new Vector3(x, 0, bottomZ));
				if (bottomScreenPos.y < camPixelRect.y)
					anchorY += camPixelRect.y - bottomScreenPos.y;
			}
			
			// Keeps the popup, which is centred on the anchor, at least POP_INFO_EDGE pixels
			// inside both screen edges.
			int minSafeX = (int)(popUpRect.width/2 + POP_INFO_EDGE);
			if (anchorX < minSafeX)
				anchorX = minSafeX;
			else
			{
				int maxSafeX = (int)(Screen.width - popUpRect.width / 2 - POP_INFO_EDGE);
				if (anchorX > maxSafeX)
					anchorX = maxSafeX;
			}
			
			// If the anchor was moved, the camera pans by the same screen delta so the tile really
			// sits under the popup, and the view may then need new tiles.
			if (anchorX != tileScreenPos.x || anchorY != tileScreenPos.y)
			{
				Vector3 trans = getMoveWorldDis((int)tileScreenPos.x, (int)tileScreenPos.y, (int)anchorX, (int)anchorY);
				moveCamera(-trans);
				this.Repaint(false);
			}
			
			

            // Converts back to GUI units: the popup's left edge, and its top measured down from
            // the top of the screen.
            tilePopUpMgr.SetPopUpDrawPosition((anchorX - popUpRect.width / 2) / horizRatio, 
			                                  (Screen.height - anchorY - popUpRect.height) / vertRatio);
			MenuMgr.instance.MainChrom.HideAllList();
			tilePopUpManagerGo.SetActiveRecursively(true);
			tilePopUpMgr.SetPopUpVisiable(true);
		}
	}
	
	private void PlaySwitchAnim(GameObject _staticObj, GameObject _fakeObj, float _dura,HashObject slotInfo)
	{
	}
	
	private void CheckMiningFlag(GameObject _obj, HashObject _slotInfo)
	{
		if(_obj != null && _obj.transform.Find("flag") != null)
		{
			GameObject flag = _obj.transform.Find("flag").gameObject;
			// A nonzero flag result picks the texture: -3 is blue, -4 is red, and any other value
			// loads yellow_{value}.
			int tileFlag =  MapView.instance().checkFlag(_slotInfo, 60);
			if(tileFlag != 0 && flag != null)
			{
				flag.renderer.enabled = true;
				switch(tileFlag)
				{
				case -3:
					flag.renderer.material.mainTexture =  TextureMgr.instance().LoadLocalTexture("icon_map_view_flag_blue_1"
									, TextureType.LOCAL_RES) as Texture;
					break;
				case -4:
					flag.renderer.material.mainTexture = TextureMgr.instance().LoadLocalTexture("icon_map_view_flag_red_1"
									, TextureType.LOCAL_RES) as Texture;
					break;
				default:
					flag.renderer.material.mainTexture = TextureMgr.instance().LoadLocalTexture("icon_map_view_flag_yellow_" + tileFlag
									, TextureType.LOCAL_RES) as Texture;
					break;
				}
			}
		}
	}
	
	private GameObject FindNamedChildObj(GameObject curTile, string name)
	{
		// Transform.Find returns null for a missing child, so a tile prefab without the named
		// child throws here.
		return curTile.transform.Find(name).gameObject;				
	}
	
	private void setTexture(GameObject obj, int infoX, int infoY)
	{
		// All children start hidden, so a coordinate outside the map leaves the tile invisible and
		// it cannot be tapped.
		this.setGameObjectVisibleRecursively(obj, false);
		
		if ((infoX <= 0) || (infoY <= 0) || (infoX > 800) || (infoY > 800))
			return;
		
		bool isFromServer = false;
		TileInfo tileInfo = new TileInfo();
		int tileId = -1;
		
		// Cached server data for this tile's name is used first; local MapData is used only when
		// nothing is cached, and in that case tileId stays -1.
		HashObject serverData = MapMemCache.instance().getTileInfoData(obj.name);
		if (serverData == null)
			tileInfo = MapData.getInstance().GetTileInfo(infoX, infoY);
		else
		{
			isFromServer = true;
			tileInfo.iType = Global.INT32(serverData["tileType"].Value);
			tileInfo.iLevel = Global.INT32(serverData["tileLevel"].Value);
			tileInfo.iUserId = Global.INT32(serverData["tileUserId"].Value);
			tileId = Global.INT32(serverData["tileId"]);
		}
		
		obj.renderer.enabled = true;
		GameObject flag = this.FindNamedChildObj(obj, "flag");
		GameObject castarObj = this.FindNamedChildObj(obj, "castar");
		GameObject tileFlagObj = this.FindNamedChildObj(obj, "TileFlag");
		
		if (tileInfo.iType == -1)
			return;
		
		// Server tiles that MineMgr reports as mines are drawn as type 60, whatever their stored
		// type.
		if (isFromServer && MineMgr.Instance().IsMineTile(tileId))
		{
			tileInfo.iType = 60;
		}
		
		obj.renderer.enabled = true;
		string path = "w_" + tileInfo.iType;
		int level = 1;
		int curSkinId = 0;
		int prestige = 0;
		
		bool showLevel = false;
		switch (tileInfo.iType)
		{
			case 51:
				if (tileInfo.iUserId == 0)
				{
					path = "Barbarian";
					// Tile levels fall into three image tiers: 1-3 gives 1, 4-6 gives 2 and 7 or
					// more gives 3. Example: level 5 gives Barbarian_2_1.
					if (tileInfo.iLevel <= 3)
						level = 1;
					else if (tileInfo.iLevel <= 6)
						level = 2;
					else
						level = 3;

					showLevel = displayTileLevel;
					obj.renderer.material.mainTexture = TextureMgr.instance().LoadTexture(path + "_" + level + "_" + "1", 
			           			TextureType.BUILDING) as Texture;
				}
				else
				{
					HashObject userInfo = MapMemCache.instance().getUserInfoData(
					                                                     "u" + tileInfo.iUserId);
					if (userInfo != null)
					{
						if (userInfo["cas"] != null)
						{
							int casId = Global.INT32(userInfo["cas"]);
							if (casId > 0)
							{
								castarObj.renderer.material.mainTexture = TextureMgr.instance().LoadLocalTexture("world_castar_icon"
									, TextureType.LOCAL_RES) as Texture;
																
								castarObj.renderer.enabled = true;
							}
						}
						
						curSkinId = Global.INT32(userInfo["r"]);
						// A w value of 2 or 3 selects image level 0. Otherwise the level comes
						// from the building image name, clamped to 1..3; if userInfo is missing,
						// level stays 1 and the skin stays 0.
						if (Global.INT32(userInfo["w"]) == 2 || Global.INT32(userInfo["w"]) == 3)
							level = 0;
						else
						{//player lv
							string skinLv = GDS_Building.instance().getBuildingImgName(0, tileInfo.iLevel);
							if (skinLv != null)
								level = Global.INT32(skinLv);
							if (level < 1) level = 1;
							if (level >= 3) level = 3;
						}
				}
				
				if (isFromServer)
				{
					// For player cities from the server, the badge shows only when the building
					// data gives a prestige above 0.
					HashObject building_data = GDS_Building.instance().getPrestigeDataFromRealLv(0, tileInfo.iLevel);
					prestige = Global.INT32(building_data["prestige"]);	
					showLevel = prestige > 0;
				}
				
				// A tileImgName of city_99 forces skin 99. Other server cities use the owner's r
				// value as the skin, and cities from local data use the fixed w_50_1_1 image.
				if (serverData != null && serverData["tileImgName"] != null
				    && Global.GetString(serverData["tileImgName"].Value) == "city_99")
				{
					int skin_id = 99;
					obj.renderer.material.mainTexture = TextureMgr.instance().LoadTexture(path + "_" + level + "_1_" + skin_id,
					           TextureType.BUILDING) as Texture;
				}
				else if (isFromServer)
					obj.renderer.material.mainTexture = TextureMgr.instance().LoadTexture(path + "_" + level + "_" + "1_" + curSkinId,
						TextureType.BUILDING) as Texture;
				else
					obj.renderer.material.mainTexture = TextureMgr.instance().LoadTexture("w_50_1_1",
			           			TextureType.BUILDING) as Texture;
			
			}
			break;
		case 0:
			level = 1;
			showLevel = false;
			obj.renderer.material.mainTexture = TextureMgr.instance().LoadTexture(path + "_" + level + "_" + "1",
											           		TextureType.BUILDING) as Texture;
			break;
		case 60:
			// FetchMineTexture reads _tmpMineData, so this must be set just before calling it.
			_tmpMineData = MineMgr.Instance().GetMineById(tileId);
			string texName = this.FetchMineTexture();
			obj.renderer.material.mainTexture = TextureMgr.instance().LoadTexture(texName,
			           TextureType.BUILDING) as Texture;
			break;
		default:
			if (tileInfo.iLevel <= 3)
				level = 1;
			else if (tileInfo.iLevel <= 6)
				level = 2;
			else
				level = 3;
			showLevel = displayTileLevel;
			obj.renderer.material.mainTexture = TextureMgr.instance().LoadTexture(path + "_" + level + "_" + "1",
			           TextureType.BUILDING) as Texture;
			break;
		}
		
		// Alliance cities replace any texture chosen above and never show a level badge.
		if (AllianceCityMgr.Instance().IsAllianceCity(tileId))
		{
			showLevel = false;
			path = FetchAllianceCityTexture(tileId);
			obj.renderer.material.mainTexture = TextureMgr.instance().LoadTexture(path,
				TextureType.BUILDING) as Texture;
		}
		
		if (isFromServer)
		{
			// Flag codes: -1 and -3 are blue, -2 and -4 are red, and -5 shows the TileFlag child
			// instead of the flag. Any other nonzero code loads the numbered yellow flag.
			int tileFlag =  MapView.instance().checkFlag(serverData, tileInfo.iType);
			if (tileFlag != 0)
			{
				switch (tileFlag)
				{
					case -1:
					case -3:
						flag.renderer.material.mainTexture = TextureMgr.instance().LoadLocalTexture("icon_map_view_flag_blue_1"
									, TextureType.LOCAL_RES) as Texture;
						flag.renderer.enabled = true;
						break;
					case -2:
					case -4:
						flag.renderer.material.mainTexture = TextureMgr.instance().LoadLocalTexture("icon_map_view_flag_red_1"
									, TextureType.LOCAL_RES) as Texture;
						flag.renderer.enabled = true;
						break;
					case -5:
						tileFlagObj.renderer.enabled = true;		
						flag.renderer.enabled = false;
						break;
					default:
						flag.renderer.material.mainTexture = TextureMgr.instance().LoadLocalTexture("icon_map_view_flag_yellow_" + tileFlag
									, TextureType.LOCAL_RES) as Texture;
						flag.renderer.enabled = true;
						break;
				}
			}
		}
		
		// The badge gets the tile's real level, not the 1..3 image tier.
		if (showLevel)
		{
			GameObject levelObj = this.FindNamedChildObj(obj, "level");
			this.showLevelObj(levelObj, tileInfo.iLevel, prestige);
		}
	}
	
	private string FetchAllianceCityTexture(int tileId)
	{
		AllianceCityData allianceCity = AllianceCityMgr.Instance().GetCityByTileId(tileId);
		// Alliance city levels group in threes: 1-3 give phase 1 and 4-6 give phase 2. Example:
		// level 7 gives 6/3+1 = 3, so w_70_3_1.
		int phase = (allianceCity.cityLevel - 1) / 3 + 1;
		return "w_70_" + phase + "_1";
	}
	
	private string FetchMineTexture()
	{
		string tname = "w_60_11_1";
		int iCate = 0;
		long rr = 0;
		
		iCate = _tmpMineData.tileCate;
		rr = _tmpMineData.rRs;

		// disorder is 1 when the remaining amount is above the drain threshold for category 1
		// (poor) or 2 (rich), and 2 otherwise. Example: category 2 above RichDrain gives
		// w_60_21_1. The initial name is always replaced.
		int disorder = 2;
		if (iCate == 1 && rr > MineMgr.Instance().PoorDrain
		    || iCate == 2 && rr > MineMgr.Instance().RichDrain)
			disorder = 1;
		
		tname = string.Format("w_60_{0}{1}_1", iCate, disorder);
		return tname;
	}
	
	public override void ToFront()
	{
		// Restores white ambient light and turns the map back on, with the popup and drag grid
		// still hidden.
		RenderSettings.ambientLight = new Color(1, 1, 1, 0);
		isInFront = true;
		ResetState();
		this.gameObject.SetActiveRecursively(true);
		tilePopUpManagerGo.SetActiveRecursively(false);
		this.mapGrid.gameObject.SetActiveRecursively(false);

		curCamera.active = true;
		ground.active = true;
		selectedTile.active = true;
		m_mapMoveAnimMgr.SetFront(true);
		m_mapMoveAnimMgr.ActiveAll();
		
		// Builds a block list if none exists yet. A list left WAITING while in the background is
		// sent now; otherwise the periodic loop is started.
		if (this.reqBlockNames.length <= 0)
			this.constructReqTile();
			
		if (REQ_TILE_WAITING == this.reqTileFlag)
			this.moveReqWorldMap();
		else
			this.autoUpdateMap();
		
		 // Clears the cache and repaints, so anything fetched before the map went to the back is
		 // requested again.
		 Repaint(true);
	}
	
	public override void ToBack()
	{
		isInFront = false;
		this.gameObject.SetActiveRecursively(false);
		tilePopUpManagerGo.SetActiveRecursively(false);
		this.mapGrid.gameObject.SetActiveRecursively(false);
		TilePopUpManager tilePopUpMgr = (TilePopUpManager)tilePopUpManagerGo.GetComponent("TilePopUpManager");
		tilePopUpMgr.SetPopUpVisiable(false);
		
		curCamera.active = false;
		ground.active = false;
		selectedTile.active = false;
		m_mapMoveAnimMgr.SetFront(false);
		m_mapMoveAnimMgr.DeactiveAll();
		
		// Stops the periodic refresh while the map is in the background.
		this.CancelInvoke("autoUpdateMap");
	}
	
	public virtual void setBirdToChildTransform(GameObject obj)
	{
		// 设置玩家主城飞行位置
		Vector3 oldPs = obj.transform.localPosition;
		// Reparents to the moving plane and restores the local position, so the object shifts with
		// the tiles whenever show() moves the plane.
		obj.transform.parent = this.movePlane.transform;
		
		obj.transform.localPosition = oldPs;
	}
	
	protected virtual void showLevelObj(GameObject levelObj, int level, int prestige)
	{
		GameObject star = levelObj.transform.Find ("prestigeLv").gameObject;
		GameObject level_l = levelObj.transform.Find ("level_l").gameObject;
		GameObject level_h = levelObj.transform.Find ("level_h").gameObject;
		// Shield background. Prestige above 0 shows Star{n} and hides the digits; otherwise the
		// level is split into a tens part and a units digit.
		levelObj.renderer.material.mainTexture = TextureConfig.instance ().LoadTextureByPath (
							"Textures/UI/Level/Shield", TextureType.COMMON_GRAPHICS) as Texture;
		levelObj.renderer.enabled = true;
		
		if (prestige > 0)
		{
			star.renderer.enabled = true;
			level_l.renderer.enabled = false;
			level_h.renderer.enabled = false;
			star.renderer.material.mainTexture = TextureMgr.instance ().LoadTexture (
						"Textures/UI/Level/Star" + prestige.ToString()) as Texture;
		}
		else
		{
			star.renderer.enabled = false;
			// Example: level 27 loads lv2 and lv7 and shifts the units digit to x -0.0015. A
			// single digit hides the tens object and is centred at x 0.
			int curLevelh = level/10;
			int curLevell = level%10;
		
			if (curLevelh > 0)
			{
				level_h.renderer.enabled = true;
				float lx = -0.0015f;
				Vector3 levelLPos = level_l.transform.localPosition;
				levelLPos.x = lx;
				level_l.transform.localPosition = levelLPos;
			
				level_h.renderer.material.mainTexture = TextureMgr.instance ().LoadTexture (
						"Textures/UI/Level/lv" + curLevelh.ToString()) as Texture;
			}
			else
			{
				level_h.renderer.enabled = false;
			
				int lx = 0;
				Vector3 levelLPos = level_l.transform.localPosition;
				levelLPos.x = lx;
				level_l.transform.localPosition = levelLPos;
			}
		
			level_l.renderer.material.mainTexture = TextureMgr.instance ().LoadTexture (
						"Textures/UI/Level/lv" + curLevell.ToString()) as Texture;
			level_l.renderer.enabled = true;
		}
	}
	
	private bool isClickOnCoordinateBar(Vector3 pos)
	{
		CoordinateBar cBarInst = MenuMgr.instance.MainChrom.coordinateBar;

		if (cBarInst != null)
		{
			// Converts the world hit point through Camera.main. The threshold is the bar's height
			// taken from the top of a 960-tall layout; for example, a bar height of 80 on a
			// 960-pixel screen gives 880, and points above that count as on the bar.
			pos = Camera.main.WorldToScreenPoint(pos);
			
			int coordinateBarY = (int)((960 - cBarInst.rect.height) * Screen.height / 960f);
			return pos.y > coordinateBarY;
		}
		else
			return false;
	}
	
	public virtual GameObject GetTilePopupManagerGameobject()
	{
		return tilePopUpManagerGo;
	}

	protected override void actScale()
	{
	}
}
