using System.Collections.Generic;
using System.IO;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Login.HelperCommon;
using Xunit;

namespace TeacherSpace.Tests.Login
{
    /// <summary>The remembered logins file (LocalData\LoginInfoXml.xml) that the login window writes and auto-login reads.</summary>
    public class LoginInfoXmlHelperTests
    {
        private static readonly string InfoFile = Path.Combine(TeacherSpaceCoreConst.GetLocalDataFolder(), "LoginInfoXml.xml");

        [Fact]
        public void RememberedLogins_AreWrittenEncrypted_AndReadBackInOrder()
        {
            // As LoginWindowViewModel.RememberUserInfo keeps them: the last login first, no password unless remembered.
            new LoginInfoXmlHelper().CreateXml(new List<RememberUserInfo>
            {
                new RememberUserInfo { UserName = "teacher01", UserPwd = "Secret123", RememberPwd = true, AutomaticLogon = true, tenantId = "t1" },
                new RememberUserInfo { UserName = "teacher02", UserPwd = "", RememberPwd = false, AutomaticLogon = false, tenantId = "" },
            });

            var xml = File.ReadAllText(InfoFile);
            Assert.DoesNotContain("teacher01", xml);
            Assert.DoesNotContain("Secret123", xml);

            var users = new LoginInfoXmlHelper().GetLoginInfo();
            Assert.Equal(2, users.Count);
            Assert.Equal("teacher01", users[0].UserName);
            Assert.Equal("Secret123", users[0].UserPwd);
            Assert.True(users[0].RememberPwd);
            Assert.True(users[0].AutomaticLogon);
            Assert.Equal("t1", users[0].tenantId);
            Assert.Equal("teacher02", users[1].UserName);
            Assert.Equal("", users[1].UserPwd);
            Assert.False(users[1].AutomaticLogon);
        }

        [Fact]
        public void UnreadableFile_GivesNoRememberedLogin()
        {
            File.WriteAllText(InfoFile, "not xml");

            Assert.Empty(new LoginInfoXmlHelper().GetLoginInfo());
        }
    }
}
