// Stand-in for the vendor's recorder client controls and resources: the dialog base form, license
// checks (the license server stand-in refuses), user rights and individuals from the recorder
// server stand-in, scoring state and media names, and plain stand-ins for the scorecard preview,
// the report window and what only runs past the license checks (scoring window, player).
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PELMEDEX.Cafe.Interface.Connection;
using PELMEDEX.Cafe.Interface.Services;
using PELMEDEX.IceLib.Connection;
using PELMEDEX.Recorder.Cafe.Questionnaires;
using PELMEDEX.Recorder.Cafe.Resources.DB;
using PELMEDEX.Recorder.Cafe.Resources.Security;
using PELMEDEX.Recorder.Server;
using PELMEDEX.Recorder.Shared;
using PELMEDEX.Recorder.Shared.DB;
using PELMEDEX.Recorder.Shared.Playback;
using PELMEDEX.Recorder.Shared.Scorecard;
using PELMEDEX.Recorder.Transactions;

namespace PELMEDEX.Recorder.Cafe.Resources
{
    public class RecorderCafeForm : Form
    {
        public RecorderCafeForm()
        {
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
        }

        public void ShowModal()
        {
            ShowDialog();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F1)
                return PELMEDEX.Cafe.Library.Services.HelpKey.Press(this);
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }

    public static class RecorderLicenses
    {
        public static bool IsIRQualityManagementLicensed()
        {
            return LicenseServer.Allows(RecorderLicenseManagement.RecorderQMAccess);
        }

        public static bool IsIRClientLicensed()
        {
            return LicenseServer.Allows("Recorder Client");
        }
    }

    public static class RecorderResources
    {
        public static string AttributeScoringDate { get { return "Scoring Date"; } }
        public static string ErrorMaxResults { get { return "The result limit must be a whole number from {0} to {1}."; } }
        public static string ErrorMaxResultsTitle { get { return "Result Limit"; } }
    }

    /// <summary>The signed-in user's rights, read from the recorder server.</summary>
    public static class RecorderUserRights
    {
        public static bool OverrideFinishedForms { get; private set; }

        /// <summary>Binds the rights to this session's user.</summary>
        public static void InitializeSession(Session session)
        {
            RetrieveUserRights(session);
        }

        public static void RetrieveUserRights(Session session)
        {
            Individual user = session.Server.FindIndividual(session.UserId);
            OverrideFinishedForms = user != null && user.OverrideFinishedForms;
        }
    }
}

namespace PELMEDEX.Recorder.Cafe.Resources.Security
{
    [Flags]
    public enum IRRightsMask
    {
        MayScoreOrAnnotate = 0x1,
        CanBeScored = 0x2,
        MaximumClientRights = MayScoreOrAnnotate | CanBeScored
    }
}

namespace PELMEDEX.Recorder.Cafe.Resources.DB
{
    public static class IRDBRoles
    {
        public static string Unknown { get { return "Unknown"; } }
    }

    public static class IRDBScoringState
    {
        public const int Assigned = 1;
        public const int Saved = 2;
        public const int Finished = 3;
        static readonly string[] Names = { "Unknown", IRSearchQuestionnaireScoringStatus.DBEnumValues.Assigned, IRSearchQuestionnaireScoringStatus.DBEnumValues.Saved, IRSearchQuestionnaireScoringStatus.DBEnumValues.Finished };

        public static string GetStr(int scoringState)
        {
            return scoringState > 0 && scoringState < Names.Length ? Names[scoringState] : Names[0];
        }

        public static int Parse(string name)
        {
            return Math.Max(0, Array.FindIndex(Names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)));
        }
    }

    public static class IRDBScoringSignoffState
    {
        public static class DisplayValues
        {
            /// <summary>Sign-off applies to finished forms only.</summary>
            public static string GetDisplayValue(int scoringState, int signoffState)
            {
                if (scoringState != IRDBScoringState.Finished)
                    return string.Empty;
                return signoffState > 0 ? "Signed off" : "Awaiting sign-off";
            }
        }
    }

    public static class IRMediaTypes
    {
        static readonly Dictionary<DBMediaTypes.Ordinals, Image> _images = new Dictionary<DBMediaTypes.Ordinals, Image>();

        public static string GetStr(long mediaType)
        {
            return ((DBMediaTypes.Ordinals)mediaType).ToString();
        }

        /// <summary>A blank placeholder image for each media type.</summary>
        public static Image GetMediaImage(DBMediaTypes.Ordinals mediaType, bool small)
        {
            lock (_images)
            {
                Image image;
                if (!_images.TryGetValue(mediaType, out image))
                    _images[mediaType] = image = new Bitmap(small ? 16 : 32, small ? 16 : 32);
                return image;
            }
        }
    }
}

namespace PELMEDEX.Recorder.Cafe.Resources.Scorecard
{
    public enum ScorecardMode
    {
        Preview,
        Edit
    }

    /// <summary>Plain stand-in for the scorecard renderer: the form's questionnaire, status and score, and a Report button.</summary>
    public class ScorecardControl : UserControl
    {
        readonly Label _details = new Label { Dock = DockStyle.Fill };
        readonly Button _reportButton = new Button { Text = "Report", Dock = DockStyle.Bottom };

        public ScorecardControl(ScorecardMode mode, bool readOnly, Session session)
        {
            Mode = mode;
            Controls.Add(_details);
            Controls.Add(_reportButton);
            _reportButton.Click += (sender, e) => EventsHelper.Raise(RunReport, this, new EventArgs<DataSet>(ReportData()));
        }

        public event EventHandler<EventArgs<DataSet>> RunReport;

        public bool HideCloseButton { get; set; }
        public IRRightsMask RecordingRightsMask { get; set; }
        public QNScorecard Scorecard { get; set; }
        public ScorecardMode Mode { get; set; }

        public void ReloadScorecard()
        {
            QuestionnaireForm2_t form = Scorecard != null ? Scorecard.DBScorecard : null;
            _details.Text = form == null ? string.Empty : string.Format(CultureInfo.CurrentCulture, "Questionnaire: {0}\nStatus: {1}\nScore: {2} of {3}",
                form.questionnaireName, IRDBScoringState.GetStr(form.scoringState), form.score, form.maxScore);
        }

        DataSet ReportData()
        {
            DataTable table = new DataTable("Scorecard");
            table.Columns.Add("Field");
            table.Columns.Add("Value");
            QuestionnaireForm2_t form = Scorecard.DBScorecard;
            table.Rows.Add("Questionnaire", form.directoryName + "\\" + form.questionnaireName);
            table.Rows.Add("Recording", Scorecard.RecordingTitle);
            table.Rows.Add("Status", IRDBScoringState.GetStr(form.scoringState));
            table.Rows.Add("Score", form.score.ToString(CultureInfo.CurrentCulture));
            DataSet data = new DataSet("ScorecardReport");
            data.Tables.Add(table);
            return data;
        }
    }//end of class ScorecardControl

    public static class RecorderCafeScorecardForm
    {
        /// <summary>Plain stand-in, only reached past the quality management license check.</summary>
        public static object DisplayModelessScorecard(QuestionnaireForm2_t scorecard, string qnPath, string recordingTitle, IRRightsMask rightsMask)
        {
            ScorecardControl control = new ScorecardControl(ScorecardMode.Edit, false, null) { Dock = DockStyle.Fill, Scorecard = new QNScorecard(scorecard, null) { RecordingTitle = recordingTitle } };
            control.ReloadScorecard();
            Form window = new Form { Text = qnPath };
            window.Controls.Add(control);
            window.Show();
            return window;
        }

        /// <summary>Shows the report data in a window, a table at a time.</summary>
        public static void RunScorecardReport(DataSet data)
        {
            Form window = new Form { Text = "Scorecard Report", Size = new Size(420, 260) };
            foreach (DataTable table in data.Tables)
                window.Controls.Add(new DataGridView { Dock = DockStyle.Fill, DataSource = table, ReadOnly = true, AllowUserToAddRows = false });
            window.Show();
        }
    }
}

namespace PELMEDEX.Recorder.Cafe.Questionnaires
{
    /// <summary>Plain stand-in: the recordings manager only holds it.</summary>
    public class QuestionnairesManager
    {
    }
}

namespace PELMEDEX.Recorder.Cafe.Recordings
{
    /// <summary>Plain stand-in for the player; only reached past the license checks.</summary>
    public class RecordingsManager
    {
        public QuestionnairesManager QuestionnairesManager { get; set; }

        public void DisplayRecording(RecordingObject recording)
        {
        }

        public static DialogResult VerifyScoringParticipants(RecordingObject recording, QNScoringData scoringData)
        {
            return DialogResult.OK;
        }
    }
}

namespace PELMEDEX.Recorder.Cafe.Interface.Session
{
    public class RecorderIndividual
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
    }

    public static class RecorderIndividualsManager
    {
        /// <summary>The individual from the recorder server, or null.</summary>
        public static RecorderIndividual Find(string individualId, bool refresh)
        {
            Individual individual = ServicesManager.Get<IICSessionService>().Session.Server.FindIndividual(individualId);
            return individual == null ? null : new RecorderIndividual { Id = individual.Id, DisplayName = individual.DisplayName };
        }
    }
}
