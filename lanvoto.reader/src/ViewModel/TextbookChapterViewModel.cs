/*
 * Loads a textbook's chapters through local data access and exposes only the top-level ones in
 * ChapterList, after linking every chapter to its parent. InitData clears the list and fetches the
 * flat chapter list by textbook ID. For each root it walks the descendants recursively with
 * ForeachPropertyNode, setting ParentChapter on each one. GetChapterById does its own fetch and
 * looks up a single chapter by ID.
 */
using SELMELIO.Models;
using SELMELIO.Data;
using SELMELIO.CalveNix;
using System.Collections.ObjectModel;
using System.Linq;

namespace lanvoto.reader.ViewModel
{
    public class TextbookChapterViewModel : BaseModel
    {
        private ObservableCollection<ChaptersModel> mChapterList;
        public ObservableCollection<ChaptersModel> ChapterList
        {
            get { return mChapterList; }
            set { mChapterList = value; OnPropertyChanged(() => ChapterList); }
        }

        public TextbookChapterViewModel()
        {
            mChapterList = new ObservableCollection<ChaptersModel>();
        }

        /// <summary>
        /// 加载章节
        /// </summary>
        /// <param name="strTbid"></param>
        public void InitData(string strTbid)
        {
            if (ChapterList != null)
            {
                ChapterList.Clear();
            }

            ChaptersModelList lstCharters = GetChaptersByTbId(strTbid);
            // When the fetch returns null, ChapterList stays empty after the clear above.
            if (lstCharters == null) return;

            foreach (ChaptersModel model in lstCharters)
            {
                // Roots are chapters whose PId is empty or "0". Example: A (PId "0"), B (PId A), C
                // (PId B) leave only A in ChapterList, with B.ParentChapter = A and
                // C.ParentChapter = B.
                if (string.IsNullOrEmpty(model.PId) || model.PId == "0" )
                {
                    ForeachPropertyNode(lstCharters, model, model.ID);
                    ChapterList.Add(model);
                }
            }
        }


        /// <summary>
        /// 根据教材id加载章节
        /// </summary>
        /// <returns></returns>
        private ChaptersModelList GetChaptersByTbId(string strTbId)
        {
            ChaptersDataAccess chaptersDataAccess = new ChaptersDataAccess();
            return chaptersDataAccess.GetChaptersByTbId(strTbId);
        }

        /// <summary>
        /// Fetches the whole chapter list again on every call and returns the first chapter with a
        /// matching ID, or null if none matches.
        /// </summary>
        public ChaptersModel GetChapterById(string strTbId, string chapterId)
        {
            return GetChaptersByTbId(strTbId).FirstOrDefault(p=>p.ID == chapterId);
        }

        /// <summary>
        /// Depth-first walk over PId links. It requires that the parent links form no cycle, since
        /// nothing here stops the recursion from revisiting a node.
        /// </summary>
        private void ForeachPropertyNode(ObservableCollection<ChaptersModel> list, ChaptersModel node, string id)
        {
            if (list == null) return;
            var child = list.Where(x => x.PId == id).ToList();
            if (child.Count >= 0)
            {
                foreach (ChaptersModel nodeModel in child)
                {
                    nodeModel.ParentChapter = node;
                    ForeachPropertyNode(list, nodeModel, nodeModel.ID);
                }
            }
        }
    }
}
