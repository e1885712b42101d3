/*
 * Builds a WPF grid for one appraisal category: a header row with the category number and
 * parameter, then one row per question holding its description and, for each appraiser column, a
 * vertical stack of score cells taken from the question's weightage text. Font sizes and row
 * heights come from a per-employee entry in Settings.txt, read before any element is created. Rows
 * of shortendedQuestionDT whose Question column equals gridnumber mark chosen scores in yellow,
 * and the highest score parsed is kept in largestScore. The finished grid is placed in the XAML
 * stackPanel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Data.SQLite;
using Newtonsoft.Json;
using System.IO;

namespace PerformanceAppraisal.UserControls
{
    /// <summary>
    /// Interaction logic for MCQ.xaml
    /// </summary>
    public partial class MCQ : UserControl
    {
        /// <summary>
        /// Filled entirely by the constructor: column 0 holds the text and columns 1 to n hold one
        /// column per appraiser.
        /// </summary>
        public Grid QuestionGrid = new Grid();

        /// <summary>
        /// Every branch of the constructor's font switch reassigns the sizes and heights below, so
        /// these initial values are replaced before any element uses them.
        /// </summary>
        private int TitleFont = 16;
        private int OptionFont = 14;
        private int ScoreFont = 12;
        /// <summary>
        /// Highest weightage parsed across all questions and score cells. It stays 0 when there are
        /// no appraisers, because scores are only parsed while building appraiser cells. For
        /// weightages "1-2-3" and "2-4" it ends at 4.
        /// </summary>
        public int largestScore = 0;
        private int TitleHeight = 35;
        private int OptionHeight = 40;
        public MCQ(List<string> Appraisers, KeyValuePair<int, Categories> cate, DataTable shortendedQuestionDT, int gridnumber)
        {
            InitializeComponent();
            Dictionary<string, int> settings = new Dictionary<string, int>();
            // Settings.txt must be JSON mapping employee ID text to a font choice; the relative
            // path resolves against the process working directory.
            string json = System.IO.File.ReadAllText("Settings.txt");
            settings = JsonConvert.DeserializeObject<Dictionary<string, int>>(json);
            int font = 0;
            // An ID with no entry leaves font at 0, which takes the default branch.
            if(settings.ContainsKey(employee.EMPID))
            {
                font = settings[employee.EMPID];
            }
            // Choices 1, 2 and 3 go from smaller to larger text. Choice 2 and the default give
            // identical values, so any value outside 1 to 3 renders like choice 2.
            switch(font)
            {
                case 1:
                    TitleFont = 14;
                    OptionFont = 12;
                    ScoreFont = 10;

                    TitleHeight = 30;
                    OptionHeight = 35;
                    break;
                case 2:
                    TitleFont = 16;
                    OptionFont = 14;
                    ScoreFont = 12;

                    TitleHeight = 30;
                    OptionHeight = 40;
                    break;
                case 3:
                    TitleFont = 20;
                    OptionFont = 16;
                    ScoreFont = 14;

                    TitleHeight = 40;
                    OptionHeight = 45;
                    break;
                default:
                    TitleFont = 16;
                    OptionFont = 14;
                    ScoreFont = 12;

                    TitleHeight = 30;
                    OptionHeight = 40;
                    break;
            }
  
            var a = cate.Value;
            Dictionary<int, Question> questions = a.questions;

            // Star sizing lets the question text take whatever width the fixed-width appraiser
            // columns leave.
            ColumnDefinition newCol = new ColumnDefinition();
            newCol.Width = new GridLength(100, GridUnitType.Star);
            QuestionGrid.ColumnDefinitions.Add(newCol);

            // Row 0 is the header; question rows are added from index 1 in the loop below.
            RowDefinition headerRow = new RowDefinition();
            headerRow.Height = new GridLength(TitleHeight, GridUnitType.Pixel);
            QuestionGrid.RowDefinitions.Add(headerRow);

            QuestionGrid.Margin = new Thickness(0, 0, 0, 20);

            // adding columns for appraisers
            for (int i=0; i< Appraisers.Count; i++)
            {
                // Adds one 45-pixel column per appraiser at index i + 1, since column 0 is the
                // description. Each column gets an AliceBlue header cell in row 0 even if no score
                // cells are later built for it.
                ColumnDefinition appraiserColumn = new ColumnDefinition();
                appraiserColumn.Width = new GridLength(45, GridUnitType.Pixel);
                QuestionGrid.ColumnDefinitions.Add(appraiserColumn);

                Rectangle borderRect = new Rectangle();
                borderRect.Fill = new SolidColorBrush(Colors.AliceBlue);
                QuestionGrid.Children.Add(borderRect);
                Grid.SetRow(borderRect, 0);
                Grid.SetColumn(borderRect, i + 1);
            }

            //parameter title
            TextBlock title = new TextBlock();
            // The header is the category key, a dot and the parameter; key 3 with parameter
            // "Quality" gives "3.Quality".
            title.Text = cate.Key.ToString() + "." + a.Parameter;
            title.FontSize = TitleFont;
            title.HorizontalAlignment = HorizontalAlignment.Left;
            title.FontWeight = FontWeights.Bold;
            title.Margin = new Thickness(5, 5, 0, 0);
            title.VerticalAlignment = VerticalAlignment.Center;

            Rectangle paraborder = new Rectangle();
            paraborder.Fill = new SolidColorBrush(Colors.AliceBlue);

            // The background rectangle is added before the title because later Grid children draw
            // on top; in the reverse order the rectangle would cover the text.
            QuestionGrid.Children.Add(paraborder);
            QuestionGrid.Children.Add(title);

            Grid.SetRow(title, 0);
            Grid.SetColumn(title, 0);

            Grid.SetRow(paraborder, 0);
            Grid.SetColumn(paraborder, 0);

            // Deferred query: it is re-run for every score cell below rather than evaluated once.
            var FilteredQuestionDT = shortendedQuestionDT.AsEnumerable().Where(dataRow =>  dataRow.Field<int>("Question") == gridnumber);

            // Tracks the grid row for the current question; questions are laid out in the
            // dictionary's enumeration order.
            int row = 1;
            foreach (KeyValuePair<int, Question> question in questions)
            {
                Question q = question.Value;
                RowDefinition rows = new RowDefinition();
                rows.Height = new GridLength(OptionHeight, GridUnitType.Pixel);
                QuestionGrid.RowDefinitions.Add(rows);


                Border grdborder = new Border();

                // A bottom-only 1-pixel line separates consecutive question rows in column 0.
                grdborder.BorderThickness = new Thickness(0, 0, 0, 1);
                var bc = new BrushConverter();
                grdborder.BorderBrush = (Brush)bc.ConvertFrom("#FFCBCBCB");

                // A 5-pixel left edge overlaid on column 0, painted with a transparent brush so it
                // shows no colour.
                Border greenborder = new Border();
                greenborder.BorderThickness = new Thickness(5, 0, 0, 0);
                greenborder.BorderBrush = new SolidColorBrush(Colors.Transparent);
                //question description
                TextBlock description = new TextBlock();
                description.Text = q.description;
                description.FontSize = OptionFont;
                description.HorizontalAlignment = HorizontalAlignment.Left;
                description.TextWrapping = TextWrapping.WrapWithOverflow;
                description.Margin = new Thickness(5, 0, 0, 0);
                description.VerticalAlignment = VerticalAlignment.Center;

                // Splits on hyphens, spaces, slashes and commas, so "1-2-3" gives three cells.
                // Adjacent separators such as ", " leave an empty entry. Every entry goes through
                // Convert.ToInt32, so the text must hold integers divided by single separators.
                string[] weightages = q.Weightage.Split('-',' ','/',',');
                for (int j=0; j< Appraisers.Count(); j++)
                {
                    // Score cells are built only for the first four appraisers (j from 0 to 3).
                    // Any later appraiser keeps its header column but gets no cells in question
                    // rows.
                    if(j < 4)
                    {
                        // A nested grid with one equal-height star row per weightage, placed in
                        // this question's row and the appraiser's column.
                        Grid scoregrd = new Grid();
                        scoregrd.Height = OptionHeight;
                        scoregrd.Width = 50;

                        QuestionGrid.Children.Add(scoregrd);

                        Grid.SetRow(scoregrd, row);
                        Grid.SetColumn(scoregrd, j + 1);
                        for (int k = 0; k < weightages.Length; k++)
                        {
                            RowDefinition newRow = new RowDefinition();
                            newRow.Height = new GridLength(1, GridUnitType.Star);
                            scoregrd.RowDefinitions.Add(newRow);

                            // This runs inside the appraiser loop, so each weightage is compared
                            // once per appraiser; the maximum comes out the same.
                            if(Convert.ToInt32(weightages[k]) > this.largestScore)
                            {
                                this.largestScore = Convert.ToInt32(weightages[k]);
                            }

                            TextBlock weightage = new TextBlock();
                            weightage.Text = weightages[k];
                            weightage.FontSize = ScoreFont;
                            weightage.HorizontalAlignment = HorizontalAlignment.Center;
                            weightage.VerticalAlignment = VerticalAlignment.Center;

                            // Left, right and bottom lines outline each cell; stacked in the
                            // nested grid's rows, they form a vertical list of boxes.
                            Border border = new Border();
                            border.BorderThickness = new Thickness(1, 0, 1, 1);
                            border.BorderBrush = (Brush)bc.ConvertFrom("#FFCBCBCB");
                            border.Background= new SolidColorBrush(Colors.Transparent);

                            scoregrd.Children.Add(weightage);

                            Grid.SetRow(weightage, k);
                            Grid.SetColumn(weightage, 0);

                            scoregrd.Children.Add(border);
                            Grid.SetRow(border, k);
                            Grid.SetColumn(border, 0);

                            // A data row marks this cell when its fifth column equals the
                            // appraiser's 1-based column (j + 1) and its fourth column equals this
                            // weightage as an integer. For example, a row holding 4 and 2
                            // highlights the cell showing 4 under the second appraiser.
                            foreach (DataRow dr in FilteredQuestionDT)
                            {
                                string weight = dr[3].ToString();
                                if (Convert.ToInt32(dr[4]) == j + 1 && Convert.ToInt32(weight) == Convert.ToInt32(weightages[k]))
                                {
                                    Rectangle newBorder = new Rectangle();
                                    newBorder.Fill = new SolidColorBrush(Colors.Yellow);

                                    scoregrd.Children.Add(newBorder);
                                    Grid.SetRow(newBorder, k);
                                    Grid.SetColumn(newBorder, 0);
                                }
                            }
                            
                        }
                    }
                }

                // The description and both borders are added after the score grids, but they sit
                // in column 0, so they do not overlap them.
                QuestionGrid.Children.Add(description);
                Grid.SetRow(description, row);
                Grid.SetColumn(description, 0);

                QuestionGrid.Children.Add(grdborder);
                Grid.SetRow(grdborder, row);
                Grid.SetColumn(grdborder, 0);

                QuestionGrid.Children.Add(greenborder);
                Grid.SetRow(greenborder, row);
                Grid.SetColumn(greenborder, 0);
                // Advancing here puts the next question's elements into the row definition added
                // at the top of the next iteration.
                row++;
            }

            // stackPanel comes from the XAML; the finished grid is attached to it once, at the
            // end.
            stackPanel.Children.Add(QuestionGrid);
        }
    }
}
