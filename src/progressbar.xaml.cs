using System.Windows;

namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for progressbar.xaml
    /// </summary>
    public partial class progressBar : Window
    {
        /// <summary>
        /// Only loads the XAML layout; no other behavior is defined.
        /// </summary>
        public progressBar()
        {
            InitializeComponent();
        }
    }
}
