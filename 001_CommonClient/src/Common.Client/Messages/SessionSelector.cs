using Common.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Common.Client.Messages
{
    public class SessionSelector : Message
    {
        public enum SessionSelectorEvent : byte
        {
            None = 0,
            Request = 1,
            Response,
            Connect,
            Error,
        }

        private SessionSelectorEvent _event;
        private List<Session> _sessions;
        private Guid _senderId;

        public SessionSelectorEvent Event
        {
            get { return _event; }
            set { _event = value; }
        }
        public List<Session> Sessions
        {
            get { return _sessions; }
            set { _sessions = value; }
        }
        public int SelectedSessionId
        {
            get {
                var id = Sessions.Where(s => s.Selected).Select(s => s.Id).FirstOrDefault();
                if (id > 0)
                    return id;
                return -1;
            }
            set {
                var session = Sessions.Where(s => s.Id == value).FirstOrDefault();
                if (session != null)
                {
                    session.Selected = true;
                }
            }
        }
        public Session SelectedSession
        {
            get {
                return Sessions.Where(s => s.Selected).FirstOrDefault();
            }
        }
        public Guid SenderId
        {
            get { return _senderId; }
            set { _senderId = value; }
        }

        /// REQUEST
        public SessionSelector(SessionSelectorEvent evt, Guid senderId = default(Guid))
        {
            if (evt != SessionSelectorEvent.Request)
                throw new ArgumentException(lang.bl.뇋뇏(), lang.bl.뇋높());
            Event = evt;
            SenderId = senderId;
        }
        public SessionSelector() { }
        public SessionSelector(SessionSelectorEvent evt, Session session, Guid senderId = default(Guid))
        {
            if (evt == SessionSelectorEvent.Request)
                throw new ArgumentException(lang.bl.뇋뇏(), lang.bl.뇋뇅());
            Event = evt;
            Sessions = new List<Session>() { session };
            SenderId = senderId;
        }
        public SessionSelector(SessionSelectorEvent evt, List<Session> sessions, Guid senderId = default(Guid))
        {
            if (evt == SessionSelectorEvent.Request)
                throw new ArgumentException(lang.bl.뇋뇏(), lang.bl.뇋뇅());
            Event = evt;
            Sessions = sessions;
            SenderId = senderId;
        }
        public override MessageType Type { get { return MessageType.SessionSelector; } }
        public override byte[] Serialize()
        {
            /// REQUEST MESSAGE:
            /// ---------------------------
            /// TYPE              = 158;
            /// EVENT             = 1 == REQUEST, 2 == RESPONSE, 3 == CONNECT, 4 == ERROR;
            /// SENDER_ID         = UUID (16 BYTES LONG);
            /// ---
            /// FIXED MESSAGE SIZE = 23
            /// ---------------------------

            /// RESPONSE/CONNECT/ERROR MESSAGE:
            /// ---------------------------
            /// TYPE           = 158;
            /// EVENT         = 1 == REQUEST, 2 == RESPONSE, 3 == CONNECT, 4 == ERROR;
            /// SENDER_ID      = UUID (16 BYTES LONG);
            /// SESSIONS_LENGTH = SESSIONS BYTES LENGTH;
            /// SESSIONS       = AN ARRAY OF SESSIONS (JSON, UTF-8);
            /// FIXED MESSAGE SIZE + 2 + SESSIONS_LENGTH
            /// ---------------------------
            /// PAYLOAD
            byte[] sessionsData = Event == SessionSelectorEvent.Request ? new byte[] { } : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Sessions, Formatting.None));
            var messageLength = Event == SessionSelectorEvent.Request ? 23 : 23 + 2 + sessionsData.Length;
            byte[] buffer = new byte[messageLength];
            buffer[1] = (byte)MessageType.SessionSelector;
            Buffer.BlockCopy(BitConverter.GetBytes(messageLength), 0, buffer, 2, 4);
            buffer[6] = (byte)Event;
            Buffer.BlockCopy(SenderId.ToByteArray(), 0, buffer, 7, 16);
            if(Event != SessionSelectorEvent.Request)
            {
                buffer[23] = (byte)(sessionsData.Length / 256);
                buffer[24] = (byte)(sessionsData.Length % 256);
                Buffer.BlockCopy(sessionsData, 0, buffer, 25, sessionsData.Length);
            }
            return buffer;
        }
        public static Message DeserializeMessage(byte[] data)
        {
            var evt = (SessionSelectorEvent)data[6];
            byte[] senderIdBytes = new byte[16];
            Buffer.BlockCopy(data, 7, senderIdBytes, 0, 16);
            var senderId = new Guid(senderIdBytes);

            if(evt == SessionSelectorEvent.Request)
            {
                return new SessionSelector(evt, senderId);
            }

            var sessionsLength = (data[23] * 256) + data[24];
            var sessions = JsonConvert.DeserializeObject<List<Session>>(Encoding.UTF8.GetString(data, 25, sessionsLength));
            return new SessionSelector(evt, sessions, senderId);
        }
    }
}
