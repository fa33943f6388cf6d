/*
 * Changes scorecards on a loaded recorder server and waits until the open view shows the changes.
 * Status reads the scoring-state cell of a form's row. The first test waits until rows 2 and 5
 * show their new states, then checks the score and the previewed header. The second waits until a
 * deleted form drops out of the rows and the title count. The last test passes only if a
 * form-changed notification sent to an IQManager built with nulls does not throw.
 */
using System.IO;
using System.Windows.Forms;
using PELMEDEX.IceLib.QualityManagement;
using PELMEDEX.Interaction.Quality.IQRegisteredViews;
using PELMEDEX.Recorder.Cafe.Resources.DB;
using PELMEDEX.Recorder.Cafe.Searches.ScorecardSearches;
using PELMEDEX.Recorder.Server;
using PELMEDEX.Recorder.Shared;
using Xunit;

namespace PELMEDEX.Interaction.Quality.Tests
{
    /// <summary>Scorecards changed or deleted on the server reach the open view through the module's watch.</summary>
    public class LiveUpdateTests
    {
        static string Status(IQRecordingsToScoreRegisteredView view, int form)
        {
            return (string)Ui.Row(view, form).Cells[ScorecardSearchDataColumnKeys.ScoringStateDisplayName].Value;
        }

        [Fact]
        public void AChangedScorecardRefreshesItsRowAndThePreviewedHeader()
        {
            Ui.Run(() =>
            {
                RecorderServer server = Ui.LoadServer();
                IQRecordingsToScoreRegisteredView view = Ui.OpenView(server);
                // Form 2 is selected first, so its change must reach the previewed header as well
                // as its row.
                Ui.Select(view, 2);

                server.ChangeScorecard(Ui.FormId(2), IRDBScoringState.Finished, 90);
                server.ChangeScorecard(Ui.FormId(5), IRDBScoringState.Assigned, 0);
                // Both rows are in one condition, so neither update is checked before it has
                // arrived.
                Assert.True(Ui.Pump(() => Status(view, 2) == "Finished" && Status(view, 5) == "Assigned"));
                Assert.Equal(90, Ui.Row(view, 2).Cells[ScorecardSearchDataColumnKeys.Score].Value);
                // Path.DirectorySeparatorChar lets the folder-and-scorecard header match on any
                // platform.
                Assert.Equal("Finished (Sales" + Path.DirectorySeparatorChar + "Call Quality)", Ui.Find<Label>(view, "_scorecardNameLabel").Text);
            });
        }

        [Fact]
        public void ADeletedScorecardLeavesTheListAndTheTitleCount()
        {
            Ui.Run(() =>
            {
                RecorderServer server = Ui.LoadServer();
                IQRecordingsToScoreRegisteredView view = Ui.OpenView(server);

                server.DeleteScorecard(Ui.FormId(1));
                Assert.True(Ui.Pump(() => Ui.Rows(view).Length == 3));
                // Form 1 is gone, 2, 4 and 5 keep their order, and the title count follows the row
                // count.
                Assert.Equal(new[] { 2, 4, 5 }, Ui.Rows(view));
                Assert.Equal("Recordings to Score (3)", Ui.Title(view));
            });
        }

        [Fact]
        public void ANotificationBeforeTheFactoryExistsIsIgnored()
        {
            // No assertion: the test passes as long as processing this notification with no
            // factory does not throw.
            new IQManager(null, null).ProcessRecorderDatabaseUpdate(new RecorderDBNotification((int)RecorderDatabaseNotificationType.FormChanged, null, null, Ui.FormId(1).ToString(), null, null, "2", null));
        }
    }
}
