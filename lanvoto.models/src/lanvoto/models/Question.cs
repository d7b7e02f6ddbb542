/*
 * Carries one review record as exchanged in JSON. It holds textbook, chapter, agent, resource and
 * question identifiers, a state code and a review result code each paired with a display name, and
 * creation and modification times kept as strings. Newtonsoft.Json attributes bind most properties
 * to their snake_case keys. Properties with private setters can still be filled during
 * deserialization because the attribute opts them in, while callers outside the class can only
 * read them. Arrays of these records are held by QuestionListRoot and QuestionLogListRoot, and
 * QuestionList gathers them in an observable collection.
 */
namespace lanvoto.models
{   
    /// <summary>
    /// The property setters below assign their backing fields directly and call nothing on the base
    /// class.
    /// </summary>
    public class Question : SELMELIO.Models.BaseModel
    {
        //教材ID，动态资源文件名称
        private string id;
        
        //教材ID(编号)
        private string tbid;
        
        //教材名称
        private string tbName;
        
        //审核标题
        private string title;
        // 章ID
        private string chapter_id;
        // 章名称
        private string chapter_name;
        //审核人ID
        private string agent_id;
        //代理人名称
        private string agent_name;
        //审核备注
        private string resume;
        //附件路径
        private string attach_file_path;
        //页面
        private int page;
        
        //审核类型
        private int aType;
        
        //审核类型名称
        private string mTypeName;
        
        //(content_id)
        private string res_id;

        /// <summary>
        /// Resource type is kept as a string, unlike the numeric codes AuditType, State and
        /// ReviewResult.
        /// </summary>
        private string res_type;
        
        private string res_title;
        
        //状态
        private int state;
        
        //状态名称
        private string stateText;
        
        //发起时间
        private string s_create_time;
        
        //更新时间 更改为最后审核时间
        private string s_modify_time;
        
        //发起人名称
        private string s_creator_name;
        
        //审核状态（审核失败 审核中 审核结束）
        private int review_result;
        
        //审核状态名
        private string review_result_name;
        
        //题目id
        private string question_id;
        
        //题目描述
        private string questionresume;
        
        /// <summary>
        /// No field has an initializer and there is no constructor, so a key absent from the
        /// payload leaves its string property null and its int property 0.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("id")]
        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }
        
        /// <summary>
        /// The wire key is tb_id while the C# name is TBID; only the attribute string links them,
        /// so changing it breaks binding even if the property keeps its name.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("tb_id")]
        public string TBID
        {
            get
            {
                return this.tbid;
            }
            set
            {
                this.tbid = value;
            }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("tb_name")]
        public string TBName
        {
            get
            {
                return this.tbName;
            }
            set
            {
                this.tbName = value;
            }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("title")]
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("chapter_id")]
        public string ChapterId
        {
            get
            {
                return this.chapter_id;
            }
            set
            {
                this.chapter_id = value;
            }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("chapter_name")]
        public string ChapterName
        {
            get
            {
                return this.chapter_name;
            }
            set
            {
                this.chapter_name = value;
            }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("agent_id")]
        public string AgentId
        {
            get
            {
                return this.agent_id;
            }
            set
            {
                this.agent_id = value;
            }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("agent_name")]
        public string AgentName
        {
            get
            {
                return this.agent_name;
            }
            set
            {
                this.agent_name = value;
            }
        }
        
        /// <summary>
        /// resume holds the review remark and is a different key from question_resume, which binds
        /// to QuestionResume.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("resume")]
        public string Resume
        {
            get
            {
                return this.resume;
            }
            set
            {
                this.resume = value;
            }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("attach_file_path")]
        public string AttachFilePath
        {
            get
            {
                return this.attach_file_path;
            }
            set
            {
                this.attach_file_path = value;
            }
        }
        
        /// <summary>
        /// Page is an int, so Newtonsoft.Json converts a numeric string such as "3", but a
        /// non-numeric value makes deserialization throw.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("page")]
        public int Page
        {
            get
            {
                return this.page;
            }
            set
            {
                this.page = value;
            }
        }
        
        /// <summary>
        /// The wire key is about_type, not a name derived from AuditType or aType, so this
        /// attribute must stay if the property or field is renamed.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("about_type")]
        public int AuditType
        {
            get
            {
                return this.aType;
            }
            set
            {
                this.aType = value;
            }
        }
        
        /// <summary>
        /// With a private setter and no JsonProperty attribute, Newtonsoft.Json does not fill this
        /// from a payload, so only code inside Question can assign it. Serializing the object still
        /// writes it under the key TypeName.
        /// </summary>
        public string TypeName
        {
            get
            {
                return this.mTypeName;
            }
            private set
            {
                this.mTypeName = value;
            }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("res_id")]
        public string ResId
        {
            get
            {
                return this.res_id;
            }
            set
            {
                this.res_id = value;
            }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("res_type")]
        public string ResType
        {
            get
            {
                return this.res_type;
            }
            set
            {
                this.res_type = value;
            }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("res_title")]
        public string ResTitle
        {
            get
            {
                return this.res_title;
            }
            set
            {
                this.res_title = value;
            }
        }
        
        /// <summary>
        /// State and StateText come from the separate keys state and state_name, and nothing here
        /// derives one from the other or keeps them consistent.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("state")]
        public int State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
            }
        }
        
        /// <summary>
        /// Newtonsoft.Json deserialization writes through this private setter because of the
        /// attribute. The same holds for CreateTime, ModifyTime, CreateUserName and
        /// ReviewResultName.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("state_name")]
        public string StateText
        {
            get
            {
                return this.stateText;
            }
            private set
            {
                this.stateText = value;
            }
        }
        
        /// <summary>
        /// Times stay the strings the payload sent; no date parsing or time zone conversion
        /// happens, so ordering by these properties compares text.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("s_create_time")]
        public string CreateTime
        {
            get
            {
                return this.s_create_time;
            }
            private set
            {
                this.s_create_time = value;
            }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("s_modify_time")]
        public string ModifyTime
        {
            get
            {
                return this.s_modify_time;
            }
            private set
            {
                this.s_modify_time = value;
            }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("s_creator_name")]
        public string CreateUserName
        {
            get
            {
                return this.s_creator_name;
            }
            private set
            {
                this.s_creator_name = value;
            }
        }
        
        /// <summary>
        /// Like State, this code and ReviewResultName are bound from separate keys and never
        /// computed from each other.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("review_result")]
        public int ReviewResult
        {
            get
            {
                return this.review_result;
            }
            set
            {
                this.review_result = value;
            }
        }
        
        [Newtonsoft.Json.JsonPropertyAttribute("review_result_name")]
        public string ReviewResultName
        {
            get
            {
                return this.review_result_name;
            }
            private set
            {
                this.review_result_name = value;
            }
        }
        
        /// <summary>
        /// question_id is distinct from id, which the field comment ties to the textbook and its
        /// resource file name.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("question_id")]
        public string QuestionId
        {
            get
            {
                return this.question_id;
            }
            set
            {
                this.question_id = value;
            }
        }
        
        /// <summary>
        /// The key question_resume differs from the backing field name questionresume, which has no
        /// underscore.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("question_resume")]
        public string QuestionResume
        {
            get
            {
                return this.questionresume;
            }
            set
            {
                this.questionresume = value;
            }
        }
    }
}
