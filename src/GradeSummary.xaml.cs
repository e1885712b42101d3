/*
 * Shows the rows of dtgrades.dtgradesummary in a data grid by binding the grid's context to that
 * table's default view.
 */
using System.Windows;

namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for GradeSummary.xaml
    /// </summary>
    public partial class GradeSummary : Window
    {
        public GradeSummary()
        {
            InitializeComponent();

            DatagridSummary.DataContext = dtgrades.dtgradesummary.DefaultView;

        }
    }
}
