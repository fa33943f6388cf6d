/*
 * Checks which forms the view lists under different criteria, comparing the form numbers of its
 * rows and the count in its title. Criteria are set in the dialog callback or on the open view.
 * They are applied through the dialog's Run Search button, RunSearch, or the toolbar command.
 * Refusals are checked by expecting no new results and reading the caption of the message box
 * shown. The default search gives forms 1, 2, 4 and 5, so an unchanged row list shows that a
 * refused search left the old results alone.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELMEDEX.Cafe.Library.Services;
using PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls;
using PELMEDEX.Interaction.Quality.IQRegisteredViews;
using PELMEDEX.Recorder.Cafe.Searches;
using PELMEDEX.Recorder.Shared.DB;
using Xunit;

namespace PELMEDEX.Interaction.Quality.Tests
{
    /// <summary>The search sent to the recorder server lists exactly the matching scorecards.</summary>
    public class SearchTests
    {
        [Fact]
        public void TheDefaultSearchListsTheUsersAssignedAndSavedScorecards()
        {
            Ui.Run(() =>
            {
                IQRecordingsToScoreRegisteredView view = Ui.OpenView();
                Assert.Equal(new[] { 1, 2, 4, 5 }, Ui.Rows(view));
                // The title count equals the number of rows listed.
                Assert.Equal("Recordings to Score (4)", Ui.Title(view));
            });
        }

        [Fact]
        public void RunSearchFromTheToolbarSearchesWithTheChangedCriteria()
        {
            Ui.Run(() =>
            {
                CafeHost host = Ui.StartHost();
                Ui.Show(host);
                IQRecordingsToScoreRegisteredView view = Ui.CreateView(host);
                Ui.CheckStatuses(Ui.Attributes(view), "Finished");
                // The fragment cas gives the same rows, 7 and 10, that PersistenceTests gets with
                // Casey Quinn spelled out, so the fragment resolves to that evaluator.
                Ui.Evaluators(Ui.Attributes(view), "Blair Morgan", "cas");

                // The toolbar's only button is the Run Search command, executed through the host.
                Assert.True(Ui.NewResults(view, () => Assert.True(host.Execute(host.Commands.ToolBars.Single().Buttons.Single()))));
                Assert.Equal(new[] { 7, 10 }, Ui.Rows(view));
                Assert.Equal("Recordings to Score (2)", Ui.Title(view));
            });
        }

        [Fact]
        public void ARecordingDateRangeAndAResultLimitNarrowTheRows()
        {
            Ui.Run(() =>
            {
                IQRecordingsToScoreRegisteredView view = Ui.OpenView(null, form =>
                {
                    Control attributes = form.AttributeControl;
                    // All three statuses are checked, so only the date range and the limit narrow
                    // the rows.
                    Ui.CheckStatuses(attributes, "Assigned", "Saved", "Finished");
                    Ui.Find<ComboBox>(attributes, "_comboBoxType").SelectedValue = IRSearchAttributeNames.RECORDING_DATE;
                    Ui.Find<RadioButton>(attributes, "_range").Checked = true;
                    Ui.Find<DateTimePicker>(attributes, "_start").Value = DateTime.Today.AddDays(-6);
                    Ui.Find<DateTimePicker>(attributes, "_end").Value = DateTime.Today.AddDays(-2);
                    Ui.Find<TextBox>(attributes, "_maxResultsNumericTextBox").Text = "2";
                });
                // Recorded 2, 3 and 6 days ago: forms 1, 2 and 3; the two scored last are kept.
                Assert.Equal(new[] { 1, 2 }, Ui.Rows(view));
            });
        }

        [Fact]
        public void CheckedStatusesAreJoinedByOrAndNoneCheckedLeavesStatusOut()
        {
            Ui.Run(() =>
            {
                // Both Assigned and Finished forms appear, so the checked statuses are combined
                // with OR.
                IQRecordingsToScoreRegisteredView view = Ui.OpenView(null, form => Ui.CheckStatuses(form.AttributeControl, "Assigned", "Finished"));
                Assert.Equal(new[] { 1, 3, 4, 12 }, Ui.Rows(view));

                // No names are given, so every status box is cleared; status is then left out, and
                // all six forms appear, including 2 and 5, which match only the default Saved
                // status.
                Ui.CheckStatuses(Ui.Attributes(view));
                Assert.True(Ui.NewResults(view, view.RunSearch));
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 12 }, Ui.Rows(view));
            });
        }

        [Fact]
        public void ASearchThatCannotBeBuiltIsNotSent()
        {
            Ui.Run(() =>
            {
                IQRecordingsToScoreRegisteredView view = Ui.OpenView(null, form =>
                {
                    Ui.CheckStatuses(form.AttributeControl, "Finished");
                    ComboBox dateType = Ui.Find<ComboBox>(form.AttributeControl, "_comboBoxType");
                    // With no date type selected the search cannot be built, so the click leaves
                    // DialogResult at None; index 0 is set back before the callback ends.
                    dateType.SelectedIndex = -1;
                    form.AttributeControl.RunSearchButton.PerformClick();
                    Assert.Equal(DialogResult.None, form.DialogResult);
                    dateType.SelectedIndex = 0;
                });
                // Only the finished forms remain: 3 and 12.
                Assert.Equal(new[] { 3, 12 }, Ui.Rows(view));
            });
        }

        [Fact]
        public void AResultLimitEmptyOrOutOfRangeIsRefusedWithAMessageAndNoSearch()
        {
            Ui.Run(() =>
            {
                IQRecordingsToScoreRegisteredView view = Ui.OpenView();
                // Empty text and 1001 are each refused with a Result Limit message, and no new
                // results arrive.
                foreach (string limit in new[] { "", "1001" })
                {
                    Ui.Find<TextBox>(view, "_maxResultsNumericTextBox").Text = limit;
                    // A fresh caption reader is taken before each search, so each refusal is
                    // checked on its own.
                    Func<string> caption = Ui.OnMessageBox();
                    Assert.False(Ui.NewResults(view, view.RunSearch, 1000));
                    Assert.Equal("Result Limit", caption());
                }
            });
        }

        [Fact]
        public void AnEvaluatorNameThatMatchesNobodyFailsValidationAndNothingIsSearched()
        {
            Ui.Run(() =>
            {
                IQRecordingsToScoreRegisteredView view = Ui.OpenView();
                // Typed straight into the auto-complete box; the name matches no individual.
                Ui.Find<DisplayNameAutoCompleteAttributeControl>(view, "_scoringUsersAutoCompleteAttributeControl").AutoCompleteDisplayNameControl.Text = "Nobody";
                Func<string> caption = Ui.OnMessageBox();
                Assert.False(Ui.NewResults(view, view.RunSearch, 1000));
                Assert.Equal("Evaluators", caption());
                // The rows are still those of the default search, so nothing was searched.
                Assert.Equal(new[] { 1, 2, 4, 5 }, Ui.Rows(view));
            });
        }
    }
}
