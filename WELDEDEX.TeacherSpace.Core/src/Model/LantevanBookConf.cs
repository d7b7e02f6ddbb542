/*
 * Serializable description of one book catalog entry, with its order among siblings, a flag for
 * sub-entries and a tree code; here validFlag is text, unlike the integer validFlag on other
 * models.
 */
using System;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    [Serializable]
    public class LantevanBookConf
    {
        public string id { get; set; }
        public string bookId { get; set; }
        public string catalogName { get; set; }
        public string seniorId { get; set; }
        public int displayOrder { get; set; }
        public bool haveSub { get; set; }
        public string companyId { get; set; }
        public string treeCode { get; set; }
        public string validFlag { get; set; }
        public string sourceId { get; set; }

    }
}
