/*
 * Hosts the recordings-to-score dashboard in a content view: an attribute control raises criteria
 * events that are routed to a results control, whose result count sets the header label. NewView
 * and LoadView build an instance from a search chosen in a modal form or from persisted state, add
 * it to a content group and attach a commands provider that calls RunSearch. Busy state and text
 * set before the content view arrives wait in fields until ReceiveInterface applies them. Until
 * the deferred ExecuteSearchOnLoad finishes, attribute changes and persisting are ignored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PELMEDEX.Cafe.Interface;
using PELMEDEX.Cafe.Interface.Access;
using PELMEDEX.Cafe.Interface.Commands;
using PELMEDEX.Cafe.Interface.Connection;
using PELMEDEX.Cafe.Interface.Content;
using PELMEDEX.Documentation;
using PELMEDEX.IceLib.Connection;
using PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls;
using PELMEDEX.Recorder.Shared;

namespace PELMEDEX.Interaction.Quality.IQRegisteredViews
{
    public partial class IQRecordingsToScoreRegisteredView : UserControl, IReceiveInterface<IContentView>, IIQRegisteredView
    {
        #region Fields

        /// <summary>
        /// Header text used when a search reports no results; RecordingsToScoreWithResults below is
        /// a format string that receives the result count.
        /// </summary>
        static readonly string RecordingsToScore = IQResources.IQRecordingsToScoreViewTitle;
        static readonly string RecordingsToScoreWithResults = IQResources.RecordingsToScoreWithResults;
        /// <summary>
        /// Shared by every instance; ViewIcon returns it and the static factories pass it when
        /// adding the content view.
        /// </summary>
        static Icon _viewIcon = IQResources.Icon_IQ;
        /// <summary>
        /// Stays true until ExecuteSearchOnLoad finishes, even if it throws; while true,
        /// AttributesChanged and PersistableViewState_Persisting return without writing any state.
        /// </summary>
        bool _loadingView = true;
        /// <summary>
        /// Records a busy-off request made before the content view arrives: true means
        /// ReceiveInterface marks the view available instead of showing loading text.
        /// </summary>
        bool _pendingResetBusy;
        /// <summary>
        /// Busy text set before the content view exists; it is consumed by ReceiveInterface or the
        /// next IsBusy set and then reset to empty.
        /// </summary>
        string _tempBusyMessage = string.Empty;

        #endregion

        #region Properties

        public IContentView IContentView { get { return _IContentView; } }
        IContentView _IContentView;

        /// <summary>
        /// Called when the host hands over the content view; after this, IsBusy and BusyMessage act
        /// on the view's status instead of the pending fields.
        /// </summary>
        void IReceiveInterface<IContentView>.ReceiveInterface(IContentView receivedInterface)
        {
            _IContentView = receivedInterface;

            // Both handlers are removed again in Dispose.
            _IContentView.PersistableViewState.Persisting += PersistableViewState_Persisting;
            _IContentView.Changed += _IContentView_Changed;

            // Applies the busy state requested earlier. For example, if OnLoad already set IsBusy
            // to false, the pending flag is true and the view becomes available at once; otherwise
            // it shows the stored busy text or, when none was set, the standard loading text.
            if (!_pendingResetBusy)
            {
                _IContentView.Status.ContentAvailability = new ContentAvailability(ContentAvailabilityState.Unavailable,
                                                                    string.IsNullOrEmpty(_tempBusyMessage) ? RecorderSharedResources.LoadingBusy : _tempBusyMessage);
                _tempBusyMessage = string.Empty;
            }
            else
            {
                _IContentView.Status.ContentAvailability = ContentAvailability.Available;
            }

            // Added after the availability is set: the contents become unavailable when recorder
            // QM license access is denied and when the connection drops.
            _IContentView.ApplyBehavior(AccessBehaviors.ViewContentsUnavailableWhenAccessDenied(new LicenseAccessDescriptor(Recorder.Shared.RecorderLicenseManagement.RecorderQMAccess)));
            _IContentView.ApplyBehavior(ConnectionBehaviors.ContentUnavailableWhenDisconnected());
        } //IReceiveInterface<IContentView>.ReceiveInterface()

        /// <summary>
        /// Exposes the same flag a pre-view IsBusy set writes, so setting it to true before
        /// ReceiveInterface has the effect of IsBusy = false.
        /// </summary>
        public bool PendingResetBusy
        {
            get
            {
                return _pendingResetBusy;
            }
            set
            {
                _pendingResetBusy = value;
            }
        }

        /// <summary>
        /// Before the content view arrives this reads the pending flag, which holds the opposite
        /// value of what the setter was given, so it is turned back.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                if (_IContentView != null)
                {
                    // Once the view exists, busy means its content availability is Unavailable.
                    return _IContentView.Status.ContentAvailability.State == ContentAvailabilityState.Unavailable;
                }
                else
                {
                    return !_pendingResetBusy;
                }
            }
            set
            {
                if (_IContentView != null)
                {
                    // A pending busy text is applied together with the new state and then cleared;
                    // with none pending the description is null.
                    _IContentView.Status.ContentAvailability = new ContentAvailability((value ? ContentAvailabilityState.Unavailable : ContentAvailabilityState.Available),
                                                                        string.IsNullOrEmpty(_tempBusyMessage) ? null : _tempBusyMessage);
                    _tempBusyMessage = string.Empty;
                }
                else
                {
                    _pendingResetBusy = !value;
                }
            }
        }

        public string BusyMessage
        {
            get
            {
                if (_IContentView != null)
                {
                    return _IContentView.Status.ContentAvailability.UnavailableDescription;
                }
                else
                {
                    // No description is returned before the content view arrives, even when one is
                    // waiting in _tempBusyMessage.
                    return null;
                }
            }
            set
            {
                if (_IContentView != null)
                {
                    _tempBusyMessage = string.Empty; // clear out the temp since we will use the view version
                    // The current availability state is kept and only its description is replaced.
                    _IContentView.Status.ContentAvailability = new ContentAvailability(_IContentView.Status.ContentAvailability.State, value);
                }
                else
                {
                    // Held until ReceiveInterface or the next IsBusy set applies it.
                    _tempBusyMessage = value;
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so both public constructors chain to it through this() and the designer
        /// controls exist before they are configured.
        /// </summary>
        IQRecordingsToScoreRegisteredView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a view for a search chosen in the attribute form; a null search leaves the
        /// designer defaults, where both controls show the scorecard preview.
        /// </summary>
        public IQRecordingsToScoreRegisteredView(IRegisteredView registeredView, RecordingsToScoreSearch search) : this()
        {
            RegisteredView = registeredView;
            // Event wiring happens before the terms are applied; an AttributesChanged raised while
            // applying them is ignored because _loadingView is still true.
            InitalizeDashboard();

            if (search != null)
            {
                _recordingsToScoreSearchAttributesControl.SetSearchTerms(search.SearchAttributes);
                _recordingsToScoreSearchAttributesControl.SetMaxResults(search.MaxResults);
                // The preview setting goes to both controls; later changes reach the results
                // control through ScorecardPreviewChanged.
                _recordingsToScoreSearchAttributesControl.DisplayScorecardPreview = search.DisplayScorecardPreview;
                _recordingsToScoreSearchResultsControl.DisplayScorecardPreview = search.DisplayScorecardPreview;
            }
        }

        /// <summary>
        /// IQRecordingsToScoreRegisteredView Constructor
        /// </summary>
        /// <param name="registeredView">Registered view IRegisteredView object</param>
        /// <param name="previousViewState">the view state loaded when the view is recreated</param>
        /// <remarks>
        /// This constructor builds a new IQRecordingsToScoreRegisteredView object using the previous view state.
        /// It is called by the IQRecordingsToScoreRegisteredView.LoadView() static method
        /// </remarks>
        public IQRecordingsToScoreRegisteredView(IRegisteredView registeredView, ContentViewState previousViewState) : this()
        {
            RegisteredView = registeredView;
            InitalizeDashboard();

            if (previousViewState != null)
            {                
                // Each control's state is read under ViewId plus the control's Id, the same keys
                // PersistableViewState_Persisting writes, so changing either part leaves saved
                // state unread.
                _recordingsToScoreSearchAttributesControl.SetPersistedViewState(previousViewState[ViewId + _recordingsToScoreSearchAttributesControl.Id]);
                _recordingsToScoreSearchResultsControl.SetPersistedViewState(previousViewState[ViewId + _recordingsToScoreSearchResultsControl.Id]);
            }
        }
        #endregion

        #region Overrides

        protected override void OnLoad(EventArgs e)
        {
            // Widens the attribute control to the client width before the base load runs.
            ResizeControls();
            base.OnLoad(e);
            // Stretches the header label to the right edge less twice its right margin; a width of
            // 800, a left of 3 and a margin of 3 give 800 - (3 + 6) = 791.
            _ultraLabelRecordingsToScore.Width = Width - (_ultraLabelRecordingsToScore.Left + (_ultraLabelRecordingsToScore.Margin.Right * 2));

            // Posted with BeginInvoke so the search runs from the message loop after loading
            // completes rather than inside OnLoad.
            BeginInvoke(new MethodInvoker(() => { ExecuteSearchOnLoad(); }));

            // With a content view this makes it Available; without one it sets the pending flag so
            // ReceiveInterface makes it available later.
            this.IsBusy = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Removes exactly the handlers InitalizeDashboard adds; a handler added there
                // needs a matching removal here.
                if (_recordingsToScoreSearchAttributesControl != null)
                {
                    _recordingsToScoreSearchAttributesControl.AttributeControlSizeChanged -= ExpandableGroupBox_ExpandedStateChanged;
                    _recordingsToScoreSearchAttributesControl.RefreshSearch                -= RefreshResults_Click;
                    _recordingsToScoreSearchAttributesControl.AttributesChanged            -= AttributesChanged;
                    _recordingsToScoreSearchAttributesControl.ScorecardPreviewChanged      -= ScorecardPreviewChanged;
                }

                if (_recordingsToScoreSearchResultsControl != null)
                {
                    _recordingsToScoreSearchResultsControl.SearchResultsChanged -= SearchResultsControl_SearchExecuted;
                }

                if (_IContentView != null)
                {
                    _IContentView.PersistableViewState.Persisting -= PersistableViewState_Persisting;
                    _IContentView.Changed -= _IContentView_Changed;
                    // Detaches the commands provider the factories set, which holds a reference to
                    // this view.
                    _IContentView.SupportedOperations.ContextSensitiveCommands = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        void ExpandableGroupBox_ExpandedStateChanged(object sender, EventArgs e)
        {
            // Raised when the attribute control changes size; the results control is moved and
            // resized to fill the space below it.
            ResetSearchControls();
        }
        
        void RefreshResults_Click(object sender, EventArgs<RecordingsToScoreSearch> args)
        {
            // Made visible first because ExecuteSearchOnLoad hides the results when no criteria
            // were restored.
            _recordingsToScoreSearchResultsControl.Visible = true;
            _recordingsToScoreSearchResultsControl.ExecuteSearch(args.Data);
        }

        void AttributesChanged(object sender, EventArgs<AttributeChangeData> args)
        {
            // Skipped before the handle exists or during loading; afterwards only the attribute
            // control's state is saved, at once, without waiting for the next persist.
            if (!IsHandleCreated || _loadingView)
            {
                return;
            }

            if (_IContentView != null)
            {
                _IContentView.PersistableViewState[ViewId + _recordingsToScoreSearchAttributesControl.Id] = _recordingsToScoreSearchAttributesControl.GetPersistedViewState();    
            }
        }

        void PersistableViewState_Persisting(object sender, CancelEventArgs args)
        {
            // Nothing is written before the handle exists or while loading; after that both
            // controls' states are stored each time the host persists.
            if (!IsHandleCreated || _loadingView)
            {
                return;
            }


            if (_IContentView != null)
            {
                _IContentView.PersistableViewState[ViewId + _recordingsToScoreSearchAttributesControl.Id] = _recordingsToScoreSearchAttributesControl.GetPersistedViewState();
                _IContentView.PersistableViewState[ViewId + _recordingsToScoreSearchResultsControl.Id] = _recordingsToScoreSearchResultsControl.GetPersistedViewState();
            }
        }

        void ScorecardPreviewChanged(object sender, EventArgs<bool> args)
        {
            // Keeps the results control's preview setting in step with the attribute control's.
            _recordingsToScoreSearchResultsControl.DisplayScorecardPreview = args.Data;
        }

        void SearchResultsControl_SearchExecuted(object sender, EventArgs<int> args)
        {
            // May be raised off the UI thread; the call is then posted back with BeginInvoke and
            // this method runs again on the UI thread before touching the label.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate
                            {
                                SearchResultsControl_SearchExecuted(sender, args);
                            });
                return;

            }


            // A positive count fills the format, so 12 gives RecordingsToScoreWithResults
            // formatted with 12; zero or a negative count shows the plain title.
            _ultraLabelRecordingsToScore.Text = args.Data > 0 ? string.Format(CultureInfo.CurrentCulture, RecordingsToScoreWithResults, args.Data)
                                                              : RecordingsToScore;
        }

        void _IContentView_Changed(object sender, EventArgs e)
        {
            // Copies a non-empty user title into the title when they differ other than by case;
            // once copied they compare equal, so a repeated Changed event does nothing.
            if (!string.IsNullOrEmpty(_IContentView.UserTitle) && !string.Equals(_IContentView.Title, _IContentView.UserTitle, StringComparison.InvariantCultureIgnoreCase))
            {
                _IContentView.Title = _IContentView.UserTitle;
            }
        }

        void InitalizeDashboard()
        {
            // Called by both public constructors; subscribes to the control events that Dispose
            // later removes.
            _recordingsToScoreSearchAttributesControl.NeedCancelButton = false;

            _recordingsToScoreSearchAttributesControl.AttributeControlSizeChanged  += ExpandableGroupBox_ExpandedStateChanged;
            _recordingsToScoreSearchAttributesControl.RefreshSearch                += RefreshResults_Click;
            _recordingsToScoreSearchAttributesControl.AttributesChanged            += AttributesChanged;
            _recordingsToScoreSearchAttributesControl.ScorecardPreviewChanged      += ScorecardPreviewChanged;

            _recordingsToScoreSearchResultsControl.SearchResultsChanged            += SearchResultsControl_SearchExecuted;
        }

        void ResetSearchControls()
        {
            try
            {
                // Places the results control below the attribute control with a gap of twice its
                // bottom margin; a Bottom of 120 and a margin of 3 put it at Y = 126.
                _recordingsToScoreSearchResultsControl.Location =
                    new Point(_recordingsToScoreSearchResultsControl.Location.X,
                              _recordingsToScoreSearchAttributesControl.Bottom + (_recordingsToScoreSearchAttributesControl.Margin.Bottom) * 2);

                // Takes the client width less its X and one pixel, and the height down to its
                // bottom margin; a client width of 800 and X of 3 give a width of 796.
                _recordingsToScoreSearchResultsControl.Size = new Size(ClientSize.Width - (_recordingsToScoreSearchResultsControl.Location.X + 1),
                                                                        Height - (_recordingsToScoreSearchResultsControl.Top + _recordingsToScoreSearchResultsControl.Margin.Bottom));
                }
            catch (Exception exc)
            {
                // Layout failures are only traced, so the size-change handler does not throw.
                TraceTopics.InteractionQuality.exception(exc);
            }
        }

        void ResizeControls()
        {
            // Only the width changes; the attribute control keeps its height.
            _recordingsToScoreSearchAttributesControl.Size = new Size((ClientSize.Width - (_recordingsToScoreSearchAttributesControl.Location.X + 1)), _recordingsToScoreSearchAttributesControl.Height);
        }

        /// <summary>
        /// Runs the restored search only when it has at least one attribute; otherwise the results
        /// stay hidden and the criteria are opened.
        /// </summary>
        void ExecuteSearchOnLoad()
        {
            try
            {
                RecordingsToScoreSearch defaultSearch = _recordingsToScoreSearchAttributesControl.GetExecuteSearch();
                if (defaultSearch != null && defaultSearch.SearchAttributes != null && defaultSearch.SearchAttributes.Count > 0)
                {
                    // With criteria present, the criteria box collapses and the results are shown
                    // before the search runs.
                    _recordingsToScoreSearchAttributesControl.ExpandableGroupBox.Expanded = false;
                    _recordingsToScoreSearchResultsControl.Visible = true;

                    _recordingsToScoreSearchResultsControl.ExecuteSearch(defaultSearch);
                }
                else
                {
                    _recordingsToScoreSearchAttributesControl.ExpandableGroupBox.Expanded = true;
                    _recordingsToScoreSearchResultsControl.Visible = false;
                }
            }
            catch (Exception exc)
            {
                TraceTopics.InteractionQuality.exception(exc);
            }
            finally
            {
                // Cleared in finally so that, even after a failed search, later attribute changes
                // and persisting write state.
                _loadingView = false;
            }
        }
        #endregion

        #region IIQRegisteredView interface members

        /// <summary>
        /// A fixed id for this kind of view, not the per-instance id the factories generate; it
        /// prefixes the persisted-state keys and the generated view ids.
        /// </summary>
        public string ViewId
        {
            get
            {
                return IQRegisteredViewsFactory.ViewIDs.RecordingsToScore;
            }
        }

        public string DefaultTitle
        {
            get
            {
                return IQRegisteredViewsFactory.ViewTitles.RecordingsToScore;
            }
        }

        public string DefaultDescription
        {
            get
            {
                return IQResources.IQRecordingsToScoreViewDesc;
            }
        }

        public Icon ViewIcon
        {
            get
            {
                return _viewIcon;
            }
        }

        public IHelpTopicReference HelpTopic
        {
            get
            {
                return HelpIds.IqmRecordingsToScoreView;
            }
        }
        public IRegisteredView RegisteredView { get; set; }

        public void ProcessConnectionStateChanged(ConnectionStateChangedEventArgs e)
        {
            try
            {
                // Forwarded to the results control; exceptions are traced and not passed to the
                // caller.
                _recordingsToScoreSearchResultsControl.ProcessConnectionStateChanged(e);
            }
            catch (Exception exc)
            {
                TraceTopics.InteractionQuality.exception(exc);
            }
        }

        public void ProcessRecorderDatabaseUpdate(RecorderDBNotification e)
        {
            try
            {
                // Same forwarding as ProcessConnectionStateChanged, for recorder database
                // notifications.
                _recordingsToScoreSearchResultsControl.ProcessRecorderDatabaseUpdate(e);
            }
            catch (Exception exc)
            {
                TraceTopics.InteractionQuality.exception(exc);
            }
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Creates and shows a new view after the user fills in the attribute form. Returns null
        /// when contentGroup is null, the form is cancelled, an exception occurs, or viewid names a
        /// view already in the group, in which case that view is only shown.
        /// </summary>
        public static IQRecordingsToScoreRegisteredView NewView(string viewid, IQManager manager, IContentGroup contentGroup, IRegisteredView registeredView)
        {
            using (TraceTopics.InteractionQuality.scope())
            {
                try
                {
                    IQRecordingsToScoreRegisteredView recordingsToScoreRegisteredView = null;

                    if (contentGroup != null)
                    {
                        //Build the Search Form and show it as an attribute for this report.
                        RecordingsToScoreSearch search;
                        using (RecordingsToScoreSearchAttributesForm form = new RecordingsToScoreSearchAttributesForm())
                        {
                            // The form is modal and disposed by the using block, so its Search is
                            // copied out before the block ends.
                            form.ShowModal();

                            if (form.DialogResult == DialogResult.Cancel)
                            {
                                TraceTopics.InteractionQuality.note("user cancelled the attribute form; view will not be created");
                                return null;
                            }

                            search = form.Search;
                        }

                        //find or add the view
                        IContentView contentView;
                        // Unlike LoadView, any id not found in the group is replaced, not only a
                        // blank one; the new id is the type id followed by a new GUID, so each new
                        // view gets its own id.
                        if (string.IsNullOrWhiteSpace(viewid) == true || contentGroup.Views.TryGetValue(viewid, out contentView) == false)
                        {
                            viewid = IQRegisteredViewsFactory.ViewIDs.RecordingsToScore + Guid.NewGuid();

                            recordingsToScoreRegisteredView = new IQRecordingsToScoreRegisteredView(registeredView, search);
                            contentView = contentGroup.Views.AddNew(registeredView, viewid, recordingsToScoreRegisteredView.DefaultTitle,
                                                                                recordingsToScoreRegisteredView.DefaultDescription,
                                                                                recordingsToScoreRegisteredView.ViewIcon, null,
                                                                                recordingsToScoreRegisteredView);
                            
                            // The provider routes the run-search command to this instance's
                            // RunSearch; Dispose sets the property back to null.
                            contentView.SupportedOperations.ContextSensitiveCommands = new IQRecordingsToScoreViewContextSensitiveCommandsProvider(manager, recordingsToScoreRegisteredView);
                            contentView.HelpTopic = recordingsToScoreRegisteredView.HelpTopic;
                        }

                        if (contentView != null)
                        {
                            contentView.Show();
                        }

                        return recordingsToScoreRegisteredView;
                    }
                }
                catch (Exception exc)
                {
                    TraceTopics.InteractionQuality.exception(exc);
                }
                return null;
            }
        }

        /// <summary>
        /// LoadView static method
        /// </summary>
        /// <param name="viewState">the view state loaded when the view is recreated</param>
        /// <param name="manager">IQManager object</param>
        /// <param name="contentGroup">contentGroup  object</param>
        /// <param name="registeredView">Registered view IRegisterview object</param>
        /// <returns>IQRecordingsToScoreRegisteredView object</returns>
        public static IQRecordingsToScoreRegisteredView LoadView(ContentViewState viewState, IQManager manager, IContentGroup contentGroup, IRegisteredView registeredView)
        {
            using (TraceTopics.InteractionQuality.scope())
            {
                try
                {
                    IQRecordingsToScoreRegisteredView recordingsToScoreRegisteredView = null;
                    if (contentGroup != null)
                    {
                        //find or add the view
                        string viewid = viewState != null ? viewState.Id : null;
                        IContentView view;
                        if (string.IsNullOrWhiteSpace(viewid) == true || contentGroup.Views.TryGetValue(viewid, out view) == false)
                        {
                            if (string.IsNullOrWhiteSpace(viewid))
                            {
                                viewid = IQRegisteredViewsFactory.ViewIDs.RecordingsToScore + Guid.NewGuid();
                            }
                            recordingsToScoreRegisteredView = new IQRecordingsToScoreRegisteredView(registeredView, viewState);
                            // Title and description come from the same values DefaultTitle and
                            // DefaultDescription return.
                            view = contentGroup.Views.AddNew(registeredView, viewid, IQRegisteredViewsFactory.ViewTitles.RecordingsToScore, IQResources.IQRecordingsToScoreViewDesc,
                                                     recordingsToScoreRegisteredView.ViewIcon, null, recordingsToScoreRegisteredView);
                            view.SupportedOperations.ContextSensitiveCommands = new IQRecordingsToScoreViewContextSensitiveCommandsProvider(manager, recordingsToScoreRegisteredView);
                            view.HelpTopic = recordingsToScoreRegisteredView.HelpTopic;
                        }
                        if (view != null)
                        {
                            view.Show();
                        }

                        return recordingsToScoreRegisteredView;
                    }
                }
                catch (Exception exc)
                {
                    TraceTopics.InteractionQuality.exception(exc);
                }

                return null;
            }
        }
        #endregion

        /// <summary>
        /// Entry point for the run-search command from the commands provider; the work is handed to
        /// the attribute control.
        /// </summary>
        public void RunSearch()
        {
            _recordingsToScoreSearchAttributesControl.RunSearch();
        }
    }
}
