namespace PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls
{
	partial class RecordingsToScoreSearchAttributesControl
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecordingsToScoreSearchAttributesControl));
			this._ultraExpandableGroupBox = new Infragistics.Win.Misc.UltraExpandableGroupBox();
			this._ultraExpandableGroupBoxPanel = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
			this._labelMaxResults = new System.Windows.Forms.Label();
			this._maxResultsNumericTextBox = new PELMEDEX.Windows.Forms.NumericTextBox();
			this._scorecardPreviewCheckBox = new System.Windows.Forms.CheckBox();
			this._cancelButton = new System.Windows.Forms.Button();
			this._runSearchButton = new System.Windows.Forms.Button();
			this._scoringUserGroupBox = new System.Windows.Forms.GroupBox();
			this._scoringUsersAutoCompleteAttributeControl = new PELMEDEX.Recorder.Cafe.Searches.DisplayNameAutoCompleteAttributeControl();
			this._groupBoxStatus = new System.Windows.Forms.GroupBox();
			this._scoringStatusCheckboxAttributeControl = new PELMEDEX.Recorder.Cafe.Searches.GenericEnumCheckboxAttributeControl();
			this._groupBoxDateTime = new System.Windows.Forms.GroupBox();
			this._comboBoxType = new System.Windows.Forms.ComboBox();
			this._dateTimeAttributeControl = new PELMEDEX.Recorder.Cafe.Searches.DateTimeAttributeControl();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this._ultraExpandableGroupBox)).BeginInit();
			this._ultraExpandableGroupBox.SuspendLayout();
			this._ultraExpandableGroupBoxPanel.SuspendLayout();
			this._scoringUserGroupBox.SuspendLayout();
			this._groupBoxStatus.SuspendLayout();
			this._groupBoxDateTime.SuspendLayout();
			this.SuspendLayout();
			// 
			// _ultraExpandableGroupBox
			// 
			resources.ApplyResources(this._ultraExpandableGroupBox, "_ultraExpandableGroupBox");
			this._ultraExpandableGroupBox.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.RectangularSolid;
			this._ultraExpandableGroupBox.CaptionAlignment = Infragistics.Win.Misc.GroupBoxCaptionAlignment.Center;
			this._ultraExpandableGroupBox.Controls.Add(this._ultraExpandableGroupBoxPanel);
			this._ultraExpandableGroupBox.ExpandedSize = new System.Drawing.Size(720, 329);
			this._ultraExpandableGroupBox.ExpansionIndicator = Infragistics.Win.Misc.GroupBoxExpansionIndicator.None;
			this._ultraExpandableGroupBox.Name = "_ultraExpandableGroupBox";
			this._ultraExpandableGroupBox.ExpandedStateChanged += new System.EventHandler(this._ultraExpandableGroupBox_ExpandedStateChanged);
			// 
			// _ultraExpandableGroupBoxPanel
			// 
			this._ultraExpandableGroupBoxPanel.Controls.Add(this._labelMaxResults);
			this._ultraExpandableGroupBoxPanel.Controls.Add(this._maxResultsNumericTextBox);
			this._ultraExpandableGroupBoxPanel.Controls.Add(this._scorecardPreviewCheckBox);
			this._ultraExpandableGroupBoxPanel.Controls.Add(this._cancelButton);
			this._ultraExpandableGroupBoxPanel.Controls.Add(this._runSearchButton);
			this._ultraExpandableGroupBoxPanel.Controls.Add(this._scoringUserGroupBox);
			this._ultraExpandableGroupBoxPanel.Controls.Add(this._groupBoxStatus);
			this._ultraExpandableGroupBoxPanel.Controls.Add(this._groupBoxDateTime);
			resources.ApplyResources(this._ultraExpandableGroupBoxPanel, "_ultraExpandableGroupBoxPanel");
			this._ultraExpandableGroupBoxPanel.Name = "_ultraExpandableGroupBoxPanel";
			// 
			// _labelMaxResults
			// 
			resources.ApplyResources(this._labelMaxResults, "_labelMaxResults");
			this._labelMaxResults.BackColor = System.Drawing.SystemColors.Control;
			this._labelMaxResults.Name = "_labelMaxResults";
			// 
			// _maxResultsNumericTextBox
			// 
			resources.ApplyResources(this._maxResultsNumericTextBox, "_maxResultsNumericTextBox");
			this._maxResultsNumericTextBox.AutoShowErrorString = true;
			this._maxResultsNumericTextBox.BackColor = System.Drawing.SystemColors.Window;
			this._maxResultsNumericTextBox.ErrorMessageDisplayDuration = 3000;
			this._maxResultsNumericTextBox.ErrorString = "Enter a value between 0 and 2147483647.";
			this._maxResultsNumericTextBox.Mode = PELMEDEX.Windows.Forms.NumericTextBoxMode.Integer;
			this._maxResultsNumericTextBox.Name = "_maxResultsNumericTextBox";
			this._toolTip.SetToolTip(this._maxResultsNumericTextBox, resources.GetString("_maxResultsNumericTextBox.ToolTip"));
			// 
			// _scorecardPreviewCheckBox
			// 
			this._scorecardPreviewCheckBox.AutoEllipsis = true;
			resources.ApplyResources(this._scorecardPreviewCheckBox, "_scorecardPreviewCheckBox");
			this._scorecardPreviewCheckBox.Name = "_scorecardPreviewCheckBox";
			this._toolTip.SetToolTip(this._scorecardPreviewCheckBox, resources.GetString("_scorecardPreviewCheckBox.ToolTip"));
			this._scorecardPreviewCheckBox.UseVisualStyleBackColor = true;
			this._scorecardPreviewCheckBox.CheckedChanged += new System.EventHandler(this._scorecardPreviewCheckBox_CheckedChanged);
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			// 
			// _runSearchButton
			// 
			resources.ApplyResources(this._runSearchButton, "_runSearchButton");
			this._runSearchButton.Name = "_runSearchButton";
			this._runSearchButton.UseVisualStyleBackColor = true;
			this._runSearchButton.Click += new System.EventHandler(this._buttonRunSearch_Click);
			// 
			// _scoringUserGroupBox
			// 
			resources.ApplyResources(this._scoringUserGroupBox, "_scoringUserGroupBox");
			this._scoringUserGroupBox.Controls.Add(this._scoringUsersAutoCompleteAttributeControl);
			this._scoringUserGroupBox.Name = "_scoringUserGroupBox";
			this._scoringUserGroupBox.TabStop = false;
			// 
			// _scoringUsersAutoCompleteAttributeControl
			// 
			this._scoringUsersAutoCompleteAttributeControl.AddDefaultSessionUser = false;
			this._scoringUsersAutoCompleteAttributeControl.AllowMoreAttributes = true;
			resources.ApplyResources(this._scoringUsersAutoCompleteAttributeControl, "_scoringUsersAutoCompleteAttributeControl");
			this._scoringUsersAutoCompleteAttributeControl.AttributeId = PELMEDEX.Recorder.Cafe.Searches.AttributeId.QN_SCORING_USER;
			this._scoringUsersAutoCompleteAttributeControl.Name = "_scoringUsersAutoCompleteAttributeControl";
			// 
			// _groupBoxStatus
			// 
			resources.ApplyResources(this._groupBoxStatus, "_groupBoxStatus");
			this._groupBoxStatus.Controls.Add(this._scoringStatusCheckboxAttributeControl);
			this._groupBoxStatus.Name = "_groupBoxStatus";
			this._groupBoxStatus.TabStop = false;
			// 
			// _scoringStatusCheckboxAttributeControl
			// 
			this._scoringStatusCheckboxAttributeControl.AllowMoreAttributes = true;
			this._scoringStatusCheckboxAttributeControl.AttributeId = PELMEDEX.Recorder.Cafe.Searches.AttributeId.SCORING_STATUS;
			resources.ApplyResources(this._scoringStatusCheckboxAttributeControl, "_scoringStatusCheckboxAttributeControl");
			this._scoringStatusCheckboxAttributeControl.Name = "_scoringStatusCheckboxAttributeControl";
			// 
			// _groupBoxDateTime
			// 
			resources.ApplyResources(this._groupBoxDateTime, "_groupBoxDateTime");
			this._groupBoxDateTime.Controls.Add(this._comboBoxType);
			this._groupBoxDateTime.Controls.Add(this._dateTimeAttributeControl);
			this._groupBoxDateTime.Name = "_groupBoxDateTime";
			this._groupBoxDateTime.TabStop = false;
			// 
			// _comboBoxType
			// 
			this._comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._comboBoxType.FormattingEnabled = true;
			resources.ApplyResources(this._comboBoxType, "_comboBoxType");
			this._comboBoxType.Name = "_comboBoxType";
			this._comboBoxType.SelectionChangeCommitted += new System.EventHandler(this.DateTimeAttributeControl_Modified);
			// 
			// _dateTimeAttributeControl
			// 
			this._dateTimeAttributeControl.AllowMoreAttributes = false;
			this._dateTimeAttributeControl.AttributeId = PELMEDEX.Recorder.Cafe.Searches.AttributeId.SCORING_DATE;
			resources.ApplyResources(this._dateTimeAttributeControl, "_dateTimeAttributeControl");
			this._dateTimeAttributeControl.Name = "_dateTimeAttributeControl";
			// 
			// _toolTip
			// 
			this._toolTip.AutomaticDelay = 0;
			this._toolTip.AutoPopDelay = 0;
			this._toolTip.InitialDelay = 50;
			this._toolTip.ReshowDelay = 50;
			this._toolTip.ShowAlways = true;
			// 
			// RecordingsToScoreSearchAttributesControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._ultraExpandableGroupBox);
			this.Name = "RecordingsToScoreSearchAttributesControl";
			((System.ComponentModel.ISupportInitialize)(this._ultraExpandableGroupBox)).EndInit();
			this._ultraExpandableGroupBox.ResumeLayout(false);
			this._ultraExpandableGroupBoxPanel.ResumeLayout(false);
			this._ultraExpandableGroupBoxPanel.PerformLayout();
			this._scoringUserGroupBox.ResumeLayout(false);
			this._groupBoxStatus.ResumeLayout(false);
			this._groupBoxDateTime.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private Infragistics.Win.Misc.UltraExpandableGroupBox _ultraExpandableGroupBox;
		private Infragistics.Win.Misc.UltraExpandableGroupBoxPanel _ultraExpandableGroupBoxPanel;
		private System.Windows.Forms.Button _runSearchButton;
		private System.Windows.Forms.GroupBox _scoringUserGroupBox;
		private PELMEDEX.Recorder.Cafe.Searches.DisplayNameAutoCompleteAttributeControl _scoringUsersAutoCompleteAttributeControl;
		private System.Windows.Forms.GroupBox _groupBoxStatus;
		private PELMEDEX.Recorder.Cafe.Searches.GenericEnumCheckboxAttributeControl _scoringStatusCheckboxAttributeControl;
		private System.Windows.Forms.GroupBox _groupBoxDateTime;
		private PELMEDEX.Recorder.Cafe.Searches.DateTimeAttributeControl _dateTimeAttributeControl;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.ComboBox _comboBoxType;
		private System.Windows.Forms.CheckBox _scorecardPreviewCheckBox;
		private System.Windows.Forms.ToolTip _toolTip;
		private System.Windows.Forms.Label _labelMaxResults;
		private PELMEDEX.Windows.Forms.NumericTextBox _maxResultsNumericTextBox;
	}
}
