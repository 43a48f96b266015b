/*
 * Plain holder for one kingdom map tile: type, level, coordinates and id, each a settable property
 * that starts at 0.
 */
using UnityEngine;

//data class used in kingdommap module.
namespace fortress.Models.CommonData
{
    public class MapTileData
    {
        //坐标点除以4.
        public int tileType { get; set; }
        public int level { get; set; }
        public int coordX { get; set; }
        public int coordY { get; set; }
        public int tileId { get; set; }

        public MapTileData()
        {
        }
    };
}
