/*
 * Converts CommonData model objects into CommonVO view objects, treating a null input list as
 * empty.
 */
using System.Collections.Generic;

using ModelDo = fortress.Models.CommonData;
using ViewDo = fortress.Views.CommonVO;

namespace fortress.Controllers.Common
{
    public static class ModelDataToViewObject
    {
        /// <summary>
        /// Each requirement goes through UpgradeRequireFactory, and entries it returns null for are
        /// skipped, so the view may hold fewer requirements than the input.
        /// </summary>
        public static ViewDo.UpgradeRequireViewObject BuildRequireViewObject(IList<ModelDo.RequirementData> infoList)
        {
            ViewDo.UpgradeRequireViewObject vo = new ViewDo.UpgradeRequireViewObject();

            // check param validation
            if (infoList != null)
            {
                foreach (ModelDo.RequirementData info in infoList)
                {
                    ViewDo.IUpgradeRequire requireVO = ViewDo.UpgradeRequireFactory.CreateUpgradeRequire(
                        info.requireCategory, info.typeId, info.currentValue, info.requiredValue);
                    if (requireVO != null)
                    {
                        vo.AddRequire(requireVO);
                    }
                }
            }

            return vo;
        }

        public static ViewDo.MapTileViewObject BuildMapTileViewObject(ModelDo.MapTileData info)
        {
            // info must not be null. The display name comes from looking up tileType in
            // Constant.tileTypeMap and localizing that key through NGUIMediator.
            return new ViewDo.MapTileViewObject
            {
                level = info.level,
                coordX = info.coordX,
                coordY = info.coordY,
                tileType = info.tileType,
                tileId = info.tileId,
                tileTypeName = NGUIMediator.GetLocalizedString(Constant.tileTypeMap[info.tileType])
            };
        }

        /// <summary>
        /// Returns one view object per entry, in input order, and a fresh empty list for null
        /// input.
        /// </summary>
        public static IList<ViewDo.MapTileViewObject> BuildMapTileViewObjectList(IList<ModelDo.MapTileData> infoList)
        {
            IList<ViewDo.MapTileViewObject> mapTileViewObjectList = new List<ViewDo.MapTileViewObject>();

            // check param validation
            if (infoList != null)
            {
                foreach (ModelDo.MapTileData info in infoList)
                {
                    ViewDo.MapTileViewObject mapTileViewObject = BuildMapTileViewObject(info);
                    mapTileViewObjectList.Add(mapTileViewObject);
                }
            }

            return mapTileViewObjectList;
        }
    }
}
