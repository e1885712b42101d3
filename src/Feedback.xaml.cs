/*
 * Shows the feedback entries in the AppraisalDB SQLite database for the employee given by
 * employee.EMPID, and lets the user add a new one. Populate runs at construction and again after
 * each submit that passes the blank check. Each time, it clears the stack panel and rebuilds one
 * text block per row, so the list reflects the table after the insert. Each database call opens
 * its own connection, which is disposed when its using blocks end.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Data.SQLite;
using System.Windows.Documents;
using System.Windows.Media;

namespace PerformanceAppraisal
{
   public partial class Feedback : Window
    {
        public Feedback()
        {
            InitializeComponent();
            Populate();
        }

        private void Populate()
        {
            // Clearing first keeps a repeated call from appending a second copy of every entry.
            ContentStack.Children.Clear();

            // Rows come highest row value first, so entry number 1 is the row with the largest row
            // value for this employee.
            string sql = "Select * from feedback where emp = @emp order by row desc";
            using (SQLiteConnection sqlconnection = new SQLiteConnection("Data Source = AppraisalDB"))
            {

                using (SQLiteCommand sqlcommand = new SQLiteCommand(sql, sqlconnection))
                {
                    sqlcommand.Parameters.AddWithValue("@emp", employee.EMPID);
                    sqlconnection.Open();

                    using (SQLiteDataReader sqliteDataReader = sqlcommand.ExecuteReader())
                    {
                        // This counter both numbers each header and picks the stripe: starting at
                        // 1, the 2nd, 4th and other even entries get the AliceBlue background.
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
                            header.Text = rowcomment.ToString() + ": " + sqliteDataReader["Date"].ToString() + "\n";
                            header.FontWeight = FontWeights.Bold;
                            content.Text = " " + sqliteDataReader["content"].ToString() + "\n";
                            textBlock.Inlines.Add(header);
                            textBlock.Inlines.Add(content);
                            textBlock.TextWrapping = TextWrapping.Wrap;
                            textBlock.FontSize = 16;
                            ContentStack.Children.Add(textBlock);
                            rowcomment += 1;

                        }
                    }
                }
            }
        }

        private void SubmitClick(object sender, EventArgs e)
        {
            // Whitespace-only text counts as empty, so nothing is inserted and the list is not
            // refreshed.
            if (string.IsNullOrWhiteSpace(Feedbacktb.Text))
            {
                MessageBox.Show("Please write something before submission");
                return;
            }

            // Only emp and content are written here; the Date and row values that Populate reads
            // are not set by this insert.
            string sql = "insert into feedback (emp,content) values (@emp, @content)";
            using (SQLiteConnection sqlconnection = new SQLiteConnection("Data Source = AppraisalDB"))
            {
                using (SQLiteCommand sqlcommand = new SQLiteCommand(sql, sqlconnection))
                {
                    sqlcommand.Parameters.AddWithValue("@emp", employee.EMPID);
                    sqlcommand.Parameters.AddWithValue("@content", Feedbacktb.Text.Trim());
                    sqlconnection.Open();
                    sqlcommand.ExecuteNonQuery();
                    Feedbacktb.Text = "";
                }
            }

            // The list is rebuilt after the insert so the new entry appears without reopening the
            // window.
            Populate();
        }
    }
}
