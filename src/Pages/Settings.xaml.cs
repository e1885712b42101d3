/*
 * Lets the signed-in user choose a setting level and change their own password. The level lives in
 * Settings.txt as a JSON object mapping employee IDs to integers. The constructor reads it to
 * preselect the combo box, and SaveClick rereads it, changes only the current user's entry and
 * writes the whole map back. Password change checks the old password against the accounts table in
 * AppraisalDB before storing the new one.
 */
using PerformanceAppraisal.AdminPages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace PerformanceAppraisal.Pages
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Page
    {
        SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        Dictionary<string, int> UserSettings = new Dictionary<string, int>();
        public Settings()
        {
            InitializeComponent();

            Dictionary<string, int> UserSettings = new Dictionary<string, int>();

            string file_location = "Settings.txt";
            // Settings.txt is read relative to the working directory and must hold a JSON object
            // with string keys and integer values.
            string existingUser = File.ReadAllText(file_location);
            UserSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, int>>(existingUser);
            // Users with no entry fall through to the default case below.
            int level = 0;
            if (UserSettings.ContainsKey(employee.EMPID))
            {
                level = UserSettings[employee.EMPID];
            }

            // Stored levels 1 to 3 map to items 0 to 2; e.g. level 3 selects item 2, while a
            // missing entry or any other number selects item 1.
            switch (level)
            {
                case 1:
                    CB1.SelectedIndex = 0;
                    break;
                case 2:
                    CB1.SelectedIndex = 1;
                    break;
                case 3:
                    CB1.SelectedIndex = 2;
                    break;
                default:
                    CB1.SelectedIndex = 1;
                    break;
            }
        }

        /// <summary>
        /// Follows the same flow as the account page's password change: the old password must match
        /// after decryption, and the new one must not be blank and must match the confirmation.
        /// </summary>
        void ChangePasswordClick(object sender, EventArgs e)
        {
            using(SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB")){ 
            
                using(SQLiteCommand comm = new SQLiteCommand("",conn)){
                
                    conn.Open();
                    comm.CommandText = "select password from accounts where emp = @emp";
                    // @emp is kept and reused by the update below, so the same row that was
                    // checked is the one written.
                    comm.Parameters.AddWithValue("@emp", employee.EMPID);

                    string password = comm.ExecuteScalar().ToString();


                    if(Encryption.Decrypt(password, Encryption.pass) == OldPassWordBox.Password.Trim())
                    {
                        if(!string.IsNullOrWhiteSpace(NewPassWordBox.Password.Trim()))
                        {
                            if(NewPassWordBox.Password.Trim() == ConfirmPassWordBox.Password.Trim())
                            {
                                comm.CommandText = "Update accounts set password = @password where emp = @emp";
                                comm.Parameters.AddWithValue("@password", Encryption.Encrypt(NewPassWordBox.Password.Trim(), Encryption.pass));
                                comm.ExecuteNonQuery();

                                MessageBox.Show("Password successfully changed");
                                NewPassWordBox.Password = null;
                                OldPassWordBox.Password = null;
                                ConfirmPassWordBox.Password = null;
                            }
                            else
                            {
                                MessageBox.Show("New passwords do not match");
                            }
                        }
                        else
                        {
                            MessageBox.Show("Blank passwords are not allowed");
                        }
                    }
                    else
                    {
                        MessageBox.Show("Old Password is incorrect");
                    }
                }
            }
        }

        /// <summary>
        /// Cleared while a save runs and set again after the confirmation box closes, so a click
        /// arriving in between is ignored.
        /// </summary>
        private bool debounce = true;

        void SaveClick(object sender, EventArgs e)
        {
            if(debounce)
            {
                debounce = false;

                string file_location = "Settings.txt";
                string existingUser = File.ReadAllText(file_location);
                // Rereads the file right before writing so that entries already saved there for
                // other employees are kept.
                UserSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, int>>(existingUser);

                if (UserSettings.ContainsKey(employee.EMPID))
                {
                    // The level comes from the selected item's Tag; e.g. a Tag of "2" stores 2,
                    // which the constructor maps back to item 1 on the next visit.
                    UserSettings[employee.EMPID] = Convert.ToInt32(((ComboBoxItem)CB1.SelectedItem).Tag);
                }
                else
                {
                    UserSettings.Add(employee.EMPID, Convert.ToInt32(((ComboBoxItem)CB1.SelectedItem).Tag));
                }


                string output = Newtonsoft.Json.JsonConvert.SerializeObject(UserSettings, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(file_location,output);

                MessageBox.Show("Changes saved");
                debounce = true;
            }
        }


        private void SubmitClick_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
