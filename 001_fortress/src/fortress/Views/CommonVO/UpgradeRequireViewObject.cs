/*
 * Collects requirements and tracks whether all of them are met.
 */
using System.Collections.Generic;

namespace fortress.Views.CommonVO
{
    public class UpgradeRequireViewObject
    {
        public UpgradeRequireViewObject()
        {
            this.requireList = new List<IUpgradeRequire>();
            this.satisfyAll = true;
        }

        public IList<IUpgradeRequire> requireList { get; private set; }

        public bool satisfyAll { get; private set; }

        public void AddRequire(IUpgradeRequire req)
        {
            requireList.Add(req);
            // satisfyAll starts true and stays false after the first unmet requirement until
            // Reset, e.g. met, unmet, met leaves it false.
            if (satisfyAll)
            {
                satisfyAll &= req.IsSatisfy();
            }
        }

        public void Reset()
        {
            requireList.Clear();
            satisfyAll = true;
        }

    }
}
