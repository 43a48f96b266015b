/// <summary>
/// Each of several managers is held as one process-wide instance in a static field. Each Register
/// method overwrites the previous instance, and each Get returns whatever was registered last, or
/// null if nothing was. The FTEMgr alone is also gated by a switch that starts off.
/// </summary>
public static class ServiceLocator
{
    /// <summary>
    /// Starts false, so GetFteMgr returns null until EnableFteMgr(true) is called, even if a
    /// manager was registered.
    /// </summary>
    private static bool _fteMgrEnabled = false;
    private static FTEMgr _fteMgr;
    private static NewFteMgr _newFteMgr;
    private static MoonRuneFTEMgr _moonRuneFteMgr;
	private static GearSysController _gearSysController;
    private static Museum _museum;
    
    private static IGuardianStatue _guardian;

    private static General _general;

    private static TipFTEMgr _tipFteMgr;

    public static void RegisterMoonRuneFteMgr(MoonRuneFTEMgr moonRuneFteMgr)
    {
        _moonRuneFteMgr = moonRuneFteMgr;
    }


    public static MoonRuneFTEMgr GetMoonRuneFteMgr()
    {
        return _moonRuneFteMgr;
    }

    public static void RegisterNewFteMgr(NewFteMgr newFteMgr)
    {
        _newFteMgr = newFteMgr;
    }

    public static NewFteMgr GetNewFteMgr()
    {
        return _newFteMgr;
    }

	public static void RegisterGearSysController(GearSysController gearSysController)
	{
		_gearSysController = gearSysController;
	}
	public static GearSysController GetGearSysController()
	{
		return _gearSysController;
	}

    public static void RegisterMuseum(Museum museum)
    {
        _museum = museum;
    }

    public static Museum GetMuseum()
    {
        return _museum;
    }

    public static void RegisterGeneral(General general)
    {
        _general = general;
    }

    public static General GetGeneral()
    {
        return _general;
    }

    public static void RegisterFteMgr(FTEMgr fteMgr)
    {
        _fteMgr = fteMgr;
    }

    public static FTEMgr GetFteMgr()
    {
        if(!_fteMgrEnabled)
            return null;
        else
            return _fteMgr;
    }

    /// <summary>
    /// Only toggles the gate and keeps the registered manager, so turning it back on returns the
    /// same instance.
    /// </summary>
    public static void EnableFteMgr(bool enabled)
    {
        _fteMgrEnabled = enabled;
    }

    public static void RegisterTipFteMgr(TipFTEMgr tipFteMgr)
    {
        _tipFteMgr = tipFteMgr;
    }

    public static TipFTEMgr GetTipFteMgr()
    {
        return _tipFteMgr;
    }
}
