/*
 * Holds a serializable count, a current-times value and an add flag, all set together by the
 * constructor.
 */
using UnityEngine;

[System.Serializable]
public class ColorChangedProperty
{
    public int count = 0;
	
	public int curTimes = 0;
	public bool isAdd = false;
	
	public ColorChangedProperty(int _count,int _curTimes,bool _isAdd)
	{
		count = _count;
		isAdd = _isAdd;
        curTimes = _curTimes;
	}
}
