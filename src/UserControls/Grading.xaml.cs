using System.Windows.Controls;

namespace PerformanceAppraisal.UserControls
{
    /// <summary>
    /// Interaction logic for Grading.xaml
    /// </summary>
    public partial class Grading : UserControl
    {

        public Grading()
        {
            // Loads Grading.xaml; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
