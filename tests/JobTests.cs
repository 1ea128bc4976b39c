/*
 * Each test starts the add-in inside a fresh Host session, then works it as a user would: it
 * clicks ribbon buttons, types into the setup window and reads its list views and error marks.
 * Recording runs through Simulator.StartAsync, which plays each robot's motion rows into the
 * enabled sink's signals. The prediction and settings tests then read that recording back.
 * Simulator's data recorder and the active station are static and shared, so the tests rely on the
 * host assembly turning off parallel test runs. Disposing each Host closes the window and deletes
 * its temporary folder.
 */
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.UI.DataRecorder;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace GearboxHeatPrediction.Tests
{
    /// <summary>
    /// One test a job of the add-in, started as the host starts it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Pairs of path and content for Host: one controller CTRL with one robot ROB_1 at 40 °C.
        /// Its ten rows run from 0.1 s to 1.0 s, so a recording ends at 1.0 s, which J4 sees as
        /// 0:00:01.
        /// </summary>
        private static readonly string[] Robot = { "CTRL/configuration.txt", Host.StandardConfig(40), "CTRL/ROB_1.csv", Host.StandardMotion(10) };

        [Fact]
        public void J1_LoadTheAddIn()
        {
            // false starts the free version, whose group has Start Recording as a third button.
            using (Host host = new Host(false, Robot))
            {
                Assert.Equal("Gearbox Heat Prediction", host.Group.Caption);
                Assert.Equal(new[] { "Gearbox Heat", "Enabled", "Start Recording" }, host.Group.Controls.Select(b => b.Caption));
                Assert.Equal(RibbonControlLayout.Large, host.Group.GetControlLayout(host.Button("GearboxHeatSetup")));
                Assert.NotNull(host.Button("GearboxHeatSetup").Image);
                Assert.NotNull(host.Button("GearboxHeatPlay").Image);
                Assert.True(host.Button("GearboxHeatEnabled").DisplayAsCheckBox);
                Assert.True(host.Button("GearboxHeatSetup").Enabled);
                // Enabled stays disabled until the setup window has been opened, and Start
                // Recording stays disabled until Enabled is checked.
                Assert.False(host.Button("GearboxHeatEnabled").Enabled);
                host.Click("GearboxHeatSetup");
                Assert.True(host.Button("GearboxHeatEnabled").Enabled);
                Assert.False(host.Button("GearboxHeatEnabled").Checked);
                Assert.False(host.Button("GearboxHeatPlay").Enabled);
                host.Click("GearboxHeatEnabled");
                Assert.True(host.Button("GearboxHeatEnabled").Checked);
                Assert.True(host.Button("GearboxHeatPlay").Enabled);
            }
            // The full version has no Start Recording, so its recordings come from the main
            // window's Play, as J4 shows.
            using (Host host = new Host(true, Robot))
            {
                Assert.Equal(new[] { "Gearbox Heat", "Enabled" }, host.Group.Controls.Select(b => b.Caption));
            }
        }

        [Fact]
        public void J2_OpenTheSetupWindow()
        {
            using (Host host = new Host(false, "CTRL/configuration.txt", Host.StandardConfig(45),
                "CTRL/ROB_1.csv", Host.StandardMotion(10), "CTRL/ROB_2.csv", Host.StandardMotion(10)))
            {
                // An external unit with no motion is added to the controller; the controller list
                // still shows only the two robots.
                host.Station.Irc5Controllers[0].AddMechanicalUnit(new RsMechanicalUnit("TRACK", MechanicalUnitType.External, null));
                host.Click("GearboxHeatSetup");
                // Opening the setup window a second time leaves the signal count at 24, 12 for
                // each robot, so signals are not added twice.
                host.Click("GearboxHeatSetup");
                Assert.Equal(24, host.Sink.Signals.Count);
                Assert.Equal("Gearbox Heat Prediction", UIEnvironment.Windows.Single().Caption);
                Assert.Equal(new[] { "CTRL: T_ROB_1 <ROB_1>", "CTRL: T_ROB_2 <ROB_2>" }, host.Rows("listViewControllers"));
                Assert.Equal("45°C", host.Find<TextBox>("textBoxTemperature").Text);
                Assert.Equal(3, host.Find<TrackBar>("trackBarTemperature").Value);
            }
        }

        [Fact]
        public void J3_TurnRecordingOnAndOff()
        {
            using (Host host = new Host(false, Robot))
            {
                host.Click("GearboxHeatSetup");
                // Opening the setup window registers the sink but leaves it disabled until Enabled
                // is clicked.
                Assert.False(host.Sink.Enabled);
                host.Click("GearboxHeatEnabled");
                Assert.True(host.Button("GearboxHeatEnabled").Checked);
                Assert.True(host.Sink.Enabled);
                host.Click("GearboxHeatEnabled");
                Assert.False(host.Button("GearboxHeatEnabled").Checked);
                Assert.False(host.Sink.Enabled);
            }
        }

        [Fact]
        public void J4_RecordACycle()
        {
            using (Host host = new Host(false, Robot))
            {
                host.Click("GearboxHeatSetup");
                host.Click("GearboxHeatEnabled");
                // The handler runs on every state change of the simulator. It turns false once
                // Start Recording is found disabled while the state is Running, and the assertion
                // expects that to happen.
                bool playWhileRecording = true;
                EventHandler running = (sender, e) => playWhileRecording &= Simulator.State != SimulationState.Running
                    || host.Button("GearboxHeatPlay").Enabled;
                Simulator.StateChanged += running;
                host.Click("GearboxHeatPlay");
                Simulator.StateChanged -= running;
                Assert.False(playWhileRecording);
                Assert.True(host.Button("GearboxHeatPlay").CompletionTask.IsCompleted);
                // The row holds the recording's name, its length from the last motion row at 1.0
                // s, and a third cell of 1.
                Assert.Equal(new[] { "Recording 1 | 0:00:01 | 1" }, host.Rows("listViewRecordings"));
                Assert.True(host.Button("GearboxHeatPlay").Enabled);

                // A simulation that fails to start leaves Start Recording enabled.
                EventHandler fail = (sender, e) => throw new InvalidOperationException();
                // The throwing handler runs when SetState(Running) raises StateChanged, so
                // StartAsync throws before any sink session starts, and the button's completion
                // task ends faulted.
                Simulator.StateChanged += fail;
                host.Click("GearboxHeatPlay");
                Simulator.StateChanged -= fail;
                Assert.True(host.Button("GearboxHeatPlay").CompletionTask.IsFaulted);
                Assert.True(host.Button("GearboxHeatPlay").Enabled);
            }
            using (Host host = new Host(true, Robot))
            {
                host.Click("GearboxHeatSetup");
                host.Click("GearboxHeatEnabled");
                // Each Play adds one recording, so the list grows to two rows with 2 in the third
                // cell.
                host.Window.Play();
                host.Window.Play();
                Assert.Equal(new[] { "Recording 1 | 0:00:01 | 1", "Recording 2 | 0:00:01 | 2" }, host.Rows("listViewRecordings"));
            }
        }

        [Fact]
        public void J5_PredictGearboxHeat()
        {
            using (Host host = new Host(false, Robot))
            {
                host.OpenAndRecord();
                ListView recordings = host.Find<ListView>("listViewRecordings");
                // Control.OnDoubleClick is protected, so reflection stands in for the user's
                // double-click on the recording, which fills listViewResult.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(recordings, new object[] { EventArgs.Empty });
                // At 40 °C the limits are 100 W, and 50 W with a fan. Joint 1 loses |speed| 10 plus
                // the mean |torque| 15, 25 W, and with a fan half of that; joint a loses 15·a W.
                Assert.Equal(new[]
                {
                    "1 | 25% | 25% | ",
                    "2 | 30% | 30% | ",
                    "3 | 45% | N/A | ",
                    "4 | 60% | N/A | ",
                    "5 | 75% | N/A | ",
                    "6 | 90% | N/A | Reprogram"
                }, host.Rows("listViewResult"));
            }

            // A recording without joint 1's torque keeps the other joints' columns; joint 1 loses
            // only its |speed| 10.
            using (Host host = new Host(false, Robot))
            {
                host.Click("GearboxHeatSetup");
                // Removing the first signal drops joint 1's torque column before recording. Joint
                // 1 then loses 10 W, which is 10% of 100 W, and with a fan 5 W, which is 10% of 50
                // W.
                host.Sink.Signals.RemoveAt(0);
                host.Click("GearboxHeatEnabled");
                host.Click("GearboxHeatPlay");
                Assert.Equal(new[] { "1 | 10% | 10% | ", "2 | 30% | 30% | ", "3 | 45% | N/A | " }, host.Calculate().Take(3));
            }

            // A sink already registered under the prediction's name is the one recorded and read.
            using (Host host = new Host(false, Robot))
            {
                Simulator.DataRecorder.Sinks.Add(new DataRecorderDBSink("SinkPrediction", Path.Combine(host.Folder, "old.db"), new DataRecorderSignal[0], "old"));
                host.OpenAndRecord();
                string[] rows = null;
                // A null caption means that no message box appeared while calculating with the old
                // sink.
                Assert.Null(Host.CloseMessageBox(() => rows = host.Calculate()));
                Assert.Equal("2 | 30% | 30% | ", rows[1]);
            }
        }

        [Fact]
        public void J6_CatchWrongTypedInput()
        {
            using (Host host = new Host(false, Robot))
            {
                host.OpenAndRecord();
                Button calculate = host.Find<Button>("buttonCalculate");
                // Under defined cycles, empty text, letters and 0 are all rejected. The expected
                // mark keeps a literal {0} placeholder.
                host.Find<RadioButton>("radioButtonDefineCycles").Checked = true;
                foreach (string wrong in new[] { "", "abc", "0" })
                {
                    host.Type("textBoxCycles", wrong);
                    Assert.Equal("Value {0} is not valid.", host.Error("textBoxCycles"));
                    Assert.False(calculate.Enabled);
                }
                host.Type("textBoxCycles", "1");
                Assert.True(calculate.Enabled);
                host.Find<RadioButton>("radioButtonWaitingTime").Checked = true;
                // Switching to waiting time clears the cycles box's error mark.
                Assert.Equal("", host.Error("textBoxCycles"));
                // A comma decimal, 0 and 3600.5 all fail the waiting-time check, and each disables
                // Calculate.
                foreach (string wrong in new[] { "1,5", "0", "3600.5" })
                {
                    host.Type("textBoxWaitingTime", wrong);
                    Assert.Equal("Value {0} is not valid. Value must be between 0 and 3600.", host.Error("textBoxWaitingTime"));
                    Assert.False(calculate.Enabled);
                }
            }
        }

        [Fact]
        public void J6_CatchInputThatTheRecordingDoesNotFit()
        {
            using (Host host = new Host(false, Robot))
            {
                host.OpenAndRecord();
                Assert.Equal(6, host.Calculate().Length);
                host.Find<RadioButton>("radioButtonDefineCycles").Checked = true;
                host.Type("textBoxCycles", "3600");
                // A cycle count the one-second recording cannot fit gives an empty result and
                // marks the cycles box.
                Assert.Empty(host.Calculate());
                Assert.Equal("Cycles time is too high. Value may be too low.", host.Error("textBoxCycles"));

                host.Find<RadioButton>("radioButtonContinuous").Checked = true;
                // Back under continuous mode the same recording gives all six rows again.
                Assert.Equal(6, host.Calculate().Length);
                host.Find<RadioButton>("radioButtonWaitingTime").Checked = true;
                host.Type("textBoxWaitingTime", "3600");
                Assert.Empty(host.Calculate());
                Assert.Equal("Time of process cycle overfilled. Please add waiting time until process cycle.", host.Error("textBoxWaitingTime"));

                // A robot added after the recording has no data in it.
                host.Find<RadioButton>("radioButtonContinuous").Checked = true;
                // Stripping the CTRL/ prefix writes the same configuration and ROB_1 into a new
                // controller CTRL2. Its row, at index 1, has no data in the existing recording.
                host.AddController(Robot.Select(f => f.Replace("CTRL/", "")).ToArray());
                host.Find<ListView>("listViewControllers").Items[1].Selected = true;
                Assert.Equal("Missing controller data", Host.CloseMessageBox(() => host.Calculate()));
            }
        }

        [Fact]
        public void J7_FollowTheStation()
        {
            using (Host host = new Host(false, Robot))
            {
                host.Click("GearboxHeatSetup");
                host.Click("GearboxHeatEnabled");
                // A controller added while recording is enabled shows up in the list. The count
                // stays 24, so its robot's 12 signals are included and CTRL's are kept.
                host.AddController(Robot.Select(f => f.Replace("CTRL/", "")).ToArray());
                Assert.Equal(24, host.Sink.Signals.Count);
                Assert.Equal(new[] { "CTRL: T_ROB_1 <ROB_1>", "CTRL2: T_ROB_1 <ROB_1>" }, host.Rows("listViewControllers"));

                // RemoveController raises ControllerRemoved before taking the controller out, and
                // the list drops CTRL's row.
                host.Station.RemoveController(host.Station.Irc5Controllers[0]);
                Assert.Equal(new[] { "CTRL2: T_ROB_1 <ROB_1>" }, host.Rows("listViewControllers"));

                host.Click("GearboxHeatPlay");
                DataRecorderDBSink sink = host.Sink;
                // One played cycle leaves exactly one session in the sink's database.
                Assert.Single(sink.DBStuff.GetSessions());
                // Opening another station makes it the active one and raises ActiveProjectChanged.
                // The add-in then closes its window, unregisters the sink, empties the sessions
                // and unchecks Enabled.
                Station.Open(Host.Write(Path.Combine(host.Folder, "other"), Robot));
                Assert.Empty(UIEnvironment.Windows);
                Assert.Null(host.Sink);
                Assert.Empty(sink.DBStuff.GetSessions());
                Assert.False(host.Button("GearboxHeatEnabled").Checked);
            }
        }

        [Fact]
        public void J8_ReadAControllersSettings()
        {
            // Besides r1's settings at 30 °C, the configuration carries an r2 ambient temperature
            // of 45 and an r2 fan joint. Controller B gets only a motion file and no configuration
            // file.
            string config = Host.StandardConfig(30) + "MOC SIS_EXTERNAL r2_sis_param -ambient_temperature 45\n"
                + Host.Joint("r2_sis_joint_0_fan", 50, 40, 1, 1);
            using (Host host = new Host(false, "A/configuration.txt", config, "A/ROB_1.csv", Host.StandardMotion(10),
                "A/ROB_2.csv", Host.StandardMotion(10), "B/ROB_1.csv", Host.StandardMotion(10)))
            {
                Prediction prediction = new Prediction();
                RsIrc5Controller a = host.Station.Irc5Controllers[0];
                RsIrc5Controller b = host.Station.Irc5Controllers[1];
                // Only A's first robot counts as a compact gearbox controller. A's second robot
                // and B's robot do not.
                Assert.True(prediction.IsCompactGearboxController(a.SystemId, a.MechanicalUnits[0]));
                Assert.False(prediction.IsCompactGearboxController(a.SystemId, a.MechanicalUnits[1]));
                Assert.False(prediction.IsCompactGearboxController(b.SystemId, b.MechanicalUnits[0]));
                // Without arguments the ambient temperature is r1's 30. A's second robot reads
                // r2's 45, and B's robot gives -1.
                Assert.Equal(30, prediction.GetAmbientTemperature());
                Assert.Equal(45, prediction.GetAmbientTemperature(a.SystemId, a.MechanicalUnits[1]));
                Assert.Equal(-1, prediction.GetAmbientTemperature(b.SystemId, b.MechanicalUnits[0]));
            }
        }
    }
}
