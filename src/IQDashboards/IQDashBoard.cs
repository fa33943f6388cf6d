/*
 * Empty dashboard user control whose layout comes from InitializeComponent.
 */
using System.Windows.Forms;

namespace PELMEDEX.Interaction.Quality.IQDashboards
{
    public partial class IQDashBoard : UserControl
    {
        public IQDashBoard()
        {
            InitializeComponent();
        }
    }
}
