// Part of the MvvmCross replacement written for this tree: the Messenger plugin, the Json plugin (handing on
// to Newtonsoft.Json) and the log provider.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender) { }
    }

    /// <summary>Keeps its subscription alive: the messenger only holds it weakly.</summary>
    public sealed class MvxSubscriptionToken
    {
        internal MvxSubscriptionToken(Type messageType, Action<object> deliver)
        {
            MessageType = messageType;
            Deliver = deliver;
        }

        internal Type MessageType { get; }
        internal Action<object> Deliver { get; }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>Delivers each message on the publishing thread to every subscription whose token is still alive.</summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        readonly List<WeakReference<MvxSubscriptionToken>> subscriptions = new List<WeakReference<MvxSubscriptionToken>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            var token = new MvxSubscriptionToken(typeof(TMessage), message => deliveryAction((TMessage)message));
            lock (subscriptions)
                subscriptions.Add(new WeakReference<MvxSubscriptionToken>(token));
            return token;
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<MvxSubscriptionToken> alive;
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => !s.TryGetTarget(out _));
                alive = subscriptions.Select(s => s.TryGetTarget(out var token) ? token : null).Where(t => t != null).ToList();
            }
            foreach (var token in alive.Where(t => t.MessageType.IsInstanceOfType(message)))
                token.Deliver(message);
        }
    }
}

namespace MvvmCross.Base
{
    public interface IMvxJsonConverter
    {
        string SerializeObject(object toSerialise);
        T DeserializeObject<T>(string inputText);
    }
}

namespace MvvmCross.Plugin.Json
{
    public class MvxJsonConverter : MvvmCross.Base.IMvxJsonConverter
    {
        public string SerializeObject(object toSerialise) => JsonConvert.SerializeObject(toSerialise);

        public T DeserializeObject<T>(string inputText) => JsonConvert.DeserializeObject<T>(inputText);
    }
}

namespace MvvmCross.Logging
{
    public interface IMvxLog
    {
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor(string name);
    }

    /// <summary>Nothing in the tree writes to a log, so each log is a sink that keeps nothing.</summary>
    public class MvxLogProvider : IMvxLogProvider
    {
        class Log : IMvxLog
        {
        }

        public IMvxLog GetLogFor(string name) => new Log();
    }
}
