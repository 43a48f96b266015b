/*
 * Plain data for one march: its general, player name, troops, target tile and display strings.
 */
using System.Collections.Generic;

namespace fortress.Views.CommonVO
{
    public class MarchViewObject
    {
        public GeneralIconViewObject generalInfo;
        public string playerName;
        public IList<TroopViewObject> troops;
        public MapTileViewObject targetTile;
        public string statusString;
        public string typeString;
    }
}
