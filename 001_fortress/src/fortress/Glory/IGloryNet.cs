/*
 * Saves three glory icon strings with a HashObject callback, and applies update data given as a
 * Hashtable.
 */
using System.Collections;

namespace fortress.Glory
{
    public interface IGloryNet
    {
        void SaveGloryIconData(string lastData, string individualData, string allianceData, System.Action<HashObject> callback);

        void UpdateGloryIconData(Hashtable data);
    }
}
