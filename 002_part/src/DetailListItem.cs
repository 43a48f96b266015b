/*
 * Empty MonoBehaviour whose Main method does nothing.
 */
using UnityEngine;

[System.Serializable]
public class DetailListItem : MonoBehaviour
{
	public void Main()
	{
	}
}
