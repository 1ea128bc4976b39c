/*
 * Lets the user pick a robot task on a supported controller and a recorded data-recorder session,
 * choose a cycle mode and an ambient temperature, and then runs the gearbox heat prediction and
 * shows the result for each joint. Every input handler writes its value into the static SetupData,
 * and setButtonCalculateState reads the session, system and input-error fields from it to enable
 * Calculate. The controller list is kept in step with the station through controller-removed and
 * project-object-changed events, and recordings are added as data-recorder sessions end. Results
 * come back through the prediction's RaisePredictionEvent and fill the result table with a
 * percentage, colour and recommended action per joint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Controllers;
using ABB.Robotics.RobotStudio.Stations;
using System.Linq;
using ABB.Robotics.RobotStudio.Controllers.RapidModel;
using System.Globalization;
using ABB.Robotics.RobotStudio.Environment;
using ABBInternal.Controller;
using RobotStudio.API.Internal;
using GearboxHeatPrediction;
using RobotStudio.UI.DataRecorder;

namespace GearboxHeatPrediction
{
  [DesignTimeVisible(false)]
  public partial class SetupCtrl : UserControl
  {
    /// <summary>
    /// Percentage thresholds shared by GetRecommendation and GetResultColor: below 80 is fine
    /// (green), 80 to below 100 is a warning (orange), and 100 or more is over the limit (red).
    /// </summary>
    private const int WarningLevel1 = 80;
    private const int WarningLevel2 = 100;

    /// <summary>
    /// General short TimeSpan format, so a 65.5 s recording shows as "0:01:05.5".
    /// </summary>
    private string _durationFormat = "g";

    public SetupCtrl(ref SetupData pSetupData, Prediction pPrediction)
    {
      _prediction = pPrediction;
      SetupData = pSetupData;
      _prediction.RaisePredictionEvent += new EventHandler<PredictionEventArgs>(prediction_PredictionEvent);
      // InitializeComponent has to run before Init, because Init writes texts and items into the
      // designer-created controls.
      InitializeComponent();
      Init();
    }

    private void Init()
    {
      // The panel stays hidden while texts, values and the controller list are filled, and is
      // shown again once they are complete.
      panel3.Visible = false;

      InitText();
      InitValues();
      InitControllers(_prediction.RsControllers);

      panel3.Visible = true;
    }

    private void InitValues()
    {
      // Matches the designer default, where the Continuous radio button is the checked one.
      SetupData.cyclesContinuous = true;
      SetupData.cyclesNumberOfCycles = false;
      SetupData.cyclesWaitingtime = false;

      InitDefaultAmbientTemperature();
    }

    private void InitControllers(RsIrc5ControllerCollection rsIrc5Controllers)
    {
      ControllerManager.ControllerRemoved += ControllerManager_ControllerRemoved;
      ProjectObject.ProjectObjectChanged += ProjectObject_ProjectObjectChanged;

      InitializeListViewControllers(rsIrc5Controllers);

      // If no robot task on a supported controller was found, a placeholder item without a Tag is
      // shown and the mode and temperature inputs are disabled. Because the Tag is null, the
      // selection handler does not take a system from it.
      if (listViewControllers.Items.Count == 0)
      {
        ListViewItem item = new ListViewItem(GearboxResource.NoSupportedController);
        listViewControllers.Items.Add(item);

        checkBoxDefaultTemperature.Enabled = false;
        radioButtonContinuous.Enabled = false;
        radioButtonDefineCycles.Enabled = false;
        radioButtonWaitingTime.Enabled = false;
        trackBarTemperature.Enabled = false;
      }
      // Selecting the first item raises SelectedIndexChanged, which copies that item's controller
      // and mechanism into SetupData.
      listViewControllers.Items[0].Selected = true;
    }

    /// <summary>
    /// Rebuilds the list from scratch. Each robot task on a controller accepted by
    /// IsCompactGearboxController becomes one item with the text "Controller: Task
    /// &lt;Mechanism&gt;" and a CtrlValue Tag. ControllerManager_ControllerRemoved builds this same
    /// text to find the item again, so the two formats must stay the same. compactGearboxController
    /// is only ever set to true here.
    /// </summary>
    private void InitializeListViewControllers(RsIrc5ControllerCollection rsIrc5Controllers)
    {
      listViewControllers.Items.Clear();

      foreach (RsIrc5Controller rsRobotController in rsIrc5Controllers)
      {
        // Display all compact GB controllers
        if (_prediction.IsCompactGearboxController(rsRobotController.SystemId, SetupData.mech))
        {
          foreach (RsTask task in rsRobotController.Tasks)
          {
            RsMechanicalUnit[] mechanicalUnit = rsRobotController.FindMechanicalUnitsByMechanism(task.Mechanism);

            // Only display robots
            if (mechanicalUnit[0].MechanicalUnitType == MechanicalUnitType.Robot)
            {
              ListViewItem item = new ListViewItem(rsRobotController.Name + ": " + task.DisplayName
                + " <" + mechanicalUnit[0].Mechanism.Name + ">");
              item.Tag = new CtrlValue(rsRobotController, mechanicalUnit[0]);
              listViewControllers.Items.Add(item);

              SetupData.compactGearboxController = true;
            }
          }
        }
      }
    }

    /// The robot controller and/or its components changed names
    private void ProjectObject_ProjectObjectChanged(object sender, ProjectObjectChangedEventArgs e)
    {
      // The cast yields null for changed objects that are not controllers, so those are ignored.
      RsIrc5Controller rsIrc5Controller = e.ChangedObject as RsIrc5Controller;
      /* Check whether a controller or mechanical unit is added. A controller name change does not result in a
       *  ProjectObjectChanged event when there are no mechanical units present. Therefore, controllers are also 
       *  removed when the last mechanical unit is removed and the display is obsolete. The list is updated as 
       *  soon as a new mechanical unit is added. */
      // ProjectObjectChange.Create also occurs, for instance, when:
      // - mechanical units are loaded from a library
      // - a robot controller is imported into the station
      if (rsIrc5Controller != null
        && e.ChangeType == ProjectObjectChangeType.Create
        && rsIrc5Controller.MechanicalUnits.Count > 0)
      {
        InitializeListViewControllers(_prediction.RsControllers);
      }
    }

    #region User interface events
    /// A controller is removed from the station
    private  delegate void RemovedControllerDelegate(string systemText, RsIrc5Controller ctrl);



    /// <summary>
    /// Rebuilds the display text of every robot task on the removed controller and removes the
    /// matching items. BeginInvoke is used when the event arrives off the UI thread, so the list is
    /// changed on the thread that owns it. The removal then runs asynchronously.
    /// </summary>
    private void ControllerManager_ControllerRemoved(object sender, ControllerReferenceChangedEventArgs e)
    {
      RsIrc5Controller rsRobotController = VcUtils.GetControllerFromSystemId(e.Controller.SystemIdString);

      if (rsRobotController != null)
      {
        if (rsRobotController.Tasks.Count > 0)
        {
          foreach (RsTask task in rsRobotController.Tasks)
          {
            Mechanism mechanism = task.Mechanism;
            RsMechanicalUnit[] mechanicalUnit = rsRobotController.FindMechanicalUnitsByMechanism(mechanism);

            // Only display robots
            if (mechanicalUnit[0].MechanicalUnitType == MechanicalUnitType.Robot)
            {
              string systemText = rsRobotController.Name + ": " + task.DisplayName
                + " <" + mechanicalUnit[0].Mechanism.Name + ">";
              if (this.InvokeRequired)
              {
                // A null controller tells ConnectionChanged to remove by text alone.
                this.BeginInvoke(new RemovedControllerDelegate(ConnectionChanged), systemText, null);
              }
              else
              {
                ConnectionChanged(systemText, null);
              }
            }
          }
        }
        else // No mechanical units were present and therefore not displayed in the list.
        {
          // Nothing displayed in the list view control in this situation. 
          // Remove all tasks with the controller name from the list.
          // Assumption that the controller names are unique.
          foreach (RsTask task in ControllerHelper.GetTasksFromStation(Station.ActiveStation))
          {
            // This text uses task.ToString() for every task in the active station. Passing the
            // controller makes ConnectionChanged remove only items whose Tag refers to this
            // controller.
            string systemText = rsRobotController.Name + ": " + task.ToString();
            if (this.InvokeRequired)
            {
              this.BeginInvoke(new RemovedControllerDelegate(ConnectionChanged), systemText, rsRobotController);
            }
            else
            {
              ConnectionChanged(systemText, rsRobotController);
            }
          }
        }
      }
    }

    /// <summary>
    /// With a null controller, it removes the first item whose text begins with systemText, if
    /// there is one. With a controller, it walks the matches in list order and removes the first
    /// one whose CtrlValue belongs to that controller.
    /// </summary>
    private void ConnectionChanged(string systemText, RsIrc5Controller ctrl)
    {
      //remove deleted controllers
      if (ctrl == null)
      {
        ListViewItem lvi = listViewControllers.FindItemWithText(systemText);
        // The list item may not exist in certain circumstances.
        // Situations in which this method is called:
        // When a mechanism is removed from a mechanical unit that belongs to a mechanical unit group 
        //  that contains other implemented mechanical units. The named list items do not exist in this situation.
        // When the controller has no mechanical units present and the last mechanical unit of another controller 
        // is removed. (That other controller did not have any mechanical units present.)
        if (lvi != null)
        {
          lvi.Remove();
        }
      }
      else
      {
        //controller renamed
        int index = 0;
        while (listViewControllers.Items.Count > index)
        {
          // Searches from index onward. For example, if item 0 matches the text but belongs to
          // another controller, index becomes 1 and the next search finds a later match, such as
          // item 2.
          ListViewItem lvi = listViewControllers.FindItemWithText(systemText, false, index);
          if (lvi == null)
          {
            break;
          }
          if (((CtrlValue)lvi.Tag).Ctrl == ctrl)
          {
            // The loop ends after the first removal, so at most one item is removed per call.
            index = lvi.Index;
            lvi.Remove();
            break;
          }
          index = lvi.Index + 1;
        }
      }
    }
    #endregion

    #region init Text
    /// <summary>
    /// Replaces the designer's fixed texts with resource strings. The column indices follow the
    /// order in which the designer added the columns.
    /// </summary>
    private void InitText()
    {
      groupBoxCycles.Text = GearboxResource.Cycles;
      radioButtonContinuous.Text = GearboxResource.CyclesContinuous;
      radioButtonDefineCycles.Text = GearboxResource.CyclesNumberPerHour;
      radioButtonWaitingTime.Text = GearboxResource.CyclesWaitingTime;

      groupBoxAmbient.Text = GearboxResource.AmbientTemperature;

      listViewRecordings.Columns[0].Text = GearboxResource.Recordings;
      listViewRecordings.Columns[1].Text = GearboxResource.Duration;

      groupBoxResult.Text = GearboxResource.Result;
      listViewResult.Columns[0].Text = GearboxResource.Joint;
      listViewResult.Columns[1].Text = GearboxResource.WithoutFan;
      listViewResult.Columns[2].Text = GearboxResource.WithFan;
      listViewResult.Columns[3].Text = GearboxResource.Action;

      buttonCalculate.Text = GearboxResource.Calculate;
    }
    #endregion

    #region Ambient temperature
    /// <summary>
    /// Shows SetupData.ambientTemperature only when it lies in (34, 50]; any other value leaves the
    /// text box and slider as they are. Slider positions: exactly 35 gives 1, above 35 and below 41
    /// gives 2, above 40 and below 46 gives 3, and everything else gives 4. For example, 42.5 gives
    /// 3, while 34.5 falls through to 4.
    /// </summary>
    private void InitDefaultAmbientTemperature()
    {
      Cursor.Current = Cursors.WaitCursor;
      if (SetupData.ambientTemperature <= 50.0 && SetupData.ambientTemperature > 34.0)
      {
        textBoxTemperature.Text = SetupData.ambientTemperature.ToString() + "°C";

        if (SetupData.ambientTemperature == 35.0)
        {
          trackBarTemperature.Value = 1;
        }
        else if (SetupData.ambientTemperature > 35.0 && SetupData.ambientTemperature < 41.0)
        {
          trackBarTemperature.Value = 2;
        }
        else if (SetupData.ambientTemperature > 40.0 && SetupData.ambientTemperature < 46.0)
        {
          trackBarTemperature.Value = 3;
        }
        else
        {
          trackBarTemperature.Value = 4;
        }
      }
      Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Turns the four slider positions into 35, 40, 45 or 50 °C and stores the value. Unchecking
    /// the default box stops a later controller selection from overwriting the chosen value.
    /// </summary>
    private void trackBarTemperature_Scroll(object sender, EventArgs e)
    {
      int val = 50;
      switch (trackBarTemperature.Value)
      {
        case 1:
          val = 35;
          break;
        case 2:
          val = 40;
          break;
        case 3:
          val = 45;
          break;
        default:
          val = 50;
          break;
      }
      textBoxTemperature.Text = val + "°C";
      SetupData.ambientTemperature = val;
      checkBoxDefaultTemperature.Checked = false;
    }
    #endregion

    #region Recordings
    /// <summary>
    /// Lists the sessions already stored in the sink named Constants.SinkName and then listens for
    /// new sessions. If that sink does not exist yet, it waits for sinks to be added instead.
    /// </summary>
    private void SetupCtrl_Load(object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;

      DataRecorder = Simulator.DataRecorder;
      DataRecorderDbSink = DataRecorder.Sinks[Constants.SinkName] as DataRecorderDBSink;

      if (DataRecorderDbSink != null)
      {
        foreach (DataRecorderDBSink.Session session in DataRecorderDbSink.DBStuff.GetSessions())
        {
          // Sessions shorter than 0.2 s are not listed. A session with no duration fails this
          // comparison and is skipped as well.
          if (session.Duration >= 0.2)
          {
            AddItemToListViewRecordings(session);
          }
        }
        DataRecorderDbSink.SessionEnded += DBSink_SessionEnded;
      }
      else
      {
        DataRecorder.Sinks.DataRecorderSinkAdded += Sinks_DataRecorderSinkAdded;
      }

      Cursor.Current = Cursors.Default;
    }

    private void Sinks_DataRecorderSinkAdded(object sender, DataRecorderSinkAddedEventArgs e)
    {
      DataRecorderDbSink = DataRecorder.Sinks[Constants.SinkName] as DataRecorderDBSink;

      if (DataRecorderDbSink != null)
      {
        // Unsubscribes once the sink is found, so later sink additions do not attach SessionEnded
        // a second time.
        DataRecorder.Sinks.DataRecorderSinkAdded -= Sinks_DataRecorderSinkAdded;
        DataRecorderDbSink.SessionEnded += DBSink_SessionEnded;
      }
    }

    private void DBSink_SessionEnded(object sender, DataRecorderDBSink.SessionEndedEventArgs e)
    {
      DataRecorderDBSink.Session session = DataRecorderDbSink.DBStuff.GetSession(e.SessionId);

      // A null Duration passes this test, but AddItemToListViewRecordings then skips it.
      if (session != null && !(session.Duration < 0.2))
      {
        AddItemToListViewRecordings(session);
        SetupData.recording = false;
      }
    }

    private void AddItemToListViewRecordings(DataRecorderDBSink.Session session)
    {
      if (session.Duration.HasValue)
      {
        // Converts seconds to TimeSpan ticks (10,000,000 per second); for example, 65.5 s gives
        // 655,000,000 ticks.
        string time = new TimeSpan((long)Math.Round(session.Duration.Value * 1e+7, 3)).ToString(_durationFormat);
        // The session id is a third sub-item with no column, so it is not displayed. The Tag keeps
        // the session for the selection handler.
        ListViewItem listViewItem = new ListViewItem(new[] { session.Name, time, session.SessionId.ToString() });
        listViewItem.Tag = session;
        // The first recording added to an empty list is the one that starts out selected.
        if (listViewRecordings.Items.Count == 0)
        {
          listViewItem.Selected = true;
        }
        listViewRecordings.Items.Add(listViewItem);
      }
    }

    #endregion

    #region User Interface events

    /// Cycles
    private void radioButtonDefineCycles_CheckedChanged(object sender, EventArgs e)
    {
      // Enabled is toggled rather than set from Checked, which relies on each CheckedChanged
      // flipping the radio state exactly once. The change raises EnabledChanged, which revalidates
      // the text box.
      textBoxCycles.Enabled = !textBoxCycles.Enabled;
      if (radioButtonDefineCycles.Checked)
      {
        SetupData.cyclesNumberOfCycles = true;
      }
      else
      {
        SetupData.cyclesNumberOfCycles = false;
        // The disable above has already revalidated the box, so this clears any error icon that
        // validation set.
        errorProvider1.SetError(textBoxCycles, "");
      }
    }

    private void radioButtonContinuous_CheckedChanged(object sender, EventArgs e)
    {
      if (radioButtonContinuous.Checked)
      {
        SetupData.cyclesContinuous = true;
        // Continuous mode uses neither text box, so any input error left over from the other modes
        // is cleared.
        SetupData.inputError = false;
      }
      else
      {
        SetupData.cyclesContinuous = false;
      }
      setButtonCalculateState();
    }

    private void radioButtonWaitingTime_CheckedChanged(object sender, EventArgs e)
    {
      textBoxWaitingTime.Enabled = !textBoxWaitingTime.Enabled;
      if (radioButtonWaitingTime.Checked)
      {
        SetupData.cyclesWaitingtime = true;
      }
      else
      {
        SetupData.cyclesWaitingtime = false;
        // Clears the error icon that the EnabledChanged revalidation may have set while the box
        // was being disabled.
        errorProvider1.SetError(textBoxWaitingTime, "");
      }
    }

    /// <summary>
    /// Accepts only an integer of 1 or more. NumberStyles.None allows digits only, so "12" passes
    /// while "-3", " 5" and "1,000" fail. The parsed value goes straight into
    /// SetupData.numberOfCycles even when it is then rejected; for example, "0" stores 0 and flags
    /// an error.
    /// </summary>
    private void textBoxCycles_TextChanged(object sender, EventArgs e)
    {
      bool res = false;
      if (textBoxCycles.TextLength < 1) // Check if anything has been entered
      {
        res = false;
      }
      else
      {
        res = int.TryParse(textBoxCycles.Text, NumberStyles.None, CultureInfo.InvariantCulture, out SetupData.numberOfCycles);
        if (res)
        {
          if (SetupData.numberOfCycles < 1)
          {
            res = false;
          }
        }
      }

      SetError(res, textBoxCycles, GearboxResource.ErrorNotValid0);
    }

    private void textBoxWaitingTime_TextChanged(object sender, EventArgs e)
    {
      bool res = false;
      if (textBoxWaitingTime.TextLength < 1) // Check if anything has been entered
      {
        res = false;
      }
      else
      {
        // The invariant culture with AllowDecimalPoint accepts "2.5" but not "2,5" or a sign. The
        // valid range is above 0 up to and including 3600, so "3600" passes and "3600.5" fails.
        res = double.TryParse(textBoxWaitingTime.Text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out SetupData.waitingtimeSeconds);
        if (res)
        {
          if (SetupData.waitingtimeSeconds <= 0 || SetupData.waitingtimeSeconds > 3600)
          {
            res = false;
          }
        }
      }

      SetError(res, textBoxWaitingTime, GearboxResource.ErrorNotValid0To3600);
    }

    #endregion

    #region Show prediction result
    /// <summary>
    /// JointEnergy holds two blocks of Constants.Joints entries: entry i is without the fan and
    /// entry i + Joints is with the fan. Each row shows the joint number, the two percentages, and
    /// an action that uses both values when the fan entry is available. If neither entry is
    /// available, the row gets no action cell.
    /// </summary>
    private void prediction_PredictionEvent(object sender, PredictionEventArgs e)
    {
      if (e.Result)
      {
        listViewResult.Items.Clear();

        for (int i = 0; i < Constants.Joints; i++)
        {
          ListViewItem newItem = new ListViewItem((i + 1).ToString());
          if (e.JointEnergy[i].fanPossible)
          {
            newItem.SubItems.Add(Math.Round(e.JointEnergy[i].percentageOfPowerLimit, 0)
              .ToString() + "%");
          }
          else
          {
            newItem.SubItems.Add("");
          }

          if (e.JointEnergy[i + Constants.Joints].fanPossible)
          {
            newItem.SubItems.Add(Math.Round(e.JointEnergy[i + Constants.Joints].percentageOfPowerLimit)
              .ToString() + "%");
          }
          else
          {
            newItem.SubItems.Add(GearboxResource.NotAvailable);
          }

          if (e.JointEnergy[i + Constants.Joints].fanPossible)
          {
            newItem.SubItems.Add(GetRecommendation(e.JointEnergy[i].percentageOfPowerLimit, e.JointEnergy[i + Constants.Joints].percentageOfPowerLimit));
          }
          else if (e.JointEnergy[i].fanPossible)
          {
            newItem.SubItems.Add(GetRecommendation(e.JointEnergy[i].percentageOfPowerLimit));
          }

          listViewResult.Items.Add(newItem);
          // Sub-item back colours only show when the item style is not applied to its sub-items.
          // Items[i] is the row just added, because the list was cleared before the loop.
          listViewResult.Items[i].UseItemStyleForSubItems = false;
          if (e.JointEnergy[i].fanPossible)
          {
            listViewResult.Items[i].SubItems[1].BackColor = GetResultColor(e.JointEnergy[i].percentageOfPowerLimit);
          }
          else
          {
            listViewResult.Items[i].SubItems[1].BackColor = GetResultColor(-1);
          }

          if (e.JointEnergy[i + Constants.Joints].fanPossible)
          {
            listViewResult.Items[i].SubItems[2].BackColor = GetResultColor(e.JointEnergy[i + Constants.Joints].percentageOfPowerLimit);
          }
        }
      }
      else
      {
        // On any other failure the previous results and error icons are left unchanged.
        if (e.CycleError)
        {
          errorProvider1.SetError(textBoxCycles, GearboxResource.ErrorCyclesExceed);
          listViewResult.Items.Clear();
        }
        else if (e.WaitingError)
        {
          errorProvider1.SetError(textBoxWaitingTime, GearboxResource.ErrorTimeExceed);
          listViewResult.Items.Clear();
        }
      }
    }

    private string GetRecommendation(double pPercentage)
    {
      return GetRecommendation(pPercentage, -1, false);
    }

    private string GetRecommendation(double pPercentage, double pPercentageFan)
    {
      return GetRecommendation(pPercentage, pPercentageFan, true);
    }

    /// <summary>
    /// Worked cases with the fan: 90 and 70 give Reprogram; 90 and 85 give InstallReprogram; 120
    /// and 70 give Install; 120 and 95 give InstallReprogram; 120 and 110 give
    /// InstallReprogramBoth. Without the fan, any value of 80 or more gives Reprogram.
    /// </summary>
    private string GetRecommendation(double pPercentage, double pPercentageFan, bool fan)
    {
      if (fan)
      {
        if (pPercentage < WarningLevel1)
        {
          return string.Empty;
        }
        else if (pPercentage < WarningLevel2)
        {
          if (pPercentageFan < WarningLevel1)
          {
            return GearboxResource.ActionReprogram;
          }
          return GearboxResource.ActionInstallReprogram;
        }
        else
        {
          if (pPercentageFan < WarningLevel1)
          {
            return GearboxResource.ActionInstall;
          }
          else if (pPercentageFan < WarningLevel2)
          {
            return GearboxResource.ActionInstallReprogram;
          }
          return GearboxResource.ActionInstallReprogramBoth;
        }
      }
      else
      {
        if (pPercentage < WarningLevel1)
        {
          return string.Empty;
        }
        return GearboxResource.ActionReprogram;
      }
    }

    /// <summary>
    /// A negative value means no result and is shown grey. For example, 79.9 is green, 80 is orange
    /// and 100 is red.
    /// </summary>
    private Color GetResultColor(double pPercentage)
    {
      if (pPercentage < 0)
      {
        return Color.Gray;
      }
      else if (pPercentage < WarningLevel1)
      {
        return Color.Green;
      }
      else if (pPercentage < WarningLevel2)
      {
        return Color.Orange;
      }
      else
      {
        return Color.Red;
      }
    }
    #endregion

    #region Recordings

    private void listViewRecordings_SelectedIndexChanged(object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;

      if (listViewRecordings.SelectedItems.Count > 0)
      {

        if (listViewRecordings.SelectedItems[0].Tag != null)
        {
          // The session is read again from the database by the id of the stored Tag, rather than
          // using the object kept in the Tag.
          SetupData.selectedSession = DataRecorderDbSink.DBStuff.GetSession(((DataRecorderDBSink.Session)listViewRecordings.SelectedItems[0].Tag).SessionId);
        }
      }
      else
      {
        SetupData.selectedSession = null;
      }

      setButtonCalculateState();
      Cursor.Current = Cursors.Default;
    }

    #endregion

    #region Prediction

    /// <summary>
    /// Shared by both text-box validators. inputError is one flag for both boxes, so the box
    /// validated last decides whether Calculate can be enabled.
    /// </summary>
    private void SetError(bool res, TextBox textBox, string message)
    {
      if (res)
      {
        SetupData.inputError = false;
        errorProvider1.SetError(textBox, "");
      }
      else
      {
        SetupData.inputError = true;
        errorProvider1.SetError(textBox, message);
      }

      setButtonCalculateState();
    }

    private void textBoxCycles_EnabledChanged(object sender, EventArgs e)
    {
      // Revalidates when the box is enabled or disabled, so switching mode rechecks text that was
      // typed earlier.
      textBoxCycles_TextChanged(sender, e);
    }

    private void textBoxWaitingTime_EnabledChanged(object sender, EventArgs e)
    {
      textBoxWaitingTime_TextChanged(sender, e);
    }

    private void listViewControllers_SelectedIndexChanged(object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;

      if (listViewControllers.SelectedItems.Count > 0)
      {

        if (listViewControllers.SelectedItems[0].Tag != null)
        {
          CtrlValue ctrlValue = (CtrlValue)listViewControllers.SelectedItems[0].Tag;
          RsIrc5Controller rsRobotController = ctrlValue.Ctrl;

          SetupData.systemId = rsRobotController.SystemId;
          SetupData.mech = ctrlValue.Mech;

          // When the default box is checked, each selection loads that controller's ambient
          // temperature and moves the slider to match.
          if (checkBoxDefaultTemperature.Checked)
          {
            SetupData.ambientTemperature = _prediction.GetAmbientTemperature(SetupData.systemId, SetupData.mech);
            InitDefaultAmbientTemperature();
          }
        }
      }
      else
      {
        // Only the system is cleared; SetupData.mech keeps the last selected mechanism.
        SetupData.systemId = null;
      }

      setButtonCalculateState();
      Cursor.Current = Cursors.Default;
    }

    private void checkBoxDefaultTemperature_CheckedChanged(object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;

      // Checking the box again replaces the slider's value with the selected controller's
      // temperature. Unchecking it keeps the current value.
      if (checkBoxDefaultTemperature.Checked)
      {
        SetupData.ambientTemperature = _prediction.GetAmbientTemperature(SetupData.systemId, SetupData.mech);
        InitDefaultAmbientTemperature();
      }

      Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Double-clicking is a shortcut that runs the calculation when the other list has a selection
    /// and there is no input error.
    /// </summary>
    private void listViewRecordings_DoubleClick(object sender, EventArgs e)
    {
      if (listViewControllers.SelectedItems.Count > 0 && !SetupData.inputError)
      {
        _prediction.Calculate(SetupData);
      }
    }

    private void listViewControllers_DoubleClick(object sender, EventArgs e)
    {
      if (listViewRecordings.SelectedItems.Count > 0 && !SetupData.inputError)
      {
        _prediction.Calculate(SetupData);
      }
    }

    private void buttonCalculate_Click(object sender, EventArgs e)
    {
      // The button is only enabled by setButtonCalculateState, so a click happens only when a
      // session and a system are set and there is no input error.
      _prediction.Calculate(SetupData);
    }

    private void setButtonCalculateState()
    {
      if (SetupData.selectedSession != null && SetupData.systemId != null && !SetupData.inputError)
      {
        buttonCalculate.Enabled = true;
      }
      else
      {
        buttonCalculate.Enabled = false;
      }
    }
    #endregion
  }
}
