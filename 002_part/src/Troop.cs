using System;
using UnityEngine;

/// <summary>
/// Empty MonoBehaviour with no per-frame behaviour.
/// </summary>
[System.Serializable]
public class Troop : MonoBehaviour 
{
	
	// Use this for initialization
	public void Start () 
	{
	
	}
	
	// Update is called once per frame
	public void Update () 
	{
	
	}
	
	public void Main()
	{
	
	}
}
