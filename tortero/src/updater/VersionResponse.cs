/*
 * Response envelope for the version query: a status code and a message, with the VersionInfo
 * payload in result.
 */
using System;

namespace IxneRix.updater
{
    /// <summary>  更新的信息 </summary>
    [Serializable]
    public class VersionResponse
    {

        public string code { get; set; }
        public string message { get; set; }
        public VersionInfo result { get; set; }
    }

}
