// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
using System;
using System.Collections.Generic;

namespace Nakama
{
    /// <summary>Answers wait in a queue until ExecuteActions; a message sent while not connected is lost, as on a closed socket.</summary>
    public class NManagedClient
    {
        private readonly Queue<Action> _answers = new Queue<Action>();
        private string _userId;

        public NManagedClient(INClient client)
        {
        }

        public Action<INError> OnError { get; set; }

        public Action<NDisconnectEvent> OnDisconnect { get; set; }

        /// <summary>Runs queued answers until none is left, including those queued by the callbacks.</summary>
        public void ExecuteActions()
        {
            while (_answers.Count > 0)
            {
                _answers.Dequeue()();
            }
        }

        public void Connect(INSession session, Action<bool> callback)
        {
            _userId = NakamaServer.Connect(session.Token);
            var connected = _userId != null;
            _answers.Enqueue(() => callback(connected));
        }

        /// <summary>A close the client asks for itself is known at once: OnDisconnect runs before this returns.</summary>
        public void Disconnect()
        {
            if (_userId != null)
            {
                _userId = null;
                OnDisconnect?.Invoke(new NDisconnectEvent(1000, "disconnect"));
            }
        }

        public void Login(INAuthenticateMessage message, Action<INSession> callback, Action<INError> errback)
        {
            Answer(() => NakamaServer.Authenticate((NAuthenticateMessage)message, false), callback, errback);
        }

        public void Register(INAuthenticateMessage message, Action<INSession> callback, Action<INError> errback)
        {
            Answer(() => NakamaServer.Authenticate((NAuthenticateMessage)message, true), callback, errback);
        }

        public void Send<T>(INCollatedMessage<T> message, Action<T> callback, Action<INError> errback)
        {
            var userId = _userId;
            if (userId == null)
            {
                return;
            }
            Answer(() => message.Execute(NakamaServer.User(userId)), callback, errback);
        }

        private void Answer<T>(Func<T> request, Action<T> callback, Action<INError> errback)
        {
            try
            {
                var result = request();
                _answers.Enqueue(() => callback(result));
            }
            catch (NError error)
            {
                _answers.Enqueue(() => (errback ?? OnError)?.Invoke(error));
            }
        }
    }
}
