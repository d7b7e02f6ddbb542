/*
 * Defines an exception that carries, besides its message, the id of the textbook involved and an
 * error category taken from the enum.
 */
using System;

namespace lanvoto.transfer.Exceptions
{
    public enum SDKErrorNoEnum
    {
        SystemError = 0,  //系统错误
        NoPermission = 1, //无此书本权限
        NetError = 2, //连接错误
        CommonError = 3, //通用错误
    }

    public class SDKException : Exception
    {
        public SDKException(string textBookId, string message, SDKErrorNoEnum errorCode) : base(message)
        {
            TextBookId = textBookId;
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Both properties are set only by the constructor, so callers read them unchanged.
        /// </summary>
        public string TextBookId { get; private set; }
        public SDKErrorNoEnum ErrorCode { get; private set; }
    }
    
}
