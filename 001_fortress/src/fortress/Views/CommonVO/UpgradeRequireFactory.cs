/*
 * Builds upgrade requirements and fills in their display strings. CreateUpgradeRequire makes an
 * UpgradeRequire, which works out satisfy from its numbers, then hands it to a formatter chosen by
 * category. Alliance level, buff and point categories get their own subclasses, and every other
 * category uses the base RequireFormater. Formatters are created by reflection on first use and
 * cached in a static list indexed by category, so each category shares one instance.
 */
using System;
using System.Collections.Generic;

namespace fortress.Views.CommonVO
{
    public static class UpgradeRequireFactory
    {
        private static List<IRequireFormater> formaterList = null;
        public static IList<IRequireFormater> GetFormatList()
        {
            if (formaterList == null)
            {
                // The list holds one null slot for each name in the category enum.
                int len = Enum.GetNames(typeof(Constant.RequireCategory)).Length;
                formaterList = new List<IRequireFormater>(new IRequireFormater[len]);
            }
            return formaterList;
        }

        public static IUpgradeRequire CreateUpgradeRequire(Constant.RequireCategory category, int typeId, int current, int required)
        {
            // The formatter writes the strings into req directly, so the returned object is
            // complete once this call returns.
            UpgradeRequire req = new UpgradeRequire(category, typeId, current, required);
            IRequireFormater formater = GetRequireFormater(category);
            formater.FormatRequirement(req);
            return req;
        }

        private static IRequireFormater GetRequireFormater(Constant.RequireCategory category)
        {
            // The enum's hash code serves as the list index, and a cached formatter is returned if
            // one exists.
            int catIdx = category.GetHashCode();
            IList<IRequireFormater> formatList = GetFormatList();
            if (formatList.Count > catIdx && formatList[catIdx] != null)
            {
                return formatList[catIdx];
            }
            Type type = null;
            switch (category)
            {
                case Constant.RequireCategory.AllianceLevel:
                    type = typeof(RequireFormaterAllianceLevel);
                    break;
                case Constant.RequireCategory.AllianceBuff:
                    type = typeof(RequireFormaterAllianceBuff);
                    break;
                case Constant.RequireCategory.AlliancePoint:
                    type = typeof(RequireFormaterAlliancePoint);
                    break;
                default:
                    type = typeof(RequireFormater);
                    break;
            }
            if (type != null)
            {
                try
                {
                    // An index past the end of the list makes the store below throw; the exception
                    // is logged and null is returned.
                    object instance = Activator.CreateInstance(type);
                    IRequireFormater formater = instance as IRequireFormater;
                    if (formater != null)
                    {
                        GetFormatList()[catIdx] = formater;
                        return GetFormatList()[catIdx];
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e.ToString());
                }
            }
            return null;
        }
    }

    public class UpgradeRequire : IUpgradeRequire
    {
        public UpgradeRequire(Constant.RequireCategory category, int type, int current, int required)
        {
            this.category = category;
            this.typeId = type;
            this.current = current;
            this.required = required;
            // The requirement is met when current reaches required, e.g. 3 of 5 is not met and 5
            // of 5 is.
            this.satisfy = current >= required;

        }
        public string typeName { get; set; }
        public string requireValue { get; set; }
        public string currentValue { get; set; }
        public bool satisfy { get; set; }
        public Constant.RequireCategory category { get; private set; }
        public int typeId { get; private set; }
        public int current { get; private set; }
        public int required { get; private set; }

        protected virtual void BuildRequirementStrings()
        {

        }

        /// <summary>
        /// Returns the stored flag, which has a public setter, so a later change to satisfy changes
        /// the result.
        /// </summary>
        public bool IsSatisfy()
        {
            return satisfy;
        }

        public string GetTypeName()
        {
            return typeName;
        }

        public string GetRequireValue()
        {
            return requireValue;
        }

        public string GetCurrentValue()
        {
            return currentValue;
        }
    }

    public class RequireFormater : IRequireFormater
    {
        public RequireFormater()
        {
        }

        /// <summary>
        /// The base format only fills the two number strings and leaves typeName unset.
        /// </summary>
        public virtual void FormatRequirement(UpgradeRequire req)
        {
            req.currentValue = GetNumberValue(req.current);
            req.requireValue = GetNumberValue(req.required);
        }

        public static string GetValueWithLevel(int inValue)
        {
            // Puts the localized level label in front of the raw number.
            return NGUIMediator.GetLocalizedString("Common.Lvl") + inValue;
        }

        public static string GetNumberValue(int inValue)
        {
            return Global.NumFormat(inValue);
        }
    }

    public class RequireFormaterAllianceLevel : RequireFormater
    {
        public RequireFormaterAllianceLevel()
        {
        }

        public override void FormatRequirement(UpgradeRequire req)
        {
            // Alliance level shows both values as levels under a fixed localized title.
            req.typeName = NGUIMediator.GetLocalizedString("Alliance.AllianceLevel");
            req.currentValue = RequireFormater.GetValueWithLevel(req.current);
            req.requireValue = RequireFormater.GetValueWithLevel(req.required);
        }
    }

    public class RequireFormaterAllianceBuff : RequireFormater
    {
        public RequireFormaterAllianceBuff()
        {
        }
        private static string keyString = "AllianceBuff.t{0}_Title";
        public override void FormatRequirement(UpgradeRequire req)
        {
            // The buff title key is built from the type id, so each buff type has its own
            // localized name.
            string str = string.Format(keyString, req.typeId);
            req.typeName = NGUIMediator.GetLocalizedString(str);
            req.currentValue = RequireFormater.GetValueWithLevel(req.current);
            req.requireValue = RequireFormater.GetValueWithLevel(req.required);
        }
    }

    public class RequireFormaterAlliancePoint : RequireFormater
    {
        public RequireFormaterAlliancePoint()
        {
        }

        public override void FormatRequirement(UpgradeRequire req)
        {
            // Alliance points keep a fixed title but format the values as plain numbers, unlike
            // the level-based categories.
            req.typeName = NGUIMediator.GetLocalizedString("Alliance.AlliancePoints");
            req.currentValue = RequireFormater.GetNumberValue(req.current);
            req.requireValue = RequireFormater.GetNumberValue(req.required);
        }
    }
}
