/// <summary>
/// The game's data manager under the name that a file aliases as Datas: it is Datas.
/// </summary>
[System.Serializable]
public class GameDataMgr : Datas
{
}
