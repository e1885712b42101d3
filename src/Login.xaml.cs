/*
 * Signs a user in against the local SQLite database AppraisalDB, attaching a second employee
 * database whose path is read from a text file one folder up. When the window loads, it inserts a
 * LogInfo row for this machine with no employee. A successful login fills in that row's employee
 * and login time. Closing the window before that stamps a logout on the row instead. LoginClick
 * decrypts the stored password and compares it with the typed one, then fills the shared employee
 * fields and opens a window chosen by the account's access value.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Windows;

namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Used only by Window_Loaded and DataWindow_Closing; LoginClick opens its own connection
        /// to the same database.
        /// </summary>
        SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        /// <summary>
        /// Read while the window is being constructed, so a missing file makes File.ReadAllText
        /// throw before the window exists.
        /// </summary>
        string EmployeeDBLocation = File.ReadAllText("..\\EMPLOYEE_DB_Location.txt");
        /// <summary>
        /// The path is bound as a parameter; the alias employees is what the join in the second
        /// query refers to.
        /// </summary>
        string SQLAttach = "Attach Database @location as employees";

        public MainWindow()
        {
            InitializeComponent();
        }

        private void LoginClick(object sender, RoutedEventArgs e)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source = AppraisalDB"))
            {
                using (SQLiteCommand cmd = new SQLiteCommand(SQLAttach, connection))
                {
                    // Attachments belong to a connection, so the attach must run on this
                    // connection before the join that reads employees.
                    connection.Open();
                    cmd.Parameters.AddWithValue("@location", EmployeeDBLocation);
                    cmd.ExecuteNonQuery();
                    // Clears @location so the following queries carry only the parameters they
                    // use.
                    cmd.Parameters.Clear();

                    // Matches usernames case-insensitively after trimming the typed name; the
                    // first matching row is the one checked.
                    cmd.CommandText = "select password from accounts where LOWER(username) = LOWER(@username)";
                    cmd.Parameters.AddWithValue("@username", UserTxtbox.Text.Trim());
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // An unknown username gets the same message as a wrong password.
                        if (!reader.Read())
                        {
                            MessageBox.Show("Invalid Username/Password");
                            return;
                        }
                        // Any exception from decrypting the stored value is treated as a failed
                        // login rather than surfacing.
                        try
                        {
                            // Only the typed password is trimmed; the decrypted value is compared
                            // as stored.
                            if (Encryption.Decrypt(reader[0].ToString(), Encryption.pass) != PasswordTxtbox.Password.Trim())
                            {
                                MessageBox.Show("Invalid Username/Password");
                                return;
                            }
                        }
                        catch
                        {
                            MessageBox.Show("Invalid Username/Password");
                            return;
                        }
                    }

                    // Reuses the still-bound @username; the left join still returns the account
                    // when no employee row matches, with an empty name.
                    cmd.CommandText = "Select a.emp,e.name,a.access,a.email,a.password from Accounts a left join employees e on e.emp = a.emp where Lower(username) = LOWER(@username)";
                    SQLiteDataReader dr = cmd.ExecuteReader();
                    if (dr.Read())
                    {
                        string empid = dr[0].ToString();
                        // The login window is hidden, not closed. For an access value other than
                        // 1, 3 or 4, no new window is opened.
                        Hide();
                        employee.name = dr[1].ToString();
                        employee.EMPID = dr[0].ToString();
                        employee.email = dr[3].ToString();
                        switch (Convert.ToInt32(dr["access"]))
                        {
                            case 1:
                                // The fourth argument is the password column exactly as stored.
                                Window menu = new Menu(dr[1].ToString(), dr[0].ToString(), dr[3].ToString(), dr[4].ToString());
                                menu.Show();
                                break;
                            case 3:
                                Window adminPage = new Admin(3);
                                adminPage.Show();
                                break;
                            case 4:
                                Window adminSettings = new Admin(4);
                                adminSettings.Show();
                                break;
                        }
                        // The reader is closed before the same command is reused for the update.
                        dr.Close();
                        cmd.Parameters.Clear();
                        // Claims the row inserted by Window_Loaded: only rows for this machine
                        // with no employee and no logout are updated.
                        cmd.CommandText = "Update loginfo set emp = @emp,login = @login where pcname = @pcname and emp is null and logout is null";
                        cmd.Parameters.AddWithValue("@emp", empid);
                        cmd.Parameters.AddWithValue("@login", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@pcname", Environment.MachineName);
                        cmd.ExecuteNonQuery();
                        return;
                    }
                    dr.Close();
                    MessageBox.Show("Invalid username/password");
                }
            }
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
            // After a successful login the load-time row has an employee, so this update no longer
            // matches it; it only closes rows where no login completed.
            SQLiteCommand cmd = new SQLiteCommand("Update LogInfo set LogOut = @logout where pcname = @pcname and emp is null", conn);
            cmd.Parameters.AddWithValue("@logout", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            cmd.Parameters.AddWithValue("@pcname", Environment.MachineName);
            cmd.ExecuteNonQuery();
            conn.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            conn.Open();
            // Starts the machine's session row with an empty employee, which LoginClick or
            // DataWindow_Closing later completes.
            SQLiteCommand cmd = new SQLiteCommand("insert into LogInfo(PCName,login) values (@pcname,@login)", conn);
            cmd.Parameters.AddWithValue("@pcname", Environment.MachineName);
            cmd.Parameters.AddWithValue("@login", DateTime.Now.ToString("yyy-MM-dd HH:mm:ss"));
            cmd.ExecuteNonQuery();
            conn.Close();
        }
    }
}
