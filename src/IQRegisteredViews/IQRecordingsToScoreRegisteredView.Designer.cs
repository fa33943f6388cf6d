namespace PELMEDEX.Interaction.Quality.IQRegisteredViews
{
    partial class IQRecordingsToScoreRegisteredView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IQRecordingsToScoreRegisteredView));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this._recordingsToScoreSearchAttributesControl = new PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls.RecordingsToScoreSearchAttributesControl();
            this._recordingsToScoreSearchResultsControl = new PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls.RecordingsToScoreSearchResultsControl();
            this._ultraLabelRecordingsToScore = new Infragistics.Win.Misc.UltraLabel();
            this.SuspendLayout();
            // 
            // _recordingsToScoreSearchAttributesControl
            // 
            resources.ApplyResources(this._recordingsToScoreSearchAttributesControl, "_recordingsToScoreSearchAttributesControl");
            this._recordingsToScoreSearchAttributesControl.BackColor = System.Drawing.Color.Transparent;
            this._recordingsToScoreSearchAttributesControl.DisplayScorecardPreview = true;
            this._recordingsToScoreSearchAttributesControl.Name = "_recordingsToScoreSearchAttributesControl";
            this._recordingsToScoreSearchAttributesControl.NeedCancelButton = false;
            // 
            // _recordingsToScoreSearchResultsControl
            // 
            resources.ApplyResources(this._recordingsToScoreSearchResultsControl, "_recordingsToScoreSearchResultsControl");
            this._recordingsToScoreSearchResultsControl.BackColor = System.Drawing.Color.Transparent;
            this._recordingsToScoreSearchResultsControl.DisplayScorecardPreview = true;
            this._recordingsToScoreSearchResultsControl.Name = "_recordingsToScoreSearchResultsControl";
            // 
            // _ultraLabelRecordingsToScore
            // 
            resources.ApplyResources(this._ultraLabelRecordingsToScore, "_ultraLabelRecordingsToScore");
            appearance1.BackColor = System.Drawing.SystemColors.ControlLight;
            appearance1.BackColor2 = System.Drawing.Color.Transparent;
            appearance1.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            resources.ApplyResources(appearance1, "appearance1");
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            appearance1.ForceApplyResources = "FontData|";
            this._ultraLabelRecordingsToScore.Appearance = appearance1;
            this._ultraLabelRecordingsToScore.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Rounded4;
            this._ultraLabelRecordingsToScore.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.Rounded4Thick;
            this._ultraLabelRecordingsToScore.Name = "_ultraLabelRecordingsToScore";
            // 
            // IQRecordingsToScoreRegisteredView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this._ultraLabelRecordingsToScore);
            this.Controls.Add(this._recordingsToScoreSearchResultsControl);
            this.Controls.Add(this._recordingsToScoreSearchAttributesControl);
            this.Name = "IQRecordingsToScoreRegisteredView";
            this.ResumeLayout(false);
        }

        #endregion

        private PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls.RecordingsToScoreSearchAttributesControl _recordingsToScoreSearchAttributesControl;
        private PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls.RecordingsToScoreSearchResultsControl _recordingsToScoreSearchResultsControl;
        private Infragistics.Win.Misc.UltraLabel _ultraLabelRecordingsToScore;
    }
}
