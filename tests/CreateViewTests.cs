/*
 * Drives the Recordings to Score attributes dialog through a started host. The first test reads
 * each default from the dialog's named attribute controls into one array, then checks the single
 * content view that Create View produced. The second test clicks Cancel on the dialog's attribute
 * control and checks that the content group stays empty. Controls are looked up by their field
 * names, so renaming one of those fields breaks these tests.
 */
using System.Linq;
using System.Windows.Forms;
using PELMEDEX.Cafe.Library.Content;
using PELMEDEX.Cafe.Library.Services;
using PELMEDEX.Documentation;
using PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls;
using PELMEDEX.Interaction.Quality.IQRegisteredViews;
using PELMEDEX.Recorder.Cafe.Searches;
using Xunit;

namespace PELMEDEX.Interaction.Quality.Tests
{
    /// <summary>The attributes dialog offers its defaults; Create View adds the view, Cancel adds nothing.</summary>
    public class CreateViewTests
    {
        [Fact]
        public void TheDialogOffersTheDefaultsAndCreateViewAddsTheView()
        {
            Ui.Run(() =>
            {
                CafeHost host = Ui.StartHost();
                Ui.Show(host);
                // Set only inside the dialog callback; if the callback never runs it stays null
                // and the Equal below fails.
                object[] defaults = null;
                IQRecordingsToScoreRegisteredView view = Ui.CreateView(host, form =>
                {
                    RecordingsToScoreSearchAttributesControl attributes = form.AttributeControl;
                    // The order must match the expected array below: statuses, evaluators,
                    // relative-date radio, day count, limit text, preview flag. Statuses and
                    // evaluator names are joined with commas so that each list compares as one
                    // string.
                    defaults = new object[]
                    {
                        string.Join(",", Ui.Find<GenericEnumCheckboxAttributeControl>(attributes, "_scoringStatusCheckboxAttributeControl").GetCheckedDBEnumChoices()),
                        string.Join(",", Ui.Find<DisplayNameAutoCompleteAttributeControl>(attributes, "_scoringUsersAutoCompleteAttributeControl").GetIndividuals().Select(individual => individual.DisplayName)),
                        Ui.Find<RadioButton>(attributes, "_relative").Checked,
                        Ui.Find<NumericUpDown>(attributes, "_days").Value,
                        Ui.Find<TextBox>(attributes, "_maxResultsNumericTextBox").Text,
                        attributes.DisplayScorecardPreview
                    };
                });

                // 1m is a decimal because NumericUpDown.Value is decimal; a boxed int 1 would not
                // equal it in this object array comparison.
                Assert.Equal(new object[] { "Assigned,Saved", "Alex Evaluator", true, 1m, "100", true }, defaults);
                CafeContentView contentView = host.ContentSpace.ContentGroup.Items.Single();
                Assert.Same(contentView, host.ContentSpace.ContentGroup.ActiveView);
                // The content view's id only has to begin with the registered view's id, so a
                // suffix added per instance still passes.
                Assert.StartsWith(view.ViewId, contentView.Id);
                Assert.Equal("Recordings to Score", contentView.Title);
                Assert.IsType<IQRecordingsToScoreViewContextSensitiveCommandsProvider>(contentView.ContextSensitiveCommands);
                Assert.Equal("IQM_Recordings_to_Score_View", ((IHelpTopicReference)contentView.HelpTopic).TopicName);
            });
        }

        [Fact]
        public void CancelAddsNoView()
        {
            Ui.Run(() =>
            {
                CafeHost host = Ui.StartHost();
                // The handler is registered before RaiseCreateView below, so it is already in
                // place when that call opens the attributes form.
                Ui.OnOpen<RecordingsToScoreSearchAttributesForm>(form => form.AttributeControl.CancelSearch.PerformClick());
                host.ContentSpace.Views[0].RaiseCreateView(host.ContentSpace.ContentGroup);
                Assert.Empty(host.ContentSpace.ContentGroup.Items);
            });
        }
    }
}
