/*
 * Holds a response: a list of strings, a textual status code and a message.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace lanvoto.books.ViewModel
{
    public class DownloadedResponse
    {
        public List<string> dataList { get; set; }

        public string  statusCode { get; set; }

        public string msg { get; set; }

    }
}
