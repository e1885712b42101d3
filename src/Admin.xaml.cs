/*
 * Shows an admin window whose frame switches between five admin pages. Each page is created once
 * with the window and kept in a field, so each navigation reuses the same instance and its state.
 * The access level goes to the summary and account settings pages, and closing the window ends the
 * whole application.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Data.SQLite;
using System.IO;

namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for Admin.xaml
    /// </summary>
    public partial class Admin : Window
    {
        public Admin(int level)
        {
            // These two pages are built here because the level parameter is not available to field
            // initializers.
            appraisalsummary = new AdminPages.AppraisalSummary(level);
            AccountSettings = new AdminPages.AccountSettings(level);
            InitializeComponent();
        }

        /// <summary>
        /// The database path is read when the window is constructed, relative to the working
        /// directory, and single quotes are doubled to keep it inside the SQL literal (O'Brien
        /// becomes O''Brien).
        /// </summary>
        private string SQLAttach = "Attach Database '" + File.ReadAllText(@"..\EMPLOYEE_DB_Location.txt").Replace("'", "''") + "' as employees";
        private SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        private AdminPages.AppraiserAssignment AppraiserAssignment = new AdminPages.AppraiserAssignment();
        private AdminPages.AppraisalSummary appraisalsummary;
        private AdminPages.AccountSettings AccountSettings;
        private AdminPages.StartAppraisal StartAppraisal = new AdminPages.StartAppraisal();
        private AdminPages.FormSettings FormSettings = new AdminPages.FormSettings();
        private void DataWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This ends the application even if other windows are still open.
            Application.Current.Shutdown();
        }

        private void AppraiserAssignmentBtnClick(object sender, RoutedEventArgs e)
        {
            mainFrame.Navigate(AppraiserAssignment);
        }

        private void SettingsBtnClick(object sender, RoutedEventArgs e)
        {
            mainFrame.Navigate(AccountSettings);
        }

        private void AppraisalSummaryBtnClick(object sender, RoutedEventArgs e)
        {
            mainFrame.Navigate(appraisalsummary);
        }

        private void FormSettingsBtnClick(object sender, RoutedEventArgs e)
        {
            mainFrame.Navigate(FormSettings);
        }

        private void StartAppraisalBtnClick(object sender, RoutedEventArgs e)
        {
            mainFrame.Navigate(StartAppraisal);
        }
    }
}
