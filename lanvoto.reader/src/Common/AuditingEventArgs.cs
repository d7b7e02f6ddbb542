/*
 * Carries an audit result to event subscribers, and defines the shapes that audit-server JSON
 * replies are parsed into: a bare result code, and a sidebar reply with a state, per-card states
 * and three counts.
 */
using System;
using SELMELIO.Models;

namespace lanvoto.reader.Common
{
    /// <summary>
    /// 审核结果Args
    /// </summary>
    public class AuditingEventArgs : EventArgs
    {
        /// <summary>
        /// 审核结果model
        /// </summary>
        public AuditModel AuditingModel { get; set; }

        public AuditingEventArgs(AuditModel auditingModel) => AuditingModel = auditingModel;

    }
    public class AuditRequestRoot
    {
        public int _APP_RESULT_OPT_CODE { get; set; }
    }

    public class SideBarAuditDataRoot
    {
        public int _APP_RESULT_OPT_CODE { get; set; }

        public int state { get; set; }

        public Card_List[] card_list { get; set; }

        public int no_cnt { get; set; }

        public int ok_cnt { get; set; }

        public int ng_cnt { get; set; }
    }

    public class Card_List
    {
        public string id { get; set; }

        public int state { get; set; }
    }
}
