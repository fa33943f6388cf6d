/*
 * Shows a recordings-to-score search control in a fixed-size dialog and closes with OK when that
 * control raises RefreshSearch. The constructor reconfigures the control after InitializeComponent
 * and makes its run and cancel buttons the form's accept and cancel buttons. Callers read the
 * result through Search.
 */
using System;
using Infragistics.Win.Misc;
using PELMEDEX.Cafe.Interface.Application;
using PELMEDEX.Documentation;
using PELMEDEX.Recorder.Cafe.Resources;

namespace PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls
{
    public partial class RecordingsToScoreSearchAttributesForm : RecorderCafeForm
    {
        #region Designer Variables

        private System.ComponentModel.IContainer components;
        private RecordingsToScoreSearchAttributesControl _recordingsToScoreSearchAttributesControl;

        #endregion Designer Variables

        public RecordingsToScoreSearch Search
        {
            // Asks the control each time it is read; the form stores no search of its own.
            get { return _recordingsToScoreSearchAttributesControl.GetSearch(); }
        }

        public RecordingsToScoreSearchAttributesControl AttributeControl
        {
            get { return _recordingsToScoreSearchAttributesControl; }
        }

        public RecordingsToScoreSearchAttributesForm()
        {
            InitializeComponent();
            Icon = IQResources.Icon_IQ;
            // Runs after InitializeComponent, so it overrides the designer's false.
            _recordingsToScoreSearchAttributesControl.NeedCancelButton = true;
            _recordingsToScoreSearchAttributesControl.RunSearchButton.Text = IQResources.CreateView;
            // With None, the run button (or Enter, through AcceptButton) does not close the dialog
            // by itself. The form closes with OK only through the RefreshSearch handler.
            _recordingsToScoreSearchAttributesControl.RunSearchButton.DialogResult = System.Windows.Forms.DialogResult.None;
            _recordingsToScoreSearchAttributesControl.RefreshSearch += RefreshResults_Click;
            AcceptButton = _recordingsToScoreSearchAttributesControl.RunSearchButton;
            CancelButton = _recordingsToScoreSearchAttributesControl.CancelSearch;
        }
        
        protected override void OnLoad(EventArgs e)
        {
            _recordingsToScoreSearchAttributesControl.ExpandableGroupBox.Expanded = true;
            _recordingsToScoreSearchAttributesControl.ExpandableGroupBox.Text = string.Empty;
            _recordingsToScoreSearchAttributesControl.ExpandableGroupBox.ExpansionIndicator = GroupBoxExpansionIndicator.CheckBox;
            _recordingsToScoreSearchAttributesControl.ExpandableGroupBox.HeaderClickAction = GroupBoxHeaderClickAction.ToggleExpansion;
            // The group box is set up before base.OnLoad, so it is already configured when the
            // Load event is raised.
            base.OnLoad(e);
            // The button is made the active control, which takes the focus once the form is shown.
            ActiveControl = _recordingsToScoreSearchAttributesControl.RunSearchButton;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_recordingsToScoreSearchAttributesControl != null)
                {
                    // Detaches the handler attached in the constructor.
                    _recordingsToScoreSearchAttributesControl.RefreshSearch -= RefreshResults_Click;
                }
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnHelpRequested(System.Windows.Forms.HelpEventArgs hevent)
        {
            try
            {
                // The |= keeps Handled true if it was already set. If showing help throws, the
                // exception is traced and ignored, and the base handler still runs.
                hevent.Handled |= PELMEDEX.Cafe.Interface.Application.HelpUtilities.ShowTopicReference(HelpIds.IqmRecordingsToScoreViewAttributes);
            }
            catch (Exception exception)
            {
                TraceTopics.InteractionQuality.exception(exception);
            }

            base.OnHelpRequested(hevent);
        }

        private void RefreshResults_Click(object sender, EventArgs<RecordingsToScoreSearch> args)
        {
            // Callers of ShowDialog see OK here and then read Search.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
    }
}
