/*
 * Adds one employee to an appraisal session as a Mid End or Year End appraisal form, taking the
 * appraisers from a chosen group. The constructor fills the group list from the groupids table.
 * CreateClick checks the selections, refuses an employee already in the session, inserts the form,
 * attaches the employee database and then inserts one row per appraiser held in the group's
 * record. A single command object is reused throughout, so parameters added early, such as @emp
 * and @groupid, stay available to every later statement.
 */
using System;
using System.Linq;
using System.Windows;
using System.Data.SQLite;
using System.Windows.Controls;
using System.IO;

namespace PerformanceAppraisal
{
    //This dialog box pops up when the user is creating an appraisal form
    public partial class CreatePerformance : Window
    {
        int sessionid;
        string SQLAttach = $"Attach Database '{File.ReadAllText(@"..\EMPLOYEE_DB_Location.txt")}' as employees";
        SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        public CreatePerformance(int sessionid)
        {
            InitializeComponent();
            this.sessionid = sessionid;
            // Each group shows its Name and carries its Groupid as the Tag, and CreateClick reads
            // that Tag.
            using (SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB"))
            {
                using (SQLiteCommand cmd = new SQLiteCommand("select * from groupids order by groupid", conn))
                {
                    conn.Open();
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ComboBoxItem cb = new ComboBoxItem();
                            cb.Content = reader["Name"].ToString();
                            cb.Tag = reader["Groupid"].ToString();
                            this.GroupTypeCombo.Items.Add(cb);

                        }
                    }
                }
            }
        }
        //Blank or "null" entries are stored as NULL
        private static object NullableValue(string text)
        {
            // The comparison ignores case and surrounding spaces. " null ", "NULL" and "" all
            // become DBNull, while " 5 " becomes "5".
            return string.IsNullOrWhiteSpace(text) || text.Trim().ToLower() == "null" ? (object)DBNull.Value : text.Trim();
        }
        private void CreateClick(object sender, RoutedEventArgs e)
        {
            if (FormTypeCombo.SelectedItem == null || GroupTypeCombo.SelectedItem == null || PurposeTypeCombo.SelectedItem == null)
            {
                MessageBox.Show("Please choose a purpose, form type and group");
                return;
            }
            // Blank count boxes are filled with the text null, which NullableValue then stores as
            // a database NULL, so the user also sees null in the box.
            if(string.IsNullOrWhiteSpace(tbABS.Text.Trim()))
            {
                tbABS.Text = " null ";
            }
            if (string.IsNullOrWhiteSpace(tbLATE.Text.Trim()))
            {
                tbLATE.Text = " null ";
            }
            if (string.IsNullOrWhiteSpace(tbMED.Text.Trim()))
            {
                tbMED.Text = " null ";
            }
            string formtype = ((ComboBoxItem)FormTypeCombo.SelectedItem).Tag.ToString();
            string groupid = ((ComboBoxItem)GroupTypeCombo.SelectedItem).Tag.ToString();
            // The session id is written into the SQL text. The group name is copied into the form
            // by a subquery on the same @groupid.
            string forminsert = "insert into forms (emp,type,purpose,sessionid,ABS,MED,LATE,groupid,groupname)" 
                +$" values (@emp,@type,@purposevalue,{sessionid.ToString()},@abs,@med,@late,@groupid,(select name from groupids where groupid = @groupid))";
            using (SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB"))
            {
                using (SQLiteCommand cmd = new SQLiteCommand(forminsert, conn))
                {
                    conn.Open();
                    cmd.Parameters.AddWithValue("@emp", tbEMP.Text.Trim());
                    // The command text is switched to a duplicate check before the insert runs,
                    // and @emp stays on the command for the insert and for later statements.
                    cmd.CommandText = $"select * from forms where emp = @emp and sessionid ={sessionid.ToString()}";
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {

                        if (reader.Read())
                        {
                            MessageBox.Show("Employee already exists in the performance appraisal");
                            // The return leaves through the using blocks, so the connection is
                            // closed and nothing has been inserted.
                            return;

                        }

                    }
                        cmd.Parameters.AddWithValue("@type", formtype);
                        cmd.Parameters.AddWithValue("@abs", NullableValue(tbABS.Text));
                        cmd.Parameters.AddWithValue("@med", NullableValue(tbMED.Text));
                        cmd.Parameters.AddWithValue("@late", NullableValue(tbLATE.Text));
                        cmd.Parameters.AddWithValue("@groupid", groupid);
                        // Purpose tag 1 means "Mid End Appraisal"; any other tag means "Year End
                        // Appraisal".
                        int type = Convert.ToInt32(((ComboBoxItem)PurposeTypeCombo.SelectedItem).Tag);
                        if (type == 1)
                        {
                            cmd.Parameters.AddWithValue("@purposevalue", "Mid End Appraisal");
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue("@purposevalue", "Year End Appraisal");
                        }
                        cmd.CommandText = forminsert;
                        cmd.ExecuteNonQuery();
                        // The employee database is attached only after the form insert, which uses
                        // no employee table. It must come before the appraiser insert, whose name
                        // subqueries read it.
                        cmd.CommandText = SQLAttach;
                        cmd.ExecuteNonQuery();
                        // The new form's id is taken as the highest formid in the table.
                        cmd.CommandText = "select formid from forms order by formid desc limit 1";
                        string selectformid = cmd.ExecuteScalar().ToString();
                        string appraiserinsert = "insert into appraiser(formid,level,appraiseremp,name) values";
                        // The group row holds up to four appraiser employee numbers, and each one
                        // is read by column name.
                        cmd.CommandText = "select * from groupids where groupid = @groupid";
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {

                            if (reader.Read())
                            {
                                if (!string.IsNullOrWhiteSpace(reader["appraiser1"].ToString()))
                                {
                                    cmd.Parameters.AddWithValue("@appraiser1", reader["Appraiser1"].ToString());
                                    appraiserinsert += $"({selectformid},1,@appraiser1,(select name from employees where emp = @appraiser1))";
                                }
                                else
                                {
                                    // When the group has no first appraiser, the appraisee is
                                    // entered as their own level-1 appraiser, so the statement
                                    // always begins with a level-1 row.
                                    appraiserinsert += $"({selectformid},1,@emp,(select name from employees where emp = @emp))";
                                }
                                // Levels 2 to 4 are added only for non-blank columns, and each row
                                // is prefixed with a comma because a level-1 row always comes
                                // first.
                                if (!string.IsNullOrWhiteSpace(reader["appraiser2"].ToString()))
                                {
                                    cmd.Parameters.AddWithValue("@appraiser2", reader["Appraiser2"].ToString());
                                    appraiserinsert += $",({selectformid},2,@appraiser2,(select name from employees where emp = @appraiser2))";
                                }
                                if (!string.IsNullOrWhiteSpace(reader["appraiser3"].ToString()))
                                {
                                    cmd.Parameters.AddWithValue("@appraiser3", reader["Appraiser3"].ToString());
                                    appraiserinsert += $",({selectformid},3,@appraiser3,(select name from employees where emp = @appraiser3))";
                                }
                                if (!string.IsNullOrWhiteSpace(reader["appraiser4"].ToString()))
                                {
                                    cmd.Parameters.AddWithValue("@appraiser4", reader["Appraiser4"].ToString());
                                    appraiserinsert += $",({selectformid},4,@appraiser4,(select name from employees where emp = @appraiser4))";
                                }
                            }

                        }

                     
                    cmd.CommandText = appraiserinsert;
                    cmd.ExecuteNonQuery();
                    this.Close();
                }
            }
        }
      
    }
}
