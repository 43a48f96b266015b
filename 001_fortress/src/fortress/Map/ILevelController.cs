/*
 * Adds ToFront and ToBack ordering and access to the controller's GameObject on top of viewRect.
 */
using UnityEngine;

namespace fortress.Map
{
	public interface ILevelController : IGestureController
	{
		void ToFront();

		void ToBack();

		GameObject GetGameObject();
	}
}
