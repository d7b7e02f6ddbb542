// Stand-in for the VoiceApp7 SDK (vendor SDK, not served here): only the members this suite calls.
// The voice service is not reachable through it: every call throws, so the caller's download reports a failure.
using System;
using System.Collections.Generic;
using VoiceApp7.SDK.Model;

namespace VoiceApp7.SDK
{
    public static class VAppApiClient
    {
        private const string NotAvailable = "VoiceApp7 SDK is not available";

        public static void VoiceApiGetContentVersion(string bookId, object fileOperate, string zipPath, string thumbPath)
        {
            throw new NotSupportedException(NotAvailable);
        }

        public static void VoiceApiGetBookApp(string bookId)
        {
            throw new NotSupportedException(NotAvailable);
        }

        public static IEnumerable<DownloadAppResult> DownloadApp(string appPath, int courseType)
        {
            throw new NotSupportedException(NotAvailable);
        }
    }
}

namespace VoiceApp7.SDK.Model
{
    public class DownloadAppResult
    {
        public string context;
    }
}

namespace VoiceApp7.SDK.Constant
{
    public static class CourseType
    {
        public const int HaveAnswers = 0;
        public const int NoAnswers = 1;
    }
}
