// Stand-in for the vendor's search attribute library: search terms and the attribute controls
// that turn a user's choices into terms and back (status checkboxes, a date term relative to
// today or a range, evaluators resolved against the recorder server's individuals), the result
// limit settings, and the integer-only text box and message box of its forms library.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PELMEDEX.Cafe.Interface.Connection;
using PELMEDEX.Cafe.Interface.Services;
using PELMEDEX.IceLib.Connection;
using PELMEDEX.Recorder.Server;
using PELMEDEX.Recorder.Shared.DB;
using PELMEDEX.Searches.DbTranNet.TransDef;
using PELMEDEX.Windows.Forms;

namespace PELMEDEX.Searches
{
    public static class PELMEDEXSearchQuestionnaireScoringStatus
    {
        public static string Assigned { get { return "Assigned"; } }
        public static string Saved { get { return "Saved"; } }
        public static string Finished { get { return "Finished"; } }
    }
}

namespace PELMEDEX.Searches.DbTranNet.TransDef
{
    /// <summary>One search term; IsEmpty True terms are left out of a search.</summary>
    public class SearchTermDB
    {
        public DBBoolean IsEmpty { get; set; }
        public Guid SearchTermId { get; set; }
        public string AttributeName { get; set; }
        public string FieldName { get; set; }
        public string OperatorValue { get; set; }
        public string Conjunction { get; set; }
        public string StringValue { get; set; }
        public long IntegerValue { get; set; }
        public bool IntegerValue_NULL_ { get; set; }
        public string DateStartValue { get; set; }
        public bool DateStartValue_NULL_ { get; set; }
        public string DateEndValue { get; set; }
        public bool DateEndValue_NULL_ { get; set; }
    }
}

namespace PELMEDEX.Windows.Forms
{
    public static class LocalizedMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }

    public enum NumericTextBoxMode
    {
        Integer
    }

    /// <summary>Takes digits only; other keys are refused, with the error string shown for a while when so set.</summary>
    public class NumericTextBox : TextBox
    {
        readonly ToolTip _errorTip = new ToolTip();

        public bool AutoShowErrorString { get; set; }
        public int ErrorMessageDisplayDuration { get; set; }
        public string ErrorString { get; set; }
        public NumericTextBoxMode Mode { get; set; }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
                if (AutoShowErrorString && !string.IsNullOrEmpty(ErrorString))
                    _errorTip.Show(ErrorString, this, 0, Height, ErrorMessageDisplayDuration);
            }
            base.OnKeyPress(e);
        }
    }
}

namespace PELMEDEX.Recorder.Cafe.Searches
{
    public enum AttributeId
    {
        RECORDING_DATE_TIME,
        SCORING_DATE,
        SCORING_STATUS,
        QN_SCORING_USER
    }

    public static class AttributesManager
    {
        public static string GetSearchAttributeName(AttributeId attributeId)
        {
            switch (attributeId)
            {
                case AttributeId.RECORDING_DATE_TIME: return IRSearchAttributeNames.RECORDING_DATE;
                case AttributeId.SCORING_DATE: return IRSearchAttributeNames.QFORM_SCORINGDATE;
                case AttributeId.SCORING_STATUS: return IRSearchAttributeNames.SCORING_STATUS;
                default: return IRSearchAttributeNames.QN_SCORING_USER;
            }
        }
    }

    public static class IRDBSearchMaxResults
    {
        public const int DefaultMaxResults = 100;
        public const int MaxResultsMin = 1;
        public const int MaxResultsMax = 1000;

        public static bool IsValid(int maxResults)
        {
            return maxResults >= MaxResultsMin && maxResults <= MaxResultsMax;
        }
    }

    public static class Searches
    {
        public static string InvalidMaxResults { get { return "Enter a whole number."; } }
        public static string ExecutingSearchMessage { get { return "Searching..."; } }
    }

    public class AttributeField
    {
        public AttributeField(SearchTermDB searchTerm)
        {
            SearchTermDB = searchTerm;
        }

        public SearchTermDB SearchTermDB { get; private set; }
    }

    public class AttributeData
    {
        public AttributeData()
        {
            Fields = new List<AttributeField>();
        }

        public AttributeData(SearchTermDB searchTerm) : this()
        {
            Fields.Add(new AttributeField(searchTerm));
        }

        public List<AttributeField> Fields { get; private set; }

        internal static SearchTermDB Term(AttributeId attributeId, string fieldName, string operatorValue, string value)
        {
            return new SearchTermDB
            {
                AttributeName = AttributesManager.GetSearchAttributeName(attributeId),
                FieldName = fieldName,
                OperatorValue = operatorValue,
                StringValue = value,
                IntegerValue_NULL_ = true,
                DateStartValue_NULL_ = true,
                DateEndValue_NULL_ = true
            };
        }

        internal static IEnumerable<SearchTermDB> Terms(IEnumerable<AttributeData> searchTerms)
        {
            return (searchTerms ?? new List<AttributeData>()).SelectMany(data => data.Fields).Select(field => field.SearchTermDB).Where(term => term.IsEmpty == DBBoolean.False);
        }
    }//end of class AttributeData

    public class EnumDataValues
    {
        public EnumDataValues(string displayName, long ordinal, string value)
        {
            DisplayName = displayName;
            Ordinal = ordinal;
            Value = value;
        }

        public EnumDataValues(string displayName, string dbValue) : this(displayName, 0, dbValue)
        {
        }

        public static string DisplayNameMember { get { return "DisplayName"; } }
        public static string ValueMember { get { return "Value"; } }

        public string DisplayName { get; private set; }
        public long Ordinal { get; private set; }
        public string Value { get; private set; }
    }

    [Serializable]
    public class DisplayNameIndividual
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>A checkbox a choice; the checked ones become terms of one attribute, joined by OR.</summary>
    public class GenericEnumCheckboxAttributeControl : UserControl
    {
        readonly FlowLayoutPanel _panel = new FlowLayoutPanel { Dock = DockStyle.Fill };

        public GenericEnumCheckboxAttributeControl()
        {
            Controls.Add(_panel);
        }

        public bool AllowMoreAttributes { get; set; }
        public AttributeId AttributeId { get; set; }
        public event EventHandler AttributeModified;

        IEnumerable<CheckBox> Boxes { get { return _panel.Controls.OfType<CheckBox>(); } }

        public void SetEnumChoices(List<EnumDataValues> choices, FlowDirection flowDirection)
        {
            _panel.Controls.Clear();
            _panel.FlowDirection = flowDirection;
            foreach (EnumDataValues choice in choices)
            {
                CheckBox box = new CheckBox { Text = choice.DisplayName, Tag = choice.Value, AutoSize = true };
                box.CheckedChanged += (sender, e) => EventsHelper.Raise(AttributeModified, this, EventArgs.Empty);
                _panel.Controls.Add(box);
            }
        }

        /// <summary>Checks exactly the given database values; null unchecks all.</summary>
        public void CheckChoices(string[] choices)
        {
            foreach (CheckBox box in Boxes)
                box.Checked = choices != null && choices.Contains((string)box.Tag);
        }

        public List<string> GetCheckedDBEnumChoices()
        {
            return Boxes.Where(box => box.Checked).Select(box => (string)box.Tag).ToList();
        }

        public void SetSearchTerms(List<AttributeData> searchTerms)
        {
            CheckChoices(AttributeData.Terms(searchTerms).Select(term => term.StringValue).ToArray());
        }

        /// <summary>One attribute with a term a checked choice; with none checked, one empty term.</summary>
        public IList<AttributeData> GetSearchTerms()
        {
            AttributeData data = new AttributeData();
            string name = AttributesManager.GetSearchAttributeName(AttributeId);
            foreach (string value in GetCheckedDBEnumChoices())
                data.Fields.Add(new AttributeField(AttributeData.Term(AttributeId, name, IRSearchOperators.EQUAL, value)));
            if (data.Fields.Count == 0)
                data.Fields.Add(new AttributeField(new SearchTermDB { IsEmpty = DBBoolean.True, AttributeName = name }));
            return new List<AttributeData> { data };
        }
    }//end of class GenericEnumCheckboxAttributeControl

    /// <summary>A date term: before a number of days from today, or a range of whole days.</summary>
    public class DateTimeAttributeControl : UserControl
    {
        readonly RadioButton _relative = new RadioButton { Name = "_relative", Text = "Before today +", Location = new Point(0, 2), Width = 100, Checked = true };
        readonly NumericUpDown _days = new NumericUpDown { Name = "_days", Location = new Point(104, 2), Width = 55, Minimum = 0, Maximum = 3650, Value = 1 };
        readonly Label _daysLabel = new Label { Text = "day(s)", Location = new Point(164, 5), AutoSize = true };
        readonly RadioButton _range = new RadioButton { Name = "_range", Text = "From", Location = new Point(0, 30), Width = 60 };
        readonly DateTimePicker _start = new DateTimePicker { Name = "_start", Location = new Point(64, 30), Width = 110, Format = DateTimePickerFormat.Short };
        readonly Label _toLabel = new Label { Text = "to", Location = new Point(178, 33), AutoSize = true };
        readonly DateTimePicker _end = new DateTimePicker { Name = "_end", Location = new Point(200, 30), Width = 110, Format = DateTimePickerFormat.Short };

        public DateTimeAttributeControl()
        {
            Controls.AddRange(new Control[] { _relative, _days, _daysLabel, _range, _start, _toLabel, _end });
            EventHandler modified = (sender, e) => EventsHelper.Raise(AttributeModified, this, EventArgs.Empty);
            _relative.CheckedChanged += modified;
            _days.ValueChanged += modified;
            _start.ValueChanged += modified;
            _end.ValueChanged += modified;
        }

        public bool AllowMoreAttributes { get; set; }
        public AttributeId AttributeId { get; set; }
        public event EventHandler AttributeModified;

        public void SetSearchTerms(List<AttributeData> searchTerms)
        {
            SearchTermDB term = AttributeData.Terms(searchTerms).FirstOrDefault();
            if (term == null)
                return;
            if (term.FieldName == IRSearchFieldNames.RELATIVE_DATE_TIME)
            {
                _relative.Checked = true;
                _days.Value = Math.Max(_days.Minimum, Math.Min(_days.Maximum, term.IntegerValue));
                return;
            }
            _range.Checked = true;
            if (!term.DateStartValue_NULL_ && !string.IsNullOrWhiteSpace(term.DateStartValue))
                _start.Value = DateTime.Parse(term.DateStartValue, CultureInfo.InvariantCulture).Date;
            if (!term.DateEndValue_NULL_ && !string.IsNullOrWhiteSpace(term.DateEndValue))
                _end.Value = DateTime.Parse(term.DateEndValue, CultureInfo.InvariantCulture).Date;
        }

        /// <summary>The range runs from the start of the first day to the end of the last, as sortable text.</summary>
        public IList<AttributeData> GetSearchTerms()
        {
            SearchTermDB term;
            if (_relative.Checked)
            {
                term = AttributeData.Term(AttributeId, IRSearchFieldNames.RELATIVE_DATE_TIME, IRSearchOperators.BEFORE, IRSearchRelativeDate.DBEnumValues.Today);
                term.IntegerValue = (long)_days.Value;
                term.IntegerValue_NULL_ = false;
            }
            else
            {
                term = AttributeData.Term(AttributeId, IRSearchFieldNames.DATE_TIME_RANGE, IRSearchOperators.BETWEEN, null);
                term.DateStartValue = _start.Value.Date.ToString("s", CultureInfo.InvariantCulture);
                term.DateEndValue = _end.Value.Date.AddDays(1).AddSeconds(-1).ToString("s", CultureInfo.InvariantCulture);
                term.DateStartValue_NULL_ = term.DateEndValue_NULL_ = false;
            }
            return new List<AttributeData> { new AttributeData(term) };
        }
    }//end of class DateTimeAttributeControl

    /// <summary>
    /// The chosen evaluators, picked by display name from the recorder server's individuals; a
    /// name is resolved when added, and one that matches nobody is refused with a message.
    /// </summary>
    public class DisplayNameAutoCompleteAttributeControl : UserControl
    {
        readonly TextBox _name = new TextBox { Location = new Point(0, 2), Width = 150, AutoCompleteMode = AutoCompleteMode.SuggestAppend, AutoCompleteSource = AutoCompleteSource.CustomSource };
        readonly Button _add = new Button { Name = "_add", Text = "Add", Location = new Point(154, 1), Width = 60 };
        readonly ListBox _list = new ListBox { Name = "_list", Location = new Point(0, 28), Size = new Size(150, 56) };
        readonly Button _remove = new Button { Name = "_remove", Text = "Remove", Location = new Point(154, 28), Width = 60 };
        bool _addDefaultSessionUser;

        public DisplayNameAutoCompleteAttributeControl()
        {
            Controls.AddRange(new Control[] { _name, _add, _list, _remove });
            _add.Click += (sender, e) => ValidateSearchControlUI();
            _remove.Click += (sender, e) =>
            {
                if (_list.SelectedItem != null)
                {
                    _list.Items.Remove(_list.SelectedItem);
                    EventsHelper.Raise(AttributeModified, this, EventArgs.Empty);
                }
            };
            _name.Enter += (sender, e) =>
            {
                if (_name.AutoCompleteCustomSource.Count == 0 && Server != null)
                    _name.AutoCompleteCustomSource.AddRange(Server.Individuals.Select(individual => individual.DisplayName).ToArray());
            };
        }

        public bool AllowMoreAttributes { get; set; }
        public AttributeId AttributeId { get; set; }
        public event EventHandler AttributeModified;
        public Control AutoCompleteDisplayNameControl { get { return _name; } }

        static RecorderServer Server
        {
            get
            {
                IICSessionService sessionService = ServicesManager.Get<IICSessionService>();
                return sessionService != null ? sessionService.Session.Server : null;
            }
        }

        /// <summary>Turned on with no evaluator chosen, it chooses the session user.</summary>
        public bool AddDefaultSessionUser
        {
            get { return _addDefaultSessionUser; }
            set
            {
                _addDefaultSessionUser = value;
                IICSessionService sessionService = ServicesManager.Get<IICSessionService>();
                if (value && _list.Items.Count == 0 && sessionService != null)
                    SetIndividuals(Resolve(new[] { sessionService.Session.UserId }));
            }
        }

        static List<DisplayNameIndividual> Resolve(IEnumerable<string> ids)
        {
            return ids.Select(id => Server.FindIndividual(id)).Where(individual => individual != null)
                .Select(individual => new DisplayNameIndividual { Id = individual.Id, DisplayName = individual.DisplayName }).ToList();
        }

        public void SetIndividuals(List<DisplayNameIndividual> individuals)
        {
            _list.Items.Clear();
            _list.Items.AddRange(individuals.ToArray());
            EventsHelper.Raise(AttributeModified, this, EventArgs.Empty);
        }

        public List<DisplayNameIndividual> GetIndividuals()
        {
            return _list.Items.Cast<DisplayNameIndividual>().ToList();
        }

        public void SetSearchTerms(List<AttributeData> searchTerms)
        {
            SetIndividuals(Resolve(AttributeData.Terms(searchTerms).Select(term => term.StringValue)));
        }

        /// <summary>An attribute an evaluator, by id; names are looked up again when terms are set, so the flag changes nothing.</summary>
        public IList<AttributeData> GetSearchTerms(bool needDisplayName)
        {
            return GetIndividuals().Select(individual => new AttributeData(AttributeData.Term(AttributeId, IRSearchFieldNames.INDIVIDUAL_ID, IRSearchOperators.EQUAL, individual.Id))).ToList();
        }

        /// <summary>Adds the typed name's evaluator: an exact name, or the one name it begins; false, with a message, when none fits.</summary>
        public bool ValidateSearchControlUI()
        {
            string text = _name.Text.Trim();
            if (text.Length == 0)
                return true;
            List<Individual> matches = Server.Individuals.Where(individual => string.Equals(individual.DisplayName, text, StringComparison.CurrentCultureIgnoreCase)).ToList();
            if (matches.Count == 0)
                matches = Server.Individuals.Where(individual => individual.DisplayName.StartsWith(text, StringComparison.CurrentCultureIgnoreCase)).ToList();
            if (matches.Count != 1)
            {
                LocalizedMessageBox.Show(string.Format(CultureInfo.CurrentCulture, "No single evaluator is named \"{0}\".", text), "Evaluators", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            if (!GetIndividuals().Any(individual => individual.Id == matches[0].Id))
            {
                _list.Items.Add(new DisplayNameIndividual { Id = matches[0].Id, DisplayName = matches[0].DisplayName });
                EventsHelper.Raise(AttributeModified, this, EventArgs.Empty);
            }
            _name.Text = string.Empty;
            return true;
        }
    }//end of class DisplayNameAutoCompleteAttributeControl
}
