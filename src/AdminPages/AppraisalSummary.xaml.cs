/*
 * Lists the appraisal forms of one session and lets the user search, view, edit, delete, create,
 * export, print and bulk-import final grades for them. The constructor shows the number of
 * feedback rows with status 0 on the inbox button, then loadappraisal fills CB with sessions.
 * ComboboxChanged passes the selected session's Tag to PopulateGrid, which queries the forms,
 * builds one horizontal row of buttons and a StackPane per form, and caches the rows in
 * stacksPanels. EnterBtnClick filters that cache without querying again. The row buttons read
 * their form's details back from the StackPane's Tag string, and most actions also read the
 * session id from CB's selected item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PerformanceAppraisal.AdminPages
{
    /// <summary>
    /// Interaction logic for AppraisalSummary.xaml
    /// </summary>
    public partial class AppraisalSummary : Page
    {
        /// <summary>
        /// Built when the field initializes, so the page cannot be constructed unless the path file
        /// one folder up can be read. Quotes in the path are doubled so it stays a valid SQL string
        /// literal. Attachments last only for one connection, so each method that joins employee
        /// data runs this on its own freshly opened connection before querying employees.employees.
        /// </summary>
        string SQLAttach = "Attach Database '" + File.ReadAllText("..\\EMPLOYEE_DB_Location.txt").Replace("'", "''") + "' as employees";
        /// <summary>
        /// Serves as a template: methods open their own copy with new SQLiteConnection(this.conn)
        /// inside using blocks and dispose it when done.
        /// </summary>
        SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        /// <summary>
        /// Checked in ExportToExcel_Click and PopulateGrid: 3 cannot export and can open only "Bar"
        /// category forms, 4 can open every form.
        /// </summary>
        private int accesslevel = 0;
        DataTable summaryDT = new DataTable();
        /// <summary>
        /// Holds every row from the last PopulateGrid in query order, so each search filters the
        /// full session list rather than the previous search result.
        /// </summary>
        List<StackPanel> stacksPanels = new List<StackPanel>();
        DataTable salaryDT = new DataTable();
        public AppraisalSummary(int accesslevel)
        {
            this.accesslevel = accesslevel;
            InitializeComponent();
            // Uses its own connection without the attach, because feedback is read from
            // AppraisalDB itself. A count of 3 appends "(3)" to the button content; a count of 0
            // leaves it unchanged.
            string SQLstatement = "Select count(*) from feedback where status = 0 ";
            using (SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB"))
            using (SQLiteCommand command = new SQLiteCommand(SQLstatement, conn))
            {
                conn.Open();
                int count = Convert.ToInt32(command.ExecuteScalar());
                if (count > 0)
                {
                    InboxBtn.Content += "(" + count.ToString() + ")";
                }
            }
            // Must come after InitializeComponent, because loadappraisal fills CB, which is
            // created by the XAML.
            loadappraisal();
        }

        /// <summary>
        /// Fills CB with sessions whose id is above 1, newest first: column 1 is the displayed text
        /// and column 0, the session id as a string, goes in Tag. Clearing first keeps repeat calls
        /// from CreateClick from duplicating items. Selecting index 0 makes the newest session
        /// current.
        /// </summary>
        private void loadappraisal()
        {
            using (SQLiteConnection conn = new SQLiteConnection(this.conn))
            using (SQLiteCommand command = new SQLiteCommand(SQLAttach, conn))
            {
                CB.Items.Clear();
                conn.Open();
                // Runs the attach statement the command was built with, then the same command is
                // reused for the session query.
                command.ExecuteNonQuery();
                command.CommandText = "select * from session where sessionid > 1 order by sessionid desc ";

                using (SQLiteDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        ComboBoxItem cbi = new ComboBoxItem();
                        cbi.Content = dr[1].ToString();
                        cbi.Tag = dr[0].ToString();
                        CB.Items.Add(cbi);
                    }
                    CB.SelectedIndex = 0;
                }
                
            }
        }
        #region change performance
        private void ComboboxChanged(object sender, EventArgs e)
        {
            // Skips when nothing is selected, such as when the item list is empty.
            if (CB.SelectedIndex >= 0)
            {
                PopulateGrid((CB.SelectedItem as ComboBoxItem).Tag.ToString());
            }
        } 
        #endregion

        /// <summary>
        /// Matches the trimmed search text case-insensitively as a substring of any appraiser name
        /// or of the appraisee's name, department, EMP or group name. For example, "fin" keeps a
        /// row whose department is "Finance". Empty text matches every row, because every string
        /// contains "". Matching rows are then laid out again in a fresh grid.
        /// </summary>
        private void EnterBtnClick(object sender, EventArgs e)
        {
            List<StackPanel> selectedStacks = new List<StackPanel>();
            #region simple search
            foreach (StackPanel stack in stacksPanels)
            {
                // Each row built by PopulateGrid holds exactly one StackPane next to its three
                // buttons.
                PerformanceAppraisal.UserControls.StackPane stackpane = stack.Children.OfType<PerformanceAppraisal.UserControls.StackPane>().FirstOrDefault();
                string A1 = "";
                string A2 = "";
                string A3 = "";
                string A4 = "";
                string A5 = "";
                // A row can have fewer than five appraisers. A failed read of a missing index
                // leaves that name as "", which matches only an empty search.
                try
                {
                    A1 = stackpane.appraisers[0].Name.ToLower();
                }
                catch { }
                try
                {
                    A2 = stackpane.appraisers[1].Name.ToLower();
                }
                catch { }
                try
                {
                    A3 = stackpane.appraisers[2].Name.ToLower();
                }
                catch { }
                try
                {
                    A4 = stackpane.appraisers[3].Name.ToLower();
                }
                catch { }
                try
                {
                    A5 = stackpane.appraisers[4].Name.ToLower();
                }
                catch { }
                if (A1.Contains(SearchTxtbox.Text.Trim().ToLower()) || A2.Contains(SearchTxtbox.Text.Trim().ToLower()) || A3.Contains(SearchTxtbox.Text.Trim().ToLower()) || A4.Contains(SearchTxtbox.Text.Trim().ToLower()) || A5.Contains(SearchTxtbox.Text.Trim().ToLower()) || stackpane.appraisee.Name.ToLower().Contains(SearchTxtbox.Text.Trim().ToLower()) || stackpane.appraisee.Dept.ToLower().Contains(SearchTxtbox.Text.Trim().ToLower()) || stackpane.appraisee.EMP.ToLower().Contains(SearchTxtbox.Text.Trim().ToLower()) || stackpane.appraisee.GroupName.ToLower().Contains(SearchTxtbox.Text.Trim().ToLower()))
                {
                    selectedStacks.Add(stack);
                }
            } 
            #endregion

            // Matches are placed in consecutive rows 0..n-1 at 35 pixels each. Even rows get an
            // AliceBlue background and odd rows White, set on the outer panel.
            SummaryGrid.Children.Clear();
            SummaryGrid.RowDefinitions.Clear();
            int i = 0;
                foreach (StackPanel sp in selectedStacks)
                {
                    RowDefinition rd = new RowDefinition();
                    rd.Height = new GridLength(35);
                    SummaryGrid.RowDefinitions.Add(rd);
                    Grid.SetRow(sp, i);
                    Grid.SetColumn(sp, 0);
                    SummaryGrid.Children.Add(sp);
                    if(i % 2 == 0)
                    {
                        sp.Background = new SolidColorBrush(System.Windows.Media.Colors.AliceBlue);
                    }
                    else
                    {
                        sp.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                    }
                i++;
                }
        }

        #region Methods
        #region Import
        /// <summary>
        /// Builds an OLE DB connection string for an Excel file. An extension of ".xls", in any
        /// case, uses the Jet 4.0 provider with Excel 8.0, and any other extension uses ACE 12.0
        /// with Excel 12.0. IMEX=1 makes mixed-type columns read as text. HDR carries Header; "No"
        /// means the first row is data and the columns are named F1, F2 and so on.
        /// </summary>
        public string ConnectionString(string FileName, string Header)
        {
            OleDbConnectionStringBuilder cs = new OleDbConnectionStringBuilder();

            if (Path.GetExtension(FileName).ToUpper() == ".XLS")
            {
                cs.Provider = "Microsoft.Jet.OLEDB.4.0";
                cs.Add("Extended Properties", string.Format("Excel 8.0;IMEX=1;HDR={0};", Header));
            }
            else
            {
                cs.Provider = "Microsoft.ACE.OLEDB.12.0";
                cs.Add("Extended Properties", string.Format("Excel 12.0;IMEX=1;HDR={0};", Header));
            }

            cs.DataSource = FileName;

            return cs.ConnectionString;
        }
        #endregion Import
        #endregion Methods

        #region Inputs
        #region Topbar
        private void CreateClick(object sender, EventArgs e)
        {
            // Opens the dialog centred on the primary screen and waits for it to close. It then
            // reloads the sessions so a new one appears, and redraws the grid for the selection,
            // which loadappraisal resets to the newest session.
            Window create = new CreateAppraisal();
            var height = SystemParameters.FullPrimaryScreenHeight;
            var width = SystemParameters.FullPrimaryScreenWidth;
            create.Top = (height - create.Height) / 2;
            create.Left = (width - create.Width) / 2;
            create.ShowDialog();
            loadappraisal();
            PopulateGrid(((ComboBoxItem)CB.SelectedItem).Tag.ToString());
        }
        private void ExportToExcel_Click(object sender, EventArgs e)
        {
            // Access level 3 is refused before any export window opens.
            if (accesslevel == 3)
            {
                MessageBox.Show("You do not have permission to export");
                return;
            }
            // The selected session id is passed as a string to the export window.
            Window create = new ExportGrade(((ComboBoxItem)CB.SelectedItem).Tag.ToString());
            var height = SystemParameters.FullPrimaryScreenHeight;
            var width = SystemParameters.FullPrimaryScreenWidth;
            create.Top = (height - create.Height) / 2;
            create.Left = (width - create.Width) / 2;
            create.ShowDialog();
        }
        #endregion Topbar
        #region Bottombar
        private void CreatePerformancebtn_Click(object sender, EventArgs e)
        {
            // The session id is converted to int for the dialog. The grid is rebuilt after the
            // modal dialog closes, so new forms show up.
            Window create = new CreatePerformance(Convert.ToInt32(((ComboBoxItem)CB.SelectedItem).Tag));
            create.ShowDialog();
            PopulateGrid(((ComboBoxItem)CB.SelectedItem).Tag.ToString());
        }
        /// <summary>
        /// Reads employee numbers from column A and grades from column B of Sheet1 into dt, then
        /// writes them all with one UPDATE limited to the selected session. If the file dialog is
        /// cancelled, dt stays empty, n stays 0 and nothing is written. Rows with a blank grade are
        /// skipped and listed in a message.
        /// </summary>
        private void ImportGradesbtn_Click(object sender, EventArgs e)
        {
            if (CB.SelectedItem != null)
            {
                string cmd = "";
                DataTable dt = new DataTable();

                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string path = ofd.FileName;
                    //Note: Sheet name is case-sensitive. If you have error, check if the sheet name is the same.
                    string queryString = "SELECT F1 as EMP,F2 as Grade FROM [Sheet1$]";
                    OleDbConnection conn = new OleDbConnection();
                    conn.ConnectionString = ConnectionString(path, "No");
                    using (conn)
                    {
                        OleDbCommand cmdd = new OleDbCommand();
                        cmdd.CommandText = queryString;
                        cmdd.Connection = conn;
                        using (cmdd)
                        {
                            // Open the connection
                            conn.Open();

                            OleDbDataReader rd = cmdd.ExecuteReader();
                            OleDbDataAdapter da = new OleDbDataAdapter(cmdd.CommandText, conn.ConnectionString);
                            // The columns are typed as string before Fill, so the adapter puts EMP
                            // and Grade values into them as text. The adapter opens its own
                            // connection from the connection string.
                            dt.Columns.Add("EMP",typeof(string));
                            dt.Columns.Add("Grade", typeof(string));
                            dt.AcceptChanges();
                            da.Fill(dt);
                        }
                        dt.AcceptChanges();
                    }
                }
                // The attach text given to this command is replaced before it runs; the update
                // touches only forms in AppraisalDB.
                using (SQLiteConnection conn = new SQLiteConnection(this.conn))
                using (SQLiteCommand command = new SQLiteCommand(SQLAttach, conn))
                {
                    conn.Open();
                    cmd = "update forms set FinalGrade = case emp ";
                    string error = "";
                    int n = 0;
                    // For rows (101, A), (102, blank), (103, B) this builds "case emp when @emp0
                    // then @grade0 when @emp1 then @grade1 else FinalGrade end where sessionid =
                    // @sessionid" and reports "102 has Missing Final Grade".
                    foreach (DataRow row in dt.Rows)
                    {
                        if (!string.IsNullOrWhiteSpace(row[1].ToString()))
                        {
                            // n rises only for kept rows, so parameter names stay contiguous and
                            // each WHEN has its matching pair.
                            cmd += " when @emp" + n + " then @grade" + n;
                            command.Parameters.AddWithValue("@emp" + n, row[0].ToString());
                            // FinalGrade receives the value returned by Encryption.Encrypt, not
                            // the raw grade.
                            command.Parameters.AddWithValue("@grade" + n, Encryption.Encrypt(row[1].ToString(), "ENCRYPTION_KEY_PLACEHOLDER"));
                            n++;
                        }
                        else
                        {
                            error += row[0].ToString() + " has Missing Final Grade\n";
                        }
                    }
                    // ELSE FinalGrade leaves the grades of employees missing from the sheet
                    // unchanged, and the WHERE clause keeps other sessions untouched.
                    cmd += " else FinalGrade end where sessionid = @sessionid";
                    command.Parameters.AddWithValue("@sessionid", Convert.ToInt32(((ComboBoxItem)CB.SelectedItem).Tag));
                    if (error.Length > 1)
                    {
                        MessageBox.Show(error);
                    }
                    // SQLite requires at least one WHEN in a CASE, so with no usable rows the
                    // statement is not run.
                    if (n == 0)
                    {
                        return;
                    }
                    // A failure is shown as the full exception text and is not rethrown, so the
                    // page stays open.
                    try
                    {
                        command.CommandText = cmd;
                        command.ExecuteNonQuery();
                        MessageBox.Show("Imported final grades into " + ((ComboBoxItem)CB.SelectedItem).Content.ToString());
                    }
                    catch (Exception ee)
                    {
                        MessageBox.Show(ee.ToString());
                    }
                }
            }
        }
        #endregion Bottombar
        #endregion Inputs

        #region Populate Grid
        /// <summary>
        /// Rebuilds the grid and the stacksPanels cache for one session. The query starts from
        /// appraiser rows, joins each one's form and the employee from the attached database, then
        /// self-joins appraiser once per level 1 to 5 to put all names in one row. GROUP BY emp and
        /// purpose collapses the duplicates the base join produces into one row per employee and
        /// form purpose. Rows are ordered by department, then by EMP as a number.
        /// </summary>
        private void PopulateGrid(string sessionid)
        {
            SummaryGrid.Children.Clear();
            stacksPanels.Clear();
            SummaryGrid.RowDefinitions.Clear();
            using (SQLiteConnection conn = new SQLiteConnection(this.conn))
            using (SQLiteCommand command = new SQLiteCommand(SQLAttach, conn))
            {
                conn.Open();
                command.ExecuteNonQuery();
                command.CommandText = "SELECT e.Department,e.emp, e.Name AS Appraisee, a1.Name AS[Appraiser 1], a2.name AS[Appraiser 2], a3.name AS[Appraiser 3],a4.name AS[Appraiser 4], a5.name AS[Appraiser 5],\r\n       a1.status,\r\n       a2.status,\r\n       a3.status,\r\n       a4.status,\r\n       a5.status,forms.type,forms.formid,forms.sessionid,forms.groupname,e.designation,e.joindate,e.lastpromoted,forms.abs,forms.med,forms.late,e.category as cat\r\n  FROM appraiser\r\n       LEFT JOIN\r\n       forms ON forms.FormID = appraiser.FormID\r\n       LEFT JOIN\r\n       employees.employees e ON forms.EMP = e.EMP\r\n       LEFT JOIN\r\n       appraiser a1 ON a1.formid = forms.FormID AND\r\n                       a1.level = 1\r\n       LEFT JOIN\r\n       appraiser a2 ON a2.formid = forms.FormID AND\r\n                       a2.level = 2\r\n       LEFT JOIN\r\n       appraiser a3 ON a3.formid = forms.FormID AND\r\n                       a3.level = 3\r\n       LEFT JOIN\r\n       appraiser a4 ON a4.formid = forms.FormID AND\r\n                       a4.level = 4\r\n       LEFT JOIN\r\n       appraiser a5 ON a5.formid = forms.FormID AND\r\n                       a5.level = 5\r\n       WHERE sessionid = @sessionid and e.emp not null GROUP BY e.emp,forms.purpose ORDER BY department, cast(e.emp as integer) ";
                command.Parameters.AddWithValue("@sessionid", Convert.ToInt32(sessionid));
                int i = 0;
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        List<Appraiser> appraisers = new List<Appraiser>();
                        // Arguments come from name (2), department (0), emp (1), groupname (16),
                        // formid (14) and cat, by position in the SELECT list.
                        Appraisee appraisee = new Appraisee(reader[2].ToString(), reader[0].ToString(), reader[1].ToString(),
                            reader[16].ToString(),reader[14].ToString(), reader["cat"].ToString());
                        RowDefinition rd = new RowDefinition();
                        rd.Height = new GridLength(35);
                        SummaryGrid.RowDefinitions.Add(rd);

                        #region Appraisers got hardcoded
                        // Columns 3 to 7 hold the appraiser names for levels 1 to 5, and their
                        // statuses sit five columns later, at 8 to 12. Empty levels are skipped,
                        // so if only levels 1 and 3 exist the list has two entries, and
                        // appraisers[1] in EnterBtnClick is the level 3 appraiser.
                        for (int count = 3; count < 8; count++)
                        {
                            if (!string.IsNullOrEmpty(reader[count].ToString()))
                            {
                                Appraiser a = new Appraiser(reader[count].ToString(), reader[count + 5].ToString().ToLower(), count - 2);
                                appraisers.Add(a);
                            }
                        } 
                        #endregion
                        StackPanel sp = new StackPanel();
                        sp.Orientation = Orientation.Horizontal;
                        PerformanceAppraisal.UserControls.StackPane stackPane = new PerformanceAppraisal.UserControls.StackPane(appraisers, appraisee, 6, Convert.ToInt32(sessionid));
                        // Packs ten backslash-separated fields: 0 name, 1 department, 2
                        // designation, 3 join date, 4 last promoted, 5 abs, 6 med, 7 late, 8 type,
                        // 9 formid. Viewclick, EditClick and DeleteClick read them by these
                        // indices, so the order must not change. A backslash inside any value
                        // would shift every later field.
                        stackPane.Tag = reader["appraisee"].ToString() + "\\" + reader["department"].ToString() + "\\" + reader["designation"].ToString() + "\\" + reader["joindate"].ToString() + "\\" + reader["lastpromoted"].ToString() + "\\" + reader["abs"].ToString() + "\\" + reader["med"].ToString() + "\\" + reader["late"].ToString() + "\\" + reader["type"].ToString() + "\\" + reader["formid"].ToString();
                        #region Buttons
                        Button editbtn = new Button();
                        Image eimg = new Image();
                        eimg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Pictures/Edit.png", UriKind.Relative));
                        editbtn.Content = eimg;
                        editbtn.Width = 35;
                        editbtn.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                        editbtn.Margin = new Thickness(2, 2, 2, 2);
                        editbtn.BorderThickness = new Thickness(0);
                        editbtn.Click += EditClick;
                        Button detailsbtn = new Button();
                        Image dimg = new Image();
                        dimg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Pictures/View.png", UriKind.Relative));
                        detailsbtn.Content = dimg;
                        detailsbtn.Width = 35;
                        detailsbtn.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                        detailsbtn.Margin = new Thickness(2, 2, 2, 2);
                        detailsbtn.BorderThickness = new Thickness(0);
                        // Without permission the view button gets the blocked image and no Click
                        // handler, so clicking it does nothing.
                        if ((reader["cat"].ToString() == "Bar" && accesslevel == 3) || (accesslevel == 4))
                        {
                            detailsbtn.Click += Viewclick;
                        }
                        else
                        {
                            dimg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Pictures/BlockView.png", UriKind.Relative));
                        }
                        Button deletebtn = new Button();
                        Image delimg = new Image();
                        delimg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Pictures/Delete.png", UriKind.Relative));
                        deletebtn.Content = delimg;
                        deletebtn.Width = 35;
                        deletebtn.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                        deletebtn.Margin = new Thickness(2, 2, 2, 2);
                        deletebtn.BorderThickness = new Thickness(0);
                        deletebtn.Click += DeleteClick;
                        #endregion
                        // The handlers reach this panel through each button's Parent and find the
                        // StackPane with OfType, so every button must stay a direct child of sp.
                        sp.Children.Add(editbtn);
                        sp.Children.Add(detailsbtn);
                        sp.Children.Add(deletebtn);
                        sp.Children.Add(stackPane);
                        Grid.SetRow(sp, i);
                        Grid.SetColumn(sp, 0);

                        stacksPanels.Add(sp);
                        SummaryGrid.Children.Add(sp);
                        // Only even rows get a colour, and it is set on the inner StackPane; odd
                        // rows keep the default.
                        if (i % 2 == 0)
                        {
                            stackPane.Background = new SolidColorBrush(System.Windows.Media.Colors.AliceBlue);
                        }
                        i++;
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the details from the row's Tag and opens the form non-modally, owned by the
        /// hosting window. The fields are passed in Tag order except late (7) before med (6). The
        /// form id and type come from the Tag, and the session id from CB.
        /// </summary>
        private void Viewclick(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            StackPanel stack = (btn.Parent as StackPanel);
            PerformanceAppraisal.UserControls.StackPane stackpane = stack.Children.OfType<PerformanceAppraisal.UserControls.StackPane>().FirstOrDefault();
            string[] details = stackpane.Tag.ToString().Split('\\');
            appraisee edit = new appraisee(details[0], details[1], details[2], details[3], details[4], details[5], details[7], details[6]);
            Window view = new ViewAppraisalForm(Convert.ToInt32(details[9]), Convert.ToInt32(((ComboBoxItem)CB.SelectedItem).Tag), Convert.ToInt32(details[8]), 6, edit);
            view.Owner = this.Parent as Window;
            view.Show();
        }
        #region Methods
        private void InboxClick(object sender, EventArgs e)
        {
            // After the modal inbox closes, the button text is reset, which drops the unread count
            // the constructor appended.
            Window inbox = new Inbox();
            inbox.ShowDialog();
            InboxBtn.Content = "Inbox";
        }
        //Edit details of appraisal
        private void EditClick(object sender, EventArgs e)
        {
            // Passes med (6), abs (5), late (7) and formid (9) from the row's Tag to the edit
            // dialog, then rebuilds the grid after it closes so the changes show.
            Button btn = (Button)sender;
            StackPanel stack = (btn.Parent as StackPanel);
            PerformanceAppraisal.UserControls.StackPane stackpane = stack.Children.OfType<PerformanceAppraisal.UserControls.StackPane>().FirstOrDefault();
            string[] details = stackpane.Tag.ToString().Split('\\');
            EditForms editWindow = new EditForms(details[6], details[5], details[7], details[9], null);
            editWindow.ShowDialog();
            PopulateGrid((CB.SelectedItem as ComboBoxItem).Tag.ToString());
        }
        //Delete a form
        private void DeleteClick(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
             StackPanel stack = (btn.Parent as StackPanel);
            PerformanceAppraisal.UserControls.StackPane stackpane = stack.Children.OfType<PerformanceAppraisal.UserControls.StackPane>().FirstOrDefault();
            string[] details = stackpane.Tag.ToString().Split('\\');
            // Cancel is the default result, so pressing Enter or closing the box deletes nothing.
            MessageBoxResult result = MessageBox.Show("Are you sure you want to delete " + details[0].ToString() + "'s form?", "Caution", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.OK)
            {
                using (SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB"))
                using (SQLiteCommand command = new SQLiteCommand("PRAGMA foreign_keys=ON", conn))
                {
                    conn.Open();
                    command.ExecuteNonQuery();
                    command.CommandText = "Delete from forms where formid = @formid";
                    // The form id is bound as the string taken from the Tag.
                    command.Parameters.AddWithValue("@formid", details[9].ToString());
                    command.ExecuteNonQuery();
                }
                PopulateGrid((CB.SelectedItem as ComboBoxItem).Tag.ToString());
            }
        }
        #endregion
        public void ContentClick(object sender, EventArgs e)
        {
            // The selected session's text is passed twice, along with its numeric id and the
            // ComboBoxItem itself. The dialog is modal and owned by the hosting window.
            EditAppraisal edit = new EditAppraisal((CB.SelectedItem as ComboBoxItem).Content.ToString(), (CB.SelectedItem as ComboBoxItem).Content.ToString(), Convert.ToInt32((CB.SelectedItem as ComboBoxItem).Tag), (CB.SelectedItem as ComboBoxItem));
            edit.Owner = this.Parent as Window;
            edit.ShowDialog();
        }
        public void PrintClick(object sender, EventArgs e)
        {
            // Passes the live SummaryGrid, so whatever rows the last search left in it are what
            // get printed, together with the session name and access level.
            PrintPage printwindow = new PrintPage(new Grid(), new Grid(), SummaryGrid, (CB.SelectedItem as ComboBoxItem).Content.ToString(), accesslevel);
            printwindow.ShowDialog();
        }
        #endregion

        private void stackHover(object sender, RoutedEventArgs e)
        {
        }
        private void stackleave(object sender, RoutedEventArgs e)
        {
        }
    }
}
