using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.UI.DataRecorder;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AddIn = global::GearboxHeatPrediction.GearboxHeatPrediction;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GearboxHeatPrediction.Tests
{
    /// <summary>
    /// A host session as the host program starts the add-in: its main window, a station opened
    /// from the files that the test writes (pairs of path and content), and the add-in initialized.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        public Host(bool full, params string[] files)
        {
            Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Write(Folder, files);
            Window = new MainWindow();
            Station = Station.Open(Folder);
            if (full)
            {
                AddIn.InitializeFull();
            }
            else
            {
                AddIn.InitializeFree();
            }
            Window.Show();
            Application.DoEvents();
        }

        public MainWindow Window { get; }

        public Station Station { get; }

        public string Folder { get; }

        public RibbonGroup Group
        {
            get { return Window.RibbonTabs["AddIns"].Groups.Single(); }
        }

        public DataRecorderDBSink Sink
        {
            get { return Simulator.DataRecorder.Sinks["SinkPrediction"] as DataRecorderDBSink; }
        }

        /// <summary>
        /// Writes the files, pairs of path and content, into the folder; gives the folder.
        /// </summary>
        public static string Write(string folder, params string[] files)
        {
            for (int i = 0; i < files.Length; i += 2)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, files[i])));
                File.WriteAllText(Path.Combine(folder, files[i]), files[i + 1]);
            }
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a controller CTRL2 from the files, pairs of a name in its folder and content, and
        /// adds it to the station as the host's Add controller does.
        /// </summary>
        public void AddController(params string[] files)
        {
            string folder = Write(Path.Combine(Folder, "added", "CTRL2"), files);
            Station.AddController(RsIrc5Controller.Load(folder));
        }

        /// <summary>
        /// Asks UpdateCommandUI for every button of the group, in order, as the host does when
        /// idle, and gives the button with the id.
        /// </summary>
        public CommandBarButton Button(string id)
        {
            foreach (CommandBarButton button in Group.Controls)
            {
                button.UpdateUI();
            }
            return Group.Controls.Single(b => b.Id == id);
        }

        public void Click(string id)
        {
            Button(id).Execute();
            Application.DoEvents();
        }

        /// <summary>
        /// Opens the setup window, turns recording on and records one cycle with the free
        /// version's Start Recording.
        /// </summary>
        public void OpenAndRecord()
        {
            Click("GearboxHeatSetup");
            Click("GearboxHeatEnabled");
            Click("GearboxHeatPlay");
        }

        public T Find<T>(string name) where T : Control
        {
            return (T)Window.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// The rows of a list view, its cells joined by " | ".
        /// </summary>
        public string[] Rows(string listView)
        {
            return Find<ListView>(listView).Items.Cast<ListViewItem>()
                .Select(i => string.Join(" | ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)))
                .ToArray();
        }

        /// <summary>
        /// The error mark that the setup window shows beside a text box.
        /// </summary>
        public string Error(string textBox)
        {
            SetupCtrl setup = (SetupCtrl)Window.Controls.Find("SetupCtrl", true).Single();
            ErrorProvider errors = (ErrorProvider)typeof(SetupCtrl)
                .GetField("errorProvider1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(setup);
            return errors.GetError(Find<TextBox>(textBox));
        }

        /// <summary>
        /// Runs the action and closes the message box that it shows; gives the box's caption.
        /// </summary>
        public static string CloseMessageBox(Action action)
        {
            string caption = null;
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is MainWindow));
                    if (box != null)
                    {
                        caption = box.Text;
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return caption;
        }

        public void Type(string textBox, string text)
        {
            Find<TextBox>(textBox).Text = text;
        }

        public string[] Calculate()
        {
            Find<Button>("buttonCalculate").PerformClick();
            return Rows("listViewResult");
        }

        public void Dispose()
        {
            Window.Close();
            Window.Dispose();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// A controller configuration: the ambient temperature of drive module 1, then the joints.
        /// </summary>
        public static string Config(double ambientTemperature, params string[] joints)
        {
            return Invariant("MOC SIS_EXTERNAL r1_sis_param -ambient_temperature {0}\n", ambientTemperature)
                + string.Join("\n", joints) + "\n";
        }

        /// <summary>
        /// A usable joint entry whose power loss is g1·|speed| + g4·|torque|: heat transfer factor 1,
        /// the other factors 0.
        /// </summary>
        public static string Joint(string instance, double p40, double p50, double g1, double g4)
        {
            string factors = string.Concat(Enumerable.Range(1, 9).Select(i => Invariant(" -gear_factor_{0} {1}", i, i == 1 ? g1 : i == 4 ? g4 : 0)))
                + string.Concat(Enumerable.Range(1, 5).Select(i => Invariant(" -motor_factor_{0} 0", i)));
            return Invariant("MOC SIS_JOINT_INFO {0} -motor_heat_transfer_factor 1 -gear_power_loss_average_40c {1} -gear_power_loss_average_50c {2}",
                instance, p40, p50) + factors;
        }

        /// <summary>
        /// The configuration most tests use: joints 1 to 6 lose |speed| + |torque| against limits of
        /// 100 W at 40 °C and 80 W at 50 °C; with a fan, joints 1 and 2 lose half of that against
        /// 50 W and 40 W.
        /// </summary>
        public static string StandardConfig(double ambientTemperature)
        {
            return Config(ambientTemperature, Enumerable.Range(0, 6).Select(j => Joint("r1_sis_joint_" + j, 100, 80, 1, 1))
                .Concat(Enumerable.Range(0, 2).Select(j => Joint("r1_sis_joint_" + j + "_fan", 50, 40, 0.5, 0.5))).ToArray());
        }

        /// <summary>
        /// A motion file: one row per time, torque(row, axis) and speed(row, axis), axes from 0.
        /// </summary>
        public static string Motion(double[] times, Func<int, int, double> torque, Func<int, int, double> speed)
        {
            return "time,t1,v1,t2,v2,t3,v3,t4,v4,t5,v5,t6,v6\n" + string.Concat(times.Select((t, r) => Invariant("{0}", t)
                + string.Concat(Enumerable.Range(0, 6).Select(a => Invariant(",{0},{1}", torque(r, a), speed(r, a)))) + "\n"));
        }

        /// <summary>
        /// The motion most tests use, rows at 0.1 s to rows·0.1 s: axis a's torque alternates
        /// between 10·(a+1) and 20·(a+1), starting with the lower; axis 1's speed alternates
        /// between -10 and 10, and the others stand still.
        /// </summary>
        public static string StandardMotion(int rows)
        {
            return Motion(Times(rows), (r, a) => (r % 2 == 0 ? 10 : 20) * (a + 1), (r, a) => a > 0 ? 0 : r % 2 == 0 ? -10 : 10);
        }

        public static double[] Times(int rows)
        {
            return Enumerable.Range(1, rows).Select(r => Math.Round(r * 0.1, 3)).ToArray();
        }

        private static string Invariant(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
