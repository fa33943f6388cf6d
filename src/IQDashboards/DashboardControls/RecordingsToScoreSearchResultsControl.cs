/*
 * Shows the results of a recordings-to-score search in a grid, next to a preview pane that holds
 * details of the selected scorecard and its recording, and takes part in the dashboard as an
 * IDashboardControl. ExecuteSearch collapses the preview and starts a BackgroundWorker. Its DoWork
 * encodes each non-empty search field into a wire-protocol parameter string, runs an ad hoc search
 * and fetches the result table. RunWorkerCompleted loads that table into the grid and raises
 * SearchResultsChanged. Selection events in the grid restart a 300 ms timer; the tick turns the
 * selected row into a ScorecardResultsData and passes it to ScorecardSelected, which keeps it as
 * _activeScorecard and fills the labels and the reused ScorecardControl. Recorder database
 * notifications are moved to the UI thread and then refresh or remove the grid rows of forms that
 * changed or were deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using PELMEDEX.Cafe.Interface.Connection;
using PELMEDEX.Cafe.Interface.Services;
using PELMEDEX.Client.Resources.Generic;
using PELMEDEX.Common;
using PELMEDEX.IceLib.Connection;
using PELMEDEX.IceLib.Data.TransactionBuilder;
using PELMEDEX.IceLib.QualityManagement;
using PELMEDEX.Interaction.Quality.IQDashboards.DashboardControl;
using PELMEDEX.Recorder.Cafe.Interface.Session;
using PELMEDEX.Recorder.Cafe.Questionnaires;
using PELMEDEX.Recorder.Cafe.Recordings;
using PELMEDEX.Recorder.Cafe.Resources;
using PELMEDEX.Recorder.Cafe.Resources.DB;
using PELMEDEX.Recorder.Cafe.Resources.Scorecard;
using PELMEDEX.Recorder.Cafe.Resources.Security;
using PELMEDEX.Recorder.Cafe.Searches;
using PELMEDEX.Recorder.Cafe.Searches.ScorecardSearches;
using PELMEDEX.Recorder.Shared;
using PELMEDEX.Recorder.Shared.DB;
using PELMEDEX.Recorder.Shared.Playback;
using PELMEDEX.Recorder.Shared.Questionnaires;
using PELMEDEX.Recorder.Shared.Scorecard;
using PELMEDEX.Recorder.Transactions;
using ScorecardViewResults = PELMEDEX.Recorder.Cafe.Searches.ScorecardSearches.ScorecardViewResults;

namespace PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls
{
    public partial class RecordingsToScoreSearchResultsControl : UserControl, IDashboardControl
    {
        /// <summary>
        /// Fixed value returned by Id, which identifies this control to the dashboard.
        /// </summary>
        private static readonly string RecordingsToScoreSearchResultsId = "RecordingsToScore.SearchResultsControl";

        /// <summary>
        /// Text for the grid's loading veil; ExecuteSearch passes it to DisplayLoadingVeil while
        /// the worker runs.
        /// </summary>
        private static readonly string ExecutingSearchMessage = PELMEDEX.Recorder.Cafe.Searches.Searches.ExecutingSearchMessage;
        /// <summary>
        /// Format string used by SetScorecardHeader, given two arguments: the scoring state display
        /// name, then the directory and questionnaire name joined by the platform directory
        /// separator.
        /// </summary>
        private static readonly string ScorecardStatuswithPath = IQResources.ScorecardStatuswithPath;
        private static readonly string ActiveScorecardDeleted = IQResources.ActiveScorecardDeleted;
        private static readonly string ActiveScorecardDeletedTitle = IQResources.ActiveScorecardDeletedTitle;

        /// <summary>
        /// Preview control, created by the first ScorecardSelected call that has a usable selection
        /// and reused after that. It is null until then, so code that hides it checks for null
        /// first.
        /// </summary>
        private ScorecardControl _scorecardControl;

        /// <summary>
        /// Last search passed to ExecuteSearch; the parameterless overload runs it again.
        /// ExecuteSearch returns early while its SearchAttributes is null or empty.
        /// </summary>
        private RecordingsToScoreSearch _search = new RecordingsToScoreSearch();
        /// <summary>
        /// Selection currently shown in the details panel, set only by ScorecardSelected (null
        /// clears it). Database notifications compare its QFormId with the ids of changed or
        /// deleted forms.
        /// </summary>
        private ScorecardResultsData _activeScorecard;
        /// <summary>
        /// Read when a selection is shown and when a search completes, to decide whether Panel2 is
        /// expanded and whether the form is loaded into the preview.
        /// </summary>
        private bool _displayScorecardPreview = true;
        /// <summary>
        /// Worker started by the latest ExecuteSearch. RunWorkerCompleted compares its sender with
        /// this field and drops any other worker's results.
        /// </summary>
        private BackgroundWorker _searchWorker;

        /// <summary>
        /// Carries the grid row count. It is raised after a search completes and after the row of a
        /// deleted form is removed.
        /// </summary>
        public event EventHandler<EventArgs<int>> SearchResultsChanged;

        #region IDashboardControl Implementation

        public string Id
        {
            get { return RecordingsToScoreSearchResultsId; }
        }

        /// <summary>
        /// No action is taken on connection state changes.
        /// </summary>
        public void ProcessConnectionStateChanged(ConnectionStateChangedEventArgs e)
        {
        }

        /// <summary>
        /// Handles recorder database notifications, which can arrive on a thread other than the UI
        /// thread. It posts itself to the UI thread, turns the notification's QnId into a form
        /// Guid, then reloads or removes matching rows. Exceptions are traced and not rethrown.
        /// </summary>
        public void ProcessRecorderDatabaseUpdate(RecorderDBNotification e)
        {
            using (TraceTopics.InteractionQuality.scope())
            {
                try
                {
                    // BeginInvoke queues the same call on the UI thread and returns at once, so
                    // the notifying thread does not wait. The queued call finds InvokeRequired
                    // false and continues past this block.
                    if(InvokeRequired)
                    {
                        TraceTopics.InteractionQuality.note("ProcessRecorderDatabaseUpdate InvokeRequired...calling BeginInvoke now");
                        MethodInvoker method = () => ProcessRecorderDatabaseUpdate(e);
                        BeginInvoke(method);
                        return;
                    }

                    // The null check comes after marshalling, so a null notification also makes
                    // one trip to the UI thread before it is ignored.
                    if (e == null)
                        return;

                    TraceTopics.InteractionQuality.note("Received the following recorder DB notification:  QnId = {} RecordingId={} Notification={} ObjectId={}", e.QnId, e.RecordingId, e.NotificationClass.ToString(), e.ObjectId);

                    // new Guid throws on a null or malformed QnId. The catch below traces the
                    // exception and no row is touched.
                    var formId = new Guid(e.QnId);

                    // Only FormChanged and FormDeleted cause work; any other notification class
                    // passes through the switch with no effect.
                    switch((RecorderDatabaseNotificationType)e.NotificationClass)
                    {
                        case RecorderDatabaseNotificationType.FormChanged:
                            // Refreshes the active scorecard, or the matching grid row, when the
                            // stored version differs from the database version.
                            ReloadChangedQuestionnaireForm(formId, true);
                            break;

                        case RecorderDatabaseNotificationType.FormDeleted:
                            // Clears the preview if this form is the active one, and deletes the
                            // form's row from the grid.
                            RemoveDeletedQuestionnaireForm(formId);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    TraceTopics.InteractionQuality.exception(ex);
                }
            }
        }

        /// <summary>
        /// View state is not kept: values passed in are ignored, and GetPersistedViewState returns
        /// null.
        /// </summary>
        public void SetPersistedViewState(object viewState)
        {
            
        }

        public object GetPersistedViewState()
        {
            return null;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Hidden from the designer's property grid.
        /// </summary>
        [Browsable(false)]
        public bool DisplayScorecardPreview
        {
            get { return _displayScorecardPreview; }
            // Setting the value collapses or expands Panel2. Turning the preview on also shows the
            // active scorecard again so the pane is filled. With no active scorecard, that call
            // only hides the details.
            set
            {
                _displayScorecardPreview = value;

                UpdateDisplayScorecardPreview(_displayScorecardPreview);

                if (_displayScorecardPreview)
                {
                    // _activeScorecard may be null; ScorecardSelected then hides the details panel
                    // and the preview control.
                    ScorecardSelected(_activeScorecard);
                }
            }
        }

        /// <summary>
        /// Gives the host direct access to the inner results grid.
        /// </summary>
        public ScorecardSearchResultsDataGrid ScorecardSearchResultsDataGrid
        {
            get { return _scorecardSearchResultsDataGrid; }
        }

        #endregion


        #region Class public methods

        /// <summary>
        /// Grid events are wired after InitializeComponent, because the grid must exist first.
        /// These settings replace the designer values: DisplayModeOnly was false there.
        /// UpdateMode.OnUpdate holds row changes until UpdateData is called, which
        /// RemoveDeletedQuestionnaireForm does.
        /// </summary>
        public RecordingsToScoreSearchResultsControl()
        {
            InitializeComponent();

            // Clears the designer text, so no title shows before a recording is selected.
            _linkLabelRecordingTitle.Text = string.Empty;

            _scorecardSearchResultsDataGrid.DisplayModeOnly = true;
            _scorecardSearchResultsDataGrid.DisplayHeader(false);
            _scorecardSearchResultsDataGrid.AllowScorecardsDisplayed = true;
            _scorecardSearchResultsDataGrid.HelpId = HelpIds.IqmRecordingsToScoreView; 

            // Cell activation and selection change both restart the same timer. A burst of clicks
            // or arrow-key moves therefore leads to one ProcessSelectionChanged, 300 ms after the
            // last event.
            _scorecardSearchResultsDataGrid.ResultsGrid.AfterCellActivate += ResultsGrid_AfterCellActivate;
            _scorecardSearchResultsDataGrid.ResultsGrid.AfterSelectChange += ResultsGrid_AfterSelectChange;
            _scorecardSearchResultsDataGrid.ResultsGrid.UpdateMode = Infragistics.Win.UltraWinGrid.UpdateMode.OnUpdate;
            // With CellSelect, a click selects a cell; GetSelectedRows maps the cell back to its
            // row.
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.CellSelect;
            // Scorecard view requests raised by the grid are passed on unchanged to
            // DashboardScorecard.
            _scorecardSearchResultsDataGrid.ViewScorecard += _scorecardSearchResultsDataGrid_ViewScorecard;

            // Runs once the grid is configured. It looks up band 0 columns by key, so those
            // columns must already exist in the grid layout.
            InitializeDataGridColumns();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The details panel starts hidden. Only ScorecardSelected shows it, once a scorecard
            // with a form is selected.
            _detailsUltraPanel.Visible = false;
        }

        /// <summary>
        /// Disposes the designer components and removes the three handlers added in the
        /// constructor, so the grid no longer holds references back to this control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (_scorecardSearchResultsDataGrid != null)
                {
                    _scorecardSearchResultsDataGrid.ResultsGrid.AfterCellActivate -= ResultsGrid_AfterCellActivate;
                    _scorecardSearchResultsDataGrid.ResultsGrid.AfterSelectChange -= ResultsGrid_AfterSelectChange;
                    _scorecardSearchResultsDataGrid.ViewScorecard -= _scorecardSearchResultsDataGrid_ViewScorecard;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises SearchResultsChanged through EventsHelper. An exception from a subscriber is
        /// traced and swallowed, so the caller goes on.
        /// </summary>
        protected virtual void OnSearchResultsChanged(int scorecardsReturned)
        {
            try
            {
                EventsHelper.Raise(SearchResultsChanged, this, new EventArgs<int>(scorecardsReturned));
            }
            catch (Exception e)
            {
                TraceTopics.InteractionQuality.exception(e);
            }
        }

        /// <summary>
        /// Sets the default layout of band 0: six score and signoff columns are hidden, the
        /// recording date is shown and kept out of the column chooser, and six columns are placed
        /// at visible positions 0 to 5.
        /// </summary>
        private void InitializeDataGridColumns()
        {
            // these fields can be displayed at any time, but will NOT be displayed
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.CriticalScoreDisplay].Hidden = true;
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.HasSignoffCommentsDisplay].Hidden = true;
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.IsFailed].Hidden = true;
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.NonCriticalScoreDisplay].Hidden = true;
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.PassedFailedDisplay].Hidden = true;
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.SignoffStateDisplay].Hidden = true;

            // these fields can be displayed at any time, but the default option is TO display them
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.RecordingDate].Hidden = false;
            // Kept out of the column chooser, so the user cannot hide the recording date from
            // there.
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.RecordingDate].ExcludeFromColumnChooser = Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;

            // VisiblePosition fixes the order from left to right: scoring time, state, directory,
            // questionnaire, recording time, scored object.
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.ScoringDateTimeDisplay].Header.VisiblePosition = 0;
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.ScoringStateDisplayName].Header.VisiblePosition = 1;
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.DirectoryName].Header.VisiblePosition = 2;
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.QuestionnaireName].Header.VisiblePosition = 3;
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.RecordingDateTimeDisplay].Header.VisiblePosition = 4;
            _scorecardSearchResultsDataGrid.ResultsGrid.DisplayLayout.Bands[0].Columns[ScorecardSearchDataColumnKeys.ScoredObject].Header.VisiblePosition = 5;
        }

        /// <summary>
        /// Runs from the timer tick, once the selection has settled. It turns exactly one selected
        /// row into a ScorecardResultsData, loads missing recording data for it and passes it to
        /// ScorecardSelected. Every other outcome passes null, which hides the details.
        /// </summary>
        private void ProcessSelectionChanged()
        {
            try
            {
                // The timer can fire while the control or the grid is being torn down, so the
                // method returns before reading grid state.
                if (IsDisposed || Disposing || _scorecardSearchResultsDataGrid.ResultsGrid.IsDisposed ||
                    _scorecardSearchResultsDataGrid.ResultsGrid.Disposing)
                    return;

                // The wait cursor covers the database call that may follow; the finally block
                // restores it on every path, including early returns.
                Cursor = Cursors.WaitCursor;

                // make sure only one item is selected
                var selectedRows = GetSelectedRows();
                
                // More than one row counts as no selection. For example, two selected rows give
                // Length 2 and clear the details, the same as zero rows.
                if (selectedRows == null || selectedRows.Length == 0 || selectedRows.Length > 1)
                {
                    ScorecardSelected(null);
                    return;
                }

                // false skips the batched database fetch. If the single recording needs data, it
                // is fetched directly below.
                var scorecardResultsData = ProcessSelectedRows(false, selectedRows);

                if (scorecardResultsData == null || scorecardResultsData.Count == 0)
                {
                    ScorecardSelected(null);
                    return;
                }
                
                // Holds one entry, since exactly one row was passed in.
                var scorecard = scorecardResultsData[0];
                // The row's ResultData Tag holds the RecordingObject that ProcessSelectedRows
                // built or reused.
                var recordingObject = scorecard.ResultData?.Tag as RecordingObject;
                if (recordingObject != null)
                {
                    // The recording is fetched from the database again when its record is missing
                    // or its media is not flagged as existing.
                    if(recordingObject.DBRecording == null || !recordingObject.RecordingMediaExists)
                    {
                        TraceTopics.InteractionQuality.note("DBRecording=null or RecordingMediaExists=false, need to query DB for recordingdata");
                        // Fills the same object that is cached in the row's Tag, so later
                        // selections of this row see the data.
                        recordingObject.GetDBRecordingData();
                    }

                    // we require this type to be of the recorder type, and it is based on xml media data
                    if (recordingObject.DBRecording != null)
                        recordingObject.Type = (DBMediaTypes.Ordinals)recordingObject.DBRecording.mediaType;
                }

                // A scorecard with no form is passed on as well; ScorecardSelected treats it like
                // null.
                ScorecardSelected(scorecard);
            }
            catch (Exception e)
            {
                TraceTopics.InteractionQuality.exception(e);
                // Any failure clears the details, so a scorecard that no longer matches the
                // selection is not left on screen.
                ScorecardSelected(null);
            }
            finally
            {
                // Runs on every path: the cursor is reset and focus goes back to the grid after
                // each selection update.
                Cursor = Cursors.Default;
                _scorecardSearchResultsDataGrid.ResultsGrid.Focus();
            }
        }

        #endregion

        #region private Class methods

        /// <summary>
        /// Finds the rows the user means, checked in this order: none if the filter row is active;
        /// the active cell's row; the selected rows; the first selected cell's row; the active row.
        /// Returns null when none of these applies, or after a traced exception.
        /// </summary>
        private UltraGridRow[] GetSelectedRows()
        {
            using (TraceTopics.InteractionQuality.scope())
            {
                try
                {
                    // we don't want you as an activerow/activecell
                    if (_scorecardSearchResultsDataGrid.ResultsGrid.Rows.FilterRow.IsActiveRow)
                    {
                        TraceTopics.InteractionQuality.status("FilterRow is the activeRow; cannot start playback");
                        return null;
                    }


                    // An active cell takes priority over the selection. Under CellSelect a clicked
                    // cell therefore gives exactly one row.
                    if (_scorecardSearchResultsDataGrid.ResultsGrid.ActiveCell != null)
                    {
                        TraceTopics.InteractionQuality.status("activeCell={} found in row={}",
                            _scorecardSearchResultsDataGrid.ResultsGrid.ActiveCell.Value,
                            _scorecardSearchResultsDataGrid.ResultsGrid.ActiveCell.Row.Cells[ScorecardSearchDataColumnKeys.QuestionnaireId].ToString());
                        return new UltraGridRow[] { _scorecardSearchResultsDataGrid.ResultsGrid.ActiveCell.Row };
                    }


                    // All selected rows are copied into a new array, so several rows can come back
                    // here. ProcessSelectionChanged treats more than one row as no selection.
                    if (_scorecardSearchResultsDataGrid.ResultsGrid.Selected != null)
                    {
                        if (_scorecardSearchResultsDataGrid.ResultsGrid.Selected.Rows != null && _scorecardSearchResultsDataGrid.ResultsGrid.Selected.Rows.Count > 0)
                        {
                            TraceTopics.InteractionQuality.status("selectedRow={} found",
                                _scorecardSearchResultsDataGrid.ResultsGrid.Selected.Rows[0].Cells[ScorecardSearchDataColumnKeys.QuestionnaireId].ToString());
                            var rows = new UltraGridRow[_scorecardSearchResultsDataGrid.ResultsGrid.Selected.Rows.Count];
                            _scorecardSearchResultsDataGrid.ResultsGrid.Selected.Rows.CopyTo(rows, 0);
                            return rows;
                        }

                        // Only the first selected cell's row is used, even when the selected cells
                        // span several rows.
                        if (_scorecardSearchResultsDataGrid.ResultsGrid.Selected.Cells != null && _scorecardSearchResultsDataGrid.ResultsGrid.Selected.Cells.Count > 0)
                        {
                            TraceTopics.InteractionQuality.status("selectedCell={} in Row={}found",
                                _scorecardSearchResultsDataGrid.ResultsGrid.Selected.Cells[0].Value.ToString(),
                                _scorecardSearchResultsDataGrid.ResultsGrid.Selected.Cells[0].Row.Cells[ScorecardSearchDataColumnKeys.QuestionnaireId].ToString());
                            return new UltraGridRow[] { _scorecardSearchResultsDataGrid.ResultsGrid.Selected.Cells[0].Row };
                        }
                    }


                    // Last option: the active row on its own.
                    if (_scorecardSearchResultsDataGrid.ResultsGrid.ActiveRow != null)
                    {
                        TraceTopics.InteractionQuality.status("activeRow={} found", _scorecardSearchResultsDataGrid.ResultsGrid.ActiveRow.Cells[ScorecardSearchDataColumnKeys.QuestionnaireId].ToString());
                        return new UltraGridRow[] { _scorecardSearchResultsDataGrid.ResultsGrid.ActiveRow };
                    }
                }
                catch (Exception e)
                {
                    TraceTopics.InteractionQuality.exception(e);
                }
            }

            // Reached when nothing is active or selected, or after an exception.
            return null;
        }

        /// <summary>
        /// Method to iterate through selected rows, generating a RecordingObject for each
        /// </summary>
        private List<ScorecardResultsData> ProcessSelectedRows(bool getdata, UltraGridRow[] selectedRows)
        {
            // For each row, reuses the ResultData cached in row.Tag. Otherwise it builds a
            // RecordingObject from the row's ScoredObject, RecordingDate and RightsMask cells,
            // then stores the data back in the Tag and pairs it with the row. When getdata is
            // true, recordings without DBRecording are fetched together. A null selectedRows falls
            // back to GetSelectedRows.
            using (TraceTopics.InteractionQuality.scope())
            {
                try
                {
                    if(selectedRows == null)
                        selectedRows = GetSelectedRows();

                    if (selectedRows == null || selectedRows.Length == 0)
                    {
                        TraceTopics.InteractionQuality.status("no selected rows in the grid; return null ScorecardResultsData list");
                        // Null, not an empty list, means there is no selection; callers check for
                        // both null and zero entries.
                        return null;
                    }

                    var results = new List<ScorecardResultsData>();
                    // Recordings that need data are collected, so the database is queried once for
                    // all of them instead of once per row.
                    var needsDataRecordings = new List<RecordingObject>();

                    TraceTopics.InteractionQuality.status("Looping through {} selected rows:", _scorecardSearchResultsDataGrid.ResultsGrid.Selected.Rows.Count);

                    foreach (var row in selectedRows)
                    {
                        ScorecardSearchResultsDataGrid.ResultData data = null;

                        if (row.Tag != null)
                        {
                            // A Tag of any other type gives null here, and a new ResultData is
                            // built below.
                            data = row.Tag as ScorecardSearchResultsDataGrid.ResultData;
                        }

                        // Cached data that has no recording gets a new RecordingObject. Cached
                        // data that already has one is reused as it is.
                        if (data == null || data.Tag == null)
                        {
                            // The ScoredObject cell must hold a Guid string. Any other value
                            // throws, and the catch below then returns null for the whole batch.
                            var recordingObject = new RecordingObject
                                          {
                                              RecordingId = new Guid(row.Cells[ScorecardSearchDataColumnKeys.ScoredObject].Value.ToString()),
                                              DateTime = row.Cells[ScorecardSearchDataColumnKeys.RecordingDate].Value.ToString()
                                          };

                            // A RightsMask cell that does not parse as an int leaves the object's
                            // default rights. A value of -1 becomes MaximumClientRights; any other
                            // value is cast to the flag set as it is.
                            var rowRightsMask = 0;
                            if (Int32.TryParse(row.Cells[ScorecardSearchDataColumnKeys.RightsMask].Value.ToString(), out rowRightsMask))
                            {
                                if (rowRightsMask == -1)
                                    recordingObject.RightsMask = IRRightsMask.MaximumClientRights;
                                else
                                    recordingObject.RightsMask = (IRRightsMask)rowRightsMask;
                            }

                            if (data == null)
                            {
                                // The form comes from the row through the grid's GetQFormFromRow,
                                // and the new recording object becomes the data's Tag.
                                data = new ScorecardSearchResultsDataGrid.ResultData(_scorecardSearchResultsDataGrid.GetQFormFromRow(row), recordingObject);
                            }
                            else
                            {
                                data.Tag = recordingObject;
                            }

                            // Caching the data in the Tag means later selections of the same row
                            // skip this construction.
                            row.Tag = data;
                        }

                        if(data != null && data.Tag != null)
                        {
                            var recordingObject = data.Tag as RecordingObject;
                            TraceTopics.InteractionQuality.note("GetRecordingObject succeeded for Recording={}, Id={}", recordingObject.RecordingTitle, recordingObject.RecordingId);

                            // some cases, we need to ensure the dbrecording data has been set
                            if (getdata && recordingObject != null && recordingObject.DBRecording == null)
                            {
                                TraceTopics.InteractionQuality.note("adding recordingId={} to needDataRecordingsList", recordingObject.RecordingId);
                                needsDataRecordings.Add(recordingObject);
                            }

                            // Each result pairs the grid row with its data, so later code can read
                            // the row's cells and also reach the form and the recording.
                            results.Add(new ScorecardResultsData(row, data));
                        }
                        else
                        {
                            TraceTopics.InteractionQuality.note("RecordingObject is null");
                        }
                    }

                    // The collected objects, which are the same instances held in the row tags,
                    // are passed to one batched fetch.
                    if(getdata && needsDataRecordings.Count > 0)
                    {
                        TraceTopics.InteractionQuality.status("calling RecordingObject.GetDBRecordingData for {} recordings", needsDataRecordings.Count);
                        RecordingObject.GetDBRecordingData(needsDataRecordings);
                    }

                    return results;
                }
                catch (Exception e)
                {
                    TraceTopics.InteractionQuality.exception(e);
                }
            }

            // Reached only after an exception has been traced.
            return null;
        }

        /// <summary>
        /// View the active scorecard or its recording
        /// </summary>
        private void ViewActiveScorecard(ScorecardViewResults type)
        {
            // Does nothing unless there is an active scorecard with a form and a RecordingObject.
            // AddRecording opens the recording through a new RecordingsManager, and only when the
            // client licence check passes. Every other view type goes to DashboardScorecard with
            // the form, the recording title and the rights mask.
            if (_activeScorecard != null && _activeScorecard.ResultData != null && _activeScorecard.ResultData.QForm != null)
            {
                var recordingObject = _activeScorecard.ResultData.Tag as RecordingObject;
                if (recordingObject != null)
                {
                    if (type == ScorecardViewResults.AddRecording)
                    {
                        if (RecorderLicenses.IsIRClientLicensed())
                        {
                            // A new manager, with its own QuestionnairesManager, is built for each
                            // call.
                            var recordingsManager = new RecordingsManager
                            {
                                QuestionnairesManager = new QuestionnairesManager()
                            };

                            recordingsManager.DisplayRecording(recordingObject);
                        }
                    }
                    else
                    {
                        var args = new ScorecardEventArgs(type, _activeScorecard.ResultData.QForm, recordingObject.RecordingTitle, recordingObject.RightsMask);
                        DashboardScorecard.ViewScorecard(args);
                    }
                }
            }
        }

        /// <summary>
        /// Collapsing Panel2 hides the whole preview side, which holds both the details panel and
        /// the ScorecardControl.
        /// </summary>
        private void UpdateDisplayScorecardPreview(bool previewVisible)
        {
            _splitContainer.Panel2Collapsed = !previewVisible;
        }

        /// <summary>
        /// If the changed form is the active scorecard's form, it is fetched again; when the
        /// version differs, the new form replaces the old one in the ResultData, the bound DataRow
        /// and the header. For any other form, the matching grid row is rewritten only when its
        /// stored Version differs. Empty ids, and controls without a handle, cause no work.
        /// </summary>
        private void ReloadChangedQuestionnaireForm(Guid formId, bool reloadScorecard)
        {
            using (TraceTopics.InteractionQuality.scope())
            {
                try
                {
                    // An empty id cannot match any row, so it is ignored.
                    if (IRDB.IsEmptyGuid(formId))
                    {
                        TraceTopics.InteractionQuality.note("formId is zero; no further action as invalid Id");
                        return;
                    }

                    // if we're not visible, do nothing
                    if (!IsHandleCreated)
                    {
                        TraceTopics.InteractionQuality.note("form has been displayed; no further action");
                        return;
                    }

                    // One transaction on the current session fetches the current form in either
                    // branch.
                    var transaction = new RecorderDBTransaction(ServicesManager.Get<IICSessionService>().Session);

                    // if the manager has the latest version, we need to check our form
                    if (_activeScorecard != null &&
                        !IRDB.IsEmptyGuid(formId) &&
                        Equals(formId, _activeScorecard.QFormId))
                    {
                        // Comparing versions avoids rewriting when nothing has changed. For
                        // example, stored version 3 and fetched version 3 leave everything as it
                        // is, while a fetched 4 replaces the form.
                        var updatedForm = transaction.GetQuestionnaireFormById(formId);
                        if (updatedForm != null &&
                        updatedForm.version != _activeScorecard.ResultData.QForm.version)
                        {
                            // The ResultData form is what the preview and the Score button use, so
                            // it is replaced first.
                            _activeScorecard.ResultData.QForm = updatedForm;

                            // ListObject is a DataRowView when the grid is bound to a DataTable.
                            // Any other binding skips the row update.
                            var dataView = _activeScorecard.ScorecardRow.ListObject as DataRowView;
                            if (dataView != null && dataView.Row != null)
                            {
                                SetQFormIntoDataRow(dataView.Row, updatedForm);
                            }

                            // The header labels read the row's cells, so they are refreshed after
                            // the row has been rewritten.
                            SetScorecardHeader(_activeScorecard);
                        }
                    }
                    else
                    {
                        // Looks up the row by the form id as a string; null when the form is not
                        // in the current results.
                        var scorecardRow = _scorecardSearchResultsDataGrid.FindScorecardRow(formId.ToString());
                        if (scorecardRow != null)
                        {
                            var dataVersion = 0;
                            // A Version value that cannot be parsed leaves 0, so any fetched form
                            // with a non-zero version rewrites the row.
                            Int32.TryParse(scorecardRow[ScorecardSearchDataColumnKeys.Version].ToString(), out dataVersion);

                            var updatedForm = transaction.GetQuestionnaireFormById(formId);
                            if (updatedForm != null && updatedForm.version != dataVersion)
                            {
                                SetQFormIntoDataRow(scorecardRow, updatedForm);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    TraceTopics.InteractionQuality.exception(e);
                }
            }
        }

        /// <summary>
        /// Clears the preview first when the deleted form is the active one. It then deletes the
        /// form's row, commits the grid and reports the new count. When no rows are left, the grid
        /// is reset with LoadResults(null).
        /// </summary>
        private void RemoveDeletedQuestionnaireForm(Guid formId)
        {
            try
            {
                if (IRDB.IsEmptyGuid(formId))
                    return;

                if (_activeScorecard != null && Equals(formId, _activeScorecard.QFormId))
                {
                    TraceTopics.InteractionQuality.note("qform Id={} is the active scorecard and will be cleared", formId);
                    ScorecardSelected(null);
                }

                var scorecardRow = _scorecardSearchResultsDataGrid.FindScorecardRow(formId.ToString());
                if (scorecardRow != null)
                {
                    TraceTopics.InteractionQuality.note("removed deleted qform Id={} from the datagrid",formId);
                    // Marks the DataRow as deleted; the grid's rows reflect this only after
                    // UpdateData.
                    scorecardRow.Delete();

                    // Needed because UpdateMode is OnUpdate. The Rows.Count checks below are read
                    // after this commit.
                    _scorecardSearchResultsDataGrid.ResultsGrid.UpdateData();

                    // if no resulst, need to clear the table
                    if (_scorecardSearchResultsDataGrid.ResultsGrid.Rows.Count == 0)
                        _scorecardSearchResultsDataGrid.LoadResults(null);

                    // For example, 5 rows before and one deleted raises SearchResultsChanged with
                    // 4.
                    OnSearchResultsChanged(_scorecardSearchResultsDataGrid.ResultsGrid.Rows.Count);
                }
            }
            catch (Exception e)
            {
                TraceTopics.InteractionQuality.exception(e);
            }
        }

        #endregion

        #region private DataGrid event handlers

        /// <summary>
        /// Passes view requests raised by the grid itself on unchanged.
        /// </summary>
        private void _scorecardSearchResultsDataGrid_ViewScorecard(object sender, ScorecardEventArgs args)
        {
            DashboardScorecard.ViewScorecard(args);
        }

        /// <summary>
        /// Stop followed by Start restarts the 300 ms countdown, so a run of quick events fires
        /// only one selection update, 300 ms after the last event.
        /// </summary>
        private void ResultsGrid_AfterCellActivate(object sender, EventArgs e)
        {
            _timerSelectionChanged.Stop();
            _timerSelectionChanged.Start();
        }

        /// <summary>
        /// Same restart as for cell activation, so selection changes and cell moves share one
        /// pending update.
        /// </summary>
        private void ResultsGrid_AfterSelectChange(object sender, Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs e)
        {
            _timerSelectionChanged.Stop();
            _timerSelectionChanged.Start();
        }

        

        #endregion

        #region private helper methods

        /// <summary>
        /// Cancelled, failed, or non-DataTable results leave results null. The finally block runs
        /// on every outcome, even if reading the result threw: it loads the grid, sets the state of
        /// Panel2 and raises SearchResultsChanged.
        /// </summary>
        private void executeSearchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A search overtaken by a newer one leaves the grid to the newer one.
            if (sender != _searchWorker)
                return;

            // Stays null unless a DataTable arrives; null marks an empty or failed search for the
            // steps below.
            DataTable results = null;
            try
            {
                if (e.Cancelled)
                {
                    TraceTopics.InteractionQuality.warning("worker was canceled; no results data to load");
                }
                else if (e.Error != null)
                {
                    TraceTopics.InteractionQuality.exception(e.Error, "Exception occured attempting to execute adhoc search");
                }
                else if (e.Result != null)
                {
                    // A result of any other type becomes null through the as cast.
                    results = e.Result as DataTable;
                }
            }
            catch (Exception ex)
            {
                TraceTopics.InteractionQuality.exception(ex);
            }
            finally
            {
                // Runs on every outcome, so a cancelled or failed search also loads null into the
                // grid.
                _scorecardSearchResultsDataGrid.LoadResults(results);
                // The preview pane is shown only when a results table came back and the preview is
                // on. ExecuteSearch collapsed the pane beforehand, and this line is what opens it again.
                _splitContainer.Panel2Collapsed = (results == null) || !_displayScorecardPreview;
                
                // Reports the grid's row count after the load.
                OnSearchResultsChanged(_scorecardSearchResultsDataGrid.ResultsGrid.Rows.Count);
            }
        }

        /// <summary>
        /// Runs on the worker thread and cancels at once if the search has no attributes. Otherwise
        /// it reads the user rights and writes one encoded record of eleven values for each
        /// non-empty field, with the field count in front. It then runs the ad hoc search with the
        /// timezone and MaxResults, and reads the result table into e.Result using the returned
        /// search id. If no id or no results come back, Cancel is set.
        /// </summary>
        private void executeSearchWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The search arrives as the worker argument, which is the instance ExecuteSearch
            // passed.
            var search = e.Argument as RecordingsToScoreSearch;
            if (search == null || search.SearchAttributes == null || search.SearchAttributes.Count == 0)
            {
                e.Cancel = true;
                return;
            }

            // User rights are read for the session before the query. ScorecardSelected later reads
            // RecorderUserRights.OverrideFinishedForms.
            RecorderUserRights.RetrieveUserRights(ServicesManager.Get<IICSessionService>().Session);

            var transaction = new RecorderDBTransaction(ServicesManager.Get<IICSessionService>().Session);
            // Holds the encoded records. The field count is known only after the loop, so it is
            // written in front of them afterwards.
            var parameters = new StringBuilder();

            // Counts only the fields that are actually encoded, that is the non-empty ones.
            var numAttributes = 0;
            // Id of the group of terms that is currently open; empty when no group is open.
            var startGroupingConjunctionId = Guid.Empty;
            // How many of the following terms the open group covers, taken from the IntegerValue
            // of the group's start term.
            long numGroupedTerms = 0;
            // How many of those terms have been written into the group so far.
            long numGroupedDbQueryParameters = 0;

            foreach (var attributeData in search.SearchAttributes)
            {
                foreach (var field in attributeData.Fields)
                {
                    // Fields flagged empty are skipped and not counted.
                    if (field.SearchTermDB.IsEmpty == DBBoolean.True)
                        continue;

                    // Counts each field that gets a record below.
                    numAttributes++;

                    // The first value of every record is the scorecard search type.
                    parameters.Append(MultiObjectWireProtocol.Encode(IRSearchTranTypes.Scorecard));


                    // start a new conjunction grouping (parens)
                    if (String.IsNullOrWhiteSpace(field.SearchTermDB.AttributeName))
                    {
                        // A field with no attribute name opens a group. The group id is the term's
                        // own SearchTermId, or a new Guid when that is empty. It is written as the
                        // record's own id, followed by an empty parent id.
                        startGroupingConjunctionId = IRDB.IsEmptyGuid(field.SearchTermDB.SearchTermId) ? Guid.NewGuid() : field.SearchTermDB.SearchTermId;
                        parameters.Append(MultiObjectWireProtocol.Encode(startGroupingConjunctionId));
                        parameters.Append(MultiObjectWireProtocol.Encode(String.Empty));

                        // now, ensure the term's groupingid is set to the start conjunction (most)
                        numGroupedTerms = field.SearchTermDB.IntegerValue;
                        // Resets the member counter for the new group; the group start term is
                        // forced to AND with the terms before it.
                        numGroupedDbQueryParameters = 0;
                        field.SearchTermDB.Conjunction = IRSearchConjuctions.AND;
                    }
                    else // in a group (not empty attribute name)
                    {
                        // Inside an open group, up to numGroupedTerms following fields are written
                        // with an empty own id and the group id as parent. For example, a group
                        // start with IntegerValue 2 followed by fields A, B and C: A and B join
                        // the group and the counter reaches 2, so C goes to the else branch, which
                        // closes the group.
                        if (!IRDB.IsEmptyGuid(startGroupingConjunctionId) && numGroupedDbQueryParameters < numGroupedTerms) // increment and use per grouping
                        {
                            parameters.Append(MultiObjectWireProtocol.Encode(String.Empty));
                            parameters.Append(MultiObjectWireProtocol.Encode(startGroupingConjunctionId));

                            numGroupedDbQueryParameters++;
                        }
                        else  // no open group or group finished; always close it out, could be multiple groups without a next set 
                        {
                            // Closing or no group: this field is written without a group, forced
                            // to AND, and both counters reset to 0.
                            field.SearchTermDB.Conjunction = IRSearchConjuctions.AND;
                            startGroupingConjunctionId = Guid.Empty;

                            parameters.Append(MultiObjectWireProtocol.Encode(String.Empty));
                            parameters.Append(MultiObjectWireProtocol.Encode(String.Empty));

                            numGroupedDbQueryParameters = numGroupedTerms = 0;
                        }
                    }

                    // Group members with a blank conjunction are written as OR, so the terms of a
                    // group are joined by OR. A conjunction that is set is written as it is. Each
                    // value from here on is written even when blank, as an empty string, so every
                    // record keeps the same eleven positions.
                    if (String.IsNullOrWhiteSpace(field.SearchTermDB.Conjunction))
                        parameters.Append(MultiObjectWireProtocol.Encode(IRDB.IsEmptyGuid(startGroupingConjunctionId) ? IRSearchConjuctions.AND : IRSearchConjuctions.OR));
                    else
                        parameters.Append(MultiObjectWireProtocol.Encode(field.SearchTermDB.Conjunction));

                    // attribute name
                    if (String.IsNullOrWhiteSpace(field.SearchTermDB.AttributeName))
                        parameters.Append(MultiObjectWireProtocol.Encode(String.Empty));
                    else
                        parameters.Append(MultiObjectWireProtocol.Encode(field.SearchTermDB.AttributeName));

                    // field name
                    if (String.IsNullOrWhiteSpace(field.SearchTermDB.FieldName))
                        parameters.Append(MultiObjectWireProtocol.Encode(String.Empty));
                    else
                        parameters.Append(MultiObjectWireProtocol.Encode(field.SearchTermDB.FieldName));

                    // operator
                    if (String.IsNullOrWhiteSpace(field.SearchTermDB.OperatorValue))
                        parameters.Append(MultiObjectWireProtocol.Encode(String.Empty));
                    else
                        parameters.Append(MultiObjectWireProtocol.Encode(field.SearchTermDB.OperatorValue));

                    // string value
                    if (String.IsNullOrWhiteSpace(field.SearchTermDB.StringValue))
                        parameters.Append(MultiObjectWireProtocol.Encode(String.Empty));
                    else
                        parameters.Append(MultiObjectWireProtocol.Encode(field.SearchTermDB.StringValue));

                    // int value
                    if (field.SearchTermDB.IntegerValue_NULL_)
                        parameters.Append(MultiObjectWireProtocol.Encode(String.Empty));
                    else
                        parameters.Append(MultiObjectWireProtocol.Encode(field.SearchTermDB.IntegerValue));

                    // date start value
                    // date end value
                    if (String.Equals(field.SearchTermDB.FieldName, IRSearchFieldNames.RELATIVE_DATE_TIME, StringComparison.OrdinalIgnoreCase))
                    {
                        // for relative date time, clear both fields as they are not applicable for the query
                        field.SearchTermDB.DateStartValue_NULL_ = field.SearchTermDB.DateEndValue_NULL_ = true;
                    }
                    // Dates are read with DateTime.Parse using the current culture. A relative
                    // date term had both date flags set to null just above, so it sends two empty
                    // dates.
                    if (field.SearchTermDB.DateStartValue_NULL_ || String.IsNullOrWhiteSpace(field.SearchTermDB.DateStartValue))
                        parameters.Append(MultiObjectWireProtocol.Encode(String.Empty));
                    else
                        parameters.Append(MultiObjectWireProtocol.Encode(DateTime.Parse(field.SearchTermDB.DateStartValue)));

                    // Same rule for the end date: a null flag or a blank string sends an empty
                    // value.
                    if (field.SearchTermDB.DateEndValue_NULL_ || String.IsNullOrWhiteSpace(field.SearchTermDB.DateEndValue))
                        parameters.Append(MultiObjectWireProtocol.Encode(String.Empty));
                    else
                        parameters.Append(MultiObjectWireProtocol.Encode(DateTime.Parse(field.SearchTermDB.DateEndValue)));
                }
            }

            // Every field can be flagged empty even when the attribute list is not empty; that
            // case is logged and Cancel is set.
            if (numAttributes == 0)
            {
                TraceTopics.InteractionQuality.error("numAttributes=0; no attributes to executesearch for; cancelling search");
                e.Cancel = true;
            }

            // Final payload: the encoded field count, then the records. For example, two non-empty
            // fields give the count 2 followed by 22 encoded values.
            var data = new StringBuilder();
            data.Append(MultiObjectWireProtocol.Encode(numAttributes));

            data.Append(parameters);

            var newSearchId = Guid.Empty;
            // The ad hoc search returns the id of the stored results through the ref argument; an
            // empty id means no search was created.
            transaction.DBTransactions.PELMEDEXSearch_ExecuteSearchAdHoc(data.ToString(), RecorderDBTransaction.RetrieveTimezoneId(), search.MaxResults, ref newSearchId);

            if (!IRDB.IsEmptyGuid(newSearchId))
            {
                // The results are read back by that id through a separate searches transaction.
                var searchesTran = new PELMEDEX.ScorecardSearches.DBTrannet.Transaction(ServicesManager.Get<IICSessionService>().Session);

                // get the query results
                if (searchesTran.RetrieveResults(newSearchId))
                {
                    // RunWorkerCompleted loads this only if it is a DataTable.
                    e.Result = searchesTran.ResultsData;
                }
                else
                {
                    TraceTopics.InteractionQuality.warning("RetrieveResults returned false; no resultdata from search so e.cancel=true");
                    e.Cancel = true;
                }
            }
            else
            {
                TraceTopics.InteractionQuality.warning("Empty sessionId returned from PELMEDEXSearch_ExecuteSearchAdHoc; no resultdata from search so e.cancel=true");
                e.Cancel = true;
            }
        }

        #endregion
        /// <summary>
        /// Method for displaying the scorecard
        /// </summary>
        public void ScorecardSelected(ScorecardResultsData selectedScorecard)
        {
            // The selection is stored even when it is null or has no form, so database
            // notifications compare against what is shown. A usable selection fills the labels and
            // the media icon, loads the form into the preview when the preview is on, and decides
            // whether the Score button shows.
            try
            {
                // Assigned before the checks below, so a selection with no form still becomes
                // _activeScorecard.
                _activeScorecard = selectedScorecard;

                if (selectedScorecard == null || selectedScorecard.ResultData == null || selectedScorecard.ResultData.QForm == null)
                {
                    // The preview control may not exist yet on the first call.
                    if (_scorecardControl != null) _scorecardControl.Visible = false;
                    _detailsUltraPanel.Visible = false;
                    return;
                }

                var recordingObject = selectedScorecard.ResultData.Tag as RecordingObject;

                // Applies the preview setting again, because ExecuteSearch collapsed Panel2 before
                // the search.
                UpdateDisplayScorecardPreview(_displayScorecardPreview);

                _detailsUltraPanel.Visible = true;
                // The preview control is made only once, then reused and shown or hidden. Its
                // RunReport handler is set only at that first creation; its rights mask follows
                // each selected recording.
                if (_scorecardControl == null)
                {
                    // Created in Preview mode with the current session, placed in Panel2 and
                    // anchored on all four sides, so it resizes with the panel.
                    _scorecardControl = new ScorecardControl(ScorecardMode.Preview, true, ServicesManager.Get<IICSessionService>(true).Session);
                    _scorecardControl.Location = new Point(0, 0);

                    _scorecardControl.Dock = DockStyle.None;
                    _scorecardControl.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
                    // This location replaces the one set above, putting the control's top edge at
                    // the bottom of the details panel.
                    _scorecardControl.Location = new Point(0, _detailsUltraPanel.Bottom);

                    _scorecardControl.HideCloseButton = true;

                    // Report requests from the preview run the scorecard report. This handler is
                    // added only here, at creation.
                    _scorecardControl.RunReport += ScorecardControl_RunReport;

                    // Added to Panel2 next to the details panel, so collapsing Panel2 hides both.
                    _splitContainer.Panel2.Controls.Add(_scorecardControl);
                }
                else
                {
                    _scorecardControl.Visible = true;
                }

                // With no recording, the rights mask is empty, which keeps the Score button hidden
                // below.
                _scorecardControl.RecordingRightsMask = recordingObject == null ? (IRRightsMask)0 : recordingObject.RightsMask;

                // Fills Panel2's width minus one pixel, and the height below the control's top
                // minus twice its top margin. For example, a 400x600 panel with top 120 and margin
                // 3 gives 399x474.
                _scorecardControl.Size = new Size(_splitContainer.Panel2.Width - 1, _splitContainer.Panel2.Height - (_scorecardControl.Top + _scorecardControl.Margin.Top * 2));

                // A new scorecard object is built for every selection, but it is given to the
                // preview only when the preview is on.
                var scorecard = new QNScorecard(selectedScorecard.ResultData.QForm, ServicesManager.Get<IICSessionService>(true).Session);

                if (recordingObject != null)
                {
                    // A blank title is built from the local party name and stored back on the
                    // cached object, so later selections of the row reuse it.
                    if (String.IsNullOrWhiteSpace(recordingObject.RecordingTitle))
                        recordingObject.RecordingTitle = recordingObject.FormatRecordingTitle(recordingObject.LocalPartyName);

                    // The same title goes to both the link label and the scorecard.
                    _linkLabelRecordingTitle.Text = scorecard.RecordingTitle = recordingObject.RecordingTitle;

                    // The media icon and its tooltip text both come from the recording's media
                    // type.
                    _recordingMediaPictureBox.Image = IRMediaTypes.GetMediaImage(recordingObject.Type, true);
                    _labelRecordingDuration.Text = recordingObject.DurationDisplayString;
                    _toolTip.SetToolTip(_recordingMediaPictureBox, IRMediaTypes.GetStr((long)recordingObject.Type));
                }

                // Fills the status and path line and the scored user label from the row's cells.
                SetScorecardHeader(selectedScorecard);

                // only instantiate if its displayed
                if (_displayScorecardPreview)
                {
                    // With the preview off, the control keeps its earlier Scorecard, and the Score
                    // button check below still reads it.
                    _scorecardControl.Scorecard = scorecard;
                    _scorecardControl.Mode = ScorecardMode.Preview;
                    _scorecardControl.ReloadScorecard();
                }

                // The Score button shows only when the preview holds a scorecard in Preview mode,
                // the recording's rights include MayScoreOrAnnotate, and the scorecard is either
                // unfinished or the user may override finished forms. For example, a finished form
                // for a user without OverrideFinishedForms hides the button.
                _scoreButton.Visible = _scorecardControl.Scorecard != null && _scorecardControl.Mode == ScorecardMode.Preview &&
                                        recordingObject != null &&
                                        (recordingObject.RightsMask & IRRightsMask.MayScoreOrAnnotate) != 0 &&
                                        (_scorecardControl.Scorecard.IsFinished && RecorderUserRights.OverrideFinishedForms || !_scorecardControl.Scorecard.IsFinished);
            }
            catch (Exception e)
            {
                TraceTopics.InteractionQuality.exception(e);
            }
        }

        /// <summary>
        /// Writes the status and path line and the scored user name from the row's cells, and
        /// clears both labels when there is no row.
        /// </summary>
        private void SetScorecardHeader(ScorecardResultsData selectedScorecard)
        {
            if (selectedScorecard != null && selectedScorecard.ScorecardRow != null)
            {
                // set label titles
                _scorecardNameLabel.Text =
                    String.Format(CultureInfo.CurrentCulture, ScorecardStatuswithPath,
                                    selectedScorecard.ScorecardRow.Cells[ScorecardSearchDataColumnKeys.ScoringStateDisplayName].Value,
                                    selectedScorecard.ScorecardRow.Cells[ScorecardSearchDataColumnKeys.DirectoryName].Value + Path.DirectorySeparatorChar.ToString() +  selectedScorecard.ScorecardRow.Cells[ScorecardSearchDataColumnKeys.QuestionnaireName].Value);
                // A null scored user cell gives an empty label instead of throwing on ToString.
                _scoredUserLabel.Text = (selectedScorecard.ScorecardRow.Cells[ScorecardSearchDataColumnKeys.ScoredUserDisplayName].Value != null) ? selectedScorecard.ScorecardRow.Cells[ScorecardSearchDataColumnKeys.ScoredUserDisplayName].Value.ToString() : string.Empty;
            }
            else
            {
                _scorecardNameLabel.Text = _scoredUserLabel.Text = string.Empty;
            }
        }

        private void Scorecard_Score(object sender, EventArgs<QNScorecard> args)
        {
            try
            {
                if (args.Data == null)
                    return;

                // check right on the scorecard where local instance has RecordingRightsMask set correctly
                var scorecardArgs = new ScorecardEventArgs(ScorecardViewResults.AddRecording, args.Data.DBScorecard, args.Data.RecordingTitle, _scorecardControl.RecordingRightsMask);
                DashboardScorecard.ViewScorecard(scorecardArgs);
            }
            catch (Exception e)
            {
                TraceTopics.InteractionQuality.exception(e);
            }
        }

        /// <summary>
        /// Passes the report data from the preview on to the report runner; failures are traced.
        /// </summary>
        private void ScorecardControl_RunReport(object sender, EventArgs<DataSet> args)
        {
            try
            {
                RecorderCafeScorecardForm.RunScorecardReport(args.Data);
            }
            catch (Exception e)
            {
                TraceTopics.InteractionQuality.exception(e);
            }
        }

        private void _scoreButton_Click(object sender, EventArgs e)
        {
            // Opens the active scorecard for scoring, with the same form, title and rights that
            // ScorecardSelected showed.
            ViewActiveScorecard(ScorecardViewResults.Score);
        }

        private void _linkLabelRecordingTitle_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Clicking the title opens the recording itself, which requires the client licence.
            ViewActiveScorecard(ScorecardViewResults.AddRecording);
        }

        /// <summary>
        /// Runs on the UI thread, because it is a Windows Forms timer, so the grid can be read
        /// directly.
        /// </summary>
        private void _timerSelectionChanged_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first, so each burst of selection events leads to exactly
                // one processing pass.
                _timerSelectionChanged.Stop();
                ProcessSelectionChanged();
            }
            catch (Exception ex)
            {
                TraceTopics.InteractionQuality.exception(ex);
            }
        }

        /// <summary>
        /// Copies a fetched form into a grid DataRow, filling the raw columns and the display
        /// columns that go with them. Writes happen on the UI thread; a call from another thread
        /// waits in Invoke until the row is written. A null row or form returns at once.
        /// </summary>
        public void SetQFormIntoDataRow(DataRow dataRow, QuestionnaireForm2_t updatedForm)
        {
            if (dataRow == null || updatedForm == null)
                return;

            try
            {
                // Invoke, not BeginInvoke, so the caller continues only after the row has been
                // written.
                if (InvokeRequired)
                {
                    TraceTopics.InteractionQuality.note("InvokeRequired...calling Invoke now");
                    MethodInvoker method = () => SetQFormIntoDataRow(dataRow, updatedForm);
                    Invoke(method);
                    return;
                }

                dataRow[ScorecardSearchDataColumnKeys.AssignedPolicyName] = updatedForm.assignedDesc;
                dataRow[ScorecardSearchDataColumnKeys.CriticalScore] = updatedForm.criticalAccuracyScore;
                // The display value is the stored critical score divided by 100; for example, a
                // stored 85 becomes 0.85.
                dataRow[ScorecardSearchDataColumnKeys.CriticalScoreDisplay] = ((double)updatedForm.criticalAccuracyScore / 100);

                // Signoff comments count only when they are not null and not blank; the display
                // column gets a check image, or null.
                var hasSignoffText = !updatedForm.signoffComments_NULL_ && !String.IsNullOrWhiteSpace(updatedForm.signoffComments);
                dataRow[ScorecardSearchDataColumnKeys.HasSignoffComments] = hasSignoffText;
                dataRow[ScorecardSearchDataColumnKeys.HasSignoffCommentsDisplay] = hasSignoffText ? Check.Image16 : null;

                // Any positive isFailed value counts as failed; a null value counts as passed.
                var failed = !updatedForm.isFailed_NULL_ && updatedForm.isFailed > 0;
                dataRow[ScorecardSearchDataColumnKeys.IsFailed] = failed;
                dataRow[ScorecardSearchDataColumnKeys.PassedFailedDisplay] = failed ? ScorecardSearches.DBTrannet.Transaction.ScorecardGradeFailed : ScorecardSearches.DBTrannet.Transaction.ScorecardGradePassed;

                dataRow[ScorecardSearchDataColumnKeys.MarkedForCalibration] = updatedForm.usingForCalibration;
                dataRow[ScorecardSearchDataColumnKeys.UsingForCalibrationDisplay] = updatedForm.usingForCalibration > 0 ? Check.Image16 : null;

                // only for models with max/min score

                dataRow[ScorecardSearchDataColumnKeys.MaxScore] = updatedForm.maxScore;
                dataRow[ScorecardSearchDataColumnKeys.MinScore] = updatedForm.minScore;
                dataRow[ScorecardSearchDataColumnKeys.Score] = updatedForm.score;
                dataRow[ScorecardSearchDataColumnKeys.ScoredObject] = updatedForm.recordingId;

                // Both percentages are computed by BaseQuestionnaire from the score and its min
                // and max; the non-critical percentage uses the non-critical trio.
                var scorePercent = BaseQuestionnaire.CalculateScoringPercentage(updatedForm.score, updatedForm.minScore, updatedForm.maxScore);
                dataRow[ScorecardSearchDataColumnKeys.ScorePercentageDisplay] = scorePercent;

                dataRow[ScorecardSearchDataColumnKeys.NonCriticalMaxScore] = updatedForm.nonCriticalMaxScore;
                dataRow[ScorecardSearchDataColumnKeys.NonCriticalMinScore] = updatedForm.nonCriticalMinScore;
                dataRow[ScorecardSearchDataColumnKeys.NonCriticalScore] = updatedForm.nonCriticalScore;

                var nonCriticalScore = BaseQuestionnaire.CalculateScoringPercentage(updatedForm.nonCriticalScore, updatedForm.nonCriticalMinScore, updatedForm.nonCriticalMaxScore);
                dataRow[ScorecardSearchDataColumnKeys.NonCriticalScoreDisplay] = nonCriticalScore;

                dataRow[ScorecardSearchDataColumnKeys.NumAnsweredCritical] = updatedForm.numAnsweredCriticalQstns;
                dataRow[ScorecardSearchDataColumnKeys.NumPositivelyAnsweredCritical] = (updatedForm.numPosAnsweredCriticalQstns);

                dataRow[ScorecardSearchDataColumnKeys.RankName] = updatedForm.rankName;

                dataRow[ScorecardSearchDataColumnKeys.ScoringDateTimeUTC] = updatedForm.scoringDate;
                // The display time is the scoring date converted to local time, in the current
                // culture's general "G" format.
                dataRow[ScorecardSearchDataColumnKeys.ScoringDateTimeDisplay] = updatedForm.scoringDate.ToLocalTime().ToString("G");

                dataRow[ScorecardSearchDataColumnKeys.ScoringUser] = updatedForm.scoringIndivId;
                dataRow[ScorecardSearchDataColumnKeys.ScoredUser] = updatedForm.targetIndivId;

                // scoring user/scored user
                dataRow[ScorecardSearchDataColumnKeys.ScoringUser] = updatedForm.scoringIndivId;
                dataRow[ScorecardSearchDataColumnKeys.ScoredUser] = updatedForm.targetIndivId;

                // Rights come from the row's existing RightsMask cell, not from the form. A value
                // that cannot be parsed gives no rights.
                var dataUserRightsMask = 0;
                var rightsMask = (IRRightsMask)0;
                if (Int32.TryParse(dataRow[ScorecardSearchDataColumnKeys.RightsMask].ToString(), out dataUserRightsMask))
                {
                    rightsMask = (IRRightsMask)dataUserRightsMask;
                }

                // Names are looked up only when the matching right is present: CanBeScored for the
                // scored user, MayScoreOrAnnotate for the scoring user. Without the right, a
                // non-empty user id shows the no-access name. With it, an individual who is not
                // found shows empty, and one with a blank name shows the Unknown role text.
                if ((rightsMask & IRRightsMask.CanBeScored) != 0)
                {
                    var scoredIndividual = RecorderIndividualsManager.Find(updatedForm.targetIndivId, false);
                    dataRow[ScorecardSearchDataColumnKeys.ScoredUserDisplayName] = scoredIndividual != null ? (String.IsNullOrWhiteSpace(scoredIndividual.DisplayName) ? IRDBRoles.Unknown : scoredIndividual.DisplayName) : String.Empty;
                }
                else
                {
                    dataRow[ScorecardSearchDataColumnKeys.ScoredUserDisplayName] = String.IsNullOrWhiteSpace(dataRow[ScorecardSearchDataColumnKeys.ScoredUser].ToString()) ? string.Empty : ScorecardSearches.DBTrannet.Transaction.ScoringNoAccessDisplayName;
                }

                if ((rightsMask & IRRightsMask.MayScoreOrAnnotate) != 0)
                {
                    var scoringIndividual = RecorderIndividualsManager.Find(updatedForm.scoringIndivId, false);
                    dataRow[ScorecardSearchDataColumnKeys.ScoringUserDisplayName] = scoringIndividual != null ? (String.IsNullOrWhiteSpace(scoringIndividual.DisplayName) ? IRDBRoles.Unknown : scoringIndividual.DisplayName) : String.Empty;
                }
                else
                {
                    dataRow[ScorecardSearchDataColumnKeys.ScoringUserDisplayName] = String.IsNullOrWhiteSpace(dataRow[ScorecardSearchDataColumnKeys.ScoringUser].ToString()) ? string.Empty : ScorecardSearches.DBTrannet.Transaction.ScoringNoAccessDisplayName;
                }

                dataRow[ScorecardSearchDataColumnKeys.Status] = updatedForm.scoringState;
                dataRow[ScorecardSearchDataColumnKeys.ScoringStateDisplayName] = IRDBScoringState.GetStr(updatedForm.scoringState);

                // changing policy assignment updates the version of the form
                dataRow[ScorecardSearchDataColumnKeys.Version] = updatedForm.version;

                // A null signoff state clears both signoff columns. Otherwise the display text
                // depends on both the scoring state and the signoff state.
                if (!updatedForm.signoffState_NULL_)
                {
                    dataRow[ScorecardSearchDataColumnKeys.SignoffState] = updatedForm.signoffState;
                    dataRow[ScorecardSearchDataColumnKeys.SignoffStateDisplay] = IRDBScoringSignoffState.DisplayValues.GetDisplayValue(updatedForm.scoringState, updatedForm.signoffState);
                }
                else
                {
                    dataRow[ScorecardSearchDataColumnKeys.SignoffState] = null;
                    dataRow[ScorecardSearchDataColumnKeys.SignoffStateDisplay] = null;
                }
            }
            catch (Exception e)
            {
                TraceTopics.InteractionQuality.exception(e);
            }
        }

        /// <summary>
        /// Runs the last stored search again.
        /// </summary>
        public void ExecuteSearch()
        {
            ExecuteSearch(_search);
        }

        /// <summary>
        /// The search is stored even when it is rejected, so the parameterless overload runs it
        /// later. With no attributes, the method returns before touching the grid. Otherwise it
        /// covers the grid with the loading veil, clears and collapses the preview, and starts a
        /// new worker.
        /// </summary>
        public void ExecuteSearch(RecordingsToScoreSearch search)
        {
            try
            {
                _search = search;

                if (_search == null || _search.SearchAttributes == null || _search.SearchAttributes.Count == 0)
                    return;

                _scorecardSearchResultsDataGrid.DisplayLoadingVeil(true, ExecutingSearchMessage);

                // clear the preview; will be visible again after execute search returns
                UpdateDisplayScorecardPreview(false);
                // Clears _activeScorecard, since the rows it refers to are about to be replaced.
                ScorecardSelected(null);


                // A new worker is made for each search. An earlier worker that is still running
                // is not cancelled, but only the latest one's results reach the grid.
                var backgroundWorker = _searchWorker = new BackgroundWorker();
                // A worker is made for each search and never reused; its completion handler checks
                // it against _searchWorker.
                backgroundWorker.DoWork += executeSearchWorker_DoWork;
                backgroundWorker.RunWorkerCompleted += executeSearchWorker_RunWorkerCompleted;
                backgroundWorker.RunWorkerAsync(_search);
            }
            catch (Exception e)
            {
                TraceTopics.InteractionQuality.exception(e);
                // If starting the worker fails, the grid is reset with null results.
                _scorecardSearchResultsDataGrid.LoadResults(null);
            }
        }

        /// <summary>
        /// Pairs a grid row with its ResultData; the preview uses the data's QForm, and its Tag
        /// holds the RecordingObject.
        /// </summary>
        public class ScorecardResultsData
        {
            public UltraGridRow ScorecardRow { get; set; }

            public ScorecardSearchResultsDataGrid.ResultData ResultData { get; set; }

            public ScorecardResultsData(UltraGridRow row, ScorecardSearchResultsDataGrid.ResultData data)
            {
                ScorecardRow = row;
                ResultData = data;
            }

            /// <summary>
            /// Returns an empty Guid when there is no data or form. Comparing it with a real form
            /// id then finds no match.
            /// </summary>
            public Guid QFormId
            {
                get
                {
                    if (ResultData == null || ResultData.QForm == null)
                        return Guid.Empty;

                    return ResultData.QForm.qFormId;
                }
            }
        }
    }
}
