/*
 * Describes one app as a row of table app_entity, with appId marked as primary key and each column
 * named by an attribute; Clone gives a shallow copy.
 */
using System.Collections.Generic;
using SELMELIO.Attributes;

namespace lanvoto.models
{
    [Table("app_entity")]
    public class AppEntity
    {
        [PrimaryKey]
        [Column("appId")]
        public string appId { get; set; }

        [Column("version")]
        public int version { get; set; }

        [Column("localVersion")]
        public int localVersion { get; set; }

        [Column("state")]
        public int state { get; set; }

        [Column("path")]
        public string path { get; set; }

        [Column("pubpath")]
        public string pubpath { get; set; }

        [Column("Title")]
        public string Title { get; set; }

        [Column("exeName")]
        public string exeName { get; set; }

        [Column("device")]
        public string device { get; set; }

        [Column("icon")]
        public string icon { get; set; }

        [Column("remark")]
        public string remark { get; set; }

        [Default(0)]
        [Column("appType")]
        public int appType { get; set; }

        [Column("xk")]
        public string xk { get; set; }

        [Column("xd")]
        public string xd { get; set; }

        /// <summary>
        /// XkList and XdList carry no Column attribute, unlike the string columns xk and xd.
        /// </summary>
        public List<string> XkList { get; set; }

        public List<string> XdList { get; set; }

        public AppEntity Clone()
        {
            // MemberwiseClone copies fields shallowly, so the copy shares the same XkList and
            // XdList objects, and adding to one copy's list changes the other's too.
            return (AppEntity)MemberwiseClone();
        }
    }
}
