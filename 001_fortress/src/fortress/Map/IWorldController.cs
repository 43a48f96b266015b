/*
 * Declares the world map controller: searching and moving the city by coordinates, repainting and
 * refreshing the map, updating mines, and an untyped currentPostArray property.
 */
using UnityEngine;

namespace fortress.Map
{
	public interface IWorldController : IGestureController, ILevelController
	{
		object currentPostArray {get;set;}

		void Search(int cx, int cy);

		GameObject GetTilePopupManagerGameobject();

		void Repaint(bool forceRefresh);

		void UpdateMines();

		void MoveCityTo(int x, int y);

		bool IsAutoUpdate();

		void RefreshMap();
	}
}
