/*
 * Records one requirement as category, type id, current value and required value. The setters are
 * private, so values are fixed by the constructors; the shorter overload is for categories with no
 * type id.
 */
using UnityEngine;

namespace fortress.Models.CommonData
{
    public class RequirementData
    {
        #region Properties
        public Constant.RequireCategory requireCategory { get; private set; }
        public int typeId { get; private set; }
        public int requiredValue { get; private set; }
        public int currentValue { get; private set; }
        #endregion

        //requireType , typeId , currentValue , requiredValue

        public RequirementData(Constant.RequireCategory cat, int type, int current, int required)
        {
            requireCategory = cat;

            typeId = type;

            currentValue = current;

            requiredValue = required;
        }

        //if the typeId have no use.  we will use this constructor
        public RequirementData(Constant.RequireCategory cat, int current, int required)
        {
            requireCategory = cat;

            // Every requirement built through this overload reports typeId 0.
            typeId = 0;

            currentValue = current;

            requiredValue = required;
        }
    }
}
