/*
 * Lets the user rename an appraisal session, change its purpose or delete it. The constructor
 * fills the name box and picks the purpose entry from the stored purpose text. Update writes both
 * values back and also changes the caller's ComboBoxItem, so the caller's list shows the new name.
 * Delete asks for confirmation, removes the session row and resets the session table's
 * autoincrement counter.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data.SQLite;


namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for EditAppraisal.xaml
    /// </summary>
    public partial class EditAppraisal : Window
    {
        string purpose, name;
        int sessionid;
        ComboBoxItem cb;
        public EditAppraisal(string purpose, string name, int sessionid, ComboBoxItem cb)
        {

            InitializeComponent();
            this.sessionid = sessionid;
            this.purpose = purpose;
            this.name = name;
            this.cb = cb;
            Nametxt.Text = name;
            // The check ignores case. A purpose such as "Year End Appraisal" selects the second
            // entry, and anything without "end" selects the first.
            if (purpose.ToLower().Contains("end"))
            {
                PurposeBox.SelectedIndex = 1;

            }
            else
            {
                PurposeBox.SelectedIndex = 0;
            }
        }
        public void Update_Click(object sender, EventArgs e)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB"))
            {
                using (SQLiteCommand cmd = new SQLiteCommand("PRAGMA foreign_keys=ON", conn))
                {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = $"Update session set Name = @name, purpose = @purpose where sessionid = {sessionid.ToString()}";
                    cmd.Parameters.AddWithValue("@name", Nametxt.Text.Trim());
                    // The displayed text of the chosen purpose entry is what gets stored.
                    cmd.Parameters.AddWithValue("@purpose", ((ComboBoxItem)PurposeBox.SelectedItem).Content.ToString());
                    cmd.ExecuteNonQuery();
                    cb.Content = Nametxt.Text.Trim();
                    MessageBox.Show("Updated");
                    this.Close();
                }
            }
        }
        public void Delete_Click(object sender, EventArgs e)
        {
            // Cancel is the default button, so pressing Enter does not delete.
            MessageBoxResult result = MessageBox.Show($"Are you sure you want to delete {name}? All the forms and data in this appraisal will be deleted, this action CANNOT BE UNDONE", "Caution", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.OK)
            {
                using (SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB"))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("PRAGMA foreign_keys=ON", conn))
                    {
                        conn.Open();
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "Delete from session where sessionid = " +sessionid.ToString();
                        cmd.ExecuteNonQuery();
                        // The counter SQLite keeps for the session table's AUTOINCREMENT ids is
                        // set back to zero.
                        cmd.CommandText = "UPDATE SQLITE_SEQUENCE SET SEQ=0 WHERE NAME='session';";
                        cmd.ExecuteNonQuery();
                        MessageBox.Show(name + " deleted");
                        this.Close();
                    }
                }
            }
        }
    }
}
