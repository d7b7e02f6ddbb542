/*
 * Defines Prism pub/sub events. LoginEvent carries LoginArgs, which holds the user info and login
 * type. LogoutEvent and LoadEndEvent carry only a string.
 */
using Prism.Events;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Login.ViewModels;

namespace WELDEDEX.TeacherSpace.Event
{

    public class LoginArgs
    {
        public UserInfo UserInfo { get; set; }
        public LoginType LoginType { set; get; }
    }
    public class LoginEvent : PubSubEvent<LoginArgs>
    {
    }

    public class LogoutEvent : PubSubEvent<string>
    {

    }


    public class LoadEndEvent : PubSubEvent<string>
    {

    }
}
