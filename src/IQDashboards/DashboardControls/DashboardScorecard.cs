/*
 * Loads a scorecard's full questionnaire form and its recording off the UI thread, then shows the
 * scorecard, the recording, or both. ViewScorecard hands the args to a BackgroundWorker. The
 * DoWork handler fetches the form by id, builds a RecordingObject from the recording media and
 * stores it in args.State. The completion handler reads that state back, checks licensing,
 * verifies the scoring participants and opens the views. One RecordingsManager is created on first
 * use and kept in a static field for later recordings.
 */
using System.ComponentModel;

using PELMEDEX.Cafe.ICSessionServiceModule;
using PELMEDEX.Cafe.Interface.Connection;
using PELMEDEX.Cafe.Interface.Services;

using PELMEDEX.Recorder.Cafe.Recordings;
using PELMEDEX.Recorder.Cafe.Resources;
using PELMEDEX.Recorder.Cafe.Resources.Scorecard;
using PELMEDEX.Recorder.Cafe.Searches.ScorecardSearches;
using PELMEDEX.Recorder.Shared.Scorecard;
using PELMEDEX.Recorder.Shared.Playback;
using PELMEDEX.Recorder.Shared.DB;
using PELMEDEX.Recorder.Transactions;

namespace PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls
{
	public class DashboardScorecard
	{
		#region Private Members

		static RecordingsManager _RecordingsManager = null;

		#endregion

		#region Public Methods

		public static void ViewScorecard(ScorecardEventArgs args)
		{
			try
			{
				// Requests with no args or no Scorecard are dropped without a trace; the worker
				// needs the scorecard's qFormId.
				if (args != null && args.Scorecard != null)
				{
					BackgroundWorker bw = new BackgroundWorker();
					bw.DoWork += ScorecardRecordingDoWork;
					bw.RunWorkerCompleted += ScorecardRecordingRunWorkerCompleted;
					// Only the args object crosses threads, and it returns as e.Result with State
					// filled in.
					bw.RunWorkerAsync(args);
				}
			}
			catch (System.Exception ex)
			{
				TraceTopics.InteractionQuality.exception(ex);
			}
		}

		#endregion

		#region Private Events and Methods

		static void ScorecardRecordingRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				// Exceptions thrown in DoWork arrive here as e.Error, not in ViewScorecard's
				// catch, because that work runs after RunWorkerAsync has returned.
				if (e.Error != null)
					TraceTopics.InteractionQuality.exception(e.Error, "error occurred in background worker; not displaying scoreard or recording");
				else if (e.Cancelled)
					TraceTopics.InteractionQuality.error("background work was cancelled; taking no further action");
				else if (!(e.Result is ScorecardEventArgs))
					TraceTopics.InteractionQuality.warning("Args to ScorecardRecordingRunWorkerCompleted are null or not of type ScorecardEventArgs");
				else
				{
					ScorecardEventArgs args = e.Result as ScorecardEventArgs;
					RecordingObject ro = args.State as RecordingObject;

					//display the scorecard
					if ((args.ViewResults & ScorecardEventArgs.ViewResultTypes.Scorecard) != 0)
					{
						// A missing license returns from the whole handler, so a requested
						// recording is not shown either.
						if (!RecorderLicenses.IsIRQualityManagementLicensed())
						{
							TraceTopics.InteractionQuality.warning("IsIRQualityManagementLicensed return false; cannot modify the scorecard; taking no further action");
							return;
						}

						QNScoringData qnd = QNScoringData.ProcessFormScoringData(args.Scorecard,
							ServicesManager.Get<IICSessionService>().Session);
						// A non-OK result also returns early and skips the recording step.
						System.Windows.Forms.DialogResult result = RecordingsManager.VerifyScoringParticipants(ro, qnd);
						if (result != System.Windows.Forms.DialogResult.OK)
						{
							TraceTopics.InteractionQuality.warning("VerifyScoringParticipants returned={}; unable to display the scorecard and taking no further action",
								result.ToString());
							return;
						}
						// A null form ends the handler here, so the recording is skipped as well.
						if (RecorderCafeScorecardForm.DisplayModelessScorecard(args.Scorecard, qnd.QNPath, args.RecordingTitle,
							args.RecordingRightsMask) == null)
						{
							TraceTopics.InteractionQuality.warning("RecorderCafeScorecardForm.DisplayModelessScorecard returned null; unable to display the scorecard and taking no further action");
							return;
						}
					}

					//display the recording
					if ((args.ViewResults & ScorecardEventArgs.ViewResultTypes.Recording) != 0 && RecorderLicenses.IsIRClientLicensed())
					{
						// The manager and its QuestionnairesManager are built once and reused by
						// later completions.
						if (_RecordingsManager == null)
						{
							_RecordingsManager = new RecordingsManager();
							_RecordingsManager.QuestionnairesManager = new PELMEDEX.Recorder.Cafe.Questionnaires.QuestionnairesManager();
						}
						_RecordingsManager.DisplayRecording(ro);
					}
				}
			}
			catch (System.Exception ex)
			{
				TraceTopics.InteractionQuality.exception(ex);
			}
		}

		static void ScorecardRecordingDoWork(object sender, DoWorkEventArgs e)
		{
			ScorecardEventArgs args = e.Argument as ScorecardEventArgs;

			if (args != null)
			{
				// This runs on the worker thread, and every lookup below goes through this one
				// transaction on the current session.
				RecorderDBTransaction rrdbt = new RecorderDBTransaction(ServicesManager.Get<IICSessionService>().Session);

				//call to get the full scorecard data
				args.Scorecard = rrdbt.GetQuestionnaireFormById(args.Scorecard.qFormId);

				//load the recording info into PlaybackRecording-based object
				RecordingMediaInfo rmi = rrdbt.GetRecordingMedia(args.Scorecard.recordingId);
				// The recording id is read from the freshly loaded form, so the form lookup must
				// come first.
				RecordingObject ro = new RecordingObject()
				{
					RecordingId = args.Scorecard.recordingId,
					DBRecording = rmi.recordingMedia,
					DBRelatedRecordingVector = rmi.relatedRecordingVector,
					Type = (DBMediaTypes.Ordinals)rmi.recordingMedia.mediaType,
					DBSnippetPolicyRelatedRecordingsVector = rrdbt.GetRelatedSnippetPolicyRecordings(rmi.recordingMedia),
				};

				// A blank or whitespace title is replaced by one formatted from the recording; a
				// given title is kept, and the object ends up with the same title either way.
				if (string.IsNullOrWhiteSpace(args.RecordingTitle))
					args.RecordingTitle = ro.RecordingTitle = ro.FormatRecordingTitle(null);
				ro.RecordingTitle = args.RecordingTitle;
				ro.RightsMask = args.RecordingRightsMask;		
				ro.GetParticipants();
				
				args.State = ro;
				e.Result = args;
			}
		}

		#endregion
	}
}
