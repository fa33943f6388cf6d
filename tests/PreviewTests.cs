/*
 * Checks the details panel and scorecard preview that a Recordings to Score view shows for the
 * selected row. Text reads any named control's text, and Preview finds the single ScorecardControl
 * in the split container's second panel, so the preview can be checked whether shown or collapsed.
 * The tests cover one versus two selected rows, when the Score button shows, the preview checkbox
 * in the view and in the dialog, and the report opened from the preview. They also cover a scoring
 * attempt that ends at the license check without leaving a form open or logging a
 * background-worker error.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELMEDEX.Interaction.Quality.IQRegisteredViews;
using PELMEDEX.Recorder.Cafe.Resources.Scorecard;
using PELMEDEX.Recorder.Cafe.Resources.Security;
using PELMEDEX.Recorder.Server;
using Xunit;

namespace PELMEDEX.Interaction.Quality.Tests
{
    /// <summary>The selected scorecard is previewed; scoring loads it and stops at the license check.</summary>
    public class PreviewTests
    {
        static string Text(Control view, string name)
        {
            return Ui.Find<Control>(view, name).Text;
        }

        static ScorecardControl Preview(Control view)
        {
            // Single throws when the panel holds no scorecard control or more than one, so each
            // call also checks there is exactly one.
            return Ui.Find<SplitContainer>(view, "_splitContainer").Panel2.Controls.OfType<ScorecardControl>().Single();
        }

        [Fact]
        public void OneSelectedRowIsPreviewedAndTwoClearThePreview()
        {
            Ui.Run(() =>
            {
                IQRecordingsToScoreRegisteredView view = Ui.OpenView();
                Ui.Select(view, 2);

                Assert.StartsWith("Eli Agent - ", Text(view, "_linkLabelRecordingTitle"));
                // Form 2's recording length as hours, minutes and seconds.
                Assert.Equal("00:02:25", Text(view, "_labelRecordingDuration"));
                Assert.NotNull(Ui.Find<PictureBox>(view, "_recordingMediaPictureBox").Image);
                Assert.Equal("Saved (Sales" + Path.DirectorySeparatorChar + "Call Quality)", Text(view, "_scorecardNameLabel"));
                Assert.Equal("Eli Agent", Text(view, "_scoredUserLabel"));
                Assert.True(Preview(view).Visible);
                Assert.Contains("Questionnaire: Call Quality", Preview(view).Controls[0].Text);

                // The selection is cleared first so that exactly rows 1 and 5 end up selected; the
                // chained assignment sets both.
                Ui.Grid(view).ResultsGrid.Grid.ClearSelection();
                Ui.Row(view, 1).Selected = Ui.Row(view, 5).Selected = true;
                // The wait gives the selection change time to reach the panels before their hidden
                // state is checked.
                Ui.Wait(500);
                Assert.False(Ui.Find<Control>(view, "_detailsUltraPanel").Visible);
                Assert.False(Preview(view).Visible);
            });
        }

        [Fact]
        public void TheScoreButtonShowsOnlyWhereTheUserMayScoreAnUnfinishedOrOverridableForm()
        {
            Ui.Run(() =>
            {
                RecorderServer server = Ui.LoadServer();
                IQRecordingsToScoreRegisteredView view = Ui.OpenView(server);
                Button score = Ui.Find<Button>(view, "_scoreButton");
                Ui.Select(view, 2);
                Assert.True(score.Visible);
                Ui.Select(view, 4);
                // Form 4 hides the button while the preview still reports CanBeScored, so this
                // rights mask alone does not decide whether the button shows.
                Assert.False(score.Visible);
                Assert.Equal(IRRightsMask.CanBeScored, Preview(view).RecordingRightsMask);

                // Only finished forms are searched now, and form 3 shows no button while the user
                // cannot override finished forms.
                Ui.CheckStatuses(view, "Finished");
                Assert.True(Ui.NewResults(view, view.RunSearch));
                Ui.Select(view, 3);
                Assert.False(score.Visible);

                // Granting the override to the session user on the server and searching again
                // brings the button back for the same finished form.
                server.FindIndividual(server.SessionUserId).OverrideFinishedForms = true;
                Assert.True(Ui.NewResults(view, view.RunSearch));
                Ui.Select(view, 3);
                Assert.True(score.Visible);
            });
        }

        [Fact]
        public void ThePreviewCheckboxHidesAndShowsThePreviewPane()
        {
            Ui.Run(() =>
            {
                IQRecordingsToScoreRegisteredView view = Ui.OpenView();
                Ui.Select(view, 2);
                SplitContainer split = Ui.Find<SplitContainer>(view, "_splitContainer");
                CheckBox preview = Ui.Find<CheckBox>(view, "_scorecardPreviewCheckBox");

                // Unchecking collapses Panel2, and checking again restores it with the selected
                // scorecard's header.
                preview.Checked = false;
                Assert.True(split.Panel2Collapsed);
                preview.Checked = true;
                Assert.False(split.Panel2Collapsed);
                Assert.StartsWith("Saved (", Text(view, "_scorecardNameLabel"));
            });
        }

        [Fact]
        public void ThePreviewUncheckedInTheDialogKeepsTheNewViewsPreviewPaneCollapsed()
        {
            Ui.Run(() =>
            {
                // The dialog's checkbox is cleared before the view is created, so the new view
                // keeps its preview pane collapsed even after a row is selected.
                IQRecordingsToScoreRegisteredView view = Ui.OpenView(setUp: form => Ui.Find<CheckBox>(form.AttributeControl, "_scorecardPreviewCheckBox").Checked = false);
                Ui.Select(view, 2);
                Assert.True(Ui.Find<SplitContainer>(view, "_splitContainer").Panel2Collapsed);
            });
        }

        [Fact]
        public void RunReportFromThePreviewShowsTheReportData()
        {
            Ui.Run(() =>
            {
                IQRecordingsToScoreRegisteredView view = Ui.OpenView();
                Ui.Select(view, 2);
                // Single both finds the Report button and checks that there is only one.
                Preview(view).Controls.OfType<Button>().Single(button => button.Text == "Report").PerformClick();

                Form report = Application.OpenForms.Cast<Form>().Single(form => form.Text == "Scorecard Report");
                DataGridView data = report.Controls.OfType<DataGridView>().Single();
                // Written with a literal backslash, unlike the header checks that use
                // Path.DirectorySeparatorChar, so a backslash is expected on every platform.
                Assert.Equal("Sales\\Call Quality", data.Rows[0].Cells["Value"].Value);
                Assert.Equal("Saved", data.Rows[2].Cells["Value"].Value);
            });
        }

        [Fact]
        public void ScoringLoadsTheFormAndItsRecordingThenStopsAtTheLicenseCheck()
        {
            Ui.Run(() =>
            {
                using (TraceCapture trace = new TraceCapture())
                {
                    IQRecordingsToScoreRegisteredView view = Ui.OpenView();
                    Ui.Select(view, 2);
                    // Counted before the click, so the equality below shows that scoring left no
                    // extra window open.
                    int openForms = Application.OpenForms.Count;
                    Ui.Find<Button>(view, "_scoreButton").PerformClick();

                    // The license-check trace line marks how far scoring got; the next assertion
                    // checks that no background-worker error was logged on the way.
                    Assert.True(Ui.Pump(() => trace.Contains("IsIRQualityManagementLicensed return false")));
                    Assert.False(trace.Contains("error occurred in background worker"));
                    Assert.Equal(openForms, Application.OpenForms.Count);
                }
            });
        }
    }
}
