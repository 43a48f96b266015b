/*
 * Wraps a list of book entries; the constructor starts it as an empty list rather than null.
 */
using System.Collections.Generic;

namespace fortress.Views.GeneralSkill.SkillLearning.VO
{
    public class BookListViewObject
    {
        public IList<BookItemViewObject> bookList;
       
        public BookListViewObject()
        {
            this.bookList = new List<BookItemViewObject>();
        }
    }
}
