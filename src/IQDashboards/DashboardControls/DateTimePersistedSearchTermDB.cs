/*
 * Serializable property bag for one persisted search term: attribute and field names, a string,
 * integer or operator value, and start and end dates held as strings. The parameterless
 * constructor leaves every property at its default, which is null for the strings and zero for
 * IntegerValue.
 */
using System;

namespace PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls
{
    [Serializable]
    public class DateTimePersistedSearchTermDB
    {
        public string AttributeName
        {
            get;
            set;
        }

        public string FieldName
        {
            get;
            set;
        }

        public string StringValue
        {
            get;
            set;
        }

        public long IntegerValue
        {
            get;
            set;
        }

        public string OperatorValue
        {
            get;
            set;
        }

        public string DateStartValue
        {
            get;
            set;
        }

        public string DateEndValue
        {
            get;
            set;
        }

        public DateTimePersistedSearchTermDB()
        {
        }
    }
}
