/*
 * Drives an admin page that lists login accounts from the local AppraisalDB database, with
 * employee names joined in from a second SQLite file, and lets the user edit them. The constructor
 * stores the caller's access level and calls load, and every edit handler calls load again after
 * writing, so the grid is reread from the table each time. Edit, reset and delete each act on the
 * row of the first selected grid cell, ask for a Yes answer first, open their own connection and
 * key the change on that row's emp value. Password change works on the signed-in user's own row
 * instead.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace PerformanceAppraisal.AdminPages
{
    /// <summary>
    /// Interaction logic for AccountSettings.xaml
    /// </summary>
    public partial class AccountSettings : Page
    {
        /// <summary>
        /// Path of the employee database, read once when the page is built from a text file one
        /// folder above the working directory; load attaches it under the name employees.
        /// </summary>
        string EmployeeDbLocation = File.ReadAllText(@"..\EMPLOYEE_DB_Location.txt");
        /// <summary>
        /// The path is bound as a parameter, and the alias employees is what the join in load
        /// refers to.
        /// </summary>
        string SQLAttach = "Attach Database @dblocation as employees";
        SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        DataTable dt = new DataTable();

        /// <summary>
        /// Access level of the signed-in user; load shows every account only when it is 4, and it
        /// is passed on to CreateAccount.
        /// </summary>
        int level = 3;

        public AccountSettings(int useraccess)
        {
            InitializeComponent();
            level = useraccess;
            load();
        }

        /// <summary>
        /// Refills dt in place rather than building a new table, so the grid bindings set here keep
        /// pointing at the same data.
        /// </summary>
        void load()
        {
            // Empties the rows left from the last load; without this, Fill would append a second
            // copy of every account.
            dt.Clear();

            // Clears the edit boxes, since after a reload no row is selected for them to describe.
            Usertxt.Text = "";
            Emailtxt.Text = "";
            EmployeeGrid.ItemsSource = dt.AsDataView();
            EmployeeGrid.DataContext = dt.AsDataView();

            using(SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB")){

                using(SQLiteCommand comm = new SQLiteCommand(SQLAttach,conn)){
                
                    // The attach must run first on this connection, because the select below joins
                    // on employees and an attached database lasts only as long as the connection
                    // that attached it.
                    conn.Open();
                    comm.Parameters.AddWithValue("@dblocation", EmployeeDbLocation);
                    comm.ExecuteNonQuery();
                    // Drops @dblocation so the select runs with no leftover parameters.
                    comm.Parameters.Clear();
                    if(level == 4)
                    {
                        // The left join keeps accounts whose emp has no employee record, with a
                        // null name. Casting emp to integer orders numerically, so 9 comes before
                        // 10 rather than after it as text would.
                        comm.CommandText = "select a.emp,e.name,a.username,a.email from accounts a left  join employees e on e.emp = a.emp order by cast(a.emp as integer)";
                    }
                    else
                    {
                        // Below level 4, accounts with access 4 or above are left out, so they
                        // can't be selected and edited from here.
                        comm.CommandText = "select a.emp,e.name,a.username,a.email from accounts a  left  join employees e on e.emp = a.emp where a.access<4 order by cast(a.emp as integer)";
                    }

                    using(SQLiteDataAdapter sda = new SQLiteDataAdapter(comm))
                    {
                        sda.Fill(dt);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the username and email of the clicked row into the edit boxes that SaveClick
        /// reads.
        /// </summary>
        void DataGridClick(object sender, EventArgs e)
        {
            if(EmployeeGrid.SelectedCells.Count > 0)
            {
                DataRowView row = (DataRowView)EmployeeGrid.SelectedCells[0].Item;

                Usertxt.Text = row["UserName"].ToString();
                Emailtxt.Text = row["Email"].ToString();
            }
        }

        /// <summary>
        /// After a Yes answer, saves the edited username and email to the selected account,
        /// refusing a blank username or one another account already has.
        /// </summary>
        void SaveClick(object sender, EventArgs e)
        {
            if(EmployeeGrid.SelectedCells.Count > 0)
            {
                MessageBoxResult dialog = MessageBox.Show("Confirm?", "Caution", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);

                if(dialog == MessageBoxResult.Yes)
                {
                    if(string.IsNullOrWhiteSpace(Usertxt.Text))
                    {
                        MessageBox.Show("Username cannot be empty");
                        return;
                    }

                    DataRowView row = (DataRowView)EmployeeGrid.SelectedCells[0].Item;

                    using(SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB")){
                    
                        using(SQLiteCommand comm = new SQLiteCommand("",conn)){
                            conn.Open();
                            // The duplicate check runs only when the name really changes; e.g.
                            // stored JDoe and typed " jdoe " both become jdoe, so the check is
                            // skipped and the update writes jdoe.
                            if (Usertxt.Text.Trim().ToLower() != row["UserName"].ToString().ToLower())
                            {
                                // Compares in lower case so names that differ only in case count
                                // as taken.
                                comm.CommandText = "Select * from accounts where LOWER(username) = @lowername and emp >0";
                                comm.Parameters.AddWithValue("@lowername", Usertxt.Text.Trim().ToLower());
                                using(SQLiteDataReader reader = comm.ExecuteReader())
                                {
                                    if (reader.Read())
                                    {
                                        MessageBox.Show("Username has been taken");
                                        // Returning here skips both the update and load, so the
                                        // typed values remain in the boxes.
                                        return;
                                    }
                                }
                            }

                            // Writes the trimmed values, so leading or trailing spaces typed in
                            // either box are not stored.
                            comm.CommandText = "Update Accounts set username = @username,email = @email where emp = @emp";
                            comm.Parameters.AddWithValue("@username", Usertxt.Text.Trim());
                            comm.Parameters.AddWithValue("@email", Emailtxt.Text.Trim());
                            comm.Parameters.AddWithValue("@emp", row["Emp"].ToString());
                            comm.ExecuteNonQuery();
                        }
                    }

                    // Rereads the grid so it shows the saved values; this also clears the edit
                    // boxes.
                    load();
                }
            }
        }

        void ResetClick(object sender, EventArgs e)
        {
            if(EmployeeGrid.SelectedCells.Count > 0)
            {
                MessageBoxResult dialog = MessageBox.Show("Are you sure you want to reset password? Password will be reset to 123", "Caution", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
                if(dialog == MessageBoxResult.Yes)
                {
                    DataRowView row = (DataRowView)EmployeeGrid.SelectedCells[0].Item;

                    using(SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB")){

                        using(SQLiteCommand comm = new SQLiteCommand("",conn)){
                        
                            conn.Open();

                            comm.CommandText = "Update accounts set password = @password where emp = @emp";
                            // The stored value is the output of Encryption.Encrypt, the same form
                            // that ChangePasswordClick decrypts and compares against.
                            comm.Parameters.AddWithValue("@password", Encryption.Encrypt("123", Encryption.pass));
                            comm.Parameters.AddWithValue("@emp", row["Emp"].ToString());
                            comm.ExecuteNonQuery();
                            MessageBox.Show("Password resetted to 123");
                        }
                    }

                    load();
                }
            }
        }

        /// <summary>
        /// After a Yes answer, removes the selected account; only the accounts table is touched,
        /// not the attached employee database.
        /// </summary>
        void DeleteClick(object sender, EventArgs e)
        {
            if(EmployeeGrid.SelectedCells.Count > 0)
            {
                MessageBoxResult dialog = MessageBox.Show("Are you sure you want to delete this account?", "Caution", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
                if(dialog == MessageBoxResult.Yes)
                {
                    DataRowView row = (DataRowView)EmployeeGrid.SelectedCells[0].Item;

                    using(SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB")){
                    
                        using(SQLiteCommand comm = new SQLiteCommand("",conn)){
                        
                            conn.Open();

                            comm.CommandText = "Delete from Accounts where emp = @emp";
                            comm.Parameters.AddWithValue("@emp", row["EMP"].ToString());
                            comm.ExecuteNonQuery();
                        }
                    }

                    load();
                }
            }
        }

        void CreateClick(object sender, EventArgs e)
        {
            // ShowDialog blocks until the dialog closes, so load runs after any account it created
            // has been written.
            CreateAccount addEmp = new CreateAccount(level);
            addEmp.ShowDialog();
            load();
        }

        /// <summary>
        /// Lets the signed-in user change their own password, found by employee.EMPID rather than
        /// by the grid selection.
        /// </summary>
        void ChangePasswordClick(object sender, EventArgs e)
        {
            using(SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB")){

                using(SQLiteCommand comm = new SQLiteCommand("",conn)){
                
                    conn.Open();
                    comm.CommandText = "select password from accounts where emp = @emp";
                    // @emp stays in the parameter list and is reused by the update below, so the
                    // new password goes to the same row that was checked.
                    comm.Parameters.AddWithValue("@emp", employee.EMPID);

                    string password = comm.ExecuteScalar().ToString();


                    // The old password is checked by decrypting the stored value and comparing it
                    // with the trimmed entry.
                    if(Encryption.Decrypt(password, Encryption.pass) == OldPassWordBox.Password.Trim())
                    {
                        // Trimming first means a box holding only spaces counts as blank.
                        if(!string.IsNullOrWhiteSpace(NewPassWordBox.Password.Trim()))
                        {
                            if(NewPassWordBox.Password.Trim() == ConfirmPassWordBox.Password.Trim())
                            {
                                comm.CommandText = "Update accounts set password = @password where emp = @emp";
                                comm.Parameters.AddWithValue("@password", Encryption.Encrypt(NewPassWordBox.Password.Trim(), Encryption.pass));
                                comm.ExecuteNonQuery();

                                MessageBox.Show("Password successfully changed");
                                // All three boxes are cleared only on success; after any failure
                                // message they keep what was typed.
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
    }
}
