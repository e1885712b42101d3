using System.Windows;
using System.Windows.Controls;

namespace PerformanceAppraisal.UserControls
{
    /// <summary>
    /// Interaction logic for Options.xaml
    /// </summary>
    public partial class Options : UserControl
    {
        public Options()
        {
            // Loads Options.xaml; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
