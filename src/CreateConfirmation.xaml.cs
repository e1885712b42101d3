/*
 * Creates a confirmation form for one employee, attaches up to four appraisers to it and emails
 * the first appraiser through Outlook. CreateClick does all the work on one connection: it
 * attaches the employee database, inserts the form row inside a transaction, reads back the newest
 * form id and adds the appraiser rows, whose names come from the attached employees table. It
 * commits only after the appraisee's name is found, then builds and sends the mail. Any failure
 * before the commit is caught by the outer handler and shown as a message, and nothing is
 * committed.
 */
using System;
using System.Windows;
using System.Data.SQLite;
using System.Windows.Controls;
using System.IO;
using Microsoft.Office.Interop.Outlook;

namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for CreateConfirmation.xaml
    /// </summary>
    public partial class CreateConfirmation : Window
    {
        /// <summary>
        /// The path of the employee database is read from a text file one folder above the working
        /// directory when the window is built, so a missing file makes construction throw.
        /// </summary>
        string SQLAttach = $"Attach Database '{File.ReadAllText(@"..\EMPLOYEE_DB_Location.txt")}' as employees";
        SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        public CreateConfirmation()
        {
            InitializeComponent();
        }
        private void CreateClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string forminsert = "insert into forms (emp,type,purpose,sessionid,ABS,MED,LATE,duedate)"
                    + " values (@emp,@type,@purposevalue,1,@abs,@med,@late,@duedate)";
                // The chosen form type's Tag becomes the stored type; with nothing selected this
                // cast throws and the outer catch shows the message.
                string formtype = ((ComboBoxItem)FormTypeCombo.SelectedItem).Tag.ToString();
                // Text that cannot be parsed as a date throws FormatException here, before any
                // database work. A parsed date is stored as two-digit year, month and day
                // separated by dashes.
                string duedate = Convert.ToDateTime(Duetxt.Text.Trim()).ToString("yy-MM-dd");
                using (SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB"))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(SQLAttach, conn))
                    {
                        // The attach has to run before the appraiser inserts and name lookups,
                        // which read the employees table through this alias.
                        conn.Open();
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = forminsert;
                        //nothing is kept unless the form, its appraisers and the appraisee's name all go through
                        SQLiteTransaction transaction = conn.BeginTransaction();
                        cmd.Parameters.AddWithValue("@emp", tbEMP.Text.Trim());
                        cmd.Parameters.AddWithValue("@type", formtype);
                        cmd.Parameters.AddWithValue("@abs", tbABS.Text.Trim());
                        cmd.Parameters.AddWithValue("@med", tbMED.Text.Trim());
                        cmd.Parameters.AddWithValue("@late", tbLATE.Text.Trim());
                        cmd.Parameters.AddWithValue("@duedate", duedate);
                        // Form type tags 9 and 10 are stored with purpose "Promotion"; every other
                        // tag gives "Employment".
                        switch (Convert.ToInt32(((ComboBoxItem)FormTypeCombo.SelectedItem).Tag))
                        {
                            case 9:
                            case 10:
                                cmd.Parameters.AddWithValue("@purposevalue", "Promotion");
                                break;
                            default:
                                cmd.Parameters.AddWithValue("@purposevalue", "Employment");
                                break;
                        }

                        cmd.ExecuteNonQuery();
                        // The form id is taken as the highest formid in the table, which is the
                        // row just inserted on this connection.
                        cmd.CommandText = "select formid from forms order by formid desc limit 1";
                        string selectformid = cmd.ExecuteScalar().ToString();
                        if (!string.IsNullOrWhiteSpace(Appraiser1txt.Text))
                        {
                            cmd.Parameters.AddWithValue("@appraiser1", Appraiser1txt.Text.Trim());
                            // The form id is written into the SQL text, while the appraiser number
                            // stays a parameter. The subquery fills the name from the attached
                            // employees table, or leaves it NULL when no employee matches.
                            string appraiserinsert = $"insert into appraiser(formid,level,appraiseremp,name) values({selectformid},1,@appraiser1,(select name from employees where emp = @appraiser1))";
                            // Appraisers 2 to 4 are added only when appraiser 1 is filled. Each
                            // keeps the level of its own box, so filling boxes 1 and 3 stores
                            // levels 1 and 3.
                            if (!string.IsNullOrWhiteSpace(Appraiser2txt.Text))
                            {
                                cmd.Parameters.AddWithValue("@appraiser2", Appraiser2txt.Text.Trim());
                                appraiserinsert += $",({selectformid},2,@appraiser2,(select name from employees where emp = @appraiser2))";
                            }
                            if (!string.IsNullOrWhiteSpace(Appraiser3txt.Text))
                            {
                                cmd.Parameters.AddWithValue("@appraiser3", Appraiser3txt.Text.Trim());
                                appraiserinsert += $",({selectformid},3,@appraiser3,(select name from employees where emp = @appraiser3))";
                            }
                            if (!string.IsNullOrWhiteSpace(Appraiser4txt.Text))
                            {
                                cmd.Parameters.AddWithValue("@appraiser4", Appraiser4txt.Text.Trim());
                                appraiserinsert += $",({selectformid},4,@appraiser4,(select name from employees where emp = @appraiser4))"; ;
                            }
                            cmd.CommandText = appraiserinsert;
                            // All appraisers go in as one multi-row insert.
                            cmd.ExecuteNonQuery();

                            cmd.CommandText = "select name from employees where emp = @emp";
                            // If the appraisee has no employee row, ExecuteScalar returns null and
                            // ToString throws. The commit below is then skipped and the outer
                            // catch reports the error.
                            string aName = cmd.ExecuteScalar().ToString();
                            // The commit comes before the email, so a mail failure leaves the form
                            // and its appraisers saved.
                            transaction.Commit();

                            // Only appraiser 1's address is looked up, so the mail goes to that
                            // appraiser alone.
                            cmd.CommandText = "select email from accounts where emp = (@appraiser1)";
                            //SEND EMAIL CODE
                            Microsoft.Office.Interop.Outlook.Application outlookLogon;
                            // Mail errors are caught here and shown, and the method then goes on
                            // to the success message and closes the window anyway.
                            try
                            {
                                object missing = System.Reflection.Missing.Value;

                                // Login with current user's Outlook
                                outlookLogon = new Microsoft.Office.Interop.Outlook.Application();
                                // Logging on with Missing for every argument uses the Outlook
                                // profile of the current Windows user.
                                outlookLogon.Session.Logon(missing, missing, missing, missing);

                                Microsoft.Office.Interop.Outlook.Application oApp = new Microsoft.Office.Interop.Outlook.Application();

                                Microsoft.Office.Interop.Outlook.MailItem oMsg = (Microsoft.Office.Interop.Outlook.MailItem)(oApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem));
                                string mailto = "";
                                using (SQLiteDataReader reader = cmd.ExecuteReader())
                                {

                                    while (reader.Read())
                                    {
                                        if (!string.IsNullOrWhiteSpace(reader[0].ToString()))
                                        {
                                            // Each non-blank address is added after a leading
                                            // semicolon. Rows X and Y give ";X;Y", and the
                                            // TrimStart below turns that into "X;Y".
                                            mailto += ";" + reader[0].ToString().Trim();
                                        }
                                    }
                                }
                                oMsg.To = mailto.TrimStart(';');
                                // This uses the same tag rule as the purpose: 9 and 10 get the
                                // promotion wording, and every other tag gets the employment
                                // wording.
                                switch (Convert.ToInt32(((ComboBoxItem)FormTypeCombo.SelectedItem).Tag))
                                {
                                    case 9:
                                    case 10:
                                        oMsg.Subject = $"Appraisal promotion ({aName})";
                                        oMsg.Body = $"Please carry out the appraisal for {aName} who is due for confirmation of promotion and submit before the due date";
                                        break;
                                    default:
                                        oMsg.Subject = $"Appraisal Confirmation of Employment ({aName})";
                                        oMsg.Body = $"Please carry out the appraisal for {aName} who is due for confirmation of employment and submit before the due date";
                                        break;
                                }


                                oMsg.Save();
                                oMsg.Send();
                                oMsg = null;
                                oApp = null;
                                MessageBox.Show("Form has been created and email has been successfully sent");
                            }
                            catch (System.Exception ex)
                            {
                                MessageBox.Show("error sending email\n" + ex.ToString());

                            }
                            // This message is shown whether or not the email went out.
                            MessageBox.Show("Successfully created");
                            Close();

                        }
                        else
                        {
                            // With no first appraiser the transaction is never committed, so the
                            // form row inserted above is not kept.
                            MessageBox.Show("Error, please input at least 1 appraiser");

                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
