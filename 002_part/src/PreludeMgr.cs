/*
 * Runs the opening story as a chain of numbered steps held in the static FTE_Scene_Steps table,
 * keyed by "step" plus the step number. PreInit records the instance and creates the FTEDialog
 * that shows the steps. StartPrelude loads step 1. Each Next action arriving through
 * handleItemAction moves to the step that the current entry names, until step 9999 marks the
 * prelude done and fires PreludeDone. Skip ends it without firing that callback. The table holds
 * step1, a story card with a background texture and two timed text blocks, and step9999, an end
 * step.
 */
using UnityEngine;
using System.Collections;

using  fortress;
		
[System.Serializable]
public class PreludeMgr : IEventHandler 
{
	/// <summary>
	/// Created in PreInit and given this object as its event handler.
	/// </summary>
	protected FTEDialog fteDlg;
	
	[System.NonSerialized]
    private static PreludeMgr _instance;
	
	/// <summary>
	/// Set together with start by StartPrelude and Skip, and set alone when the step chain reaches
	/// 9999.
	/// </summary>
	public  bool done = false;
	
	public  bool start = false;
	
	/// <summary>
	/// Current step number: 1 once StartPrelude runs, 0 after Skip.
	/// </summary>
	protected int curStep = 0;
	
	/// <summary>
	/// Invoked with no arguments when a Next leads to step 9999; Skip does not invoke it.
	/// </summary>
	public  Boo.Lang.ICallable PreludeDone = null;
	
	public  Boo.Lang.ICallable PreludeStart = null;
	//static
	
	[System.NonSerialized]
    public static Hashtable  FTE_Scene_Steps = new Boo.Lang.Hash()
    {
        {
            ("step1"),
            new Boo.Lang.Hash() 
            {
                {("desc"), (string.Empty)},
				{("rollStep"), ("1")},
                {("nextStep"), ("9999")},
				{("showMask"), false},
				{ 
					("textRect"),
					new Boo.Lang.Hash() 
					{
						{("x"), 0},
						{("y"), 230},
						{("width"), 640},
						{("height"), 400},
					}
				},
				{("type"), ("storycard")},
				{("time2Next"), 10f},
				{("BI"), new Boo.Lang.Hash()
					{
						{
							("step"), 200
						},
						{
							("slice"), 20002001
						}
					}},
				{("outEffect"), 
					new Boo.Lang.Hash() 
					{
						{("type"), ("fadeout")},
						{("fa"), 1f},
						{("ta"), 0f},
						{("time"), 1f}
					}
				},
				{ 
                    ("uiElements"), new Boo.Lang.Hash[]
                    {
						new Boo.Lang.Hash() 				//0
						{
							{
								("type"), ("texture")
							},
							{
								("x"), 0
							},
							{
								("y"), 0
							},
							{
								("texturePath"), ("fte_scene1")
							}
						},
						
						new Boo.Lang.Hash() 				//1
						{ 
							{
								("type"), ("storetext")
							},
							{
								("textPath"), ("FTE.NPC_Background_1")
							},
							{
								("textAligh"), ("uppercenter")
							},
							{
								("fontType"), ("font_big")
							},
							{
								("normal"), 
								new Boo.Lang.Hash() 
								{
									{("textColor"), ("FFFFFFFF")},
									{("background"), string.Empty}
								}
							},
							{
								("rect"),
								new Boo.Lang.Hash() 
								{
									{("x"), 180},
									{("y"), 50},
									{("width"), 280},
									{("height"), 300},
								}
							},
							{
								("timeArr"), new int[] {
									0,
									2,
									4,
									6
								}
							},
							{
								("alphaArr"), new int[] {
									0,
									1,
									1,
									0
								}
							}
						},
						
						new Boo.Lang.Hash() 				//2
						{ 
							{
								("type"), ("storetext")
							},
							{
								("textPath"), ("FTE.NPC_Background_2")
							},
							{
								("textAligh"), ("uppercenter")
							},
							{
								("fontType"), ("font_big")
							},
							{
								("normal"), 
								new Boo.Lang.Hash() 
								{
									{("textColor"), ("FFFFFFFF")},
									{("background"), string.Empty}
								}
							},
							{
								("rect"),
								new Boo.Lang.Hash() 
								{
									{("x"), 180},
									{("y"), 50},
									{("width"), 280},
									{("height"), 300},
								}
							},
							{
								("timeArr"), new int[] {
									0,
									6,
									8,
									10
								}
							},
							{
								("alphaArr"), new int[] {
									0,
									0,
									1,
									1
								}
							}
						},
                    }
                },
            }
        },
        {
            ("step9999"),
            new Boo.Lang.Hash() 
            {	
				{("desc"), ("Complete")},
				{("rollStep"), 9999},
                {("nextStep"), 9999},
				{("BI"), new Boo.Lang.Hash()
					{
						{
							("step"), 200
						},
						{
							("slice"), 0
						}
					}},
				{("showMask"), false},
				{ 
                    ("uiElements"), new Boo.Lang.Hash[]
                    {
						new Boo.Lang.Hash() 
						{
							{
								("type"), ("end")
							},
							{
								("a1"), 0.5f
							},
							{
								("a2"), 1
							},
							{
								("a3"), 0
							},
							{
								("t12"), 2
							},
							{
								("t23"), 4
							},
						},
					}
				},
            }
        },
    };
     
    /// <summary>
    /// Must run before StartPrelude, Draw and Update, which all use fteDlg; it resets start but
    /// leaves done and curStep as they were.
    /// </summary>
    public virtual void  PreInit()
	{
		_instance = this;
		fteDlg = new FTEDialog();
		fteDlg.Init(this);
		start = false;
	}
	
	public virtual bool Finished()
    {
        return done;
    }
	
	public virtual bool Started()
	{
		return start;
	}
	
	/// <summary>
	/// Every action is ignored once done is set, so a Next after the end changes nothing.
	/// </summary>
	public  virtual void  handleItemAction( string action, System.Object param )
	{
		if(!done && action == FTEConstant.Action.Next)
		{
			curStep = getNextStepBy(curStep);
			
			if(9999 == curStep)
				{done = true; if(PreludeDone != null)  PreludeDone.Call(new object[0]) ;}
			else 
				fteDlg.loadStep(curStep);
		}
	}
	
	/// <summary>
	/// The next number comes from the current entry's nextStep. step1 names 9999, so the first Next
	/// ends the prelude without loading step9999. A number with no entry gives -1, which is not
	/// 9999, so handleItemAction passes it on to loadStep.
	/// </summary>
	private int getNextStepBy( int step)
	{
		int result = 0;
		Hashtable stepData =  FTE_Scene_Steps;	
		if(null != stepData && stepData["step"+step] is Hashtable) 
		{
			stepData = FTE_Scene_Steps["step"+step] as Hashtable;
            result = fortress.Global.INT32(stepData["nextStep"]);
		}
		else
			result = -1;
			
		// A nextStep of 0 means the following number; for example, step 3 would go to 4.
		result = result == 0 ? step + 1 : result;
		
		return result;
	}
	
	public  virtual void  StartPrelude()
	{
		start = true;
		done = false;
		// The dialog is given the table before step 1 is loaded from it.
		fteDlg.SetFTEData(FTE_Scene_Steps);
		curStep = 1;
		fteDlg.loadStep(curStep);
		
		if(PreludeStart != null)  PreludeStart.Call(new object[0]) ;
	}
	
	public  virtual void  Skip()
	{
		start = false;
		done = true;
		curStep = 0;
	}
	
	/// <summary>
	/// Drawing stops once done is set, whether by the last Next or by Skip.
	/// </summary>
	public  virtual void  Draw()
	{
		if(fteDlg != null && (!done) ) 
			fteDlg.Draw();
	}
	
	/// <summary>
	/// Unlike Draw, this forwards even after done is set, and it needs PreInit to have created
	/// fteDlg.
	/// </summary>
	public  virtual void  Update()
	{
		fteDlg.Update();
	}
}
