/*
 * Builds one appraisal section from a DataTable of saved answers. The DataTable's "question"
 * column marks each row's kind: -1 is a comment, 0 is a score, and higher numbers are open-ended
 * answers. The constructor fills a column of score cells, one per appraiser, and only the current
 * user's cell is editable; score edits are checked against maxscore and trigger
 * appraisalForm.computeGrades(). Other appraisers' comments appear below, and the open-ended
 * answers go in a four-column grid that only level 1 can edit. CreateInsertStatement turns the
 * current user's input into a list of value tuples, and before returning it deletes that user's
 * stored open-ended rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Newtonsoft.Json;

namespace PerformanceAppraisal.UserControls
{
    /// <summary>
    /// Interaction logic for KAOR.xaml
    /// </summary>
    public partial class KAOR : UserControl
    {
        string formid;
        /// <summary>
        /// The appraiser position of the current user: it picks which score cell is editable, and
        /// the value 1 alone may edit open-ended answers.
        /// </summary>
        int level;
        int fontsize;
        int txtfontsize;
        int maxscore;
        int section;
        /// <summary>
        /// Holds the current user's editable score box; the constructor adds at most one, and only
        /// when level falls within 1..appraisers.Count.
        /// </summary>
        List<TextBox> tblist = new List<TextBox>();
        AppraisalForm appraisalForm;
        /// <summary>
        /// userChoice picks a text size: 1 is small, 3 is large, and 2 or any other value gives the
        /// medium sizes.
        /// </summary>
        public KAOR(string formid, int section, DataTable DT, int level, AppraisalForm ap, int maxscore, List<string> appraisers, int userChoice,bool viewing)
        {
            InitializeComponent();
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

            Headertxt.FontSize = fontsize;
            Commenttxtbox.FontSize = txtfontsize;
            this.formid = formid;
            this.section = section;
            appraisalForm = ap;
            this.maxscore = maxscore;
            this.level = level;
            //get current appraisers comment
            var row = DT.AsEnumerable().Where(a => a.Field<int>("question") == -1 && a.Field<string>("appraiseremp") == employee.EMPID);
            foreach (DataRow X in row)
            {
                string A = X[0].ToString();
                if (row.Any())
                {
                    Commenttxtbox.Text = A;
                }
            }
            // Builds one score cell per appraiser, numbered from 1, in the order of the appraisers
            // list.
            for (int i = 0; i < appraisers.Count(); i++)
            {


                // Two columns: a 15px slot for the number and a 30px slot for the score, which
                // overlays the gray rectangle.
                Grid NameHolder = new Grid();
                ColumnDefinition D = new ColumnDefinition();
                D.Width = new GridLength(15, GridUnitType.Pixel);
                NameHolder.ColumnDefinitions.Add(D);
                ColumnDefinition C = new ColumnDefinition();
                C.Width = new GridLength(30, GridUnitType.Pixel);
                NameHolder.ColumnDefinitions.Add(C);
                NameHolder.Height = 30;
                Rectangle Rec = new Rectangle();
                Rec.Fill = new SolidColorBrush(Colors.Gainsboro);
                TextBlock numberBlock = new TextBlock();
                numberBlock.FontSize = txtfontsize;
                numberBlock.HorizontalAlignment = HorizontalAlignment.Center;
                numberBlock.Text = (i + 1).ToString();
                NameHolder.Children.Add(numberBlock);
                Grid.SetColumn(NameHolder, 0);
                NameHolder.Children.Add(Rec);
                Grid.SetColumn(Rec, 1);

                // Position level-1 is the current user, for example level 2 makes the second cell
                // editable; that cell is filled from the current user's own score row, not from
                // appraisers[i].
                if (i == level - 1)
                {
                    var row2 = DT.AsEnumerable().Where(a => a.Field<int>("question") == 0 && a.Field<string>("appraiseremp") == employee.EMPID);
                    TextBox tb = new TextBox();
                    if (viewing)
                    {
                        tb.IsHitTestVisible = false;
                        // Viewing collapses the user's own comment box to zero height, so only
                        // other appraisers' comments remain visible.
                        Commenttxtbox.Height = 0;
                    }
                    foreach (DataRow X in row2)
                    {
                        string A = X[0].ToString();
                        if (row2.Any())
                        {
                            tb.Text = A;
                        }
                    }
                    tb.BorderThickness = new Thickness(1, 1, 1, 1);
                    tb.FontSize = txtfontsize;

                    NameHolder.Children.Add(tb);
                    Grid.SetColumn(tb, 1);
                    // Each edit is validated and recalculates grades through Textchanged.
                    tb.TextChanged += Textchanged;
                    tb.HorizontalContentAlignment = HorizontalAlignment.Center;
                    // countTotal and CreateInsertStatement read this box as tblist[0].
                    tblist.Add(tb);
                }
                else
                {
                    // Other appraisers get read-only text showing their first score row.
                    var row2 = DT.AsEnumerable().Where(a => a.Field<int>("question") == 0 && a.Field<string>("appraiseremp") == appraisers[i]);
                    DataTable table = new DataTable();
                    if (row2.Any())
                    {
                        table = row2.CopyToDataTable();
                    }

                    TextBlock tb2 = new TextBlock();
                    if (viewing)
                    {
                        tb2.IsHitTestVisible = false;
                        Commenttxtbox.Height = 0;
                    }
                    tb2.FontSize = txtfontsize;
                    
                    try
                    {
                        // If the appraiser has no score row, table stays empty and Rows[0] throws,
                        // so the catch shows an empty cell.
                        string A = table.Rows[0][0].ToString();
                        tb2.Text = A;
                    }
                    catch
                    {
                        tb2.Text = "";
                    }
                    Border border = new Border();
                    border.BorderThickness = new Thickness(1, 0, 0, 1);
                    var bc = new BrushConverter();
                    border.BorderBrush = (Brush)bc.ConvertFrom("#FFCBCBCB");
                    NameHolder.Children.Add(tb2);
                    Grid.SetColumn(tb2, 1);
                    NameHolder.Children.Add(border);
                    Grid.SetColumn(border, 1);
                    tb2.HorizontalAlignment = HorizontalAlignment.Center;
                }

                sp.Children.Add(NameHolder);
            }
            // Lists every other appraiser's non-blank comment, with column 3 shown in bold as a
            // label before the comment text.
            var rowcomments = DT.AsEnumerable().Where(a => a.Field<int>("question") == -1 && a.Field<string>("appraiseremp") != employee.EMPID);
            foreach (DataRow X in rowcomments)
            {
                string A = X[0].ToString();
                if (rowcomments.Any() && !string.IsNullOrWhiteSpace(A))
                {
                    TextBlock stack = new TextBlock();
                    stack.FontSize = txtfontsize;

                    Run R1 = new Run();
                    R1.Text = X[3].ToString();
                    R1.FontWeight = FontWeights.Bold;
                    R1.FontSize = txtfontsize;
                    Run R2 = new Run();
                    R2.Text = A;
                    R2.FontSize = txtfontsize;

                    stack.Inlines.Add(R1);
                    stack.Inlines.Add(R2);

                    stack.TextWrapping = TextWrapping.WrapWithOverflow;
                    CommentstackPanel.Children.Add(stack);
                }
            }


            //for rest of answers
            int maxcount = 0;
            try
            {
                // Counts all open-ended answer rows in the table, whoever wrote them.
                maxcount = DT.AsEnumerable().Where(a => a.Field<int>("question") > 0).Count();
            }
            catch
            {

            }
            // With no saved answers, one blank row of four boxes is shown so level 1 has somewhere
            // to type.
            if (maxcount == 0)
            {
                RowDefinition R = new RowDefinition();
                R.MinHeight = 100;
                R.Height = GridLength.Auto;
                MainGrid.RowDefinitions.Add(R);
                for (int i = 0; i < 4; i++)
                {
                    TextBox tb = new TextBox();
                    tb.SpellCheck.IsEnabled = true;
                    tb.FontSize = txtfontsize;
                    tb.TextWrapping = TextWrapping.Wrap;
                    MainGrid.Children.Add(tb);
                    Grid.SetRow(tb, MainGrid.RowDefinitions.Count() - 1);
                    Grid.SetColumn(tb, i);
                }
            }
            // Answers are laid out in rows of four, matching how CreateInsertStatement writes
            // them; maxcount 8 gives rows j=1 and j=2.
            for (int j = 1; j < (maxcount) / 4 + 1; j++)
            {
                RowDefinition R = new RowDefinition();
                R.MinHeight = 100;
                R.Height = GridLength.Auto;
                MainGrid.RowDefinitions.Add(R);
                for (int i = 0; i < 4; i++)
                {
                    TextBox tb = new TextBox();
                    tb.SpellCheck.IsEnabled = true;
                    tb.FontSize = txtfontsize;
                    tb.TextWrapping = TextWrapping.Wrap;
                    MainGrid.Children.Add(tb);
                    Grid.SetRow(tb, MainGrid.RowDefinitions.Count() - 1);
                    Grid.SetColumn(tb, i);
                    // The cell at row j, column i holds question i+1+(j-1)*4, so row 2, column 0
                    // shows question 5.
                    var row2 = DT.AsEnumerable().Where(a => a.Field<int>("question") == i + 1 + ((j - 1) * 4));
                    foreach (DataRow X in row2)
                    {
                        string A = X[0].ToString();
                        tb.Text = A;

                    }
                }
            }

            // Non-short-circuit OR: above level 1, or in viewing mode, the answer grid, the
            // add-row button and the own comment box are locked.
            if (level > 1 | viewing)
            {
                AddRow.IsEnabled = false;
                MainGrid.IsHitTestVisible = false;
                Commenttxtbox.IsHitTestVisible = false;
            }


        }

        /// <summary>
        /// Returns the current user's score text for levels 1 to 3 and "0" for level 4 and above;
        /// it needs tblist to hold a box.
        /// </summary>
        public string countTotal()
        {
            if (level < 4)
            {
                TextBox tb = tblist[0];
                return tb.Text.Trim();
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Parses the edited score and rejects any non-number or any value above maxscore; an empty
        /// box counts as 0 and is accepted.
        /// </summary>
        private void Textchanged(object sender, EventArgs e)
        {
            int total = 0;
            TextBox tb1 = sender as TextBox;
            if (!string.IsNullOrWhiteSpace(tb1.Text))
            {
               
                        try
                        {
                            total = total + Convert.ToInt32(tb1.Text.Trim());
                        }
                        catch
                        {
                            MessageBox.Show("Error in ECA, please input ONLY numbers in score box");
                            // The undo is queued on the dispatcher so it runs after the current
                            // text change has finished, and the score box returns to its last
                            // accepted text.
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                tb1.Undo();
                            }));
                            return;
                        }
                    
                

            }
            // Example: with maxscore 5, typing 7 shows the message and undoes the edit; a negative
            // number passes this check.
            if (total > maxscore)
            {
                MessageBox.Show("Error in ECA, cannot input more than max score(" + maxscore.ToString() + ")");
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    tb1.Undo();
                }));
                return;
            }
            // Only an accepted value reaches the recalculation of grades on the parent form.
            appraisalForm.computeGrades();
        }
        /// <summary>
        /// Adds one more empty row of four answer boxes below the existing ones; it stays disabled
        /// above level 1 and in viewing mode.
        /// </summary>
        private void AddRowClick(object sender, EventArgs e)
        {
            RowDefinition R = new RowDefinition();
            R.MinHeight = 100;
            R.Height = GridLength.Auto;
            MainGrid.RowDefinitions.Add(R);
            for (int i = 0; i < 4; i++)
            {
                TextBox tb = new TextBox();
                tb.SpellCheck.IsEnabled = true;
                tb.FontSize = txtfontsize;
                tb.TextWrapping = TextWrapping.Wrap;
                MainGrid.Children.Add(tb);
                Grid.SetRow(tb, MainGrid.RowDefinitions.Count() - 1);
                Grid.SetColumn(tb, i);
            }

        }
        /// <summary>
        /// Deletes the current user's open-ended answers (question &gt; 0) for this form and
        /// section, on its own connection, as soon as it is called.
        /// </summary>
        public void CreateDeleteStatement()
        {
            string stm = "Delete from openendeddata where formid = @formid and appraiseremp = @appraiseremp and section = @section and question >0";

            using (var con = new SQLiteConnection("Data Source = AppraisalDB"))
            {

                using (SQLiteCommand cmd = new SQLiteCommand(stm, con))
                {
                    cmd.Parameters.AddWithValue("@formid", formid);
                    cmd.Parameters.AddWithValue("@appraiseremp", employee.EMPID);
                    cmd.Parameters.AddWithValue("@section", section);

                    con.Open();
                    cmd.ExecuteNonQuery();

                }
            }
        }

        /// <summary>
        /// Builds "(formid,section,question,'encrypted text','empid')" tuples joined by commas, in
        /// this order: the score row, then the answer rows at level 1, then the comment row.
        /// </summary>
        public String CreateInsertStatement()
        {

            int num = 1;
            string values = null;
            if (level < 4)
            {
                TextBox tblevel = tblist[0];
                if (!string.IsNullOrWhiteSpace(tblevel.Text.Trim()))
                {
                    values = values + "(" + formid + "," + section.ToString() + "," + "0" + ",'" + DataEncrypt.Encrypt(tblevel.Text, DataEncrypt.pass) + "','" + employee.EMPID + "'" + "),";
                }
                else
                {
                    // A blank score is stored as the encrypted text "0" so a score row is always
                    // written for levels 1 to 3.
                    values = values + "(" + formid + "," + section.ToString() + "," + "0" + ",'" + DataEncrypt.Encrypt("0", DataEncrypt.pass) + "','" + employee.EMPID + "'" + "),";
                }
                //append open ended boxes first then this commenttxtbox

                if (level == 1)
                {
                    // The loop relies on every cell in MainGrid holding a TextBox; First throws if
                    // a row or column slot is missing.
                    for (int i = 0; i < MainGrid.RowDefinitions.Count(); i++)
                    {

                        string rowValues = null;
                        bool rowFilled = false;
                        for (int j = 0; j < 4; j++)
                        {
                            var tb = MainGrid.Children.Cast<UIElement>().First(e => Grid.GetRow(e) == i && Grid.GetColumn(e) == j) as TextBox;
                            if (!string.IsNullOrWhiteSpace(tb.Text.Trim()))
                            {
                                rowFilled = true;
                            }
                        }
                        // Rows with all four cells blank are skipped, and num keeps counting only
                        // filled rows, so question numbers stay contiguous. For example, if row 0
                        // is empty and row 1 is filled, row 1 is saved as questions 1 to 4.
                        if (rowFilled)
                        {
                            for (int j = 0; j < 4; j++)
                            {
                                var tb = MainGrid.Children.Cast<UIElement>().First(e => Grid.GetRow(e) == i && Grid.GetColumn(e) == j) as TextBox;
                                rowValues = rowValues + "(" + formid + "," + section.ToString() + "," + num.ToString() + ",'" + DataEncrypt.Encrypt(tb.Text, DataEncrypt.pass) + "','" + employee.EMPID + "'" + "),";
                                num++;
                            }

                            values = values + rowValues;
                        }
                    }
                }
            }
            // The comment row (question -1) is appended at every level, even when the comment is
            // empty.
            values = values + "(" + formid + "," + section.ToString() + "," + "-1" + ",'" + DataEncrypt.Encrypt(Commenttxtbox.Text, DataEncrypt.pass) + "','" + employee.EMPID + "'" + "),";
            try
            {
                // Strips the trailing comma; values always ends with the comment tuple here, so
                // the string is never null at this point.
                values = values.Remove(values.Length - 1, 1);
            }
            catch
            {

            }
            // The stored open-ended rows are deleted here, as a side effect, before the caller
            // receives the values, so the new tuples take their place once inserted.
            CreateDeleteStatement();
            return values;
        }
    }
}
