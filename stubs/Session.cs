// Stand-in for the vendor's IceLib: the server session (connected in process to the recorder
// server stand-in), the quality management recordings watch that relays recorder database
// notifications, and the wire protocol used to send search terms to the server.
using System;
using System.Collections.Generic;
using System.Globalization;
using PELMEDEX.Recorder.Server;

namespace PELMEDEX.IceLib.Connection
{
    public enum ConnectionState
    {
        Down,
        Up
    }

    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(ConnectionState state)
        {
            State = state;
        }

        public ConnectionState State { get; private set; }
    }

    /// <summary>A session of one user on the recorder server.</summary>
    public class Session
    {
        public Session(RecorderServer server, string userId)
        {
            Server = server;
            UserId = userId;
        }

        public RecorderServer Server { get; private set; }
        public string UserId { get; private set; }
        public ConnectionState State { get; private set; }

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        public void Connect()
        {
            SetState(ConnectionState.Up);
        }

        public void Disconnect()
        {
            SetState(ConnectionState.Down);
        }

        void SetState(ConnectionState state)
        {
            State = state;
            EventsHelper.Raise(ConnectionStateChanged, this, new ConnectionStateChangedEventArgs(state));
        }
    }//end of class Session
}

namespace PELMEDEX.IceLib.QualityManagement
{
    public enum RecorderDatabaseNotificationType
    {
        FormChanged,
        FormDeleted
    }

    public class RecorderDatabaseUpdateEventArgs : EventArgs
    {
        public RecorderDatabaseNotificationType NotificationClass { get; set; }
        public string RecordingId { get; set; }
        public string ObjectId { get; set; }
        public string QnId { get; set; }
        public string TagAttrName { get; set; }
        public string AttrValue { get; set; }
        public string Version { get; set; }
        public string CallerICUid { get; set; }
    }

    /// <summary>One manager per session.</summary>
    public class QualityManagementManager
    {
        static readonly Dictionary<PELMEDEX.IceLib.Connection.Session, QualityManagementManager> _instances = new Dictionary<PELMEDEX.IceLib.Connection.Session, QualityManagementManager>();

        QualityManagementManager(PELMEDEX.IceLib.Connection.Session session)
        {
            RecordingsManager = new QualityManagementRecordingsManager(session.Server);
        }

        public QualityManagementRecordingsManager RecordingsManager { get; private set; }

        public static QualityManagementManager GetInstance(PELMEDEX.IceLib.Connection.Session session)
        {
            lock (_instances)
            {
                QualityManagementManager manager;
                if (!_instances.TryGetValue(session, out manager))
                    _instances[session] = manager = new QualityManagementManager(session);
                return manager;
            }
        }
    }//end of class QualityManagementManager

    /// <summary>Between StartWatch and StopWatch it relays the server's database notifications.</summary>
    public class QualityManagementRecordingsManager
    {
        readonly RecorderServer _server;

        internal QualityManagementRecordingsManager(RecorderServer server)
        {
            _server = server;
        }

        public event EventHandler<RecorderDatabaseUpdateEventArgs> HandleRecorderDatabaseUpdate;

        public void StartWatch()
        {
            _server.Watch(this);
        }

        public void StopWatch()
        {
            _server.Unwatch(this);
        }

        internal void Notify(RecorderDatabaseUpdateEventArgs e)
        {
            EventsHelper.Raise(HandleRecorderDatabaseUpdate, this, e);
        }
    }//end of class QualityManagementRecordingsManager
}

namespace PELMEDEX.IceLib.Data.TransactionBuilder
{
    /// <summary>
    /// Each value is written as a type letter, the payload length, a colon and the payload
    /// (s: string, g: Guid, l: integer, d: date and time as round-trip text), so values follow
    /// each other with no separator and Decode gives them back in order.
    /// </summary>
    public static class MultiObjectWireProtocol
    {
        static string Write(char type, string payload)
        {
            return type + payload.Length.ToString(CultureInfo.InvariantCulture) + ":" + payload;
        }

        public static string Encode(string value) { return Write('s', value ?? string.Empty); }
        public static string Encode(Guid value) { return Write('g', value.ToString()); }
        public static string Encode(long value) { return Write('l', value.ToString(CultureInfo.InvariantCulture)); }
        public static string Encode(DateTime value) { return Write('d', value.ToString("o", CultureInfo.InvariantCulture)); }

        public static List<object> Decode(string data)
        {
            List<object> values = new List<object>();
            int position = 0;
            while (position < data.Length)
            {
                char type = data[position];
                int colon = data.IndexOf(':', position);
                int length = int.Parse(data.Substring(position + 1, colon - position - 1), CultureInfo.InvariantCulture);
                string payload = data.Substring(colon + 1, length);
                position = colon + 1 + length;
                switch (type)
                {
                    case 's': values.Add(payload); break;
                    case 'g': values.Add(new Guid(payload)); break;
                    case 'l': values.Add(long.Parse(payload, CultureInfo.InvariantCulture)); break;
                    case 'd': values.Add(DateTime.Parse(payload, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)); break;
                    default: throw new FormatException("unknown value type '" + type + "' at " + position);
                }
            }
            return values;
        }
    }//end of class MultiObjectWireProtocol
}
