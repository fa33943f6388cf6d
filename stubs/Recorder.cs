// Stand-in for the vendor's recorder client library (shared types, database constants, playback
// objects, scorecards, transactions and the scorecard search transaction). Everything that reads
// data asks the recorder server stand-in through the session; the license checks ask the license
// server stand-in, which refuses.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using PELMEDEX.Cafe.Interface.Services;
using PELMEDEX.Cafe.Interface.Connection;
using PELMEDEX.IceLib.Connection;
using PELMEDEX.Recorder.Cafe.Resources;
using PELMEDEX.Recorder.Cafe.Resources.DB;
using PELMEDEX.Recorder.Cafe.Resources.Security;
using PELMEDEX.Recorder.Cafe.Searches.ScorecardSearches;
using PELMEDEX.Recorder.Server;
using PELMEDEX.Recorder.Shared.DB;
using PELMEDEX.Recorder.Shared.Questionnaires;
using PELMEDEX.Recorder.Transactions;

namespace PELMEDEX.Recorder.Shared
{
    public interface IRecorderManager
    {
        void Initialize();
        void ProcessConnectionStateChanged(ConnectionStateChangedEventArgs e);
        void ProcessRecorderDatabaseUpdate(RecorderDBNotification e);
        void SetResourcesCulture(CultureInfo applicationUICulture);
        void AddNavigationCommandItems();
    }

    public class RecorderDBNotification
    {
        public RecorderDBNotification(int notificationClass, string objectId, string recordingId, string qnId, string tagAttrName, string attrValue, string version, string callerICUid)
        {
            NotificationClass = notificationClass;
            ObjectId = objectId;
            RecordingId = recordingId;
            QnId = qnId;
            TagAttrName = tagAttrName;
            AttrValue = attrValue;
            Version = version;
            CallerICUid = callerICUid;
        }

        public int NotificationClass { get; private set; }
        public string ObjectId { get; private set; }
        public string RecordingId { get; private set; }
        public string QnId { get; private set; }
        public string TagAttrName { get; private set; }
        public string AttrValue { get; private set; }
        public string Version { get; private set; }
        public string CallerICUid { get; private set; }
    }//end of class RecorderDBNotification

    public static class RecorderLicenseManagement
    {
        public static string RecorderQMAccess { get { return "Recorder Quality Management"; } }

        public static bool IsIRQualityManagementLicensed(Session session)
        {
            return LicenseServer.Allows(RecorderQMAccess);
        }
    }

    public static class RecorderSharedResources
    {
        public static string LoadingBusy { get { return "Loading..."; } }
        public static string RecordingDateTime { get { return "Recording Date"; } }
    }

    public class WeakReference<T> where T : class
    {
        readonly WeakReference _reference;

        public WeakReference(T target)
        {
            _reference = new WeakReference(target);
        }

        public T Target { get { return _reference.Target as T; } }
    }
}

namespace PELMEDEX.Recorder.Shared.DB
{
    public enum DBBoolean
    {
        False,
        True
    }

    public static class DBMediaTypes
    {
        public enum Ordinals
        {
            Unknown = 0,
            Call = 1,
            Chat = 2,
            Email = 3
        }
    }

    public static class IRDB
    {
        public static bool IsEmptyGuid(Guid id)
        {
            return id == Guid.Empty;
        }
    }

    public static class IRSearchAttributeNames
    {
        public const string SCORING_STATUS = "SCORING_STATUS";
        public const string QN_SCORING_USER = "QN_SCORING_USER";
        public const string QFORM_SCORINGDATE = "QFORM_SCORINGDATE";
        public const string RECORDING_DATE = "RECORDING_DATE";
    }

    public static class IRSearchFieldNames
    {
        public const string SCORING_STATUS = "SCORING_STATUS";
        public const string RELATIVE_DATE_TIME = "RELATIVE_DATE_TIME";
        public const string DATE_TIME_RANGE = "DATE_TIME_RANGE";
        public const string INDIVIDUAL_ID = "INDIVIDUAL_ID";
    }

    public static class IRSearchConjuctions
    {
        public const string AND = "AND";
        public const string OR = "OR";
    }

    public static class IRSearchOperators
    {
        public const string EQUAL = "=";
        public const string BEFORE = "BEFORE";
        public const string BETWEEN = "BETWEEN";
    }

    public static class IRSearchQuestionnaireScoringStatus
    {
        public static class DBEnumValues
        {
            public const string Assigned = "Assigned";
            public const string Saved = "Saved";
            public const string Finished = "Finished";
        }
    }

    public static class IRSearchRelativeDate
    {
        public static class DBEnumValues
        {
            public const string Today = "TODAY";
        }
    }

    public static class IRSearchTranTypes
    {
        public const string Scorecard = "SCORECARD";
    }
}

namespace PELMEDEX.Recorder.Shared.Playback
{
    public class RecordingObject
    {
        public Guid RecordingId { get; set; }
        /// <summary>The recording date as the results grid gave it.</summary>
        public string DateTime { get; set; }
        public RecordingMedia DBRecording { get; set; }
        public RecordingVector DBRelatedRecordingVector { get; set; }
        public RecordingVector DBSnippetPolicyRelatedRecordingsVector { get; set; }
        public DBMediaTypes.Ordinals Type { get; set; }
        public string RecordingTitle { get; set; }
        public IRRightsMask RightsMask { get; set; }
        public List<string> Participants { get; private set; }

        public bool RecordingMediaExists { get { return DBRecording != null; } }
        public string LocalPartyName { get { return DBRecording != null ? DBRecording.localPartyName : null; } }

        public string DurationDisplayString
        {
            get { return DBRecording != null ? TimeSpan.FromSeconds(DBRecording.durationSeconds).ToString(@"hh\:mm\:ss") : string.Empty; }
        }

        /// <summary>"{local party} - {recording date}"; with no party given, the recording's own.</summary>
        public string FormatRecordingTitle(string localPartyName)
        {
            if (DBRecording == null)
                return RecordingId.ToString();
            return string.Format(CultureInfo.CurrentCulture, "{0} - {1:g}", localPartyName ?? DBRecording.localPartyName, DBRecording.recordingDate.ToLocalTime());
        }

        public void GetParticipants()
        {
            if (DBRecording == null)
                GetDBRecordingData();
            Participants = DBRecording != null ? new List<string> { DBRecording.localPartyName } : new List<string>();
        }

        public void GetDBRecordingData()
        {
            DBRecording = ServicesManager.Get<IICSessionService>().Session.Server.GetRecording(RecordingId);
        }

        public static void GetDBRecordingData(List<RecordingObject> recordings)
        {
            foreach (RecordingObject recording in recordings)
                recording.GetDBRecordingData();
        }
    }//end of class RecordingObject
}

namespace PELMEDEX.Recorder.Shared.Questionnaires
{
    public static class BaseQuestionnaire
    {
        /// <summary>Where the score lies between the minimum and the maximum, in percent; 0 when they are equal.</summary>
        public static double CalculateScoringPercentage(int score, int minScore, int maxScore)
        {
            return maxScore == minScore ? 0 : (score - minScore) * 100.0 / (maxScore - minScore);
        }
    }
}

namespace PELMEDEX.Recorder.Shared.Scorecard
{
    public class QNScorecard
    {
        public QNScorecard(QuestionnaireForm2_t form, Session session)
        {
            DBScorecard = form;
        }

        public QuestionnaireForm2_t DBScorecard { get; private set; }
        public string RecordingTitle { get; set; }
        public bool IsFinished { get { return DBScorecard.scoringState == IRDBScoringState.Finished; } }
    }

    /// <summary>Plain stand-in: only reached past the quality management license check.</summary>
    public class QNScoringData
    {
        public string QNPath { get; private set; }

        public static QNScoringData ProcessFormScoringData(QuestionnaireForm2_t form, Session session)
        {
            return new QNScoringData { QNPath = form.directoryName + "\\" + form.questionnaireName };
        }
    }
}

namespace PELMEDEX.Recorder.Transactions
{
    /// <summary>A scorecard (questionnaire form) as the database holds it.</summary>
    public class QuestionnaireForm2_t
    {
        public Guid qFormId;
        public Guid recordingId;
        public string questionnaireName;
        public string directoryName;
        public int version;
        public string assignedDesc;
        public int criticalAccuracyScore;
        public string signoffComments;
        public bool signoffComments_NULL_;
        public int isFailed;
        public bool isFailed_NULL_;
        public int usingForCalibration;
        public int maxScore;
        public int minScore;
        public int score;
        public int nonCriticalMaxScore;
        public int nonCriticalMinScore;
        public int nonCriticalScore;
        public int numAnsweredCriticalQstns;
        public int numPosAnsweredCriticalQstns;
        public string rankName;
        public DateTime scoringDate;
        public string scoringIndivId;
        public string targetIndivId;
        public int scoringState;
        public int signoffState;
        public bool signoffState_NULL_;

        internal QuestionnaireForm2_t Copy()
        {
            return (QuestionnaireForm2_t)MemberwiseClone();
        }
    }//end of class QuestionnaireForm2_t

    public class RecordingMedia
    {
        public Guid recordingId;
        public int mediaType;
        public int durationSeconds;
        public string localPartyName;
        public DateTime recordingDate;
    }

    public class RecordingVector
    {
        public RecordingVector()
        {
            RecordingIds = new List<Guid>();
        }

        public List<Guid> RecordingIds { get; private set; }
    }

    public class RecordingMediaInfo
    {
        public RecordingMedia recordingMedia;
        public RecordingVector relatedRecordingVector;
    }

    public class UUID
    {
        readonly Guid _value;

        UUID(Guid value)
        {
            _value = value;
        }

        public static UUID CreateRandom()
        {
            return new UUID(Guid.NewGuid());
        }

        public Guid ToGuid()
        {
            return _value;
        }
    }

    public class DBTransactions
    {
        readonly RecorderServer _server;

        internal DBTransactions(RecorderServer server)
        {
            _server = server;
        }

        public void PELMEDEXSearch_ExecuteSearchAdHoc(string data, string timezoneId, int maxResults, ref Guid searchId)
        {
            searchId = _server.ExecuteSearch(data, timezoneId, maxResults);
        }
    }

    public class RecorderDBTransaction
    {
        readonly RecorderServer _server;

        public RecorderDBTransaction(Session session)
        {
            _server = session.Server;
        }

        public DBTransactions DBTransactions { get { return new DBTransactions(_server); } }

        public static string RetrieveTimezoneId()
        {
            return TimeZoneInfo.Local.Id;
        }

        public QuestionnaireForm2_t GetQuestionnaireFormById(Guid qFormId)
        {
            return _server.GetForm(qFormId);
        }

        /// <summary>The recording, with no related recordings: the data file has none.</summary>
        public RecordingMediaInfo GetRecordingMedia(Guid recordingId)
        {
            return new RecordingMediaInfo { recordingMedia = _server.GetRecording(recordingId), relatedRecordingVector = new RecordingVector() };
        }

        public RecordingVector GetRelatedSnippetPolicyRecordings(RecordingMedia recordingMedia)
        {
            return new RecordingVector();
        }
    }//end of class RecorderDBTransaction
}

namespace PELMEDEX.ScorecardSearches.DBTrannet
{
    /// <summary>Fetches a search's results as a table with the ScorecardSearchDataColumnKeys columns.</summary>
    public class Transaction
    {
        readonly RecorderServer _server;

        public Transaction(Session session)
        {
            _server = session.Server;
        }

        public static string ScorecardGradeFailed { get { return "Failed"; } }
        public static string ScorecardGradePassed { get { return "Passed"; } }
        public static string ScoringNoAccessDisplayName { get { return "(no access)"; } }

        public DataTable ResultsData { get; private set; }

        public bool RetrieveResults(Guid searchId)
        {
            List<QuestionnaireForm2_t> forms = _server.GetResults(searchId);
            if (forms == null)
                return false;
            DataTable table = CreateResultsTable();
            foreach (QuestionnaireForm2_t form in forms)
            {
                DataRow row = table.NewRow();
                FillRow(row, form);
                table.Rows.Add(row);
            }
            table.AcceptChanges();
            ResultsData = table;
            return true;
        }

        static readonly string[] ImageColumns = { ScorecardSearchDataColumnKeys.HasSignoffCommentsDisplay, ScorecardSearchDataColumnKeys.UsingForCalibrationDisplay };

        internal static DataTable CreateResultsTable()
        {
            DataTable table = new DataTable("Scorecards");
            foreach (string key in ScorecardSearchDataColumnKeys.All)
                table.Columns.Add(key, ImageColumns.Contains(key) ? typeof(Image) : typeof(object));
            return table;
        }

        /// <summary>Fills a row from the form, its recording and the rights the user has on it.</summary>
        void FillRow(DataRow row, QuestionnaireForm2_t form)
        {
            RecordingMedia recording = _server.GetRecording(form.recordingId);
            int rights = _server.GetRights(form.qFormId);
            bool failed = !form.isFailed_NULL_ && form.isFailed > 0;
            bool hasSignoffText = !form.signoffComments_NULL_ && !string.IsNullOrWhiteSpace(form.signoffComments);

            row[ScorecardSearchDataColumnKeys.QuestionnaireId] = form.qFormId;
            row[ScorecardSearchDataColumnKeys.QuestionnaireName] = form.questionnaireName;
            row[ScorecardSearchDataColumnKeys.DirectoryName] = form.directoryName;
            row[ScorecardSearchDataColumnKeys.RecordingDate] = recording.recordingDate;
            row[ScorecardSearchDataColumnKeys.RecordingDateTimeDisplay] = recording.recordingDate.ToLocalTime().ToString("G");
            row[ScorecardSearchDataColumnKeys.RightsMask] = rights;
            row[ScorecardSearchDataColumnKeys.AssignedPolicyName] = form.assignedDesc;
            row[ScorecardSearchDataColumnKeys.CriticalScore] = form.criticalAccuracyScore;
            row[ScorecardSearchDataColumnKeys.CriticalScoreDisplay] = form.criticalAccuracyScore / 100.0;
            row[ScorecardSearchDataColumnKeys.HasSignoffComments] = hasSignoffText;
            row[ScorecardSearchDataColumnKeys.HasSignoffCommentsDisplay] = hasSignoffText ? PELMEDEX.Client.Resources.Generic.Check.Image16 : null;
            row[ScorecardSearchDataColumnKeys.IsFailed] = failed;
            row[ScorecardSearchDataColumnKeys.PassedFailedDisplay] = failed ? ScorecardGradeFailed : ScorecardGradePassed;
            row[ScorecardSearchDataColumnKeys.MarkedForCalibration] = form.usingForCalibration;
            row[ScorecardSearchDataColumnKeys.UsingForCalibrationDisplay] = form.usingForCalibration > 0 ? PELMEDEX.Client.Resources.Generic.Check.Image16 : null;
            row[ScorecardSearchDataColumnKeys.MaxScore] = form.maxScore;
            row[ScorecardSearchDataColumnKeys.MinScore] = form.minScore;
            row[ScorecardSearchDataColumnKeys.Score] = form.score;
            row[ScorecardSearchDataColumnKeys.ScoredObject] = form.recordingId;
            row[ScorecardSearchDataColumnKeys.ScorePercentageDisplay] = BaseQuestionnaire.CalculateScoringPercentage(form.score, form.minScore, form.maxScore);
            row[ScorecardSearchDataColumnKeys.NonCriticalMaxScore] = form.nonCriticalMaxScore;
            row[ScorecardSearchDataColumnKeys.NonCriticalMinScore] = form.nonCriticalMinScore;
            row[ScorecardSearchDataColumnKeys.NonCriticalScore] = form.nonCriticalScore;
            row[ScorecardSearchDataColumnKeys.NonCriticalScoreDisplay] = BaseQuestionnaire.CalculateScoringPercentage(form.nonCriticalScore, form.nonCriticalMinScore, form.nonCriticalMaxScore);
            row[ScorecardSearchDataColumnKeys.NumAnsweredCritical] = form.numAnsweredCriticalQstns;
            row[ScorecardSearchDataColumnKeys.NumPositivelyAnsweredCritical] = form.numPosAnsweredCriticalQstns;
            row[ScorecardSearchDataColumnKeys.RankName] = form.rankName;
            row[ScorecardSearchDataColumnKeys.ScoringDateTimeUTC] = form.scoringDate;
            row[ScorecardSearchDataColumnKeys.ScoringDateTimeDisplay] = form.scoringDate.ToLocalTime().ToString("G");
            row[ScorecardSearchDataColumnKeys.ScoringUser] = form.scoringIndivId;
            row[ScorecardSearchDataColumnKeys.ScoredUser] = form.targetIndivId;
            row[ScorecardSearchDataColumnKeys.ScoredUserDisplayName] = DisplayName(form.targetIndivId, rights, IRRightsMask.CanBeScored);
            row[ScorecardSearchDataColumnKeys.ScoringUserDisplayName] = DisplayName(form.scoringIndivId, rights, IRRightsMask.MayScoreOrAnnotate);
            row[ScorecardSearchDataColumnKeys.Status] = form.scoringState;
            row[ScorecardSearchDataColumnKeys.ScoringStateDisplayName] = IRDBScoringState.GetStr(form.scoringState);
            row[ScorecardSearchDataColumnKeys.Version] = form.version;
            row[ScorecardSearchDataColumnKeys.SignoffState] = form.signoffState_NULL_ ? null : (object)form.signoffState;
            row[ScorecardSearchDataColumnKeys.SignoffStateDisplay] = form.signoffState_NULL_ ? null : IRDBScoringSignoffState.DisplayValues.GetDisplayValue(form.scoringState, form.signoffState);
        }//end of FillRow

        /// <summary>A user's name where the rights allow it, else the no-access name.</summary>
        string DisplayName(string individualId, int rights, IRRightsMask needed)
        {
            if (string.IsNullOrWhiteSpace(individualId))
                return string.Empty;
            if (((IRRightsMask)rights & needed) == 0)
                return ScoringNoAccessDisplayName;
            Individual individual = _server.FindIndividual(individualId);
            return individual == null ? string.Empty : string.IsNullOrWhiteSpace(individual.DisplayName) ? IRDBRoles.Unknown : individual.DisplayName;
        }
    }//end of class Transaction
}
