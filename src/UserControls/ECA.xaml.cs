/*
 * Builds an appraisal section from a DataTable of responses keyed by question numbers 0 to 11. It
 * shows ten boxes from Grid1, read as five rows of two, plus one score cell per appraiser and a
 * comment area. The constructor sizes fonts and collects Grid1's TextBoxes into TBList. It then
 * fills or locks those boxes from the table and builds the score column, where only the current
 * level's cell is editable when not viewing. TBList is the shared state: its index doubles as the
 * question number for 0 to 9, and index 10 is read as the score box. countTotal and Textchanged
 * check that score against MaxScore, and CreateInsertStatement turns the editable boxes, the score
 * and the comment into encrypted value tuples.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PerformanceAppraisal.UserControls
{
    /// <summary>
    /// Interaction logic for ECA.xaml
    /// </summary>
    public partial class ECA : UserControl
    {
        /// <summary>
        /// Written unquoted as the first value of every tuple built by CreateInsertStatement.
        /// </summary>
        string formid = "";
        /// <summary>
        /// Used 1-based: the appraiser cell at index level-1 is the editable one, and the score
        /// checks and the question-10 tuple only run when level is below 4.
        /// </summary>
        int level;
        int fontsize;
        int txtfontsize;
        /// <summary>
        /// Holds Grid1's TextBoxes in child order, then the editable score box if one is created.
        /// Index i*2+j is the box for question i*2+j, and index 10 is read as the score box.
        /// </summary>
        List<TextBox> TBList = new List<TextBox>();

        /// <summary>
        /// DT rows are read partly by position: column 0 is the response, column 3 is the bold
        /// label shown above other people's responses, and column 4 is compared with the current
        /// employee id. The named "question" (int) and "appraiseremp" (string) columns select rows.
        /// Each entry in appraisers gets one score cell, in list order.
        /// </summary>
        public ECA(string formid,DataTable DT,int level,int type, List<string> appraisers,bool viewing,int userChoice)
        {
            InitializeComponent();
            // Choices 1, 2 and 3 give small, medium and large text; any other value falls back to
            // the same sizes as 2.
            switch (userChoice)
            {
                case 1:
                    fontsize = 14; 
                    HeaderBar.RowDefinitions[0].Height = new GridLength(30, GridUnitType.Pixel);
                    txtfontsize = 12;
                    break;
                case 2:
                    fontsize = 16;
                    HeaderBar.RowDefinitions[0].Height = new GridLength(35, GridUnitType.Pixel);
                    txtfontsize = 14;
                    break;
                case 3:
                    fontsize = 20;
                    HeaderBar.RowDefinitions[0].Height = new GridLength(40, GridUnitType.Pixel);
                    txtfontsize = 16;
                    break;
                default:
                    fontsize = 16;
                    HeaderBar.RowDefinitions[0].Height = new GridLength(35, GridUnitType.Pixel);
                    txtfontsize = 14;
                    break;
            }
            Titletxt.FontSize = fontsize;
            Commenttxtbox.FontSize = txtfontsize;
            Activity1.FontSize = txtfontsize;
            Activity2.FontSize = txtfontsize;
            Activity3.FontSize = txtfontsize;
            Activity4.FontSize = txtfontsize;
            Activity5.FontSize = txtfontsize;
            ActivityHeader.FontSize = fontsize;
            PositionHeader.FontSize = fontsize;
            Position1.FontSize = txtfontsize;
            Position2.FontSize = txtfontsize;
            Position3.FontSize = txtfontsize;
            Position4.FontSize = txtfontsize;
            Position5.FontSize = txtfontsize;
            CommentHeader.FontSize = fontsize;
            this.formid = formid;
            // Any type outside 1 to 10 leaves MaxScore at 0, so any positive score then fails the
            // max-score check.
            switch (type)
            {
                case 1:
                case 2:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    MaxScore = 5;
                    break;
                case 3:
                case 4:
                    MaxScore = 10;
                    break;
            }
            this.level = level;
            // This must run before the appraiser loop below, so that the editable score box is
            // appended after Grid1's boxes.
            foreach (var item in Grid1.Children)
            {
                if(item is TextBox)
                {
                    var tbitem = item as TextBox;
                    TBList.Add(tbitem);
                }
            }

            if(viewing)
            {
                // In viewing mode every non-blank question-11 comment is listed read-only, and the
                // own-comment box below is collapsed to zero height.
                var Q11s = from a in DT.AsEnumerable() where a.Field<int>("question") == 11 select a;
                foreach (var contribution in Q11s)
                {
                    var response = contribution[0].ToString();
                    if (Q11s.Any() && !string.IsNullOrWhiteSpace(response))
                    {
                        TextBlock tb = new TextBlock();
                        tb.FontSize = txtfontsize;
                        Run r1 = new Run();
                        r1.Text = contribution[3].ToString() + ":\n";
                        r1.FontWeight = FontWeights.Bold;
                        r1.FontSize = txtfontsize;
                        Run r2 = new Run();
                        r2.Text = response + "\n";
                        r2.FontSize = txtfontsize;
                        tb.Inlines.Add(r1);
                        tb.Inlines.Add(r2);
                        tb.TextWrapping = TextWrapping.WrapWithOverflow;
                        CommentstackPanel.Children.Add(tb);
                    }
                }
                Commenttxtbox.Height = 0;
                Commenttxtbox.IsHitTestVisible = false;
            }
            else
            {
                // The current user's own comment goes back into the editable box; if several rows
                // match, the last one wins.
                var Q11s = from a in DT.AsEnumerable() where a.Field<int>("question") == 11 && a.Field<string>("appraiseremp") == employee.EMPID select a;
                foreach (var contribution in Q11s)
                {
                    var response = contribution[0].ToString();
                    if (Q11s.Any())
                    {
                        Commenttxtbox.Text = response;

                    }
                }

                // Despite the name, this also filters question 11: comments by other appraisers
                // are listed read-only, and blank ones are skipped.
                var Q12s = from a in DT.AsEnumerable() where a.Field<int>("question") == 11 && a.Field<string>("appraiseremp") != employee.EMPID select a;
                foreach (var contribution in Q12s)
                {
                    var response = contribution[0].ToString();
                    if (Q12s.Any() && !string.IsNullOrWhiteSpace(response))
                    {
                        TextBlock tb = new TextBlock();
                        tb.FontSize = txtfontsize;
                        Run r1 = new Run();
                        r1.Text = contribution[3].ToString() + ":\n";
                        r1.FontWeight = FontWeights.Bold;
                        r1.FontSize = txtfontsize;
                        Run r2 = new Run();
                        r2.Text = response + "\n";
                        r2.FontSize = txtfontsize;
                        tb.Inlines.Add(r1);
                        tb.Inlines.Add(r2);
                        tb.TextWrapping = TextWrapping.WrapWithOverflow;
                        CommentstackPanel.Children.Add(tb);
                    }
                }
            }
            // Each row has a 15-pixel column 0 showing the 1-based position and a 30-pixel column
            // 1 that holds the score over a Gainsboro rectangle.
            for (int i = 0; i < appraisers.Count(); i++)
            {
                Grid appraiser = new Grid();
                ColumnDefinition column1 = new ColumnDefinition();
                column1.Width = new GridLength(15, GridUnitType.Pixel);
                appraiser.ColumnDefinitions.Add(column1);
                ColumnDefinition column2 = new ColumnDefinition();
                column2.Width = new GridLength(30, GridUnitType.Pixel);
                appraiser.ColumnDefinitions.Add(column2);
                appraiser.Height = 30;
                Rectangle rectangle = new Rectangle();
                rectangle.Fill = new SolidColorBrush(System.Windows.Media.Colors.Gainsboro);

                TextBlock textblock = new TextBlock();
                textblock.FontSize = 16;
                textblock.HorizontalAlignment = HorizontalAlignment.Center;
                textblock.Text = (i + 1).ToString();

                appraiser.Children.Add(textblock);
                Grid.SetColumn(appraiser, 0);
                appraiser.Children.Add(rectangle);
                Grid.SetColumn(rectangle, 1);

                if (viewing)
                {
                    // A read-only cell shows that appraiser's question-10 response. If several
                    // rows match, the last one wins; if none match, the cell is empty.
                    var Q10s = from a in DT.AsEnumerable() where a.Field<int>("question") == 10 && a.Field<string>("appraiseremp") == appraisers[i] select a;
                    TextBlock textbox = new TextBlock();
                    textbox.FontSize = txtfontsize;
                    foreach (var contribution in Q10s)
                    {
                        var response = contribution[0].ToString();
                        textbox.Text = response;
                    }
                    Border border = new Border();
                    border.BorderThickness = new Thickness(1, 0, 0, 1);
                    var converter = new System.Windows.Media.BrushConverter();
                    border.BorderBrush = (System.Windows.Media.Brush)converter.ConvertFrom("#FFCBCBCB");
                    appraiser.Children.Add(textbox);
                    Grid.SetColumn(textbox, 1);
                    appraiser.Children.Add(border);
                    Grid.SetColumn(border, 1);
                    textbox.HorizontalAlignment = HorizontalAlignment.Center;
                }
                else
                { 
                    // Only the cell at index level-1 is editable; for example, level 2 makes the
                    // second appraiser's cell editable. It loads the current user's own score
                    // rather than filtering by appraisers[i], and it feeds Textchanged through
                    // TBList.
                    if (i == level - 1)
                    {
                        var Q10s = from a in DT.AsEnumerable() where a.Field<int>("question") == 10 && a.Field<string>("appraiseremp") == employee.EMPID select a;
                        TextBox textbox = new TextBox();
                        foreach (var contribution in Q10s)
                        {
                            var response = contribution[0].ToString();
                            if (Q10s.Any())
                            {
                                textbox.Text = response;

                            }
                        }
                        textbox.BorderThickness = new Thickness(1, 1, 1, 1);
                        textbox.FontSize = txtfontsize;
                        appraiser.Children.Add(textbox);
                        Grid.SetColumn(textbox, 1);
                        textbox.TextChanged += Textchanged;
                        TBList.Add(textbox);
                        textbox.HorizontalContentAlignment = HorizontalAlignment.Center;
                    }
                    else
                    {
                        var Q10s = from a in DT.AsEnumerable() where a.Field<int>("question") == 10 && a.Field<string>("appraiseremp") == appraisers[i] select a;
                        TextBlock textbox = new TextBlock();
                        textbox.FontSize = txtfontsize;
                        foreach (var contribution in Q10s)
                        {
                            var response = contribution[0].ToString();
                            textbox.Text = response;

                        }
                        Border border = new Border();
                        // Draws only the left and bottom edges, which gives the read-only cell a
                        // grid line.
                        border.BorderThickness = new Thickness(1, 0, 0, 1);
                        var converter = new System.Windows.Media.BrushConverter();
                        border.BorderBrush = (System.Windows.Media.Brush)converter.ConvertFrom("#FFCBCBCB");
                        appraiser.Children.Add(textbox);
                        Grid.SetColumn(textbox, 1);
                        appraiser.Children.Add(border);
                        Grid.SetColumn(border, 1);
                        textbox.HorizontalAlignment = HorizontalAlignment.Center;
                    }
                }

                sp.Children.Add(appraiser);
            }

            // Row i and column j map to both the TBList index and the question number i*2+j; for
            // example, i=3 and j=1 give question 7 and TBList[7].
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    TextBox x = TBList[( i*2)+ j];
                    if(viewing)
                    {
                        x.IsHitTestVisible = false;
                    }
                    var contributions = from a in DT.AsEnumerable() where a.Field<int>("question") == i * 2 + j select a;

                    foreach (var contribution in contributions)
                    {
                        var response = contribution[0].ToString();
                        try
                        {
                            // A box is locked when another employee has stored non-blank text in
                            // it, so CreateInsertStatement skips it. Own or blank entries stay
                            // editable. The text is shown either way, with the last matching row
                            // winning, and an exception for a row leaves the box as it was.
                            if (!string.IsNullOrWhiteSpace(response) && !contribution[4].ToString().Equals(employee.EMPID))
                            {
                                x.IsHitTestVisible = false;
                            }      
                            x.Text = response;
                        }
                        catch
                        {

                        }
                    }
                }

            }

        }

        /// <summary>
        /// Must be assigned before the score box is edited, because Textchanged calls computeGrades
        /// on it.
        /// </summary>
        public AppraisalForm appraisalForm
        { get; set; }

        public int MaxScore { get; set; }

        /// <summary>
        /// Returns either the score as a string or an error message, which callers must tell apart.
        /// At level 4 or above, or with a blank box, it returns "0". With MaxScore 5: "4" gives
        /// "4", "7" gives the max-score error, and "a" gives the numbers-only error.
        /// </summary>
        public string countTotal()
        {
            int total = 0;
            if (level < 4)
            {
                TextBox Score = TBList[10];
                if (!string.IsNullOrWhiteSpace(Score.Text))
                {
                    try
                    {
                        total += Convert.ToInt32(Score.Text.Trim());
                    }
                    catch
                    {
                        return "Error in ECA, please input ONLY numbers in score box";
                    }
                }
                if (total > MaxScore)
                {
                    return "Error in ECA, cannot input more than max score(" + MaxScore.ToString() + ")";
                }
            }

            return total.ToString();
        }

        /// <summary>
        /// Builds comma-separated tuples in the form (formid,1,question,'encrypted text','EMPID').
        /// For example, with formid 42, only boxes 0 and 3 editable and level 5, the result is
        /// "(42,1,0,'…','E'),(42,1,3,'…','E'),(42,1,11,'…','E')".
        /// </summary>
        public string CreateInsertStatement()
        {
            string StatementColumn = null;
            for (int i = 0; i < 5; i++)
            {
                string ActivityStatement = null;
                for (int j = 0; j < 2; j++)
                {
                    // Locked boxes, whether from viewing mode or another employee's entry, are
                    // left out, so only this user's editable answers are written.
                    if (TBList[i * 2 + j].IsHitTestVisible)
                    {
                        ActivityStatement += "(" + formid + ",1," + (i * 2 + j).ToString() + ",'" + DataEncrypt.Encrypt(TBList[i * 2 + j].Text, DataEncrypt.pass) + "','" + employee.EMPID + "')," ;
                    }
                }


                StatementColumn += ActivityStatement;
            }
            // A blank score is stored as an encrypted "0" instead of being omitted.
            if (level<4)
            {
                TextBox PositionRating = TBList[10];
                if (!string.IsNullOrWhiteSpace(PositionRating.Text.Trim()))
                {
                    StatementColumn += "(" + formid + ",1,10,'" + DataEncrypt.Encrypt(PositionRating.Text, DataEncrypt.pass) + "','" + employee.EMPID + "'),";
                }
                else
                {
                    StatementColumn += "(" + formid + ",1,10,'" + DataEncrypt.Encrypt("0", DataEncrypt.pass) + "','" + employee.EMPID + "'),";
                }
            }

            // The comment tuple is always added, even when the comment is empty, so the string
            // ends with a comma before the trim below.
            StatementColumn += "(" + formid + ",1,11,'" + DataEncrypt.Encrypt(Commenttxtbox.Text, DataEncrypt.pass) + "','" + employee.EMPID + "'),";

            try
            {
                // Drops the trailing comma after the last tuple.
                StatementColumn=StatementColumn.Remove(StatementColumn.Length - 1);
            }
            catch
            { }
            return StatementColumn;
        }

        /// <summary>
        /// Runs on every edit of the editable score cell. It validates TBList[10] rather than
        /// sender, and uses sender only to revert the edit.
        /// </summary>
        private void Textchanged(object sender, EventArgs e)
        {
            int total = 0;
            var tb1 = sender as TextBox;

            TextBox Score = TBList[10];
            if (!string.IsNullOrWhiteSpace(Score.Text))
            {
                try
                {
                    total += Convert.ToInt32(Score.Text.Trim());
                }
                catch
                {
                    MessageBox.Show("Error in ECA, please input ONLY numbers in score box");
                    // The Undo is queued on the Dispatcher so it runs after this handler returns,
                    // which reverts the offending edit; for example, typing "7" when MaxScore is
                    // 5.
                    this.Dispatcher.BeginInvoke((Action)(() => { tb1.Undo(); }));
                    return;
                }
            }

            if (total > MaxScore)
            {
                MessageBox.Show("Error in ECA, cannot input more than max score(" + MaxScore.ToString() + ")");
                this.Dispatcher.BeginInvoke((Action)(() => { tb1.Undo(); }));
                return;
            }
            // Reached only when the score is blank or a whole number no greater than MaxScore, so
            // grades are recomputed only from valid input.
            appraisalForm.computeGrades();
        }

    }
}
