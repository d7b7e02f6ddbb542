/*
 * Data holders for user, tenant, verification and school records. UserInfo wraps one UserLogin in
 * user. UserLogin shares the fields id through portraitId with PersonalCenterUser and adds token.
 * Tenants pairs an id with a name. VerifyUserInfo groups a code with email, telNum, operatingMode
 * and verifyIdentity. SchoolInfo keeps every unit detail as a string.
 */
using System;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    [Serializable]
    public class UserInfo
    {
        /// <summary>
        /// user has no initializer, so it is null until assigned, and reading user.token before
        /// then throws.
        /// </summary>
        public UserLogin user { get; set; }
    }
    [Serializable]
    public class UserLogin
    {
        public string id { get; set; }
        public string humanName { get; set; }
        /// <summary>
        /// token appears only in UserLogin, not in PersonalCenterUser.
        /// </summary>
        public string token { get; set; }
        public string unitId { get; set; }
        public string unitName { get; set; }
        public string cantonCode { get; set; }
        public string roleTypeId { get; set; }
        public bool pressFlag { get; set; }
        public string reviewStatus { get; set; }
        public string usernameInitFlag { get; set; }
        public string unitLogo { get; set; }
        public int initFlag { get; set; }
        public string unitType { get; set; }
        public string portraitId { get; set; }
    }

    [Serializable]
    public class Tenants
    {
        public string id { get; set; }
        public string tenantName { get; set; }
    }

    /// <summary>
    /// 账号校验信息类
    /// </summary>
    public class VerifyUserInfo
    {
        public string code { get; set; }
        public string email { get; set; }
        public string operatingMode { get; set; }
        public string telNum { get; set; }
        /// <summary>
        /// verifyIdentity is the only int here; the other four fields are strings.
        /// </summary>
        public int verifyIdentity { get; set; }
    }

    [Serializable]
    public class SchoolInfo
    {
        public string id { get; set; }
        public string unitName { get; set; }
        public string address { get; set; }
        public string cantonCode { get; set; }
        public string telOffice { get; set; }
        public string businessLicenseId { get; set; }
        public string operatingLicenseId { get; set; }
        public string createType { get; set; }
        public string grantType { get; set; }
        /// <summary>
        /// createTime is kept as a string, so no date parsing happens in this class.
        /// </summary>
        public string createTime { get; set; }
        public string seniorId { get; set; }
        public string schoolCode { get; set; }
        /// <summary>
        /// activeFlag is a string, not a bool, so any text value can be stored.
        /// </summary>
        public string activeFlag { get; set; }
        public string unitType { get; set; }
    }

}
