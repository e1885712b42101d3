using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data.SQLite;
using System.Windows.Forms;

namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for CreateAppraisal.xaml
    /// </summary>
    public partial class CreateAppraisal : Window
    {
        #region declarations
        /// <summary>
        /// Filled by the import. If nothing was imported, every CASE below gets only its "when 0"
        /// branch.
        /// </summary>
        DataTable AttendanceAndLeaveDT = new DataTable();
        /// <summary>
        /// Read when the window is built, so a missing file makes construction throw. The file's
        /// text is the path attached under the name employees, which later queries join on.
        /// </summary>
        string SQLAttach = "Attach Database '" + File.ReadAllText(@"..\EMPLOYEE_DB_Location.txt") + "' as employees";
        /// <summary>
        /// One connection per window; it is opened and closed inside StartNewAppraisalBtnClick.
        /// </summary>
        private SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        #endregion

        #region main
        public CreateAppraisal()
        {
            InitializeComponent();
        }
        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    string pathToExcelFile = openFileDialog.FileName;
                    // The worksheet must be named upload; the brackets and $ are how the Excel OLE
                    // DB provider addresses a sheet.
                    string sheetName = "SELECT * FROM [upload$]";
                    // HDR=No loads the first sheet row as data, so columns are read by position. A
                    // header row then fails numeric conversion in the loops below and is skipped.
                    var connectionString = ConnectionString(pathToExcelFile, "No");
                    using (var conn = new OleDbConnection())
                    {
                        conn.ConnectionString = connectionString;
                        using (var cmd = new OleDbCommand())
                        {
                            cmd.CommandText = sheetName;
                            cmd.Connection = conn;
                            using (var cmd2 = cmd)
                            {

                                conn.Open();
                                OleDbDataReader dr = cmd2.ExecuteReader();
                                // Reset drops the earlier columns as well as the rows, so a second
                                // import replaces the table instead of merging into it.
                                AttendanceAndLeaveDT.Reset();
                                AttendanceAndLeaveDT.Load(dr);
                            }
                        }
                    }
                    AttendanceAndLeaveDT.AcceptChanges();


                }
                catch (Exception)
                {
                    System.Windows.MessageBox.Show("The file could not be loaded, please make sure the file is an excel file and the worksheet is named 'upload' without the apostrophes");
                    return;
                }
                // The path is shown only after a successful load; on failure the previous text
                // stays.
                ImportTxt.Text = openFileDialog.FileName;
            }

        }
        #endregion
        /// <summary>
        /// .xls goes to Jet 4.0 with Excel 8.0; any other extension goes to ACE 12.0 with Excel
        /// 12.0. IMEX=1 reads mixed-type columns as text.
        /// </summary>
        public string ConnectionString(string FileName, string Header)
        {

            var connectionStringBuilder = new OleDbConnectionStringBuilder();
            if (Path.GetExtension(FileName).ToUpper() == ".XLS")
            {
                connectionStringBuilder.Provider = "Microsoft.Jet.OLEDB.4.0";
                connectionStringBuilder.Add("Extended Properties",
                    string.Format("Excel 8.0;IMEX=1;HDR={0};", Header));
            }
            else
            {
                connectionStringBuilder.Provider = "Microsoft.ACE.OLEDB.12.0";
                connectionStringBuilder.Add("Extended Properties",
                    string.Format("Excel 12.0;IMEX=1;HDR={0};", Header));
            }
            connectionStringBuilder.DataSource = FileName;
            return connectionStringBuilder.ToString();
        }
        /// <summary>
        /// NaN and infinity throw, and the caller's catch then skips the row. "R" with the
        /// invariant culture gives a round-trip string with a dot separator: 12.5 becomes "12.5"
        /// and 1234 becomes "1234".
        /// </summary>
        private static string FormatEmp(double emp)
        {
            if (double.IsNaN(emp) || double.IsInfinity(emp))
                throw new FormatException();
            return emp.ToString("R", CultureInfo.InvariantCulture);
        }
        private void StartNewAppraisalBtnClick(object sender, RoutedEventArgs e)
        {
            DialogResult dialogResult = System.Windows.Forms.MessageBox.Show("Start New Appraisal?", "Information", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information);
            if (dialogResult.Equals(System.Windows.Forms.DialogResult.Cancel))
            {
                return;
            }
            else
            {
                // dateend is written as yy-MM-dd. With no date picked, the ?. yields null and the
                // literal becomes ''.
                string insertform = "insert into session (name,purpose,dateend) values ('" + SessionNameTxtBox.Text.Replace("'", "''") + "','" + PurposeComboBox.Text.Replace("'", "''") + "','" + dateTimePicker1.SelectedDate?.ToString("yy-MM-dd") + "')";
                // The highest sessionid is taken as the session just inserted. It is read on the
                // same connection inside the transaction.
                string selectsessionid = "select sessionid from session order by sessionid desc limit 1";
                // Keeps only assignments that have a type and a group, an appraisee other than 0,
                // and no inactive date. Because of the left join, an appraisee missing from
                // employees also has a null inactivedate and is kept.
                string getassignments = "select a.appraisee,a.type,e.inactivedate,a.groupid,g.name from appraisersassignment a left join employees e  on e.emp = a.appraisee left join  groupids g on g.groupid = a.groupid where a.type not null and a.groupid not null and e.inactivedate is null and not a.appraisee = 0";
                // The leading all-zero row lets each real row be appended as ",(...)". That row is
                // inserted too, with sessionid 0.
                string insertformquery = "insert into forms (emp,type,purpose,sessionid,groupid,groupname) values (0,0,0,0,0,0)";
                string updateforms = "Update forms set ";

                // Same leading all-zero row as insertformquery, so each appraiser row can be
                // appended as ",(...)".
                string insertappraisers = "insert into appraiser (formid,name,status,level,appraiseremp) values (0,0,0,0,0)";
                string sessionid = "0";
                // Opened before the try, so if Open throws, the finally block does not run.
                conn.Open();
                try
                {
                    // ATTACH must run before BeginTransaction, because SQLite rejects ATTACH
                    // inside a transaction.
                    var command = new SQLiteCommand(SQLAttach, conn);
                    command.ExecuteNonQuery();
                    //nothing is kept unless the session, its forms and their appraisers all go through
                    SQLiteTransaction transaction = conn.BeginTransaction();

                    command.CommandText = insertform;
                    command.ExecuteNonQuery();


                    command.CommandText = selectsessionid;
                    SQLiteDataReader reader = command.ExecuteReader();
                    if (reader.Read())
                    {
                        // Stays "0" if no row comes back.
                        sessionid = reader[0].ToString();
                    }

                    reader.Close();
                    command.CommandText = getassignments;
                    SQLiteDataReader assignmentsreader = command.ExecuteReader();
                    while (assignmentsreader.Read())
                    {
                        // Rows with an empty appraisee or type are left out of the insert.
                        if (!string.IsNullOrWhiteSpace(assignmentsreader[0].ToString()) && !string.IsNullOrWhiteSpace(assignmentsreader[1].ToString()))
                        {

                            // Appraisee, sessionid and groupid are inserted unquoted. Purpose is
                            // the same combo text for every form.
                            insertformquery = insertformquery + ",(" + assignmentsreader[0].ToString() + ",'" + assignmentsreader[1].ToString().Replace("'", "''") + "','" + PurposeComboBox.Text.Replace("'", "''") + "'," + sessionid + "," + assignmentsreader[3].ToString() + ",'" + assignmentsreader[4].ToString().Replace("'", "''") + "')";
                        }
                    }
                    assignmentsreader.Close();
                    command.CommandText = insertformquery;
                    command.ExecuteNonQuery();
                    #region update queries
                    // One UPDATE for the whole session. Each column gets a CASE on emp with one
                    // WHEN per sheet row. Sheet columns: 0 emp, 2 ABS, 3 HLP, 4 IA, 5 MED, 6 NPL,
                    // 7 SLU, 8 UGL, 9 UGUL, 11 LATE; columns 1 and 10 are not read. Example: rows
                    // (101, 2) and (102, 0.5) give "ABS = case emp when 0 then null when 101 then
                    // 2 when 102 then 0.5 end". Because there is no ELSE, a form whose emp has no
                    // WHEN gets null.
                    updateforms = updateforms + " ABS = case emp when 0 then null ";

                    for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                    {
                        // A row whose emp or value fails conversion is skipped silently and adds
                        // no WHEN.
                        try
                        {
                            var emp = Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                            if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][2].ToString()))
                            {
                                // A blank cell adds no WHEN, so that form's ABS ends up null.
                                updateforms = updateforms + " when " + FormatEmp(emp) + " then " + Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][2], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            }
                        }
                        catch
                        { }
                    }
                    updateforms = updateforms + " end,HLP = case emp when 0 then null ";
                    for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                    {
                        try
                        {
                            var emp = Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                            if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][3].ToString()))
                            {
                                updateforms = updateforms + " when " + FormatEmp(emp) + " then " + Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][3], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            }
                        }
                        catch
                        { }
                    }
                    updateforms = updateforms + " end,IA = case emp when 0 then null ";
                    bool IA = false;
                    for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                    {
                        try
                        {
                            var emp = Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                            if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][4].ToString()))
                            {
                                // Flags any non-blank cell whose text fails invariant number
                                // parsing. The message appears once, after the loop, and does not
                                // stop the update.
                                IA = IA || !double.TryParse(AttendanceAndLeaveDT.Rows[i][4].ToString(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _);
                                updateforms = updateforms + " when " + FormatEmp(emp) + " then " + Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][4], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            }
                        }
                        catch
                        { }
                    }
                    if (IA == true)
                        System.Windows.MessageBox.Show("ERROR with IA column: Invalid value");
                    updateforms = updateforms + " end,MED = case emp when 0 then null ";
                    for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                    {
                        try
                        {
                            var emp = Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                            if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][5].ToString()))
                            {
                                updateforms = updateforms + " when " + FormatEmp(emp) + " then " + Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][5], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            }
                        }
                        catch
                        { }
                    }
                    updateforms = updateforms + " end,NPL = case emp when 0 then null ";
                    for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                    {
                        try
                        {
                            var emp = Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                            if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][6].ToString()))
                            {
                                updateforms = updateforms + " when " + FormatEmp(emp) + " then " + Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][6], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            }
                        }
                        catch
                        { }
                    }
                    updateforms = updateforms + " end,UGL = case emp when 0 then null ";
                    for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                    {
                        try
                        {
                            var emp = Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                            if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][8].ToString()))
                            {
                                updateforms = updateforms + " when " + FormatEmp(emp) + " then " + Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][8], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            }
                        }
                        catch
                        { }
                    }
                    updateforms = updateforms + " end,UGUL = case emp when 0 then null ";
                    for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                    {
                        try
                        {
                            var emp = Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                            if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][9].ToString()))
                            {
                                updateforms = updateforms + " when " + FormatEmp(emp) + " then " + Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][9], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            }
                        }
                        catch
                        { }
                    }
                    updateforms = updateforms + " end,LATE = case emp when 0 then null ";
                    for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                    {
                        try
                        {
                            var emp = Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                            if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][11].ToString()))
                            {
                                updateforms = updateforms + " when " + FormatEmp(emp) + " then " + Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][11], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            }
                        }
                        catch
                        { }
                    }

                    // SLU is read from column 7, out of the order the other columns follow.
                    updateforms = updateforms + " end,SLU = case emp when 0 then null ";
                    for (int i = 0; i < AttendanceAndLeaveDT.Rows.Count; i++)
                    {
                        try
                        {
                            var emp = Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][0]);
                            if (!string.IsNullOrWhiteSpace(AttendanceAndLeaveDT.Rows[i][7].ToString()))
                            {
                                updateforms = updateforms + " when " + FormatEmp(emp) + " then " + Convert.ToDouble(AttendanceAndLeaveDT.Rows[i][7], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                            }
                        }
                        catch
                        { }
                    }
                    // Limits the update to forms of the new session; the per-emp CASE applies
                    // within it.
                    updateforms = updateforms + " end where sessionid =" + sessionid;
                    command.CommandText = updateforms;
                    command.ExecuteNonQuery();
                    #endregion
                    #region appraisers
                    try
                    {
                        // One row per form of the new session. It holds up to five appraiser names
                        // (1-5) and their emps (6-10), plus the appraisee's own emp and name (11,
                        // 12).
                        string selectappraisers = "SELECT e.formid,\r\n" +
                                      "       b1.name,\r\n" +
                                      "       b2.name,\r\n" +
                                      "       b3.name,\r\n" +
                                      "       b4.name,\r\n" +
                                      "       b5.name,\r\n" +
                                      "       a.appraiser1,\r\n" +
                                      "       a.appraiser2,\r\n" +
                                      "       a.appraiser3,\r\n" +
                                      "       a.appraiser4,\r\n" +
                                      "       a.appraiser5,\r\n" +
                                      "       ea.emp,\r\n" +
                                      "       ea.name\r\n" +
                                      "  FROM forms e\r\n" +
                                      "left join\r\n" +
                                      "employees ea on ea.emp = e.emp\r\n" +
                                      "       LEFT JOIN\r\n       appraisersassignment a ON a.appraisee = e.emp\r\n" +
                                      "       LEFT JOIN\r\n       employees b1 ON a.appraiser1 = b1.emp\r\n" +
                                      "       LEFT JOIN\r\n" +
                                      "       employees b2 ON a.appraiser2 = b2.emp\r\n" +
                                      "       LEFT JOIN\r\n" +
                                      "       employees b3 ON a.appraiser3 = b3.emp\r\n" +
                                      "       LEFT JOIN\r\n" +
                                      "       employees b4 ON a.appraiser4 = b4.emp\r\n" +
                                      "       LEFT JOIN\r\n" +
                                      "       employees b5 ON a.appraiser5 = b5.emp where sessionid = '" + sessionid + "'";
                        command.CommandText = selectappraisers;
                        SQLiteDataReader appraisersreader = command.ExecuteReader();
                        while (appraisersreader.Read())
                        {
                            // For app 1 to 5, the name is at column app and the emp at app+5; app
                            // is also written as the level.
                            for (int app = 1; app < 6; app++)
                            {
                                // A form whose appraisee is not found in employees has an empty
                                // ea.emp and gets no appraiser rows.
                                if (!string.IsNullOrEmpty(appraisersreader[11].ToString()))
                                {
                                    if (!string.IsNullOrWhiteSpace(appraisersreader[app].ToString()))
                                    {
                                        insertappraisers = insertappraisers + ",('" + appraisersreader[0].ToString() + "','" + appraisersreader[app].ToString().Replace("'", "''") + "','Not Done'," + app.ToString() + ",'" + appraisersreader[app + 5].ToString() + "')";
                                    }
                                    else
                                    {
                                        // An empty first appraiser slot falls back to the
                                        // appraisee at level 1. Empty slots 2 to 5 are skipped.
                                        if (string.IsNullOrWhiteSpace(appraisersreader[app].ToString()) && app == 1)
                                        {
                                            insertappraisers = insertappraisers + ",('" + appraisersreader[0].ToString() + "','" + appraisersreader[12].ToString().Replace("'", "''") + "','Not Done',1,'" + appraisersreader[11].ToString() + "')";
                                        }
                                    }

                                }
                            }
                        }
                        appraisersreader.Close();

                        command.CommandText = insertappraisers;
                        command.ExecuteNonQuery();
                        transaction.Commit();

                    }
                    catch (Exception ex)
                    {
                        // Also undoes the session, the forms and the updates, since they share
                        // this transaction.
                        transaction.Rollback();
                        System.Windows.MessageBox.Show(ex.ToString());
                        return;
                    }
                }
                finally
                {
                    // Also runs on the early return after a rollback.
                    conn.Close();
                }
                // Reached only after the commit, because the catch returns.
                System.Windows.MessageBox.Show("Appraisal Created");
                Close();
                #endregion

            }
        }
    }
}
