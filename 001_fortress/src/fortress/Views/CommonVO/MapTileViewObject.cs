/*
 * Plain data describing one map tile: its type and type name, level, coordinates and id.
 */
namespace fortress.Views.CommonVO
{
    public class MapTileViewObject
    {
        public int tileType { get; set; }
        public string tileTypeName { get; set; }
        public int level { get; set; }
        public int coordX { get; set; }
        public int coordY { get; set; }
        public int tileId { get; set; }
    }
}
