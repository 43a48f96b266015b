/*
 * Runs a one-step tutorial for the moon rune feature and stores its progress per player in
 * PlayerPrefs. Init restores the saved status and, while it is still Init, builds an FTEDialog
 * from FTE_Steps and loads step 0. startFTE moves to Step1. The per-frame calls are passed to the
 * dialog only while isVisible allows it. Any item action during the run completes the tutorial and
 * saves that. The status order Init < Step1 < Completed drives isStarted, isRunning and
 * isFinished.
 */
using System;
using Boo.Lang.Runtime;

using System.Collections;
using UnityEngine;

[Serializable]
public class MoonRuneFTEMgrImpl : MoonRuneFTEMgr
{
    [Serializable()]
    public enum Status
    {
        /// <summary>
        /// These values are the numbers passed to loadStep, and the step table keys end in the same
        /// numbers.
        /// </summary>
        Init = 0,
        Step1 = 2001,
        Completed = 9999,
    }


    /// <summary>
    /// Step data for the dialog: step0 shows a light and a hand pointing left; step2001 shows the
    /// NPC, typed tutorial text, a next button, and the BI step and slice used by handleItemAction.
    /// </summary>
    [NonSerialized]
    public static Hashtable FTE_Steps = new Hashtable() {
		{"step0",new Hashtable(){
				{"desc",string.Empty},
				{"rollStep",string.Empty},
				{"nextStep",string.Empty},
                {"mask",0}, //所有类型步骤
				{"uiElements" , new Hashtable[]{
				new Hashtable { {"type","light"},{"rect",new Hashtable{ {"x",-10},{"y",290},{"width",90},{"height",90}}}},
				new Hashtable { {"type","hand"},{"pos",2},{"rect",new Hashtable{ {"x",85},{"y",300},{"width",200},{"height",100}}}},
				}},
				}},
		{"step2001",new Hashtable(){
				{"desc",string.Empty},
				{"rollStep",string.Empty},
				{"nextStep",string.Empty},
				{"BI",new Hashtable{{"step",2001},{"slice",2001}}},
                {"uiElements" , new Hashtable[]{
				new Hashtable { {"type","npcview"},{"npcPath","character_Elrono"},{"bgh",348},{"bgy",310}},
				new Hashtable { {"type","typingtext"},{"textPath","Academy.MoonRunesTutorial"},{"textAligh","upperleft"},{"normal",new Hashtable{{"textColor","FF452F18"},{"background",string.Empty}}},{"rect",new Hashtable{ {"x",300},{"y",495},{"width",300},{"height",240}}}},
                new Hashtable { {"type","bluenext"},{"rect",new Hashtable{ {"x",480},{"y",790}}}},
				}},
				}},
	};
    private FTEDialog fteDlg = null;
    private Status _status = Status.Init;

    private StepVO _curSVO; //当前步骤的信息

    #region interface

    public override void Init()
    {
        loadStatus();
        if (_status == Status.Init)
        {
            if (fteDlg == null) {
                fteDlg = new FTEDialog();
                fteDlg.Init(this);
                fteDlg.SetFTEData(FTE_Steps);
            }
            // Status is Init here, so this loads step 0.
            _curSVO = fteDlg.loadStep((int)_status);
        }
    }

    private bool isVisible()
    {
        // Hidden while the main tutorial manager exists and has not finished, or while the moon
        // data is locked or its InProc is not 2.
        if (ServiceLocator.GetFteMgr() != null && !ServiceLocator.GetFteMgr().isFinished) {
            return false;
        }

        if(MoonDataPhase1.instance().SystemLock || MoonDataPhase1.instance().InProc != 2)
            return false;

        if (GameMain.instance())
        {
            int CityId = GameMain.instance().getCurCityId();
            // Without a building of type 11 in the current city, the tutorial is marked Completed
            // in memory only, because forceBreakFTE does not save; the next loadStatus returns to
            // the stored value.
            if (Building.instance().hasBuildingbyType(CityId, 11) == false)
            {
                forceBreakFTE();
                return false;
            }
        }

        if (isFinished())
            return false;

        return true;
    }

    public override void FixedUpdate()
    {
        if (fteDlg != null && isVisible())
            fteDlg.FixedUpdate();
    }

    public override void Update()
    {
        if (fteDlg != null && isVisible())
            fteDlg.Update();
    }

    public override void Draw()
    {
        if (fteDlg != null && isVisible())
            fteDlg.Draw();
    }

    public override bool isAllowContentTouch()
    {
        // Blocks touches on other content only between Init and Completed.
        return !isRunning();
    }

    public override bool isStarted()
    {
        return _status > Status.Init;
    }

    public override bool isFinished()
    {
        return _status >= Status.Completed;
    }

    public override bool isRunning()
    {
        return (_status > Status.Init && _status < Status.Completed);
    }

    public override void startFTE()
    {
        // Nothing happens unless Init created the dialog, which it does only while the status was
        // Init.
        if (fteDlg != null) {
            _status = Status.Step1;
            _curSVO = fteDlg.loadStep((int)_status);
        }
    }

    private void forceBreakFTE()
    {
        fteDlg = null;
        _status = Status.Completed;
    }
    #endregion

    /// <summary>
    /// Any action ends the tutorial, whatever its action string or params.
    /// </summary>
    public override void handleItemAction(string action, object @params)
    {
        if (_status == Status.Step1)
        {    //引导步骤1
            int pro = MoonDataPhase1.instance().InProc;

            // With InProc at 2, the phase one reward is claimed directly; otherwise the academy
            // building menu is opened with its moon rune view.
            if (pro == 2)
                MoonRuneDataProvider.ClaimPhaseOneReward();
            else
            {
                int posID = Building.instance().getPositionForType(11);
                Building.BuildingInfo nowBI = Building.instance().buildingInfo((int)posID, 11);
                HashObject hash = new HashObject(new Hashtable() { { "ShowMoonRune", true }, { "infor", nowBI } });

                MenuMgr.instance.PushMenu("AcademyBuilding", hash);
            }
        }

        // This reads the BI data of the loaded step, so it relies on _curSVO having been loaded.
        UnityNet.SendBI(2000, _curSVO.biVO.step, _curSVO.biVO.slice);

        fteDlg = null;
        _status = Status.Completed;
        saveStatus();
    }
    /********** FTE Status ************/

    public virtual void loadStatus()
    {
        _status = Status.Init;
        // The key is per player id, and a player with no saved key starts at Init.
        string key = "FTE_MOONRUNE_" + Datas.instance().tvuid();
        if (PlayerPrefs.HasKey(key))
            _status = (MoonRuneFTEMgrImpl.Status)PlayerPrefs.GetInt(key);
    }

    public virtual void saveStatus()
    {
        PlayerPrefs.SetInt("FTE_MOONRUNE_" + Datas.instance().tvuid(), (int)_status);
    }
}
