using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace GearboxHeatPrediction.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: limits, thresholds, filling of a recording, input errors.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void CyclesPerHourKeepTheFractionOfTheCycleTime()
        {
            using (Host host = new Host(false, "CTRL/configuration.txt", Host.StandardConfig(40), "CTRL/ROB_1.csv", Host.StandardMotion(15)))
            {
                host.OpenAndRecord();
                host.Find<System.Windows.Forms.RadioButton>("radioButtonDefineCycles").Checked = true;
                host.Type("textBoxCycles", "2000");
                // A 1.8 s cycle leaves 0.3 s of waiting after the 1.5 s recording: 3 samples that
                // hold the last torque, 10·a, at standstill. Joint a loses (220·a + 30·a) / 18 W over
                // the 15 recorded and the 3 waiting samples, joint 1 also 150 / 18 W from its speed.
                Assert.Equal(new[]
                {
                    "1 | 22% | 22% | ",
                    "2 | 28% | 28% | ",
                    "3 | 42% | N/A | ",
                    "4 | 56% | N/A | ",
                    "5 | 69% | N/A | ",
                    "6 | 83% | N/A | Reprogram"
                }, host.Calculate());
                Assert.Equal("", host.Error("textBoxCycles"));
            }
        }

        [Fact]
        public void WaitingTimeCountsForTheFanEntryWhenTheEntryWithoutFanIsUnusable()
        {
            string config = Host.Config(40, new[]
            {
                Host.Joint("r1_sis_joint_0", 100, 80, 1, 1).Replace("-motor_heat_transfer_factor 1 ", ""),
                Host.Joint("r1_sis_joint_1", 100, 80, 1, 1),
                Host.Joint("r1_sis_joint_0_fan", 50, 40, 0.5, 0.5)
            });
            using (Host host = new Host(false, "CTRL/configuration.txt", config, "CTRL/ROB_1.csv", Host.StandardMotion(10)))
            {
                host.OpenAndRecord();
                host.Find<System.Windows.Forms.RadioButton>("radioButtonWaitingTime").Checked = true;
                host.Type("textBoxWaitingTime", "2");
                // With a fan, joint 1 loses 12.5 W on average over the 10 recorded samples and
                // 0.5 · 20 W over the 20 waiting ones: 325 / 30 W against 50 W.
                Assert.Equal("22%", host.Calculate()[0].Split('|')[2].Trim());
            }
        }

        [Fact]
        public void TheLimitHoldsBelow35AndAbove50AndFollowsTheSliderBetween()
        {
            using (Host host = new Host(false, "A/configuration.txt", Host.StandardConfig(20), "A/ROB_1.csv", Host.StandardMotion(10),
                "B/configuration.txt", Host.StandardConfig(60), "B/ROB_1.csv", Host.StandardMotion(10)))
            {
                host.OpenAndRecord();
                // Joint 5 loses 75 W. At 20 °C the limit is held at its 35 °C value, 110 W.
                Assert.Equal("5 | 68% | N/A | ", host.Calculate()[4]);
                // At 60 °C it is the 50 °C average, 80 W.
                host.Find<ListView>("listViewControllers").Items[1].Selected = true;
                Assert.Equal("5 | 94% | N/A | Reprogram", host.Calculate()[4]);
                // The slider's third position is 45 °C: 90 W.
                TrackBar slider = host.Find<TrackBar>("trackBarTemperature");
                slider.Value = 3;
                typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(slider, new object[] { EventArgs.Empty });
                Assert.Equal("45°C", host.Find<TextBox>("textBoxTemperature").Text);
                Assert.False(host.Find<CheckBox>("checkBoxDefaultTemperature").Checked);
                Assert.Equal("5 | 83% | N/A | Reprogram", host.Calculate()[4]);
            }
        }

        [Fact]
        public void ColoursAndAdviceFollowThe80And100PercentThresholds()
        {
            // Each joint loses its |torque| against 100 W at 40 °C; with a fan, joints 1 and 2 lose
            // the given share of it. Joint 6 has no configuration.
            Func<double, double, string> config = (fan1, fan2) => Host.Config(40, Enumerable.Range(0, 5)
                .Select(j => Host.Joint("r1_sis_joint_" + j, 100, 80, 0, 1))
                .Concat(new[] { Host.Joint("r1_sis_joint_0_fan", 100, 80, 0, fan1), Host.Joint("r1_sis_joint_1_fan", 100, 80, 0, fan2) })
                .ToArray());
            Func<double[], string> motion = torques => Host.Motion(Host.Times(10), (r, a) => torques[a], (r, a) => 0);
            using (Host host = new Host(false, "A/configuration.txt", config(0.7, 0.75), "A/ROB_1.csv", motion(new double[] { 99, 120, 79, 80, 100, 50 }),
                "B/configuration.txt", config(0.5, 0.85), "B/ROB_1.csv", motion(new double[] { 120, 120, 0, 0, 0, 0 })))
            {
                host.OpenAndRecord();
                Assert.Equal(new[]
                {
                    "1 | 99% | 69% | Reprogram",
                    "2 | 120% | 90% | Install / Reprogram",
                    "3 | 79% | N/A | ",
                    "4 | 80% | N/A | Reprogram",
                    "5 | 100% | N/A | Reprogram",
                    "6 |  | N/A"
                }, host.Calculate());
                ListView result = host.Find<ListView>("listViewResult");
                Assert.Equal(new[] { Color.Orange, Color.Red, Color.Green, Color.Orange, Color.Red, Color.Gray },
                    result.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].BackColor));
                Assert.Equal(Color.Green, result.Items[0].SubItems[2].BackColor);
                Assert.Equal(Color.Orange, result.Items[1].SubItems[2].BackColor);

                host.Find<ListView>("listViewControllers").Items[1].Selected = true;
                string[] rows = host.Calculate();
                Assert.Equal("1 | 120% | 60% | Install", rows[0]);
                Assert.Equal("2 | 120% | 102% | Reprogram / Install", rows[1]);
            }
        }

        [Fact]
        public void GapsAndTheTailOfARecordingAreFilledWithStandstill()
        {
            // The robot misses the rows from 0.4 s to 0.6 s and ends at 0.8 s, while a track's
            // motion makes the recording last 1 s. Axis a holds the torque 10, 10, 30, 50, 50 times
            // a: the gap adds 4 samples of 30·a, the tail 2 samples of 50·a, so that joint a loses
            // (150 + 120 + 100)·a / 11 W.
            string motion = Host.Motion(new[] { 0.1, 0.2, 0.3, 0.7, 0.8 }, (r, a) => new[] { 10, 10, 30, 50, 50 }[r] * (a + 1), (r, a) => 0);
            using (Host host = new Host(false, "CTRL/configuration.txt", Host.StandardConfig(40), "CTRL/ROB_1.csv", motion))
            {
                host.Station.Irc5Controllers[0].AddMechanicalUnit(new RsMechanicalUnit("TRACK", MechanicalUnitType.External, new[] { new[] { 1.0 } }));
                host.OpenAndRecord();
                string[] rows = host.Calculate();
                Assert.Equal("1 | 34% | 34% | ", rows[0]);
                Assert.Equal("2 | 67% | 67% | ", rows[1]);
            }
        }

        [Fact]
        public void RecordingsShorterThanAFifthOfASecondAreNotListed()
        {
            using (Host host = new Host(false, "CTRL/configuration.txt", Host.StandardConfig(40), "CTRL/ROB_1.csv", Host.StandardMotion(1)))
            {
                host.OpenAndRecord();
                Assert.Empty(host.Rows("listViewRecordings"));
                host.AddController("ROB_1.csv", Host.StandardMotion(10));
                host.Click("GearboxHeatPlay");
                Assert.Equal(new[] { "Recording 2 | 0:00:01 | 2" }, host.Rows("listViewRecordings"));

                // Opened anew, the window lists the sink's recordings.
                UIEnvironment.Windows.Single().Close();
                host.Click("GearboxHeatSetup");
                Assert.Equal(new[] { "Recording 2 | 0:00:01 | 2" }, host.Rows("listViewRecordings"));
            }
        }

        [Fact]
        public void WithoutASupportedControllerTheInputsAreDisabled()
        {
            using (Host host = new Host(false, "OTHER/ROB_1.csv", Host.StandardMotion(10)))
            {
                host.Click("GearboxHeatSetup");
                Assert.Equal(new[] { "No controller software supporting Gearbox Heat Prediction detected." }, host.Rows("listViewControllers"));
                Assert.All(new[] { "checkBoxDefaultTemperature", "radioButtonContinuous", "radioButtonDefineCycles", "radioButtonWaitingTime", "trackBarTemperature" },
                    name => Assert.False(host.Find<Control>(name).Enabled));
                Assert.False(host.Button("GearboxHeatEnabled").Enabled);
            }
        }
    }
}
