using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using System.Linq;
using Xunit;

namespace GearboxHeatPrediction.Tests
{
    /// <summary>
    /// One test a job of the add-in, started as the host starts it.
    /// </summary>
    public class JobTests
    {
        private static readonly string[] Robot = { "CTRL/configuration.txt", Host.StandardConfig(40), "CTRL/ROB_1.csv", Host.StandardMotion(10) };

        [Fact]
        public void J1_LoadTheAddIn()
        {
            using (Host host = new Host(false, Robot))
            {
                Assert.Equal("Gearbox Heat Prediction", host.Group.Caption);
                Assert.Equal(new[] { "Gearbox Heat", "Enabled", "Start Recording" }, host.Group.Controls.Select(b => b.Caption));
                Assert.Equal(RibbonControlLayout.Large, host.Group.GetControlLayout(host.Button("GearboxHeatSetup")));
                Assert.NotNull(host.Button("GearboxHeatSetup").Image);
                Assert.NotNull(host.Button("GearboxHeatPlay").Image);
                Assert.True(host.Button("GearboxHeatEnabled").DisplayAsCheckBox);
                Assert.True(host.Button("GearboxHeatSetup").Enabled);
                Assert.False(host.Button("GearboxHeatEnabled").Enabled);
                host.Click("GearboxHeatSetup");
                Assert.True(host.Button("GearboxHeatEnabled").Enabled);
                Assert.False(host.Button("GearboxHeatEnabled").Checked);
                Assert.False(host.Button("GearboxHeatPlay").Enabled);
                host.Click("GearboxHeatEnabled");
                Assert.True(host.Button("GearboxHeatEnabled").Checked);
                Assert.True(host.Button("GearboxHeatPlay").Enabled);
            }
            using (Host host = new Host(true, Robot))
            {
                Assert.Equal(new[] { "Gearbox Heat", "Enabled" }, host.Group.Controls.Select(b => b.Caption));
            }
        }

        [Fact]
        public void J5_PredictGearboxHeat()
        {
            using (Host host = new Host(false, Robot))
            {
                host.OpenAndRecord();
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
                }, host.Calculate());
            }
        }
    }
}
