/*
 * Builds on-screen UI elements from ElementVO descriptions, with one branch per element type. Each
 * branch creates the element, runs its Sys_Constructor, and copies text and placement. Several
 * types are styled through fillGUIStyle, which reads border, padding, alignment and state colours
 * from the raw data. Buttons, hands, lights and blue next buttons also give the ElementVO a
 * default group of "next" when none was set. getInstance hands out one shared factory.
 */
using System; 
using UnityEngine;

[Serializable]
public class ElementFactory  {
    
    protected static ElementFactory _instance;
    /// <summary>
    /// Creates the shared factory on the first call and returns the same one afterwards.
    /// </summary>
    public static ElementFactory getInstance(){
        if(_instance == null) _instance = new ElementFactory();
        return _instance;
    }
    
    public virtual UIElement creatElement(ElementVO elvo){
        UIElement el = null;
        SimpleUIElement simpleEl = null;
        string type = elvo.type;
        
        // An unknown type returns null. Callers must handle null.
        if (type == FTEConstant.ElementType.ET_Label) {
	      simpleEl = new SimpleLabel();
	      simpleEl.Sys_Constructor();
	      simpleEl.txt = elvo.text;
	      fillGUIStyle(simpleEl.mystyle, elvo);
	      el = simpleEl;
	      simpleEl.rect = elvo.rect;
	      // The font is replaced only when the raw data has a fontType entry; labels get no
	      // fallback font.
	      if(elvo.rawData["fontType"] != null)
		simpleEl.font = FontMgr.GetFontType(fortress.Global.GetString(elvo.rawData["fontType"]));
        } else if (type == FTEConstant.ElementType.ET_Texture) {
	      SimpleTexture2D simpleTexture = null;
	      simpleTexture = new SimpleTexture2D();
	      simpleTexture.texturePath = elvo.getString("texturePath");
	      // Textures take their position from top-level x and y keys and their size from setWH,
	      // not from elvo.rect. They get no GUIStyle.
	      simpleTexture.rect.x = elvo.getInt("x");
	      simpleTexture.rect.y = elvo.getInt("y");
	      simpleTexture.setWH(elvo.getInt("w"),elvo.getInt("h"));
	      el = simpleTexture;
        } else if (type == FTEConstant.ElementType.ET_Button) {
	      FTEActionButton clickBtn = null;
	      simpleEl = new FTEActionButton();
	      simpleEl.Sys_Constructor();
	      simpleEl.txt = elvo.text;
	      clickBtn = simpleEl as FTEActionButton;
	      clickBtn.clickParam = elvo.getString("action");
	      // Centred text is forced first. resetTextAlign then reapplies any textAligh value from
	      // the data, so a configured alignment still wins before fillGUIStyle copies it.
	      elvo.textAlignment = TextAnchor.MiddleCenter;
	      elvo.resetTextAlign();
	      fillGUIStyle(simpleEl.mystyle, elvo);
	      // Unlike the other types, a button without a fontType falls back to Hua_lian_Kai_Body.
	      if(elvo.rawData["fontType"] != null)
		clickBtn.font= FontMgr.GetFontType(fortress.Global.GetString(elvo.rawData["fontType"]));
	      else
		clickBtn.font = FontType.Hua_lian_Kai_Body;
	      
	      el = simpleEl;
	      simpleEl.rect = elvo.rect;
	      
	      // The default group is applied after the element is built; a group already read from
	      // data is kept.
	      elvo.initDefaultGroup("next");
        } else if (type == FTEConstant.ElementType.ET_FloatText) {
	      FloatText floatText = new FloatText();
	      floatText.Sys_Constructor();
	      floatText.wholeText = elvo.text;
	      if(elvo.rawData["fontType"] != null)
		floatText.font = FontMgr.GetFontType(fortress.Global.GetString(elvo.rawData["fontType"]));
	      fillGUIStyle(floatText.mystyle, elvo);
	      floatText.rect = elvo.rect;
	      // FloatText and FTEStoryText get Init(elvo) after their style and rect are set;
	      // TypingText gets no Init call.
	      floatText.Init(elvo);
	      el = floatText;
        } else if (type == FTEConstant.ElementType.ET_StoreText) {
	      FTEStoryText storeText = new FTEStoryText();
	      storeText.Sys_Constructor();
	      storeText.txt = elvo.text;
	      if(elvo.rawData["fontType"] != null)
		storeText.font = FontMgr.GetFontType(fortress.Global.GetString(elvo.rawData["fontType"]));
	      fillGUIStyle(storeText.mystyle, elvo);
	      storeText.rect = elvo.rect;
	      storeText.Init(elvo);
	      el = storeText;
        } else if (type == FTEConstant.ElementType.ET_TypingText) {
	      TypingText typingText = new TypingText();
	      typingText.Sys_Constructor();
	      typingText.wholeText = elvo.text;
	      if(elvo.rawData["fontType"] != null)
		typingText.font = FontMgr.GetFontType(fortress.Global.GetString(elvo.rawData["fontType"]));
	      fillGUIStyle(typingText.mystyle, elvo);
	      typingText.rect = elvo.rect;
	      el = typingText;
        } else if (type == FTEConstant.ElementType.ET_NpcView) {
	      NPCView npcView = new NPCView();
	      npcView.Sys_Constructor();
	      npcView.Init(elvo);
	      el = npcView;
        } else if (type == FTEConstant.ElementType.ET_Hand) {
	      HandView handView = new HandView();
	      handView.Sys_Constructor();
	      handView.Init(elvo);
	      el = handView;
	      elvo.initDefaultGroup("next");
        } else if (type == FTEConstant.ElementType.ET_Light) {
	      FTELight lightView = new FTELight();
	      lightView.Sys_Constructor();
	      lightView.Init(elvo);
	      elvo.initDefaultGroup("next");
	      el = lightView;
        } else if (type == FTEConstant.ElementType.ET_BlueNext) {
	      FTEBlueNextButton btn = new FTEBlueNextButton();
	      btn.Sys_Constructor();
	      btn.Init(elvo);
	      // An empty or missing text falls back to the localised Common.Next_Button string.
	      if(!string.IsNullOrEmpty(elvo.text))
		btn.txt = elvo.text;
	      else
		btn.txt = fortress.Data.getArString("Common.Next_Button");
	      elvo.initDefaultGroup("next");
	      el = btn;
        } else if (type == FTEConstant.ElementType.ET_END) {
	      FTEEndView aView = new FTEEndView();
	      aView.Sys_Constructor();
	      aView.Init(elvo);
	      el = aView;
        } else if (type == FTEConstant.ElementType.ET_EffectTexture) {
	      EffectTexture2D texture = new EffectTexture2D();
	      texture.Sys_Constructor();
	      texture.Init(elvo);
	      el = texture;
        }
	
	return el;
    }
    
    /// <summary>
    /// Changes the passed style in place. Border and padding are written only when their parent key
    /// exists, and then each of the four sides is read through getInt.
    /// </summary>
    protected virtual void fillGUIStyle(GUIStyle gs, ElementVO evo){
        if(evo.rawData["border"] != null){
	    gs.border.left = evo.getInt("border.left");
	    gs.border.right = evo.getInt("border.right");
	    gs.border.top = evo.getInt("border.top");
	    gs.border.bottom = evo.getInt("border.bottom");
        }
        
        if(evo.rawData["padding"] != null){
	    gs.padding.left = evo.getInt("padding.left");
	    gs.padding.right = evo.getInt("padding.right");
	    gs.padding.top = evo.getInt("padding.top");
	    gs.padding.bottom = evo.getInt("padding.bottom");
        }
        
        // Alignment is always written, so an ElementVO that was never aligned gives UpperLeft.
        gs.alignment = evo.textAlignment;
        
        if(evo.rawData["active"] != null){
	    // The state background is loaded from a texture path and the colour is parsed through
	    // ARGB; both are set only when the state key exists.
	    gs.active.background = TextureMgr.instance().LoadTexture(evo.getString("active.background")) as Texture2D;
	    gs.active.textColor = fortress.Global.ARGB(evo.getString("active.textColor"));
        }
        if(evo.rawData["normal"] != null){
	    gs.normal.background = TextureMgr.instance().LoadTexture(evo.getString("normal.background")) as Texture2D;
	    gs.normal.textColor = fortress.Global.ARGB(evo.getString("normal.textColor"));
        }
        // Word wrap is turned on for every styled element.
        gs.wordWrap = true;
    }
}
