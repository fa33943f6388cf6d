/*
 * Pairs an attribute name with a value of any type; it is the serializable payload carried by the
 * attribute control's AttributesChanged event.
 */
using System;

namespace PELMEDEX.Interaction.Quality.IQDashboards.DashboardControls
{
    [Serializable]
    public class AttributeChangeData
    {
        public string Attribute
        {
            get;
            set;
        }

        public object Data
        {
            get;
            set;
        }

        public AttributeChangeData(string attrib, object data)
        {
            Attribute = attrib;
            Data = data;
        }

    }
}
