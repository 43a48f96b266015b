using System;
using System.Linq;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;
using Debug = System.Diagnostics.Debug;

[System.Serializable]
public class NewFteMgr {
	[NonSerialized]
	public static bool IsEnterGame = false;

	[NonSerialized]
	public const string FtesPath = "Data/Ftes/";

	[NonSerialized]
	public const string FtesFileName = "NewFtes";

	[NonSerialized]
	public const string ArrayItemFlag = "arrayItem";

	public NewFteMgr() {
	}

	// for disable fte
	[NonSerialized]
	public static bool IsOpenFte = true;

	// if new fte is running and this function return true then the menu event will be discard
	public virtual bool IsForbidMenuEvent {
		get { return false; }
	}

	// it's to init the Fte data including the states of whether a fte step is completed. 
	public virtual void InitDatas() {
	}

	public virtual bool IsAllFteCompleted {
		get { return false; }
	}

	public virtual bool IsNotFTEComplete(int stepId) {
		return false;
	}

	// Draw the Fte
	public virtual void Draw() {
	}

	public virtual void Update() {
	}

	public virtual void OnTraceDragDropBegin(string dragObjMemName, object parent) {
	}

	public virtual void OnTraceDragDropDone(UIObject dragingObj, object tgtPosition) {
	}

	// is FTE in process
	public virtual bool IsDoingFte {
		get { return false; }
	}

	// register to transmitt data
	public virtual void RegisterDataTransmit(object entryObj, Type condType, ICallable callback) {
	}

	// register to listen the bebinging of drag and drop
	public virtual void RegisterDragDropBegin(ICallable callbakc) {
	}

	// unregister to listen the bebinging of drag and drop
	public virtual void UnregisterDragDropBegin(ICallable callbakc) {
	}

	// register to listen the ending of drag and drop
	public virtual void RegisterDragDropDone(
		Action<UIObject, string> callbakc) {
	}

	// unregister to listen the ending of drag and drop
	public virtual void UnregisterDragDropDone(
		Action<UIObject, string> callbakc) {
	}

	public virtual void UnityNetReqFteStepFinish(int fteId, int stepId) {
	}

	public virtual void UnityNetReqFteFinish(int fteId) {
	}

	public virtual bool IsFteCompleted(int fteId) {
		return false;
	}

	public virtual void OnClickWorldMap(HashObject _slotInfo) {
	}

	public virtual void OnClickCity(City cityInfo) {
	}

	// free fte data refrence
	public virtual void Free() {
	}

	// return true if need to server to comlete fte
	public virtual bool CheckNeedFteLocalServer(string url, WWWForm form,
		ICallable okFunc, ICallable errorFunc) {
		// This always returns false, so no request is ever reported as needing local completion.
		return false;
	}

	public virtual void OnTabChangedIndex(ToolBar toolbar, int index) {
	}

	// Get UIObject member from member name like Square.C.HeadString
	public static UIObject GetMenuMemberObject(
		string hierarchyMemberName) {
		// The path splits on dots, so "Square.C.HeadString" becomes Square, C and HeadString.
		var path = hierarchyMemberName.Split(".".ToCharArray());

		if (path.Length == 0) {
			return null;
		}

		// The first segment names a menu. An unknown menu throws ArgumentException rather than
		// returning null, so tutorial data with a bad root fails loudly.
		object to = UtilityTools.GetMenuObject(path[0]);

		var parent = to;

		if (to == null) {
			throw new ArgumentException("A wrong hierarchyMemberName: " +
										hierarchyMemberName);
		}

		// Walking starts at index 1 because segment 0 was already resolved as the menu. Each
		// segment resolves against the previous result.
		for (int i = 1; i < path.Length; i++) {
			to = GetClassMemberObject(parent, path[i]);
			parent = to;
		}

		// A path that ends on something other than a UIObject yields null, not an exception.
		return to as UIObject;
	}

	// get popup member from it's path
	public static UIObject GetTilePopupObject(
		string hierarchyMemberName) {

		var path = hierarchyMemberName.Split(".".ToCharArray());

		if (path.Length == 0) {
			return null;
		}

		// The popup path starts at index 0 because its root is the cached popup component, not a
		// named segment. A missing manager returns null instead of throwing.
		TilePopUpManager popupMgr = GameMain.instance().GetTilePopupManager();

		if (popupMgr == null) {
			return null;
		}
		var cache = popupMgr.GetOldTilePopUpCom() as
			object;

		object to = cache;

		for (int i = 0; i < path.Length; i++) {
			to = GetClassMemberObject(to, path[i]);
		}

		return to as UIObject;
	}

	// return the eigher the Hierarchy Object or the array item
	[DuckTyped()]
	public static object GetClassMemberObject(
		object parent, string name) {
		// Handle ref to array item
		if (name.Contains(ArrayItemFlag)) {
			// The index comes from the segment text via UtilityTools.GetNumberInt. Any segment
			// containing the flag is treated as an element lookup.
			int index = UtilityTools.GetNumberInt(name);

			// Undock the data
			object item = null;

			if (parent is object[]) {
				// An index outside the array throws here. It is not turned into null.
				item = (parent as object[]).GetValue(index);
			} else if (parent is Array) {
				item = (parent as Array)[index];
			}
			else if (parent as ScrollView) {
				(parent as ScrollView).scrollAble = false;
				item = (parent as ScrollView).getUIObjectAt(index) as
					UIObject;
			} else if (parent as ScrollList) {
				(parent as ScrollList).updateable = false;
				item = (parent as ScrollList).GetItem(index);
			} else if (parent as ToolBar) {
				// For a toolbar the index is ignored and the toolbar itself is returned.
				item = parent;
			}

			// A parent of any other type, including null, gives null.
			return item;
		} else // Handle reference to member which is not array item
		{
			return UtilityTools.GetClassMemberObject(parent, name);
		}
	}
}
