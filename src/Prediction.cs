/*
 * Predicts each gearbox joint's average heat power over a 3600-second period, and its share of a
 * limit that depends on temperature, from torque and speed samples logged by the RobotStudio data
 * recorder. The constructor registers a database sink on the simulator's data recorder, or reuses
 * one already there. ReadMocCfg fills _jointCfg with twelve entries of motion configuration read
 * from a connected controller. Calculate loads a session's rows with LoadData and feeds each row,
 * each gap and the idle time after the cycle into per-entry running means through
 * AddSuppliedEnergy. It then reports percentages through RaisePredictionEvent. _jointCfg and
 * _jointEnergy are shared state rebuilt by each call, so one call's results must be read before
 * the next call.
 */
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Controllers;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.Services.RobApi;
using RobotStudio.UI.DataRecorder;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GearboxHeatPrediction
{
    public class Prediction
    {
        /// <summary>
        /// Signal numbers matched as the last segment of a recorder signal id in GetSignal; this
        /// one fills each joint's torque column and the next one its speed column.
        /// </summary>
        internal const int FeedbackSumTorqueSignal = 1613;
        internal const int FeedbackSpeedSignal = 1565;

        /// <summary>
        /// Database sink on the simulator's data recorder, shared with any other instance that
        /// finds it registered under Constants.SinkName; set to null once the active project
        /// changes.
        /// </summary>
        private DataRecorderDBSink _dbSink;
        /// <summary>
        /// Store of the sink, taken once in the constructor; GetSignal and LoadData query it by
        /// session id.
        /// </summary>
        private DataRecorderDBSink.DataStore _ctx;
        /// <summary>
        /// Rebuilt by every full ReadMocCfg as twelve entries: index i below Constants.Joints holds
        /// joint i, and index i from Constants.Joints on holds the _fan instance of joint i -
        /// Constants.Joints.
        /// </summary>
        private List<JointCfg> _jointCfg;
        /// <summary>
        /// Twelve accumulators laid out like _jointCfg, replaced at the start of each Calculate and
        /// handed out in every event.
        /// </summary>
        private List<JointEnergy> _jointEnergy;

        /// <summary>
        /// Controller-wide values from ReadMocCfg; ambientTemperature is -1 when the controller
        /// lacks the attribute.
        /// </summary>
        private struct CommonCfg
        {
            /// <summary>
            /// Ambient temperature in degree Celsius
            /// </summary>
            public double ambientTemperature;
            /// <summary>
            /// Time in seconds.
            /// </summary>
            public double integrationTime;
        }

        private CommonCfg _commonCfg;

        /// <summary>
        /// This event is sent when the calculation is completed
        /// </summary>
        public event EventHandler<PredictionEventArgs> RaisePredictionEvent;

        internal DataRecorderBase DataRecorder { get; private set; }

        internal RsIrc5ControllerCollection RsControllers { get; private set; }

        public Prediction()
        {
            Station station = Station.ActiveStation;

            // Without an active station the constructor returns at once, leaving the recorder, the
            // store and _jointCfg unset, and every method that reads joint configuration needs
            // them.
            if (station == null) return;

            RsControllers = station.Irc5Controllers;
            InitializeRecording();
            // Must follow InitializeRecording, which is what sets _dbSink.
            _ctx = _dbSink.DBStuff;

            _jointCfg = new List<JointCfg>();
        }

        /// <summary>
        /// Checks if the controller has gearbox heat configuration with at least one joint where a fan is possible.
        /// </summary>
        /// <param name="systemId">Controller system id</param>
        /// <param name="mech">Mechanical unit, or null for the first drive module</param>
        /// <returns>true = yes, false = no</returns>
        public bool IsCompactGearboxController(string systemId, RsMechanicalUnit mech)
        {
            bool result = false;
            if (mech != null)
            {
                // With a unit, its drive module selects the configuration instance; without one,
                // drive module 1 is read.
                result = ReadMocCfg(systemId, mech);
            }
            else
            {
                result = ReadMocCfg(systemId);
            }
            if (result)
            {
                //Calculate gearPowerLossLimit
                for (int i = 0; i < Constants.Joints; i++)
                {
                    // Limits use the ambient temperature read from the controller, which is -1
                    // when missing and then takes the below-35 branch of SetGearPowerLossLimit;
                    // entries whose limit leaves the range 0 to 9999 lose fanPossible before the
                    // count.
                    SetGearPowerLossLimit(i, _commonCfg.ambientTemperature);
                }
                // Only the first Constants.Joints entries are counted, so a usable _fan entry
                // alone does not make the result true.
                int countMotorFans = 0;
                // Check that there is at least one fan
                for (int i = 0; i < Constants.Joints; i++)
                {
                    if (_jointCfg[i].fanPossible) countMotorFans++;
                }
                if (countMotorFans == 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the ambient temperature from the first controller of the station.
        /// </summary>
        /// <returns>Ambient temperature in degree Celsius</returns>
        public double GetAmbientTemperature()
        {
            // Uses the station's first controller and drive module 1, and stops right after the
            // ambient attribute; if the controller can't be found or isn't connected, the value
            // left by an earlier read is returned.
            ReadMocCfg(null, null, true, true);
            return _commonCfg.ambientTemperature;
        }

        /// <summary>
        /// Reads the ambient temperature from the given controller.
        /// </summary>
        /// <param name="systemId">Controller system id</param>
        /// <param name="mech">Mechanical unit</param>
        /// <returns>Ambient temperature in degree Celsius</returns>
        public double GetAmbientTemperature(string systemId, RsMechanicalUnit mech)
        {
            // A null or empty system id, or a controller that isn't connected, returns the last
            // stored value without reading.
            ReadMocCfg(systemId, mech, false, true);
            return _commonCfg.ambientTemperature;
        }

        /// <summary>
        /// Calculate predictions
        /// </summary>
        /// <param name="setupData">calculation params</param>
        public void Calculate(SetupData setupData)
        {
            // The cursor is reset on both return paths below, so any new early return must reset
            // it too.
            Cursor.Current = Cursors.WaitCursor;

            // Fresh accumulators are made before the configuration check, so a failed check leaves
            // zeroed results and raises no event.
            _jointEnergy = new List<JointEnergy>();
            for (int i = 0; i < 12; i++)
            {
                _jointEnergy.Add(new JointEnergy());
            }

            if (!ReadMocCfg(setupData.systemId, setupData.mech) || setupData.selectedSession == null)
            {
                Cursor.Current = Cursors.Default;
                return;
            }

            //Calculate gearPowerLossLimit
            for (int i = 0; i < 12; i++)
            {
                // Unlike IsCompactGearboxController, the limits here use the caller's temperature
                // and cover all twelve entries; entries without fanPossible get no new limit.
                SetGearPowerLossLimit(i, setupData.ambientTemperature);
            }

            // Get data
            List<List<object>> recordedValues = LoadData(setupData.selectedSession, setupData.systemId, setupData.mech, true);

            // Calculate
            if (recordedValues.Count > 0)
            {
                // Stays 0 when neither cycle mode is set, so only the recording itself is
                // averaged.
                double timeForWaiting = 0;
                // The time of the last row, the latest since LoadData sorts by time, is taken as
                // the recording length.
                double TimeForRecording = Convert.ToDouble(recordedValues[recordedValues.Count - 1][0]);
                if (setupData.cyclesNumberOfCycles)
                {
                    // Cycles per hour become a cycle length: 20 cycles give 3600 / 20 = 180 s, and
                    // a 150 s recording then needs 30 s of idle time; a cycle no longer than the
                    // recording is an input error.
                    double cycleTime = 3600.0 / setupData.numberOfCycles;
                    if (cycleTime > TimeForRecording)
                    {
                        timeForWaiting = cycleTime - TimeForRecording;
                    }
                    else
                    {
                        setupData.inputError = true;
                        // The second flag marks a cycle count that the recording can't fit; the
                        // third flag, raised below, marks a waiting time that pushes the total
                        // past 3600 s.
                        OnRaisePredictionEvent(new PredictionEventArgs(false, true, false, _jointEnergy));
                    }
                }
                else if (setupData.cyclesWaitingtime)
                {
                    timeForWaiting = setupData.waitingtimeSeconds;
                }
                // inputError is read from setupData, so a value already true on entry also skips
                // the calculation.
                if (!setupData.inputError)
                {
                    // The session duration lets the recorded part also cover time after the last
                    // logged row.
                    AddRecordedCycleEnergy(recordedValues, setupData.selectedSession.Duration);
                    // Returns false only when recording time plus waiting time exceeds 3600 s; a
                    // zero waiting time always passes.
                    bool waitingTimeOK = AddWaitingTimeEnergy(recordedValues, timeForWaiting);
                    if (!waitingTimeOK)
                    {
                        setupData.inputError = true;
                        OnRaisePredictionEvent(new PredictionEventArgs(false, false, true, _jointEnergy));
                    }
                    else
                    {
                        // Percentages are computed only on success; the waiting-time error event
                        // carries accumulators filled from the recorded cycle alone.
                        CalculateEnergyLevel();
                        //Report ready
                        OnRaisePredictionEvent(new PredictionEventArgs(true, false, false, _jointEnergy));
                    }
                }
            }
            else
            {
                // LoadData returns no rows when none of the joint signals exist in the session,
                // and this message box is then the only feedback; no event is raised.
                System.Windows.Forms.MessageBox.Show(GearboxResource.MissingControllerDataMessage, GearboxResource.MissingControllerDataHeader, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            Cursor.Current = Cursors.Default;
        }

        private void OnRaisePredictionEvent(PredictionEventArgs e)
        {
            // Taking the delegate once means that a handler removed between the check and the call
            // can't cause a null reference.
            EventHandler<PredictionEventArgs> handler = RaisePredictionEvent;
            handler?.Invoke(this, e);
        }

        private void CalculateEnergyLevel()
        {
            for (int joint = 0; joint < 12; joint++)
            {
                // The running mean power is set against the entry's limit: 45 over a limit of 60
                // gives 75. A zero limit gives infinity or NaN under double division rather than
                // an exception.
                _jointEnergy[joint].percentageOfPowerLimit = Math.Round(_jointEnergy[joint].suppliedEnergy / _jointCfg[joint].gearPowerLossLimit * 100, 0);
            }
        }

        /// <summary>
        /// Adds idle samples after the last row of the given table: that row's torque at zero
        /// speed, repeated once per step of the wait, into each joint entry and, where usable, its
        /// _fan entry. Returns false without adding anything when the last row's time plus the wait
        /// passes 3600 s.
        /// </summary>
        private bool AddWaitingTimeEnergy(List<List<object>> recordedValues, double waitingTime)
        {
            if (waitingTime == 0)
            {
                return true;
            }

            double tk;
            double vk;
            int numberOfRowsInRecording = recordedValues.Count;
            double TimeForRecording = Convert.ToDouble(recordedValues[numberOfRowsInRecording - 1][0]);
            if ((TimeForRecording + waitingTime) <= 3600)
            {
                double timeLastButOneRow = 0;
                // With a single row, the step is that row's own time measured from 0.
                if (numberOfRowsInRecording > 1)
                {
                    timeLastButOneRow = Convert.ToDouble(recordedValues[numberOfRowsInRecording - 2][0]);
                }
                // The step is the spacing of the last two rows, rounded to milliseconds, and is
                // taken to hold for the whole wait.
                double timeStep = Math.Round(TimeForRecording - timeLastButOneRow, 3);
                // Convert.ToInt64 rounds to the nearest whole count: a step of 0.004 and a wait of
                // 2 s give 500 samples.
                double waitingCycles = Convert.ToInt64(waitingTime / timeStep);
                
                for (int joint = 0; joint < Constants.Joints; joint++)
                {
                    // Torque is column joint*2+1 of the last row as built by LoadData; a null
                    // reads as zero, and the sign is dropped.
                    object temporaryValue = recordedValues[numberOfRowsInRecording - 1][joint * 2 + 1];
                    if (temporaryValue != null)
                    { tk = Math.Abs(Convert.ToDouble(temporaryValue)); }
                    else { tk = 0; }
                    vk = 0; //No movement during the waiting time
                    for (int cycle = 0; cycle < waitingCycles; cycle++)
                    {
                        // The plain joint entry gets samples whatever its fanPossible; the joint
                        // bound in the next condition holds for every joint in this loop, so only
                        // the _fan entry's fanPossible decides there.
                        AddSuppliedEnergy(tk, vk, joint);
                        if (joint < Constants.Joints && _jointCfg[joint + Constants.Joints].fanPossible)
                        {
                            AddSuppliedEnergy(tk, vk, joint + Constants.Joints);
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Feeds every recorded row into the running means. Each gap wider than the normal row
        /// spacing, and any time between the last row and the session's end, is filled with held
        /// samples through AddWaitingTimeEnergy.
        /// </summary>
        private void AddRecordedCycleEnergy(List<List<object>> values, double? duration)
        {
            double tk;
            double vk;
            double TimePrevRow = 0;
            double TimeBetweenRows = 0;
            // rowValues gives the column count of copied rows and later tracks the previous row.
            List<object> rowValues = values.First();
            int numberOfRowsInRecording = values.Count;
            double TimeForRecording = Convert.ToDouble(values[numberOfRowsInRecording - 1][0]);
            double timeLastButOneRow = 0;
            if (numberOfRowsInRecording > 1)
            {
                timeLastButOneRow = Convert.ToDouble(values[numberOfRowsInRecording - 2][0]);
            }
            // Normal spacing is taken from the last two rows, rounded to milliseconds.
            double timeStep = Math.Round(TimeForRecording - timeLastButOneRow, 3);
            int rowNumber = 0;

            foreach (List<object> row in values)
            {
                // TimePrevRow starts at 0, so the first row never triggers a fill, and neither
                // does a row that follows a row stamped 0.
                TimeBetweenRows = Math.Round(Convert.ToDouble(row[0]) - TimePrevRow, 3);
                // A gap counts only when it exceeds the step by more than 4 ms: with a step of
                // 0.004, rows at 1.000 and 1.020 differ by 0.020 > 0.008 and are filled; rows at
                // 1.000 and 1.008 are not.
                if (TimeBetweenRows > (timeStep + 0.004) && TimePrevRow > 0)
                {
                    // Time between rows is greater than increment
                    // Temporary table to repeat current data to fit with timeStep.
                    List<List<Object>> temporaryValues = new List<List<Object>>();
                    // GetRowNumber looks forward from the previous row for the first row with no
                    // null cell, so the held values are complete even when the previous row is
                    // not.
                    int formerRowNumber = GetRowNumber(values, rowNumber - 1);
                    for (int i = 0; i < 2; i++)
                    {
                        List<Object> temporaryRow = new List<object>();
                        temporaryValues.Add(temporaryRow);
                        for (int j = 0; j < rowValues.Count; j++)
                        {
                            temporaryRow.Add(values[formerRowNumber][j]);
                        }
                    }
                    // First row of temporary table has the time from previous row
                    temporaryValues[0][0] = TimePrevRow; // First row has time from previous row 
                    // Spacing the two rows one step apart makes AddWaitingTimeEnergy derive the
                    // same step; their times also set its 3600 s check.
                    temporaryValues[1][0] = Math.Round(TimePrevRow + timeStep, 3); // Second row has time of the current row
                    // The whole gap is used as waiting time: 0.020 at a step of 0.004 gives 5 held
                    // samples of the earlier torque at zero speed. The current row is then added
                    // as usual, and the returned flag is not checked.
                    AddWaitingTimeEnergy(temporaryValues, TimeBetweenRows);
                }
                for (int joint = 0; joint < Constants.Joints; joint++)
                {
                    // Columns follow GetSignalList, after the time in column 0: torque at
                    // joint*2+1 and speed at joint*2+2; null cells read as zero.
                    object temporaryValue = row[joint * 2 + 1];
                    if (temporaryValue != null)
                    { tk = Math.Abs(Convert.ToDouble(temporaryValue)); }
                    else { tk = 0; }
                    temporaryValue = row[joint * 2 + 2];
                    if (temporaryValue != null)
                    { vk = Math.Abs(Convert.ToDouble(temporaryValue)); }
                    else { vk = 0; }
                    // Entry joint receives the no-fan sample and entry joint+6 the fan sample.
                    if (_jointCfg[joint].fanPossible)
                    {
                        AddSuppliedEnergy(tk, vk, joint);
                    }
                    else
                    {
                        // An unusable entry gets no samples, and its accumulator's fanPossible is
                        // cleared on every row.
                        _jointEnergy[joint].fanPossible = false;
                    }
                    if (_jointCfg[joint + Constants.Joints].fanPossible)
                    {
                        AddSuppliedEnergy(tk, vk, joint + Constants.Joints);
                    }
                    else
                    {
                        _jointEnergy[joint + Constants.Joints].fanPossible = false;
                    }
                }
                // Both must move on only after the gap check, which compares against the previous
                // row.
                rowValues = row;
                TimePrevRow = Convert.ToDouble(row[0]);
                rowNumber++;
            }

            // Add data for time between last recorded data and end of recording
            double waitingTime = 0;
            // With no session duration, no tail is added.
            if (duration !=null)
            {
                // For example, a duration of 12.5 and a last row at 12.0 give a 0.5 s tail, filled
                // when it exceeds the step plus 4 ms.
                waitingTime = Math.Round(duration.Value - TimeForRecording, 3);
            }
            if (waitingTime > (timeStep + 0.004))
            {
                // Temporary table to repeat current data to fit with timeStep.
                List<List<Object>> temporaryValues = new List<List<Object>>();
                // rowNumber - 1 is now the last row, and GetRowNumber returns it whether or not it
                // has nulls, since its search has nowhere further to go.
                int formerRowNumber = GetRowNumber(values, rowNumber - 1);
                for (int i = 0; i < 2; i++)
                {
                    List<Object> temporaryRow = new List<object>();
                    temporaryValues.Add(temporaryRow);
                    for (int j = 0; j < rowValues.Count; j++)
                    {
                        temporaryRow.Add(values[formerRowNumber][j]);
                    }
                }
                // First row of temporary table has the time from previous row
                temporaryValues[0][0] = TimePrevRow; // First row has time from previous row 
                temporaryValues[1][0] = Math.Round(TimePrevRow + timeStep, 3); // Second row has time of the current row
                AddWaitingTimeEnergy(temporaryValues, waitingTime);
            }
        }

        /// <summary>
        /// Returns the index of the first row at or after rowNumber with no null cell; when there
        /// is none, it returns values.Count - 1.
        /// </summary>
        private int GetRowNumber(List<List<Object>> values, int rowNumber)
        {
            bool goodRow = false;
            bool invalidValue = false;

            int i = rowNumber;
            // i is incremented once more after the good row is found, which is why the result is i
            // - 1.
            for (; (i < values.Count && !goodRow); i++)
            {
                for (int j = 0; (j < values[i].Count && !invalidValue); j++)
                {
                    if (values[i][j] == null)
                    {
                        invalidValue = true;
                    }
                }
                if(invalidValue == false)
                {
                    goodRow = true;
                }
                else
                {
                    // Reset so the next row is checked afresh.
                    invalidValue = false;
                }
            }
            return i - 1;
        }

        /// <summary>
        /// Computes one sample's power for an entry from absolute torque tk and speed vk, and folds
        /// it into that entry's running mean.
        /// </summary>
        private void AddSuppliedEnergy(double tk, double vk, int joint)
        {
            //Precalc
            double tkp15 = Math.Pow(tk, 1.5);
            double tkp2 = Math.Pow(tk, 2);
            double tkp3 = Math.Pow(tk, 3);
            double vkp2 = Math.Pow(vk, 2);
            double vkp3 = Math.Pow(vk, 3);

            // Gear loss is a polynomial with nine configured factors on v, v², v³, t, t², t³, vt,
            // v²t and vt².
            double Preduc = _jointCfg[joint].gearFactor1 * vk + _jointCfg[joint].gearFactor2 * vkp2 + _jointCfg[joint].gearFactor3 * vkp3 +
                 _jointCfg[joint].gearFactor4 * tk + _jointCfg[joint].gearFactor5 * tkp2 + _jointCfg[joint].gearFactor6 * tkp3 +
                 _jointCfg[joint].gearFactor7 * vk * tk + _jointCfg[joint].gearFactor8 * vkp2 * tk +
                 _jointCfg[joint].gearFactor9 * vk * tkp2;

            // Motor loss uses five factors on v, v², t^1.5, t² and vt, scaled by the motor heat
            // transfer factor.
            double PgearMotor = (_jointCfg[joint].motorFactor1 * vk + _jointCfg[joint].motorFactor2 * vkp2 + _jointCfg[joint].motorFactor3 * tkp15 + _jointCfg[joint].motorFactor4 * tkp2 +
                _jointCfg[joint].motorFactor5 * vk * tk) * _jointCfg[joint].motorHeatTransferFactor;

            double Ptot = Preduc + PgearMotor;
            double suppliedEnergyFormer = _jointEnergy[joint].suppliedEnergy ;
            if (_jointEnergy[joint].numberOfSamples != 0)
            {
                // suppliedEnergy stays a mean power per sample, not a sum: a mean of 10 over 3
                // samples and a new 14 give (10 * 3 + 14) / 4 = 11. Held and idle samples weigh as
                // much as recorded ones.
                _jointEnergy[joint].suppliedEnergy = (suppliedEnergyFormer * _jointEnergy[joint].numberOfSamples + Ptot) / (_jointEnergy[joint].numberOfSamples + 1);
            }
            else
            {
                _jointEnergy[joint].suppliedEnergy = Ptot;
            }
            _jointEnergy[joint].numberOfSamples++;
        }

        private bool ReadMocCfg(string systemId)
        {
            // Full read for a given system id with drive module 1.
            return ReadMocCfg(systemId, null, false, false);
        }

        private bool ReadMocCfg(string systemId, RsMechanicalUnit mech)
        {
            // Full read whose drive module comes from mech when one is given.
            return ReadMocCfg(systemId, mech, false, false);
        }

        /// <summary>
        /// Returns false before changing stored values when the controller can't be resolved or
        /// isn't connected; otherwise returns true even when attribute reads failed, which leaves
        /// the affected entries unusable. With ambientTemperature set, it stops right after a
        /// successful ambient read.
        /// </summary>
        private bool ReadMocCfg(string systemId, RsMechanicalUnit mech, bool defaultController, bool ambientTemperature)
        {
            Station station = Station.ActiveStation;
            Guid cId;
            if (defaultController)
            {
                RsIrc5ControllerCollection irc5Controllers = station.Irc5Controllers;
                cId = new Guid(irc5Controllers[0].SystemId);
            }
            else
            {
                // An empty id is rejected here, but a malformed one makes new Guid throw to the
                // caller.
                if (string.IsNullOrEmpty(systemId))
                {
                    return false;
                }
                cId = new Guid(systemId);
            }
            ControllerObjectReference c = ControllerManager.ControllerReferences[cId];
            if (c == null)
            {
                return false;
            }

            RobotStudio.Services.RobApi.RobControllerConnection controller = c.RobControllerConnection;
            if (controller == null || !controller.IsConnected)
            {
                return false;
            }

            RobotStudio.Services.RobApi.RobConfiguration config = controller.Configuration;
            // Drive module 1 is used with the default controller, with no unit, or when the lookup
            // below fails.
            int driveModule = 1;
            if (!defaultController)
            {
                if (mech != null)
                {
                    try
                    {
                        // The unit's drive module number plus one names the instance prefix; a
                        // unit that isn't found, or any failure of the call, is swallowed and
                        // leaves 1.
                        driveModule = controller.Motion.GetMechanicalUnitsData().Result.FirstOrDefault(d => d.name == mech.Name).driveModule + 1;
                    }
                    catch { }
                }
            }
            // Instance prefix such as r2 for a unit whose drive module reads 1.
            string r = "r" + driveModule.ToString();
            try
            {
                // Ambient temperature
                _commonCfg.ambientTemperature = config.TryGetAttributeValue<double>(
                    group: "MOC", 
                    service: "SIS_EXTERNAL",
                    instance: r + "_sis_param", 
                    name: "ambient_temperature", 
                    defaultValue: -1).Result;
                // GetAmbientTemperature stops here, so the integration time and the joint data are
                // neither read nor cleared.
                if (ambientTemperature) return true;
                // Integration time
                _commonCfg.integrationTime = config.GetAttributeValue<double>(
                    group: "MOC", 
                    service: "SIS", 
                    instance: r + "_sis", 
                    name: "integration_time").Result;
            }
            catch
            {
            }
            // The list is cleared and rebuilt every time, so index i always matches entry i for
            // this controller.
            _jointCfg.Clear();
            for (int i = 0; i < 12; i++)
            {
                try
                {
                    // Added before any read, so a failing read still leaves an entry in place for
                    // the catch to mark.
                    _jointCfg.Add(new JointCfg());
                    string instanceName = r + "_sis_joint_";
                    // Entries below Constants.Joints read r<n>_sis_joint_<i>; the rest read the
                    // _fan instance of joint i - Constants.Joints, e.g. r1_sis_joint_0_fan.
                    if (i < Constants.Joints)
                    {
                        instanceName += i;
                    }
                    else
                    {
                        instanceName = instanceName + (i - Constants.Joints) + "_fan";
                    }

                    _jointCfg[i].motorHeatTransferFactor = config.TryGetAttributeValue<double>(
                        group: "MOC", 
                        service: "SIS_JOINT_INFO", 
                        instance: instanceName, 
                        name: "motor_heat_transfer_factor", 
                        defaultValue: -1).Result;
                    // A missing motor heat transfer factor comes back as the -1 default and makes
                    // the entry unusable without further reads.
                    if (_jointCfg[i].motorHeatTransferFactor == -1)
                    {
                        _jointCfg[i].fanPossible = false;
                    }
                    else
                    {
                        _jointCfg[i].gearPowerLossAverage40c = config.GetAttributeValue<double>(
                            group: "MOC", 
                            service: "SIS_JOINT_INFO", 
                            instance: instanceName, 
                            name: "gear_power_loss_average_40c").Result;
                        _jointCfg[i].gearPowerLossAverage50c = config.GetAttributeValue<double>(
                            group: "MOC", 
                            service: "SIS_JOINT_INFO", 
                            instance: instanceName, 
                            name: "gear_power_loss_average_50c").Result;
                        // Both average losses must lie strictly between 0 and 9999, and entries
                        // above index 7 are never usable; factors are read only for entries that
                        // pass.
                        if (_jointCfg[i].gearPowerLossAverage50c <= 0 || _jointCfg[i].gearPowerLossAverage50c >= 9999 ||
                            _jointCfg[i].gearPowerLossAverage40c <= 0 || _jointCfg[i].gearPowerLossAverage40c >= 9999 ||
                            i > 7)
                        {
                            _jointCfg[i].fanPossible = false;
                        }
                        else
                        {
                            // Joint gear factors
                            _jointCfg[i].gearFactor1 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "gear_factor_1").Result;
                            _jointCfg[i].gearFactor2 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "gear_factor_2").Result;
                            _jointCfg[i].gearFactor3 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "gear_factor_3").Result;
                            _jointCfg[i].gearFactor4 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "gear_factor_4").Result;
                            _jointCfg[i].gearFactor5 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "gear_factor_5").Result;
                            _jointCfg[i].gearFactor6 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "gear_factor_6").Result;
                            _jointCfg[i].gearFactor7 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "gear_factor_7").Result;
                            _jointCfg[i].gearFactor8 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "gear_factor_8").Result;
                            _jointCfg[i].gearFactor9 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "gear_factor_9").Result;
                            // Joint motor factors
                            _jointCfg[i].motorFactor1 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "motor_factor_1").Result;
                            _jointCfg[i].motorFactor2 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "motor_factor_2").Result;
                            _jointCfg[i].motorFactor3 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "motor_factor_3").Result;
                            _jointCfg[i].motorFactor4 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "motor_factor_4").Result;
                            _jointCfg[i].motorFactor5 = config.GetAttributeValue<double>(
                                group: "MOC", 
                                service: "SIS_JOINT_INFO", 
                                instance: instanceName, 
                                name: "motor_factor_5").Result;
                        }

                    }
                }
                catch
                {
                    //Continue to next joint
                    _jointCfg[i].fanPossible = false;
                }
            }
            // Returns true once connected, however many entries turned out usable.
            return true;
        }

        // Calculate gear power loss limit for given ambient temperature
        private void SetGearPowerLossLimit(int joint, double temperature) 
        {
            // Limits are set only for usable entries, along a straight line through the 40 °C and
            // 50 °C averages.
            if (_jointCfg[joint].fanPossible)
            {
                if (temperature < 35)
                {
                    // Below 35 °C the line is held at its 35 °C value: averages of 100 at 40 °C
                    // and 80 at 50 °C give 100 + -5 * (80 - 100) / 10 = 110.
                    _jointCfg[joint].gearPowerLossLimit = _jointCfg[joint].gearPowerLossAverage40c + -5 *
                        (_jointCfg[joint].gearPowerLossAverage50c - _jointCfg[joint].gearPowerLossAverage40c) / 10;
                }
                else if (temperature > 50)
                {
                    // Above 50 °C, the 50 °C average is used as it is.
                    _jointCfg[joint].gearPowerLossLimit = _jointCfg[joint].gearPowerLossAverage50c;
                }
                else
                {
                    // From 35 to 50 °C the line is followed: at 45 °C the example averages give
                    // 100 + 5 * (-20) / 10 = 90.
                    _jointCfg[joint].gearPowerLossLimit = _jointCfg[joint].gearPowerLossAverage40c + (temperature - 40) *
                        (_jointCfg[joint].gearPowerLossAverage50c - _jointCfg[joint].gearPowerLossAverage40c) / 10;
                }

                // A limit outside 0 to 9999 makes the entry unusable, so it gets no samples later.
                if (_jointCfg[joint].gearPowerLossLimit <= 0 || _jointCfg[joint].gearPowerLossLimit >= 9999)
                {
                    _jointCfg[joint].fanPossible = false;
                }
            }
        }

        /// <summary>
        /// Returns two signals per joint, torque then speed, so position 2i holds joint i's torque
        /// and 2i + 1 its speed; LoadData puts the time column in front.
        /// </summary>
        private List<DataRecorderDBSink.Signal> GetSignalList(DataRecorderDBSink.Session session, string systemId, RsMechanicalUnit mechUnit)
        {
            List<DataRecorderDBSink.Signal> list = new List<DataRecorderDBSink.Signal>();

            // Get signals for joints; a signal that the session lacks keeps its place as null, so
            // that each joint keeps its columns.
            for (int i = 0; i < Constants.Joints; i++)
            {
                // Get torque out
                DataRecorderDBSink.Signal signal = GetSignal(session, systemId, mechUnit, i, FeedbackSumTorqueSignal);
                list.Add(signal);

                // Get speed out
                signal = GetSignal(session, systemId, mechUnit, i, FeedbackSpeedSignal);
                list.Add(signal);
            }

            return list;
        }

        private DataRecorderDBSink.Signal GetSignal(DataRecorderDBSink.Session session, string systemId, RsMechanicalUnit mechUnit, int joint, int signal)
        {

            // Get list of matching signals from Recorder
            // A signal matches when its id contains the system id, the unit name as a path
            // segment, and the joint and signal number. If several match, the first is used.
            List<DataRecorderDBSink.Signal> tmpSignals = _ctx.GetSignals(session.SessionId).Where(s => s.Id.Contains(systemId) && s.Id.Contains("\\" + mechUnit.Name + "\\") && s.Id.Contains("\\" + joint.ToString() + "\\" + signal.ToString())).ToList();
            // The joint is matched by its decimal text, e.g. \0\1613 for the torque of joint 0.
            if (tmpSignals.Count != 0)
            {
                return tmpSignals[0];
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Builds one row per distinct log time rounded to milliseconds, in rising order, holding
        /// the time followed by one cell per signal from GetSignalList.
        /// </summary>
        private List<List<object>> LoadData(DataRecorderDBSink.Session session, string systemId, RsMechanicalUnit mechUnit, bool useSI)
        {
            var formData = new List<List<object>>(); // [[time, values...], [time, values...], ...]
            List<DataRecorderDBSink.Signal> signals = GetSignalList(session, systemId, mechUnit);
            // no signals found
            if (signals.All(s => s == null))
                return formData;

            // Values are held across rows: each signal keeps its last logged value until a new one
            // arrives, so rows before a signal's first item get null for it.
            var signalValues = new Dictionary<int, object>();
            // Items whose times round to the same millisecond share a row, and a later item of a
            // signal in the group overwrites an earlier one.
            foreach (var entry in _ctx.GetAllLogItems(session.SessionId).GroupBy(item => Math.Round((decimal)item.Time, 3)).OrderBy(item => item.Key))
            {
                List<object> row = new List<object>();
                formData.Add(row);

                // add time
                row.Add(entry.Key);

                foreach (var itm in entry)
                {
                    signalValues[itm.SignalId] = itm.ValueObject;
                }

                for (int i = 0; i < signals.Count; i++)
                {
                    // A signal that the session lacks reads as zero, so the row still counts as
                    // complete.
                    if (signals[i] == null)
                    {
                        row.Add(0.0);
                        continue;
                    }
                    object value = null;
                    signalValues.TryGetValue(signals[i].SignalId, out value);
                    if (value != null)
                    {
                        // Only float values count as numbers; with useSI false they are converted
                        // from SI to the active display unit, while Calculate passes true and
                        // keeps SI.
                        if (value is float)
                        {
                            double d = Convert.ToDouble(value);
                            if (!useSI)
                            {
                                d = Quantity.GetBuiltinQuantity(signals[i].Quantity).ActiveMeasuringUnit.ConvertFromSI(d);
                            }
                            row.Add(d);
                        }
                        else if (value is bool)
                        {
                            // Booleans become the integers 1 and 0.
                            row.Add((bool)value ? 1 : 0);
                        }
                        else if (value is string)
                        {
                            row.Add(ConvertStringData(signals[i], (string)value));
                            // String values are removed after use, so unlike other values they are
                            // not held into later rows.
                            signalValues.Remove(signals[i].SignalId);
                        }
                        else
                        {
                            // Any other value type gives a null cell, which the energy code reads
                            // as zero and GetRowNumber treats as an incomplete row.
                            row.Add(null);
                        }
                    }
                    else
                    {
                        row.Add(null);
                    }
                }
            }

            return formData;
        }

        private string ConvertStringData(DataRecorderDBSink.Signal signal, string str)
        {
            // Convert some fixed cases of enums to integer.
            // This will later be used in the chart view.
            if (signal.Id.Contains("\\EventLog"))
            {
                // Event log strings need at least two '|'-separated fields, and their first two
                // are joined with a space, so a|b|c becomes "a b".
                var items = str.Split('|');
                return items[0] + " " + items[1];
            }
            // Motion state
            if (signal.Id.Contains(@"\MotionSignal\9875"))
            {
                // Motion state keeps only the text before the first '|'.
                return str.Split('|')[0];
            }
            return str;
        }

        #region Data recording

        private void InitializeRecording()
        {
            // Add event handlers.
            Project.ActiveProjectChanged += new EventHandler(Project_ActiveProjectChanged);
            DataRecorder = Simulator.DataRecorder;
            // Do not duplicate sink: one already registered under the name is used instead
            if (DataRecorder.Sinks[Constants.SinkName] is DataRecorderDBSink d)
            {
                _dbSink = d;
            }
            else
            {
                IList<DataRecorderSignal> recordingSignalsChart = new List<DataRecorderSignal>();

                // A new sink stores its data in a randomly named file in the temp folder, which
                // Project_ActiveProjectChanged deletes.
                string tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                // It starts with no signals and a fresh Guid as its id.
                _dbSink = new DataRecorderDBSink(Constants.SinkName, tempFile, recordingSignalsChart, Guid.NewGuid().ToString());
                DataRecorder.Sinks.Add(_dbSink);
            }
            // Get signals from robot
            DataRecording.UpdateAvailableSignals(DataRecorder, RsControllers);
        }

        /// <summary>
        /// Only unregisters the sink: it is not disposed, its file is not deleted, and _dbSink
        /// stays set.
        /// </summary>
        public void Cleanup()
        {
            DataRecorder = Simulator.DataRecorder;
            // possible that sink was NOT in the collection
            if (DataRecorder.Sinks[Constants.SinkName] is DataRecorderDBSink)
            {
                // Removes this instance's sink, which is the one registered under the name.
                DataRecorder.Sinks.Remove(_dbSink);
            }  
        }

        private void Project_ActiveProjectChanged(object sender, EventArgs e)
        {
            // Removing a new delegate for the same method and target detaches the one added in
            // InitializeRecording.
            Project.ActiveProjectChanged -= new EventHandler(Project_ActiveProjectChanged);
            if (_dbSink == null)
                return;

            // Each step has its own try, so a failed removal or disposal does not stop the file
            // deletion.
            try
            {
                // Removal is tried only while the sink is still registered by its id, for example
                // when Cleanup hasn't run.
                if (_dbSink.DataRecorder.Sinks.Contains(_dbSink.Id))
                    _dbSink.DataRecorder.Sinks.Remove(_dbSink);
            }
            catch { }

            try
            {
                _dbSink.Dispose();
            }
            catch { }

            // FileName is read after Dispose; a file that can't be deleted is left behind
            // silently.
            if (File.Exists(_dbSink.FileName))
            {
                try
                {
                    File.Delete(_dbSink.FileName);
                }
                catch { }
            }
            
            // With _dbSink null, a later call returns early; _ctx still refers to the old store.
            _dbSink = null;
        }
        #endregion
    }
}
