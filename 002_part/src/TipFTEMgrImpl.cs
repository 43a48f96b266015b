/*
 * Shows one tutorial hint step through an FTEDialog. Init builds the dialog once and gives it the
 * step table, SetStep loads the chosen step, and Draw renders it only when the current step is in
 * the given list. Init must run before SetStep or a visible Draw, since both use the dialog
 * without checking it.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class TipFTEMgrImpl : TipFTEMgr {
	private FTEDialog fteDlg;
	private StepVO _curSVO;
	private int _curStep;
	[System.NonSerialized]
	private static System.Collections.Hashtable FTE_Steps = new Hash {
			{"step1", new Hash {{"desc", ""}, {"rollStep", ""}, {"nextStep", ""}, {"mask", 0}, {"uiElements", new Hash[] {new Hash {{"type", "hand"}, {"pos", HandDirType.LeftDown}, {"rect", new Hash {{"x", 0}, {"y", 0}, {"width", BoxWidth}, {"height", BoxHeight}}}}}}}}
	};
	public override void Init() {
		// Repeat Init calls keep the existing dialog and whatever step it has loaded.
		if(fteDlg==null) {
			fteDlg = new FTEDialog();	
			fteDlg.Init(null);
			fteDlg.SetFTEData(FTE_Steps);
		}
	}
	private bool isVisible(UnityScript.Lang.Array steps) {
	    if (steps == null)
	        return false;
	    // With _curStep 3 and steps [1, 3], the second element matches, so the hint draws.
	    for (int i = 0; i < steps.length; i++)
	        if (RuntimeServices.EqualityOperator(_curStep, steps[i]))
	            return true;
	    return false;
	}
	public override void FixedUpdate() {
		if(fteDlg!=null)fteDlg.FixedUpdate();
	}
	public override void Update() {
		if(fteDlg!=null)fteDlg.Update();
	}
	public override void Draw(UnityScript.Lang.Array steps) {
	    if( isVisible(steps) )
			fteDlg.Draw();
	}
	public override void SetStep(int step, Vector2 offset) {
	    SetStep(step);
		fteDlg.SetOffset(offset);
	}
	public override void SetStep(int step) {
		_curStep = step;
		// Step 0 loads nothing, so _curSVO keeps the previously loaded step.
		if( _curStep == 0)
			return;
		_curSVO = fteDlg.loadStep(_curStep);
	}
}
