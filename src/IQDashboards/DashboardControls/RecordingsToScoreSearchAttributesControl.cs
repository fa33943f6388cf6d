/*
 * Builds the search for recordings to score from its child controls: scoring statuses, scoring
 * users, a date term on either recording date or scoring date, a max-results count and a
 * scorecard-preview flag. UpdateSearchTerms reads all of these into the one
 * RecordingsToScoreSearch held in _search, which GetSearch and GetExecuteSearch return and
 * RunSearch sends out through RefreshSearch. View state goes both ways as a dictionary of
 * AttributeChangeData keyed by attribute name: GetPersistedViewState writes it and
 * SetPersistedViewState reads the same keys and shapes back. Edits in child controls are forwarded
 * as AttributesChanged events, but handlers and layout helpers return early until the window
 * handle exists. The constructor fills in defaults before a host applies any saved state.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELMEDEX.IceLib.Connection;
using PELMEDEX.Cafe.Interface.Application;
using PELMEDEX.Interaction.Quality.IQDashboards.DashboardControl;
using PELMEDEX.Recorder.Cafe.Resources;
using PELMEDEX.Recorder.Cafe.Searches;
using PELMEDEX.Recorder.Cafe.Searches.DBTrannet;
using PELMEDEX.Recorder.Shared;
using PELMEDEX.Recorder.Shared.DB;
using PELMEDEX.Recorder.Transactions;
using PELMEDEX.Searches;
using PELMEDEX.Searches.DbTranNet.TransDef;
using PELMEDEX.Documentation;
using PELMEDEX.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win;
using PELMEDEX.Diagnostics;

namespace PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls
{
	public partial class RecordingsToScoreSearchAttributesControl : UserControl, IDashboardControl
	{
		#region Private Attributes

		private static readonly string						RecordingsToScoreSearchAttributesId = "RecordingsToScore.SearchAttributesControl";
        /// <summary>
        /// HideConfiguration and ShowConfiguration are the group box captions that
        /// UpdateAttributeConfiguration picks from the expanded state.
        /// </summary>
        private static readonly string						HideConfiguration = IQResources.HideConfiguration;
        private static readonly string						ShowConfiguration = IQResources.ShowConfiguration;
        /// <summary>
        /// These two keys sit in the persisted dictionary beside the attribute-name keys, and
        /// GetPersistedViewState and SetPersistedViewState must use the same strings.
        /// </summary>
        private static readonly string						DisplayScorecardPreviewPersistedState = "DisplayScorecardPreview";
        private static readonly string						MaxResultsPersistedState = "MaxResultsPersistedState";

        /// <summary>
        /// One instance is reused: UpdateSearchTerms clears and refills it, so every caller of
        /// GetSearch or GetExecuteSearch holds the same object, and a later call changes what
        /// earlier callers see.
        /// </summary>
        private RecordingsToScoreSearch						_search = new RecordingsToScoreSearch();
		/// <summary>
		/// Applied by InitalizeCancelButton, which shows or hides the cancel button and lays out
		/// the button row around it.
		/// </summary>
		private bool										_needCancelButton;
		#endregion

		#region Public Attributes

		/// <summary>
		/// Raised by RunSearch with the built search once validation and the build have succeeded.
		/// </summary>
		public EventHandler<EventArgs<RecordingsToScoreSearch>>	RefreshSearch;
		/// <summary>
		/// Raised after expand or collapse, once the control's own height has been updated.
		/// </summary>
		public EventHandler									AttributeControlSizeChanged;
		/// <summary>
		/// Raised with an attribute name and its current value whenever a child control reports a
		/// change.
		/// </summary>
		public EventHandler<EventArgs<AttributeChangeData>> AttributesChanged;
        /// <summary>
        /// Raised when the preview check box toggles after the handle exists, and also when
        /// SetPersistedViewState restores the flag.
        /// </summary>
        public EventHandler<EventArgs<bool>> ScorecardPreviewChanged;
		#endregion

		#region IDashboardControl Members
		public string Id
		{
			get { return RecordingsToScoreSearchAttributesId; }
		}

		/// <summary>
		/// Called when the connection state changes to process any required actions.
		/// </summary>
		/// <param name="e"></param>
		public void ProcessConnectionStateChanged(ConnectionStateChangedEventArgs e)
		{
			
		}

		/// <summary>
		/// Called when a quality management database update occurs to process any required actions.
		/// </summary>
		/// <param name="e"></param>
		public void ProcessRecorderDatabaseUpdate(RecorderDBNotification e)
		{
		}

		/// <summary>
		/// Sets the persisted state of the control when it is first added.
		/// </summary>
		/// <param name="viewState"></param>
		public void SetPersistedViewState(object viewState)
		{
			// Any exception is traced and swallowed, so a bad state leaves the controls with
			// whatever the steps before the failure already set.
			try
			{
				// Anything other than this dictionary type, null included, is ignored and the
				// controls keep their current values.
				Dictionary<string, AttributeChangeData> persistedState = viewState as Dictionary<string, AttributeChangeData>;

				if (persistedState != null)
				{
					// The session user is not auto-added, so the restored entry alone decides the
					// scoring users.
					_scoringUsersAutoCompleteAttributeControl.AddDefaultSessionUser = false;

					// Populate the Attribute Control that holds the scoring status checkboxes.
					AttributeChangeData persistedScoringStatus = null;
					// A missing or null status entry takes the same path as a non-list value: null
					// is passed to CheckChoices.
					if (persistedState.TryGetValue(IRSearchAttributeNames.SCORING_STATUS, out persistedScoringStatus) && persistedScoringStatus != null)
					{
						List<string> scoringStatusData = persistedScoringStatus.Data as List<string>;
						_scoringStatusCheckboxAttributeControl.CheckChoices(scoringStatusData != null ? scoringStatusData.ToArray() : null);
					}
					else
					{
						_scoringStatusCheckboxAttributeControl.CheckChoices(null);
					}

					// Populate the scoring users attribute control.
					AttributeChangeData persistedScoringUsers = null;
					// Users are restored only when Data is a List<DisplayNameIndividual>;
					// otherwise the user control is left untouched apart from the flag set above.
					if (persistedState.TryGetValue(IRSearchAttributeNames.QN_SCORING_USER, out persistedScoringUsers) && persistedScoringUsers != null)
					{
						List<DisplayNameIndividual> scoringUsers = persistedScoringUsers.Data as List<DisplayNameIndividual>;
						if (scoringUsers != null)
						{
							_scoringUsersAutoCompleteAttributeControl.SetIndividuals(scoringUsers);
						}
					}

					// Populate the date time range attribute control.
					AttributeChangeData persistedDateTimeRange = null;
					// The persisted term is turned back into a SearchTermDB; blank date strings
					// become null flags, the inverse of GetDateTimePersistedData, which writes
					// String.Empty for null dates.
					if (persistedState.TryGetValue(IRSearchAttributeNames.QFORM_SCORINGDATE, out persistedDateTimeRange) && persistedDateTimeRange != null)
					{
						DateTimePersistedSearchTermDB persistedSearchTerm = persistedDateTimeRange.Data as DateTimePersistedSearchTermDB;
						if (persistedSearchTerm != null)
						{
							// Selects the date type by attribute name, the same matching
							// SetSearchTerms uses for the combo.
							_comboBoxType.SelectedValue = persistedSearchTerm.AttributeName;

							// IsEmpty is set to False because GetDateTimePersistedData only saves
							// fields whose IsEmpty is False, so the term round-trips.
							SearchTermDB searchTerm = new SearchTermDB()
							{
								IsEmpty = DBBoolean.False,
								FieldName = persistedSearchTerm.FieldName,
								StringValue = persistedSearchTerm.StringValue,
								IntegerValue = persistedSearchTerm.IntegerValue,
								OperatorValue = persistedSearchTerm.OperatorValue,
								DateStartValue = persistedSearchTerm.DateStartValue,
								DateStartValue_NULL_ = String.IsNullOrWhiteSpace(persistedSearchTerm.DateStartValue),
								DateEndValue = persistedSearchTerm.DateEndValue,
								DateEndValue_NULL_ = String.IsNullOrWhiteSpace(persistedSearchTerm.DateEndValue)
							};

							_dateTimeAttributeControl.SetSearchTerms(new List<AttributeData>() { new AttributeData(searchTerm) });
						}
					}

					AttributeChangeData persistedDisplayScorecardPreview = null;
					// The flag is stored as a string; "True" parses to true, and text that fails
					// to parse leaves false. Setting the check box raises nothing before the
					// handle exists, so the event is raised here as well; with a handle and a
					// changed value, listeners hear it twice.
					if (persistedState.TryGetValue(DisplayScorecardPreviewPersistedState, out persistedDisplayScorecardPreview) && persistedDisplayScorecardPreview != null
						&& persistedDisplayScorecardPreview.Data != null)
					{
						bool displayScorecardPreview = false;
						Boolean.TryParse(persistedDisplayScorecardPreview.Data.ToString(), out displayScorecardPreview);
						DisplayScorecardPreview = displayScorecardPreview;
						OnScorecardPreviewChanged(displayScorecardPreview);
					}

					AttributeChangeData persistedMaxResults = null;
					// int.TryParse writes 0 when parsing fails, replacing the DefaultMaxResults
					// starting value; SetMaxResults then clamps whatever results into the allowed
					// range.
					if (persistedState.TryGetValue(MaxResultsPersistedState, out persistedMaxResults) && persistedMaxResults.Data != null)
					{
						int maxResults = IRDBSearchMaxResults.DefaultMaxResults;
						int.TryParse(persistedMaxResults.Data.ToString(), out maxResults);
						SetMaxResults(maxResults);
					}
				}
			}
			catch (Exception ex)
			{
				TraceTopics.InteractionQuality.exception(ex);
			}
		}

		/// <summary>
		/// Gets the persisted state of this control at its current state.
		/// </summary>
		/// <returns></returns>
		public object GetPersistedViewState()
		{
			// Five entries: the three attribute-name keys and the two keys of this class, each as
			// the value shape SetPersistedViewState casts back.
			Dictionary<string, AttributeChangeData> persistedData = new Dictionary<string, AttributeChangeData>();

			try
			{
				// Save the scoring status to the view state
				persistedData.Add(IRSearchAttributeNames.SCORING_STATUS, new AttributeChangeData(IRSearchAttributeNames.SCORING_STATUS,
					_scoringStatusCheckboxAttributeControl.GetCheckedDBEnumChoices()));

				// Save the scoring users to the view state
				persistedData.Add(IRSearchAttributeNames.QN_SCORING_USER, new AttributeChangeData(IRSearchAttributeNames.QN_SCORING_USER,
					_scoringUsersAutoCompleteAttributeControl.GetIndividuals()));

				// Save the date time range to the view state
				persistedData.Add(IRSearchAttributeNames.QFORM_SCORINGDATE, new AttributeChangeData(IRSearchAttributeNames.QFORM_SCORINGDATE, GetDateTimePersistedData()));
				// Stored as the bool's string form so SetPersistedViewState can read it with
				// Boolean.TryParse.
				persistedData.Add(DisplayScorecardPreviewPersistedState, new AttributeChangeData(DisplayScorecardPreviewPersistedState, DisplayScorecardPreview.ToString()));
				// The raw trimmed text is saved unchecked; on restore it passes through
				// SetMaxResults, which clamps it.
				persistedData.Add(MaxResultsPersistedState, new AttributeChangeData(MaxResultsPersistedState, _maxResultsNumericTextBox.Text.Trim()));

			}
			catch (Exception ex)
			{
				TraceTopics.InteractionQuality.exception(ex);
				// On any failure the part-filled dictionary is dropped; SetPersistedViewState
				// treats null as nothing to restore.
				return null;
			}

			return persistedData;
		}
		#endregion

		public UltraExpandableGroupBox ExpandableGroupBox
		{
			get { return _ultraExpandableGroupBox; }
		}

		/// <summary>
		/// The cancel button has DialogResult.Cancel from the designer, so in a form that uses
		/// dialog results it ends the dialog with Cancel without code here.
		/// </summary>
		public Button RunSearchButton
		{
			get { return _runSearchButton; }
		}


		public Button CancelSearch
		{
			get { return _cancelButton; }
		}

		/// <summary>
		/// Setting this lays out the buttons at once if the handle exists; otherwise OnLoad applies
		/// it.
		/// </summary>
		public bool NeedCancelButton
		{
			get { return _needCancelButton; }
			set
			{
				_needCancelButton = value;
				InitalizeCancelButton();
			}
		}

        /// <summary>
        /// Reads and writes the check box directly; setting it raises CheckedChanged, which only
        /// forwards once the handle exists.
        /// </summary>
        [Browsable(false)]
        public bool DisplayScorecardPreview
        {
            get { return _scorecardPreviewCheckBox.Checked; }
            set { _scorecardPreviewCheckBox.Checked = value; }
        }

		/// <summary>
		/// Each On* helper traces and swallows any exception thrown while raising its event, so a
		/// failing subscriber does not reach RunSearch or the UI handlers.
		/// </summary>
		protected virtual void OnRefreshSearch(RecordingsToScoreSearch search)
		{
            try
            {
				EventsHelper.Raise<EventArgs<RecordingsToScoreSearch>>(RefreshSearch, this, new EventArgs<RecordingsToScoreSearch>(search));
            }
            catch (Exception ex)
            {
                TraceTopics.InteractionQuality.exception(ex);
            }
		}

		protected virtual void OnAttributeControlSizeChanged()
		{
            try
            {
                EventsHelper.Raise(AttributeControlSizeChanged, this, null);
            }
            catch (Exception ex)
            {
                TraceTopics.InteractionQuality.exception(ex);
            }
		}

		/// <summary>
		/// Wraps the name and value in the same AttributeChangeData pair that the persisted
		/// dictionary holds.
		/// </summary>
		protected virtual void OnAttributesChanged(string attribute, object data)
		{
            try
            {
                EventsHelper.Raise<EventArgs<AttributeChangeData>>(AttributesChanged, this, new EventArgs<AttributeChangeData>(new AttributeChangeData(attribute, data)));
            }
            catch (Exception ex)
            {
                TraceTopics.InteractionQuality.exception(ex);
            }
		}

        protected virtual void OnScorecardPreviewChanged(bool previewScorecard)
        {
            try
            {
				EventsHelper.Raise<EventArgs<bool>>(ScorecardPreviewChanged, this, new EventArgs<bool>(previewScorecard));
            }
            catch (Exception ex)
            {
                TraceTopics.InteractionQuality.exception(ex);
            }		}

		/// <summary>
		/// Creates a new instance of a <see cref="RecordingsToScoreSearchAttributesControl"/>
		/// </summary>
        public RecordingsToScoreSearchAttributesControl()
		{
			// InitializeComponent must run first because every later step uses the child controls
			// it creates.
			InitializeComponent();

			_ultraExpandableGroupBox.Expanded = true;
			// No handle exists yet, so this raises no ScorecardPreviewChanged event.
			_scorecardPreviewCheckBox.Checked = true;

			InitializeSearchAttributes();
			// Replaces the designer's fixed error text with the shared resource string.
			_maxResultsNumericTextBox.ErrorString = PELMEDEX.Recorder.Cafe.Searches.Searches.InvalidMaxResults;
			// Puts the clamped default into both _search and the text box.
			SetMaxResults(IRDBSearchMaxResults.DefaultMaxResults);
		}

		/// <summary>
		/// Event when the user control loads.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Stretches the group box to the control's width less its left offset and twice its
			// right margin; width 800, Left 3 and Margin.Right 3 give 800 - (3 + 6) = 791.
			_ultraExpandableGroupBox.Width = this.Width - (_ultraExpandableGroupBox.Left + _ultraExpandableGroupBox.Margin.Right * 2);
			// Applies the button layout that was skipped while no handle existed.
			InitalizeCancelButton();
		}

		/// <summary>
		/// Event when help is requested.
		/// </summary>
		/// <param name="hevent"></param>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
            try
            {
                // The |= keeps Handled true if an earlier handler already set it.
                hevent.Handled |= HelpUtilities.ShowTopicReference(HelpIds.IqmRecordingsToScoreViewAttributes);
            }
            catch (Exception ex)
            {
                TraceTopics.InteractionQuality.exception(ex);
            }

			base.OnHelpRequested(hevent);
		}

		/// <summary>
		/// Lays out the bottom row right to left from the date group box's right edge: cancel if
		/// shown, then run, then the max-results box, then its label.
		/// </summary>
		private void InitalizeCancelButton()
		{
			// Before the handle exists this does nothing; OnLoad calls it again.
			if (!IsHandleCreated)
			{
				return;
			}

			_cancelButton.Visible = _needCancelButton;

			if (_needCancelButton)
			{
                // Cancel is placed using the run button's width; with date box Right 700, width 75
                // and Margin.Left 3, cancel goes to x 625 and run to 625 - (75 + 6) = 544.
                _cancelButton.Location = new System.Drawing.Point(_groupBoxDateTime.Right - _runSearchButton.Width, _runSearchButton.Location.Y);
                _runSearchButton.Location = new Point(_cancelButton.Left - (_runSearchButton.Width + _runSearchButton.Margin.Left * 2), _runSearchButton.Location.Y);
			}
			else
			{
				_runSearchButton.Location = new Point(_groupBoxDateTime.Right - _runSearchButton.Width, _runSearchButton.Location.Y);
			}

			// The text box keeps a gap of twice its left margin from the run button, while the
			// label below keeps a gap of one.
			_maxResultsNumericTextBox.Location = new Point(_runSearchButton.Left - (_maxResultsNumericTextBox.Width + _maxResultsNumericTextBox.Margin.Left * 2), _maxResultsNumericTextBox.Location.Y);
			_labelMaxResults.Location = new Point(_maxResultsNumericTextBox.Left - (_labelMaxResults.Width + _maxResultsNumericTextBox.Margin.Left), _labelMaxResults.Location.Y);

		}

		/// <summary>
		/// Fills the date-type combo, hooks the change handlers and loads the default search terms,
		/// all before a handle exists, so the hooked handlers raise nothing during this.
		/// </summary>
		private void InitializeSearchAttributes()
		{
			List<EnumDataValues> availableChoices = new List<EnumDataValues>();

			availableChoices.Add(new EnumDataValues(RecorderSharedResources.RecordingDateTime, (long)AttributeId.RECORDING_DATE_TIME, IRSearchAttributeNames.RECORDING_DATE));
			availableChoices.Add(new EnumDataValues(RecorderResources.AttributeScoringDate, (long)AttributeId.SCORING_DATE, IRSearchAttributeNames.QFORM_SCORINGDATE));

			// Each item carries an AttributeId as its Ordinal, which UpdateSearchTerms and
			// GetDateTimePersistedData cast back to pick the date attribute.
			_comboBoxType.DataSource = availableChoices;
			_comboBoxType.DisplayMember = EnumDataValues.DisplayNameMember;
			_comboBoxType.ValueMember = EnumDataValues.ValueMember;

			_scoringStatusCheckboxAttributeControl.AttributeId = AttributeId.SCORING_STATUS;
			_scoringStatusCheckboxAttributeControl.AttributeModified += ScoringStatusAttributeControl_Modified;

			_dateTimeAttributeControl.AttributeId = AttributeId.SCORING_DATE;
			_dateTimeAttributeControl.AttributeModified += DateTimeAttributeControl_Modified;

			_scoringUsersAutoCompleteAttributeControl.AttributeId = AttributeId.QN_SCORING_USER;
			_scoringUsersAutoCompleteAttributeControl.AttributeModified += ScoringUsersAttributeControl_Modified;

			List<EnumDataValues> scoringStatusData = new List<EnumDataValues>();
			scoringStatusData.Add(new EnumDataValues(PELMEDEXSearchQuestionnaireScoringStatus.Assigned, IRSearchQuestionnaireScoringStatus.DBEnumValues.Assigned));
			scoringStatusData.Add(new EnumDataValues(PELMEDEXSearchQuestionnaireScoringStatus.Saved, IRSearchQuestionnaireScoringStatus.DBEnumValues.Saved));
			scoringStatusData.Add(new EnumDataValues(PELMEDEXSearchQuestionnaireScoringStatus.Finished, IRSearchQuestionnaireScoringStatus.DBEnumValues.Finished));
			// Three status check boxes, laid out left to right.
			_scoringStatusCheckboxAttributeControl.SetEnumChoices(scoringStatusData, FlowDirection.LeftToRight);

			// Default status filter: Assigned OR Saved; the OR conjunction on the first term joins
			// it to the second.
			SearchTermDB searchTermDB1 = new SearchTermDB();
			searchTermDB1.AttributeName = IRSearchAttributeNames.SCORING_STATUS;
			searchTermDB1.FieldName = IRSearchFieldNames.SCORING_STATUS;
			searchTermDB1.StringValue = IRSearchQuestionnaireScoringStatus.DBEnumValues.Assigned;
			searchTermDB1.OperatorValue = IRSearchOperators.EQUAL;
			searchTermDB1.Conjunction = IRSearchConjuctions.OR;

			SearchTermDB searchTermDB2 = new SearchTermDB();
			searchTermDB2.AttributeName = IRSearchAttributeNames.SCORING_STATUS;
			searchTermDB2.FieldName = IRSearchFieldNames.SCORING_STATUS;
			searchTermDB2.StringValue = IRSearchQuestionnaireScoringStatus.DBEnumValues.Saved;
			searchTermDB2.OperatorValue = IRSearchOperators.EQUAL;

			AttributeData attribData = new AttributeData();
			// Both terms go into one AttributeData as two fields, the shape UpdateSearchTerms
			// checks (Fields.Count > 1) before adding a count term.
			attribData.Fields.AddRange(new AttributeField[] { new AttributeField(searchTermDB1), new AttributeField(searchTermDB2) });

			_scoringStatusCheckboxAttributeControl.SetSearchTerms(new List<AttributeData>(new AttributeData[] { attribData }));

			// Default date term is relative, so both absolute date values are flagged null.
			SearchTermDB searchTermDBDateTime = new SearchTermDB();
			searchTermDBDateTime.AttributeName = IRSearchAttributeNames.QFORM_SCORINGDATE;
			searchTermDBDateTime.FieldName = IRSearchFieldNames.RELATIVE_DATE_TIME;
			searchTermDBDateTime.StringValue = IRSearchRelativeDate.DBEnumValues.Today;
			searchTermDBDateTime.IntegerValue = 1;
			searchTermDBDateTime.OperatorValue = IRSearchOperators.BEFORE;
			searchTermDBDateTime.DateStartValue_NULL_ = true;
			searchTermDBDateTime.DateEndValue_NULL_ = true;

			AttributeData attribDataDateTime = new AttributeData(searchTermDBDateTime);
			_dateTimeAttributeControl.SetSearchTerms(new List<AttributeData>(new AttributeData[] { attribDataDateTime }));

			// By default, we will add the default session user as the only scoring user
			_scoringUsersAutoCompleteAttributeControl.AddDefaultSessionUser = true;

			// Sets the caption for the expanded state; ResetSearchControls returns at once here
			// because no handle exists yet.
			UpdateAttributeConfiguration();
			ResetSearchControls();
		}

		/// <summary>
		/// Sizes the control to end just below the group box, so it shrinks when the box collapses
		/// and grows when it expands.
		/// </summary>
		private void ResetSearchControls()
		{
			if (!IsHandleCreated)
			{
				return;
			}

			try
			{
                Height = _ultraExpandableGroupBox.Bottom + _ultraExpandableGroupBox.Margin.Bottom;
			}
			catch (Exception ex)
			{
				TraceTopics.InteractionQuality.exception(ex);
			}
		}

		private void UpdateAttributeConfiguration()
		{
			_ultraExpandableGroupBox.Text = _ultraExpandableGroupBox.Expanded ? HideConfiguration : ShowConfiguration;
		}

		/// <summary>
		/// Builds the search in a fixed order: date terms, an optional count term then the
		/// statuses, an optional count term then the users, then max results and the preview flag.
		/// needDisplayName goes to the users control; GetSearch passes true, GetExecuteSearch and
		/// RunSearch pass false.
		/// </summary>
		private RecordingsToScoreSearch UpdateSearchTerms(bool needDisplayName)
		{
            try
            {
                // Cleared first so repeated calls do not pile up attributes in the shared search.
                _search.SearchAttributes.Clear();

                EnumDataValues attributeType = _comboBoxType.SelectedItem as EnumDataValues;
                // The combo item's Ordinal is cast back to an AttributeId so the date control
                // emits terms for the selected date type.
                _dateTimeAttributeControl.AttributeId = (AttributeId)attributeType.Ordinal;
                _search.SearchAttributes.AddRange(_dateTimeAttributeControl.GetSearchTerms());

                IList<AttributeData> scoringStatusData = _scoringStatusCheckboxAttributeControl.GetSearchTerms();

                // The count term appears only when the status attribute has two or more fields;
                // Assigned plus Saved gives a term with IntegerValue 2 and AND, placed just before
                // the status attribute. A single checked status gets none.
                if (scoringStatusData.Count > 0 && scoringStatusData[0].Fields.Count > 1)
                {
                    SearchTermDB searchTermDB = new SearchTermDB();
                    searchTermDB.SearchTermId = PELMEDEX.Recorder.Transactions.UUID.CreateRandom().ToGuid();
                    searchTermDB.Conjunction = IRSearchConjuctions.AND;
                    searchTermDB.IntegerValue = scoringStatusData[0].Fields.Count;
                    searchTermDB.IntegerValue_NULL_ = true;
                    _search.SearchAttributes.Add(new AttributeData(searchTermDB));
                }

                _search.SearchAttributes.AddRange(scoringStatusData);

                IList<AttributeData> scoringUsersData = _scoringUsersAutoCompleteAttributeControl.GetSearchTerms(needDisplayName);

                // For users the count term is added for any non-empty list and counts attributes,
                // not fields; three user attributes give IntegerValue 3.
                if (scoringUsersData.Count > 0)
                {
                    SearchTermDB searchTermDB = new SearchTermDB();
                    searchTermDB.SearchTermId = PELMEDEX.Recorder.Transactions.UUID.CreateRandom().ToGuid();
                    searchTermDB.Conjunction = IRSearchConjuctions.AND;
                    searchTermDB.IntegerValue = scoringUsersData.Count;
                    searchTermDB.IntegerValue_NULL_ = true;
                    _search.SearchAttributes.Add(new AttributeData(searchTermDB));
                }
                _search.SearchAttributes.AddRange(scoringUsersData);

                // Blank or unparsable text gives 0, and nothing here clamps the value as
                // SetMaxResults does; RunSearch checks the text before building.
                int maxResults = 0;
                if (!string.IsNullOrWhiteSpace(_maxResultsNumericTextBox.Text))
                {
                    int.TryParse(_maxResultsNumericTextBox.Text.Trim(), out maxResults);
                }
                _search.MaxResults = maxResults;

                _search.DisplayScorecardPreview = DisplayScorecardPreview;
            }
            catch (Exception ex)
            {
                TraceTopics.InteractionQuality.exception(ex);
                // Null marks failure; _search may by then hold a part-rebuilt attribute list.
                return null;
            }

			return _search;
		}

        /// <summary>
        /// Returns the first non-empty field of the date control's first attribute, named after the
        /// combo's selected type; null if every field is empty or anything throws.
        /// </summary>
        private DateTimePersistedSearchTermDB GetDateTimePersistedData()
        {
            DateTimePersistedSearchTermDB data = null;

            try
            {
                EnumDataValues attributeType = _comboBoxType.SelectedItem as EnumDataValues;
                // With no selection, scoring date is assumed, matching the date control's default
                // attribute.
                if (attributeType == null)
                {
                    attributeType = new EnumDataValues(RecorderResources.AttributeScoringDate, (long)AttributeId.SCORING_DATE, IRSearchAttributeNames.QFORM_SCORINGDATE);
                }

                IList<AttributeData> attributes = _dateTimeAttributeControl.GetSearchTerms();
                // Only the first attribute is read; an empty list throws, which is caught and
                // gives null.
                foreach (AttributeField attribField in attributes[0].Fields)
                {
                    if (attribField.SearchTermDB.IsEmpty == DBBoolean.False)
                    {
                        data = new DateTimePersistedSearchTermDB()
                        {
                            AttributeName = AttributesManager.GetSearchAttributeName((AttributeId)attributeType.Ordinal),
                            FieldName = attribField.SearchTermDB.FieldName,
                            StringValue = attribField.SearchTermDB.StringValue,
                            IntegerValue = attribField.SearchTermDB.IntegerValue,
                            OperatorValue = attribField.SearchTermDB.OperatorValue,
                            DateStartValue = attribField.SearchTermDB.DateStartValue_NULL_ ? String.Empty : attribField.SearchTermDB.DateStartValue,
                            DateEndValue = attribField.SearchTermDB.DateEndValue_NULL_ ? String.Empty : attribField.SearchTermDB.DateEndValue
                        };
                        
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                TraceTopics.InteractionQuality.exception(ex);
                return null;
            }

            return data;
        }

		/// <summary>
		/// Routes each attribute to a child control by the attribute name of its first field,
		/// compared case-insensitively; attributes with other names or no fields are ignored. A
		/// null or empty list changes no child control but still refreshes the caption and height.
		/// </summary>
		public void SetSearchTerms(List<AttributeData> searchTerms)
		{
			// Default the users to blank so the users implicitly set the user array
			if (searchTerms != null && searchTerms.Count > 0)
			{
				_scoringUsersAutoCompleteAttributeControl.AddDefaultSessionUser = false;

				// Status checks are reset before the loop so any status attribute in the list is
				// applied after the reset.
				_scoringStatusCheckboxAttributeControl.CheckChoices(null);
				// User attributes are gathered and set in one call after the loop; status and date
				// attributes are set as met, so a later match replaces an earlier one.
				List<AttributeData> scoringUserAttribList = new List<AttributeData>();

				foreach (AttributeData attribData in searchTerms)
				{
					if (attribData.Fields.Count > 0)
					{
						if (String.Equals(attribData.Fields[0].SearchTermDB.AttributeName, IRSearchAttributeNames.SCORING_STATUS, StringComparison.OrdinalIgnoreCase))
						{
							_scoringStatusCheckboxAttributeControl.SetSearchTerms(new List<AttributeData>(new AttributeData[] { attribData }));
						}
						else if (String.Equals(attribData.Fields[0].SearchTermDB.AttributeName, IRSearchAttributeNames.QFORM_SCORINGDATE, StringComparison.OrdinalIgnoreCase) ||
							String.Equals(attribData.Fields[0].SearchTermDB.AttributeName, IRSearchAttributeNames.RECORDING_DATE, StringComparison.OrdinalIgnoreCase))
						{
							// The combo is set before the terms so the selected type matches the
							// term's attribute name.
							_comboBoxType.SelectedValue = attribData.Fields[0].SearchTermDB.AttributeName;
							_dateTimeAttributeControl.SetSearchTerms(new List<AttributeData>(new AttributeData[] { attribData }));
						}
						else if (String.Equals(attribData.Fields[0].SearchTermDB.AttributeName, IRSearchAttributeNames.QN_SCORING_USER, StringComparison.OrdinalIgnoreCase))
						{
							scoringUserAttribList.Add(attribData);
						}
					}
				}

				// Called even with an empty list, when no user attribute was found.
				_scoringUsersAutoCompleteAttributeControl.SetSearchTerms(scoringUserAttribList);
			}

			UpdateAttributeConfiguration();
			ResetSearchControls();
		}

		/// <summary>
		/// Off the UI thread the call is re-posted with BeginInvoke and returns before the value is
		/// applied. Values are clamped; a value below MaxResultsMin becomes MaxResultsMin.
		/// </summary>
		public void SetMaxResults(int maxResults)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke((MethodInvoker)delegate()
				{
					this.SetMaxResults(maxResults);
				});
				return;
			}

			if (maxResults < IRDBSearchMaxResults.MaxResultsMin)
			{
				maxResults = IRDBSearchMaxResults.MaxResultsMin;
			}
			else if (maxResults > IRDBSearchMaxResults.MaxResultsMax)
			{
				maxResults = IRDBSearchMaxResults.MaxResultsMax;
			}

			_search.MaxResults = maxResults;
			_maxResultsNumericTextBox.Text = maxResults.ToString();
		}

		/// <summary>
		/// Builds without display names for the users; GetSearch below builds with them. Both
		/// return the shared _search or null.
		/// </summary>
		public RecordingsToScoreSearch GetExecuteSearch()
		{
			return UpdateSearchTerms(false);
		}

		public RecordingsToScoreSearch GetSearch()
		{
			return UpdateSearchTerms(true);
		}

		/// <summary>
		/// Checks max results first: blank, non-integer or out-of-range text shows the range
		/// message, selects the text and returns with the box still expanded. Typed user text must
		/// then validate. Only then is the box collapsed and the search built and raised.
		/// </summary>
		public void RunSearch()
		{
			try
			{
				string maxResultsString = _maxResultsNumericTextBox.Text.Trim();
				int maxResults = 0;
				if (String.IsNullOrEmpty(maxResultsString) || !int.TryParse(maxResultsString, out maxResults) || !IRDBSearchMaxResults.IsValid(maxResults))
				{
					LocalizedMessageBox.Show(string.Format(System.Globalization.CultureInfo.CurrentCulture, RecorderResources.ErrorMaxResults, IRDBSearchMaxResults.MaxResultsMin, IRDBSearchMaxResults.MaxResultsMax), RecorderResources.ErrorMaxResultsTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					_maxResultsNumericTextBox.SelectAll();
					_maxResultsNumericTextBox.Focus();
					return;
				}

				// User validation runs only when text has been typed into the auto-complete box.
				if (!String.IsNullOrWhiteSpace(_scoringUsersAutoCompleteAttributeControl.AutoCompleteDisplayNameControl.Text))
				{
					if (!_scoringUsersAutoCompleteAttributeControl.ValidateSearchControlUI())
					{
						_scoringUsersAutoCompleteAttributeControl.Focus();
						return;
					}
				}

				// Collapsing raises ExpandedStateChanged, which resizes the control and notifies
				// the host, even if the build below then fails.
				_ultraExpandableGroupBox.Expanded = false;

				// If the build fails, no event goes out, so a half-built search is never run.
				if (UpdateSearchTerms(false) == null)
					return;

				OnRefreshSearch(_search);
			}
			catch (Exception ex)
			{
				TraceTopics.InteractionQuality.exception(ex);
			}
		}

		/// <summary>
		/// Order matters: caption and height are updated before the host is told, so it reads the
		/// new size.
		/// </summary>
		private void _ultraExpandableGroupBox_ExpandedStateChanged(object sender, EventArgs e)
		{
			UpdateAttributeConfiguration();
			ResetSearchControls();
			OnAttributeControlSizeChanged();
		}

		private void _buttonRunSearch_Click(object sender, EventArgs e)
		{
			RunSearch();
		}

		/// <summary>
		/// The change handlers ignore edits made before the handle exists, so construction and
		/// early state restore raise no AttributesChanged.
		/// </summary>
		private void ScoringStatusAttributeControl_Modified(object sender, EventArgs e)
		{
			if (!IsHandleCreated)
			{
				return;
			}

			try
			{
				OnAttributesChanged(IRSearchAttributeNames.SCORING_STATUS,
					_scoringStatusCheckboxAttributeControl.GetCheckedDBEnumChoices());
			}
			catch (Exception ex)
			{
				TraceTopics.InteractionQuality.exception(ex);
			}
		}

		void ScoringUsersAttributeControl_Modified(object sender, EventArgs e)
		{
			if (!IsHandleCreated)
			{
				return;
			}

			try
			{
				OnAttributesChanged(IRSearchAttributeNames.QN_SCORING_USER,
					_scoringUsersAutoCompleteAttributeControl.GetIndividuals());
			}
			catch (Exception ex)
			{
				TraceTopics.InteractionQuality.exception(ex);
			}
		}

		/// <summary>
		/// Also hooked to the combo's SelectionChangeCommitted in the designer, so a change of date
		/// type is reported under the scoring-date name with the newly selected type inside the
		/// data.
		/// </summary>
		void DateTimeAttributeControl_Modified(object sender, EventArgs e)
		{
			if (!IsHandleCreated)
			{
				return;
			}

			try
			{
				OnAttributesChanged(IRSearchAttributeNames.QFORM_SCORINGDATE, GetDateTimePersistedData());
			}
			catch (Exception ex)
			{
				TraceTopics.InteractionQuality.exception(ex);
			}
		}

        /// <summary>
        /// Forwards only user-visible toggles; SetPersistedViewState raises the event itself for
        /// restored values.
        /// </summary>
        private void _scorecardPreviewCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!IsHandleCreated)
            {
                return;
            }

            OnScorecardPreviewChanged(_scorecardPreviewCheckBox.Checked);
        }
	}
}
