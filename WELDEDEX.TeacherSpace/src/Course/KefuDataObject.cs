/*
 * Passes the string given to ClickMessage on to every ClicedMessage subscriber; with no
 * subscribers the call does nothing.
 */
using System;
using WELDEDEX.TeacherSpace.CefSharp;

namespace WELDEDEX.TeacherSpace.Course
{
    public class KefuDataObject : BoundObject
    {
        public event Action<string> ClicedMessage;

        public void ClickMessage(string data)
        {
            ClicedMessage?.Invoke(data);
        }
    }
}
