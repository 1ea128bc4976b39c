/*
 * Hooks the add-in into the RobotStudio ribbon and keeps its state in static members: the enabled
 * flag, a lazily created Prediction, and the SetupData edited in the setup window. InitializeFull
 * or InitializeFree adds the buttons and then subscribes to project events. All buttons route
 * through one update handler and one execute handler, which switch on the button id. Changing the
 * active project closes the window and replaces this state with fresh setup data.
 */
using RobotStudio.API.Internal;
using RobotStudio.UI.DataRecorder;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABBInternal.GUISupport;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GearboxHeatPrediction
{
    public class GearboxHeatPrediction
    {
        /// <summary>
        /// Toggled by the Enabled button and mirrored into the recording sink; reset to false when
        /// the active project changes.
        /// </summary>
        internal static bool enabled { get; set; }

        internal static bool checkBoxEnabled { get; set; }

        /// <summary>
        /// Created on first use by EnablePrediction and shared with the setup window; null until
        /// then and after a project change.
        /// </summary>
        internal static Prediction prediction { get; set; }

        internal static SetupData setupData { get; set; }

        #region Models

        /// <summary>
        /// Method to calculate heat.
        /// </summary>
        private static void CalculateHeat()
        {
            prediction.Calculate(setupData);
        }
        #endregion Models

        #region Simulation / controller handling

        private static void Initialize()
        {
            // setupData must exist before button_UpdateCommandUI reaches the Enabled or Play case,
            // because those cases read it without a null check.
            setupData = new SetupData();
            Project.ActiveProjectChanged += Project_ActiveProjectChanged;
            ProjectObject.ProjectObjectChanged += ProjectObject_ProjectObjectChanged;
        }

        private static void ProjectObject_ProjectObjectChanged(object sender,
            ProjectObjectChangedEventArgs e)
        {
            RsIrc5Controller rsIrc5Controller = e.ChangedObject as RsIrc5Controller;
            // Only an inserted controller that already has mechanical units changes the set of
            // recordable signals; other changes and empty controllers are ignored.
            if (rsIrc5Controller != null && e.ChangeType == ProjectObjectChangeType.Insert && rsIrc5Controller.MechanicalUnits.Count > 0)
            {
                HandleNewMechanism();
            }
        }

        private static void HandleNewMechanism()
        {
            // Before the first Enabled or Setup click there is no prediction and so no recorder,
            // so the change is skipped.
            if (prediction != null)
            {
                DataRecording.UpdateAvailableSignals(prediction.DataRecorder, prediction.RsControllers);
            }
        }

        /// <summary>
        /// Add full RobotStudio ribbon menu to add-in.
        /// </summary>
        public static void InitializeFull()
        {
            AddMenusAndButtons(true);
            Initialize();
        }

        /// <summary>
        /// Add free RobotStudio ribbon menu to add-in.
        /// </summary>
        public static void InitializeFree()
        {
            AddMenusAndButtons(false);
            Initialize();
        }

        /// <summary>
        /// Interpret if active project is changed, model can not be used. If active project is changed free add-in should be closed.
        /// </summary>
        static void Project_ActiveProjectChanged(object sender, EventArgs e)
        {
            // The open window holds the old SetupData and Prediction, so it is closed before both
            // are replaced.
            GearboxHeatWindow window = UIEnvironment.Windows.OfType<GearboxHeatWindow>().FirstOrDefault();
            if (window != null)
            {
                window.Close();
            }
            if (prediction != null)
            {
                // Cleanup runs before the reference is dropped, so the next click builds a fresh
                // Prediction for the new project.
                prediction.Cleanup();
                prediction = null;
            }
            setupData = new SetupData();
            enabled = false;
        }

        /// <summary>
        /// Adding items to menu.
        /// </summary>
        /// <param name="full">Version of RobotStudio</param>
        public static void AddMenusAndButtons(bool full)
        {
            RibbonTab ribbonTab = UIEnvironment.RibbonTabs["AddIns"];
            RibbonGroup ribbonGroup = new RibbonGroup("GearboxHeatPrediction", GearboxResource.GearboxHeatPrediction);

            // All buttons share the two handlers below; the id string given here is what their
            // switch statements match on, so renaming an id means changing both switches.
            CommandBarButton setup = new CommandBarButton("GearboxHeatSetup", GearboxResource.GearboxHeat);
            setup.UpdateCommandUI += button_UpdateCommandUI;
            setup.ExecuteCommand += button_ExecuteCommand;
            setup.HelpText = GearboxResource.GearboxHeatPredictionTool;
            setup.Image = GearboxResource.RobotThermometer;
            ribbonGroup.Controls.Add(setup);
            ribbonGroup.SetControlLayout(setup, RibbonControlLayout.Large);

            // This local named enabled hides the static enabled property for the rest of the
            // method, so later uses here refer to the button.
            CommandBarButton enabled = new CommandBarButton("GearboxHeatEnabled", GearboxResource.Enabled);
            enabled.UpdateCommandUI += button_UpdateCommandUI;
            enabled.ExecuteCommand += button_ExecuteCommand;
            enabled.HelpText = GearboxResource.EnableGearboxHeatPredictionTool;
            enabled.DisplayAsCheckBox = true;
            ribbonGroup.Controls.Add(enabled);
            ribbonGroup.SetControlLayout(enabled, RibbonControlLayout.Small);

            // Play is added only in the free menu.
            if (!full)
            {
                CommandBarButton play = new CommandBarButton("GearboxHeatPlay", GearboxResource.Play);
                play.UpdateCommandUI += button_UpdateCommandUI;
                play.ExecuteCommand += button_ExecuteCommand;
                play.HelpText = GearboxResource.StartRecording;
                play.Image = GearboxResource.SimulationPlay;
                ribbonGroup.Controls.Add(play);
                ribbonGroup.SetControlLayout(play, RibbonControlLayout.Small);
            }

            ribbonTab.Groups.Add(ribbonGroup);
        }

        #endregion

        #region Event handlers

        private static void button_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {
            // With no active station the handler returns without setting Enabled or Checked on any
            // button.
            if (ABB.Robotics.RobotStudio.Stations.Station.ActiveStation == null)
            {
                return;
            }
            switch (e.Id)
            {
                case "GearboxHeatSetup":
                    e.Enabled = true;
                    break;

                case "GearboxHeatEnabled":
                    if (setupData.compactGearboxController)
                    {
                        e.Enabled = true;
                    }
                    else
                    {
                        e.Enabled = false;
                    }
                    if (enabled)
                    {
                        e.Checked = true;
                        // Cached here because the Play case reads it; it is refreshed only when
                        // the Enabled button is updated.
                        checkBoxEnabled = true;
                    }
                    else
                    {
                        e.Checked = false;
                        checkBoxEnabled = false;
                    }
                    break;
                case "GearboxHeatPlay":
                    // Play is offered only while the checkbox is on and no recording is running,
                    // so a second start stays blocked until Simulator_StateChanged or the catch in
                    // Play clears recording.
                    if (setupData.compactGearboxController && checkBoxEnabled && !setupData.recording)
                    {
                        e.Enabled = true;
                    }
                    else
                    {
                        e.Enabled = false;
                    }
                    break;
            }
        }

        private static void button_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {
            switch (e.Id)
            {
                case "GearboxHeatEnabled":
                    // Ensures prediction exists before the toggle.
                    EnablePrediction();
                    enabled = !enabled;
                    // If the sink is not a DataRecorderDBSink, only the flag is toggled.
                    var dataRecorderDBSink = Simulator.DataRecorder.Sinks[Constants.SinkName] as DataRecorderDBSink;

                    if (dataRecorderDBSink != null)
                    {
                        dataRecorderDBSink.Enabled = enabled;
                    }
                    break;
                case "GearboxHeatSetup":
                    EnablePrediction();
                    ShowSetupWindow();
                    break;
                case "GearboxHeatPlay":
                    e.CompletionTask = Play();
                    break;
            }
        }

        private async static Task Play()
        {
            // The progress bar is stopped in finally, on success and on failure alike.
            ProgressPane.SetupProgressBar("", true);
            try
            {
                // Recording, the state handler and the recording flag are all set before
                // StartAsync, so no state change of this run is missed and Play is disabled at
                // once.
                Simulator.RecordingEnabled = true;
                // The handler removes itself when the simulation completes or is stopped.
                Simulator.StateChanged += Simulator_StateChanged;
                setupData.recording = true;
                await Simulator.StartAsync();
            }
            catch
            {
                // A simulation that fails ends the recording too, so play is enabled again.
                Simulator.StateChanged -= Simulator_StateChanged;
                setupData.recording = false;
                throw;
            }
            finally
            {
                ThreadedProgressPane.StopProgressBar();
            }
        }

        private static void Simulator_StateChanged(object sender, EventArgs e)
        {
            // Any other state leaves the handler attached and recording set.
            if (Simulator.State == SimulationState.Completed || Simulator.State == SimulationState.Stopped)
            {
                Simulator.StateChanged -= Simulator_StateChanged;
                setupData.recording = false;
            }
        }

        private static void EnablePrediction()
        {
            // Created once and then reused by both the Enabled and Setup commands.
            if (prediction == null)
            {
                prediction = new Prediction();
            }
        }

        /// <summary>
        /// show the setup window
        /// </summary>
        private static void ShowSetupWindow()
        {
            GearboxHeatWindow window = UIEnvironment.Windows.OfType<GearboxHeatWindow>().FirstOrDefault();
            // An existing window is reused and keeps the SetupData and Prediction it was built
            // with.
            if (window == null)
            {
                window = new GearboxHeatWindow(setupData, prediction);
                UIEnvironment.Windows.Add(window);
            }

            window.Visible = true;
            DocumentWindow.ActiveDocumentWindow = window;
        }
        #endregion

    }
}
