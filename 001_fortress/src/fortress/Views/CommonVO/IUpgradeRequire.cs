/*
 * Reports whether a requirement is met, along with its type name and its required and current
 * values as strings.
 */
namespace fortress.Views.CommonVO
{
    public interface IUpgradeRequire
    {
        bool IsSatisfy();

        string GetTypeName();

        string GetRequireValue();

        string GetCurrentValue();
    }
}
