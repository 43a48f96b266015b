/*
 * Instantiates a prefab from Prefabs/Modle by name and keeps the clone; Update does nothing.
 */
using UnityEngine;

using fortress;


public class ModelPref : MonoBehaviour
{
	private GameObject gModel;

	void Start ()
	{
		gModel = null;
	}
	
	void LoadModel( string modelName )
	{
		gModel = (GameObject)Instantiate(Resources.Load("Prefabs/Modle/"+modelName));
	}

	void Update ()
	{
	}
}
