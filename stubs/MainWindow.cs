// Stand-in for the host program: its main window, with the ribbon, the document windows as tabs,
// a status bar with the progress bar, and the host's own station and simulation commands.
using ABB.Robotics.RobotStudio.Stations;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ABB.Robotics.RobotStudio.Environment
{
    /// <summary>
    /// The constructor builds the Home tab's Station and Simulation groups and registers this
    /// window with UIEnvironment, so it must be created before any add-in touches the ribbon or
    /// document windows. OnLoad turns the ribbon tabs into tab pages once, so buttons added after
    /// load never appear. A large button gets its own column and small ones stack three to a
    /// column, so five small buttons fill columns of three and two. On every idle pass each created
    /// button runs UpdateUI and copies Enabled, and for check boxes Checked, onto its control,
    /// while a click calls Execute. Document windows become tab pages tagged with the window, which
    /// is how ActivateDocument and CloseDocument find them. Host commands other than Open station
    /// stay disabled until a station is open, and Play turns recording on before starting the
    /// simulation.
    /// </summary>
    public class MainWindow : Form
    {
        private readonly TabControl _ribbon = new TabControl { Dock = DockStyle.Top, Height = 150 };
        private readonly TabControl _documents = new TabControl { Dock = DockStyle.Fill };
        private readonly ToolStripStatusLabel _statusText = new ToolStripStatusLabel();
        private readonly ToolStripProgressBar _progressBar = new ToolStripProgressBar { Style = ProgressBarStyle.Marquee, Visible = false };
        private readonly Dictionary<CommandBarButton, ButtonBase> _buttons = new Dictionary<CommandBarButton, ButtonBase>();
        private readonly ToolTip _toolTip = new ToolTip();

        /// <summary>
        /// Creates the main window; from now on UIEnvironment's ribbon and document windows are
        /// this window's.
        /// </summary>
        public MainWindow()
        {
            Text = "Robot simulation host (stand-in)";
            Size = new Size(1150, 760);
            RibbonTabs = new RibbonTabCollection { new RibbonTab("Home", "Home"), new RibbonTab("AddIns", "Add-Ins") };
            Windows = new DocumentWindowCollection(this);
            UIEnvironment.MainWindow = this;

            RibbonGroup station = new RibbonGroup("Station", "Station");
            AddHostCommand(station, "OpenStation", "Open station…", OpenStation);
            AddHostCommand(station, "AddController", "Add controller…", AddController);
            AddHostCommand(station, "RemoveController", "Remove controller", RemoveController);
            RibbonGroup simulation = new RibbonGroup("Simulation", "Simulation");
            AddHostCommand(simulation, "Play", "Play", () => Play());
            RibbonTabs["Home"].Groups.Add(station);
            RibbonTabs["Home"].Groups.Add(simulation);

            StatusStrip status = new StatusStrip();
            status.Items.Add(_statusText);
            status.Items.Add(_progressBar);
            Controls.Add(_documents);
            Controls.Add(_ribbon);
            Controls.Add(status);
            Application.Idle += Application_Idle;
        }

        public RibbonTabCollection RibbonTabs { get; }

        public DocumentWindowCollection Windows { get; }

        /// <summary>
        /// The host's Play: runs the simulation with recording on.
        /// </summary>
        public System.Threading.Tasks.Task Play()
        {
            Simulator.RecordingEnabled = true;
            return Simulator.StartAsync();
        }

        protected override void OnLoad(EventArgs e)
        {
            foreach (RibbonTab tab in RibbonTabs)
            {
                TabPage page = new TabPage(tab.Caption);
                FlowLayoutPanel groups = new FlowLayoutPanel { Dock = DockStyle.Fill };
                foreach (RibbonGroup group in tab.Groups)
                {
                    GroupBox box = new GroupBox { Text = group.Caption, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
                    FlowLayoutPanel buttons = new FlowLayoutPanel { Location = new Point(3, 16), AutoSize = true };
                    FlowLayoutPanel column = null;
                    foreach (CommandBarButton button in group.Controls)
                    {
                        // A large button takes a column of its own; small ones stack three high.
                        RibbonControlLayout layout = group.GetControlLayout(button);
                        if (layout == RibbonControlLayout.Large)
                        {
                            buttons.Controls.Add(CreateControl(button, layout));
                            column = null;
                            continue;
                        }
                        if (column == null || column.Controls.Count == 3)
                        {
                            column = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
                            buttons.Controls.Add(column);
                        }
                        column.Controls.Add(CreateControl(button, layout));
                    }
                    box.Controls.Add(buttons);
                    groups.Controls.Add(box);
                }
                page.Controls.Add(groups);
                _ribbon.TabPages.Add(page);
            }
            base.OnLoad(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Application.Idle -= Application_Idle;
            base.OnFormClosed(e);
        }

        internal void ShowDocument(DocumentWindow window)
        {
            TabPage page = new TabPage(window.Caption) { Tag = window };
            window.Control.Dock = DockStyle.Fill;
            page.Controls.Add(window.Control);
            _documents.TabPages.Add(page);
            _documents.SelectedTab = page;
        }

        internal void ActivateDocument(DocumentWindow window)
        {
            _documents.SelectedTab = FindPage(window);
        }

        internal void CloseDocument(DocumentWindow window)
        {
            TabPage page = FindPage(window);
            _documents.TabPages.Remove(page);
            page.Dispose();
        }

        internal void ShowProgress(string text)
        {
            _statusText.Text = text;
            _progressBar.Visible = true;
        }

        internal void HideProgress()
        {
            _progressBar.Visible = false;
        }

        private TabPage FindPage(DocumentWindow window)
        {
            return _documents.TabPages.Cast<TabPage>().First(p => p.Tag == window);
        }

        private Control CreateControl(CommandBarButton button, RibbonControlLayout layout)
        {
            ButtonBase control;
            if (button.DisplayAsCheckBox)
            {
                control = new CheckBox { AutoCheck = false, AutoSize = true };
            }
            else if (layout == RibbonControlLayout.Large)
            {
                control = new Button { TextImageRelation = TextImageRelation.ImageAboveText, Size = new Size(90, 80) };
            }
            else
            {
                control = new Button { TextImageRelation = TextImageRelation.ImageBeforeText, Size = new Size(140, 26) };
            }
            control.Text = button.Caption;
            control.Image = button.Image;
            control.Click += (sender, e) => button.Execute();
            _toolTip.SetToolTip(control, button.HelpText);
            _buttons[button] = control;
            return control;
        }

        /// <summary>
        /// When idle, each button takes the state that its UpdateCommandUI handlers give.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            foreach (KeyValuePair<CommandBarButton, ButtonBase> pair in _buttons)
            {
                pair.Key.UpdateUI();
                pair.Value.Enabled = pair.Key.Enabled;
                CheckBox checkBox = pair.Value as CheckBox;
                if (checkBox != null)
                {
                    checkBox.Checked = pair.Key.Checked;
                }
            }
        }

        private void AddHostCommand(RibbonGroup group, string id, string caption, Action command)
        {
            CommandBarButton button = new CommandBarButton(id, caption);
            button.ExecuteCommand += (sender, e) => command();
            button.UpdateCommandUI += (sender, e) => e.Enabled = id == "OpenStation" || Station.ActiveStation != null;
            group.Controls.Add(button);
        }

        private void OpenStation()
        {
            string folder = ChooseFolder("Station folder");
            if (folder != null)
            {
                Station.Open(folder);
            }
        }

        private void AddController()
        {
            string folder = ChooseFolder("Controller folder");
            if (folder != null)
            {
                Station.ActiveStation.AddController(RsIrc5Controller.Load(folder));
            }
        }

        private void RemoveController()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (RsIrc5Controller controller in Station.ActiveStation.Irc5Controllers)
            {
                RsIrc5Controller chosen = controller;
                menu.Items.Add(controller.Name, null, (sender, e) => Station.ActiveStation.RemoveController(chosen));
            }
            menu.Show(this, PointToClient(Cursor.Position));
        }

        /// <summary>
        /// Asks for a folder's path, starting from the current folder; null when cancelled or when
        /// there is no such folder.
        /// </summary>
        private string ChooseFolder(string caption)
        {
            using (Form dialog = new Form { Text = caption, Size = new Size(520, 110), StartPosition = FormStartPosition.CenterParent })
            {
                TextBox path = new TextBox { Text = Directory.GetCurrentDirectory(), Dock = DockStyle.Top };
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.AddRange(new Control[] { cancel, ok });
                dialog.Controls.AddRange(new Control[] { path, buttons });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                return dialog.ShowDialog(this) == DialogResult.OK && Directory.Exists(path.Text) ? path.Text : null;
            }
        }
    }
}
