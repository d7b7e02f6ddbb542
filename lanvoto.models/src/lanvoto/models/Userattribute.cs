/*
 * Holds a user's attributes as read from JSON by Json.NET. Properties without a JsonProperty name
 * bind by their own names. The download, journal and interface entries are mapped from the JSON
 * names "resource", "journal" and "pc".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace lanvoto.models
{
    /// <summary>
    /// 用户属性
    /// </summary>
    public class Userattribute
    {
        /// <summary>
        /// Typed as object, so a number, a string or a nested JSON value all bind without a
        /// conversion error.
        /// </summary>
        public object org_id { get; set; }

        public string zxxkc { get; set; }

        public int check_rkxd { get; set; }

        public string rkxd { get; set; }

        private int _role;
        [JsonProperty("role")]
        public int role
        {
            get { return this._role; }
            set { this._role = value; }
        }

        public string phone { get; set; }

        public string photo { get; set; }

        public string rname { get; set; }

        public string school { get; set; }

        public string sex { get; set; }

        public string ps { get; set; }

        public string pt { get; set; }

        private bool isAuditUser;
        /// <summary>
        /// Json.NET skips this property and its setter is private, so within this class it keeps
        /// its default of false.
        /// </summary>
        [JsonIgnore]
        public bool IsAuditUser
        {
            get { return this.isAuditUser; }
            private set { this.isAuditUser = value; }
        }

        private string isResDownload;
        /// <summary>
        /// Kept as a string rather than a bool, so the raw JSON text is stored and callers must
        /// interpret it.
        /// </summary>
        [JsonProperty("resource")]
        public string IsResourceDownload
        {
            get { return this.isResDownload; }
            set { this.isResDownload = value; }
        }

        private string journal;
        [JsonProperty("journal")]
        public string IsJournalEnable
        {
            get { return this.journal; }
            set { this.journal = value; }
        }

        private List<string> interfaceList;
        /// <summary>
        /// Stays null when the JSON has no "pc" entry.
        /// </summary>
        [JsonProperty("pc")]
        public List<string> InterfaceList
        {
            get { return this.interfaceList; }
            set { this.interfaceList = value; }
        }
    }
}
