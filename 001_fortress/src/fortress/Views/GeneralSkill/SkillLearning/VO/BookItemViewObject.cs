/*
 * Plain record for one book entry: id, name, description, owned count and rarity.
 */
namespace fortress.Views.GeneralSkill.SkillLearning.VO
{
    public class BookItemViewObject
    {
        public int bookID;

        public string bookName;

        public string bookDesc;

        public int ownNum;
        
        public int rare;
    }
}
