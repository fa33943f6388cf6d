/*
 * Checks that a Recordings to Score view's criteria and rows survive a host restart, and that a
 * partly bad saved state still restores. Settings flattens the view's attribute controls into six
 * strings in a fixed order, so two snapshots compare with one Equal. The first test sets every
 * criterion in the dialog, records settings and rows, closes a window tied to a temp state file,
 * and restores from that file in a second run. The second test builds a ContentViewState by hand
 * with one good, one wrongly typed and one unparsable entry, and checks what the view falls back
 * to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELMEDEX.Cafe.Host;
using PELMEDEX.Cafe.Interface.Content;
using PELMEDEX.Cafe.Library.Services;
using PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls;
using PELMEDEX.Interaction.Quality.IQRegisteredViews;
using PELMEDEX.Recorder.Cafe.Searches;
using PELMEDEX.Recorder.Shared.DB;
using Xunit;

namespace PELMEDEX.Interaction.Quality.Tests
{
    /// <summary>A view's search survives the host closing and starting again.</summary>
    public class PersistenceTests
    {
        static string[] Settings(Control view)
        {
            return new[]
            {
                string.Join(",", Ui.Find<GenericEnumCheckboxAttributeControl>(view, "_scoringStatusCheckboxAttributeControl").GetCheckedDBEnumChoices()),
                string.Join(",", Ui.Find<DisplayNameAutoCompleteAttributeControl>(view, "_scoringUsersAutoCompleteAttributeControl").GetIndividuals().Select(individual => individual.DisplayName)),
                (string)Ui.Find<ComboBox>(view, "_comboBoxType").SelectedValue,
                Ui.Find<RadioButton>(view, "_range").Checked ? Ui.Find<DateTimePicker>(view, "_start").Value.ToShortDateString() + "-" + Ui.Find<DateTimePicker>(view, "_end").Value.ToShortDateString() : "relative",
                Ui.Find<TextBox>(view, "_maxResultsNumericTextBox").Text,
                Ui.Find<CheckBox>(view, "_scorecardPreviewCheckBox").Checked.ToString()
            };
        }

        [Fact]
        public void AViewOpenAtCloseComesBackAtTheNextStartWithItsSettingsAndRows()
        {
            // Both runs share this temp file: the first run's window is shown with it and then
            // closed, and the second run restores from it.
            string stateFile = Path.GetTempFileName();
            // Captured in the first run and compared in the second, so they live outside both
            // lambdas.
            string[] settings = null;
            int[] rows = null;
            Ui.Run(() =>
            {
                CafeHost host = Ui.StartHost();
                MainWindow window = Ui.Show(host, stateFile);
                IQRecordingsToScoreRegisteredView view = Ui.CreateView(host, form =>
                {
                    Control attributes = form.AttributeControl;
                    Ui.CheckStatuses(attributes, "Finished");
                    Ui.Evaluators(attributes, "Blair Morgan", "Casey Quinn");
                    Ui.Find<ComboBox>(attributes, "_comboBoxType").SelectedValue = IRSearchAttributeNames.RECORDING_DATE;
                    Ui.Find<RadioButton>(attributes, "_range").Checked = true;
                    Ui.Find<DateTimePicker>(attributes, "_start").Value = DateTime.Today.AddDays(-25);
                    Ui.Find<DateTimePicker>(attributes, "_end").Value = DateTime.Today.AddDays(-1);
                    Ui.Find<TextBox>(attributes, "_maxResultsNumericTextBox").Text = "5";
                    // Set through the control's property, while Settings reads the checkbox, so
                    // this also checks that the property drives the checkbox.
                    form.AttributeControl.DisplayScorecardPreview = false;
                });
                settings = Settings(view);
                rows = Ui.Rows(view);
                window.Close();
            });
            // Checked between the runs, so a wrong first snapshot fails here and not as a mismatch
            // after the restore.
            Assert.Equal(new[] { "Finished", "Blair Morgan,Casey Quinn", IRSearchAttributeNames.RECORDING_DATE, DateTime.Today.AddDays(-25).ToShortDateString() + "-" + DateTime.Today.AddDays(-1).ToShortDateString(), "5", "False" }, settings);
            // Forms 7 and 10 are the expected matches, and the restored view must show the same
            // rows.
            Assert.Equal(new[] { 7, 10 }, rows);

            Ui.Run(() =>
            {
                CafeHost host = Ui.StartHost();
                Ui.Show(host, stateFile);
                // Exactly one view must come back from the state file.
                Assert.Equal(1, host.RestoreViews(stateFile));
                IQRecordingsToScoreRegisteredView view = host.ContentSpace.ContentGroup.Items.Single().GetView<IQRecordingsToScoreRegisteredView>();
                // An empty action is passed, so any new results checked here can only come from
                // the restore.
                Assert.True(Ui.NewResults(view, () => { }));
                Assert.Equal(settings, Settings(view));
                Assert.Equal(rows, Ui.Rows(view));
            });
        }

        [Fact]
        public void ASavedStateWithMissingOrUnreadableEntriesRestoresWhatItCan()
        {
            Ui.Run(() =>
            {
                CafeHost host = Ui.StartHost();
                Ui.Show(host);
                // The keys are built from this id: the view state id is the id plus a new Guid,
                // and the attribute entry key is the id plus the control suffix.
                string viewId = "InteractionQuality.RegisteredViews.RecordingsToScore";
                // Scoring status holds a valid list, the scoring-user entry holds a string where a
                // list is expected, and the limit holds text that is not a number.
                Dictionary<string, AttributeChangeData> attributes = new Dictionary<string, AttributeChangeData>
                {
                    { IRSearchAttributeNames.SCORING_STATUS, new AttributeChangeData(IRSearchAttributeNames.SCORING_STATUS, new List<string> { "Finished" }) },
                    { IRSearchAttributeNames.QN_SCORING_USER, new AttributeChangeData(IRSearchAttributeNames.QN_SCORING_USER, "not a list") },
                    { "MaxResultsPersistedState", new AttributeChangeData("MaxResultsPersistedState", "lots") }
                };
                // The state is handed to Restore directly, with no saved file; NotNull shows it
                // was accepted despite the bad entries.
                Assert.NotNull(host.ContentSpace.Restore(new ContentViewState(viewId + Guid.NewGuid(),
                    new Dictionary<string, object> { { viewId + "RecordingsToScore.SearchAttributesControl", attributes } })));
                IQRecordingsToScoreRegisteredView view = host.ContentSpace.ContentGroup.Items.Single().GetView<IQRecordingsToScoreRegisteredView>();
                // Only the status entry is usable, so Finished is kept while the evaluator falls
                // back to Alex Evaluator, the dialog default, and the date and preview settings
                // keep their defaults.
                Assert.True(Ui.NewResults(view, () => { }));

                // Unparsable text counts as 0, which the limit's minimum raises to 1.
                Assert.Equal(new[] { "Finished", "Alex Evaluator", IRSearchAttributeNames.RECORDING_DATE, "relative", "1", "True" }, Settings(view));
                Assert.Equal(new[] { 3 }, Ui.Rows(view));
            });
        }
    }
}
