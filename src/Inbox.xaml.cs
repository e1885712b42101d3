/*
 * Lists feedback entries for all employees, joined with names from a second SQLite database whose
 * path is read from a text file. Opening the window builds the list through populate and then sets
 * status to 1 on every feedback row whose status is 0. populate attaches the employee database,
 * runs the joined query on that same connection, and adds one numbered, alternately shaded text
 * block per row.
 */
using System.Windows.Controls;
using System.Windows;
using System.Data.SQLite;
using System.Windows.Documents;
using System.Windows.Media;
using System.IO;

namespace PerformanceAppraisal
{
   public partial class Inbox : Window
    {
        /// <summary>
        /// Read once, when the window is created; the path is resolved against the working
        /// directory, and a missing file throws during construction.
        /// </summary>
        string EmployeeDbPath = File.ReadAllText(@"..\EMPLOYEE_DB_Location.txt");
        string SQLAttach = "Attach Database @dbpath as employees";

        public Inbox()
        {
            InitializeComponent();
            populate();

            // This update affects every employee's rows and runs only after populate has built the
            // list.
            string sql = "update feedback set status = 1 where status = 0";
            using (SQLiteConnection sqlconnection = new SQLiteConnection("Data Source = AppraisalDB"))
            {
                using (SQLiteCommand sqlcommand = new SQLiteCommand(sql, sqlconnection))
                {
                    sqlconnection.Open();

                    sqlcommand.ExecuteNonQuery();

                }
            }

        }

        private void populate()
        {
            Contentstack.Children.Clear();

            // The left join keeps feedback rows with no matching employee; their Name is DBNull
            // and prints as empty text.
            string sql = "Select * from feedback  left join employees e on e.emp = feedback.emp order by row desc";
            using (SQLiteConnection sqlconnection = new SQLiteConnection("Data Source = AppraisalDB"))
            {
                // An attached database exists only for its connection, so the attach and the
                // select must share this open connection.
                using (SQLiteCommand sqlcommand = new SQLiteCommand(SQLAttach, sqlconnection))
                {
                    sqlcommand.Parameters.AddWithValue("@dbpath", EmployeeDbPath);
                    sqlconnection.Open();

                    sqlcommand.ExecuteNonQuery();

                    // The @dbpath parameter is removed because the select that reuses this command
                    // has no placeholders.
                    sqlcommand.Parameters.Clear();
                    sqlcommand.CommandText = sql;
                    using (SQLiteDataReader sqliteDataReader = sqlcommand.ExecuteReader())
                    {
                        int rowcomment = 1;
                        while (sqliteDataReader.Read())
                        {
                            TextBlock textBlock = new TextBlock();
                            if (rowcomment % 2 == 0)
                            {
                                textBlock.Background = new SolidColorBrush(Colors.AliceBlue);
                            }


                            Run header = new Run();
                            Run content = new Run();
                            header.Text = rowcomment.ToString() + ": " + sqliteDataReader["Name"].ToString() + " " + sqliteDataReader["Date"].ToString() + ":\n";
                            header.FontWeight = FontWeights.Bold;
                            content.Text = " " + sqliteDataReader["content"].ToString() + "\n";
                            textBlock.Inlines.Add(header);
                            textBlock.Inlines.Add(content);
                            textBlock.TextWrapping = TextWrapping.Wrap;
                            textBlock.FontSize = 16;
                            Contentstack.Children.Add(textBlock);
                            rowcomment += 1;

                        }
                    }
                }
            }
        }
    }
}
