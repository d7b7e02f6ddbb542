/*
 * Carries the parameters for selecting the user's resources: the ids of resources to cache at
 * first, plus the book and chapter, each by id and name. Every property is a plain get/set over
 * its backing field with no checks, so each one stays null until a caller sets it.
 */
using System.Collections.Generic;

namespace lanvoto.utility.Paramter
{
   public class SelectMyResParamter
    {
       #region 需要进行缓存的资源id

       /// <summary>
       /// The list is stored by reference, so changes made through the returned list change this
       /// object.
       /// </summary>
       private List<string> _lstInitAddResid;

       public List<string> LstInitAddResid
       {
           get { return _lstInitAddResid; }
           set { _lstInitAddResid = value; }
       }
       #endregion

       #region BookId
       private string _bookId;

       public string BookId
       {
           get { return _bookId; }
           set { _bookId = value; }
       }
       #endregion
       #region BookName
       private string _bookName;

       public string BookName
       {
           get { return _bookName; }
           set { _bookName = value; }
       }
       #endregion
       #region ChapterId
       private string _chapterId;

       public string ChapterId
       {
           get { return _chapterId; }
           set { _chapterId = value; }
       }
       #endregion
       #region ChapterName
       private string _chapterName;

       public string ChapterName
       {
           get { return _chapterName; }
           set { _chapterName = value; }
       }
       #endregion

    }
}
