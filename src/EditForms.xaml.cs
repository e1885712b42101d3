/*
 * Edits one appraisal form: the window loads the form's appraisers by level and saves changes to
 * them and to the form's absence, lateness, medical and due-date fields. The constructor attaches
 * the employee database and fills the four appraiser boxes. It records each loaded appraiser in a
 * level-keyed dictionary. SaveClick compares each box with that dictionary. For each changed level
 * it deletes the old appraiser's rows and inserts the new one, using one connection and
 * transaction per level. It then updates the forms row and closes the window.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for EditForms.xaml
    /// </summary>
    public partial class EditForms : Window
    {

        /// <summary>
        /// Key of the form being edited; every query and update in this window is filtered by it.
        /// </summary>
        private string formid;
        private string employeeDbLocation = File.ReadAllText(@"..\EMPLOYEE_DB_Location.txt");
        /// <summary>
        /// Run first on each new connection so the later queries can reach the employee data, such
        /// as the name lookup in the appraiser insert.
        /// </summary>
        private string SQLAttach = "Attach Database @employeeDb as employees";
        /// <summary>
        /// Used only as a template: the constructor copies it into its own connection, while
        /// SaveClick opens fresh connections with the same literal connection string.
        /// </summary>
        private SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        /// <summary>
        /// Maps level 1 to 4 to the appraiser employee number loaded at open; SaveClick uses it to
        /// detect which levels changed.
        /// </summary>
        Dictionary<int, String> appraisers = new Dictionary<int, string>();
        /// <summary>
        /// Set only when the constructor receives a DateTime; SaveClick writes a due date only when
        /// this is non-null.
        /// </summary>
        private String date;
        public EditForms(String med,String abs,String late,String formid, object date)
        {
            InitializeComponent();

            // With no date the picker is hidden and disabled, and SaveClick leaves DueDate out of
            // its update.
            if (date == null)
            {
                DueDate.Visibility = Visibility.Hidden;
                DueDate.IsEnabled = false;
            }
            else
            {
                // A non-null value that is not a DateTime leaves this.date null, so the picker
                // stays visible but its selection is never saved.
                if (date.GetType().Equals(typeof(DateTime))){
                DueDate.SelectedDate = (DateTime)date;
                this.date = date.ToString();}
            }
            ABStxt.Text = abs;
            LATEtxt.Text = late;
            MEDtxt.Text = med;
            this.formid = formid;
            using (SQLiteConnection conn = new SQLiteConnection(this.conn))
            {
                using (SQLiteCommand cmd = new SQLiteCommand(SQLAttach, conn))
                {
                    conn.Open();//open conn
                    cmd.Parameters.AddWithValue("@employeeDb", employeeDbLocation);
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                    // Returns each appraiser of this form with its level, one row per appraiser
                    // number because of the grouping, sorted by level.
                    cmd.CommandText = "select distinct e.appraiseremp,e.level from appraiser e " +
                        " where e.appraiserEMP in (select appraiserEMP from appraiser where formid = @formid)" +
                        " and e.formid = @formid group by e.appraiseremp order by e.level";
                    cmd.Parameters.AddWithValue("@formid", formid);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            // Levels outside 1 to 4 are ignored. Two rows with the same level make
                            // Dictionary.Add throw, which aborts opening the window.
                            switch (Convert.ToInt32(reader["level"]))
                            {
                                case 1:
                                    this.Appraiser1txt.Text = (reader[0]).ToString();
                                    appraisers.Add(1, (reader[0]).ToString());
                                    break;
                                case 2:
                                    this.Appraiser2txt.Text = (reader[0]).ToString();
                                    appraisers.Add(2, (reader[0]).ToString());
                                    break;
                                case 3:
                                    this.Appraiser3txt.Text = (reader[0]).ToString();
                                    appraisers.Add(3, (reader[0]).ToString());
                                    break;
                                case 4:
                                    this.Appraiser4txt.Text = (reader[0]).ToString();
                                    appraisers.Add(4, (reader[0]).ToString());
                                    break;
                            }
                        }


                    }
                }
            }

        }

        /// <summary>
        /// Validates that level 1 has an appraiser, then replaces changed appraisers level by
        /// level. Next it writes the form fields and closes the window. An appraiser that cannot be
        /// inserted stops the method before the form update.
        /// </summary>
        public void SaveClick(object sender, EventArgs e)
        {
            if (String.IsNullOrWhiteSpace(Appraiser1txt.Text))
            {
                MessageBox.Show("Appraiser 1 cannot be empty");
                return;

            }
            // Levels 1 to 4. Each level gets its own connection and transaction, so earlier levels
            // stay committed if a later one returns early.
            for (int i = 1; i < 5; i++)
            {
                String delquery = "delete from appraiser where";
                String opquery = "delete from openendeddata where ";
                String selquery = "delete from shortendeddata where ";
                String insquery = "insert into appraiser (formid,name,status,level,appraiseremp) values ";
                // When no appraiser was loaded for this level, "0" stands as the old value. An
                // empty box then differs from it, so the deletes run for appraiseremp "0" and no
                // insert is built.
                String oldappraiser = "0";
                String newappraiser = "";
                if (appraisers.ContainsKey(i))
                {
                    oldappraiser = appraisers[i].ToString();
                }

                // Example: level 2 loaded "1001" and the box now reads "1002". All three deletes
                // target 1001 and the insert adds 1002 at level 2 with status 'Not Done'. Its name
                // is looked up by employee number.
                switch (i)
                {
                    case 1:
                        if (Appraiser1txt.Text.Trim() != oldappraiser)
                        {
                            delquery += " formid = @formid and appraiseremp = @oldappraiser ";
                            opquery += " formid = @formid and appraiseremp = @oldappraiser ";
                            selquery += " formid = @formid and appraiseremp = @oldappraiser ";
                            if (!string.IsNullOrWhiteSpace(Appraiser1txt.Text.Trim()))
                            {
                                newappraiser = Appraiser1txt.Text.Trim();
                                insquery += "(@formid,(select name from employees where emp = @newappraiser),'Not Done',1,@newappraiser)";

                            }
                        }
                        break;
                    case 2:
                        if (Appraiser2txt.Text.Trim() != oldappraiser)
                        {
                            delquery += " formid = @formid and appraiseremp = @oldappraiser ";
                            opquery += " formid = @formid and appraiseremp = @oldappraiser ";
                            selquery += " formid = @formid and appraiseremp = @oldappraiser ";
                            if (!string.IsNullOrWhiteSpace(Appraiser2txt.Text.Trim()))
                            {
                                newappraiser = Appraiser2txt.Text.Trim();
                                insquery += "(@formid,(select name from employees where emp = @newappraiser),'Not Done',2,@newappraiser)";

                            }
                        }
                        break;
                    case 3:
                        if (Appraiser3txt.Text.Trim() != oldappraiser)
                        {

                            delquery += " formid = @formid and appraiseremp = @oldappraiser ";
                            opquery += " formid = @formid and appraiseremp = @oldappraiser ";
                            selquery += " formid = @formid and appraiseremp = @oldappraiser ";
                            if (!string.IsNullOrWhiteSpace(Appraiser3txt.Text.Trim()))
                            {
                                newappraiser = Appraiser3txt.Text.Trim();
                                insquery += "(@formid,(select name from employees where emp = @newappraiser),'Not Done',3,@newappraiser)";

                            }
                        }
                        break;
                    case 4:
                        if (Appraiser4txt.Text.Trim() != oldappraiser)
                        {

                            delquery += " formid = @formid and appraiseremp = @oldappraiser ";
                            opquery += " formid = @formid and appraiseremp = @oldappraiser ";
                            selquery += " formid = @formid and appraiseremp = @oldappraiser ";
                            if (!string.IsNullOrWhiteSpace(Appraiser4txt.Text.Trim()))
                            {
                                newappraiser = Appraiser4txt.Text.Trim();
                                insquery += "(@formid,(select name from employees where emp = @newappraiser),'Not Done',4,@newappraiser)";

                            }
                        }
                        break;
                }
                using (SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB"))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(SQLAttach, conn))
                    {
                        conn.Open();//open conn
                        cmd.Parameters.AddWithValue("@employeeDb", employeeDbLocation);
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                        //the old appraiser's rows go only together with the new appraiser's insert
                        SQLiteTransaction transaction = conn.BeginTransaction();
                        cmd.Parameters.AddWithValue("@formid", formid);
                        cmd.Parameters.AddWithValue("@oldappraiser", oldappraiser);
                        cmd.Parameters.AddWithValue("@newappraiser", newappraiser);
                        cmd.CommandText = delquery;
                        // When the box matches the loaded appraiser, the where clauses were never
                        // completed. All three deletes then fail, the failures are swallowed, and
                        // nothing is removed.
                        try { cmd.ExecuteNonQuery(); } catch (Exception) { }
                        cmd.CommandText = opquery;
                        try { cmd.ExecuteNonQuery(); } catch (Exception) { }
                        cmd.CommandText = selquery;
                        try { cmd.ExecuteNonQuery(); } catch (Exception) { }
                        cmd.CommandText = insquery;
                        //with no new appraiser the insert is left incomplete and fails on purpose
                        try { cmd.ExecuteNonQuery(); } catch (Exception ex) { if (newappraiser != "") { MessageBox.Show("Appraiser " + i + " could not be changed\n" + ex.Message); return; } }
                        // Also reached when the insert failed with no new appraiser. The deletes
                        // are then committed, so clearing a box removes that level's appraiser and
                        // its data rows.
                        transaction.Commit();
                    }
                }
            }

            String editform;
            // Blank fields are written back as " null " so that SqlValue turns them into DBNull;
            // the boxes show this text until the window closes.
            if (string.IsNullOrWhiteSpace(ABStxt.Text.Trim()))
            {
                ABStxt.Text = " null ";
            }
            if (string.IsNullOrWhiteSpace(LATEtxt.Text.Trim()))
            {
                LATEtxt.Text = " null ";
            }
            if (string.IsNullOrWhiteSpace(MEDtxt.Text.Trim()))
            {
                MEDtxt.Text = " null ";
            }
            // The due date is saved only if the window was opened with a DateTime and the picker
            // still has a selection.
            if (date == null || DueDate.SelectedDate == null)
            {
                editform = "update forms set abs = @abs, late = @late, med = @med where formid = @formid";

            }
            else
            {
                // The date is stored with a two-digit year in yy-MM-dd form, taken from the
                // picker's displayed text.
                editform = "update forms set abs = @abs, late = @late, med = @med, DueDate ='" + Convert.ToDateTime(DueDate.Text.Trim()).ToString("yy-MM-dd") + "' where formid = @formid";

            }
            using (SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB"))
            {

                using (SQLiteCommand cmd = new SQLiteCommand(editform, conn))
                {
                    cmd.Parameters.AddWithValue("@abs", SqlValue(ABStxt.Text));
                    cmd.Parameters.AddWithValue("@late", SqlValue(LATEtxt.Text));
                    cmd.Parameters.AddWithValue("@med", SqlValue(MEDtxt.Text));
                    cmd.Parameters.AddWithValue("@formid", formid);
                    conn.Open();//open conn
                    cmd.ExecuteNonQuery();
                }
            }
            // Reached only when every level either succeeded or needed no insert.
            this.Close();


        }

        /// <summary>
        /// Trims the text and maps the word null, in any letter case, to DBNull; any other text is
        /// returned trimmed. Example: " NULL " gives DBNull and " 3 " gives "3".
        /// </summary>
        private static object SqlValue(String text)
        {
            String value = text.Trim();
            if (value.Equals("null", StringComparison.OrdinalIgnoreCase))
            {
                return DBNull.Value;
            }
            return value;
        }
    }
}
