/*
 * Describes one UI element of a step, filled from raw data by mergeDataFrom. It holds the type,
 * rect, action, group, text alignment, localised text and belowMask flag. ElementFactory reads
 * these fields to build and style the element.
 */
using System; 
using UnityEngine;
	
	
[Serializable]
public class ElementVO : FTEBaseVO{
    public string type;//类型
    public Rect rect;//坐标
    public string action;//点击事件
    
    //ui 组
    public string group;
    //是否可视
    public bool visible = true;
    //text messages
    public string text;
    //text content alignment
    public TextAnchor textAlignment = TextAnchor.UpperLeft;
    //font
    public FontType font;
    //draw above or below the step mask
    public bool belowMask;
        
    public ElementVO():base(){
    }
    public override void mergeDataFrom(object src){
        base.mergeDataFrom(src);
        type = getString("type");
        // The rect is rebuilt on every merge from the rect.x, rect.y, rect.width and rect.height
        // keys.
        rect = new Rect();
        rect.x = getInt("rect.x");
        rect.y = getInt("rect.y");
        rect.width = getInt("rect.width");
        rect.height = getInt("rect.height");
        action = getString("action");
        group = getString("group");
        resetTextAlign();
        text = fortress.Data.getArString(fortress.Global.GetString(rawData["textPath"]));
        // The FTE.NPC_End_2 text is fetched again with the beginner protection day count as a
        // format argument, which replaces the first lookup.
        if(fortress.Global.GetString(rawData["textPath"]) == "FTE.NPC_End_2") text = fortress.Data.getArString(fortress.Global.GetString(rawData["textPath"]), new string[]{fortress.Data.BeginnerProtectDays + string.Empty});
        // Only a stored boolean true sets belowMask; strings or numbers leave it false.
        belowMask = object.Equals(getValue("belowMask"), true) ? true:false;
    }
    
    public virtual void resetTextAlign(){
        // The key is spelled textAligh. Matching ignores case, and an unknown or empty value
        // leaves textAlignment unchanged.
        string align = getString("textAligh");
        if(!string.IsNullOrEmpty(align))
	  align = align.ToLower();
        switch(align){
	  case "middlecenter":
	    textAlignment = TextAnchor.MiddleCenter;
	    break;
	  case "middleright":
	    textAlignment = TextAnchor.MiddleRight;
      	    break;
	  case "middleleft":
	    textAlignment = TextAnchor.MiddleLeft;
      	    break;
	  case "upperleft":
	    textAlignment = TextAnchor.UpperLeft;
      	    break;
	  case "uppercenter":
      	    textAlignment = TextAnchor.UpperCenter;
      	    break;
        }
    }

    public virtual void initDefaultGroup(string defv){
        // Fills the group only when it is unset; an empty string counts as set.
        if(group == null) group = defv;
    }
}
