using UnityEngine;

/// <summary>
/// The game's shared data object, a MonoBehaviour with no members of its own: its behaviour comes
/// from fortress.Data through Datas, so Datas.instance() answers it.
/// </summary>
public class Data : Datas
{
}
