/*
 * Rebuilds the list of signals that the add-in records. For every robot unit of every controller,
 * one torque and one speed motion signal per joint are added to the sink named Constants.SinkName.
 * UpdateAvailableSignals empties that sink and then calls AddSignalToSink to fill it again.
 */
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.API.Internal;
using System.Runtime.CompilerServices;

namespace GearboxHeatPrediction
{
    static class DataRecording
    {
        internal static void UpdateAvailableSignals(DataRecorderBase recorder, RsIrc5ControllerCollection rsCtrls)
        {
            var sink = recorder.Sinks[Constants.SinkName];
            // Clearing and refilling happen under one lock on the signal list, so code that locks
            // the same list never sees it half built.
            lock (sink.Signals)
            {
                sink.Signals.Clear();
                AddSignalToSink(sink, rsCtrls);
            }
        }

        internal static void AddSignalToSink(DataRecorderSinkBase dataRecorderSink, RsIrc5ControllerCollection rsCtrls)
        {
            // One signal info, numeric with step interpolation, is shared by every signal built
            // below.
            DataRecorderSignalInfo motionSignalInfo = new DataRecorderSignalInfo(SignalDataType.Numeric, SignalInterpolationType.Step, BuiltInControllerSourceSignals.MotionSignalTag);

            foreach (RsIrc5Controller rsController in rsCtrls)
            {
                foreach (RsMechanicalUnit mech in rsController.MechanicalUnits)
                {
                    if (mech.MechanicalUnitType == MechanicalUnitType.Robot)
                    {
                        // Axes run from 0 to Constants.Joints minus one, with two signals per
                        // axis; with, for example, 6 joints, each robot unit adds 12 signals.
                        for (int axis = 0; axis < Constants.Joints; ++axis)
                        {
                            DataRecorderSignal torqueSignal = StationsHelper.GetMotionSignal(rsController, mech.Name, axis, Prediction.FeedbackSumTorqueSignal, motionSignalInfo, "");

                            dataRecorderSink.Signals.Add(torqueSignal);

                            DataRecorderSignal speedSignal = StationsHelper.GetMotionSignal(rsController, mech.Name, axis, Prediction.FeedbackSpeedSignal, motionSignalInfo, "");

                            dataRecorderSink.Signals.Add(speedSignal);
                        }
                    }
                }
            }
        }
    }
}
