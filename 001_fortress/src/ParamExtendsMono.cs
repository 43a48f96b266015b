/*
 * Unity component that only holds public float fields: three vector components, alpha values and a
 * highlight rate. It has no behavior of its own.
 */
using UnityEngine;

public class ParamExtendsMono : MonoBehaviour {
	//--------------------------------------------
	// var
	//--------------------------------------------
	public float vectorX;
	public float vectorY;
	public float vectorZ;
	public float alpha;
	public float labelAlpha1;
	public float labelAlpha2;
	public float labelAlpha3;
	public float labelAlpha4;
	public float labelAlpha5;
	public float hilightRate;
}
