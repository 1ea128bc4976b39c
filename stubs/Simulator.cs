// Stand-in for the host program: the simulation, which plays the robots' motion back into the
// enabled sinks of the data recorder.
using RobotStudio.UI.DataRecorder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ABB.Robotics.RobotStudio.Stations
{
    public enum SimulationState
    {
        Stopped,
        Running,
        Completed
    }

    public static class Simulator
    {
        public static DataRecorderBase DataRecorder { get; } = new DataRecorderBase();

        public static bool RecordingEnabled { get; set; }

        public static SimulationState State { get; private set; }

        public static event EventHandler StateChanged;

        /// <summary>
        /// Plays each mechanical unit's motion of the active station. While RecordingEnabled,
        /// every enabled sink gets a new session, in which each signal logs the value of its own
        /// unit and axis at each row's time; the session lasts until the last row's time.
        /// </summary>
        public static Task StartAsync()
        {
            SetState(SimulationState.Running);
            List<RsIrc5Controller> controllers = Station.ActiveStation.Irc5Controllers.ToList();
            double endTime = controllers.SelectMany(c => c.MechanicalUnits).Where(u => u.Motion != null && u.Motion.Count > 0)
                .Select(u => u.Motion.Last()[0]).DefaultIfEmpty(0).Max();
            List<DataRecorderDBSink> sinks = RecordingEnabled
                ? DataRecorder.Sinks.OfType<DataRecorderDBSink>().Where(s => s.Enabled).ToList()
                : new List<DataRecorderDBSink>();
            foreach (DataRecorderDBSink sink in sinks)
            {
                sink.StartSession();
                foreach (DataRecorderSignal signal in sink.Signals)
                {
                    RsMechanicalUnit unit = controllers.Where(c => c.SystemId == signal.SystemId)
                        .SelectMany(c => c.MechanicalUnits).FirstOrDefault(u => u.Name == signal.UnitName);
                    foreach (double[] row in unit?.Motion ?? new double[0][])
                    {
                        if (signal.Column > 0 && signal.Column < row.Length)
                        {
                            sink.Log(signal, row[0], (float)row[signal.Column]);
                        }
                    }
                }
            }
            SetState(SimulationState.Completed);
            foreach (DataRecorderDBSink sink in sinks)
            {
                sink.EndSession(endTime);
            }
            return Task.CompletedTask;
        }

        private static void SetState(SimulationState state)
        {
            State = state;
            StateChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
