/// <summary>
/// 玩家一段时间内，所获得的buff信息
/// </summary>
public class BuffInfo {

    private string _IconImage;
    private string _texturePath;

    /// <summary>
    /// Permanent buff: Secound is set to int.MaxValue and Forever to true, so Enable stays true no
    /// matter what time it is.
    /// </summary>
    public BuffInfo(string _timeStr, string _tip, int _icon)
    {
        ShowIcon = false;
        Secound = int.MaxValue;
        Tip = _tip;
        TimeStr = _timeStr;
        Forever = true;
        IconId = _icon;
    }


    /// <summary>
    /// Timed buff: Secound holds an expiry that Enable compares with
    /// fortress.GameMainCS.unixtime().
    /// </summary>
    public BuffInfo(bool _showicon, long _secound, string _tip,int _icon)
    {
        TimeStr = string.Empty;
        Secound = _secound;
        Forever = false;
        Tip = _tip;
        ShowIcon = true;
        IconId = _icon;
    }

    public string TimeStr{ get; set;}

    public long Secound { get; private set; }

    public string Tip { get; private set; }

    public bool ShowIcon { get; private set; }

    public bool Forever { get; private set; }

    public int IconId { get; set; }

    public string IconImage {
        get { return _IconImage; }
        set { _IconImage = value; }
    }

    public string TexturePath 
    {
        get {
            return _texturePath;
        }
        set {
            _texturePath = value;
        }
    }
    public long StartTime{get;set;}

    // Checks if it is still useful
    public bool Enable
    {
        get
        {
            // Forever skips the time check. Otherwise the buff counts as enabled only while its
            // expiry is strictly later than now.
            return (Forever || (Secound>fortress.GameMainCS.unixtime()));
        }
    }
}
