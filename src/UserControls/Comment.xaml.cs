/*
 * Shows one comment section of an appraisal form and, when editing, holds the current appraiser's
 * own comment. The constructor sizes fonts from userChoice. In viewing mode it lists every
 * non-blank comment read-only under column 3 of its row. Otherwise it loads the rows whose
 * appraiseremp equals employee.EMPID into the textbox and lists the rest below.
 * CreateInsertStatement turns the textbox into a values tuple for an insert built by the caller,
 * or returns null when the section is locked.
 */
using PerformanceAppraisal.UserControls;
using System;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data;

namespace PerformanceAppraisal.UserControls
{
    /// <summary>
    /// Interaction logic for Comment.xaml
    /// </summary>
    public partial class Comment : UserControl
    {
        string formid;
        int SectionNum;
        int level;
        int formtype;
        int fontsize;
        int txtfontsize;
        public Comment(string Title, String formid, int SectionNum, DataTable DT, int level, int formtype,bool viewing,int userChoice)
        {
            InitializeComponent();
            switch (userChoice)
            {
                // userChoice 1, 2 and 3 give title/text sizes 14/12, 16/14 and 20/16 with header
                // rows of 30, 35 and 40 pixels; any other value matches 2.
                case 1: fontsize = 14;
                    this.HeaderBar.RowDefinitions[0].Height = new GridLength(30, GridUnitType.Pixel);
                    txtfontsize = 12;
                    break;
                case 2: fontsize = 16;
                    this.HeaderBar.RowDefinitions[0].Height = new GridLength(35, GridUnitType.Pixel);
                    txtfontsize = 14;
                    break;
                case 3: fontsize = 20;
                    this.HeaderBar.RowDefinitions[0].Height = new GridLength(40, GridUnitType.Pixel);
                    txtfontsize = 16;
                    break;
                default:
                    fontsize = 16;
                    this.HeaderBar.RowDefinitions[0].Height = new GridLength(35, GridUnitType.Pixel);
                    txtfontsize = 14;
                    break;
            }
            this.TitleTxt.FontSize = fontsize;
            Commenttxtbox.FontSize = txtfontsize;
            this.SectionNum = SectionNum;
            this.formid = formid;
            TitleTxt.Text = Title;
            this.level = level;
            this.formtype = formtype;
            if (viewing)
            {
                // Column 0 holds the comment text and column 3 the bold heading shown before it.
                var rows1 = from DataRow a in DT.AsEnumerable() select a;
                foreach (DataRow R in rows1)
                {
                    string comment = R[0].ToString();
                    if (!string.IsNullOrWhiteSpace(comment))
                    {
                        TextBlock tb = new TextBlock();
                        tb.FontSize = txtfontsize;
                        System.Windows.Documents.Run r1 = new Run();
                        r1.Text = R[3].ToString()+":\n";
                        r1.FontWeight = FontWeights.Bold;
                        r1.FontSize = txtfontsize;
                        System.Windows.Documents.Run r2 = new Run();
                        r2.Text = comment + "\n";
                        r2.FontSize = txtfontsize;
                        tb.Inlines.Add(r1);
                        tb.Inlines.Add(r2);

                        tb.TextWrapping = TextWrapping.WrapWithOverflow;
                        stackPanel.Children.Add(tb);
                    }
                }
                // The textbox is collapsed to zero height and disabled, leaving only the list.
                Commenttxtbox.Height = 0;
                Commenttxtbox.IsEnabled = false;
            }
            else
            {
                // Several rows from the same appraiser are appended with no separator between
                // them.
                var rows1 = from DataRow a in DT.AsEnumerable() where a.Field<string>("appraiseremp") == employee.EMPID select a;
                foreach (DataRow R in rows1)
                {
                    Commenttxtbox.Text += R[0].ToString();
                }
                // A row with a null appraiseremp is not equal to employee.EMPID, so it lands in
                // this list.
                var rows2 = from DataRow a in DT.AsEnumerable() where a.Field<string>("appraiseremp") != employee.EMPID select a;
                foreach (DataRow R in rows2)
                {
                    if (!string.IsNullOrWhiteSpace(R[0].ToString()))
                    {
                        TextBlock tb = new TextBlock();
                        tb.FontSize = txtfontsize;
                        tb.TextWrapping = TextWrapping.WrapWithOverflow;
                        tb.Text += R[3].ToString() + ":\n   ";
                        tb.Text += R[0].ToString();
                        stackPanel.Children.Add(tb);
                    }
                }
                // Level 1 on form types 3 or 4 is read-only; CreateInsertStatement checks the same
                // condition and returns null.
                if (level == 1 && formtype>2 && formtype <5)
                {
                    Commenttxtbox.IsEnabled = false;
                }
            }
        }
        public String CreateInsertStatement(int sectionNumber)
        {
            if (level == 1 && formtype > 2 && formtype < 5)
            {
                return null;
            }
            else
            {
                // For example, formid 12 and section 2 give (12,2,0,'encrypted text','E01') with
                // the employee id E01. Quotes in the id are doubled, and a null id becomes empty.
                string newstring = "(" + formid + "," + sectionNumber + ",0,'" + DataEncrypt.Encrypt(Commenttxtbox.Text, DataEncrypt.pass) + "','" + (employee.EMPID ?? "").Replace("'", "''") + "')";
                return newstring;
            }
        }
    }
}
