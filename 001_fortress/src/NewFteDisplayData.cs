/*
 * Holds the settings for one guide step, built by BuildFromJson, which creates an instance and
 * fills it with ParseJson. ParseJson mostly reads a value only when its key is present and
 * otherwise keeps the field initializer. A few flags are reset to false or true explicitly, and
 * some companion keys are read only when their controlling flag key exists. Dialog and indicator
 * text are stored as private keys and resolved through fortress.Data.getArString each time the
 * public property is read.
 */
using System;
using UnityEngine;

public class NewFteDisplayData {
	
	public bool isNGUIFte;
	public bool isNGUITab;
	
	public bool hasDialog = false;
	public string dialogAvatar = String.Empty;
	/// <summary>
	/// A lookup key, not display text; read it through dialogContent.
	/// </summary>
	private string dialogContentKey = String.Empty;
	public string dialogLayout = String.Empty;
	public bool hasNextArrow = false;
	public bool hasPlayButton = false;
	
	
	public bool hasArrow = false;
	public string arrowLayout = String.Empty;
	
	public bool isTileObject = false;
	
	
	
	public bool hasHighlight = false;
	public string highLightLayout = String.Empty;
	
	
	public HashObject StepDoneFunctionParams = null;
	public UIObject traceObj = null;
	public GameObject traceObjGo = null;
	public float waitTime = 0;
	
	public string traceObjName = String.Empty;
	/// <summary>
	/// ParseJson never sets this, so it stays "UIObject" unless changed after parsing.
	/// </summary>
	public string traceObjType = "UIObject";
	
	public bool hasDragIndicator = false;
	private string indicateTextKey = String.Empty;
	
	public string dragDroppedTargetName = String.Empty;
	public string dragTraceTargetType = String.Empty;
	public string dragTraceSourceType = String.Empty;
	
	public string stepDelegateReciverName = String.Empty;
	public string stepDoneDelegateStr = String.Empty;
	
	/// <summary>
	/// Resolved on every read, so the result follows whatever string table fortress.Data holds at
	/// that moment.
	/// </summary>
	public string indicateText{
		get{ return fortress.Data.getArString(indicateTextKey); }
	}
	
	public string dialogContent{
		get{ return fortress.Data.getArString(dialogContentKey); }
	}
	
	public static NewFteDisplayData BuildFromJson(HashObject jsonData){
		NewFteDisplayData tempData = new NewFteDisplayData();
		tempData.ParseJson(jsonData);
		
		return tempData;
	}
	
	void ParseJson(HashObject jsonData){
		
		//NGUI Fte flag
		if(jsonData["IsNGUIFte"] != null){
			isNGUIFte =  fortress.Global.ToBool(jsonData["IsNGUIFte"]);
		}
		else{
			isNGUIFte = false;
		}
		
		// NGUI tab flag
		if(jsonData["IsNGUITab"] != null){
			isNGUITab =  fortress.Global.ToBool(jsonData["IsNGUITab"]);
		}
		else{
			isNGUITab = false;
		}
		
		//is dialog fte
		if(jsonData["HasDialog"] != null){
			hasDialog = fortress.Global.ToBool(jsonData["HasDialog"]);
			// When the HasDialog key exists but HasNextArrow is absent, the next arrow defaults to
			// shown. Without HasDialog, it stays false along with every other dialog field.
			if(jsonData["HasNextArrow"] != null){
				hasNextArrow = fortress.Global.ToBool(jsonData["HasNextArrow"]);
			}
			else{
				hasNextArrow = true;
			}

			if(jsonData["HasPlayButton"] != null){
				hasPlayButton = fortress.Global.ToBool(jsonData["HasPlayButton"]);
			}
			else{
				hasPlayButton = false;
			}
			if(jsonData["HasPlayButton"] != null){
				hasPlayButton = fortress.Global.ToBool(jsonData["HasPlayButton"]);
			}		
			// The avatar, content key and layout are read whenever HasDialog exists, even if its
			// value is false.
			dialogAvatar = fortress.Global.ToString(jsonData["DialogAvatar"]);
			dialogContentKey = fortress.Global.GetString(jsonData["DialogContent"]);
			dialogLayout = fortress.Global.GetString(jsonData["DialogLayout"]);
		}
		
		//is a fte for TiledObject
		if(jsonData["IsTileObject"] != null){
			isTileObject =  fortress.Global.ToBool(jsonData["IsTileObject"]);
		}
		else{
			isTileObject = false;
		}
		
		//parse arrow data
		if(jsonData["HasGuideArrow"] != null){
			hasArrow = fortress.Global.ToBool(jsonData["HasGuideArrow"]);
			// The layout is read whenever the HasGuideArrow key exists, regardless of its boolean
			// value.
			arrowLayout = fortress.Global.GetString(jsonData["GuideArrowLayout"]);
		}
		
		//parse step done params
		if(jsonData["StepDoneFunctionName"] != null){
			stepDoneDelegateStr = fortress.Global.GetString(jsonData["StepDoneFunctionName"]);
			stepDelegateReciverName = fortress.Global.GetString(jsonData["StepDoneReciver"]);
			// Without this key the parameters stay null, so consumers must handle a missing params
			// object.
			if(jsonData["StepDoneFunctionParams"] != null){
				StepDoneFunctionParams = jsonData["StepDoneFunctionParams"];
			}
		}
		else{
			// Both delegate strings are cleared when no step-done function is given, so a receiver
			// name is only kept alongside a function name.
			stepDoneDelegateStr = String.Empty;
			stepDelegateReciverName = String.Empty;
		}
		//parse highlight data
		if(jsonData["HasHighlightBorder"] != null){
			hasHighlight = fortress.Global.ToBool(jsonData["HasHighlightBorder"]);
			highLightLayout = fortress.Global.GetString(jsonData["HighlightLayout"]);
			
		}
		
		//parse trace target
		if(jsonData["TraceUIObject"] != null){
			traceObjName =  fortress.Global.GetString(jsonData["TraceUIObject"]);
		}
		
		//parse drag indicator flag
		if(jsonData["HasDragIndicator"] != null){
			hasDragIndicator = fortress.Global.ToBool(jsonData["HasDragIndicator"]);
			// The indicator key is stored only here; without HasDragIndicator, indicateText
			// resolves the initial empty key.
			indicateTextKey = fortress.Global.GetString(jsonData["IndicatorText"]);
		}
		
		//parse drag and drop indicator
		if(jsonData["TraceDragDroppedTargetObj"] != null){
			dragDroppedTargetName = fortress.Global.GetString(jsonData["TraceDragDroppedTargetObj"]);
			dragTraceTargetType = fortress.Global.GetString(jsonData["TraceTargetType"]);
			dragTraceSourceType = fortress.Global.GetString(jsonData["TraceSourceType"]);
		}
		
		// ParseJson leaves the trace object unresolved, with only its name recorded in
		// traceObjName.
		traceObj = null;
		
		//parse wait time
		if(jsonData["WaitTime"] != null){
			// Reads the raw Value of the node rather than the node itself, unlike the other
			// fields.
			waitTime = fortress.Global.FLOAT(jsonData["WaitTime"].Value);
		}
		
	}
}
