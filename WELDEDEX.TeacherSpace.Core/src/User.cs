/*
 * Holds the signed-in user's identity, password, token and unit details, plus a list of PC ids
 * that the constructor creates empty so callers can add to it at once.
 */
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Core
{
    /// <summary>
    /// 当前登录用户
    /// </summary>
    public class User
    {
        public User()
        {
            pcIds = new List<string>();
        }
        public string ID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string HumanName { get; set; }
        public string Token { get; set; }
        public string unitId{get;set;}
        public string unitName{get;set;}
        public string cantonCode{get;set;}
        public string roleTypeId{get;set;}
        /// <summary>
        /// Stored as a string here, while IndexUser.pressFlag is a bool, so filling one from the
        /// other needs an explicit conversion.
        /// </summary>
        public string pressFlag{get;set;}
        public string reviewStatus{get;set;}
        public string usernameInitFlag{get;set;}
        public string unitType{get;set;}
        public string portraitId{get;set;}
        public List<string> pcIds { get; set; }
        public string courseOffLineExpirationDay { get; set; }
    }
}
