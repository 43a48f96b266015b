/*
 * Shows a tutorial dialog step: a framed panel, a character portrait, typed text and a next
 * button, all drawn inside one 640x960 group. Sys_Constructor builds the two background labels
 * before Init uses them. Init reads the step's values to size the portrait, place the frame and
 * create the button. When typing ends the button appears; clicking it sets the fade flag, and
 * Update slides the view off to the right until it hides.
 */
using System;
using UnityEngine;

[Serializable]
public class NPCView : UIElement
{
	public Texture2D npc;		
	
	public Texture2D npcName;	
	
	public Rect nameRect;
	
	public SimpleLabel bg1;		

	public SimpleLabel bg2;		
		
	public int npcx;			
	
	public int npcy;
	
	protected int npcw;			
	
	protected int npch;	

	public TypingText typingText;	
	
	public Boo.Lang.ICallable typeEndFunc;
	
	public SimpleButton nextButton;	
	
	protected bool noButton;
	
	// 0 正常  1fadeout 中 2结束	
	protected int flag = 0;	
	
	protected float dtime = 0;
	
	public bool hasNextShow = false;
	
	public BIVO biVO;
	
	public Rect source = new Rect(0,0,0,0);
	
	public override void Sys_Constructor(){
		bg1 = new SimpleLabel();
		bg2 = new SimpleLabel();
		bg1.Sys_Constructor();
		bg2.Sys_Constructor();
		
		// A 70-pixel border on each side lets the frame texture stretch to the size set in
		// setBGRect while its corners keep their shape.
		bg2.mystyle.border.left = 70;
		bg2.mystyle.border.right = 70;
		bg2.mystyle.border.top = 70;
		bg2.mystyle.border.bottom = 70;
		
		Texture2D tex = null;
		tex = TextureConfig.instance().LoadTextureByKey("fte_frame", TextureType.TEXTURE);
		bg2.mystyle.normal.background = tex;
		
		tex = TextureConfig.instance().LoadTextureByKey("ui_fte_bottom", TextureType.TEXTURE);
		bg1.mystyle.normal.background =tex;
	}
	
	
	
	public virtual void Init(ElementVO evo){
		// The view spans the step's design space; its frame and portrait are placed in it.
		rect = new Rect(0, 0, 640, 960);
		string path = ((FTEBaseVO)evo).getString("npcPath");
	
		if (path == "character_Morgause")
		{
			// Portrait sizes are set only for these three paths; any other path leaves npcw and
			// npch unchanged.
			npcw =425;
			npch =328;
		}
		else if(path == "character_Elrono")
		{
			npcw =425;
			npch =328;
			nameRect = new Rect(86,281.5f,125,36);
		}
		else if(path == "character_Arthur2")
		{
			npcw =425;
			npch =628;
		}
		
		TextureType ttype = TextureType.TEXTURE;
		if(((FTEBaseVO)evo).getString("TextureType") == "FTE_RACE_DIFF")
			ttype = TextureType.FTE_RACE_DIFF;
			
		
			
		// Other portraits have one image per race, so race 2 turns character_Morgause into
		// character_Morgause_2; only races 1 and 2 get a name rect here.
		if(path != "character_Arthur2" && path != "character_Elrono" )
		{
			int n = ((fortress.Data)Datas.instance()).getRaceId();
			path = path + "_" + n;
			switch (n)
			{
				case 1: 
					nameRect = new Rect(78,283,125,36);
					break;
				case 2: 
					nameRect = new Rect(82.5f,278,125,36);
					break;
			}
		}
		npc = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/fte/"+path);
		npc.wrapMode = TextureWrapMode.Clamp;
		
		int side =((FTEBaseVO)evo).getInt("bgx");
		int tops = ((FTEBaseVO)evo).getInt("bgy");
		int by = ((FTEBaseVO)evo).getInt("bgby");
		int width = ((FTEBaseVO)evo).getInt("bgw");
		int height =((FTEBaseVO)evo).getInt("bgh");
		
		npcx = ((FTEBaseVO)evo).getInt("npcx");
		npcy = ((FTEBaseVO)evo).getInt("npcy");
		
		// Zero or negative values fall back to a frame at (20, 100) of size 610 by 310.
		side = (side <= 0 )? 20 : side;
		tops = (tops <= 0)? 100 : tops;
		width = (width <= 0)? 610 : width;
		height = (height <= 0)? 310 : height;
		
		if(Boo.Lang.Runtime.RuntimeServices.ToBool(((FTEBaseVO)evo).getValue("BI")))
		{
			biVO = new BIVO();
			biVO.Init(((FTEBaseVO)evo).getValue("BI"));
		}
		
		// A positive bgby anchors the frame's bottom instead: bgby 900 with height 310 puts its
		// top at 590.
		if(by > 0 )
			tops = by - height;
		
		setBGRect(side,tops,width,height);
		// With no set position, the portrait is placed from the frame: with defaults and npch 328
		// it lands at (0, 100+310-328-25 = 57).
		if(npcx == 0 && npcy == 0 && npc != null)
		{
			npcx = side - 20;
			npcy = tops+height-npch - 25;
		}
		//nextButton
		nextButton = new FTENPCNextButton();
		nextButton.Sys_Constructor();
		((SimpleButton)nextButton).clickParam = FTEConstant.Action.ShowNext;
		setNextButton(nextButton);
		
		
		flag = 0;
		
		noButton = Boo.Lang.Runtime.RuntimeServices.EqualityOperator(((FTEBaseVO)evo).getValue("noButton"), true);
	}

	protected virtual void setBGRect(int x,int y,int wid,int hgt){
		bg2.rect.width = wid;
		bg2.rect.height = hgt;
		bg2.rect.x = x;
		bg2.rect.y = y;
			
		// The inner panel is inset 15 pixels on every side, so it is 30 smaller in each dimension.
		bg1.rect.x = x+15;
		bg1.rect.y = y+15;
		bg1.rect.width = wid-30;
		bg1.rect.height = hgt-30;		
	}
	
	public virtual void setTypingText( TypingText tt){
		typingText = tt;
		// Text is placed 40 below the frame's top and right-aligned 35 in from its right edge.
		tt.rect.y=bg2.rect.y+40;
		tt.rect.x=bg2.rect.x+bg2.rect.width-tt.rect.width-35;
		tt.typeEndFunc=new CallableAction(_typeEndFunc);
	}
	
	protected virtual void _typeEndFunc(){
		nextButton.SetVisible(!noButton);
		// With a ShowNext button, the end callback is forwarded only on click, through
		// startFadeOut; other buttons, or noButton, forward it as soon as typing ends.
		if(!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(nextButton.clickParam, FTEConstant.Action.ShowNext) || noButton )
		{
			if(typeEndFunc!=null)
				typeEndFunc.Call(new object[]{typingText});	
		}	
	}
	
	public virtual void setNextButton(SimpleButton b){
		nextButton = b;
		nextButton.SetVisible(false);
		b.rect.x=bg2.rect.x+bg2.rect.width-b.rect.width-30;
		b.rect.y=bg2.rect.y+bg2.rect.height-b.rect.height-30;
		if(Boo.Lang.Runtime.RuntimeServices.EqualityOperator(b.clickParam, FTEConstant.Action.ShowNext))
			b.OnClick = startFadeOut;
	}

	protected virtual void startFadeOut(System.Object param){
		if(typeEndFunc!=null)
			typeEndFunc.Call(new object[]{typingText});
		
		flag = 1;
		
		if(biVO!=null)
			UnityNet.SendBI(100,biVO.step,biVO.slice);
	}
	
	public override void Update(){
		if(nextButton!=null)
			nextButton.Update();
		if(typingText!=null)
			typingText.Update();
		if(flag == 1 )
		{
			// At 640*4 pixels per second the view covers its full width in a quarter second, then
			// stays hidden with flag 2.
			rect.x += Time.deltaTime*640*4;
			
			if(rect.x >= 640)
			{
				visible = false;
				flag = 2;
			}
		}
	}

	public override void FixedUpdate(){
		
	}

	public override int Draw(){
		if(!visible)
			return 0;
		
		// Children draw relative to rect, so the slide in Update moves them together.
		GUI.BeginGroup(rect);

		bg1.Draw();
		bg2.Draw();
		
		if(npc)
		{
			GUI.BeginGroup(new Rect(npcx,npcy+7,npcw,npch));	
			// The source rect is in normalized texture coordinates and trims 2/npcw off the left
			// and 2/npch off the height.
			source.width = (npcw-2)*1.0f/npcw*1.0f;
			source.height = (npch-2)*1.0f/npch*1.0f;
			source.x = 2.0f/npcw*1.0f;
			source.y = 0;
			Graphics.DrawTexture(new Rect(0, 0, npcw, npch),npc,source,0,0,0,0);
			GUI.EndGroup();
		}
			
		if(typingText!=null)
			typingText.Draw();
			
		if(nextButton!=null)
			nextButton.Draw();
		
		GUI.EndGroup();
		
		return 0;
	}	

}
