using System;

namespace WELDEDEX.TeacherSpace.WebSocket
{
    /// <summary>
    /// The address in the phone remote-control QR code: the phone page (appSettings phoneAddress) with this
    /// client's WebSocket server, the signed-in teacher (empty when teaching an offline course unsigned) and the time.
    /// </summary>
    public static class PhoneAddress
    {
        public static string Build(string phonePage, string ip, int port, string account, DateTime time)
        {
            string address = $"{phonePage}?ip={ip}:{port}";
            address += $"&account={account}&time={Common.DateTimeExtension.ToTicks(time)}";
            return address;
        }
    }
}
