/*
 * Fills a passed TroopViewObject from a troop type id instead of returning a new one.
 */
using fortress.Views.CommonVO;

namespace fortress.Controllers.Common
{
    public interface ITroopViewObjectBuilder
    {
        void Build(int typeId, TroopViewObject tvo);
    }
}
