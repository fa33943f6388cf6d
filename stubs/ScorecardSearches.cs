// Stand-in for the vendor's scorecard search results: the column keys, the arguments of a request
// to score or play, and the results grid, which binds a search's table (its columns exist from
// construction), clears, shows a loading veil, finds rows and forms, and asks to score the
// double-clicked row.
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using PELMEDEX.Cafe.Interface.Connection;
using PELMEDEX.Cafe.Interface.Services;
using PELMEDEX.Documentation;
using PELMEDEX.Recorder.Cafe.Resources.Security;
using PELMEDEX.Recorder.Transactions;
using PELMEDEX.ScorecardSearches.DBTrannet;

namespace PELMEDEX.Recorder.Cafe.Searches.ScorecardSearches
{
    public enum ScorecardViewResults
    {
        Score,
        AddRecording
    }

    public class ScorecardEventArgs : EventArgs
    {
        [Flags]
        public enum ViewResultTypes
        {
            Scorecard = 0x1,
            Recording = 0x2
        }

        /// <summary>Score asks for the scorecard and its recording; AddRecording for the recording only.</summary>
        public ScorecardEventArgs(ScorecardViewResults viewResults, QuestionnaireForm2_t scorecard, string recordingTitle, IRRightsMask recordingRightsMask)
        {
            ViewResults = viewResults == ScorecardViewResults.Score ? ViewResultTypes.Scorecard | ViewResultTypes.Recording : ViewResultTypes.Recording;
            Scorecard = scorecard;
            RecordingTitle = recordingTitle;
            RecordingRightsMask = recordingRightsMask;
        }

        public ViewResultTypes ViewResults { get; private set; }
        public QuestionnaireForm2_t Scorecard { get; set; }
        public string RecordingTitle { get; set; }
        public IRRightsMask RecordingRightsMask { get; private set; }
        public object State { get; set; }
    }

    public static class ScorecardSearchDataColumnKeys
    {
        public const string AssignedPolicyName = "AssignedPolicyName";
        public const string CriticalScore = "CriticalScore";
        public const string CriticalScoreDisplay = "CriticalScoreDisplay";
        public const string DirectoryName = "DirectoryName";
        public const string HasSignoffComments = "HasSignoffComments";
        public const string HasSignoffCommentsDisplay = "HasSignoffCommentsDisplay";
        public const string IsFailed = "IsFailed";
        public const string MarkedForCalibration = "MarkedForCalibration";
        public const string MaxScore = "MaxScore";
        public const string MinScore = "MinScore";
        public const string NonCriticalMaxScore = "NonCriticalMaxScore";
        public const string NonCriticalMinScore = "NonCriticalMinScore";
        public const string NonCriticalScore = "NonCriticalScore";
        public const string NonCriticalScoreDisplay = "NonCriticalScoreDisplay";
        public const string NumAnsweredCritical = "NumAnsweredCritical";
        public const string NumPositivelyAnsweredCritical = "NumPositivelyAnsweredCritical";
        public const string PassedFailedDisplay = "PassedFailedDisplay";
        public const string QuestionnaireId = "QuestionnaireId";
        public const string QuestionnaireName = "QuestionnaireName";
        public const string RankName = "RankName";
        public const string RecordingDate = "RecordingDate";
        public const string RecordingDateTimeDisplay = "RecordingDateTimeDisplay";
        public const string RightsMask = "RightsMask";
        public const string Score = "Score";
        public const string ScoredObject = "ScoredObject";
        public const string ScoredUser = "ScoredUser";
        public const string ScoredUserDisplayName = "ScoredUserDisplayName";
        public const string ScorePercentageDisplay = "ScorePercentageDisplay";
        public const string ScoringDateTimeDisplay = "ScoringDateTimeDisplay";
        public const string ScoringDateTimeUTC = "ScoringDateTimeUTC";
        public const string ScoringStateDisplayName = "ScoringStateDisplayName";
        public const string ScoringUser = "ScoringUser";
        public const string ScoringUserDisplayName = "ScoringUserDisplayName";
        public const string SignoffState = "SignoffState";
        public const string SignoffStateDisplay = "SignoffStateDisplay";
        public const string Status = "Status";
        public const string UsingForCalibrationDisplay = "UsingForCalibrationDisplay";
        public const string Version = "Version";

        /// <summary>Every key, in declaration order.</summary>
        public static string[] All
        {
            get { return typeof(ScorecardSearchDataColumnKeys).GetFields().Where(field => field.IsLiteral).Select(field => (string)field.GetValue(null)).ToArray(); }
        }
    }//end of class ScorecardSearchDataColumnKeys

    public class ScorecardSearchResultsDataGrid : UserControl
    {
        public class ResultData
        {
            public ResultData(QuestionnaireForm2_t qForm, object tag)
            {
                QForm = qForm;
                Tag = tag;
            }

            public QuestionnaireForm2_t QForm { get; set; }
            public object Tag { get; set; }
        }

        readonly UltraGrid _grid = new UltraGrid { Dock = DockStyle.Fill };
        readonly Label _header = new Label { Dock = DockStyle.Top, Text = "Scorecards", Height = 20 };
        readonly Label _veil = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, BackColor = SystemColors.Control, Visible = false };
        DataTable _results;

        /// <summary>Columns come from the results table; the display columns and a few keys show, the rest start hidden.</summary>
        public ScorecardSearchResultsDataGrid()
        {
            Controls.Add(_veil);
            Controls.Add(_grid);
            Controls.Add(_header);
            foreach (DataColumn column in Transaction.CreateResultsTable().Columns)
            {
                DataGridViewColumn gridColumn = column.DataType == typeof(Image) ? (DataGridViewColumn)new DataGridViewImageColumn() : new DataGridViewTextBoxColumn();
                gridColumn.Name = gridColumn.DataPropertyName = column.ColumnName;
                gridColumn.HeaderText = Regex.Replace(column.ColumnName.Replace("DisplayName", string.Empty).Replace("Display", string.Empty), @"\B([A-Z])", " $1");
                gridColumn.Visible = column.ColumnName.EndsWith("Display") || column.ColumnName.EndsWith("DisplayName") ||
                    new[] { ScorecardSearchDataColumnKeys.DirectoryName, ScorecardSearchDataColumnKeys.QuestionnaireName, ScorecardSearchDataColumnKeys.ScoredObject }.Contains(column.ColumnName);
                _grid.Grid.Columns.Add(gridColumn);
            }
            _grid.Grid.CellDoubleClick += (sender, e) =>
            {
                if (e.RowIndex >= 0)
                    OnViewScorecard(new UltraGridRow(_grid.Grid.Rows[e.RowIndex]));
            };
            LoadResults(null);
        }

        public bool AllowRecordingsDisplayed { get; set; }
        public bool AllowScorecardsDisplayed { get; set; }
        public bool DisplayModeOnly { get; set; }
        public int MaxResults { get; set; }
        public object Search { get; set; }
        public IHelpTopicReference HelpId { get; set; }
        public UltraGrid ResultsGrid { get { return _grid; } }

        public event EventHandler<ScorecardEventArgs> ViewScorecard;

        public void DisplayHeader(bool display)
        {
            _header.Visible = display;
        }

        public void DisplayLoadingVeil(bool display, string message)
        {
            _veil.Text = message;
            _veil.Visible = display;
            if (display)
                _veil.BringToFront();
        }

        /// <summary>Binds the table; null binds an empty one. Either way the veil comes down.</summary>
        public void LoadResults(DataTable results)
        {
            _results = results ?? Transaction.CreateResultsTable();
            _grid.Grid.DataSource = _results;
            DisplayLoadingVeil(false, null);
        }

        public DataRow FindScorecardRow(string qFormId)
        {
            return _results.Rows.Cast<DataRow>().FirstOrDefault(row => row.RowState != DataRowState.Deleted &&
                string.Equals(row[ScorecardSearchDataColumnKeys.QuestionnaireId].ToString(), qFormId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The row's form, read again from the server.</summary>
        public QuestionnaireForm2_t GetQFormFromRow(UltraGridRow row)
        {
            RecorderDBTransaction transaction = new RecorderDBTransaction(ServicesManager.Get<IICSessionService>().Session);
            return transaction.GetQuestionnaireFormById(new Guid(row.Cells[ScorecardSearchDataColumnKeys.QuestionnaireId].Value.ToString()));
        }

        void OnViewScorecard(UltraGridRow row)
        {
            int rights;
            int.TryParse(row.Cells[ScorecardSearchDataColumnKeys.RightsMask].Value.ToString(), out rights);
            EventsHelper.Raise(ViewScorecard, this, new ScorecardEventArgs(ScorecardViewResults.Score, GetQFormFromRow(row), null, (IRRightsMask)rights));
        }
    }//end of class ScorecardSearchResultsDataGrid
}
