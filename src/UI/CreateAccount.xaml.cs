/*
 * Window for adding a login account to the accounts table of the local SQLite database
 * AppraisalDB. The constructor fills TypeBox with an Employee choice tagged 1, and adds an Admin
 * choice tagged 3 only when the level passed in is 4. CreateClick asks for confirmation and
 * requires a non-blank username and Emp. It rejects either value if an existing row matches it
 * case-insensitively. Otherwise it inserts the row, using the selected tag as Access and an
 * encrypted default password, and then closes the window.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;

namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for CreateAccount.xaml
    /// </summary>
    public partial class CreateAccount : Window
    {
        public CreateAccount(int level)
        {
            InitializeComponent();
            ComboBoxItem item = new ComboBoxItem();
            item.Content = "Employee";
            item.Tag = 1;
            TypeBox.Items.Add(item);
            // Preselecting Employee means TypeBox.SelectedItem is set when CreateClick later casts
            // it and reads its Tag.
            TypeBox.SelectedIndex = 0;
            if (level == 4)
            {
                ComboBoxItem item1 = new ComboBoxItem();
                item1.Content = "Admin";
                item1.Tag = 3;
                TypeBox.Items.Add(item1);
            }
        }

        private void CreateClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = MessageBox.Show("Confirm?", "Caution", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning);
            if (messageBoxResult == System.Windows.MessageBoxResult.Yes)
            {
                if (string.IsNullOrWhiteSpace(Usertxt.Text))
                {
                    System.Windows.MessageBox.Show("Username cannot be empty");
                    return;
                }
                else if (string.IsNullOrWhiteSpace(Emptxt.Text))
                {
                    System.Windows.MessageBox.Show("Emp cannot be empty");
                    return;
                }
                else
                {
                    // Only a Yes answer with both required fields filled reaches the database;
                    // Email may be left blank.
                    using (var conn = new SQLiteConnection("Data Source = AppraisalDB"))
                    using (var command = new SQLiteCommand("", conn))
                    {
                        conn.Open();
                        // Both sides are lowercased, so "Bob" and "bob" count as the same
                        // username; single quotes are doubled so the value stays inside the SQL
                        // string literal.
                        command.CommandText = "Select * from accounts where LOWER(username) = '" + Usertxt.Text.Trim().ToLower().Replace("'", "''") + "'";
                        using (var reader = command.ExecuteReader())
                        {
                            // Any returned row means a duplicate; returning here leaves the window
                            // open for another attempt.
                            if (reader.Read())
                            {
                                System.Windows.MessageBox.Show("Username has been taken");
                                return;
                            }
                        }
                        command.CommandText = "Select * from accounts where LOWER(Emp) = '" + Emptxt.Text.Trim().ToLower().Replace("'", "''") + "'";
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                System.Windows.MessageBox.Show("Emp already exists in Database");
                                return;
                            }
                        }

                        // Stored values are trimmed but keep their case, while the checks above
                        // compared lowercase; the Tag value, 1 or 3, is written unquoted as the
                        // numeric Access.
                        command.CommandText = "Insert into accounts (Emp,username,email,Access,password) values ('" + Emptxt.Text.Trim().Replace("'", "''") + "','" + Usertxt.Text.Trim().Replace("'", "''") + "','" + Emailtxt.Text.Trim().Replace("'", "''") + "'," + ((ComboBoxItem)TypeBox.SelectedItem).Tag.ToString() + ",'" + Encryption.Encrypt("123", Encryption.pass) + "')";
                        command.ExecuteNonQuery();
                        System.Windows.MessageBox.Show("Account created, Password: 123");
                        Close();
                        return;

                    }
                }
            }
        }
    }
}
