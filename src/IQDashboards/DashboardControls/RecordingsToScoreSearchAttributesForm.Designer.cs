namespace PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls
{
    partial class RecordingsToScoreSearchAttributesForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls.RecordingsToScoreSearchAttributesForm));
            this._recordingsToScoreSearchAttributesControl = new PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls.RecordingsToScoreSearchAttributesControl();
            this.SuspendLayout();
            // 
            // _recordingsToScoreSearchAttributesControl
            // 
            this._recordingsToScoreSearchAttributesControl.DisplayScorecardPreview = true;
            resources.ApplyResources(this._recordingsToScoreSearchAttributesControl, "_recordingsToScoreSearchAttributesControl");
            this._recordingsToScoreSearchAttributesControl.Name = "_recordingsToScoreSearchAttributesControl";
            this._recordingsToScoreSearchAttributesControl.NeedCancelButton = false;
            // 
            // RecordingsToScoreSearchAttributesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._recordingsToScoreSearchAttributesControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RecordingsToScoreSearchAttributesForm";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
