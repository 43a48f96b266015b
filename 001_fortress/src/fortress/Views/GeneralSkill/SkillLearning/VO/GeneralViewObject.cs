/*
 * Holds the selected knight's id and index together with the list of generals.
 */
using System.Collections.Generic;

namespace fortress.Views.GeneralSkill.SkillLearning.VO
{
    public class GeneralViewObject
    {
        public int curKnightID;

        public int curIndex;
        
        public IList<SingleGeneralViewObject> generalObjList;
    }
}
