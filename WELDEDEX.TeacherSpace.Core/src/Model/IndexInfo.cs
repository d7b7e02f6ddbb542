/*
 * Shapes the index data for a signed-in user: the user's profile, the subsystems the user can
 * reach with their navigation trees, and the A/B test entries, each naming a service, node and
 * component. IndexSystemNav nodes nest through their own children list and implement
 * Helper.IChildren over their own type. None of the lists are initialised here, so each stays null
 * until it is set or deserialized.
 */
using System;
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    [Serializable]
    public class IndexInfo
    {
        /// <summary>
        /// Its fields overlap those of the core User class, but pressFlag here is a bool while User
        /// stores it as a string, so copying between the two needs a conversion.
        /// </summary>
        public IndexUser user { get; set; }
     
        public List<IndexSystem> system { get; set; }
        
        public List<IndexAbtest> abtest { get; set; }
    }

    [Serializable]
    public class IndexUser
    {
  
        public string id { get; set; }
     
        public string humanName { get; set; }
     
        public string unitId { get; set; }
     
        public string unitName { get; set; }
        /// <summary>
        /// 区划code
        /// </summary>
        public string cantonCode { get; set; }
        /// <summary>
        /// 教师角色
        /// </summary>
        public string roleTypeId { get; set; }
        /// <summary>
        /// 出版社标识
        /// </summary>
        public bool pressFlag { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public string reviewStatus { get; set; }
        /// <summary>
        /// 首次登录标识。1初始
        /// </summary>
        public string usernameInitFlag { get; set; }
        /// <summary>
        /// 单位logo
        /// </summary>
        public string unitLogo { get; set; }
        public long initFlag { get; set; }
        /// <summary>
        /// 单位类型
        /// </summary>
        public string unitType { get; set; }
        /// <summary>
        /// 个人头像id
        /// </summary>
        public string portraitId { get; set; }
        public long ipFlag { get; set; }
        public long seedUserFlag { get; set; }
        /// <summary>
        /// 名师等级，0表示普通用户，大于0都是名师
        /// </summary>
        public string starTeacherLevel { get; set; }
        /// <summary>
        /// Kept as text, like starTeacherLevel above; that level is described in numbers (0 for an
        /// ordinary user, above 0 for a star teacher), so testing it against 0 needs parsing first.
        /// </summary>
        public string starTeacherFlag { get; set; }
    }


    [Serializable]
    public class IndexSystem
    {
        public string subSystemId { get; set; }
        public string subSystemName { get; set; }
        public string subSystemAlias { get; set; }
        public string subSystemLogo { get; set; }
        /// <summary>
        /// Null until set; each entry is the root of a navigation tree that nests through
        /// IndexSystemNav.children.
        /// </summary>
        public List<IndexSystemNav> nav { get; set; }
    }


    [Serializable]
    public class IndexSystemNav : Helper.IChildren<IndexSystemNav>
    {
        public string id { get; set; }
        public string title { get; set; }
        public string icon { get; set; }
        public string path { get; set; }
        //是否是同一个教育阶段
        public string seniorIds { get; set; }
        /// <summary>
        /// Null for a node built or deserialized without children, so recursive code over the tree
        /// must stop on null as well as on an empty list.
        /// </summary>
        public List<IndexSystemNav> children { get; set; }
    }


    [Serializable]
    public class IndexAbtest
    {
        public string serviceId { get; set; }
        public string nodeId { get; set; }
        public string component { get; set; }
    }
}
