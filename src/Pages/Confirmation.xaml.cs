/*
 * Builds a list of the appraisal forms in which the appraiser id from employee.EMPID appears, and
 * lets that appraiser open, submit or view them. load reads the local AppraisalDB with the
 * employee database attached and fills MainGrid with one horizontal StackPanel per form.
 * Unsubmitted forms come first, with edit and submit buttons; forms already marked Submitted
 * follow, with a view button. Each row's Tag holds backslash-joined form fields, which StackClick
 * and ViewClick split to open a form window, while appraiserTextblk carries each form's status
 * cell from load to StackClick. submitClick checks the form is completed, emails the next
 * appraiser through Outlook, marks the form Submitted and calls load to rebuild the list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using PerformanceAppraisal.Pages;
using SQLite = System.Data.SQLite;
using Outlook = Microsoft.Office.Interop.Outlook;
namespace PerformanceAppraisal.Pages
{
    /// <summary>
    /// Interaction logic for Confirmation.xaml
    /// </summary>
    public partial class Confirmation : Page
    {
        /// <summary>
        /// The path of the employee database is read from a text file one directory above the
        /// working directory when the page is constructed, so a missing file makes construction
        /// throw. ATTACH only lasts for the connection it runs on, which is why every method that
        /// needs the "employees" schema runs this statement on its own connection first.
        /// </summary>
        private string SQLAttach = "Attach Database '" + System.IO.File.ReadAllText(@"..\EMPLOYEE_DB_Location.txt") + "' as employees";
        /// <summary>
        /// The methods below declare local connections with the same name and data source, and
        /// inside them those locals hide this field.
        /// </summary>
        SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(@"Data Source = AppraisalDB");
        /// <summary>
        /// Maps a form id to the status-image cell (br1) of the row where employee.name matches one
        /// of the form's appraiser names; StackClick passes the cell for the clicked form to
        /// AppraisalForm.
        /// </summary>
        Dictionary<int, Grid> appraiserTextblk = new Dictionary<int, Grid>();
        /// <summary>
        /// The list is built straight away, so the database is read as soon as the page is created.
        /// </summary>
        public Confirmation()
        {
            InitializeComponent();
            load();
        }

        /// <summary>
        /// Rebuilds the whole list from the database, and submitClick calls it again after a status
        /// change. Two queries share one command: the first lists rows whose own status (Status1)
        /// is anything but Submitted, and the second lists the Submitted rows below them. Both
        /// queries have the same column order, which the numeric reader indexes and the row Tag
        /// depend on. A Status1 that is NULL fails both the "not status1 = 'Submitted'" and the
        /// "status1 = 'Submitted'" test, so such rows appear in neither list.
        /// </summary>
        private void load()
        {
            
            var count = MainGrid.RowDefinitions.Count;
            var countR = MainGrid.Children.Count;
            // Clearing rows, children and the dictionary first lets load run repeatedly without
            // stacking old rows or adding a form id to appraiserTextblk a second time.
            MainGrid.RowDefinitions.Clear();
            MainGrid.Children.Clear();
            appraiserTextblk.Clear();
            using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(@"Data Source = AppraisalDB"))
            {
                // The command starts as the ATTACH statement and is then reused for both SELECTs,
                // so the attach has already run on this connection before "employees.Employees" is
                // queried.
                using (SQLite.SQLiteCommand cmd = new SQLite.SQLiteCommand(SQLAttach, conn))
                {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    // Parameters stay on the command when CommandText changes, so this single @emp
                    // binding serves both SELECT statements.
                    cmd.Parameters.AddWithValue("@emp", Convert.ToString(employee.EMPID));
                    // Column positions are 0 Department, 1 Appraisee, 2 Form, 3 to 7 the names for
                    // levels 1 to 5, 8 to 12 their statuses, 13 stat, 14 Status1, 15 formid, 16
                    // sessionid, 17 type, 18 level, 19 designation, 20 joindate, 21 lastpromoted,
                    // then the named fields. stat is the status of the appraiser one level below
                    // this one, or two levels below when the level just below has no status, and
                    // it is NULL at level 1. NULLs sort first, so rows whose stat is Submitted or
                    // NULL lead the list.
                    cmd.CommandText = @"SELECT e.Department,
       e.Name AS Appraisee,
       t.name AS Form,
       a1.name,
       a2.name,
       a3.name,
       a4.name,
       a5.name,a1.status,a2.status,a3.status,a4.status,a5.status,
       (
           SELECT a.status
             FROM appraiser a
            WHERE level = (CASE WHEN (
                                  SELECT b.status
                                    FROM appraiser b
                                   WHERE b.level = (appraiser.level) - 1 AND 
                                         b.FormID = appraiser.formid
                              )
                              NOT NULL THEN appraiser.level - 1 ELSE appraiser.level - 2 END) AND 
                  a.formid = forms.formid
       )
       AS stat,
       (
           SELECT a.status
             FROM appraiser a
            WHERE a.level = appraiser.level AND 
                  a.formid = forms.formid
       )
       AS Status1,
       appraiser.formid,
       forms.sessionid,
        forms.type,appraiser.level,e.designation,e.joindate,e.lastpromoted,forms.ABS,forms.npl,UGUL,forms.late,e.Emp,forms.MED,forms.duedate,forms.purpose
  FROM appraiser
       LEFT JOIN
       Forms ON Forms.FormID = appraiser.formid
       LEFT JOIN
       employees.Employees AS e ON e.EMP = forms.emp
       LEFT JOIN
       formtypes t ON t.type = forms.type
       LEFT JOIN
       session s ON s.sessionid = forms.sessionid
       LEFT JOIN
       appraiser a1 ON a1.formid = forms.FormID AND 
                       a1.level = 1
       LEFT JOIN
       appraiser a2 ON a2.formid = forms.FormID AND 
                       a2.level = 2
       LEFT JOIN
       appraiser a3 ON a3.formid = forms.FormID AND 
                       a3.level = 3
       LEFT JOIN
       appraiser a4 ON a4.formid = forms.FormID AND 
                       a4.level = 4
       LEFT JOIN
       appraiser a5 ON a5.formid = forms.FormID AND 
                       a5.level = 5
 WHERE appraiser.appraiseremp = @emp AND 
        not status1 = 'Submitted' and
       s.sessionid = 1
  ORDER BY CASE WHEN NOT stat = 'Submitted' THEN stat END,
          CASE WHEN appraiser.status = 'Ready' THEN appraiser.status END,
          e.emp;";
                    // This reader is disposed before CommandText changes, and the second query
                    // needs that, because the command cannot run again while its reader is still
                    // open.
                    using (SQLite.SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // Counts the rows added so far; each stack is placed in the grid row with
                        // this index, and the count also drives the alternating shading.
                        var rows = 0;
                        while (reader.Read())
                        {
                            StackPanel stack = new StackPanel();
                            stack.Orientation = Orientation.Horizontal;
                            RowDefinition rowDef1 = new RowDefinition();
                            rowDef1.Height = new GridLength(35);
                            MainGrid.RowDefinitions.Add(rowDef1);
                            // The submit button carries the form id in its Tag, and submitClick
                            // reads it from there; the edit button gets no Tag, and StackClick
                            // reads its parent stack's Tag instead.
                            Button submitButton = new Button();
                            Image img = new Image();
                            img.Source = new BitmapImage(new Uri(@"/Pictures/Submit.png", UriKind.Relative));
                            submitButton.Content = img;
                            submitButton.Width = 35;
                            submitButton.Background = new SolidColorBrush(Colors.Transparent);
                            submitButton.Margin = new Thickness(2, 2, 2, 2);
                            submitButton.BorderThickness = new Thickness(0);
                            submitButton.Click += submitClick;
                            submitButton.MouseEnter += stackHover;
                            submitButton.MouseLeave += stackleave;
                            submitButton.Tag = reader["formid"].ToString();
                            Button stackButton = new Button();
                            Image img1 = new Image();
                            img1.Source = new BitmapImage(new Uri(@"/Pictures/Edit.png", UriKind.Relative));
                            stackButton.Content = img1;
                            stackButton.Width = 35;
                            stackButton.Background = new SolidColorBrush(Colors.Transparent);
                            stackButton.Margin = new Thickness(2, 2, 2, 2);
                            stackButton.BorderThickness = new Thickness(0);
                            stackButton.Click += StackClick;
                            stackButton.MouseEnter += stackHover;
                            stackButton.MouseLeave += stackleave;
                            TextBlock tb = new TextBlock();
                            tb.Text = reader["Appraisee"].ToString();
                            tb.FontSize = 12;
                            tb.FontWeight = FontWeights.SemiBold;
                            tb.VerticalAlignment = VerticalAlignment.Center;
                            tb.HorizontalAlignment = HorizontalAlignment.Center;
                            tb.TextAlignment = TextAlignment.Center;
                            tb.Width = 200;
                            tb.TextTrimming = TextTrimming.CharacterEllipsis;
                            // DueDate has to be exactly a two-digit year, month and day joined by
                            // hyphens, otherwise ParseExact throws and load stops. The value is
                            // shown again as the day, the short month name and the four-digit
                            // year.
                            DateTime due = DateTime.ParseExact(reader["DueDate"].ToString(), "yy-MM-dd", CultureInfo.InvariantCulture);
                            TextBlock tb3 = new TextBlock();
                            tb3.Text = due.ToString("dd MMM yyyy");
                            tb3.FontSize = 14;
                            tb3.FontWeight = FontWeights.SemiBold;
                            tb3.VerticalAlignment = VerticalAlignment.Center;
                            tb3.HorizontalAlignment = HorizontalAlignment.Center;
                            tb3.TextAlignment = TextAlignment.Center;
                            tb3.Width = 150;
                            tb3.TextTrimming = TextTrimming.CharacterEllipsis;
                            TextBlock tbPurpose = new TextBlock();
                            tbPurpose.Text = reader["purpose"].ToString();
                            tbPurpose.FontSize = 14;
                            tbPurpose.FontWeight = FontWeights.SemiBold;
                            tbPurpose.VerticalAlignment = VerticalAlignment.Center;
                            tbPurpose.HorizontalAlignment = HorizontalAlignment.Center;
                            tbPurpose.TextAlignment = TextAlignment.Center;
                            tbPurpose.Width = 150;
                            tbPurpose.TextTrimming = TextTrimming.CharacterEllipsis;
                            TextBlock tb4 = new TextBlock();
                            tb4.Text = reader["Status1"].ToString();
                            tb4.FontSize = 14;
                            Image img5 = new Image();
                            img5.Margin = new Thickness(2, 2, 2, 2);
                            // Only the three statuses listed get an icon. Any other value leaves
                            // img5 without a source, so the status cell stays blank.
                            switch (reader["Status1"].ToString().ToLower())
                            {
                                case "not done":
                                    img5.Source = new BitmapImage(new Uri(@"/Pictures/Pending.png", UriKind.Relative));
                                    img5.Tag = "not done";
                                    break;
                                case "saved":
                                    img5.Source = new BitmapImage(new Uri(@"/Pictures/InProgress.png", UriKind.Relative));
                                    img5.Tag = "saved";
                                    break;
                                case "completed":
                                    img5.Source = new BitmapImage(new Uri(@"/Pictures/Completed.png", UriKind.Relative));
                                    img5.Tag = "completed";
                                    break;
                            }
                            tb4.Width = 120;
                            tb4.TextTrimming = TextTrimming.CharacterEllipsis;
                            tb4.FontWeight = FontWeights.Bold;
                            tb4.VerticalAlignment = VerticalAlignment.Center;
                            tb4.HorizontalAlignment = HorizontalAlignment.Center;
                            tb4.TextAlignment = TextAlignment.Center;
                            Rectangle rbr = new Rectangle();
                            rbr.VerticalAlignment = VerticalAlignment.Center;
                            rbr.HorizontalAlignment = HorizontalAlignment.Center;
                            rbr.Margin = new Thickness(1, 1, 1, 1);
                            rbr.RadiusX = 10;
                            rbr.RadiusY = 10;
                            // br1 is the status cell that appraiserTextblk stores for this form
                            // when employee.name is one of its appraisers.
                            Grid br1 = new Grid();
                            br1.Width = 150;
                            br1.Children.Add(rbr);
                            br1.Children.Add(img5);
                            // The row reads left to right as edit, submit, appraisee, due date,
                            // purpose and status, followed by one cell per appraiser level.
                            stack.Children.Add(stackButton);
                            stack.Children.Add(submitButton);
                            stack.Children.Add(tb);
                            stack.Children.Add(tb3);
                            stack.Children.Add(tbPurpose);
                            stack.Children.Add(br1);
                            // The loop covers columns 3 to 7, the level 1 to 5 appraiser names,
                            // and skips levels the form does not have. Column i + 5 is the status
                            // of the same level, so for i = 3 the name is a1.name and the status
                            // is column 8, a1.status.
                            for (int i = 3; i < 8; i++)
                            {

                                if (!string.IsNullOrEmpty((string)reader[i].ToString()))
                                {
                                    TextBlock tb1 = new TextBlock();
                                    tb1.Text = reader[i].ToString();
                                    tb1.FontSize = 12;
                                    tb1.FontWeight = FontWeights.UltraBold;
                                    tb1.VerticalAlignment = VerticalAlignment.Center;
                                    tb1.HorizontalAlignment = HorizontalAlignment.Center;
                                    tb1.TextAlignment = TextAlignment.Center;
                                    tb1.TextTrimming = TextTrimming.CharacterEllipsis;
                                    tb1.Width = 150;
                                    tb1.Margin = new Thickness(0, 0, 0, 0);
                                    // The tag records the level number and this row's Status1. For
                                    // i = 4 and Status1 "saved" it reads "2-saved".
                                    tb1.Tag = (i - 2) + "-" + reader[14];
                                    Grid br = new Grid();
                                    // Shades the cell green when that level's status is submitted
                                    // and red for any other value, including an empty one.
                                    CheckStatus(br, reader[i + 5].ToString().ToLower());
                                    br.VerticalAlignment = VerticalAlignment.Center;
                                    br.Height = 40;
                                    br.Children.Add(tb1);
                                    br.Margin = new Thickness(5, 5, 5, 5);
                                    stack.Children.Add(br);
                                    // The match is on the exact display name. When it matches, the
                                    // name turns blue and the form's status cell is registered
                                    // under the form id from column 15.
                                    if (employee.name == reader[i].ToString())
                                    {
                                        tb1.Foreground = new SolidColorBrush(Colors.Blue);
                                        // Dictionary.Add throws when the key is already present,
                                        // so a second name match for the same form id during one
                                        // load would stop the page from building.
                                        appraiserTextblk.Add(Convert.ToInt32(reader[15]), br1);
                                    }
                                }

                            }
                            MainGrid.Children.Add(stack);
                            Grid.SetRow(stack, rows);
                            Grid.SetColumn(stack, 0);
                            // StackClick and ViewClick split this string on backslashes: [0] stat,
                            // [1] formid, [2] sessionid, [3] type, [4] level, [5] appraisee, [6]
                            // department, [7] designation, [8] joindate, [9] lastpromoted, [10]
                            // ABS, [11] npl, [12] UGUL, [13] late, [14] Emp, [15] MED. A backslash
                            // inside any value would shift every later index.
                            stack.Tag = reader[13].ToString() + "\\" + reader[15].ToString() + "\\" + reader[16].ToString() + "\\" + reader[17].ToString() + "\\" + reader[18].ToString() + "\\" + reader[1].ToString() + "\\" + reader[0].ToString() + "\\" + reader[19].ToString() + "\\" + reader[20].ToString() + "\\" + reader[21].ToString() + "\\" + reader["ABS"].ToString() + "\\" + reader["npl"].ToString() + "\\" + reader["UGUL"].ToString() + "\\" + reader["late"].ToString() + "\\" + reader["Emp"].ToString() + "\\" + reader["MED"].ToString();
                            rows++;
                            // rows has already been incremented, so the second, fourth and later
                            // rows get the shaded background.
                            if (rows % 2 == 0)
                            {
                                stack.Background = new SolidColorBrush(Colors.AliceBlue);
                            }

                        }
                    }
                    // Same columns and joins as the first query, but this time only rows whose own
                    // status is Submitted are selected; the ORDER BY places rows whose stat is not
                    // Submitted, which sort as NULL, before rows whose stat is Submitted.
                    cmd.CommandText = @"SELECT e.Department,
       e.Name AS Appraisee,
       t.name AS Form,
       a1.name,
       a2.name,
       a3.name,
       a4.name,
       a5.name,a1.status,a2.status,a3.status,a4.status,a5.status,
       (
           SELECT a.status
             FROM appraiser a
            WHERE level = (CASE WHEN (
                                  SELECT b.status
                                    FROM appraiser b
                                   WHERE b.level = (appraiser.level) - 1 AND 
                                         b.FormID = appraiser.formid
                              )
                              NOT NULL THEN appraiser.level - 1 ELSE appraiser.level - 2 END) AND 
                  a.formid = forms.formid
       )
       AS stat,
       (
           SELECT a.status
             FROM appraiser a
            WHERE a.level = appraiser.level AND 
                  a.formid = forms.formid
       )
       AS Status1,
       appraiser.formid,
       forms.sessionid,
        forms.type,appraiser.level,e.designation,e.joindate,e.lastpromoted,forms.ABS,forms.npl,UGUL,forms.late,e.Emp,forms.MED,forms.duedate,forms.purpose
  FROM appraiser
       LEFT JOIN
       Forms ON Forms.FormID = appraiser.formid
       LEFT JOIN
       employees.Employees AS e ON e.EMP = forms.emp
       LEFT JOIN
       formtypes t ON t.type = forms.type
       LEFT JOIN
       session s ON s.sessionid = forms.sessionid
       LEFT JOIN
       appraiser a1 ON a1.formid = forms.FormID AND 
                       a1.level = 1
       LEFT JOIN
       appraiser a2 ON a2.formid = forms.FormID AND 
                       a2.level = 2
       LEFT JOIN
       appraiser a3 ON a3.formid = forms.FormID AND 
                       a3.level = 3
       LEFT JOIN
       appraiser a4 ON a4.formid = forms.FormID AND 
                       a4.level = 4
       LEFT JOIN
       appraiser a5 ON a5.formid = forms.FormID AND 
                       a5.level = 5
 WHERE appraiser.appraiseremp = @emp
        AND status1 = 'Submitted' and
       s.sessionid = 1
  ORDER BY CASE WHEN stat = 'Submitted' THEN stat END,
          CASE WHEN appraiser.status = 'Ready' THEN appraiser.status END,
          e.emp;";
                            using (SQLite.SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                // Starting from the number of rows already defined puts the
                                // submitted forms under the unsubmitted ones and keeps the
                                // alternating shading going across both lists.
                                var rows = MainGrid.RowDefinitions.Count();
                                while (reader.Read())
                                {
                                    StackPanel stack = new StackPanel();
                                    stack.Orientation = Orientation.Horizontal;
                                    RowDefinition rowDef1 = new RowDefinition();
                                    rowDef1.Height = new GridLength(35);
                                    MainGrid.RowDefinitions.Add(rowDef1);
                                    // A submitted row gets only a view button; it has no submit
                                    // button and its click goes to ViewClick.
                                    Button stackButton = new Button();
                                    Image img1 = new Image();
                                    img1.Source = new BitmapImage(new Uri(@"/Pictures/View.png", UriKind.Relative));
                                    stackButton.Content = img1;
                                    stackButton.Width = 74;
                                    stackButton.HorizontalAlignment = HorizontalAlignment.Right;
                                    stackButton.Background = new SolidColorBrush(Colors.Transparent);
                                    stackButton.Margin = new Thickness(2, 2, 2, 2);
                                    stackButton.BorderThickness = new Thickness(0);
                                    stackButton.Click += ViewClick;
                                    stackButton.MouseEnter += stackHover;
                                    stackButton.MouseLeave += stackleave;
                                    TextBlock tb = new TextBlock();
                                    tb.Text = reader["Appraisee"].ToString().Trim();
                                    tb.FontSize = 12;
                                    tb.FontWeight = FontWeights.SemiBold;
                                    tb.VerticalAlignment = VerticalAlignment.Center;
                                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                                    tb.TextAlignment = TextAlignment.Center;
                                    tb.TextTrimming = TextTrimming.CharacterEllipsis;
                                    tb.Width = 200;
                                    tb.Margin = new Thickness(0, 0, 0, 0);

                                    DateTime due = DateTime.ParseExact(reader["DueDate"].ToString(), "yy-MM-dd", CultureInfo.InvariantCulture);
                                    TextBlock tb3 = new TextBlock();
                                    tb3.Text = due.ToString("dd MMM yyyy");
                                    tb3.FontSize = 14;
                                    tb3.FontWeight = FontWeights.SemiBold;
                                    tb3.VerticalAlignment = VerticalAlignment.Center;
                                    tb3.HorizontalAlignment = HorizontalAlignment.Center;
                                    tb3.TextAlignment = TextAlignment.Center;
                                    tb3.TextTrimming = TextTrimming.CharacterEllipsis;
                                    tb3.Width = 150;
                                    TextBlock tbPurpose = new TextBlock();
                                    tbPurpose.Text = reader["purpose"].ToString();
                                    tbPurpose.FontSize = 14;
                                    tbPurpose.FontWeight = FontWeights.SemiBold;
                                    tbPurpose.VerticalAlignment = VerticalAlignment.Center;
                                    tbPurpose.HorizontalAlignment = HorizontalAlignment.Center;
                                    tbPurpose.TextAlignment = TextAlignment.Center;
                                    tbPurpose.Width = 150;
                                    tbPurpose.TextTrimming = TextTrimming.CharacterEllipsis;
                                    TextBlock tb4 = new TextBlock();
                                    tb4.FontSize = 14;
                                    tb4.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Green);
                                    tb4.TextTrimming = TextTrimming.CharacterEllipsis;
                                    tb4.FontWeight = FontWeights.Bold;
                                    tb4.VerticalAlignment = VerticalAlignment.Center;
                                    tb4.HorizontalAlignment = HorizontalAlignment.Center;
                                    tb4.TextAlignment = TextAlignment.Center;
                                    // Every row in this list is drawn with the Submitted image,
                                    // whatever stat says.
                                    tb4.Text = "Submitted";
                                    Image img5 = new Image();
                                    img5.Source = new BitmapImage(new Uri(@"/Pictures/Submitted.png", UriKind.Relative));
                                    img5.Width = 120;
                                    img5.Margin = new Thickness(2, 2, 2, 2);
                                    Grid br1 = new Grid();
                                    br1.Width = 150;
                                    br1.Children.Add(img5);
                                    stack.Children.Add(stackButton);
                                    stack.Children.Add(tb);
                                    stack.Children.Add(tb3);
                                    stack.Children.Add(tbPurpose);
                                    stack.Children.Add(br1);
                                    // Same appraiser cells as the first list, but without the
                                    // CheckStatus colouring and with a left margin only.
                                    for (int i = 3; i < 8; i++)
                                    {

                                        if (!string.IsNullOrEmpty((string)reader[i].ToString()))
                                        {
                                            TextBlock tb1 = new TextBlock();
                                            tb1.Text = reader[i].ToString();
                                            tb1.FontSize = 12;
                                            tb1.FontWeight = FontWeights.UltraBold;
                                            tb1.VerticalAlignment = VerticalAlignment.Center;
                                            tb1.HorizontalAlignment = HorizontalAlignment.Center;
                                            tb1.TextAlignment = TextAlignment.Center;
                                            tb1.TextTrimming = TextTrimming.CharacterEllipsis;
                                            tb1.Width = 150;
                                            tb1.Margin = new Thickness(0, 0, 0, 0);
                                            tb1.Tag = (i - 2) + "-" + reader[14];
                                            Grid br = new Grid();
                                            br.VerticalAlignment = VerticalAlignment.Center;
                                            br.Height = 40;
                                            br.Children.Add(tb1);
                                            br.Margin = new Thickness(10, 0, 0, 0);
                                            stack.Children.Add(br);
                                            // Submitted forms are also added to appraiserTextblk,
                                            // so one form id can only be added once across both
                                            // loops.
                                            if (employee.name == reader[i].ToString())
                                            {
                                                tb1.Foreground = new SolidColorBrush(Colors.Blue);
                                                appraiserTextblk.Add(Convert.ToInt32(reader[15]), br1);
                                            }
                                        }

                                    }
                                    MainGrid.Children.Add(stack);
                                    Grid.SetRow(stack, rows);
                                    Grid.SetColumn(stack, 0);
                                    // Same field layout as the first list, so ViewClick indexes
                                    // the split string the same way StackClick does.
                                    stack.Tag = reader[13].ToString() + "\\" + reader[15].ToString() + "\\" + reader[16].ToString() + "\\" + reader[17].ToString() + "\\" + reader[18].ToString() + "\\" + reader[1].ToString() + "\\" + reader[0].ToString() + "\\" + reader[19].ToString() + "\\" + reader[20].ToString() + "\\" + reader[21].ToString() + "\\" + reader["ABS"].ToString() + "\\" + reader["npl"].ToString() + "\\" + reader["UGUL"].ToString() + "\\" + reader["late"].ToString() + "\\" + reader["Emp"].ToString() + "\\" + reader["MED"].ToString();
                                    rows++;
                                    if (rows % 2 == 0)
                                    {
                                        stack.Background = new SolidColorBrush(Colors.AliceBlue);
                                    }
                                }
                }
            }
        }
        }

        /// <summary>
        /// Sends the form in the clicked row's submit button Tag on to the next level. The steps
        /// run in order: find the next appraiser's email, attach the employee database, check that
        /// this appraiser's status is completed, ask for confirmation, optionally send mail, then
        /// set the status to Submitted and rebuild the list. The status is only updated after the
        /// mail step, and a mail failure is caught, so submission still happens.
        /// </summary>
        private void submitClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(@"Data Source = AppraisalDB"))
            {
                var email = "";
                var emailFound = false;
                // Rows come out by ascending level and are grouped by email, so appraisers who
                // share an email, or who have no account row and so a NULL email, collapse into
                // one row.
                using (SQLite.SQLiteCommand cmd = new SQLite.SQLiteCommand(@"select ac.email,a.appraiseremp,a.name from appraiser a left join accounts ac on ac.emp = a.appraiseremp where formid = @formid group by email order by level asc", conn))
                {
                    cmd.Parameters.AddWithValue("@formid", Convert.ToInt64(button.Tag.ToString()));
                    conn.Open();
                    SQLite.SQLiteDataReader reader1 = cmd.ExecuteReader();
                    bool currentEmp = false;
                    // The row after the one that matches employee.EMPID gives the next appraiser's
                    // email. With levels 1, 2 and 3 and a match at level 2, the level 3 email is
                    // used. If the match is on the last row, no email is found and no mail is
                    // sent.
                    while (reader1.Read())
                    {
                        if (currentEmp)
                        {
                            email = reader1["email"].ToString();
                            emailFound = true;
                            break;
                        }
                        if (reader1["appraiseremp"].ToString().ToLower().Equals(employee.EMPID.ToString()))
                        {
                            currentEmp = true;
                        }
                    }

                    // The reader is closed before the same command runs the ATTACH and the later
                    // statements.
                    reader1.Close();
                    // The attach has to come before the later lookup of the appraisee's name,
                    // which joins to the employee table.
                    cmd.CommandText = SQLAttach;
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.AddWithValue("@emp", Convert.ToString(employee.EMPID));
                    // The command now binds both @formid and @emp, so this reads this appraiser's
                    // own status on this form, lowercased. If no row matches, ExecuteScalar
                    // returns null and the ToString call throws.
                    cmd.CommandText = "select Lower(status) from appraiser left join forms on forms.formid = appraiser.formid where appraiseremp = @emp and appraiser.formid = @formid";
                    var status = cmd.ExecuteScalar().ToString();
                    // Only a completed form can be submitted; "saved" or "not done" returns here
                    // before anything changes.
                    if (status.ToLower() != "completed")
                    {
                        MessageBox.Show("Please complete the form first");
                        return;
                    }
                    // Cancel is the default button, and choosing it returns with the status
                    // unchanged and no email sent.
                    var result = MessageBox.Show("Are you sure you want to submit? It cannot be edited once submitted",
                    "Caution", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
                    if (result == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                    if (emailFound)
                    {
                        try
                        {
                            MessageBox.Show("please check the outlook application for a security message to send the email, click allow till it disappears");
                            object missing = Type.Missing;
                            // This first Outlook instance only logs on its session with default
                            // arguments; the message itself is built on the second instance below.
                            Outlook.Application mapiServer = new Outlook.Application();
                            mapiServer.Session.Logon(missing, missing, missing, missing);
                            Outlook.Application outlookApp = new Outlook.Application();
                            Outlook.MailItem oMsg = (Outlook.MailItem)(outlookApp.CreateItem(Outlook.OlItemType.olMailItem));
                            oMsg.To = email;
                            cmd.CommandText = "select type from forms where formid = @formid";
                            var type = Convert.ToInt32(cmd.ExecuteScalar());
                            cmd.CommandText = "select e.name from forms left join employees e on e.emp = forms.emp where formid = @formid";
                            var nameEmpRatee = cmd.ExecuteScalar().ToString();
                            // Form types 9 and 10 get the promotion wording, and every other type
                            // gets the confirmation-of-employment wording.
                            if (type == 9 || type == 10)
                            {
                                oMsg.Subject = "Appraisal promotion (" + nameEmpRatee + ")";
                                oMsg.Body = "Please carry out the appraisal for " + nameEmpRatee+" who is due for confirmation of promotion and submit before the due date";
                            }
                            else
                            {
                                oMsg.Subject = "Appraisal Confirmation of Employment (" + nameEmpRatee + ")";
                                oMsg.Body = "Please carry out the appraisal for "+ nameEmpRatee + " who is due for confirmation of employment and submit before the due date";
                            }

                            oMsg.Save(); // saves the mail item into the draft folder

                            // Send runs after Save, and any Outlook error is caught below, so the
                            // status update that follows still runs.
                            oMsg.Send();
                            // clean up
                            oMsg = null;
                            outlookApp = null;
                            MessageBox.Show("Email has been successfully sent");
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("error sending email\n The form has been submitted to the next appraiser but he/she will not receive an email alert");
                        }
                    }
                    // Marking this appraiser's row Submitted moves the form from the first list to
                    // the second on reload, and in the query its status then becomes the stat
                    // value the next level is gated on.
                    cmd.CommandText = "update appraiser set status = 'Submitted' where appraiseremp = @emp and appraiser.formid = @formid";
                    cmd.ExecuteNonQuery();
                    // Reloads on the same UI thread, so the list reflects the new status as soon
                    // as the handler returns.
                    load();
                }
            }

            
        }
       /// <summary>
       /// The hand cursor is set on the whole page while the pointer is over any row button, and
       /// stackleave resets it.
       /// </summary>
       private void stackHover(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Hand;
            
        }

        private void stackleave(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// Opens the edit window for the row that holds the clicked button, which must sit directly
        /// inside the row's StackPanel for Parent to return the tagged stack.
        /// </summary>
        private void StackClick(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            StackPanel stack = btn.Parent as StackPanel;

            string[] form = stack.Tag.ToString().Split('\\');
            System.Windows.Window window;
            // form[0] is the previous level's status. When it is empty (a level 1 form, or no
            // earlier status) or exactly "Submitted", the form opens; otherwise the previous
            // appraiser is reported as not finished.
            if (string.IsNullOrWhiteSpace(form[0].ToString()) || form[0].ToString() == "Submitted")
            {
                // The appraisee details passed on are name, department, designation, join date,
                // last promotion, ABS, late and MED, from Tag positions 5 to 10, 13 and 15.
                appraisee appInfo = new appraisee(form[5],form[6],form[7],form[8],form[9],form[10],form[13],form[15]);
                // Passes form id, session id, type and level as integers, along with the status
                // cell registered for this form id in load; a form id with no registered cell
                // makes the dictionary lookup throw.
                window = new AppraisalForm(Convert.ToInt32(form[1]), Convert.ToInt32(form[2]), Convert.ToInt32(form[3]), Convert.ToInt32(form[4]), appInfo,appraiserTextblk[Convert.ToInt32(form[1])]);
                // Owner is null unless the page's Parent is itself a Window, in which case the new
                // window is owned by it.
                window.Owner = this.Parent as System.Windows.Window;
                // The window takes the full maximized screen height and is pinned to the top edge.
                window.Height = SystemParameters.MaximizedPrimaryScreenHeight;
                window.Top = 0;
                window.Show();
            }
            else
            {
                MessageBox.Show("Previous appraiser has not submitted yet");
            }
        }

     
        /// <summary>
        /// Static, so it can colour any Grid: green for "submitted" in any letter case and red for
        /// every other value. The 0.2 opacity is set on the brush just created, so it fades only
        /// this cell's background.
        /// </summary>
        public static void CheckStatus(Grid tb,string status)
        {
            switch (status.ToLower())
            {
                case "submitted":
                    tb.Background = new SolidColorBrush(Colors.Green);
                    break;
                default:
                    tb.Background = new SolidColorBrush(Colors.Red);
                    break;
            }
            tb.Background.Opacity = 0.2;
        }

        /// <summary>
        /// Shows the Feedback window modally, so the page waits until it is closed.
        /// </summary>
        private void ReportClick(object sender, EventArgs e)
        {
            var win = new Feedback();
            win.ShowDialog();
            
        }
        /// <summary>
        /// Opens the view window for a row in the submitted list, reading the same Tag layout as
        /// StackClick.
        /// </summary>
        private void ViewClick(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            StackPanel stack = btn.Parent as StackPanel;

            string[] form = stack.Tag.ToString().Split('\\');
            System.Windows.Window window;
            // Uses the same gate on the previous level's status as StackClick, and the same
            // message when it fails.
            if (string.IsNullOrWhiteSpace(form[0].ToString()) || form[0].ToString() == "Submitted")
            {
                appraisee appInfo = new appraisee(form[5], form[6], form[7], form[8], form[9], form[10], form[13], form[15]);
                // Unlike AppraisalForm, this window gets no status cell, and its height and
                // position are left at their defaults.
                window = new ViewAppraisalForm(Convert.ToInt32(form[1]), Convert.ToInt32(form[2]), Convert.ToInt32(form[3]), Convert.ToInt32(form[4]), appInfo);
                window.Owner = this.Parent as System.Windows.Window;
                window.Show();
            }
            else
            {
                MessageBox.Show("Previous appraiser has not submitted yet");
            }
        }
    }
}
