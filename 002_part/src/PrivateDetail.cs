using System;
using UnityEngine;

/// <summary>
/// 본 자료형은 발송된 채팅 메세지 목록에 대한 자료형입니다.
/// 동맹 채팅 및 1:1 채팅에 공통으로 적용됩니다.
/// </summary>
[Serializable]
public class PrivateDetail
{
    // 채팅을 한 유저 이름.
    public string userName = string.Empty;

    // 채팅을 한 유저의 UID.
    public int userID;
    
    // 채팅을 한 유저의 마지막 Chat ID.
    public int lastChatID;

    /// <summary>
    /// Starts false and nothing in this type changes it, so the code that appends to detailList
    /// must raise and clear it.
    /// </summary>
    public bool bNew;

    // 동맹 채팅 Object에서 채팅을 한 유저가 소속된 동맹의 이름.
    public string allianceName = string.Empty;

    // 채팅 목록이 담길 배열.
	public UnityScript.Lang.Array detailList = new UnityScript.Lang.Array();
}
