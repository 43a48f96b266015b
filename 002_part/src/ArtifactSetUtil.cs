/*
 * A serializable MonoBehaviour whose Main method has an empty body.
 */
using System;

using UnityEngine;

[Serializable]
public class ArtifactSetUtil : MonoBehaviour
{
	public virtual void Main()
	{
	}
}
