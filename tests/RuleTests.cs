using System.Linq;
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
    }
}
