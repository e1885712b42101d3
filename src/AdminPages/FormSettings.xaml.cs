/*
 * Builds an admin page that lists session 1 appraisal forms in two grids: forms still waiting on
 * at least one appraiser, and forms where every assigned appraiser has submitted. Users can edit,
 * view, delete or reject these forms. loadInProgress and loadCompleted each open a clone of the
 * shared connection, attach the employee database named in a text file, run complementary queries
 * and build one row of buttons and text per form. Each row's StackPanel carries a backslash-joined
 * Tag that the button handlers split back by index, and each appraiser cell carries a level-formid
 * Tag. Handlers that change data or open editors rebuild one or both grids afterwards.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;


namespace PerformanceAppraisal.AdminPages
{
    /// <summary>
    /// Interaction logic for FormSettings.xaml
    /// </summary>
    public partial class FormSettings : Page
    {
        /// <summary>
        /// Read when the page is constructed, relative to the working directory. The whole file
        /// content, including any trailing newline, becomes the path bound to the attach statement.
        /// A missing file makes the constructor throw.
        /// </summary>
        string EmployeesDbPath = System.IO.File.ReadAllText(@"..\EMPLOYEE_DB_Location.txt");
        /// <summary>
        /// Exposes the employee database under the schema name employees, which the queries reach
        /// as employees.employees. An attachment lasts only for the connection it runs on, so each
        /// method runs this right after opening its own connection.
        /// </summary>
        string SQLAttach = "Attach Database @employeesDb as employees";
        /// <summary>
        /// Template connection to AppraisalDB. The methods below copy it with new
        /// SQLiteConnection(conn) and open and dispose the copy, so each load or update works on
        /// its own connection.
        /// </summary>
        SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        public FormSettings()
        {

            // Both grids are filled during construction, so the attach file, both databases and
            // every due date must be readable before the page can appear.
            InitializeComponent();
            loadInProgress();
            loadCompleted();
        }
        /// <summary>
        /// Fills MainGrid with forms that still have an unsubmitted appraiser level. The method is
        /// also called again after edits, deletes, rejections and refreshes.
        /// </summary>
        private void loadInProgress()
        {
            // Clearing both the children and the row definitions lets repeated calls start from an
            // empty grid instead of stacking new rows under old ones.
            MainGrid.Children.Clear();
            MainGrid.RowDefinitions.Clear();
            
                using (SQLiteConnection c = new SQLiteConnection(conn))
                {
                using (SQLiteCommand comm = new SQLiteCommand(SQLAttach, c))
                {
                    // The path is bound as a parameter instead of being spliced into the SQL text,
                    // so the file content is used only as a file name.
                    comm.Parameters.AddWithValue("@employeesDb", EmployeesDbPath);
                    c.Open();
                    comm.ExecuteNonQuery();
                    // The same command object is reused for the select, which takes no parameters,
                    // so the attach parameter is removed first.
                    comm.Parameters.Clear();
                    // FROM appraiser yields one row per appraiser record, and GROUP BY formid
                    // folds them back to one row per form. Joining a1 to a5 by level puts up to
                    // five names in columns 3 to 7 and their statuses in 8 to 12, with formid at
                    // 14. A level counts as done when it is absent, has a NULL status, or has
                    // exactly 'Submitted'. The NOT keeps forms where some existing level has any
                    // other status.
                    comm.CommandText = @"SELECT e.Department,e.emp, e.Name AS Appraisee, a1.Name AS[Appraiser 1], a2.name AS[Appraiser 2], a3.name AS[Appraiser 3],a4.name AS[Appraiser 4], a5.name AS[Appraiser 5],
       a1.status,
       a2.status,
       a3.status,
       a4.status,
       a5.status,forms.type,forms.formid,forms.sessionid,forms.groupname,e.designation,e.joindate,e.lastpromoted,forms.abs,forms.med,forms.late,forms.purpose,forms.duedate
  FROM appraiser
       LEFT JOIN
       forms ON forms.FormID = appraiser.FormID
       LEFT JOIN
       employees.employees e ON forms.EMP = e.EMP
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
       WHERE sessionid = 1 and e.emp not null and not ((a1.status is NULL or a1.status='Submitted') and (a2.status is NULL or a2.status='Submitted') and (a3.status is NULL or a3.status='Submitted') and (a4.status is NULL or a4.status='Submitted') and (a5.status is NULL or a5.status='Submitted') )  GROUP BY forms.formid ORDER BY forms.formid desc";
                        // This counter is both the grid row index for the next form and the parity
                        // used for striping.
                        int row_count = 0;
                        using (SQLiteDataReader NewDataRead = comm.ExecuteReader())
                    {
                        // Each reader row becomes one 35-unit grid row holding three icon buttons,
                        // three text cells and one cell per assigned appraiser.
                        while (NewDataRead.Read())
                        {
                            StackPanel st = new StackPanel();
                            st.Orientation = Orientation.Horizontal;
                            RowDefinition rw = new RowDefinition();
                            rw.Height = new GridLength(35);
                            MainGrid.RowDefinitions.Add(rw);
                            Button editBtn = new Button();
                            Image edit = new Image();
                            // A relative URI resolves against the application's resources, so the
                            // image must be packaged under Pictures.
                            edit.Source = new BitmapImage(new Uri(@"/Pictures/Edit.png", UriKind.Relative));
                            editBtn.Content = edit;
                            editBtn.Width = 35;
                            editBtn.Background = new SolidColorBrush(Colors.Transparent);
                            editBtn.Margin = new Thickness(2, 2, 2, 2);
                            editBtn.BorderThickness = new Thickness(0);
                            // The handlers find their form through the button's Parent, so each
                            // button must stay a direct child of the row StackPanel.
                            editBtn.Click += editBtn_Click;

                            Button viewBtn = new Button();
                            Image view = new Image();
                            view.Source = new BitmapImage(new Uri(@"/Pictures/View.png", UriKind.Relative));
                            viewBtn.Content = view;
                            viewBtn.Width = 35;
                            viewBtn.Background = new SolidColorBrush(Colors.Transparent);
                            viewBtn.Margin = new Thickness(2, 2, 2, 2);
                            viewBtn.BorderThickness = new Thickness(0);
                            viewBtn.Click += viewBtn_Click;

                            Button deleteBtn = new Button();
                            Image delete = new Image();
                            delete.Source = new BitmapImage(new Uri(@"/Pictures/Delete.png", UriKind.Relative));
                            deleteBtn.Content = delete;
                            deleteBtn.Width = 35;
                            deleteBtn.Background = new SolidColorBrush(Colors.Transparent);
                            deleteBtn.Margin = new Thickness(2, 2, 2, 2);
                            deleteBtn.BorderThickness = new Thickness(0);
                            deleteBtn.Click += deleteBtn_Click;

                            TextBlock AppraiseeTb = new TextBlock();
                            AppraiseeTb.Text = NewDataRead["Appraisee"].ToString();
                            AppraiseeTb.FontSize = 12;
                            AppraiseeTb.FontWeight = FontWeights.SemiBold;
                            AppraiseeTb.VerticalAlignment = VerticalAlignment.Center;
                            AppraiseeTb.HorizontalAlignment = HorizontalAlignment.Center;
                            AppraiseeTb.TextAlignment = TextAlignment.Center;
                            AppraiseeTb.Width = 200;
                            AppraiseeTb.TextTrimming = TextTrimming.CharacterEllipsis;

                            // Due dates are stored as two-digit-year text. For example, "24-03-15"
                            // parses to 15 March 2024 and displays as "15 Mar 2024" under an
                            // English culture, because the provider is null and the current
                            // culture applies. A NULL or differently shaped value throws
                            // FormatException, which is not caught here and stops the load.
                            DateTime ObjDateTime = DateTime.ParseExact(NewDataRead["DueDate"].ToString(), "yy-MM-dd", null);

                            TextBlock dueTb = new TextBlock();
                            dueTb.Text = ObjDateTime.ToString("dd MMM yyyy");
                            dueTb.FontSize = 14;
                            dueTb.FontWeight = FontWeights.SemiBold;
                            dueTb.VerticalAlignment = VerticalAlignment.Center;
                            dueTb.HorizontalAlignment = HorizontalAlignment.Center;
                            dueTb.TextAlignment = TextAlignment.Center;
                            dueTb.Width = 150;
                            dueTb.TextTrimming = TextTrimming.CharacterEllipsis;

                            TextBlock purposeTb = new TextBlock();
                            purposeTb.Text = NewDataRead["purpose"].ToString();
                            purposeTb.FontSize = 14;
                            purposeTb.FontWeight = FontWeights.SemiBold;
                            purposeTb.VerticalAlignment = VerticalAlignment.Center;
                            purposeTb.HorizontalAlignment = HorizontalAlignment.Center;
                            purposeTb.TextAlignment = TextAlignment.Center;
                            purposeTb.Width = 150;
                            purposeTb.TextTrimming = TextTrimming.CharacterEllipsis;

                            
                            st.Children.Add(editBtn);
                            st.Children.Add(viewBtn);
                            st.Children.Add(deleteBtn);
                            st.Children.Add(AppraiseeTb);
                            st.Children.Add(dueTb);
                            st.Children.Add(purposeTb);

                            // Columns 3 to 7 hold the appraiser names for levels 1 to 5, and i + 5
                            // picks the matching status column. A NULL name turns into an empty
                            // string and is skipped. So a form with only levels 1 and 2 assigned
                            // gets two cells, not five.
                            for (int i = 3; i < 8; i++)
                            {
                                if (!string.IsNullOrEmpty(NewDataRead[i].ToString()))
                                {
                                    TextBlock tb = new TextBlock();
                                    tb.Text = NewDataRead[i].ToString();
                                    tb.FontSize = 12;
                                    tb.FontWeight = FontWeights.UltraBold;
                                    tb.VerticalAlignment = VerticalAlignment.Center;
                                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                                    tb.TextAlignment = TextAlignment.Center;
                                    tb.TextTrimming = TextTrimming.CharacterEllipsis;
                                    tb.Width = 150;
                                    tb.Margin = new Thickness(0, 0, 0, 0);
                                    Grid appGrid = new Grid();
                                    // Encodes the level and form id, for example i = 4 on form 42
                                    // gives "2-42". appraiseeClick splits this on '-' to target
                                    // one appraiser row.
                                    appGrid.Tag = (i - 2).ToString() + "-" + NewDataRead[14].ToString();
                                    appGrid.VerticalAlignment = VerticalAlignment.Center;
                                    appGrid.Height = 40;
                                    appGrid.Children.Add(tb);
                                    appGrid.Margin = new Thickness(10, 0, 0, 0);
                                    st.Children.Add(appGrid);
                                    appGrid.MouseLeftButtonUp += appraiseeClick;
                                    appGrid.MouseEnter += Appraiser_hover;
                                    appGrid.MouseLeave += Appraiser_leave;
                                    // The status is lowercased so that 'Submitted' matches
                                    // CheckStatus's "submitted". A NULL status becomes an empty
                                    // string and therefore colours the cell red.
                                    CheckStatus(appGrid, NewDataRead[i + 5].ToString().ToLower());
                                }
                            }
                            MainGrid.Children.Add(st);
                            Grid.SetRow(st, row_count);
                            Grid.SetColumn(st, 0);
                            // Field order fixes the indices the handlers read: 0 appraisee, 1
                            // department, 2 designation, 3 joindate, 4 lastpromoted, 5 abs, 6 med,
                            // 7 late, 8 type, 9 formid, 10 DueDate. Those indices line up only
                            // while no field contains a backslash.
                            st.Tag = (NewDataRead["appraisee"].ToString() + "\\" + NewDataRead["department"].ToString() + "\\" + NewDataRead["designation"].ToString() + "\\" + NewDataRead["joindate"].ToString() + "\\" + NewDataRead["lastpromoted"].ToString() + "\\" + NewDataRead["abs"].ToString() + "\\" + NewDataRead["med"].ToString() + "\\" + NewDataRead["late"].ToString() + "\\" + NewDataRead["type"].ToString() + "\\" + NewDataRead["formid"].ToString() + "\\" + NewDataRead["DueDate"].ToString());

                                #region alternate colors
                                // Rows 0, 2, 4 and so on get the AliceBlue stripe. Odd rows keep
                                // the default background.
                                if (row_count % 2 == 0)
                                {
                                    st.Background = new SolidColorBrush(Colors.AliceBlue);
                                }
                                #endregion alternate colors

                                row_count++;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// "#FF008000" is the string form of Colors.Green, which CheckStatus gives only to
        /// submitted levels. Lowering the brush opacity leaves the Color unchanged, so the check
        /// still matches. Only submitted cells, which appraiseeClick can reject, show the hand
        /// cursor.
        /// </summary>
        private void Appraiser_hover(object sender, RoutedEventArgs e)
        {
            Grid tb = sender as Grid;
            if (tb.Background.ToString().Equals("#FF008000"))
            {
                Mouse.OverrideCursor = Cursors.Hand;
            }
                
        }
        private void Appraiser_leave(object sender, RoutedEventArgs e)
        {
            // Mouse.OverrideCursor applies to the whole application, so it must be cleared on
            // leave or the hand cursor would stay after the pointer moves off the cell.
            Mouse.OverrideCursor = null;
        }
        /// <summary>
        /// Fills SecondaryGrid with the same kind of rows as loadInProgress, but for forms whose
        /// every existing level is submitted.
        /// </summary>
        private void loadCompleted() 
        {
            SecondaryGrid.Children.Clear();
            SecondaryGrid.RowDefinitions.Clear();
            using (SQLiteConnection c = new SQLiteConnection(conn))
            {
                using (SQLiteCommand comm = new SQLiteCommand(SQLAttach, c))
                {
                    comm.Parameters.AddWithValue("@employeesDb", EmployeesDbPath);
                    c.Open();
                    comm.ExecuteNonQuery();
                    comm.Parameters.Clear();
                    // Identical to the in-progress query except that the NOT is dropped. Each
                    // bracketed term is true or false and never NULL, so the two filters are exact
                    // complements. Every session 1 form with a known employee and at least one
                    // appraiser row therefore appears in exactly one of the two grids.
                    comm.CommandText = @"SELECT e.Department,e.emp, e.Name AS Appraisee, a1.Name AS[Appraiser 1], a2.name AS[Appraiser 2], a3.name AS[Appraiser 3],a4.name AS[Appraiser 4], a5.name AS[Appraiser 5],
       a1.status,
       a2.status,
       a3.status,
       a4.status,
       a5.status,forms.type,forms.formid,forms.sessionid,forms.groupname,e.designation,e.joindate,e.lastpromoted,forms.abs,forms.med,forms.late,forms.purpose,forms.duedate
  FROM appraiser
       LEFT JOIN
       forms ON forms.FormID = appraiser.FormID
       LEFT JOIN
       employees.employees e ON forms.EMP = e.EMP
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
       WHERE sessionid = 1 and e.emp not null and ((a1.status is NULL or a1.status='Submitted') and (a2.status is NULL or a2.status='Submitted') and (a3.status is NULL or a3.status='Submitted') and (a4.status is NULL or a4.status='Submitted') and (a5.status is NULL or a5.status='Submitted') )  GROUP BY forms.formid ORDER BY forms.formid desc";
                        int row_count = 0;
                        using (SQLiteDataReader NewDataRead = comm.ExecuteReader())
                    {
                        while (NewDataRead.Read())
                        {
                            StackPanel st = new StackPanel();
                            st.Orientation = Orientation.Horizontal;
                            RowDefinition rw = new RowDefinition();
                            rw.Height = new GridLength(35);
                            SecondaryGrid.RowDefinitions.Add(rw);
                            Button editBtn = new Button();
                            Image edit = new Image();
                            edit.Source = new BitmapImage(new Uri(@"/Pictures/Edit.png", UriKind.Relative));
                            editBtn.Content = edit;
                            editBtn.Width = 35;
                            editBtn.Background = new SolidColorBrush(Colors.Transparent);
                            editBtn.Margin = new Thickness(2, 2, 2, 2);
                            editBtn.BorderThickness = new Thickness(0);
                            editBtn.Click += editBtn_Click;

                            Button viewBtn = new Button();
                            Image view = new Image();
                            view.Source = new BitmapImage(new Uri(@"/Pictures/View.png", UriKind.Relative));
                            viewBtn.Content = view;
                            viewBtn.Width = 35;
                            viewBtn.Background = new SolidColorBrush(Colors.Transparent);
                            viewBtn.Margin = new Thickness(2, 2, 2, 2);
                            viewBtn.BorderThickness = new Thickness(0);
                            viewBtn.Click += viewBtn_Click;

                            Button deleteBtn = new Button();
                            Image delete = new Image();
                            delete.Source = new BitmapImage(new Uri(@"/Pictures/Delete.png", UriKind.Relative));
                            deleteBtn.Content = delete;
                            deleteBtn.Width = 35;
                            deleteBtn.Background = new SolidColorBrush(Colors.Transparent);
                            deleteBtn.Margin = new Thickness(2, 2, 2, 2);
                            deleteBtn.BorderThickness = new Thickness(0);
                            deleteBtn.Click += deleteBtn_Click;

                            TextBlock AppraiseeTb = new TextBlock();
                            AppraiseeTb.Text = NewDataRead["Appraisee"].ToString();
                            AppraiseeTb.FontSize = 12;
                            AppraiseeTb.FontWeight = FontWeights.SemiBold;
                            AppraiseeTb.VerticalAlignment = VerticalAlignment.Center;
                            AppraiseeTb.HorizontalAlignment = HorizontalAlignment.Center;
                            AppraiseeTb.TextAlignment = TextAlignment.Center;
                            AppraiseeTb.Width = 200;
                            AppraiseeTb.TextTrimming = TextTrimming.CharacterEllipsis;

                            DateTime ObjDateTime = DateTime.ParseExact(NewDataRead["DueDate"].ToString(), "yy-MM-dd", null);

                            TextBlock dueTb = new TextBlock();
                            dueTb.Text = ObjDateTime.ToString("dd MMM yyyy");
                            dueTb.FontSize = 14;
                            dueTb.FontWeight = FontWeights.SemiBold;
                            dueTb.VerticalAlignment = VerticalAlignment.Center;
                            dueTb.HorizontalAlignment = HorizontalAlignment.Center;
                            dueTb.TextAlignment = TextAlignment.Center;
                            dueTb.Width = 150;
                            dueTb.TextTrimming = TextTrimming.CharacterEllipsis;

                            TextBlock purposeTb = new TextBlock();
                            purposeTb.Text = NewDataRead["purpose"].ToString();
                            purposeTb.FontSize = 14;
                            purposeTb.FontWeight = FontWeights.SemiBold;
                            purposeTb.VerticalAlignment = VerticalAlignment.Center;
                            purposeTb.HorizontalAlignment = HorizontalAlignment.Center;
                            purposeTb.TextAlignment = TextAlignment.Center;
                            purposeTb.Width = 150;
                            purposeTb.TextTrimming = TextTrimming.CharacterEllipsis;


                            st.Children.Add(editBtn);
                            st.Children.Add(viewBtn);
                            st.Children.Add(deleteBtn);
                            st.Children.Add(AppraiseeTb);
                            st.Children.Add(dueTb);
                            st.Children.Add(purposeTb);


                            for (int i = 3; i < 8; i++)
                            {
                                if (!string.IsNullOrEmpty(NewDataRead[i].ToString()))
                                {
                                    TextBlock tb = new TextBlock();
                                    tb.Text = NewDataRead[i].ToString();
                                    tb.FontSize = 12;
                                    tb.FontWeight = FontWeights.UltraBold;
                                    tb.VerticalAlignment = VerticalAlignment.Center;
                                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                                    tb.TextAlignment = TextAlignment.Center;
                                    tb.TextTrimming = TextTrimming.CharacterEllipsis;
                                    tb.Width = 150;
                                    tb.Margin = new Thickness(0, 0, 0, 0);
                                    Grid appGrid = new Grid();
                                    appGrid.Tag = (i - 2).ToString() + "-" + NewDataRead[14].ToString();
                                    appGrid.VerticalAlignment = VerticalAlignment.Center;
                                    appGrid.Height = 40;
                                    appGrid.Children.Add(tb);
                                    appGrid.Margin = new Thickness(10, 0, 0, 0);
                                    st.Children.Add(appGrid);
                                    appGrid.MouseLeftButtonUp += appraiseeClick;
                                    appGrid.MouseEnter += Appraiser_hover;
                                    appGrid.MouseLeave += Appraiser_leave;
                                    CheckStatus(appGrid, NewDataRead[i + 5].ToString().ToLower());
                                }
                            }
                            SecondaryGrid.Children.Add(st);
                            Grid.SetRow(st, row_count);
                            Grid.SetColumn(st, 0);
                            st.Tag = (NewDataRead["appraisee"].ToString() + "\\" + NewDataRead["department"].ToString() + "\\" + NewDataRead["designation"].ToString() + "\\" + NewDataRead["joindate"].ToString() + "\\" + NewDataRead["lastpromoted"].ToString() + "\\" + NewDataRead["abs"].ToString() + "\\" + NewDataRead["med"].ToString() + "\\" + NewDataRead["late"].ToString() + "\\" + NewDataRead["type"].ToString() + "\\" + NewDataRead["formid"].ToString() + "\\" + NewDataRead["DueDate"].ToString());

                            #region alternate colors
                            if (row_count % 2 == 0)
                            {
                                st.Background = new SolidColorBrush(Colors.AliceBlue);
                            }
                            #endregion alternate colors

                            row_count++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens PrintPage modally with both live grids plus an empty Grid, so printing works from
        /// whatever the last load built.
        /// </summary>
        private void PrintClick(object sender, EventArgs e)
        {
            
            Window pP = new PrintPage(MainGrid,SecondaryGrid,new Grid(),null,3);
            pP.ShowDialog();

        }
        /// <summary>
        /// Rebuilds the appraisee from the row Tag and opens the form viewer for that form.
        /// </summary>
        private void viewBtn_Click(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            StackPanel sp = (StackPanel)b.Parent;
            string[] tags = sp.Tag.ToString().Split('\\');
            // The constructor receives the Tag fields in the order 0 to 5, then 7, then 6, so late
            // is passed before med.
            appraisee employee = new appraisee(tags[0],tags[1], tags[2],tags[3],tags[4],tags[5],tags[7],tags[6]);
            // formid (index 9) and type (index 8) must be integer text, or Convert.ToInt32 throws
            // FormatException.
            Window view = new ViewAppraisalForm(Convert.ToInt32(tags[9]),1, Convert.ToInt32(tags[8]),6,employee);
            // The page's Parent is a Window only when the page is hosted directly in one.
            // Otherwise the cast gives null and the viewer opens without an owner. Show is
            // non-modal, so the grids are not reloaded here.
            view.Owner = this.Parent as Window;
            view.Show();
        }
        /// <summary>
        /// Deletes the row's form after confirmation, then rebuilds both grids.
        /// </summary>
        private void deleteBtn_Click(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            StackPanel sp = (StackPanel)b.Parent;
            string[] tags = sp.Tag.ToString().Split('\\');
            // MessageBoxResult.Cancel is the default button, so pressing Enter without choosing
            // keeps the form.
            MessageBoxResult rst = MessageBox.Show("Are you sure you want to delete "+ tags[0].ToString() + "'s form?", "Caution", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
            if (rst == MessageBoxResult.OK)
            {
                using (SQLiteConnection c = new SQLiteConnection("Data Source = AppraisalDB"))
                {
                    using (SQLiteCommand comm = new SQLiteCommand("PRAGMA foreign_keys=ON", c))
                    {
                        c.Open();
                        comm.ExecuteNonQuery();
                        // Only the forms table is touched, so this connection skips the employee
                        // attach and opens AppraisalDB by its literal connection string.
                        comm.CommandText = "Delete from forms where formid = @formid";
                        comm.Parameters.AddWithValue("@formid", tags[9]);
                        comm.ExecuteNonQuery();
                    }
                }
            }

            // Both grids are rebuilt even when the user cancelled.
            loadInProgress();
            loadCompleted();
        }

        /// <summary>
        /// Changes only this page's Cursor property, unlike the appraiser cells, which set the
        /// application-wide override.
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
        /// Colours an appraiser cell by its lowercased status. Only the exact value "submitted"
        /// gives green. Anything else, including "not done" and the empty string from a NULL
        /// status, gives red.
        /// </summary>
        private void CheckStatus(Grid tb, string status) 
        {
            if (status == "submitted")
            {
                tb.Background = new SolidColorBrush(Colors.Green);
            }
            else 
            {
               
                    tb.Background = new SolidColorBrush(Colors.Red);
                
            }
            // Opacity is set on the brush rather than its Color, so Background.ToString() still
            // reports "#FF008000" for green cells. Appraiser_hover and appraiseeClick depend on
            // that.
            tb.Background.Opacity = 0.2;
        }

        /// <summary>
        /// Rejects one appraiser's submission when a green cell is clicked. Red cells ignore the
        /// click.
        /// </summary>
        private void appraiseeClick(object sender, RoutedEventArgs e) 
        {
            Grid tb = sender as Grid;
            // tag[0] is the level and tag[1] the form id. For example, "2-42" targets level 2 of
            // form 42.
            string[] tag = tb.Tag.ToString().Split('-');
            if (tb.Background.ToString().Equals("#FF008000"))
            {
                MessageBoxResult result = MessageBox.Show("REJECT FORM? ", "ALERT", MessageBoxButton.OKCancel, MessageBoxImage.Stop, MessageBoxResult.Cancel);
                if (result == MessageBoxResult.OK)
                {
                    try
                    {
                        using (SQLiteConnection c = new SQLiteConnection(conn))
                        {
                            using (SQLiteCommand comm = new SQLiteCommand(SQLAttach, c))
                            {
                                comm.Parameters.AddWithValue("@employeesDb", EmployeesDbPath);
                                c.Open();
                                comm.ExecuteNonQuery();
                                comm.Parameters.Clear();
                                // Setting the status to 'Not Done' makes the in-progress filter
                                // true for that form. The form therefore moves from the completed
                                // grid to the in-progress grid on the reload below.
                                comm.CommandText = "update appraiser set status = 'Not Done' where formid = @formid and level = @level";
                                comm.Parameters.AddWithValue("@formid", tag[1]);
                                comm.Parameters.AddWithValue("@level", tag[0]);
                                comm.ExecuteNonQuery();
                            }
                        }
                        tb.Background = new SolidColorBrush(Colors.Orange);
                        tb.Background.Opacity = 0.2;
                        // Both grids are rebuilt because the form changes lists.
                        loadInProgress();
                        loadCompleted();
                    }
                    catch (Exception ex)
                    {
                        // Any database failure is shown as the full exception text, and the grids
                        // are left as they were.
                        MessageBox.Show(ex.ToString());
                    }
                }
            }
            
        }
        /// <summary>
        /// Reloads both grids from the database without changing any data.
        /// </summary>
        private void RefreshClick(object sender, EventArgs e)
        {
            loadInProgress();
            loadCompleted();
        }
        /// <summary>
        /// Opens the form editor for the row, and reloads both grids after it closes.
        /// </summary>
        private void editBtn_Click(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            StackPanel sp = (StackPanel)b.Parent;
            string[] tags = sp.Tag.ToString().Split('\\');
            // tags[10] is the raw DueDate text, so it is parsed with the same "yy-MM-dd" pattern
            // used when the rows were built.
            DateTime ObjDateTime = DateTime.ParseExact(tags[10], "yy-MM-dd", null);
            // The editor receives Tag fields 6, 5 and 7, the form id at 9, and the parsed due
            // date.
            EditForms formSetting = new EditForms(tags[6],tags[5],tags[7],tags[9],ObjDateTime);
            // ShowDialog blocks until the editor closes, so the reload below sees any changes it
            // saved.
            formSetting.ShowDialog();
            loadInProgress();
            loadCompleted();
        }
        
        /// <summary>
        /// Opens the creation dialog modally, then rebuilds only the in-progress grid. The
        /// completed grid is left as it was.
        /// </summary>
        private void CreateClick(object sender, EventArgs e)
        {
             CreateConfirmation formSetting = new CreateConfirmation();
            
            formSetting.ShowDialog();
            loadInProgress();
        }
    }
}
