/*
 * Formats an UpgradeRequire in place and returns nothing.
 */
namespace fortress.Views.CommonVO
{
    public interface IRequireFormater
    {
        void FormatRequirement(UpgradeRequire req);
    }
}
