// Stand-in for the recorder server and its database, run in process: it loads individuals,
// recordings and scorecards from a plain data file (recorder-data.txt), runs ad hoc scorecard
// searches sent in the wire protocol, serves forms, recordings and user rights, and sends
// FormChanged / FormDeleted notifications to every watching recordings manager when a scorecard
// is changed or deleted. The license server stand-in is here too, and it always refuses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using PELMEDEX.IceLib.Data.TransactionBuilder;
using PELMEDEX.IceLib.QualityManagement;
using PELMEDEX.Recorder.Cafe.Resources.DB;
using PELMEDEX.Recorder.Shared.DB;
using PELMEDEX.Recorder.Transactions;

namespace PELMEDEX.Recorder.Server
{
    /// <summary>The license server: no license is granted, whatever is asked.</summary>
    public static class LicenseServer
    {
        public static bool Allows(string license)
        {
            return false;
        }
    }

    public class Individual
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public bool OverrideFinishedForms { get; set; }
    }

    public class RecorderServer
    {
        const int TermValueCount = 11;

        readonly Dictionary<Guid, RecordingMedia> _recordings = new Dictionary<Guid, RecordingMedia>();
        readonly Dictionary<Guid, QuestionnaireForm2_t> _forms = new Dictionary<Guid, QuestionnaireForm2_t>();
        readonly Dictionary<Guid, int> _rights = new Dictionary<Guid, int>();
        readonly Dictionary<Guid, List<Guid>> _searches = new Dictionary<Guid, List<Guid>>();
        readonly List<QualityManagementRecordingsManager> _watchers = new List<QualityManagementRecordingsManager>();
        readonly object _lock = new object();

        public RecorderServer()
        {
            Individuals = new List<Individual>();
        }

        public List<Individual> Individuals { get; private set; }
        /// <summary>The individual the data file marks as the one who signs in.</summary>
        public string SessionUserId { get; private set; }

        #region data file
        /// <summary>
        /// Lines of '|'-separated fields, '#' for comments; dates are whole days before today, so
        /// the same searches find the same rows on any day.
        /// </summary>
        public static RecorderServer Load(string path)
        {
            RecorderServer server = new RecorderServer();
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                    continue;
                string[] f = line.Split('|').Select(field => field.Trim()).ToArray();
                switch (f[0])
                {
                    case "user":
                        server.Individuals.Add(new Individual { Id = f[1], DisplayName = f[2], OverrideFinishedForms = f.Skip(3).Contains("override-finished") });
                        if (f.Skip(3).Contains("session"))
                            server.SessionUserId = f[1];
                        break;
                    case "recording":
                        RecordingMedia recording = new RecordingMedia
                        {
                            recordingId = new Guid(f[1]),
                            mediaType = (int)(DBMediaTypes.Ordinals)Enum.Parse(typeof(DBMediaTypes.Ordinals), f[2]),
                            durationSeconds = Int(f[3]),
                            localPartyName = f[4],
                            recordingDate = DaysAgo(f[5], 8)
                        };
                        server._recordings[recording.recordingId] = recording;
                        break;
                    case "scorecard":
                        QuestionnaireForm2_t form = new QuestionnaireForm2_t
                        {
                            qFormId = new Guid(f[1]),
                            recordingId = new Guid(f[2]),
                            directoryName = f[3],
                            questionnaireName = f[4],
                            scoringIndivId = f[5],
                            targetIndivId = f[6],
                            scoringState = IRDBScoringState.Parse(f[7]),
                            score = Int(f[8]),
                            minScore = Int(f[9]),
                            maxScore = Int(f[10]),
                            version = Int(f[11]),
                            scoringDate = DaysAgo(f[12], 9),
                            signoffComments_NULL_ = true,
                            isFailed_NULL_ = true,
                            signoffState_NULL_ = true
                        };
                        server._forms[form.qFormId] = form;
                        server._rights[form.qFormId] = Int(f[13]);
                        break;
                    default:
                        throw new FormatException("unknown record '" + f[0] + "' in " + path);
                }
            }
            return server;
        }//end of Load

        static int Int(string text)
        {
            return int.Parse(text, CultureInfo.InvariantCulture);
        }

        static DateTime DaysAgo(string days, int hour)
        {
            return DateTime.Today.AddDays(-Int(days)).AddHours(hour).ToUniversalTime();
        }
        #endregion

        #region reads
        public Individual FindIndividual(string id)
        {
            return Individuals.FirstOrDefault(individual => individual.Id == id);
        }

        /// <summary>A copy, so what the caller holds is not changed by later updates.</summary>
        public QuestionnaireForm2_t GetForm(Guid formId)
        {
            lock (_lock)
            {
                QuestionnaireForm2_t form;
                return _forms.TryGetValue(formId, out form) ? form.Copy() : null;
            }
        }

        public RecordingMedia GetRecording(Guid recordingId)
        {
            RecordingMedia recording;
            return _recordings.TryGetValue(recordingId, out recording) ? recording : null;
        }

        public int GetRights(Guid formId)
        {
            lock (_lock)
            {
                int rights;
                return _rights.TryGetValue(formId, out rights) ? rights : 0;
            }
        }

        /// <summary>The forms a search found that still exist; null for an unknown search id.</summary>
        public List<QuestionnaireForm2_t> GetResults(Guid searchId)
        {
            lock (_lock)
            {
                List<Guid> formIds;
                if (!_searches.TryGetValue(searchId, out formIds))
                    return null;
                return formIds.Where(_forms.ContainsKey).Select(id => _forms[id].Copy()).ToList();
            }
        }
        #endregion

        #region search
        class Term
        {
            public string Conjunction;
            public Func<QuestionnaireForm2_t, bool> Matches;
            public Guid GroupId;
            public List<Term> Members;
        }

        /// <summary>
        /// Decodes the request (a term count, then per term: search type, group opener id, group id,
        /// conjunction, attribute, field, operator, string, integer, start and end date), evaluates
        /// the terms against every scorecard, keeps at most maxResults, newest scoring date first,
        /// and returns the new search's id.
        /// </summary>
        public Guid ExecuteSearch(string data, string timezoneId, int maxResults)
        {
            List<object> values = MultiObjectWireProtocol.Decode(data);
            long count = (long)values[0];
            if (values.Count != 1 + count * TermValueCount)
                throw new FormatException("expected " + count + " terms of " + TermValueCount + " values");

            List<Term> terms = new List<Term>();
            for (int i = 0; i < count; i++)
            {
                object[] v = values.Skip(1 + i * TermValueCount).Take(TermValueCount).ToArray();
                if (!Equals(v[0], IRSearchTranTypes.Scorecard))
                    throw new FormatException("not a scorecard search term: " + v[0]);
                Term term = new Term { Conjunction = (string)v[3] };
                if (v[1] is Guid)
                {
                    term.GroupId = (Guid)v[1];
                    term.Members = new List<Term>();
                    terms.Add(term);
                    continue;
                }
                term.Matches = Predicate((string)v[4], (string)v[6], (string)v[7], v[8] as long?, v[9] as DateTime?, v[10] as DateTime?);
                Term group = v[2] is Guid ? terms.LastOrDefault(t => t.Members != null && t.GroupId == (Guid)v[2]) : null;
                (group != null ? group.Members : terms).Add(term);
            }

            lock (_lock)
            {
                Guid searchId = Guid.NewGuid();
                _searches[searchId] = _forms.Values.Where(form => Evaluate(terms, form))
                    .OrderByDescending(form => form.scoringDate).Take(maxResults).Select(form => form.qFormId).ToList();
                return searchId;
            }
        }//end of ExecuteSearch

        /// <summary>Left to right, each term joined to what came before by its own conjunction; an empty group matches all.</summary>
        static bool Evaluate(List<Term> terms, QuestionnaireForm2_t form)
        {
            bool result = true;
            for (int i = 0; i < terms.Count; i++)
            {
                bool match = terms[i].Members != null ? Evaluate(terms[i].Members, form) : terms[i].Matches(form);
                result = i == 0 ? match
                    : string.Equals(terms[i].Conjunction, IRSearchConjuctions.OR, StringComparison.OrdinalIgnoreCase) ? result || match : result && match;
            }
            return result;
        }

        Func<QuestionnaireForm2_t, bool> Predicate(string attribute, string op, string text, long? number, DateTime? start, DateTime? end)
        {
            if (attribute == IRSearchAttributeNames.SCORING_STATUS && op == IRSearchOperators.EQUAL)
                return form => string.Equals(IRDBScoringState.GetStr(form.scoringState), text, StringComparison.OrdinalIgnoreCase);
            if (attribute == IRSearchAttributeNames.QN_SCORING_USER && op == IRSearchOperators.EQUAL)
                return form => form.scoringIndivId == text;

            Func<QuestionnaireForm2_t, DateTime> date;
            if (attribute == IRSearchAttributeNames.QFORM_SCORINGDATE)
                date = form => form.scoringDate.ToLocalTime();
            else if (attribute == IRSearchAttributeNames.RECORDING_DATE)
                date = form => _recordings[form.recordingId].recordingDate.ToLocalTime();
            else
                throw new FormatException("unknown search attribute " + attribute);

            // Relative to today: before the start of the day that is the given number of days on.
            if (op == IRSearchOperators.BEFORE && text == IRSearchRelativeDate.DBEnumValues.Today && number.HasValue)
                return form => date(form) < DateTime.Today.AddDays(number.Value);
            if (op == IRSearchOperators.BETWEEN)
                return form => (!start.HasValue || date(form) >= start.Value) && (!end.HasValue || date(form) <= end.Value);
            throw new FormatException("unknown date term " + op + " " + text);
        }
        #endregion

        #region changes and notifications
        public void Watch(QualityManagementRecordingsManager watcher)
        {
            lock (_watchers)
            {
                if (!_watchers.Contains(watcher))
                    _watchers.Add(watcher);
            }
        }

        public void Unwatch(QualityManagementRecordingsManager watcher)
        {
            lock (_watchers)
                _watchers.Remove(watcher);
        }

        /// <summary>Sets a scorecard's status and score, bumps its version and notifies the watchers.</summary>
        public bool ChangeScorecard(Guid formId, int scoringState, int score)
        {
            QuestionnaireForm2_t form;
            lock (_lock)
            {
                if (!_forms.TryGetValue(formId, out form))
                    return false;
                form.scoringState = scoringState;
                form.score = score;
                form.version++;
            }
            Notify(RecorderDatabaseNotificationType.FormChanged, form);
            return true;
        }

        public bool DeleteScorecard(Guid formId)
        {
            QuestionnaireForm2_t form;
            lock (_lock)
            {
                if (!_forms.TryGetValue(formId, out form))
                    return false;
                _forms.Remove(formId);
                form.version++;
            }
            Notify(RecorderDatabaseNotificationType.FormDeleted, form);
            return true;
        }

        /// <summary>Each watcher hears of it on a thread pool thread, as a server notification arrives.</summary>
        void Notify(RecorderDatabaseNotificationType type, QuestionnaireForm2_t form)
        {
            RecorderDatabaseUpdateEventArgs args = new RecorderDatabaseUpdateEventArgs
            {
                NotificationClass = type,
                QnId = form.qFormId.ToString(),
                ObjectId = form.qFormId.ToString(),
                RecordingId = form.recordingId.ToString(),
                Version = form.version.ToString(CultureInfo.InvariantCulture)
            };
            lock (_watchers)
            {
                foreach (QualityManagementRecordingsManager watcher in _watchers)
                {
                    QualityManagementRecordingsManager target = watcher;
                    ThreadPool.QueueUserWorkItem(state => target.Notify(args));
                }
            }
        }
        #endregion
    }//end of class RecorderServer
}
