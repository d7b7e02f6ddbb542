using System;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.WebSocket;
using Xunit;

namespace TeacherSpace.Tests.Shell
{
    /// <summary>
    /// The address in the phone remote-control QR code (WebSocketHelper.GetConnectAddress).
    /// </summary>
    public class PhoneAddressTests
    {
        [Fact]
        public void QrAddress_PointsThePhoneAtThisClientsServer()
        {
            var time = new DateTime(2026, 3, 1, 9, 30, 0);

            var address = PhoneAddress.Build("http://127.0.0.1/phone/", "192.168.1.20", 8081, "teacher-7", time);

            Assert.Equal($"http://127.0.0.1/phone/?ip=192.168.1.20:8081&account=teacher-7&time={time.ToTicks()}", address);
        }

        [Fact]
        public void QrAddress_WithNoTeacherSignedIn_HasAnEmptyAccount()
        {
            var address = PhoneAddress.Build("http://127.0.0.1/phone/", "192.168.1.20", 8080, null, DateTime.Now);

            Assert.Contains("&account=&time=", address);
        }
    }
}
