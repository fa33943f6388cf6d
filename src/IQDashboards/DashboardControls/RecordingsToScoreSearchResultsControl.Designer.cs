namespace PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls
{
    partial class RecordingsToScoreSearchResultsControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem _refreshToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip _contextMenuStrip;
        private System.Windows.Forms.SplitContainer _splitContainer;
        private PELMEDEX.Recorder.Cafe.Searches.ScorecardSearches.ScorecardSearchResultsDataGrid _scorecardSearchResultsDataGrid;
        private Infragistics.Win.Misc.UltraPanel _detailsUltraPanel;
        private System.Windows.Forms.Button _scoreButton;
        private System.Windows.Forms.PictureBox _recordingMediaPictureBox;
        private System.Windows.Forms.Label _labelRecordingDuration;
        private System.Windows.Forms.ToolTip _toolTip;
        private System.Windows.Forms.Label labelDuration;
        private System.Windows.Forms.Label _scorecardNameLabel;
        private System.Windows.Forms.Label labelScoredUser;
        private System.Windows.Forms.Label _scoredUserLabel;
        private System.Windows.Forms.LinkLabel _linkLabelRecordingTitle;
        private System.Windows.Forms.Timer _timerSelectionChanged;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecordingsToScoreSearchResultsControl));
            this._refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._splitContainer = new System.Windows.Forms.SplitContainer();
            this._scorecardSearchResultsDataGrid = new PELMEDEX.Recorder.Cafe.Searches.ScorecardSearches.ScorecardSearchResultsDataGrid();
            this._detailsUltraPanel = new Infragistics.Win.Misc.UltraPanel();
            this._linkLabelRecordingTitle = new System.Windows.Forms.LinkLabel();
            this.labelScoredUser = new System.Windows.Forms.Label();
            this._scoredUserLabel = new System.Windows.Forms.Label();
            this._scorecardNameLabel = new System.Windows.Forms.Label();
            this._scoreButton = new System.Windows.Forms.Button();
            this.labelDuration = new System.Windows.Forms.Label();
            this._labelRecordingDuration = new System.Windows.Forms.Label();
            this._recordingMediaPictureBox = new System.Windows.Forms.PictureBox();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._timerSelectionChanged = new System.Windows.Forms.Timer(this.components);
            this._contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer)).BeginInit();
            this._splitContainer.Panel1.SuspendLayout();
            this._splitContainer.Panel2.SuspendLayout();
            this._splitContainer.SuspendLayout();
            this._detailsUltraPanel.ClientArea.SuspendLayout();
            this._detailsUltraPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._recordingMediaPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _refreshToolStripMenuItem
            // 
            this._refreshToolStripMenuItem.Name = "_refreshToolStripMenuItem";
            resources.ApplyResources(this._refreshToolStripMenuItem, "_refreshToolStripMenuItem");
            // 
            // _contextMenuStrip
            // 
            this._contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._refreshToolStripMenuItem});
            this._contextMenuStrip.Name = "_contextMenuStrip";
            resources.ApplyResources(this._contextMenuStrip, "_contextMenuStrip");
            // 
            // _splitContainer
            // 
            resources.ApplyResources(this._splitContainer, "_splitContainer");
            this._splitContainer.Name = "_splitContainer";
            // 
            // _splitContainer.Panel1
            // 
            this._splitContainer.Panel1.Controls.Add(this._scorecardSearchResultsDataGrid);
            // 
            // _splitContainer.Panel2
            // 
            this._splitContainer.Panel2.Controls.Add(this._detailsUltraPanel);
            // 
            // _scorecardSearchResultsDataGrid
            // 
            this._scorecardSearchResultsDataGrid.AllowRecordingsDisplayed = true;
            this._scorecardSearchResultsDataGrid.AllowScorecardsDisplayed = true;
            resources.ApplyResources(this._scorecardSearchResultsDataGrid, "_scorecardSearchResultsDataGrid");
            this._scorecardSearchResultsDataGrid.BackColor = System.Drawing.SystemColors.Control;
            this._scorecardSearchResultsDataGrid.DisplayModeOnly = false;
            this._scorecardSearchResultsDataGrid.MaxResults = 100;
            this._scorecardSearchResultsDataGrid.Name = "_scorecardSearchResultsDataGrid";
            this._scorecardSearchResultsDataGrid.Search = null;
            // 
            // _detailsUltraPanel
            // 
            resources.ApplyResources(this._detailsUltraPanel, "_detailsUltraPanel");
            this._detailsUltraPanel.BorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded4Thick;
            // 
            // _detailsUltraPanel.ClientArea
            // 
            this._detailsUltraPanel.ClientArea.Controls.Add(this._linkLabelRecordingTitle);
            this._detailsUltraPanel.ClientArea.Controls.Add(this.labelScoredUser);
            this._detailsUltraPanel.ClientArea.Controls.Add(this._scoredUserLabel);
            this._detailsUltraPanel.ClientArea.Controls.Add(this._scorecardNameLabel);
            this._detailsUltraPanel.ClientArea.Controls.Add(this._scoreButton);
            this._detailsUltraPanel.ClientArea.Controls.Add(this.labelDuration);
            this._detailsUltraPanel.ClientArea.Controls.Add(this._labelRecordingDuration);
            this._detailsUltraPanel.ClientArea.Controls.Add(this._recordingMediaPictureBox);
            this._detailsUltraPanel.Name = "_detailsUltraPanel";
            // 
            // _linkLabelRecordingTitle
            // 
            resources.ApplyResources(this._linkLabelRecordingTitle, "_linkLabelRecordingTitle");
            this._linkLabelRecordingTitle.AutoEllipsis = true;
            this._linkLabelRecordingTitle.Name = "_linkLabelRecordingTitle";
            this._linkLabelRecordingTitle.TabStop = true;
            this._toolTip.SetToolTip(this._linkLabelRecordingTitle, resources.GetString("_linkLabelRecordingTitle.ToolTip"));
            this._linkLabelRecordingTitle.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._linkLabelRecordingTitle_LinkClicked);
            // 
            // labelScoredUser
            // 
            resources.ApplyResources(this.labelScoredUser, "labelScoredUser");
            this.labelScoredUser.Name = "labelScoredUser";
            // 
            // _scoredUserLabel
            // 
            resources.ApplyResources(this._scoredUserLabel, "_scoredUserLabel");
            this._scoredUserLabel.AutoEllipsis = true;
            this._scoredUserLabel.Name = "_scoredUserLabel";
            // 
            // _scorecardNameLabel
            // 
            resources.ApplyResources(this._scorecardNameLabel, "_scorecardNameLabel");
            this._scorecardNameLabel.AutoEllipsis = true;
            this._scorecardNameLabel.Name = "_scorecardNameLabel";
            // 
            // _scoreButton
            // 
            resources.ApplyResources(this._scoreButton, "_scoreButton");
            this._scoreButton.Name = "_scoreButton";
            this._scoreButton.UseVisualStyleBackColor = true;
            this._scoreButton.Click += new System.EventHandler(this._scoreButton_Click);
            // 
            // labelDuration
            // 
            resources.ApplyResources(this.labelDuration, "labelDuration");
            this.labelDuration.Name = "labelDuration";
            // 
            // _labelRecordingDuration
            // 
            resources.ApplyResources(this._labelRecordingDuration, "_labelRecordingDuration");
            this._labelRecordingDuration.AutoEllipsis = true;
            this._labelRecordingDuration.Name = "_labelRecordingDuration";
            // 
            // _recordingMediaPictureBox
            // 
            resources.ApplyResources(this._recordingMediaPictureBox, "_recordingMediaPictureBox");
            this._recordingMediaPictureBox.Name = "_recordingMediaPictureBox";
            this._recordingMediaPictureBox.TabStop = false;
            // 
            // _timerSelectionChanged
            // 
            this._timerSelectionChanged.Interval = 300;
            this._timerSelectionChanged.Tick += new System.EventHandler(this._timerSelectionChanged_Tick);
            // 
            // RecordingsToScoreSearchResultsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this._splitContainer);
            this.Name = "RecordingsToScoreSearchResultsControl";
            this._contextMenuStrip.ResumeLayout(false);
            this._splitContainer.Panel1.ResumeLayout(false);
            this._splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer)).EndInit();
            this._splitContainer.ResumeLayout(false);
            this._detailsUltraPanel.ClientArea.ResumeLayout(false);
            this._detailsUltraPanel.ClientArea.PerformLayout();
            this._detailsUltraPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._recordingMediaPictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
