/*
 * Holds a teacher's profile as Newtonsoft.Json reads it, with each property bound to a fixed key
 * through JsonProperty. Strings and the nested OrgModel start null and the two integer fields
 * start 0, so missing keys leave those defaults rather than failing. School links appear three
 * ways: the nested org object, a single org_id string and an org_ids string. Nothing here keeps
 * them consistent.
 */
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model {
    /// <summary>
    /// 教师信息 Model
    /// </summary>
    public class TeacherModel {
        /// <summary>
        /// 学校
        /// </summary>
        private string academy = null;

        /// <summary>
        /// 学历信息
        /// </summary>
        private string degree = null;

        /// <summary>
        /// 民族
        /// </summary>
        private int folk = 0;

        /// <summary>
        /// 教师ID
        /// </summary>
        private string id = null;

        /// <summary>
        /// 教学经验信息
        /// </summary>
        private string learn = null;

        /// <summary>
        /// 专业
        /// </summary>
        private string major = null;

        /// <summary>
        /// 姓名
        /// </summary>
        private string name = null;

        /// <summary>
        /// 教师昵称
        /// </summary>
        private string nickname = null;

        /// <summary>
        /// 学校信息
        /// </summary>
        private OrgModel org = null;

        /// <summary>
        /// 教师头像地址
        /// </summary>
        private string photo = null;

        /// <summary>
        /// 教师备注
        /// </summary>
        private string remarks = null;

        /// <summary>
        /// 性别
        /// </summary>
        private int sex = 0;

        /// <summary>
        /// 关联学校ID
        /// </summary>
        private string orgId = null;

        /// <summary>
        /// 关联多个学校ID
        /// </summary>
        private string orgIds = null;

        #region public properties

        /// <summary>
        /// 学校
        /// </summary>
        [JsonProperty("academy")]
        public string Academy {
            // Academy is a plain string from its own key, while Org is a nested object from org.
            // Nothing here ties the two together.
            get {
                return this.academy;
            }
            set {
                this.academy = value;
            }
        }

        /// <summary>
        /// 学历信息
        /// </summary>
        [JsonProperty("degree")]
        public string Degree {
            get {
                return this.degree;
            }
            set {
                this.degree = value;
            }
        }

        /// <summary>
        /// 民族
        /// </summary>
        [JsonProperty("folk")]
        public int Folk {
            // Folk is an int, so a missing folk key and an explicit 0 both read as 0. A JSON value
            // that cannot convert to an integer fails deserialization of the whole object.
            get {
                return this.folk;
            }
            set {
                this.folk = value;
            }
        }

        /// <summary>
        /// 教师ID
        /// </summary>
        [JsonProperty("id")]
        public string Id {
            // Reads the id key, which holds the teacher's own ID, separate from OrgId.
            get {
                return this.id;
            }
            set {
                this.id = value;
            }
        }

        /// <summary>
        /// 教学经验信息
        /// </summary>
        [JsonProperty("learn")]
        public string Learn {
            get {
                return this.learn;
            }
            set {
                this.learn = value;
            }
        }

        /// <summary>
        /// 专业
        /// </summary>
        [JsonProperty("major")]
        public string Major {
            get {
                return this.major;
            }
            set {
                this.major = value;
            }
        }

        /// <summary>
        /// 姓名
        /// </summary>
        [JsonProperty("name")]
        public string Name {
            get {
                return this.name;
            }
            set {
                this.name = value;
            }
        }

        /// <summary>
        /// 教师昵称
        /// </summary>
        [JsonProperty("nickname")]
        public string Nickname {
            get {
                return this.nickname;
            }
            set {
                this.nickname = value;
            }
        }

        /// <summary>
        /// 学校信息
        /// </summary>
        [JsonProperty("org")]
        public OrgModel Org {
            // Filled from the nested org object, which Newtonsoft.Json builds as an OrgModel. A
            // null or absent org leaves this null, so code reading Org members needs a null check.
            get {
                return this.org;
            }
            set {
                this.org = value;
            }
        }

        /// <summary>
        /// 教师头像地址
        /// </summary>
        [JsonProperty("photo")]
        public string Photo {
            // Holds the value of the photo key exactly as given, with no check of its form.
            get {
                return this.photo;
            }
            set {
                this.photo = value;
            }
        }

        /// <summary>
        /// 教师备注
        /// </summary>
        [JsonProperty("remarks")]
        public string Remarks {
            get {
                return this.remarks;
            }
            set {
                this.remarks = value;
            }
        }

        /// <summary>
        /// 性别
        /// </summary>
        [JsonProperty("sex")]
        public int Sex {
            // Sex is an int like Folk, so an absent key and a zero give the same value after
            // reading.
            get {
                return this.sex;
            }
            set {
                this.sex = value;
            }
        }

        /// <summary>
        /// 关联学校ID
        /// </summary>
        [JsonProperty("org_id")]
        public string OrgId {
            // Reads org_id as a single string, while Org holds the nested object. Nothing here
            // fills one from the other.
            get {
                return this.orgId;
            }
            set {
                this.orgId = value;
            }
        }

        /// <summary>
        /// 关联多个学校ID
        /// </summary>
        [JsonProperty("org_ids")]
        public string OrgIDs {
            // The org_ids key binds to one string, not a list, so any splitting into several IDs
            // happens outside this class.
            get {
                return this.orgIds;
            }
            set {
                this.orgIds = value;
            }
        }

        #endregion
    }
}
