/*
 * The main window for accounts with access value 1. It shows the user's name and email and
 * switches one frame between three pages held as fields. On close, it stamps a logout on the
 * user's latest open LogInfo row and shuts the application down.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Windows;

namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for Menu.xaml
    /// </summary>
    public partial class Menu : Window
    {
        string EMPName = "";
        string EMPID = "";
        string EMPEmail = "";
        string password = "";
        /// <summary>
        /// Each page is created once with the window, so navigating back to a page shows the same
        /// instance with its state kept.
        /// </summary>
        Pages.Settings SettingsPG = new Pages.Settings();
        Pages.Confirmation ConfirmationPG = new Pages.Confirmation();
        Pages.CompletedAppraisals completedPG = new Pages.CompletedAppraisals();
        SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        string SQLAttach = "Attach Database '" + File.ReadAllText("..\\EMPLOYEE_DB_Location.txt") + "' as employees";

        public Menu(string EMPName, string EMPID, string EMPEmail, string password)
        {
            InitializeComponent();
            this.EMPName = EMPName;
            this.EMPID = EMPID;
            this.EMPEmail = EMPEmail;
            this.password = password;
            EMPNamelbl.Content = EMPName;
            Emaillbl.Content = EMPEmail;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The confirmation page is what the user sees first; CFMBtnClick returns to it.
            mainFrame.Navigate(ConfirmationPG);
        }

        private void DataWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                conn.Open();
            }
            catch
            {
            }
            // The subquery picks the highest logid for this employee that has no logout, so
            // exactly that one row is stamped even if older rows are still open.
            SQLiteCommand cmd = new SQLiteCommand("Update LogInfo set LogOut = @logout where logid = (select logid from loginfo where emp = @emp and Logout is null order by logid desc limit 1)", conn);
            cmd.Parameters.AddWithValue("@logout", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            cmd.Parameters.AddWithValue("@emp", EMPID);
            cmd.ExecuteNonQuery();
            conn.Close();
            // The login window was only hidden, so closing this window alone would not end the
            // process under WPF's default shutdown mode.
            Application.Current.Shutdown();
        }

        private void CompletedBtnClick(object sender, RoutedEventArgs e)
        {
            mainFrame.Navigate(completedPG);
        }

        private void SettingsBtnClick(object sender, RoutedEventArgs e)
        {
            mainFrame.Navigate(SettingsPG);
        }

        private void CFMBtnClick(object sender, RoutedEventArgs e)
        {
            mainFrame.Navigate(ConfirmationPG);
        }
    }
}
