/*
 * Builds the window that shows one appraisal form. It reads JSON settings, question wordings and
 * grading bands from text files, and queries the SQLite appraisal database with the employee
 * database attached. The constructor does all loading and layout in one pass. The appraiser query
 * fills Appraisers and appraiserString, and those two then filter the short-answer and open-ended
 * data queries. Their decrypted tables feed the MCQ, ECA, Comment, KAOR and Recommendation
 * controls stacked in MainGrid. TScore adds up each control's maximum score as it is placed.
 * Later, btn_click and computeGrades turn the earned Score into a total, a percentage and a
 * rating, which ReturnControlsToPrint and CreateBitmapFromVisual can then output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using System.IO;
using System.Data.SQLite;
using System.Data;
using PerformanceAppraisal.UserControls;

namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for ViewAppraisalForm.xaml
    /// </summary>
    public partial class ViewAppraisalForm : Window
    {
        /// <summary>
        /// Easy Access
        /// </summary>
        private string SQLAttach = "Attach Database '" + File.ReadAllText(@"..\EMPLOYEE_DB_Location.txt").Replace("'", "''") + @"' as employees";
        /// <summary>
        /// Never opened itself. Each using block builds its own connection from it, so the database
        /// file name lives in one place.
        /// </summary>
        private SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        /// <summary>
        /// Placeholders that the constructor replaces with blocks it adds to AppraisersGrid, and
        /// that computeGrades later overwrites. totalTxtBlk is replaced only for the current
        /// employee's row below level 4. percentTxtblk is replaced on every row, so it ends on the
        /// last row. RatingTxtblk is replaced only on rows below level 6.
        /// </summary>
        private TextBlock totalTxtBlk = new TextBlock(), percentTxtblk = new TextBlock(), RatingTxtblk = new TextBlock();
        /// <summary>
        /// Ends up holding the editable rating box of the last appraiser row at level 6 or above,
        /// if there is one.
        /// </summary>
        private TextBox RatingTxtBox = new TextBox();
        /// <summary>
        /// Score is reused. In the constructor it briefly holds each row's stored total for
        /// display; in computeGrades it is the earned sum. TScore is the sum of maximum scores of
        /// the question and section controls placed on the form, and is the divisor for the
        /// percentage.
        /// </summary>
        private double Score = 10, TScore = 0;
        private int FormType;
        private int level;
        private Recommendation reco;
        /// <summary>
        /// Employee ids of appraisers below level 4, in the level order of the appraiser query.
        /// This list is handed to MCQ, ECA and KAOR.
        /// </summary>
        private List<string> Appraisers = new List<string>();
        /// <summary>
        /// Appraiser name mapped to a numeric recommendation. A duplicate name or a non-numeric
        /// value makes Add throw; the error is swallowed, so the first entry for a name is the one
        /// kept.
        /// </summary>
        private Dictionary<string, int> recommendationList = new Dictionary<string, int>();
        /// <summary>
        /// Holds the ECA, Comment and KAOR controls for computeGrades to scan. Each element's exact
        /// type must be a key of typeDict, or the lookup there throws.
        /// </summary>
        private List<object> OpenEndedControlsList = new List<object>();
        /// <summary>
        /// Comma-separated, quoted id list that is pasted into SQL IN clauses. Seeding it with one
        /// entry keeps the clause valid even when no appraiser qualifies; with one appraiser A1 it
        /// reads '0000','A1'.
        /// </summary>
        private string appraiserString = "'0000'";
        /// <summary>
        /// computeGrades adds each grid's Tag to Score. A grid whose Tag is still null marks the
        /// form as not completed.
        /// </summary>
        private List<Grid> QuestionGrids = new List<Grid>();
        /// <summary>
        /// Form type mapped to numbered question categories, loaded from Questions.txt. The
        /// constructor makes one MCQ per entry of the current form type.
        /// </summary>
        private Dictionary<int, Dictionary<int, Categories>> QuestionWordings = JsonConvert.DeserializeObject<Dictionary<int, Dictionary<int, Categories>>>(File.ReadAllText("Questions.txt"));
        /// <summary>
        /// Grading bands per form type, loaded from Gradings.txt. The constructor copies the
        /// current form type's bands into grades.
        /// </summary>
        private Dictionary<int, Dictionary<int, grading>> FormGrading = JsonConvert.DeserializeObject<Dictionary<int, Dictionary<int, grading>>>(File.ReadAllText("Gradings.txt"));
        /// <summary>
        /// Bands keyed from 1 upward, and computeGrades reads them in key order. A gap in the keys,
        /// such as 1, 2, 4, makes grades[3] throw KeyNotFoundException.
        /// </summary>
        private Dictionary<int, grading> grades = new Dictionary<int, grading>();
        private DataTable shortendedQuestionDT = new DataTable();
        private DataTable OpenendedQuestionDT = new DataTable();
        /// <summary>
        /// Maps a control's exact runtime type to the small code that getStatement and
        /// computeGrades switch on. A subclass of one of these types would not be found and its
        /// lookup would throw.
        /// </summary>
        private Dictionary<Type, int> typeDict = new Dictionary<Type, int>()
        {
            { typeof(ECA), 0 },
            { typeof(Comment), 1 },
            { typeof(KAOR), 2 },
            { typeof(Recommendation), 3 }
        };

        /// <summary>
        /// Starts false. Only computeGrades changes it, and only when level is below 4.
        /// </summary>
        public bool HasCompleted { get; set; }

        /// <summary>
        /// Does all loading and layout. formid and sessionid are written straight into the SQL
        /// text. FormType picks the questions, the grading bands and the layout branch, and level
        /// picks which appraisers' rows and sections appear. A FormType missing from Gradings.txt
        /// or Questions.txt throws KeyNotFoundException.
        /// </summary>
        public ViewAppraisalForm(int formid, int sessionid, int FormType, int level, appraisee appraiseeOBJ)
        {
            InitializeComponent();
            // The height fills the maximized screen height minus 10 at the top edge. Left is
            // placed so that an 800-wide window sits centred; on a 1920-wide screen Left becomes
            // 560.
            Height = SystemParameters.MaximizedPrimaryScreenHeight - 10;
            Top = 0;
            Left = SystemParameters.MaximizedPrimaryScreenWidth / 2 - 400;
            MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            Dictionary<string, int> fontMappings = new Dictionary<string, int>();
            // Settings.txt maps an employee id to a font-size choice, read below through
            // employee.EMPID.
            var path = @"Settings.txt";
            string jsonstring = File.ReadAllText(path);
            fontMappings = JsonConvert.DeserializeObject<Dictionary<string, int>>(jsonstring);

            int appraiseeFontSize = 0;
            int textboxSize = 16;
            int normalSize = 14;

            // This block only reads the session name for the window title. CommandText is replaced
            // before anything runs, so the attach statement is not executed here.
            using (SQLiteConnection connection = new SQLiteConnection(conn))
            {
                using (SQLiteCommand cmd = new SQLiteCommand(SQLAttach, connection))
                {
                    connection.Open();
                    cmd.CommandText = "select name from session where sessionid = " + sessionid;
                    // When no session row matches, ExecuteScalar gives null and ToString throws.
                    // The catch swallows that, leaving whatever title the XAML set.
                    try
                    {
                        Title = cmd.ExecuteScalar().ToString();
                    }
                    catch
                    {

                    }
                }
            }

            // The key is employee.EMPID. When it is missing, appraiseeFontSize stays 0 and the
            // switch below falls to the default sizes.
            if (fontMappings.ContainsKey(employee.EMPID))
            {
                appraiseeFontSize = fontMappings[employee.EMPID];
            }

            // Choice 1 gives small text (14/12), choice 3 gives large text (20/16), and 2, 0 or
            // any other value gives medium (16/14). Each case also sets the header row heights to
            // match.
            switch (appraiseeFontSize)
            {
                case 1:
                    textboxSize = 14;
                    FormGrid.RowDefinitions[0].Height = new GridLength(108, GridUnitType.Pixel);
                    FinalComments.RowDefinitions[0].Height = new GridLength(30, GridUnitType.Pixel);
                    Commenttxtbox.FontSize = 12;
                    normalSize = 12;
                    break;

                case 2:
                default:
                    textboxSize = 16;
                    FormGrid.RowDefinitions[0].Height = new GridLength(118, GridUnitType.Pixel);
                    FinalComments.RowDefinitions[0].Height = new GridLength(35, GridUnitType.Pixel);
                    Commenttxtbox.FontSize = 14;
                    normalSize = 14;
                    break;

                case 3:
                    textboxSize = 20;
                    FormGrid.RowDefinitions[0].Height = new GridLength(145, GridUnitType.Pixel);
                    FinalComments.RowDefinitions[0].Height = new GridLength(40, GridUnitType.Pixel);
                    Commenttxtbox.FontSize = 16;
                    normalSize = 16;
                    break;

            }

            // Copies the chosen size onto every header label and value.
            AppraiseeDeptlbl.FontSize = textboxSize;
            AppraiseeDepttxt.FontSize = textboxSize;
            AppraiseeJoinlbl.FontSize = textboxSize;
            AppraiseeJointxt.FontSize = textboxSize;
            AppraiseeNamelbl.FontSize = textboxSize;
            AppraiseeNametxt.FontSize = textboxSize;
            AppraiseeRolelbl.FontSize = textboxSize;
            AppraiseeRoletxt.FontSize = textboxSize;
            Appraiserlbl.FontSize = textboxSize;
            TotalLbl.FontSize = textboxSize;
            Percentlbl.FontSize = textboxSize;
            Ratinglbl.FontSize = textboxSize;
            TitleTxt.FontSize = textboxSize;
            LastPromolbl.FontSize = textboxSize;
            LastPromoTxt.FontSize = textboxSize;

            // The handler attached to Closing is the empty local function at the end of this
            // constructor, so closing is never cancelled.
            HasCompleted = false;
            Closing += OnWindowClosing;
            this.FormType = FormType;
            // Throws KeyNotFoundException when FormType has no grading entry.
            grades = FormGrading[FormType];
            this.level = level;
            AppraiseeNametxt.Text = appraiseeOBJ.name;
            AppraiseeDepttxt.Text = appraiseeOBJ.dept;
            AppraiseeJointxt.Text = appraiseeOBJ.joined;
            AppraiseeRoletxt.Text = appraiseeOBJ.role;
            LastPromoTxt.Text = appraiseeOBJ.lastpromoDate;

            // Takes the sixth to eighth properties that GetProperties returns for appraisee. Each
            // one is shown in red as NAME: value. A null property value throws at ToString.
            var attendanceHeads = typeof(appraisee).GetProperties();
            for (int i = 5; i <= 7; i++)
            {
                TextBlock block = new TextBlock();
                block.FontSize = textboxSize;
                block.Foreground = new SolidColorBrush(Colors.Red);
                block.Text = attendanceHeads[i].Name.ToUpper() + ": " + attendanceHeads[i].GetValue(appraiseeOBJ).ToString() + "   ";
                AttendanceStack.Children.Add(block);

            }

            // This block runs SQLAttach first, so the employees table is available to the
            // open-ended query further down on the same connection.
            using (SQLiteConnection connection = new SQLiteConnection(conn))
            {
                using (SQLiteCommand cmd = new SQLiteCommand(SQLAttach, connection))
                {
                    connection.Open();
                    cmd.ExecuteNonQuery();
                    // Selects one row per appraiser of this form, ordered by level. Below level 6,
                    // appraisers at the viewer's own level are included: level 3 shows levels 1 to
                    // 3. From level 6 on, only lower levels are included: level 6 shows 1 to 5.
                    if (level < 6)
                    {
                        cmd.CommandText = @"select distinct e.appraiseremp,e.formid,e.name,e.level,e.total,e.Percentage,e.rating,e.comments,e.recommendation from appraiser e 
 where e.appraiserEMP in (select appraiserEMP from appraiser where formid = " + formid + @" and level <=" + level + ") and e.formid = " + formid + @" group by e.appraiseremp order by e.level";
                    }
                    else
                    {
                        cmd.CommandText = @"select distinct e.appraiseremp,e.formid,e.name,e.level,e.total,e.Percentage,e.rating,e.comments,e.recommendation from appraiser e 
 where e.appraiserEMP in (select appraiserEMP from appraiser where formid = " + formid + @" and level <" + level + ") and e.formid = " + formid + @" group by e.appraiseremp order by e.level";
                    }
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // Each appraiser record gets the next AppraisersGrid row starting at 1, so
                        // this loop never writes into row 0.
                        int index = 1;
                        while (reader.Read())
                        {


                            // Only appraisers below level 4 feed Appraisers and appraiserString,
                            // so only their answers reach the question and section controls.
                            if (Convert.ToInt32(reader[3]) < 4)
                            {
                                Appraisers.Add(reader[0].ToString());
                                appraiserString += ",'" + reader[0].ToString().Replace("'", "''") + "'";
                            }

                            // Each stored field goes through the same pattern. Decrypt is tried,
                            // and if it throws, the raw text is used, so both encrypted and plain
                            // values display.
                            string recommend = reader[8].ToString();
                            try
                            {
                                recommend = DataEncrypt.Decrypt(reader[8].ToString(), DataEncrypt.pass);
                            }
                            catch
                            {
                                recommend = reader[8].ToString();
                            }

                            // A non-numeric recommendation or a repeated name throws here and is
                            // skipped without adding anything.
                            try
                            {
                                recommendationList.Add(reader[2].ToString(), Convert.ToInt32(recommend));
                            }
                            catch (Exception)
                            {
                            }

                            TextBlock lbl = new TextBlock();
                            lbl.Text = reader[2].ToString();
                            lbl.FontSize = textboxSize;
                            lbl.FontWeight = FontWeights.Bold;
                            lbl.VerticalAlignment = VerticalAlignment.Center;
                            lbl.HorizontalAlignment = HorizontalAlignment.Center;
                            lbl.TextAlignment = TextAlignment.Center;
                            lbl.TextTrimming = TextTrimming.CharacterEllipsis;
                            lbl.Margin = new Thickness(0, 0, 0, 0);


                            TextBlock totalTxtblk = new TextBlock();
                            string total = reader[4].ToString();
                            try
                            {
                                total = DataEncrypt.Decrypt(reader[4].ToString(), DataEncrypt.pass);
                            }
                            catch
                            {
                                total = reader[4].ToString();
                            }
                            // A blank total shows as 0. Any other value must parse as an integer,
                            // because this conversion is not inside a try.
                            if (String.IsNullOrWhiteSpace(total))
                            {
                                Score = 0;

                            }
                            else
                            {
                                Score = Convert.ToInt32(total);
                            }
                            totalTxtblk.Text = Score.ToString();
                            totalTxtblk.FontSize = textboxSize;
                            totalTxtblk.FontWeight = FontWeights.Bold;
                            totalTxtblk.VerticalAlignment = VerticalAlignment.Center;
                            totalTxtblk.HorizontalAlignment = HorizontalAlignment.Center;
                            totalTxtblk.TextAlignment = TextAlignment.Center;
                            totalTxtblk.TextTrimming = TextTrimming.CharacterEllipsis;
                            totalTxtblk.Margin = new Thickness(0, 0, 0, 0);

                            string percent = reader[5].ToString();
                            try
                            {
                                percent = DataEncrypt.Decrypt(reader[5].ToString(), DataEncrypt.pass);
                            }
                            catch
                            {
                                percent = reader[5].ToString();
                            }
                            // A new block every row. The field therefore ends up pointing at the
                            // last row's percentage, which is the one computeGrades rewrites.
                            percentTxtblk = new TextBlock();
                            if (String.IsNullOrWhiteSpace(percent))
                            {
                                percentTxtblk.Text = "0%";
                            }
                            else
                            {
                                percentTxtblk.Text = percent;
                            }
                            percentTxtblk.FontSize = textboxSize;
                            percentTxtblk.FontWeight = FontWeights.Bold;
                            percentTxtblk.VerticalAlignment = VerticalAlignment.Center;
                            percentTxtblk.HorizontalAlignment = HorizontalAlignment.Center;
                            percentTxtblk.TextAlignment = TextAlignment.Center;
                            percentTxtblk.TextTrimming = TextTrimming.CharacterEllipsis;
                            percentTxtblk.Margin = new Thickness(0, 0, 0, 0);

                            AppraisersGrid.Children.Add(lbl);
                            AppraisersGrid.Children.Add(totalTxtblk);
                            AppraisersGrid.Children.Add(percentTxtblk);

                            // Rows below level 6 show the rating as a TextBlock in column 4 and
                            // become the field computeGrades writes to. Rows at level 6 or above
                            // get a TextBox instead. Either way, a blank rating shows as E.
                            if (Convert.ToInt32(reader[3]) < 6)
                            {
                                string rating = reader[6].ToString();
                                try
                                {
                                    rating = DataEncrypt.Decrypt(reader[6].ToString(), DataEncrypt.pass);
                                }
                                catch
                                {
                                    rating = reader[6].ToString();
                                }
                                RatingTxtblk = new TextBlock();
                                if (!String.IsNullOrWhiteSpace(rating))
                                {

                                    RatingTxtblk.Text = rating;
                                }
                                else
                                {
                                    RatingTxtblk.Text = "E";
                                }
                                RatingTxtblk.FontSize = textboxSize;
                                RatingTxtblk.FontWeight = FontWeights.Bold;
                                RatingTxtblk.VerticalAlignment = VerticalAlignment.Center;
                                RatingTxtblk.HorizontalAlignment = HorizontalAlignment.Center;
                                RatingTxtblk.TextAlignment = TextAlignment.Center;
                                RatingTxtblk.TextTrimming = TextTrimming.CharacterEllipsis;
                                RatingTxtblk.Margin = new Thickness(0, 0, 0, 0);
                                AppraisersGrid.Children.Add(RatingTxtblk);
                                Grid.SetColumn(RatingTxtblk, 4);
                                Grid.SetRow(RatingTxtblk, index);
                            }
                            else
                            {
                                string rating = reader[6].ToString();
                                try
                                {
                                    rating = DataEncrypt.Decrypt(reader[6].ToString(), DataEncrypt.pass);
                                }
                                catch
                                {
                                    rating = reader[6].ToString();
                                }
                                // This local shadows the RatingTxtblk field inside the block only;
                                // the field keeps its previous value.
                                TextBox RatingTxtblk = new TextBox();
                                if (!String.IsNullOrWhiteSpace(rating))
                                {

                                    RatingTxtblk.Text = rating;
                                }
                                else
                                {
                                    RatingTxtblk.Text = "E";
                                }
                                RatingTxtblk.FontSize = textboxSize;
                                RatingTxtblk.FontWeight = FontWeights.Bold;
                                RatingTxtblk.VerticalAlignment = VerticalAlignment.Center;
                                RatingTxtblk.HorizontalAlignment = HorizontalAlignment.Center;
                                RatingTxtblk.TextAlignment = TextAlignment.Center;
                                RatingTxtblk.Margin = new Thickness(0, 0, 0, 0);
                                RatingTxtBox = RatingTxtblk;
                                RatingTxtBox.MinWidth = 50;
                                AppraisersGrid.Children.Add(RatingTxtBox);
                                Grid.SetColumn(RatingTxtBox, 4);
                                Grid.SetRow(RatingTxtBox, index);
                            }

                            // The name, total and percentage go in columns 1 to 3 of the same row
                            // as the rating.
                            Grid.SetColumn(lbl, 1);
                            Grid.SetRow(lbl, index);
                            Grid.SetColumn(totalTxtblk, 2);
                            Grid.SetRow(totalTxtblk, index);
                            Grid.SetColumn(percentTxtblk, 3);
                            Grid.SetRow(percentTxtblk, index);

                            // Only the current employee's row below level 4 becomes the total that
                            // computeGrades updates. Without such a row, computeGrades writes to
                            // the unattached placeholder block.
                            if (reader[0].ToString() == employee.EMPID && Convert.ToInt32(reader[3]) < 4)
                            {
                                totalTxtBlk = totalTxtblk;
                            }

                            string finalComment = reader[7].ToString();
                            try
                            {
                                finalComment = DataEncrypt.Decrypt(reader[7].ToString(), DataEncrypt.pass);
                            }
                            catch
                            {
                                finalComment = reader[7].ToString();
                            }
                            // The current employee's own comment is loaded into the editable
                            // Commenttxtbox. Other appraisers' non-blank comments are appended to
                            // stackPanel as a bold name line followed by the comment.
                            if (reader[0].ToString() == employee.EMPID) //its user
                            {
                                Commenttxtbox.Text = finalComment;
                            }
                            else
                            {
                                if (!String.IsNullOrWhiteSpace(finalComment)) //the string is not empty
                                {
                                    TextBlock txtblk = new TextBlock();
                                    txtblk.FontSize = normalSize;
                                    Run firstLine = new Run();
                                    firstLine.Text = reader[2].ToString() + ":\n";
                                    firstLine.FontWeight = FontWeights.Bold;
                                    firstLine.FontSize = normalSize;
                                    Run secondLine = new Run();
                                    secondLine.Text = finalComment + "\n";
                                    secondLine.FontSize = normalSize;

                                    txtblk.Inlines.Add(firstLine);
                                    txtblk.Inlines.Add(secondLine);
                                    txtblk.TextWrapping = TextWrapping.WrapWithOverflow;
                                    stackPanel.Children.Add(txtblk);
                                }
                            }
                            // Advances for every record, including those at level 4 or above, so
                            // the rows stay one per record.
                            index++;
                        }
                    }

                    // Fetches short-answer data from the appraisers in appraiserString, with each
                    // appraiser's level. Results are ordered by question, then level, so each
                    // question's answers come in appraiser order.
                    cmd.CommandText = @"select  e.formid,e.appraiser,e.Question,e.Data,a.level from shortendeddata e
 left join appraiser a on a.appraiserEMP = e.appraiserEMP 
 where e.appraiserEMP in (" + appraiserString + ") and e.formid = " + formid + " and a.formid = " + formid + " " + @" 
             order by e.question asc,a.level asc";
                    using (SQLiteDataAdapter sda = new SQLiteDataAdapter(cmd))
                    {
                        sda.Fill(shortendedQuestionDT);
                    }
                    // Column 3 is the Data field. It is decrypted in place; values that fail to
                    // decrypt stay as read.
                    foreach (DataRow row in shortendedQuestionDT.Rows)
                    {
                        try
                        {
                            row.SetField<string>(3, DataEncrypt.Decrypt(row[3].ToString(), DataEncrypt.pass));
                        }
                        catch { }
                    }

                    // The @empid parameter puts the current employee's own open-ended answers
                    // alongside the appraisers'. The join to the attached employees table supplies
                    // each writer's name.
                    cmd.Parameters.AddWithValue("@empid", employee.EMPID);
                    cmd.CommandText = "Select data,section,question,es.name,a.appraiseremp,e.level from openendeddata a left join appraiser e on e.appraiseremp = a.appraiseremp left join employees es on es.emp = e.appraiseremp where a.appraiseremp in (@empid," + appraiserString + ")and a.formid = " + formid + "  and e.formid = " + formid + " Order by section asc,question asc ,e.level asc";
                    using (SQLiteDataAdapter sda = new SQLiteDataAdapter(cmd))
                    {
                        sda.Fill(OpenendedQuestionDT);
                    }
                    // Column 0 is the data field, decrypted in place the same way as above.
                    foreach (DataRow row in OpenendedQuestionDT.Rows)
                    {
                        try
                        {
                            row.SetField<string>(0, DataEncrypt.Decrypt(row[0].ToString(), DataEncrypt.pass));
                        }
                        catch { }
                    }
                }
            }
            // barPos is the next free MainGrid row. Each MCQ gets a new Auto row, and its
            // largestScore is added to TScore.
            int barPos = 0;
            foreach (var o in QuestionWordings[FormType])
            {

                MCQ MCQ1 = new MCQ(Appraisers, o, shortendedQuestionDT, barPos);
                TScore += MCQ1.largestScore;
                MainGrid.Children.Add(MCQ1);
                RowDefinition gridRow = new RowDefinition();
                gridRow.Height = new GridLength(1, GridUnitType.Auto);
                MainGrid.RowDefinitions.Add(gridRow);
                Grid.SetRow(MCQ1, barPos);
                Grid.SetColumn(MCQ1, 0);
                barPos += 1;


            }
            #region form
            // Types 1, 2 and 5 to 10 add ECA, four Comment sections, Recommendation and
            // FinalComments. Types 3 and 4 add KAOR and ECA, and the Comment sections and
            // Recommendation only above level 1. Any other FormType gets only the MCQs.
            switch (FormType)
            {
                #region A
                case 1:
                case 2:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    // Reserves eight Auto rows. This branch uses seven: ECA, four comments,
                    // recommendation and final comments.
                    for (int i = 0; i <= 7; i++)
                    {
                        RowDefinition gridRow = new RowDefinition();
                        gridRow.Height = new GridLength(1, GridUnitType.Auto);
                        MainGrid.RowDefinitions.Add(gridRow);
                    }

                    // Rows for section 1. CopyToDataTable throws on an empty sequence, so the Any
                    // check keeps an empty, column-less table in that case.
                    var firstcomment = from a in OpenendedQuestionDT.AsEnumerable()
                                       where a.Field<int>("section") == 1
                                       select a;
                    DataTable FirstSection = new DataTable();
                    if (firstcomment.Any())
                    {
                        FirstSection = firstcomment.CopyToDataTable();
                    }

                    ECA ComFirstSection = new ECA(formid.ToString(), FirstSection, level, FormType, Appraisers, true, appraiseeFontSize);
                    // The ECA section's maximum counts toward the total; the Comment sections
                    // below add nothing to TScore.
                    TScore += ComFirstSection.MaxScore;
                    OpenEndedControlsList.Add(ComFirstSection);
                    MainGrid.Children.Add(ComFirstSection);
                    Grid.SetRow(ComFirstSection, barPos);
                    Grid.SetColumn(ComFirstSection, 0);
                    ComFirstSection.Margin = new Thickness(0, 0, 0, 20);
                    barPos += 1;

                    var strength = from a in OpenendedQuestionDT.AsEnumerable()
                                   where a.Field<int>("section") == 2
                                   select a;
                    DataTable StrengthSection = new DataTable();
                    if (strength.Any())
                    {
                        StrengthSection = strength.CopyToDataTable();
                    }
                    // Each Comment gets its title, the form id as text, and its section number,
                    // which matches the filter above.
                    Comment stre = new Comment("Strength", formid.ToString(), 2, StrengthSection, level, FormType, true, appraiseeFontSize);
                    Grid.SetRow(stre, barPos);
                    Grid.SetColumn(stre, 0);
                    stre.Margin = new Thickness(0, 0, 0, 20);
                    MainGrid.Children.Add(stre);
                    barPos += 1;
                    OpenEndedControlsList.Add(stre);

                    var weakness = from a in OpenendedQuestionDT.AsEnumerable()
                                   where a.Field<int>("section") == 3
                                   select a;
                    DataTable WeaknessSection = new DataTable();
                    if (weakness.Any())
                    {
                        WeaknessSection = weakness.CopyToDataTable();
                    }


                    Comment wea = new Comment("Weaknesses", formid.ToString(), 3, WeaknessSection, level, FormType, true, appraiseeFontSize);
                    MainGrid.Children.Add(wea);
                    Grid.SetRow(wea, barPos);
                    Grid.SetColumn(wea, 0);
                    wea.Margin = new Thickness(0, 0, 0, 20);
                    barPos += 1;
                    OpenEndedControlsList.Add(wea);

                    var development = from a in OpenendedQuestionDT.AsEnumerable()
                                      where a.Field<int>("section") == 4
                                      select a;
                    DataTable DevelopmentSection = new DataTable();
                    if (development.Any())
                    {
                        DevelopmentSection = development.CopyToDataTable();
                    }


                    Comment dev = new Comment("Development Plan", formid.ToString(), 4, DevelopmentSection, level, FormType, true, appraiseeFontSize);
                    MainGrid.Children.Add(dev);
                    Grid.SetRow(dev, barPos);
                    dev.Margin = new Thickness(0, 0, 0, 20);
                    Grid.SetColumn(dev, 0);
                    barPos += 1;
                    OpenEndedControlsList.Add(dev);

                    var training = from a in OpenendedQuestionDT.AsEnumerable()
                                   where a.Field<int>("section") == 5
                                   select a;
                    DataTable TrainingSection = new DataTable();
                    if (training.Any())
                    {
                        TrainingSection = training.CopyToDataTable();
                    }



                    Comment train = new Comment("Training/Improvement Plan", formid.ToString(), 5, TrainingSection, level, FormType, true, appraiseeFontSize);
                    Grid.SetRow(train, barPos);
                    train.Margin = new Thickness(0, 0, 0, 20);
                    Grid.SetColumn(train, 0);
                    MainGrid.Children.Add(train);
                    barPos += 1;
                    OpenEndedControlsList.Add(train);


                    // Built from recommendationList. It is not added to OpenEndedControlsList, so
                    // computeGrades never reads it.
                    reco = new Recommendation(recommendationList, level, FormType, true, appraiseeFontSize);
                    Grid.SetRow(reco, barPos);
                    reco.Margin = new Thickness(0, 0, 0, 20);
                    Grid.SetColumn(reco, 0);
                    MainGrid.Children.Add(reco);
                    barPos += 1;

                    // FinalComments is declared in XAML and is moved here to the row after the
                    // last section.
                    Grid.SetRow(FinalComments, barPos);
                    Grid.SetColumn(FinalComments, 0);
                    FinalComments.Margin = new Thickness(0, 0, 0, 20);
                    barPos += 1;

                    break;
                #endregion
                #region B
                case 3:
                case 4:

                    // Eight rows match the largest case here: KAOR, ECA, four comments,
                    // recommendation and final comments when level is above 1.
                    for (int i = 0; i <= 7; i++)
                    {
                        RowDefinition gridRow = new RowDefinition();
                        gridRow.Height = new GridLength(1, GridUnitType.Auto);
                        MainGrid.RowDefinitions.Add(gridRow);
                    }

                    var kaorRows = from a in OpenendedQuestionDT.AsEnumerable()
                               where a.Field<int>("section") == 6
                               select a;
                    DataTable KAORSection = new DataTable();
                    if (kaorRows.Any())
                    {
                        KAORSection = kaorRows.CopyToDataTable();
                    }


                    // KAOR covers section 6 and is given a maximum of 50. The same 50 is added to
                    // TScore by hand on the next line, so the two numbers must change together.
                    KAOR kaor = new KAOR(formid.ToString(), 6, KAORSection, level, null, 50, Appraisers, appraiseeFontSize, true);
                    TScore += 50;
                    MainGrid.Children.Add(kaor);
                    Grid.SetRow(kaor, barPos);
                    Grid.SetColumn(kaor, 0);
                    kaor.Margin = new Thickness(0, 0, 0, 20);
                    barPos += 1;

                    var secondFirstcomment = from a in OpenendedQuestionDT.AsEnumerable()
                                             where a.Field<int>("section") == 1
                                             select a;
                    DataTable secFirstSection = new DataTable();
                    if (secondFirstcomment.Any())
                    {
                        secFirstSection = secondFirstcomment.CopyToDataTable();
                    }

                    ECA secComFirstSection = new ECA(formid.ToString(), secFirstSection, level, FormType, Appraisers, true, appraiseeFontSize);
                    TScore += secComFirstSection.MaxScore;
                    OpenEndedControlsList.Add(secComFirstSection);
                    MainGrid.Children.Add(secComFirstSection);
                    Grid.SetRow(secComFirstSection, barPos);
                    Grid.SetColumn(secComFirstSection, 0);
                    secComFirstSection.Margin = new Thickness(0, 0, 0, 20);
                    barPos += 1;

                    // At level 1, only KAOR, ECA and FinalComments appear for these form types.
                    if (level > 1)
                    {

                        var secondstrength = from a in OpenendedQuestionDT.AsEnumerable()
                                             where a.Field<int>("section") == 2
                                             select a;
                        DataTable secStrengthSection = new DataTable();
                        if (secondstrength.Any())
                        {
                            secStrengthSection = secondstrength.CopyToDataTable();
                        }

                        Comment secstre = new Comment("Strength", formid.ToString(), 2, secStrengthSection, level, FormType, true, appraiseeFontSize);
                        Grid.SetRow(secstre, barPos);
                        Grid.SetColumn(secstre, 0);
                        secstre.Margin = new Thickness(0, 0, 0, 20);
                        MainGrid.Children.Add(secstre);
                        barPos += 1;
                        OpenEndedControlsList.Add(secstre);

                        var secondweakness = from a in OpenendedQuestionDT.AsEnumerable()
                                             where a.Field<int>("section") == 3
                                             select a;
                        DataTable secWeaknessSection = new DataTable();
                        if (secondweakness.Any())
                        {
                            secWeaknessSection = secondweakness.CopyToDataTable();
                        }


                        Comment secwea = new Comment("Weaknesses", formid.ToString(), 3, secWeaknessSection, level, FormType, true, appraiseeFontSize);
                        MainGrid.Children.Add(secwea);
                        Grid.SetRow(secwea, barPos);
                        Grid.SetColumn(secwea, 0);
                        secwea.Margin = new Thickness(0, 0, 0, 20);
                        barPos += 1;
                        OpenEndedControlsList.Add(secwea);

                        var seconddevelopment = from a in OpenendedQuestionDT.AsEnumerable()
                                                where a.Field<int>("section") == 4
                                                select a;
                        DataTable secDevelopmentSection = new DataTable();
                        if (seconddevelopment.Any())
                        {
                            secDevelopmentSection = seconddevelopment.CopyToDataTable();
                        }


                        Comment secdev = new Comment("Development Plan", formid.ToString(), 4, secDevelopmentSection, level, FormType, true, appraiseeFontSize);
                        MainGrid.Children.Add(secdev);
                        Grid.SetRow(secdev, barPos);
                        secdev.Margin = new Thickness(0, 0, 0, 20);
                        Grid.SetColumn(secdev, 0);
                        barPos += 1;
                        OpenEndedControlsList.Add(secdev);

                        var secondtraining = from a in OpenendedQuestionDT.AsEnumerable()
                                             where a.Field<int>("section") == 5
                                             select a;
                        DataTable secTrainingSection = new DataTable();
                        if (secondtraining.Any())
                        {
                            secTrainingSection = secondtraining.CopyToDataTable();
                        }



                        Comment sectrain = new Comment("Training/Improvement Plan", formid.ToString(), 5, secTrainingSection, level, FormType, true, appraiseeFontSize);
                        Grid.SetRow(sectrain, barPos);
                        sectrain.Margin = new Thickness(0, 0, 0, 20);
                        Grid.SetColumn(sectrain, 0);
                        MainGrid.Children.Add(sectrain);
                        barPos += 1;
                        OpenEndedControlsList.Add(sectrain);

                        reco = new Recommendation(recommendationList, level, FormType, true, appraiseeFontSize);
                        Grid.SetRow(reco, barPos);
                        reco.Margin = new Thickness(0, 0, 0, 20);
                        Grid.SetColumn(reco, 0);
                        MainGrid.Children.Add(reco);
                        barPos += 1;

                    }
                    // Added after the Comment sections, so KAOR is the last entry computeGrades
                    // visits.
                    OpenEndedControlsList.Add(kaor);
                    Grid.SetRow(FinalComments, barPos);
                    Grid.SetColumn(FinalComments, 0);
                    FinalComments.Margin = new Thickness(0, 0, 0, 20);
                    barPos += 1;
                    break;
                    #endregion
            }
            #endregion
            // Appends the maximum score to the label text; a maximum of 150 gives Total(150) if
            // the label reads Total.
            TotalLbl.Text = TotalLbl.Text + "(" + TScore + ")";

            // Empty closing handler; it does not cancel the close.
            void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs ho)
            {
            }
        }

        private void Print(object sender, RoutedEventArgs e)
        {
    
        }

        /// <summary>
        /// Renders target at 96 DPI into a PNG written to fileName and returns its Uri. A null
        /// target or an empty name returns null. fileName must be an absolute path, or new Uri
        /// throws.
        /// </summary>
        public static Uri CreateBitmapFromVisual(Visual target, string fileName)
        {
            if (target == null || string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            // The bounds are truncated to whole pixels. The content is drawn from the origin, so
            // bounds at (10,10) of size 200x100 give a 200x100 image with no offset.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
            RenderTargetBitmap renderTarget = new RenderTargetBitmap((Int32)bounds.Width, (Int32)bounds.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            DrawingVisual visual = new DrawingVisual();

            using (DrawingContext context = visual.RenderOpen())
            {
                VisualBrush visualBrush = new VisualBrush(target);
                context.DrawRectangle(visualBrush, null, new Rect(new System.Windows.Point(), bounds.Size));
            }

            renderTarget.Render(visual);
            PngBitmapEncoder bitmapEncoder = new PngBitmapEncoder();
            bitmapEncoder.Frames.Add(BitmapFrame.Create(renderTarget));
            using (Stream stm = File.Create(fileName))
            {
                bitmapEncoder.Save(stm);
                Uri url = new Uri(fileName);
                return url;
            }
        }

        /// <summary>
        /// Dispatches on typeDict. A Comment gets num + 1 as its argument. Recommendation, code 3,
        /// falls through to null, and a type missing from typeDict throws KeyNotFoundException.
        /// </summary>
        private string getStatement(object obj, int num)
        {
            switch (typeDict[obj.GetType()])
            {
                case 0:
                    ECA general = obj as ECA;
                    return general.CreateInsertStatement();
                case 1:
                    Comment c = obj as Comment;
                    return c.CreateInsertStatement(num + 1);
                case 2:
                    KAOR k = obj as KAOR;
                    return k.CreateInsertStatement();
            }
            return null;
        }

        /// <summary>
        /// The clicked button sits in a Grid inside the option Grid. The handler clears the
        /// backgrounds of every button in the option Grid's child grids and stores this button's
        /// content as the option Grid's Tag. It then recomputes and highlights the choice. The Tag
        /// is set before computeGrades so the new choice is counted, and the content must be an
        /// integer for computeGrades to convert it.
        /// </summary>
        private void btn_click(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            Grid grd = (Grid)btn.Parent;
            Grid FinalGrd = (Grid)grd.Parent;
            List<Grid> grids = new List<Grid>();
            List<Control> buttons = new List<Control>();

            foreach (var child in FinalGrd.Children)
            {
                if (child.GetType() == typeof(Grid))
                {
                    grids.Add(child as Grid);
                }
            }

            foreach (var g in grids) //remove other marks to two gird
            {
                foreach (var c in g.Children)
                {
                    if (c.GetType() == typeof(Button))
                    {
                        buttons.Add(c as Control);
                    }
                }
            }

            foreach (var ctrl in buttons)
            {
                ctrl.Background = new SolidColorBrush(Colors.Transparent);
            }

            FinalGrd.Tag = btn.Content.ToString();
            computeGrades();
            btn.Background = new SolidColorBrush(Colors.Yellow);
        }

        /// <summary>
        /// Does nothing at level 4 or above. Otherwise it sums question-grid tags and section
        /// totals, and rounds Score / TScore * 100 to two decimals. For example, 120 of 150 gives
        /// 80.
        /// </summary>
        public void computeGrades()
        {

            if (level < 4)
            {
                Score = 0;
                double num = 0;
                HasCompleted = true;
                foreach (Grid grd in QuestionGrids)
                {
                    if (grd.Tag != null)//then the grid has been filled
                    {
                        Score += Convert.ToInt32(grd.Tag);
                    }
                    else
                    {
                        HasCompleted = false;
                    }
                }

                switch (FormType)
                {
                    case 1:
                    case 2:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        // For types 1, 2 and 5 to 10, only ECA totals count; Comment controls are
                        // passed over. A total that does not convert to an integer is skipped.
                        for (int i = 0; i < OpenEndedControlsList.Count; i++)
                        {
                            int index = typeDict[OpenEndedControlsList[i].GetType()];
                            if (index == 0)
                            {
                                ECA e = OpenEndedControlsList[i] as ECA;
                                string total = e.countTotal();
                                try
                                {
                                    int val = Convert.ToInt32(total);
                                    Score += val;
                                }
                                catch
                                {

                                }
                            }
                        }
                        break;
                    case 3:
                    case 4:
                        // For types 3 and 4, both ECA and KAOR totals count, with non-integer
                        // totals skipped.
                        foreach (var v in OpenEndedControlsList)
                        {
                            int index = typeDict[v.GetType()];
                            switch (index)
                            {
                                case 0:
                                    ECA e = v as ECA;
                                    string total = e.countTotal();
                                    try
                                    {
                                        int value = Convert.ToInt32(total);
                                        Score += value;
                                    }
                                    catch
                                    {

                                    }
                                    break;


                                case 2:
                                    KAOR k = v as KAOR;
                                    string ktotal = k.countTotal();
                                    try
                                    {
                                        int kvalue = Convert.ToInt32(ktotal);
                                        Score += kvalue;
                                    }
                                    catch
                                    {

                                    }
                                    break;
                            }
                        }
                        break;

                }
                // A TScore of 0 gives NaN or Infinity. Every band comparison below is then false,
                // so the rating stays E.
                num = Math.Round(Score / TScore * 100, 2);
                string rating = "E";
                // Takes the first band, by key, whose score plus 1 exceeds the percentage. With
                // bands 49, 79 and 100, a result of 80 fails 50 and 80 and matches 101, taking
                // band 3's rating, while 79.5 lands in band 2. When no band matches, the rating
                // stays E.
                for (int i = 1; i <= grades.Count; i++)
                {
                    grading g = grades[i];
                    if (num < (g.score + 1))
                    {
                        rating = g.rating;
                        break;
                    }
                }
                // Writes to the blocks chosen in the constructor: the current employee's total,
                // and the last row's percentage and rating.
                totalTxtBlk.Text = Score.ToString();
                percentTxtblk.Text = num.ToString() + "%";
                RatingTxtblk.Text = rating;
            }


        }

        private void Hover(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void NotHover(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Returns HeaderGrid first, then every MCQ, ECA, Comment, Recommendation and KAOR in
        /// MainGrid. They come in the order they were added as children, not in grid-row order.
        /// </summary>
        public List<object> ReturnControlsToPrint()
        {
            List<object> controls = new List<object>();

            controls.Add(HeaderGrid);

            foreach (var x in MainGrid.Children)
            {
                if (x is MCQ)
                {
                    controls.Add(x);
                }
                if (x is ECA)
                {
                    controls.Add(x);
                }
                if (x is Comment)
                {
                    controls.Add(x);
                }
                if (x is Recommendation)
                {
                    controls.Add(x);
                }
                if (x is KAOR)
                {
                    controls.Add(x);
                }


            }

            return controls;
        }
    }
}
