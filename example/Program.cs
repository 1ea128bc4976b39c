// The host's part of starting the add-in, on the host stand-in:
//   HostExample <station folder> [full]
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using System;
using System.Windows.Forms;

namespace HostExample
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Station.Open(args[0]);
            MainWindow mainWindow = new MainWindow();
            if (args.Length > 1 && args[1] == "full")
            {
                GearboxHeatPrediction.GearboxHeatPrediction.InitializeFull();
            }
            else
            {
                GearboxHeatPrediction.GearboxHeatPrediction.InitializeFree();
            }
            Application.Run(mainWindow);
        }
    }
}
