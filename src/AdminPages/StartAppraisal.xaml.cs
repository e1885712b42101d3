/*
 * Starts an appraisal session from an imported attendance and leave spreadsheet.
 * ImportButton_Click reads the worksheet named upload into the shared AttendanceAndLeaveDT table,
 * using ConnectionString to pick an OLE DB provider by file extension. StartNewAppraisalBtnClick
 * then works on one SQLite connection with the employee database attached. It inserts a session
 * row, reads back the newest session id, creates a form row for each eligible appraiser
 * assignment, fills the forms' attendance columns from the imported table and inserts appraiser
 * rows for each form. If no import was done first, every attendance column of the new forms is set
 * to null.
 */
using NPOI.SS.UserModel;
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using DialogResult = System.Windows.Forms.DialogResult;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace PerformanceAppraisal.AdminPages
{
    /// <summary>
    /// Interaction logic for StartAppraisal.xaml
    /// </summary>
    public partial class StartAppraisal : Page
    {
        /// <summary>
        /// Holds the rows of the last imported sheet. StartNewAppraisalBtnClick reads its cells by
        /// position, with column 0 as the employee number and columns 2 to 9 and 11 as figures,
        /// because the sheet is read with HDR=No and the columns have no usable names.
        /// </summary>
        DataTable AttendanceAndLeaveDT = new DataTable();
        /// <summary>
        /// Built when the page is constructed from the path stored in a text file one folder above
        /// the working directory, so a missing file throws during construction. Quotes are doubled
        /// to fit inside the ATTACH literal, e.g. C:\Staff's\emp.db becomes C:\Staff''s\emp.db.
        /// </summary>
        string SQLAttach = "Attach Database '" + System.IO.File.ReadAllText("..\\EMPLOYEE_DB_Location.txt").Replace("'", "''") + "' as employees";
        /// <summary>
        /// The relative data source resolves against the working directory.
        /// StartNewAppraisalBtnClick opens and closes this shared connection, and the ATTACH is
        /// issued after each open because an attachment lasts only while the connection is open.
        /// </summary>
        SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        public StartAppraisal()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// On success the chosen path is shown in ImportTxt. On any failure a message is shown and
        /// the text box keeps its old value.
        /// </summary>
        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    //we initialize the file path and the loading string
                    string path = dlg.FileName;
                    // The $ suffix addresses a whole worksheet by name in the Excel OLE DB
                    // providers, so the sheet must be named exactly upload.
                    string selectCommand = "SELECT * FROM [upload$]";

                    //we create a connection using oledb
                    using (OleDbConnection connection = new OleDbConnection())
                    {
                        // With HDR=No the first sheet row is ordinary data, so a header row
                        // reaches the table and is later skipped only because its first cell is
                        // not numeric.
                        connection.ConnectionString = ConnectionString(path, "No");
                        using (OleDbCommand command = new OleDbCommand())
                        {
                            //query using the selectCommand 
                            command.CommandText = selectCommand;
                            command.Connection = connection;
                            connection.Open();
                            //extract data
                            OleDbDataReader rdr = command.ExecuteReader();
                            //we have FUN extracting data for our DataTable
                            AttendanceAndLeaveDT.Reset();
                            // Reset drops the previous import's columns and rows before Load
                            // infers a new schema. If Open fails the old data stays, but if Load
                            // fails the table may be left cleared.
                            AttendanceAndLeaveDT.Load(rdr);
                        }
                    }
                    AttendanceAndLeaveDT.AcceptChanges();
                }

                catch (Exception)
                {
                    // Any exception ends here, whether the provider is missing, the file is not a
                    // workbook or the sheet name is wrong. The return skips the ImportTxt update.
                    System.Windows.MessageBox.Show("The file could not be loaded, please make sure the file is an excel file and the worksheet is named 'upload' without the apostrophes");
                    return;
                }
                this.ImportTxt.Text = dlg.FileName;
            }
        }
        /// <summary>
        /// Header is copied into HDR, so callers pass Yes or No. The extension test ignores case,
        /// and any extension other than .xls, such as .xlsx or .xlsm, gets the ACE provider.
        /// </summary>
        public string ConnectionString(string FileName, string Header)
        {
            //Determines The provider from FileInfo class.
            OleDbConnectionStringBuilder ConnBuilder = new OleDbConnectionStringBuilder();
            // For Excel File with .xls Extension.
            if (Path.GetExtension(FileName).ToUpper() == ".XLS")
            {
                ConnBuilder.Provider = "Microsoft.Jet.OLEDB.4.0";
                ConnBuilder.Add("Extended Properties", String.Format("Excel 8.0;IMEX=1;HDR={0};", Header));
            }
            // For Excel File with .xlsx Extension.
            else
            {
                ConnBuilder.Provider = "Microsoft.ACE.OLEDB.12.0";
                ConnBuilder.Add("Extended Properties", String.Format("Excel 12.0;IMEX=1;HDR={0};", Header));
            }
            ConnBuilder.DataSource = FileName;
            return ConnBuilder.ConnectionString;
        }
        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. Sales 'A'
        /// becomes Sales ''A''. The caller adds the surrounding quotes. A null value throws.
        /// </summary>
        private static string SqlText(object value)
        {
            return value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// Renders a cell as a SQL numeric literal in invariant culture, so 2.5 is written as 2.5
        /// even where the current culture writes 2,5. Text that is not numeric, and DBNull, throw;
        /// the callers' empty catch blocks turn that into a skipped value.
        /// </summary>
        private static string SqlNumber(object value)
        {
            return Convert.ToDouble(value).ToString(CultureInfo.InvariantCulture);
        }
        private void StartNewAppraisalBtnClick(object sender, RoutedEventArgs e)
        {
            DialogResult DialogResult = MessageBox.Show("Start New Appraisal?", "Information", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            if (DialogResult.Equals(DialogResult.Cancel))
            {
                return;
            }
            string QueryStatement = "insert into session (name,purpose,datestart,dateend) values (@name,@purpose,@datestart,@dateend)";
            // Dates are stored as text with a two-digit year, e.g. 5 March 2024 becomes 24-03-05.
            // With no date picked the string is null.
            string DateStart = dateTimePicker2.SelectedDate?.ToString("yy-MM-dd");
            string DateEnd = dateTimePicker1.SelectedDate?.ToString("yy-MM-dd");
            // Takes the highest sessionid as the row just inserted; num stays "0" if the query
            // returns nothing.
            string QueryStatement1 = "select sessionid from session order by sessionid desc limit 1";
            // Keeps assignments that have a type and group and a nonzero appraisee with no
            // inactivedate. Because employees is left joined, an appraisee with no employee row
            // also passes.
            string QueryStatement2 = "select a.appraisee,a.type,e.inactivedate,a.groupid,g.name from appraisersassignment a left join employees e  on e.emp = a.appraisee left join  groupids g on g.groupid = a.groupid where a.type not null and a.groupid not null and e.inactivedate is null and not a.appraisee = 0";
            // Rows are appended after this all-zero tuple as extra VALUES entries, so the
            // statement stays valid when nothing qualifies and the zero row is inserted on every
            // run.
            string QueryStatement3 = "insert into forms (emp,type,purpose,sessionid,groupid,groupname) values (0,0,0,0,0,0)";
            // Grows into one UPDATE with a CASE per column, keyed on emp.
            string QueryStatement4 = "Update forms set ";
            // Same pattern as the forms insert: a zero seed tuple, then one appended tuple per
            // appraiser.
            string QueryStatement5 = "insert into appraiser (formid,name,status,level,appraiseremp) values (0,0,0,0,0)";
            string num = "0";
            // Opened outside the try, so a failed open never reaches the finally block.
            conn.Open();
            try
            {
                //attach to employees database
                SQLiteCommand cmd = new SQLiteCommand(SQLAttach, conn);
                // Must run first because the queries below join the employees table.
                cmd.ExecuteNonQuery();
                //insert into session table
                cmd.CommandText = QueryStatement;
                cmd.Parameters.AddWithValue("@name", SessionNameTxtBox.Text);
                cmd.Parameters.AddWithValue("@purpose", PurposeComboBox.Text);
                cmd.Parameters.AddWithValue("@datestart", DateStart);
                cmd.Parameters.AddWithValue("@dateend", DateEnd);
                cmd.ExecuteNonQuery();
                //get session id of the inserted session
                cmd.CommandText = QueryStatement1;
                {
                SQLiteDataReader rdr = cmd.ExecuteReader();
                    if (rdr.Read())
                    {
                        // num is later spliced into SQL text as the session id.
                        num = rdr[0].ToString();
                    }
                    rdr.Close();
                }
                //query appraiser assignment
                cmd.CommandText = QueryStatement2;
                {
                SQLiteDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        // Skips assignments whose appraisee or type is blank.
                        if (!string.IsNullOrWhiteSpace(rdr[0].ToString()) && !string.IsNullOrWhiteSpace(rdr[1].ToString()))
                        {
                            // Appraisee and groupid go in unquoted, type and group name go quoted
                            // through SqlText, and purpose comes from the still-bound parameter.
                            // For example, appraisee 1042, type Staff, session 7 and group 3 named
                            // Ops give ,(1042,'Staff',@purpose,7,3,'Ops').
                            QueryStatement3 = QueryStatement3 + ",(" + rdr[0].ToString() + ",'" + SqlText(rdr[1]) + "',@purpose," + num.ToString() + "," + rdr[3].ToString() + ",'" + SqlText(rdr[4]) + "')";
                        }
                    }
                    rdr.Close();
                }
                //insert into forms
                cmd.CommandText = QueryStatement3;
                cmd.ExecuteNonQuery();
                //update forms table with the details from the excel sheet
                QueryStatement4 += " ABS = case emp when 0 then null ";
                // Each CASE starts with when 0 then null so it has at least one WHEN even if no
                // sheet row qualifies. The CASE has no ELSE, so a form whose emp matches no WHEN
                // gets NULL. This loop fills ABS from column 2, and each loop below repeats the
                // pattern.
                for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                {
                    try
                    {
                        // Used only as a check: rows whose first cell is not a number, such as a
                        // header or blank row, throw here and are skipped.
                        Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                        // A blank cell adds no WHEN, so that employee's value becomes NULL.
                        if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][2].ToString()))
                        {
                            // For example, employee 1042 with 2.5 in column 2 adds when 1042 then
                            // 2.5. If SqlNumber throws, only this column is skipped for the row.
                            QueryStatement4 = QueryStatement4 + " when " + AttendanceAndLeaveDT.Rows[i][0].ToString() + " then " + SqlNumber(AttendanceAndLeaveDT.Rows[i][2]);
                        }
                    }
                    catch
                    {

                    }
                }

                // Closes the ABS case and starts HLP, read from column 3.
                QueryStatement4 += " end,HLP = case emp when 0 then null ";
                for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                {
                    try
                    {
                        Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                        if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][3].ToString()))
                        {
                            QueryStatement4 = QueryStatement4 + " when " + AttendanceAndLeaveDT.Rows[i][0].ToString() + " then " + SqlNumber(AttendanceAndLeaveDT.Rows[i][3]);
                        }
                    }
                    catch
                    {

                    }
                }

                // IA is read from column 4.
                QueryStatement4 += " end,IA = case emp when 0 then null ";
                for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                {
                    try
                    {
                        Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                        if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][4].ToString()))
                        {
                            QueryStatement4 = QueryStatement4 + " when " + AttendanceAndLeaveDT.Rows[i][0].ToString() + " then " + SqlNumber(AttendanceAndLeaveDT.Rows[i][4]);
                        }
                    }
                    catch
                    {

                    }
                }
                // MED is read from column 5.
                QueryStatement4 += " end,MED = case emp when 0 then null ";
                for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                {
                    try
                    {
                        Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                        if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][5].ToString()))
                        {
                            QueryStatement4 = QueryStatement4 + " when " + AttendanceAndLeaveDT.Rows[i][0].ToString() + " then " + SqlNumber(AttendanceAndLeaveDT.Rows[i][5]);
                        }
                    }
                    catch
                    {

                    }
                }
                // NPL is read from column 6.
                QueryStatement4 += " end,NPL = case emp when 0 then null ";
                for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                {
                    try
                    {
                        Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                        if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][6].ToString()))
                        {
                            QueryStatement4 = QueryStatement4 + " when " + AttendanceAndLeaveDT.Rows[i][0].ToString() + " then " + SqlNumber(AttendanceAndLeaveDT.Rows[i][6]);
                        }
                    }
                    catch
                    {

                    }
                }
                // UGL is read from column 8, because column 7 feeds SLU further down.
                QueryStatement4 += " end,UGL = case emp when 0 then null ";
                for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                {
                    try
                    {
                        Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                        if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][8].ToString()))
                        {
                            QueryStatement4 = QueryStatement4 + " when " + AttendanceAndLeaveDT.Rows[i][0].ToString() + " then " + SqlNumber(AttendanceAndLeaveDT.Rows[i][8]);
                        }
                    }
                    catch
                    {

                    }
                }

                // UGUL is read from column 9.
                QueryStatement4 += " end,UGUL = case emp when 0 then null ";
                for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                {
                    try
                    {
                        Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                        if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][9].ToString()))
                        {
                            QueryStatement4 = QueryStatement4 + " when " + AttendanceAndLeaveDT.Rows[i][0].ToString() + " then " + SqlNumber(AttendanceAndLeaveDT.Rows[i][9]);
                        }
                    }
                    catch
                    {

                    }
                }

                // LATE is read from column 11; column 10 is not used.
                QueryStatement4 += " end,LATE = case emp when 0 then null ";
                for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                {
                    try
                    {
                        Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                        if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][11].ToString()))
                        {
                            QueryStatement4 = QueryStatement4 + " when " + AttendanceAndLeaveDT.Rows[i][0].ToString() + " then " + SqlNumber(AttendanceAndLeaveDT.Rows[i][11]);
                        }
                    }
                    catch
                    {

                    }
                }

                // SLU is read from column 7.
                QueryStatement4 += " end,SLU = case emp when 0 then null ";
                for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                {
                    try
                    {
                        Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                        if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][7].ToString()))
                        {
                            QueryStatement4 = QueryStatement4 + " when " + AttendanceAndLeaveDT.Rows[i][0].ToString() + " then " + SqlNumber(AttendanceAndLeaveDT.Rows[i][7]);
                        }
                    }
                    catch
                    {

                    }
                }

                // Limits the update to the new session's forms. Other sessions and the zero seed
                // row are untouched unless num is still 0.
                QueryStatement4 = QueryStatement4 + " end where sessionid =" + num;
                cmd.CommandText = QueryStatement4;
                cmd.ExecuteNonQuery();
                //query
                try
                {
                    // Returns each form of the session with its appraisee in columns 11 and 12, up
                    // to five appraiser names in columns 1 to 5, and their employee numbers in
                    // columns 6 to 10, so name column i pairs with column i + 5.
                    string QueryStatement6 = "SELECT e.formid,\r\n       b1.name,\r\n       b2.name,\r\n       b3.name,\r\n       b4.name,\r\n       b5.name,\r\n       a.appraiser1,\r\n       a.appraiser2,\r\n       a.appraiser3,\r\n       a.appraiser4,\r\n       a.appraiser5,\r\n       ea.emp,\r\n       ea.name\r\n  FROM forms e\r\nleft join\r\nemployees ea on ea.emp = e.emp\r\n       LEFT JOIN\r\n       appraisersassignment a ON a.appraisee = e.emp\r\n       LEFT JOIN\r\n       employees b1 ON a.appraiser1 = b1.emp\r\n       LEFT JOIN\r\n       employees b2 ON a.appraiser2 = b2.emp\r\n       LEFT JOIN\r\n       employees b3 ON a.appraiser3 = b3.emp\r\n       LEFT JOIN\r\n       employees b4 ON a.appraiser4 = b4.emp\r\n       LEFT JOIN\r\n       employees b5 ON a.appraiser5 = b5.emp where sessionid = '" + num + "'";
                    cmd.CommandText = QueryStatement6;
                    {
                    SQLiteDataReader rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {
                            // i doubles as the appraiser level, from 1 to 5.
                            for (int i = 1; i < 6; i++)
                            {
                                if (!string.IsNullOrWhiteSpace(rdr[i].ToString()))
                                {
                                    // For example, form 55 whose appraiser2 is X with emp 2001
                                    // gives ,('55','X','Not Done',2,2001).
                                    QueryStatement5 += ",('" + rdr[0].ToString() + "','" + SqlText(rdr[i]) + "','Not Done'," + i.ToString() + "," + rdr[i + 5].ToString() + ")";
                                }
                                else
                                {
                                    if (string.IsNullOrWhiteSpace(rdr[i].ToString()) && i == 1)
                                    {
                                        // When slot 1 yields no name, the appraisee becomes their
                                        // own level 1 appraiser; blank slots 2 to 5 add nothing.
                                        QueryStatement5 += ",('" + rdr[0].ToString() + "','" + SqlText(rdr[12]) + "','Not Done',1," + rdr[11].ToString() + ")";
                                    }
                                }
                            }
                        }
                        rdr.Close();
                    }
                    // If no tuple was appended, this inserts only the seed row.
                    cmd.CommandText = QueryStatement5;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // Failures in the appraiser step are only shown. The session, the forms and
                    // the attendance values already written stay.
                    System.Windows.MessageBox.Show(ex.ToString());
                }
            }
            finally
            {
                // Runs after any successful open, and closing also drops the attached employee
                // database.
                conn.Close();
            }
        }
    }
}
