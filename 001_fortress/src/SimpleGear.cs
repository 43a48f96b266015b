/*
 * Plain data holder pairing a string ID with a list of strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleGear {

	//----------------------------------------
	// var
	//----------------------------------------
	public string 				m_ID;
	public List<string> gearTable;

}
