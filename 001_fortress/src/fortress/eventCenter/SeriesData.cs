/*
 * Builds the child events of a series event from the "subEvent" values of a server object, each
 * parsed as a full EventCenterData.
 */
using System.Collections.Generic;

namespace fortress.eventCenter
{
    [System.Serializable]
    public class SeriesData
    {
        public SeriesData(HashObject seriesObj)
        {
            IList<EventCenterData> eventDatas = _children;
            object[] objArray = Global.GetObjectValues(seriesObj["subEvent"]);
            if (objArray != null && objArray.Length > 0)
            {
                for (int i = 0; i < objArray.Length; i++)
                {
                    EventCenterData child = new EventCenterData(objArray[i] as HashObject);
                    // Children are numbered from 1 in server order; an absent or empty list leaves
                    // children empty.
                    child.seriesEventData.eventIndex = i + 1;
                    eventDatas.Add(child);
                }
            }
        }

        private IList<EventCenterData> _children = new List<EventCenterData>();

        public IList<EventCenterData> children
        {
            get { return _children; }
        }
    }
}
