/*
 * Builds one appraiser's view of a performance appraisal form in a WPF window and saves that
 * appraiser's input when the window closes. The constructor reads size settings, question wordings
 * and grade bands from local text files. It then loads every relevant appraiser's totals, ratings,
 * comments and earlier answers from SQLite, decrypting stored values with DataEncrypt, and builds
 * one scoring grid per question category plus open-ended section controls chosen by form type.
 * Clicking a score button stores the value in its category grid's Tag and calls computeGrades,
 * which rescores the form against TScore and picks a letter rating. On close, a handler encrypts
 * the answers and writes them back with insert and update statements.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Newtonsoft.Json;
using PerformanceAppraisal.UserControls;

namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for AppraisalForm.xaml
    /// </summary>
    public partial class AppraisalForm : Window
    {
        /// <summary>
        /// Recomputed by computeGrades only when the level is below 4, and cleared on close when
        /// any open-ended control returns no statement; the closing handler reads it to choose
        /// between the Completed and Saved status and icon.
        /// </summary>
        public bool HasCompleted
        {
            get ;
            set ;
        }
        /// <summary>
        /// Attach statement built from the text of a file one folder above the working directory.
        /// The file is read while the object is created, so a missing file makes construction
        /// throw. The second constructor block and the closing handler run it before queries that
        /// use the attached employees database.
        /// </summary>
        private string SQLAttach = @"Attach Database '" + System.IO.File.ReadAllText(@"..\EMPLOYEE_DB_Location.txt") + @"' as employees";
        /// <summary>
        /// Shared connection. The constructor builds new connections from it, while the closing
        /// handler opens this very instance and disposes it at the end of its using block.
        /// </summary>
        SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        /// <summary>
        /// Placeholder blocks that loading replaces. totalTxtBlk becomes the score cell of
        /// employee.EMPID's own row below level 4, percentTxtblk the percent cell of the last row
        /// read, and RatingTxtblk the rating cell of the last row below level 4. If no row matches,
        /// computeGrades writes into these unattached blocks and nothing on screen changes.
        /// </summary>
        TextBlock totalTxtBlk = new TextBlock();
        TextBlock percentTxtblk = new TextBlock();
        TextBlock RatingTxtblk = new TextBlock();
        /// <summary>
        /// Rating box for rows at level 4 or more; the last such row replaces this instance, and
        /// its trimmed text is what the closing handler saves as the rating when the level is 4 or
        /// more.
        /// </summary>
        TextBox RatingTxtBox = new TextBox();
        /// <summary>
        /// Running total. Each appraiser row overwrites it with its stored total during loading,
        /// and computeGrades then rebuilds it from the answers when the level is below 4.
        /// </summary>
        double Score = 10;
        private int FormType;
        private int level;
        /// <summary>
        /// Recommendation number per appraiser name, filled from the decrypted recommendation
        /// column and handed to the Recommendation control.
        /// </summary>
        Dictionary<string, int> recommendationList = new Dictionary<string, int>();
        /// <summary>
        /// Employee ids of appraisers below level 4, in level order. Their count sets how many
        /// columns each category grid gets, and their position i decides which answers appear in
        /// column i+1.
        /// </summary>
        List<string> Appraisers = new List<string>();
        List<object> OpenEndedControlsList = new List<object>();
        /// <summary>
        /// Quoted, comma-separated id list used in SQL IN clauses. It starts with one seed entry,
        /// so the list is never empty, and each appraiser below level 4 appends a comma and its
        /// quoted id.
        /// </summary>
        string appraiserString = "'0000'";
        /// <summary>
        /// Category grids in build order. A grid's index here is the question number written for it
        /// on save, and it equals the gridnumber used to look up its earlier answers while loading.
        /// </summary>
        List<Grid> QuestionGrids = new List<Grid>();
        /// <summary>
        /// Question wording per form type and category key, read from Questions.txt when the object
        /// is created. The constructor indexes it by FormType, so a form type without an entry
        /// throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, Dictionary<int, Categories>> QuestionWordings= JsonConvert.DeserializeObject< Dictionary<int, Dictionary<int, Categories>>>(File.ReadAllText(@"Questions.txt"));
        /// <summary>
        /// Grade bands per form type, read from Gradings.txt. The constructor copies the current
        /// form type's bands into grades, and computeGrades needs their keys to run from 1 to
        /// Count.
        /// </summary>
        private Dictionary<int, Dictionary<int, grading>> FormGrading= JsonConvert.DeserializeObject<Dictionary<int, Dictionary<int, grading>>> (File.ReadAllText(@"Gradings.txt"));
        private Dictionary<int, grading> grades = new Dictionary<int, grading>();
        /// <summary>
        /// Answer rows for the scoring grids, and below it for the open-ended sections. Both are
        /// filled once in the constructor, then their data columns are decrypted in place.
        /// </summary>
        DataTable shortendedQuestionDT = new DataTable();
        DataTable OpenendedQuestionDT = new DataTable();
        /// <summary>
        /// Font and row sizes for the category grids. The user's size choice overwrites them before
        /// any grid is built.
        /// </summary>
        private int TitleFont = 16;
        private int OptionFont = 14;
        private int ScoreFont = 12;
        private int TitleHeight = 35;
        private int OptionHeight = 40;
        /// <summary>
        /// Recommendation control. It stays null for form types 3 and 4 at level 1 or below and for
        /// form types the constructor does not handle; on close, the resulting exception is
        /// swallowed and the text null is saved instead.
        /// </summary>
        private UserControls.Recommendation reco;
        /// <summary>
        /// Maximum possible score: each category's highest weight, plus the ECA control's MaxScore,
        /// plus a fixed 50 for the KAOR section in form types 3 and 4. It is the divisor for every
        /// percentage.
        /// </summary>
        private double TScore;
        /// <summary>
        /// Maps the exact runtime type of each open-ended control to the code that getStatement and
        /// computeGrades switch on. A control of any other type, including a subclass, makes the
        /// lookup throw KeyNotFoundException.
        /// </summary>
        private Dictionary<Type, int> typeDict = new Dictionary<Type, int> { { typeof(UserControls.ECA),0 },{ typeof(UserControls.Comment),1 },{ typeof(UserControls.KAOR),2 }, { typeof(UserControls.Recommendation), 3 } };

    /// <summary>
    /// Builds the whole form for one appraiser. level picks which score column is editable,
    /// FormType picks the question set, grade bands and section controls, and appraiserTxtBlk is
    /// the caller's grid whose first Image shows the saved status.
    /// </summary>
    public AppraisalForm(int formid, int sessionid, int FormType, int level, appraisee appraiseeOBJ, Grid appraiserTxtBlk)
        {
            InitializeComponent();
            // Fills nearly the full screen height and puts the left edge 400 pixels left of the
            // screen centre.
            Height = SystemParameters.MaximizedPrimaryScreenHeight - 10;
            Top = 0;
            Left = SystemParameters.MaximizedPrimaryScreenWidth / 2 - 400;
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            // Levels 4 and above get no editable score column, so the view starts scrolled to the
            // bottom, where the rating and comments are.
            if (level >= 4)
            {
                ScrollView.ScrollToBottom();
            }
            RatingTxtBox.VerticalContentAlignment = VerticalAlignment.Center;
            RatingTxtBox.HorizontalContentAlignment = HorizontalAlignment.Center;

            // Settings.txt maps an employee id to a size choice; an id missing from the map keeps
            // choice 0, which gives the default size.
            Dictionary<string, int> json = new Dictionary<string, int>();
            string filename = @"Settings.txt";
            string jsonString = File.ReadAllText(filename);

            json = JsonConvert.DeserializeObject<Dictionary<string, int>>(jsonString);

            int userChoice = 0;
            int Normalfontsize = 16;

            string sessionQuery = "select name from session where sessionid = " + sessionid.ToString();

            using (SQLiteConnection connection = new SQLiteConnection(conn))
            {
                // The command is created with the attach text, but CommandText is replaced before
                // anything runs, so only the session query executes on this connection.
                using (SQLiteCommand command = new SQLiteCommand(SQLAttach, connection))
                {
                    connection.Open();
                    command.CommandText = sessionQuery;
                    // If no session row exists, ExecuteScalar returns null and ToString throws;
                    // the exception is swallowed and the title from XAML stays.
                    try
                    {
                        Title = command.ExecuteScalar().ToString();
                    }
                    catch
                    {
                    }
                }
            }
            if (json.ContainsKey(employee.EMPID)) { userChoice = json[employee.EMPID]; }

            // Choice 1 shrinks fonts and rows, 3 enlarges them, and 0, 2 or any other value gives
            // the default sizes. These values must be set here because the category grids built
            // later read them.
            switch (userChoice)
            {
                //set formsize accordingly
                case 1:
                    Normalfontsize = 14;
                    FormGrid.RowDefinitions[0].Height = new GridLength(108, GridUnitType.Pixel);
                    FinalComments.RowDefinitions[0].Height = new GridLength(30, GridUnitType.Pixel);
                    Commenttxtbox.FontSize = 12;
                    TitleFont = 14;
                    OptionFont = 12;
                    ScoreFont = 10;
                    TitleHeight = 30;
                    OptionHeight = 35;
                    break;
                case 2:
                case 0:
                default:
                    Normalfontsize = 16;
                    FormGrid.RowDefinitions[0].Height = new GridLength(118, GridUnitType.Pixel);
                    FinalComments.RowDefinitions[0].Height = new GridLength(35, GridUnitType.Pixel);
                    Commenttxtbox.FontSize = 14;
                    TitleFont = 16;
                    OptionFont = 14;
                    ScoreFont = 12;
                    TitleHeight = 30;
                    OptionHeight = 40;
                    break;
                case 3:
                    Normalfontsize = 20;
                    FormGrid.RowDefinitions[0].Height = new GridLength(145, GridUnitType.Pixel);
                    FinalComments.RowDefinitions[0].Height = new GridLength(40, GridUnitType.Pixel);
                    Commenttxtbox.FontSize = 16;
                    TitleFont = 20;
                    OptionFont = 16;
                    ScoreFont = 14;
                    TitleHeight = 40;
                    OptionHeight = 45;
                    break;
            }
            // Header labels all follow the chosen size; the rating box is two points smaller.
            AppraiseeDeptlbl.FontSize = Normalfontsize;
            AppraiseeDepttxt.FontSize = Normalfontsize;
            AppraiseeJoinlbl.FontSize = Normalfontsize;
            AppraiseeJointxt.FontSize = Normalfontsize;
            AppraiseeNamelbl.FontSize = Normalfontsize;
            AppraiseeNametxt.FontSize = Normalfontsize;
            AppraiseeRolelbl.FontSize = Normalfontsize;
            AppraiseeRoletxt.FontSize = Normalfontsize;
            Appraiserlbl.FontSize = Normalfontsize;
            TotalLbl.FontSize = Normalfontsize;
            Percentlbl.FontSize = Normalfontsize;
            Ratinglbl.FontSize = Normalfontsize;
            TitleTxt.FontSize = Normalfontsize;
            LastPromolbl.FontSize = Normalfontsize;
            LastPromoTxt.FontSize = Normalfontsize;
            RatingTxtBox.FontSize = Normalfontsize-2;
            // Starts false. The computeGrades call at the end of the constructor sets it from the
            // loaded answers when the level is below 4; from level 4 it stays false.
            HasCompleted = false;
            // Saves on every close, without asking. It gathers the answers, encrypts them and
            // writes them through one command on the shared connection, using formid, level and
            // appraiserTxtBlk captured from the constructor.
            this.Closing += (sender,e) =>
            {

                // Each insert starts with a dummy row of zeros so every later row can be appended
                // with a leading comma; that dummy row is inserted on every save.
                string ShortendedStatement = "insert into shortendeddata (formid,appraiser,question,data,appraiseremp) values (0,0,0,0,0) ";
                string OpenEndedStatement = "insert into openendeddata (formid,section,question,data,appraiseremp) values(0,0,0,0,0) ";

                // Default for the recommendation column. If reco is null or its statement throws,
                // the exception is swallowed and the text null is saved.
                string q = "null";
                try
                {
                    q = reco.CreateInsertStatement();
                }
                catch (Exception)
                {

                }


                {
                    // Only levels below 4 have an editable score column, so only they save
                    // category answers.
                    if (level < 4)
                    {
                        foreach (Grid g in QuestionGrids)
                        {

                            // A category without a Tag has no chosen score and is skipped. Each
                            // row holds formid, employee.name with single quotes doubled, the
                            // grid's index as question number, the encrypted score and
                            // employee.EMPID.
                            if (g.Tag != null)
                            {
                                ShortendedStatement =ShortendedStatement + ",(" + formid.ToString() + ",'" + employee.name.Replace("'","''") + "'," + QuestionGrids.IndexOf(g).ToString() + ",'" +DataEncrypt.Encrypt(g.Tag.ToString(), DataEncrypt.pass) + "','" + employee.EMPID + "')";

                            }
                        }
                    }

                    // The list index matters: getStatement passes it to Comment controls, which
                    // use index+1 as their section number.
                    foreach (object control in OpenEndedControlsList)
                    {
                        string statement = getStatement(control, OpenEndedControlsList.IndexOf(control));
                        // A null or empty statement marks the form incomplete. Otherwise
                        // getStatement runs a second time to build the appended text, so each
                        // control builds its statement twice.
                        if (!string.IsNullOrEmpty(statement))
                        {
                            OpenEndedStatement = OpenEndedStatement + ",";
                            OpenEndedStatement = OpenEndedStatement + getStatement(control, OpenEndedControlsList.IndexOf(control));
                        }
                        else
                        {
                            HasCompleted = false;
                        }

                    }
                    // The values are passed as named parameters rather than written into this
                    // text.
                    string updateStatement = "update appraiser set status = @Stat, total = @Total, percentage = @Percentage, rating = @Rating, comments = @Comments, recommendation = @Recommendation where formid = @FormId and appraiseremp = @AppraiserEmp";
                    string totalValue = "";
                    string percentageValue = "";
                    string ratingValue = "";
                    // Below level 4 the saved figures come from computeGrades; for example, Score
                    // 45 and TScore 60 save 45 and 75%. If TScore is 0, the double division gives
                    // NaN or infinity instead of throwing.
                    if (level < 4)
                    {
                        totalValue = DataEncrypt.Encrypt(Score.ToString(), DataEncrypt.pass);
                        percentageValue = DataEncrypt.Encrypt(Math.Round((Score / TScore * 100), 2).ToString() + "%", DataEncrypt.pass);
                        ratingValue = DataEncrypt.Encrypt(RatingTxtblk.Text, DataEncrypt.pass);
                    }
                    else
                    {
                        // From level 4, only the typed rating and comments are kept; total and
                        // percentage are saved as zero values.
                        totalValue = DataEncrypt.Encrypt("0", DataEncrypt.pass);
                        percentageValue = DataEncrypt.Encrypt("0%", DataEncrypt.pass);
                        ratingValue = DataEncrypt.Encrypt(RatingTxtBox.Text.Trim(), DataEncrypt.pass);
                    }
                    string commentsValue = DataEncrypt.Encrypt(Commenttxtbox.Text.Trim(), DataEncrypt.pass);
                    // Shown while the writes run and closed after the final update.
                    progressBar pro = new progressBar();
                    pro.Show();


                    // Uses the shared field connection itself, which this using block disposes
                    // when it ends.
                    using (SQLiteConnection connection = conn)
                    {
                        using (SQLiteCommand command = new SQLiteCommand(SQLAttach, connection))
                        {
                            // The attach runs first on this connection, then the two insert
                            // batches, then the update.
                            connection.Open();
                            command.ExecuteNonQuery();
                            command.CommandText = ShortendedStatement;
                            command.ExecuteNonQuery();
                            command.CommandText = OpenEndedStatement;
                            command.ExecuteNonQuery();
                            command.CommandText = updateStatement;
                            command.Parameters.Add(new SQLiteParameter("Total", totalValue));
                            command.Parameters.Add(new SQLiteParameter("Percentage", percentageValue));
                            command.Parameters.Add(new SQLiteParameter("Rating", ratingValue));
                            command.Parameters.Add(new SQLiteParameter("Comments", commentsValue));
                            command.Parameters.Add(new SQLiteParameter("Recommendation", q));
                            command.Parameters.Add(new SQLiteParameter("FormId", formid));
                            command.Parameters.Add(new SQLiteParameter("AppraiserEmp", employee.EMPID));
                            // HasCompleted picks the status and the icon on the caller's grid. It
                            // is Completed only when every category has a score and every
                            // open-ended control returned a statement, otherwise Saved.
                            if (HasCompleted == true)
                            {
                                command.Parameters.Add(new SQLiteParameter("Stat", "Completed"));
                                Image AppraiserStatus = appraiserTxtBlk.Children.OfType<Image>().FirstOrDefault();
                                AppraiserStatus.Source = new BitmapImage(new Uri("/Pictures/Completed.png", UriKind.Relative));
                            }
                            else
                            {
                                command.Parameters.Add(new SQLiteParameter("Stat", "Saved"));
                                Image AppraiserStatus = appraiserTxtBlk.Children.OfType<Image>().FirstOrDefault();
                                AppraiserStatus.Source = new BitmapImage(new Uri("/Pictures/InProgress.png", UriKind.Relative));
                            }

                            // From level 4 a second Stat parameter is added, and the icon is set
                            // again from the typed rating. A single letter A to E, in any case and
                            // trimmed, counts as completed; anything else, or blank, shows in
                            // progress.
                            if (level >= 4)
                            { 
                                string grade = RatingTxtBox.Text.Trim().ToUpper();

                                if (!string.IsNullOrWhiteSpace(grade))
                                {
                                    if (grade == "A" || grade == "B" || grade == "C" || grade == "D" || grade == "E")
                                    {
                                        command.Parameters.Add(new SQLiteParameter("Stat", "Completed"));
                                        Image AppraiserStatus = appraiserTxtBlk.Children.OfType<Image>().FirstOrDefault();
                                        AppraiserStatus.Source = new BitmapImage(new Uri("/Pictures/Completed.png", UriKind.Relative));
                                    }
                                    else
                                    {
                                        command.Parameters.Add(new SQLiteParameter("Stat", "Saved"));
                                        Image AppraiserStatus = appraiserTxtBlk.Children.OfType<Image>().FirstOrDefault();
                                        AppraiserStatus.Source = new BitmapImage(new Uri("/Pictures/InProgress.png", UriKind.Relative));
                                    }
                                }
                                else
                                {
                                    command.Parameters.Add(new SQLiteParameter("Stat", "Saved"));
                                    Image AppraiserStatus = appraiserTxtBlk.Children.OfType<Image>().FirstOrDefault();
                                    AppraiserStatus.Source = new BitmapImage(new Uri("/Pictures/InProgress.png", UriKind.Relative));
                                }
                            }

                            // One update for this form and employee.EMPID, carrying the status,
                            // figures, comments and recommendation.
                            command.ExecuteNonQuery();
                            pro.Close();
                        }
                    }
                }
            };
            //fill the form

            this.FormType = FormType;
            // Grade bands for this form type; a FormType missing from Gradings.txt throws here.
            grades = FormGrading[FormType];
            this.level = level;

            //Bind Appraisee info
            AppraiseeNametxt.Text = appraiseeOBJ.name;
            // Appraisee details are copied straight into the header text blocks.
            AppraiseeDepttxt.Text = appraiseeOBJ.dept;
            AppraiseeJointxt.Text = appraiseeOBJ.joined;
            AppraiseeRoletxt.Text = appraiseeOBJ.role;
            LastPromoTxt.Text = appraiseeOBJ.lastpromoDate;

            // Reflection over appraisee. The properties at positions 5 to 7 of the returned array
            // are shown in red as NAME: value, so the type needs at least eight public properties
            // and those three values must not be null.
            PropertyInfo[] properties = typeof(appraisee).GetProperties();

            for (int i = 5; i <= 7; i++)
            {
                TextBlock txt = new TextBlock();
                txt.FontSize = Normalfontsize;
                txt.Foreground = new SolidColorBrush(Colors.Red);
                txt.Text = properties[i].Name.ToUpper() + ": " + properties[i].GetValue(appraiseeOBJ).ToString() + "   ";
                AttendanceStack.Children.Add(txt);
            }

            // Opens a new connection built from the field's settings and runs the attach first, so
            // the later open-ended query can join the attached employees data.
            using (SQLiteConnection connection = new SQLiteConnection(conn))
            {
                using (SQLiteCommand command = new SQLiteCommand(SQLAttach, connection))
                {
                    connection.Open();
                    command.ExecuteNonQuery();
                    //get appraisers initially
                    if (level < 6)
                    {
                        command.CommandText = "select distinct e.appraiseremp,e.formid,e.name,e.level,e.total,e.Percentage,e.rating,e.comments,e.recommendation from appraiser e  where e.appraiserEMP in (select appraiserEMP from appraiser where formid = " + formid.ToString() + " and level <=" + level.ToString() + ") and e.formid = " + formid.ToString() + " group by e.appraiseremp order by e.level";
                    }
                    else
                    {
                        command.CommandText = "select distinct e.appraiseremp,e.formid,e.name,e.level,e.total,e.Percentage,e.rating,e.comments,e.recommendation from appraiser e where e.appraiserEMP in (select appraiserEMP from appraiser where formid = " + formid.ToString() + " and level <" + level.ToString() + ") and e.formid = " + formid.ToString() + " group by e.appraiseremp order by e.level";
                    }

                    // Reader columns by index: 0 employee id, 1 formid, 2 name, 3 level, 4 total,
                    // 5 percentage, 6 rating, 7 comments, 8 recommendation. Each row fills grid
                    // row gridCounter, which starts at 1 below the header row.
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        int gridCounter = 1;
                        while (reader.Read())
                        {
                            // Only appraisers below level 4 get a score column and are included in
                            // the answers query.
                            if (Convert.ToInt32(reader[3]) < 4)
                            {
                                Appraisers.Add(reader[0].ToString());
                                appraiserString = appraiserString + ",'" + reader[0].ToString() + "'";
                            }
                            //fill the grid
                            string recommendationstring = reader[8].ToString();
                            // Stored values may be encrypted or plain. When Decrypt throws, the
                            // raw text is used, and every column below uses the same fallback.
                            try
                            {
                                recommendationstring =DataEncrypt.Decrypt(reader[8].ToString(), DataEncrypt.pass);
                            }
                            catch
                            {
                                recommendationstring = reader[8].ToString();
                            }
                            
                            // Adds the name with its recommendation number. A non-numeric value or
                            // a repeated name throws and is skipped, so the first row for a name
                            // wins.
                            try
                            {

                                recommendationList.Add(reader[2].ToString(), Convert.ToInt32(recommendationstring));
                            }
                            catch (Exception)
                            {
                                //do nothing
                            }

                            TextBlock name = new TextBlock();
                            name.Text = reader[2].ToString();
                            name.FontSize = Normalfontsize;
                            name.FontWeight = FontWeights.Bold;
                            name.VerticalAlignment = VerticalAlignment.Center;
                            name.HorizontalAlignment = HorizontalAlignment.Center;
                            name.TextAlignment = TextAlignment.Center;
                            name.TextTrimming = TextTrimming.CharacterEllipsis;
                            name.Margin = new Thickness(0, 0, 0, 0);

                           

                                TextBlock scoreBlk = new TextBlock();
                            // Score cell for this row, showing the stored total.
                            string scoreText = reader[4].ToString();

                            try
                            {
                                scoreText = DataEncrypt.Decrypt(reader[4].ToString(), DataEncrypt.pass);
                            }
                            catch
                            {
                                scoreText = reader[4].ToString();
                            }

                            // A blank total shows 0. Otherwise the text must be a whole number, or
                            // Convert.ToInt32 throws and stops the constructor.
                            if (String.IsNullOrWhiteSpace(scoreText))
                            {
                                Score = 0;
                            }
                            else
                            {
                                Score = Convert.ToInt32(scoreText);
                            }
                                scoreBlk.Text = Score.ToString();
                                scoreBlk.FontSize = Normalfontsize;
                                scoreBlk.FontWeight = FontWeights.Bold;
                                scoreBlk.VerticalAlignment = VerticalAlignment.Center;
                                scoreBlk.HorizontalAlignment = HorizontalAlignment.Center;
                                scoreBlk.TextAlignment = TextAlignment.Center;
                                scoreBlk.TextTrimming = TextTrimming.CharacterEllipsis;
                                scoreBlk.Margin = new Thickness(0, 0, 0, 0);
                            

                            string percentstring = reader[5].ToString();
                            try
                            {
                                percentstring = DataEncrypt.Decrypt(reader[5].ToString(), DataEncrypt.pass);
                            }
                            catch
                            {
                                percentstring = reader[5].ToString();
                            }
                            TextBlock padScoreblk = new TextBlock();
                            // A blank percentage shows 0%. Otherwise the stored text is shown as
                            // is; saves write it with its % sign already attached.
                            if (string.IsNullOrWhiteSpace(percentstring))
                            {
                                padScoreblk.Text = "0%";
                            }
                            else
                            {
                                padScoreblk.Text = percentstring;
                            }

                            padScoreblk.FontSize = Normalfontsize;
                            padScoreblk.FontWeight = FontWeights.Bold;
                            padScoreblk.VerticalAlignment = VerticalAlignment.Center;
                            padScoreblk.HorizontalAlignment = HorizontalAlignment.Center;
                            padScoreblk.TextAlignment = TextAlignment.Center;
                            padScoreblk.TextTrimming = TextTrimming.CharacterEllipsis;
                            padScoreblk.Margin = new Thickness(0, 0, 0, 0);
                            // Each row replaces this field, so it ends as the percent cell of the
                            // last row read, which is the highest level listed.
                            percentTxtblk = padScoreblk;

                            // Rows below level 4 show a read-only rating that computeGrades can
                            // overwrite; higher levels get an editable box. Both show E when the
                            // stored rating is blank.
                            if (Convert.ToInt32(reader[3]) < 4)
                            {

                                string RatingString = reader[6].ToString();
                                try
                                {
                                    RatingString = DataEncrypt.Decrypt(reader[6].ToString(), DataEncrypt.pass);
                                }
                                catch
                                {
                                    RatingString = reader[6].ToString();
                                }

                                TextBlock ratingBlk = new TextBlock();
                                if (!string.IsNullOrWhiteSpace(RatingString))
                                {
                                    ratingBlk.Text = RatingString;
                                }
                                else
                                {
                                    ratingBlk.Text = "E";
                                }
                                ratingBlk.FontSize = Normalfontsize;
                                ratingBlk.FontWeight = FontWeights.Bold;
                                ratingBlk.VerticalAlignment = VerticalAlignment.Center;
                                ratingBlk.HorizontalAlignment = HorizontalAlignment.Center;
                                ratingBlk.TextAlignment = TextAlignment.Center;
                                ratingBlk.TextTrimming = TextTrimming.CharacterEllipsis;
                                ratingBlk.Margin = new Thickness(0, 0, 0, 0);
                                // Like percentTxtblk, this ends as the cell of the last qualifying
                                // row.
                                RatingTxtblk = ratingBlk;

                                AppraisersGrid.Children.Add(RatingTxtblk);
                                Grid.SetColumn(RatingTxtblk, 4);
                                Grid.SetRow(RatingTxtblk, gridCounter);

                            }
                            else
                            {
                                string  ratingBox = reader[6].ToString();

                                try
                                {
                                    ratingBox = DataEncrypt.Decrypt(reader[6].ToString(), DataEncrypt.pass);
                                }
                                catch
                                {
                                    ratingBox = reader[6].ToString();
                                }

                                    TextBox ratingBlk = new TextBox();
                                if (!string.IsNullOrWhiteSpace(ratingBox))
                                {
                                    ratingBlk.Text = ratingBox;
                                }
                                else
                                {
                                    ratingBlk.Text = "E";
                                }
                                ratingBlk.FontSize = Normalfontsize;
                                ratingBlk.FontWeight = FontWeights.Bold;
                                ratingBlk.VerticalAlignment = VerticalAlignment.Center;
                                ratingBlk.HorizontalAlignment = HorizontalAlignment.Center;
                                ratingBlk.TextAlignment = TextAlignment.Center;
                                ratingBlk.Margin = new Thickness(0, 0, 0, 0);
                                // The last row at level 4 or more becomes RatingTxtBox, whose text
                                // the closing handler saves.
                                RatingTxtBox = ratingBlk;
                                RatingTxtBox.MinWidth = 50;
                                AppraisersGrid.Children.Add(RatingTxtBox);
                                Grid.SetColumn(RatingTxtBox, 4);
                                Grid.SetRow(RatingTxtBox, gridCounter);
                            }

                            // Name, score and percentage go in columns 1 to 3 of this row; the
                            // rating was already placed in column 4.
                            AppraisersGrid.Children.Add(name);
                            AppraisersGrid.Children.Add(scoreBlk);
                            AppraisersGrid.Children.Add(padScoreblk);
                            Grid.SetColumn(name, 1);
                            Grid.SetRow(name, gridCounter);
                            Grid.SetColumn(scoreBlk, 2);
                            Grid.SetRow(scoreBlk, gridCounter);
                            Grid.SetColumn(padScoreblk, 3);
                            Grid.SetRow(padScoreblk, gridCounter);
                            // Only employee.EMPID's own row below level 4 becomes the score cell
                            // that computeGrades updates.
                            if (reader[0].ToString() == employee.EMPID && Convert.ToInt32(reader[3]) < 4)
                            {
                                totalTxtBlk = scoreBlk;
                            }

                            string commentstring = reader[7].ToString();
                            try
                            {
                                commentstring = DataEncrypt.Decrypt(reader[7].ToString(), DataEncrypt.pass);
                            }
                            catch
                            {
                                commentstring = reader[7].ToString();
                            }
                            //get comments from users
                            if (reader[0].ToString() == employee.EMPID)
                            {
                                Commenttxtbox.Text = commentstring;
                            }
                            else if (!(string.IsNullOrWhiteSpace(commentstring)))
                            {
                                TextBlock txt = new TextBlock();
                                txt.FontSize = OptionFont;

                                Run r1 = new Run();
                                r1.Text = reader[2].ToString() + ":" + "\n";
                                r1.FontWeight = FontWeights.Bold;
                                r1.FontSize = OptionFont;
                                Run r2 = new Run();
                                r2.Text = commentstring + "\n";
                                r2.FontSize = OptionFont;

                                txt.Inlines.Add(r1);
                                txt.Inlines.Add(r2);
                                txt.TextWrapping = TextWrapping.WrapWithOverflow;
                                stackPanel.Children.Add(txt);
                            }
                       

                            gridCounter++;
                        }
                    }
                    //get the questions answers
                    command.CommandText = "select  e.formid,e.appraiser,e.Question,e.Data,a.level from shortendeddata e left join appraiser a on a.appraiserEMP = e.appraiserEMP  where e.appraiserEMP in (" + appraiserString + ") and e.formid = " + formid.ToString() + " and a.formid = " + formid.ToString() + "  order by e.question asc,a.level asc";
                    using (SQLiteDataAdapter adap = new SQLiteDataAdapter(command))
                    {
                        adap.Fill(shortendedQuestionDT);
                    }
                    // Decrypts the data column in place; rows that fail to decrypt keep their
                    // stored text.
                    foreach(DataRow r in shortendedQuestionDT.Rows)
                    {
                        try
                        {
                            r.SetField(3, DataEncrypt.Decrypt(r[3].ToString(), DataEncrypt.pass));
                        }
                        catch { }
                    }

                    // Open-ended answers from employee.EMPID and the listed appraisers, with the
                    // author's name from the attached employees table, ordered by section,
                    // question and level.
                    command.CommandText = "Select data,section,question,es.name,a.appraiseremp,e.level from openendeddata a left join appraiser e on e.appraiseremp = a.appraiseremp left join employees es on es.emp = e.appraiseremp where a.appraiseremp in ('" + employee.EMPID + "'," + appraiserString + ")and a.formid = " + formid.ToString() + "  and e.formid = " + formid.ToString() + " Order by section asc,question asc ,e.level asc";
                    using (SQLiteDataAdapter adap = new SQLiteDataAdapter(command))
                    {
                        adap.Fill(OpenendedQuestionDT);
                    }
                    foreach(DataRow r in OpenendedQuestionDT.Rows)
                    {
                        {
                            try
                            {
                                r.SetField(0, DataEncrypt.Decrypt(r[0].ToString(), DataEncrypt.pass));
                            }
                            catch { }
                        }
                    }
                        connection.Close();

                }
            }

            // Row in MainGrid for the next control. For category grids it is also the question
            // number used to load answers and, through QuestionGrids, to save them.
            int gridnumber = 0;
            //calculate a dynamic size of the main grid
            foreach (KeyValuePair<int, Categories>cats in QuestionWordings[FormType])
            {
                // Height estimate: 60 for the header plus OptionHeight per question. For example,
                // 3 questions at 40 give 180.
                int totalheight = 60; //th height of the string texts for the category description

                Categories cat = cats.Value;
                Dictionary<int, Question> questions = cat.questions;
                Grid g = new Grid();
                ColumnDefinition cd = new ColumnDefinition();
                cd.Width = new GridLength(100, GridUnitType.Star);
                g.ColumnDefinitions.Add(cd);
                RowDefinition rd = new RowDefinition();
                rd.Height = new GridLength(TitleHeight);
                g.RowDefinitions.Add(rd);
                g.Margin = new Thickness(0, 0, 0, 20);
                //add necessary description on the left
                //header

                for (int i = 0; i < Appraisers.Count; i++)
                {
                    ColumnDefinition cdef = new ColumnDefinition();
                    cdef.Width = new GridLength(45, GridUnitType.Pixel);
                    g.ColumnDefinitions.Add(cdef);

                    Rectangle back = new Rectangle();
                    back.Fill = new SolidColorBrush(Colors.AliceBlue);
                    g.Children.Add(back);
                    Grid.SetRow(back, 0);
                    Grid.SetColumn(back, i + 1);
                }

                // Header text is the category key and name, for example 2. followed by the
                // Parameter text.
                TextBlock txt = new TextBlock();
                txt.Text = cats.Key.ToString() + "." + cat.Parameter.ToString();
                txt.FontSize = TitleFont;
                txt.HorizontalAlignment = HorizontalAlignment.Left;
                txt.Margin = new Thickness(5, 5, 0, 0);

                Rectangle r = new Rectangle();
                r.Fill = new SolidColorBrush(Colors.AliceBlue);

                g.Children.Add(r);
                g.Children.Add(txt);
                Grid.SetRow(txt, 0);
                Grid.SetColumn(txt, 0);
                Grid.SetRow(r, 0);
                Grid.SetColumn(r, 0);

                // Deferred query over the answer rows whose question number equals this grid's
                // index; it is enumerated again for every cell below.
                var subSet= from a in shortendedQuestionDT.AsEnumerable() where a.Field<int>("Question")== gridnumber select a;

                //body
                int optionCounter = 1;
                // Highest weight seen in this category, added to TScore after all its questions
                // are built.
                int maxScore = 0;
                foreach (KeyValuePair<int, Question> quests in questions)
                {
                    Question que = quests.Value;

                    // Each question adds one row of OptionHeight and increases the estimated
                    // height by the same amount.
                    RowDefinition rdef = new RowDefinition();
                    rdef.Height = new GridLength(OptionHeight);
                    g.RowDefinitions.Add(rdef);
                    totalheight = totalheight + OptionHeight;

                    Border bor = new Border();
                    bor.BorderThickness = new Thickness(0, 0, 0, 1);
                    var converter = new BrushConverter();
                    bor.BorderBrush = (Brush)converter.ConvertFrom("#FFCBCBCB");

                    Border back = new Border();
                    back.BorderThickness = new Thickness(5, 0, 0, 0);
                    back.BorderBrush = new SolidColorBrush(Colors.AliceBlue);

                    TextBlock desc = new TextBlock();
                    desc.Text = que.description;
                    desc.FontSize = OptionFont;
                    desc.HorizontalAlignment = HorizontalAlignment.Left;
                    desc.TextWrapping = TextWrapping.WrapWithOverflow;
                    desc.Margin = new Thickness(5, 0, 0, 0);
                    desc.VerticalAlignment = VerticalAlignment.Center;
                    // Possible scores for this question. Text such as 0-5-10 splits into 0, 5 and
                    // 10, one sub-row each. Two separators in a row, as in "5, 10", leave an empty
                    // entry, and Convert.ToInt32 throws on it.
                    string[] weightage = que.Weightage.Split(new char[] { '-', ' ', '/', ',' });
                    

                    // Only the first four appraisers get score cells. maxScore is updated only
                    // inside this loop, so a category with no appraisers adds 0 to TScore.
                    for (int i = 0; i < Appraisers.Count(); i++)
                    {
                        if (i < 4)
                        {
                            // Option grid for appraiser i on this question; btn_click finds the
                            // category grid as its parent.
                            Grid optionScoreGrid = new Grid();
                            optionScoreGrid.Height = OptionHeight;
                            optionScoreGrid.Width = 50;

                            g.Children.Add(optionScoreGrid);

                            Grid.SetRow(optionScoreGrid, optionCounter);
                            Grid.SetColumn(optionScoreGrid, i+1);
                            

                            // One sub-row per possible score; sub-row j shows weightage[j].
                            for (int j = 0; j < weightage.Length;j++)
                            {

                                RowDefinition rdd = new RowDefinition();
                                rdd.Height = new GridLength(1, GridUnitType.Star);
                                optionScoreGrid.RowDefinitions.Add(rdd);

                                if (Convert.ToInt32(weightage[j]) > maxScore)
                                {
                                    maxScore = Convert.ToInt32(weightage[j]);
                                }

                                // Column level-1 belongs to the current user and gets buttons;
                                // every other column gets read-only text. From level 4 no column
                                // matches, so nothing is editable.
                                if (i != level-1)

                                    {
                                    TextBlock choiceValue = new TextBlock();
                                    choiceValue.Text = weightage[j].ToString();
                                    choiceValue.FontSize = ScoreFont;
                                    choiceValue.HorizontalAlignment = HorizontalAlignment.Center;
                                    choiceValue.VerticalAlignment = VerticalAlignment.Center;


                                    Border b = new Border();
                                    b.BorderThickness = new Thickness(1, 0, 1, 1);
                                    b.BorderBrush = (Brush)converter.ConvertFrom("#FFCBCBCB");
                                    b.Background = new SolidColorBrush(Colors.Transparent);

                                    // Paints the sub-row yellow when an answer from the appraiser
                                    // at level i+1 equals this score. A non-numeric answer or
                                    // level makes Convert.ToInt32 throw.
                                    foreach (DataRow row in subSet)
                                    {
                                        string answer = row[3].ToString();
                                        try
                                        {
                                            answer =DataEncrypt.Decrypt( row[3].ToString(), DataEncrypt.pass);
                                        }
                                        catch
                                        {
                                            answer = row[3].ToString();
                                        }
                                    if (Convert.ToInt32(row[4]) == (i + 1) && (Convert.ToInt32(answer) == Convert.ToInt32(weightage[j])))
                                    {
                                        Rectangle CC = new Rectangle();
                                        CC.Fill = new SolidColorBrush(Colors.Yellow);
                                        optionScoreGrid.Children.Add(CC);
                                        Grid.SetRow(CC, j);
                                        Grid.SetColumn(CC, 0);
                                    }
                                }

                                    // The number and border are added after any yellow rectangle,
                                    // so they draw on top of it.
                                    optionScoreGrid.Children.Add(choiceValue);
                                    Grid.SetRow(choiceValue, j);
                                    Grid.SetColumn(choiceValue, 0);

                                    optionScoreGrid.Children.Add(b);
                                    Grid.SetRow(b, j);
                                    Grid.SetColumn(b, 0);
                            }

                            else
                            {
                                // Editable score button. The click handler runs on
                                // PreviewMouseLeftButtonDown, while Hover and NotHover switch the
                                // window cursor.
                                Button choiceValue = new Button();
                                choiceValue.Content = weightage[j].ToString();
                                choiceValue.FontSize = ScoreFont;
                                choiceValue.HorizontalContentAlignment = HorizontalAlignment.Center;
                                choiceValue.VerticalContentAlignment = VerticalAlignment.Center;
                                choiceValue.BorderThickness = new Thickness(1, 0, 1, 1);
                                choiceValue.BorderBrush = (Brush)converter.ConvertFrom("#FFCBCBCB");
                                choiceValue.Background = new SolidColorBrush(Colors.Transparent);
                                optionScoreGrid.Children.Add(choiceValue);
                                Grid.SetRow(choiceValue, j);
                                Grid.SetColumn(choiceValue, 0);
                                choiceValue.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(btn_click);
                                choiceValue.MouseEnter += Hover;
                                choiceValue.MouseLeave += NotHover;

                                    // A saved answer at the current level preselects the matching
                                    // button and restores the category's Tag, so computeGrades
                                    // counts it without a new click. If several rows match, the
                                    // last one processed sets the Tag.
                                    foreach (DataRow row in subSet)
                                    {
                                        string answer = row[3].ToString();
                                        try
                                        {
                                            answer = DataEncrypt.Decrypt(row[3].ToString(), DataEncrypt.pass);
                                        }
                                        catch
                                        {
                                            answer = row[3].ToString();
                                        }
                                        if (Convert.ToInt32(row[4]) == (i + 1) && (Convert.ToInt32(answer) == Convert.ToInt32(weightage[j])))
                                        {
                                            choiceValue.Background = new SolidColorBrush(Colors.Yellow);
                                        g.Tag = weightage[j];

                                    }
                                }
                                    
                            }
                        }



                        }
                    }


                    // The description, its bottom rule and the left accent border share column 0
                    // of the question's row.
                    g.Children.Add(desc);
                    Grid.SetRow(desc, optionCounter);
                    Grid.SetColumn(desc, 0);
                    g.Children.Add(bor);
                    Grid.SetRow(bor, optionCounter);
                    Grid.SetColumn(bor, 0);
                    g.Children.Add(back);
                    Grid.SetRow(back, optionCounter);
                    Grid.SetColumn(back, 0);
                    optionCounter++;
                }
                // Adds the category's highest weight to the maximum; for example, weights up to 10
                // add 10.
                TScore = TScore + maxScore;
                // Adding to QuestionGrids in the same order as gridnumber keeps saved question
                // numbers aligned with the numbers used when loading.
                QuestionGrids.Add(g);
                MainGrid.Children.Add(g);
                RowDefinition rowDef = new RowDefinition();
                rowDef.Height = new GridLength(totalheight);
                MainGrid.RowDefinitions.Add(rowDef);
                Grid.SetRow(g, gridnumber);
                Grid.SetColumn(g, 0);
                gridnumber++;
            }

            // Form types 1, 2 and 5 to 10 get the ECA section, four comment sections, the
            // Recommendation and final comments. Types 3 and 4 put a KAOR section first and show
            // the comment sections and Recommendation only above level 1. Any other form type gets
            // no open-ended sections.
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
                    // Eight auto-height rows for the section controls placed after the category
                    // grids.
                    for (int i = 0; i <= 7; i++)
                    {
                        RowDefinition r = new RowDefinition();
                        r.Height = new GridLength(1, GridUnitType.Auto);
                        MainGrid.RowDefinitions.Add(r);

                    }
                    // Section 1 answers copied to their own table. CopyToDataTable throws on an
                    // empty sequence, so an empty table is passed when there are none.
                    var subv = from a in OpenendedQuestionDT.AsEnumerable() where a.Field<int>("section") == 1 select a;
                    DataTable answers = new DataTable();
                    if (subv.Any()) { answers = subv.CopyToDataTable(); }
                    UserControls.ECA eca = new UserControls.ECA(formid.ToString(), answers, level, FormType, Appraisers, false,userChoice);
                    // The section's maximum joins TScore, and the form passes itself to the
                    // control.
                    TScore = TScore + eca.MaxScore;
                    eca.appraisalForm = this;
                    // List order is ECA at 0, then the comments at 1 to 4, so getStatement gives
                    // them section numbers 2 to 5, the same sections they were loaded from.
                    OpenEndedControlsList.Add(eca);
                    MainGrid.Children.Add(eca);
                    Grid.SetRow(eca, (gridnumber));
                    Grid.SetColumn(eca, 0);
                    eca.Margin = new Thickness(0, 0, 0, 20);
                    gridnumber++;

                    var subv1 = from a in OpenendedQuestionDT.AsEnumerable() where a.Field<int>("section") == 2 select a;
                    DataTable answers1 = new DataTable();
                    if (subv1.Any()) { answers1 = subv1.CopyToDataTable(); }
                    UserControls.Comment strength = new UserControls.Comment("Strength", formid.ToString(), 2, answers1, level, FormType, false,userChoice);

                    Grid.SetRow(strength, gridnumber);
                    Grid.SetColumn(strength, 0);
                    strength.Margin = new Thickness(0, 0, 0, 20);
                    MainGrid.Children.Add(strength);
                    gridnumber++;
                    OpenEndedControlsList.Add(strength);
                    //weaknesses

                    var subv2 = from a in OpenendedQuestionDT.AsEnumerable() where a.Field<int>("section") == 3 select a;
                    DataTable answers2 = new DataTable();
                    if (subv2.Any()) { answers2 = subv2.CopyToDataTable(); }
                    UserControls.Comment weaknesses = new UserControls.Comment("Weaknesses", formid.ToString(), 3, answers2, level, FormType, false,userChoice);
                    MainGrid.Children.Add(weaknesses);

                    Grid.SetRow(weaknesses, gridnumber);
                    Grid.SetColumn(weaknesses, 0);
                    weaknesses.Margin = new Thickness(0, 0, 0, 20);
                    gridnumber++;
                    OpenEndedControlsList.Add(weaknesses);

                        //Development Plan
                    var subv3 = from a in OpenendedQuestionDT.AsEnumerable() where a.Field<int>("section") == 4 select a;
                    DataTable answers3 = new DataTable();
                    if (subv3.Any()) { answers3 = subv3.CopyToDataTable(); }
                    UserControls.Comment dev = new UserControls.Comment("Development Plan", formid.ToString(), 4, answers3, level, FormType, false,userChoice);
                    MainGrid.Children.Add(dev);
                    Grid.SetRow(dev, gridnumber);
                    dev.Margin = new Thickness(0, 0, 0, 20);
                    Grid.SetColumn(dev, 0);
                    gridnumber++;
                    OpenEndedControlsList.Add(dev);

                    //Training
                    var subv4 = from a in OpenendedQuestionDT.AsEnumerable() where a.Field<int>("section") == 5 select a;
                    DataTable answers4 = new DataTable();
                    if (subv4.Any()) { answers4 = subv4.CopyToDataTable(); }
                    UserControls.Comment train = new UserControls.Comment("Training/Improvement Plan", formid.ToString(), 5, answers4, level, FormType, false,userChoice);

                    Grid.SetRow(train, gridnumber);
                    train.Margin = new Thickness(0, 0, 0, 20);
                    Grid.SetColumn(train, 0);
                    MainGrid.Children.Add(train);
                    gridnumber++;
                    OpenEndedControlsList.Add(train);


                   
                        // The Recommendation is not added to OpenEndedControlsList; the closing
                        // handler saves its statement separately into the recommendation column.
                        reco = new UserControls.Recommendation(recommendationList, level, FormType, false,userChoice);
                       
                        Grid.SetRow(reco, gridnumber);
                        reco.Margin = new Thickness(0, 0, 0, 20);
                        Grid.SetColumn(reco, 0);
                        MainGrid.Children.Add(reco);
                        gridnumber++;
                    

                   

                    // The final comments block from XAML goes in the row after the Recommendation.
                    Grid.SetRow(FinalComments, gridnumber);
                    Grid.SetColumn(FinalComments, 0);
                    FinalComments.Margin = new Thickness(0, 0, 0, 20);
                    gridnumber++;

                 break;

                    case 3:
                    case 4:
                    for (int i = 0; i <= 7; i++)
                    {
                        RowDefinition r = new RowDefinition();
                        r.Height = new GridLength(1, GridUnitType.Auto);
                        MainGrid.RowDefinitions.Add(r);
                    }
                    var subv5 = from a in OpenendedQuestionDT.AsEnumerable() where a.Field<int>("section") == 6 select a;
                    DataTable answers5 = new DataTable();
                    if (subv5.Any()) { answers5 = subv5.CopyToDataTable(); }
                    // Section 6 answers go to KAOR; the same fixed 50 passed in here is added to
                    // TScore.
                    UserControls.KAOR kaor = new UserControls.KAOR(formid.ToString(), 6, answers5, level, this, 50,Appraisers,userChoice,false);
                    TScore = TScore + 50;
                    MainGrid.Children.Add(kaor);
                    Grid.SetRow(kaor, (gridnumber));
                    Grid.SetColumn(kaor, 0);
                    kaor.Margin = new Thickness(0, 0, 0, 20);
                    gridnumber++;

                    var subv6 = from a in OpenendedQuestionDT.AsEnumerable() where a.Field<int>("section") == 1 select a;
                    DataTable answers6 = new DataTable();
                    if (subv6.Any()) { answers6 = subv6.CopyToDataTable(); }
                    // ECA is created before the comment controls, so it takes index 0 in
                    // OpenEndedControlsList.
                    UserControls.ECA eca1 = new UserControls.ECA(formid.ToString(), answers6, level, FormType, Appraisers, false, userChoice);
                    TScore = TScore + eca1.MaxScore;
                    eca1.appraisalForm = this;
                    OpenEndedControlsList.Add(eca1);
                    MainGrid.Children.Add(eca1);
                    Grid.SetRow(eca1, (gridnumber));
                    Grid.SetColumn(eca1, 0);
                    eca1.Margin = new Thickness(0, 0, 0, 20);
                    gridnumber++;


                    // At level 1 or below only KAOR and ECA are shown, and reco stays null.
                    if (level > 1)
                    {
                        var subv1a = from a in OpenendedQuestionDT.AsEnumerable() where a.Field<int>("section") == 2 select a;
                        DataTable answers1a = new DataTable();
                        if (subv1a.Any()) { answers1a = subv1a.CopyToDataTable(); }
                        UserControls.Comment strength1 = new UserControls.Comment("Strength", formid.ToString(), 2, answers1a, level, FormType, false,userChoice);

                        Grid.SetRow(strength1, gridnumber);
                        Grid.SetColumn(strength1, 0);
                        strength1.Margin = new Thickness(0, 0, 0, 20);
                        MainGrid.Children.Add(strength1);
                        gridnumber++;
                        OpenEndedControlsList.Add(strength1);

                        //weaknesses
                        var subv2a = from a in OpenendedQuestionDT.AsEnumerable() where a.Field<int>("section") == 3 select a;
                        DataTable answers2a = new DataTable();
                        if (subv2a.Any()) { answers2a = subv2a.CopyToDataTable(); }
                        UserControls.Comment weaknesses1 = new UserControls.Comment("Weaknesses", formid.ToString(), 3, answers2a, level, FormType, false,userChoice);
                        MainGrid.Children.Add(weaknesses1);
                        Grid.SetRow(weaknesses1, gridnumber);
                        Grid.SetColumn(weaknesses1, 0);
                        weaknesses1.Margin = new Thickness(0, 0, 0, 20);
                        gridnumber++;
                        OpenEndedControlsList.Add(weaknesses1);

                        //Development Plan
                        var subv3a = from a in OpenendedQuestionDT.AsEnumerable() where a.Field<int>("section") == 4 select a;
                        DataTable answers3a = new DataTable();
                        if (subv3a.Any()) { answers3a = subv3a.CopyToDataTable(); }
                        UserControls.Comment dev1 = new UserControls.Comment("Development Plan", formid.ToString(), 4, answers3a, level, FormType, false,userChoice);
                        MainGrid.Children.Add(dev1);
                        Grid.SetRow(dev1, gridnumber);
                        dev1.Margin = new Thickness(0, 0, 0, 20);
                        Grid.SetColumn(dev1, 0);
                        gridnumber++;
                        OpenEndedControlsList.Add(dev1);

                        //Training 
                        var subv4a = from a in OpenendedQuestionDT.AsEnumerable() where a.Field<int>("section") == 5 select a;
                        DataTable answers4a = new DataTable();
                        if (subv4a.Any()) { answers4a = subv4a.CopyToDataTable(); }
                        UserControls.Comment train1 = new UserControls.Comment("Training/Improvement Plan", formid.ToString(), 5, answers4a, level, FormType,false,userChoice);

                        Grid.SetRow(train1, gridnumber);
                        train1.Margin = new Thickness(0, 0, 0, 20);
                        Grid.SetColumn(train1, 0);
                        MainGrid.Children.Add(train1);
                        gridnumber++;
                        OpenEndedControlsList.Add(train1);


                        reco = new UserControls.Recommendation(recommendationList, level, FormType,false,userChoice);

                        Grid.SetRow(reco, gridnumber);
                        reco.Margin = new Thickness(0, 0, 0, 20);
                        Grid.SetColumn(reco, 0);
                        MainGrid.Children.Add(reco);
                        gridnumber++;
                    }
                    // KAOR is added last, after the comments, so their indexes 1 to 4 still map to
                    // sections 2 to 5.
                    OpenEndedControlsList.Add(kaor);
                    Grid.SetRow(FinalComments, gridnumber);
                    Grid.SetColumn(FinalComments, 0);
                    FinalComments.Margin = new Thickness(0, 0, 0, 20);

                   gridnumber++;
                    break;
            }
            // Appends the maximum to the total label in brackets, for example (60).
            TotalLbl.Text = TotalLbl.Text + "(" + TScore.ToString() + ")";
            //Test if necessary to compute grades
            computeGrades();
        }
        /// <summary>
        /// Returns one open-ended control's insert values, chosen through typeDict by the control's
        /// exact type. Comment controls receive num+1 as their section number, while ECA and KAOR
        /// build their values without it. A Recommendation (code 3) gives null, and a type missing
        /// from typeDict throws.
        /// </summary>
        private string getStatement(object obj,int num)
        {
            Type objType = obj.GetType();
            switch (this.typeDict[objType])
            {
                case 0:
                    UserControls.ECA control1 = obj as UserControls.ECA;
                    return control1.CreateInsertStatement();
                    
                case 1:
                    UserControls.Comment control2 = obj as UserControls.Comment;
                    return control2.CreateInsertStatement(num+1);
                    
                case 2:
                    UserControls.KAOR control3 = obj as UserControls.KAOR;
                    return control3.CreateInsertStatement();

                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Makes the clicked score the single choice of its category. The button's parent is an
        /// option grid, whose parent is the category grid. Every button in every option grid of
        /// that category is reset to transparent, the category Tag takes the button's text,
        /// computeGrades runs, and only then is the clicked button painted yellow, so the reset
        /// never clears it.
        /// </summary>
        private void btn_click(object sender, EventArgs e)
        {
            
            Button b = (Button)sender;
            Grid g = (Grid)b.Parent;
            Grid g1 = (Grid)g.Parent;
            
            List<Grid> grids = new List<Grid>();
            List<Control> buttons = new List<Control>();
            
            // The type checks compare exact types, so subclasses of Grid or Button are skipped.
            foreach(object o in g1.Children)
            {
                if(o.GetType() == typeof(Grid))
                {
                    grids.Add(o as Grid);

                }
            }

            foreach (Grid gg in grids)
            {
                foreach (object o in gg.Children)
                {
                    if (o.GetType() == typeof(Button))
                    {
                        buttons.Add(o as Button);

                    }
                }
            }

            foreach(Button bs in buttons)
            {
                bs.Background = new SolidColorBrush(Colors.Transparent);
            }
            // The Tag holds the score as text; computeGrades and the closing handler read it back
            // from there.
            g1.Tag = b.Content.ToString();
            computeGrades();
            b.Background = new SolidColorBrush(Colors.Yellow);
        }
        /// <summary>
        /// Recomputes the total, percentage, letter rating and HasCompleted, only when the level is
        /// below 4; from level 4 it does nothing. It is public, and the form passes itself to the
        /// ECA and KAOR controls.
        /// </summary>
        public void computeGrades()
        {
            if (level < 4)
            {
                Score = 0;
                double percent = 0;
                string ratingresult;
                // Assumed complete until a category without a Tag is found.
                HasCompleted = true;
                foreach (Grid g in QuestionGrids)
                {
                    if (g.Tag != null)
                    {
                        // A category's score is its single chosen value, converted back from the
                        // Tag text.
                        Score = Score + Convert.ToInt32(g.Tag);
                    }
                    else
                    {
                        HasCompleted = false;
                    }

                    
                }


                // ECA totals count for every form type the constructor handles, and KAOR totals
                // only for types 3 and 4. A total that is not a whole number is ignored.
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
                        foreach (object o in OpenEndedControlsList)
                        {
                            int objType = this.typeDict[o.GetType()];
                            if (objType == 0)
                            {
                                UserControls.ECA control1 = o as UserControls.ECA;
                                string s = control1.countTotal();
                                try
                                {
                                    int num = Convert.ToInt32(s);
                                    Score = Score + num;
                                }
                                catch
                                {

                                }
                            }
                        }
                        break;
                    case 3:
                    case 4:
                        foreach (object o in OpenEndedControlsList)
                        {
                            int objType = this.typeDict[o.GetType()];
                            switch (objType)
                            {
                                case 0:
                                    UserControls.ECA control1 = o as UserControls.ECA;
                                    string s1 = control1.countTotal();
                                    try
                                    {
                                        int num = Convert.ToInt32(s1);
                                        Score = Score + num;
                                    }
                                    catch
                                    {

                                    }
                                    break;
                                case 2:
                                    UserControls.KAOR control3 = o as UserControls.KAOR;
                                    string s3 = control3.countTotal();
                                    try
                                    {
                                        int num = Convert.ToInt32(s3);
                                        Score = Score + num;
                                    }
                                    catch
                                    {

                                    }
                                    break;
                            }
                        }
                        break;
                }

                // Percentage rounded to two places; for example, Score 45 of TScore 60 gives 75.
                percent = Math.Round((Score / TScore * 100), 2);
                // E stays when no band matches.
                ratingresult = "E";
                // Bands are read in key order 1 to Count, and the first whose score + 1 exceeds
                // the percentage wins. For example, bands 50 giving D and 70 giving C yield C for
                // 60.5, since 60.5 < 51 fails and 60.5 < 71 holds. A key missing from that range
                // throws.
                for (int i = 1; i <= grades.Count; i++)
                {
                    grading g = grades[i];
                    if (percent < g.score + 1)
                    {
                        ratingresult = g.rating;
                        break;
                    }

                }

                // Written into the cells chosen while loading the appraiser rows.
                totalTxtBlk.Text = Score.ToString();
                percentTxtblk.Text = percent.ToString()+"%";
                RatingTxtblk.Text = ratingresult;
            }

  
        }

        /// <summary>
        /// Shows the hand cursor on the whole window while over a score button; NotHover restores
        /// the arrow.
        /// </summary>
        private void Hover(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }
        private void NotHover(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

    }
}
