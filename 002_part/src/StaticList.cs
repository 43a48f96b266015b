/*
 * A serializable MonoBehaviour whose only member is an empty virtual Main.
 */
using UnityEngine;

[System.Serializable]
public class StaticList : MonoBehaviour {	
	
	public virtual void Main()
	{	
	}

}
