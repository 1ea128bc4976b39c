/*
 * A mutable set of setup choices shared by reference between the ribbon handlers and the setup
 * window: cycle mode flags, ambient temperature, cycle count, waiting time, the selected session,
 * and controller and recording state.
 */
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.UI.DataRecorder;
using System.Windows.Forms;

namespace GearboxHeatPrediction
{
    public class SetupData
    {
        public bool cyclesContinuous;
        public bool cyclesNumberOfCycles;
        public bool cyclesWaitingtime;
        public double ambientTemperature;
        public int numberOfCycles;
        public double waitingtimeSeconds;
        public DataRecorderDBSink.Session selectedSession;
        public bool inputError;

        public string systemId;
        public bool compactGearboxController;
        public bool recording;
        public RsMechanicalUnit mech;
    }
}
