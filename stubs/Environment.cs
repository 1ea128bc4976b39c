// Stand-in for the host program: the user interface environment that add-ins use, that is the
// ribbon, the document windows and the progress bar of the host's main window.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ABB.Robotics.RobotStudio.Environment
{
    /// <summary>
    /// The ribbon and document windows of the host's main window.
    /// </summary>
    public static class UIEnvironment
    {
        public static RibbonTabCollection RibbonTabs
        {
            get { return MainWindow.RibbonTabs; }
        }

        public static DocumentWindowCollection Windows
        {
            get { return MainWindow.Windows; }
        }

        internal static MainWindow MainWindow { get; set; }
    }

    public class RibbonTabCollection : KeyedCollection<string, RibbonTab>
    {
        protected override string GetKeyForItem(RibbonTab item)
        {
            return item.Id;
        }
    }

    public class RibbonTab
    {
        public RibbonTab(string id, string caption)
        {
            Id = id;
            Caption = caption;
        }

        public string Id { get; }

        public string Caption { get; }

        public List<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup
    {
        private readonly Dictionary<CommandBarButton, RibbonControlLayout> _layouts = new Dictionary<CommandBarButton, RibbonControlLayout>();

        public RibbonGroup(string id, string caption)
        {
            Id = id;
            Caption = caption;
        }

        public string Id { get; }

        public string Caption { get; }

        public List<CommandBarButton> Controls { get; } = new List<CommandBarButton>();

        public void SetControlLayout(CommandBarButton control, RibbonControlLayout layout)
        {
            _layouts[control] = layout;
        }

        public RibbonControlLayout GetControlLayout(CommandBarButton control)
        {
            RibbonControlLayout layout;
            return _layouts.TryGetValue(control, out layout) ? layout : RibbonControlLayout.Small;
        }
    }

    public enum RibbonControlLayout
    {
        Small,
        Large
    }

    /// <summary>
    /// A ribbon button. The host asks UpdateCommandUI for its Enabled and Checked state and raises
    /// ExecuteCommand when it is clicked.
    /// </summary>
    public class CommandBarButton
    {
        public CommandBarButton(string id, string caption)
        {
            Id = id;
            Caption = caption;
        }

        public event EventHandler<UpdateCommandUIEventArgs> UpdateCommandUI;

        public event EventHandler<ExecuteCommandEventArgs> ExecuteCommand;

        public string Id { get; }

        public string Caption { get; }

        public string HelpText { get; set; }

        public Image Image { get; set; }

        public bool DisplayAsCheckBox { get; set; }

        public bool Enabled { get; private set; } = true;

        public bool Checked { get; private set; }

        /// <summary>
        /// The task that the last ExecuteCommand handed back, if any.
        /// </summary>
        public Task CompletionTask { get; private set; }

        /// <summary>
        /// Asks the handlers for the button's state, starting from its present one.
        /// </summary>
        public void UpdateUI()
        {
            UpdateCommandUIEventArgs e = new UpdateCommandUIEventArgs(Id, Enabled, Checked);
            UpdateCommandUI?.Invoke(this, e);
            Enabled = e.Enabled;
            Checked = e.Checked;
        }

        /// <summary>
        /// What a click does.
        /// </summary>
        public void Execute()
        {
            ExecuteCommandEventArgs e = new ExecuteCommandEventArgs(Id);
            ExecuteCommand?.Invoke(this, e);
            CompletionTask = e.CompletionTask;
        }
    }

    public class UpdateCommandUIEventArgs : EventArgs
    {
        public UpdateCommandUIEventArgs(string id, bool enabled, bool isChecked)
        {
            Id = id;
            Enabled = enabled;
            Checked = isChecked;
        }

        public string Id { get; }

        public bool Enabled { get; set; }

        public bool Checked { get; set; }
    }

    public class ExecuteCommandEventArgs : EventArgs
    {
        public ExecuteCommandEventArgs(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public Task CompletionTask { get; set; }
    }

    /// <summary>
    /// A document window, shown as a tab of the main window once it is added to
    /// UIEnvironment.Windows.
    /// </summary>
    public class DocumentWindow
    {
        private static DocumentWindow _activeDocumentWindow;

        public string Caption { get; set; }

        public Control Control { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Setting it brings the window to the front.
        /// </summary>
        public static DocumentWindow ActiveDocumentWindow
        {
            get { return _activeDocumentWindow; }
            set
            {
                _activeDocumentWindow = value;
                UIEnvironment.MainWindow.ActivateDocument(value);
            }
        }

        public void Close()
        {
            UIEnvironment.Windows.Remove(this);
        }
    }

    public class DocumentWindowCollection : Collection<DocumentWindow>
    {
        private readonly MainWindow _mainWindow;

        internal DocumentWindowCollection(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
        }

        protected override void InsertItem(int index, DocumentWindow item)
        {
            base.InsertItem(index, item);
            _mainWindow.ShowDocument(item);
        }

        protected override void RemoveItem(int index)
        {
            DocumentWindow window = this[index];
            base.RemoveItem(index);
            _mainWindow.CloseDocument(window);
        }
    }
}

namespace ABBInternal.GUISupport
{
    public static class ProgressPane
    {
        public static void SetupProgressBar(string text, bool marquee)
        {
            ABB.Robotics.RobotStudio.Environment.UIEnvironment.MainWindow.ShowProgress(text);
        }
    }

    public static class ThreadedProgressPane
    {
        public static void StopProgressBar()
        {
            ABB.Robotics.RobotStudio.Environment.UIEnvironment.MainWindow.HideProgress();
        }
    }
}
