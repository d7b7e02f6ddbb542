using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIO.Utilities
{
    /// <summary>
    /// 进程内消息传递：Send把消息同步发给按其类型和token注册的每个接收者（token为null即默认通道）
    /// </summary>
    public class MessageBus
    {
        private class Registration
        {
            public WeakReference Recipient;
            public Type MessageType;
            public object Token;
            public Delegate Action;
        }

        private readonly List<Registration> mRegistrations = new List<Registration>();

        public static MessageBus Default { get; } = new MessageBus();

        public void Register<T>(object recipient, Action<T> action)
        {
            Register(recipient, null, action);
        }

        public void Register<T>(object recipient, object token, Action<T> action)
        {
            lock (mRegistrations)
            {
                mRegistrations.Add(new Registration { Recipient = new WeakReference(recipient), MessageType = typeof(T), Token = token, Action = action });
            }
        }

        public void Send<T>(T message)
        {
            Send(message, null);
        }

        public void Send<T>(T message, object token)
        {
            List<Registration> targets;
            lock (mRegistrations)
            {
                mRegistrations.RemoveAll(r => !r.Recipient.IsAlive);
                targets = mRegistrations.Where(r => r.MessageType == typeof(T) && Equals(r.Token, token)).ToList();
            }
            foreach (var r in targets)
            {
                ((Action<T>)r.Action)(message);
            }
        }

        /// <summary>移除接收者对T类型消息的全部注册</summary>
        public void Unregister<T>(object recipient)
        {
            lock (mRegistrations)
            {
                mRegistrations.RemoveAll(r => r.MessageType == typeof(T) && (!r.Recipient.IsAlive || r.Recipient.Target == recipient));
            }
        }

        public void Unregister<T>(object recipient, object token)
        {
            lock (mRegistrations)
            {
                mRegistrations.RemoveAll(r => r.MessageType == typeof(T) && Equals(r.Token, token) && (!r.Recipient.IsAlive || r.Recipient.Target == recipient));
            }
        }
    }
}
