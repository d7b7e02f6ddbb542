/*
 * Builds a fixed-size list of bookmark slots for the current page, and saves or deletes bookmarks
 * through local data access. Init loads the stored bookmarks for BookmarkInfo's book and user,
 * sorts them by a number parsed from FileName, and notes whether the current page already has one.
 * It then pads the list to 100 entries with placeholders for the current page, at most one of them
 * editable. DelBookMark soft-deletes SelectBookmark, appends a new placeholder and recomputes
 * which empty slot is editable. SaveBookmark replaces a stored bookmark under an ID made from TbID
 * and FileName. BookmarkInfo must be set before Init or DelBookMark runs.
 */
using SELMELIO.Data;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using SELMELIO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace lanvoto.reader.ViewModel
{
    public class TextbookMarkViewModel : BaseModel
    {
        private BookMarkModelList mlstBookmars;
        public BookMarkModelList LstBookMark
        {
            get { return mlstBookmars; }
            set { mlstBookmars = value; OnPropertyChanged(() => LstBookMark); }
        }

        private BookMarkModel mSelectBookmark;
        public BookMarkModel SelectBookmark
        {
            get { return mSelectBookmark; }
            set { mSelectBookmark = value; OnPropertyChanged(() => SelectBookmark); }
        }

        /// <summary>
        /// 书签页
        /// </summary>
        public BookMarkParamter BookmarkInfo { get; set; }

        /// <summary>
        /// 当前页是否存在书签
        /// </summary>
        public bool CurPageExist { get; set; }

        public void Init()
        {
            BookmarkDataAccess bookMarkData = new BookmarkDataAccess();
            //GetBookMarkByTbid ---新：0 已修改：2
            LstBookMark = bookMarkData.GetBookMarkByTbid(BookmarkInfo.BookID, BookmarkInfo.UserID, 0);

            if (LstBookMark == null)
            {
                LstBookMark = new BookMarkModelList();
            }

            foreach (BookMarkModel item in LstBookMark)
            {
                int sortnum = 0;
                // A FileName that does not parse gives SortNum 0, so that bookmark sorts first.
                // OrderBy is stable, so ties keep their stored order.
                int.TryParse(item.FileName, out sortnum);
                item.SortNum = sortnum;
            }

            List<BookMarkModel> lstSort = LstBookMark.OrderBy(a => a.SortNum).ToList();
            // Clearing and refilling keeps the same collection instance that the LstBookMark
            // assignment above already announced.
            LstBookMark.Clear();
            foreach (BookMarkModel item in lstSort)
            {
                LstBookMark.Add(item);
            }

            CurPageExist = false;
            //判断 是否已经当前包含当前页的书签
            var exists = LstBookMark.Where(a => a.PageNum == BookmarkInfo.PageNum);
            if (exists != null && exists.Count() > 0)
                CurPageExist = true;

            // Example: with 97 stored bookmarks and none on the current page, 3 placeholders are
            // added. Only the first (i = 0) stays editable. If the page already has a bookmark,
            // every placeholder is read-only. With 100 or more stored, nothing is added.
            if (LstBookMark.Count < 100)
            {
                int add = 100 - LstBookMark.Count;
                for (int i = 0; i < add; i++)
                {
                    var item = new BookMarkModel()
                    {
                        PageNum = BookmarkInfo.PageNum,
                        FileName = BookmarkInfo.PdfFileName,
                        TbID = BookmarkInfo.BookID,
                        UsreID = BookmarkInfo.UserID,
                    };
                    if (CurPageExist)
                        item.ReadonlyMark = true;
                    else if (i > 0)
                        item.ReadonlyMark = true;

                    LstBookMark.Add(item);
                }
            }
        }

        /// <summary>
        /// 删除书签
        /// </summary>
        /// <param name="strTbid">教材id</param>
        public void DelBookMark(string strTbid)
        {
            BookmarkDataAccess bookMarkData = new BookmarkDataAccess();
            // Marks the stored record with delete flag 1 and a timestamp. SelectBookmark must be
            // non-null here and below.
            bookMarkData.UpdateBookmarkDelFlg(SelectBookmark.ID, 1, DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE));

            // Removing one entry and adding one placeholder keeps the count unchanged. The
            // placeholder starts read-only, and the loop below decides which slot becomes
            // editable.
            LstBookMark.Remove(SelectBookmark);
            //如果是空的书签
            LstBookMark.Add(new BookMarkModel()
            {
                PageNum = BookmarkInfo.PageNum,
                FileName = BookmarkInfo.PdfFileName,
                TbID = strTbid,
                UsreID = BookmarkInfo.UserID,
                ReadonlyMark = true,
            });

            // Unlike Init, this check counts only bookmarks on the current page that have a
            // non-empty MarkName.
            bool exists = false;
            //判断 是否已经当前包含当前页的书签
            var bexists = LstBookMark.Where(a => a.PageNum == BookmarkInfo.PageNum && !string.IsNullOrEmpty(a.MarkName));
            if (bexists != null && bexists.Count() > 0)
                exists = true;

            bool isexists = false;
            // When the current page has no named bookmark, the first entry with an empty MarkName
            // becomes editable. This loop never sets ReadonlyMark to true, so every other entry
            // keeps its existing flag.
            for (int i = 0; i < LstBookMark.Count; i++)
            {
                BookMarkModel model = LstBookMark[i];
                if (string.IsNullOrEmpty(model.MarkName))
                {
                    if (!isexists && !exists)
                        model.ReadonlyMark = false;
                    isexists = true;
                }
            }
        }

        /// <summary>
        /// 保存书签
        /// </summary>
        /// <param name="bookmark"></param>
        public void SaveBookmark(BookMarkModel bookmark)
        {
            if (bookmark == null)
                return;


            // Example: TbID "B1" with FileName "12" gives "B112". Deleting by that ID before
            // inserting makes the save replace any stored bookmark with the same ID.
            bookmark.ID = bookmark.TbID + bookmark.FileName;
            BookmarkDataAccess bookMarkData = new BookmarkDataAccess();
            bookMarkData.DelBookMark(bookmark.ID);

            //保存书签
            List<BookMarkModel> lstBookMark = new List<BookMarkModel>();
            lstBookMark.Add(bookmark);
            bookMarkData.InsertBookMarks(lstBookMark);
        }

    }
}
