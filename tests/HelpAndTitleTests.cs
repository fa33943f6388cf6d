/*
 * Checks F1 help and user titles for the Recordings to Score view. HelpShown reads the text of the
 * newest open form titled Help and closes that form, so each press is read from a fresh window.
 * The tests compare that text after a press on the dialog and after one on the created view's
 * result-limit box. They also set a user title on the single content view.
 */
using System.Linq;
using System.Windows.Forms;
using PELMEDEX.Cafe.Host;
using PELMEDEX.Cafe.Library.Content;
using PELMEDEX.Cafe.Library.Services;
using PELMEDEX.Interaction.Quality.IQRegisteredViews;
using Xunit;

namespace PELMEDEX.Interaction.Quality.Tests
{
    /// <summary>F1 shows the attributes help topic; a user title becomes the view's title.</summary>
    public class HelpAndTitleTests
    {
        static string HelpShown()
        {
            // LastOrDefault takes the newest Help window and gives null when none opened, so the
            // method then returns null instead of throwing.
            Form help = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Text == "Help");
            string text = help == null ? null : help.Controls[0].Text;
            if (help != null)
                help.Close();
            return text;
        }

        [Fact]
        public void F1OnTheDialogOrTheAttributesShowsTheAttributesHelpTopic()
        {
            Ui.Run(() =>
            {
                CafeHost host = Ui.StartHost();
                MainWindow window = Ui.Show(host);
                string fromDialog = null;
                IQRecordingsToScoreRegisteredView view = Ui.CreateView(host, form =>
                {
                    HelpKey.Press(form);
                    fromDialog = HelpShown();
                });
                Assert.Equal("Quality_Manager_Help.chm\nIQM_Recordings_to_Score_View_Attributes (102)", fromDialog);

                // Focusing a control inside the view sends the window's F1 to the view, and the
                // view must name the same attributes topic as the dialog.
                window.ActiveControl = Ui.Find<TextBox>(view, "_maxResultsNumericTextBox");
                Assert.True(HelpKey.Press(window));
                Assert.Equal("Quality_Manager_Help.chm\nIQM_Recordings_to_Score_View_Attributes (102)", HelpShown());
            });
        }

        [Fact]
        public void AUserTitleBecomesTheViewsTitle()
        {
            Ui.Run(() =>
            {
                CafeHost host = Ui.StartHost();
                Ui.Show(host);
                Ui.CreateView(host);
                CafeContentView contentView = host.ContentSpace.ContentGroup.Items.Single();
                contentView.UserTitle = "Alex's queue";
                Assert.Equal("Alex's queue", contentView.Title);
            });
        }
    }
}
