// Stand-in for the host program: the data recorder, its sinks and signals, and a database sink
// that keeps its sessions in memory.
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ABB.Robotics.RobotStudio
{
    /// <summary>
    /// Sinks are added to a recorder's collection, which sets each sink's DataRecorder and raises
    /// DataRecorderSinkAdded; enumerating the collection walks a copy, so a sink may be removed
    /// mid-loop. Signals come from GetMotionSignal, whose column picks a value from a unit's motion
    /// rows: with axis 2, torque gives column 5 and speed column 6, and any other signal number
    /// gives -1. The database sink's StartSession numbers a new session one past the count kept,
    /// and its signals from 1 upward in Signals order. Log needs a started session and a signal
    /// that was among Signals then; EndSession sets the duration, clears the current session and
    /// raises SessionEnded with its id. Dispose disables the sink and drops all sessions, so ids
    /// start again from 1.
    /// </summary>
    public class DataRecorderBase
    {
        internal DataRecorderBase()
        {
            Sinks = new DataRecorderSinkCollection(this);
        }

        public DataRecorderSinkCollection Sinks { get; }
    }

    public class DataRecorderSinkCollection : IEnumerable<DataRecorderSinkBase>
    {
        private readonly List<DataRecorderSinkBase> _sinks = new List<DataRecorderSinkBase>();
        private readonly DataRecorderBase _recorder;

        internal DataRecorderSinkCollection(DataRecorderBase recorder)
        {
            _recorder = recorder;
        }

        public event EventHandler<DataRecorderSinkAddedEventArgs> DataRecorderSinkAdded;

        /// <summary>
        /// The sink with this id, or null.
        /// </summary>
        public DataRecorderSinkBase this[string id]
        {
            get { return _sinks.FirstOrDefault(s => s.Id == id); }
        }

        public void Add(DataRecorderSinkBase sink)
        {
            _sinks.Add(sink);
            sink.DataRecorder = _recorder;
            DataRecorderSinkAdded?.Invoke(this, new DataRecorderSinkAddedEventArgs());
        }

        public void Remove(DataRecorderSinkBase sink)
        {
            _sinks.Remove(sink);
        }

        public bool Contains(string id)
        {
            return this[id] != null;
        }

        public IEnumerator<DataRecorderSinkBase> GetEnumerator()
        {
            return _sinks.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class DataRecorderSinkAddedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A sink records its signals only while it is enabled; it starts disabled.
    /// </summary>
    public abstract class DataRecorderSinkBase
    {
        protected DataRecorderSinkBase(string id, IList<DataRecorderSignal> signals)
        {
            Id = id;
            Signals = new List<DataRecorderSignal>(signals);
        }

        public string Id { get; }

        public bool Enabled { get; set; }

        public List<DataRecorderSignal> Signals { get; }

        public DataRecorderBase DataRecorder { get; internal set; }
    }

    /// <summary>
    /// A signal of one axis of one mechanical unit; the simulation logs the value in Column of the
    /// unit's motion rows.
    /// </summary>
    public class DataRecorderSignal
    {
        internal DataRecorderSignal(string id, string quantity, string systemId, string unitName, int column)
        {
            Id = id;
            Quantity = quantity;
            SystemId = systemId;
            UnitName = unitName;
            Column = column;
        }

        public string Id { get; }

        internal string Quantity { get; }

        internal string SystemId { get; }

        internal string UnitName { get; }

        internal int Column { get; }
    }

    public class DataRecorderSignalInfo
    {
        public DataRecorderSignalInfo(SignalDataType dataType, SignalInterpolationType interpolationType, string tag)
        {
            Tag = tag;
        }

        internal string Tag { get; }
    }

    public enum SignalDataType
    {
        Numeric
    }

    public enum SignalInterpolationType
    {
        Step
    }

    /// <summary>
    /// The stand-in shows SI units, so a value converts to itself.
    /// </summary>
    public class Quantity
    {
        public static Quantity GetBuiltinQuantity(string name)
        {
            return new Quantity();
        }

        public MeasuringUnit ActiveMeasuringUnit { get; } = new MeasuringUnit();
    }

    public class MeasuringUnit
    {
        public double ConvertFromSI(double value)
        {
            return value;
        }
    }
}

namespace RobotStudio.API.Internal
{
    public static class BuiltInControllerSourceSignals
    {
        public const string MotionSignalTag = "MotionSignal";
    }

    public static class StationsHelper
    {
        private const int TorqueSignal = 1613;
        private const int SpeedSignal = 1565;

        /// <summary>
        /// A motion signal of a unit's axis (counted from 0): 1613 its motor torque, 1565 its
        /// motor speed. Its id is "systemId\tag\unit\axis\signalNumber".
        /// </summary>
        public static DataRecorderSignal GetMotionSignal(RsIrc5Controller controller, string unitName, int axis,
            int signalNumber, DataRecorderSignalInfo info, string displayName)
        {
            string id = string.Join("\\", controller.SystemId, info.Tag, unitName, axis, signalNumber);
            int column = signalNumber == TorqueSignal ? 2 * axis + 1 : signalNumber == SpeedSignal ? 2 * axis + 2 : -1;
            string quantity = signalNumber == TorqueSignal ? "Torque" : "AngularVelocity";
            return new DataRecorderSignal(id, quantity, controller.SystemId, unitName, column);
        }
    }
}

namespace RobotStudio.UI.DataRecorder
{
    /// <summary>
    /// A sink that keeps each recording as a session in memory; fileName is where a database would
    /// lie, and nothing is written there.
    /// </summary>
    public class DataRecorderDBSink : DataRecorderSinkBase, IDisposable
    {
        private Session _current;
        private Dictionary<DataRecorderSignal, Signal> _currentSignals;

        public DataRecorderDBSink(string id, string fileName, IList<DataRecorderSignal> signals, string databaseId)
            : base(id, signals)
        {
            FileName = fileName;
        }

        public event EventHandler<SessionEndedEventArgs> SessionEnded;

        public string FileName { get; }

        public DataStore DBStuff { get; } = new DataStore();

        public void Dispose()
        {
            Enabled = false;
            DBStuff.Sessions.Clear();
        }

        internal void StartSession()
        {
            _current = new Session(DBStuff.Sessions.Count + 1);
            _currentSignals = new Dictionary<DataRecorderSignal, Signal>();
            foreach (DataRecorderSignal signal in Signals)
            {
                _currentSignals[signal] = new Signal(_currentSignals.Count + 1, signal.Id, signal.Quantity);
                _current.Signals.Add(_currentSignals[signal]);
            }
            DBStuff.Sessions.Add(_current);
        }

        internal void Log(DataRecorderSignal signal, double time, float value)
        {
            _current.LogItems.Add(new LogItem(time, _currentSignals[signal].SignalId, value));
        }

        internal void EndSession(double duration)
        {
            Session session = _current;
            session.Duration = duration;
            _current = null;
            SessionEnded?.Invoke(this, new SessionEndedEventArgs(session.SessionId));
        }

        public class DataStore
        {
            internal List<Session> Sessions { get; } = new List<Session>();

            public IEnumerable<Session> GetSessions()
            {
                return Sessions.ToList();
            }

            public Session GetSession(int sessionId)
            {
                return Sessions.FirstOrDefault(s => s.SessionId == sessionId);
            }

            public IEnumerable<Signal> GetSignals(int sessionId)
            {
                return GetSession(sessionId)?.Signals ?? new List<Signal>();
            }

            public IEnumerable<LogItem> GetAllLogItems(int sessionId)
            {
                return GetSession(sessionId)?.LogItems ?? new List<LogItem>();
            }
        }

        /// <summary>
        /// A recording; Duration, in seconds, is null until it has ended.
        /// </summary>
        public class Session
        {
            internal Session(int sessionId)
            {
                SessionId = sessionId;
                Name = "Recording " + sessionId;
            }

            public int SessionId { get; }

            public string Name { get; }

            public double? Duration { get; internal set; }

            internal List<Signal> Signals { get; } = new List<Signal>();

            internal List<LogItem> LogItems { get; } = new List<LogItem>();
        }

        public class Signal
        {
            internal Signal(int signalId, string id, string quantity)
            {
                SignalId = signalId;
                Id = id;
                Quantity = quantity;
            }

            public int SignalId { get; }

            public string Id { get; }

            public string Quantity { get; }
        }

        public class LogItem
        {
            internal LogItem(double time, int signalId, object valueObject)
            {
                Time = time;
                SignalId = signalId;
                ValueObject = valueObject;
            }

            public double Time { get; }

            public int SignalId { get; }

            public object ValueObject { get; }
        }

        public class SessionEndedEventArgs : EventArgs
        {
            internal SessionEndedEventArgs(int sessionId)
            {
                SessionId = sessionId;
            }

            public int SessionId { get; }
        }
    }
}
