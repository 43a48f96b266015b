/*
 * Provides one helper that destroys every child GameObject under the given object's transform.
 */
using UnityEngine;
using System;

namespace fortress
{
	public static class SceneTools
	{
		//! Remove all child of go
		public static void RemoveAllChild(GameObject go)
		{
			foreach (Transform child in go.transform)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
	}
}
