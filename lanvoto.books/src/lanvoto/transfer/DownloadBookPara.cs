/*
 * Holds the parameters of one book download: the book id, a numeric download type, whether
 * resources are fetched, and a chapter tree.
 */
using SELMELIO.Models;

namespace lanvoto.transfer
{
    class DownloadBookPara
    {
        private string bookId;

        public string BookId
        {
            get { return bookId; }
            set { bookId = value; }
        }

        /// <summary>
        /// Defaults are type 0 and resources on. BookId and ChaptersTree stay null until set.
        /// </summary>
        private int downloadType = 0;

        public int DownloadType
        {
            get { return downloadType; }
            set { downloadType = value; }
        }
        private bool isDownloadResource = true;

        public bool IsDownloadResource
        {
            get { return isDownloadResource; }
            set { isDownloadResource = value; }
        }
        private ChaptersModelList chaptersTree;

        public ChaptersModelList ChaptersTree
        {
            get { return chaptersTree; }
            set { chaptersTree = value; }
        }
    }
}
