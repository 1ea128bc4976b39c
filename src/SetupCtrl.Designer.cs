namespace GearboxHeatPrediction
{
  partial class SetupCtrl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.groupBoxAmbient = new System.Windows.Forms.GroupBox();
      this.checkBoxDefaultTemperature = new System.Windows.Forms.CheckBox();
      this.textBoxTemperature = new System.Windows.Forms.TextBox();
      this.trackBarTemperature = new System.Windows.Forms.TrackBar();
      this.groupBoxCycles = new System.Windows.Forms.GroupBox();
      this.textBoxWaitingTime = new System.Windows.Forms.TextBox();
      this.radioButtonWaitingTime = new System.Windows.Forms.RadioButton();
      this.textBoxCycles = new System.Windows.Forms.TextBox();
      this.radioButtonDefineCycles = new System.Windows.Forms.RadioButton();
      this.radioButtonContinuous = new System.Windows.Forms.RadioButton();
      this.groupBoxResult = new System.Windows.Forms.GroupBox();
      this.listViewResult = new System.Windows.Forms.ListView();
      this.columnHeaderJoint = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderStatus = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderStatusWithFan = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderAction = new System.Windows.Forms.ColumnHeader();
      this.panel3 = new System.Windows.Forms.Panel();
      this.listViewRecordings = new System.Windows.Forms.ListView();
      this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderDuration = new System.Windows.Forms.ColumnHeader();
      this.listViewControllers = new System.Windows.Forms.ListView();
      this.columnHeaderSystemName = new System.Windows.Forms.ColumnHeader();
      this.buttonCalculate = new System.Windows.Forms.Button();
      this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
      this.groupBoxAmbient.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.trackBarTemperature)).BeginInit();
      this.groupBoxCycles.SuspendLayout();
      this.groupBoxResult.SuspendLayout();
      this.panel3.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
      this.SuspendLayout();
      // 
      // groupBoxAmbient
      // 
      this.groupBoxAmbient.Controls.Add(this.checkBoxDefaultTemperature);
      this.groupBoxAmbient.Controls.Add(this.textBoxTemperature);
      this.groupBoxAmbient.Controls.Add(this.trackBarTemperature);
      this.groupBoxAmbient.Location = new System.Drawing.Point(3, 217);
      this.groupBoxAmbient.Name = "groupBoxAmbient";
      this.groupBoxAmbient.Size = new System.Drawing.Size(418, 88);
      this.groupBoxAmbient.TabIndex = 3;
      this.groupBoxAmbient.TabStop = false;
      this.groupBoxAmbient.Text = "Ambient temperature";
      // 
      // checkBoxDefaultTemperature
      // 
      this.checkBoxDefaultTemperature.AutoSize = true;
      this.checkBoxDefaultTemperature.Checked = true;
      this.checkBoxDefaultTemperature.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxDefaultTemperature.Location = new System.Drawing.Point(8, 63);
      this.checkBoxDefaultTemperature.Name = "checkBoxDefaultTemperature";
      this.checkBoxDefaultTemperature.Size = new System.Drawing.Size(184, 17);
      this.checkBoxDefaultTemperature.TabIndex = 7;
      this.checkBoxDefaultTemperature.Text = "Use temperature from controller(s)";
      this.checkBoxDefaultTemperature.UseVisualStyleBackColor = true;
      this.checkBoxDefaultTemperature.CheckedChanged += new System.EventHandler(this.checkBoxDefaultTemperature_CheckedChanged);
      // 
      // textBoxTemperature
      // 
      this.textBoxTemperature.Enabled = false;
      this.textBoxTemperature.Location = new System.Drawing.Point(158, 19);
      this.textBoxTemperature.Name = "textBoxTemperature";
      this.textBoxTemperature.Size = new System.Drawing.Size(34, 20);
      this.textBoxTemperature.TabIndex = 5;
      this.textBoxTemperature.Text = "50°C";
      // 
      // trackBarTemperature
      // 
      this.trackBarTemperature.LargeChange = 1;
      this.trackBarTemperature.Location = new System.Drawing.Point(6, 17);
      this.trackBarTemperature.Maximum = 4;
      this.trackBarTemperature.Minimum = 1;
      this.trackBarTemperature.Name = "trackBarTemperature";
      this.trackBarTemperature.Size = new System.Drawing.Size(146, 45);
      this.trackBarTemperature.TabIndex = 6;
      this.trackBarTemperature.Value = 4;
      this.trackBarTemperature.Scroll += new System.EventHandler(this.trackBarTemperature_Scroll);
      // 
      // groupBoxCycles
      // 
      this.groupBoxCycles.Controls.Add(this.textBoxWaitingTime);
      this.groupBoxCycles.Controls.Add(this.radioButtonWaitingTime);
      this.groupBoxCycles.Controls.Add(this.textBoxCycles);
      this.groupBoxCycles.Controls.Add(this.radioButtonDefineCycles);
      this.groupBoxCycles.Controls.Add(this.radioButtonContinuous);
      this.groupBoxCycles.Location = new System.Drawing.Point(3, 116);
      this.groupBoxCycles.Name = "groupBoxCycles";
      this.groupBoxCycles.Size = new System.Drawing.Size(418, 95);
      this.groupBoxCycles.TabIndex = 2;
      this.groupBoxCycles.TabStop = false;
      this.groupBoxCycles.Text = "Cycles";
      // 
      // textBoxWaitingTime
      // 
      this.textBoxWaitingTime.Enabled = false;
      this.textBoxWaitingTime.Location = new System.Drawing.Point(204, 66);
      this.textBoxWaitingTime.Name = "textBoxWaitingTime";
      this.textBoxWaitingTime.Size = new System.Drawing.Size(39, 20);
      this.textBoxWaitingTime.TabIndex = 4;
      this.textBoxWaitingTime.EnabledChanged += new System.EventHandler(this.textBoxWaitingTime_EnabledChanged);
      this.textBoxWaitingTime.TextChanged += new System.EventHandler(this.textBoxWaitingTime_TextChanged);
      // 
      // radioButtonWaitingTime
      // 
      this.radioButtonWaitingTime.AutoSize = true;
      this.radioButtonWaitingTime.Location = new System.Drawing.Point(6, 66);
      this.radioButtonWaitingTime.Name = "radioButtonWaitingTime";
      this.radioButtonWaitingTime.Size = new System.Drawing.Size(186, 17);
      this.radioButtonWaitingTime.TabIndex = 3;
      this.radioButtonWaitingTime.Text = "Waiting time between cycles (sec)";
      this.radioButtonWaitingTime.UseVisualStyleBackColor = true;
      this.radioButtonWaitingTime.CheckedChanged += new System.EventHandler(this.radioButtonWaitingTime_CheckedChanged);
      // 
      // textBoxCycles
      // 
      this.textBoxCycles.Enabled = false;
      this.textBoxCycles.Location = new System.Drawing.Point(165, 42);
      this.textBoxCycles.Name = "textBoxCycles";
      this.textBoxCycles.Size = new System.Drawing.Size(34, 20);
      this.textBoxCycles.TabIndex = 2;
      this.textBoxCycles.EnabledChanged += new System.EventHandler(this.textBoxCycles_EnabledChanged);
      this.textBoxCycles.TextChanged += new System.EventHandler(this.textBoxCycles_TextChanged);
      // 
      // radioButtonDefineCycles
      // 
      this.radioButtonDefineCycles.AutoSize = true;
      this.radioButtonDefineCycles.Location = new System.Drawing.Point(6, 43);
      this.radioButtonDefineCycles.Name = "radioButtonDefineCycles";
      this.radioButtonDefineCycles.Size = new System.Drawing.Size(149, 17);
      this.radioButtonDefineCycles.TabIndex = 1;
      this.radioButtonDefineCycles.Text = "Number of cycles per hour";
      this.radioButtonDefineCycles.UseVisualStyleBackColor = true;
      this.radioButtonDefineCycles.CheckedChanged += new System.EventHandler(this.radioButtonDefineCycles_CheckedChanged);
      // 
      // radioButtonContinuous
      // 
      this.radioButtonContinuous.AutoSize = true;
      this.radioButtonContinuous.Checked = true;
      this.radioButtonContinuous.Location = new System.Drawing.Point(6, 19);
      this.radioButtonContinuous.Name = "radioButtonContinuous";
      this.radioButtonContinuous.Size = new System.Drawing.Size(78, 17);
      this.radioButtonContinuous.TabIndex = 0;
      this.radioButtonContinuous.TabStop = true;
      this.radioButtonContinuous.Text = "Continuous";
      this.radioButtonContinuous.UseVisualStyleBackColor = true;
      this.radioButtonContinuous.CheckedChanged += new System.EventHandler(this.radioButtonContinuous_CheckedChanged);
      // 
      // groupBoxResult
      // 
      this.groupBoxResult.Controls.Add(this.listViewResult);
      this.groupBoxResult.Location = new System.Drawing.Point(3, 311);
      this.groupBoxResult.Name = "groupBoxResult";
      this.groupBoxResult.Size = new System.Drawing.Size(724, 155);
      this.groupBoxResult.TabIndex = 1;
      this.groupBoxResult.TabStop = false;
      this.groupBoxResult.Text = "Result";
      // 
      // listViewResult
      // 
      this.listViewResult.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderJoint,
            this.columnHeaderStatus,
            this.columnHeaderStatusWithFan,
            this.columnHeaderAction});
      this.listViewResult.FullRowSelect = true;
      this.listViewResult.GridLines = true;
      this.listViewResult.Location = new System.Drawing.Point(6, 17);
      this.listViewResult.Name = "listViewResult";
      this.listViewResult.Size = new System.Drawing.Size(711, 131);
      this.listViewResult.TabIndex = 0;
      this.listViewResult.UseCompatibleStateImageBehavior = false;
      this.listViewResult.View = System.Windows.Forms.View.Details;
      // 
      // columnHeaderJoint
      // 
      this.columnHeaderJoint.Text = "Joint";
      this.columnHeaderJoint.Width = 50;
      // 
      // columnHeaderStatus
      // 
      this.columnHeaderStatus.Text = "Without fan";
      this.columnHeaderStatus.Width = 100;
      // 
      // columnHeaderStatusWithFan
      // 
      this.columnHeaderStatusWithFan.Text = "With fan";
      this.columnHeaderStatusWithFan.Width = 100;
      // 
      // columnHeaderAction
      // 
      this.columnHeaderAction.Text = "Action";
      this.columnHeaderAction.Width = 440;
      // 
      // panel3
      // 
      this.panel3.Controls.Add(this.listViewRecordings);
      this.panel3.Controls.Add(this.listViewControllers);
      this.panel3.Controls.Add(this.buttonCalculate);
      this.panel3.Controls.Add(this.groupBoxResult);
      this.panel3.Controls.Add(this.groupBoxAmbient);
      this.panel3.Controls.Add(this.groupBoxCycles);
      this.panel3.Location = new System.Drawing.Point(0, 0);
      this.panel3.Name = "panel3";
      this.panel3.Size = new System.Drawing.Size(894, 495);
      this.panel3.TabIndex = 2;
      // 
      // listViewRecordings
      // 
      this.listViewRecordings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderDuration});
      this.listViewRecordings.FullRowSelect = true;
      this.listViewRecordings.GridLines = true;
      this.listViewRecordings.HideSelection = false;
      this.listViewRecordings.Location = new System.Drawing.Point(427, 4);
      this.listViewRecordings.MultiSelect = false;
      this.listViewRecordings.Name = "listViewRecordings";
      this.listViewRecordings.Size = new System.Drawing.Size(300, 301);
      this.listViewRecordings.TabIndex = 0;
      this.listViewRecordings.UseCompatibleStateImageBehavior = false;
      this.listViewRecordings.View = System.Windows.Forms.View.Details;
      this.listViewRecordings.SelectedIndexChanged += new System.EventHandler(this.listViewRecordings_SelectedIndexChanged);
      this.listViewRecordings.DoubleClick += new System.EventHandler(this.listViewRecordings_DoubleClick);
      // 
      // columnHeaderName
      // 
      this.columnHeaderName.Text = "Recordings";
      this.columnHeaderName.Width = 182;
      // 
      // columnHeaderDuration
      // 
      this.columnHeaderDuration.Text = "Duration";
      this.columnHeaderDuration.Width = 107;
      // 
      // listViewControllers
      // 
      this.listViewControllers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderSystemName});
      this.listViewControllers.FullRowSelect = true;
      this.listViewControllers.GridLines = true;
      this.listViewControllers.HideSelection = false;
      this.listViewControllers.Location = new System.Drawing.Point(3, 4);
      this.listViewControllers.MultiSelect = false;
      this.listViewControllers.Name = "listViewControllers";
      this.listViewControllers.Size = new System.Drawing.Size(418, 107);
      this.listViewControllers.TabIndex = 0;
      this.listViewControllers.UseCompatibleStateImageBehavior = false;
      this.listViewControllers.View = System.Windows.Forms.View.Details;
      this.listViewControllers.SelectedIndexChanged += new System.EventHandler(this.listViewControllers_SelectedIndexChanged);
      this.listViewControllers.DoubleClick += new System.EventHandler(this.listViewControllers_DoubleClick);
      // 
      // columnHeaderSystemName
      // 
      this.columnHeaderSystemName.Text = "System";
      this.columnHeaderSystemName.Width = 404;
      // 
      // buttonCalculate
      // 
      this.buttonCalculate.Enabled = false;
      this.buttonCalculate.Location = new System.Drawing.Point(733, 4);
      this.buttonCalculate.Name = "buttonCalculate";
      this.buttonCalculate.Size = new System.Drawing.Size(75, 23);
      this.buttonCalculate.TabIndex = 4;
      this.buttonCalculate.Text = "Calculate";
      this.buttonCalculate.UseVisualStyleBackColor = true;
      this.buttonCalculate.Click += new System.EventHandler(this.buttonCalculate_Click);
      // 
      // errorProvider1
      // 
      this.errorProvider1.ContainerControl = this;
      // 
      // SetupCtrl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.Controls.Add(this.panel3);
      this.Name = "SetupCtrl";
      this.Size = new System.Drawing.Size(1099, 522);
      this.Load += new System.EventHandler(this.SetupCtrl_Load);
      this.groupBoxAmbient.ResumeLayout(false);
      this.groupBoxAmbient.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.trackBarTemperature)).EndInit();
      this.groupBoxCycles.ResumeLayout(false);
      this.groupBoxCycles.PerformLayout();
      this.groupBoxResult.ResumeLayout(false);
      this.panel3.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    internal ABB.Robotics.RobotStudio.DataRecorderBase DataRecorder { get; private set; }

    private global::GearboxHeatPrediction.Prediction _prediction;

    private RobotStudio.UI.DataRecorder.DataRecorderDBSink DataRecorderDbSink { get; set; }

    internal static SetupData SetupData { get; set; }
    private System.Windows.Forms.GroupBox groupBoxAmbient;
    private System.Windows.Forms.GroupBox groupBoxCycles;
    private System.Windows.Forms.TextBox textBoxCycles;
    private System.Windows.Forms.RadioButton radioButtonDefineCycles;
    private System.Windows.Forms.RadioButton radioButtonContinuous;
    private System.Windows.Forms.ListView listViewResult;
    private System.Windows.Forms.ColumnHeader columnHeaderJoint;
    private System.Windows.Forms.ColumnHeader columnHeaderStatus;
    private System.Windows.Forms.ColumnHeader columnHeaderAction;
    private System.Windows.Forms.TextBox textBoxTemperature;
    private System.Windows.Forms.TrackBar trackBarTemperature;
    private System.Windows.Forms.ColumnHeader columnHeaderStatusWithFan;
    private System.Windows.Forms.TextBox textBoxWaitingTime;
    private System.Windows.Forms.RadioButton radioButtonWaitingTime;
    private System.Windows.Forms.Panel panel3;
    private System.Windows.Forms.GroupBox groupBoxResult;
    private System.Windows.Forms.ErrorProvider errorProvider1;
    private System.Windows.Forms.ListView listViewControllers;
    private System.Windows.Forms.ColumnHeader columnHeaderSystemName;
    private System.Windows.Forms.CheckBox checkBoxDefaultTemperature;
    private System.Windows.Forms.Button buttonCalculate;
    private System.Windows.Forms.ListView listViewRecordings;
    private System.Windows.Forms.ColumnHeader columnHeaderName;
    private System.Windows.Forms.ColumnHeader columnHeaderDuration;
  }
}
