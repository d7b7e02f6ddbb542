/*
 * Holds the values needed to open a book: client, book, resource, environment and user IDs, plus a
 * page number.
 */
using System.Diagnostics.Contracts;
using IxneRix.Common;

namespace IxneRix
{
    public class OpenBookParams
    {
        public string CLIENT_ID { get; set; }
        public string BOOK_ID { set; get; }
        public string RESOURCE_ID { set; get; }

        /// <summary>
        /// Starts at -1, the same default as AppConstants.PAGE_NUMBER.
        /// </summary>
        public int PAGE_NUMBER { get; set; } = -1;

        public string ENV { get; set; }
        public string USER_ID { get; set; }
        //旧平台的解密和2017新加的体系ID
        public string USER_ID_WELDEDEX { get; set; }
    }
}
