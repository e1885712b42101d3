/*
 * Shows the recommendation options for one appraisal form and the choices each appraiser made. The
 * user's font choice sets header and list sizes, the form type picks which pair of RadioButton
 * options is added, and recommendationDict maps appraiser names to a stored option index. In
 * viewing mode the option list is collapsed and every entry is printed as a name and option text.
 * Otherwise the current employee's own entry checks its button and the other entries are printed.
 * CreateInsertStatement reads back the checked option as an encrypted index.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace PerformanceAppraisal.UserControls
{
    /// <summary>
    /// Interaction logic for Recommendation.xaml
    /// </summary>
    public partial class Recommendation : UserControl
    {
        /// <summary>
        /// Header and list text sizes, set once from userChoice in the constructor.
        /// </summary>
        private int fontsize;
        private int txtfontsize;
        public Recommendation(Dictionary<string,int> recommendationDict, int level, int formtype, bool viewing, int userChoice)
        {
            InitializeComponent();
            // userChoice 1 to 3 picks smaller to larger text and header row height; any other
            // value, including 0, gets the same values as choice 2.
            switch(userChoice)
            {
                case 1:
                    this.fontsize = 14;
                    Grid1.RowDefinitions[0].Height = new GridLength(30, GridUnitType.Pixel);
                    txtfontsize = 12;
                    break;
                case 2:
                    this.fontsize = 16;
                    Grid1.RowDefinitions[0].Height = new GridLength(35, GridUnitType.Pixel);
                    txtfontsize = 14;
                    break;
                case 3:
                    this.fontsize = 20;
                    Grid1.RowDefinitions[0].Height = new GridLength(40, GridUnitType.Pixel);
                    txtfontsize = 16;
                    break;
                default:
                    this.fontsize = 16;
                    Grid1.RowDefinitions[0].Height = new GridLength(35, GridUnitType.Pixel);
                    txtfontsize = 14;
                    break;
            }

            Headertxt.FontSize = fontsize;
            RecommendationList.FontSize = txtfontsize;
            // Form types 1–4, 5–8 and 9–10 each get one pair of options. Any other value adds
            // none, which leaves no RadioButton for the index lookups below.
            switch(formtype)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    RadioButton forupgrading = new RadioButton();
                    forupgrading.Content = "For Upgrading";
                    RadioButton forpromotion = new RadioButton();
                    forpromotion.Content = "For Promotion";
                    RecommendationList.Items.Add(forupgrading);
                    RecommendationList.Items.Add(forpromotion);
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                    RadioButton confirmationofemp = new RadioButton();
                    confirmationofemp.Content = "Confirmation Of Employment";
                    RadioButton probationtobeextended = new RadioButton();
                    probationtobeextended.Content = "Probation to be extended";
                    RecommendationList.Items.Add(confirmationofemp);
                    RecommendationList.Items.Add(probationtobeextended);
                    break;
                case 9:
                case 10:
                    RadioButton confirmofpromotion = new RadioButton();
                    confirmofpromotion.Content = "Confirmation of Promotion";
                    RadioButton withholdpromotion = new RadioButton();
                    withholdpromotion.Content = "Withold Promotion";
                    RecommendationList.Items.Add(confirmofpromotion);
                    RecommendationList.Items.Add(withholdpromotion);
                    break;
            }

            // Read-only mode: row 1 and the list get zero height, so only the text summary built
            // below is visible.
            if(viewing)
            {
                Grid1.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Pixel);
                RecommendationList.Height=0;
                foreach(KeyValuePair<string, int> rec in recommendationDict)
                {
                    // Stored values count RadioButtons only, as CreateInsertStatement does, while
                    // Items is indexed from its first entry. The +1 offset expects one entry ahead
                    // of the added options, so a stored 0 reads Items[1].
                    RadioButton rb = this.RecommendationList.Items[rec.Value+1] as RadioButton;

                    TextBlock tb = new TextBlock();
                    tb.FontSize = txtfontsize;
                    Run appraiserName = new Run();
                    // Each summary is the appraiser name in bold followed by a colon and a
                    // newline, then the chosen option's text.
                    appraiserName.Text = rec.Key?.ToString() + ":\n";
                    appraiserName.FontWeight = FontWeights.Bold;
                    appraiserName.FontSize = txtfontsize;

                    Run checkboxvalue = new Run();
                    checkboxvalue.Text = rb.Content?.ToString() + "\n";
                    checkboxvalue.FontSize = txtfontsize;

                    tb.Inlines.Add(appraiserName);
                    tb.Inlines.Add(checkboxvalue);

                    this.Recommendations.Children.Add(tb);
                }
            }
            else
            {
                foreach (KeyValuePair<string, int> rec in recommendationDict)
                {
                    // Compares against employee.name ignoring case. The current user's own choice
                    // is restored as a checked button, while other appraisers' choices are shown
                    // as text.
                    if (rec.Key.ToUpper() != employee.name.ToUpper())
                    {
                        RadioButton rb = this.RecommendationList.Items[rec.Value+1] as RadioButton;

                        TextBlock tb = new TextBlock();
                        tb.FontSize = txtfontsize;
                        Run appraiserName = new Run();
                        appraiserName.Text = rec.Key?.ToString() + ":\n";
                        appraiserName.FontWeight = FontWeights.Bold;
                        appraiserName.FontSize = txtfontsize;

                        Run checkboxvalue = new Run();
                        checkboxvalue.Text = rb.Content?.ToString() + "\n";
                        checkboxvalue.FontSize = txtfontsize;

                        tb.Inlines.Add(appraiserName);
                        tb.Inlines.Add(checkboxvalue);

                        this.Recommendations.Children.Add(tb);
                    }
                    else
                    {
                        RadioButton rb = this.RecommendationList.Items[rec.Value+1] as RadioButton;
                        rb.IsChecked = true;
                    }

                }
            }
        }

        /// <summary>
        /// Returns the position of the first checked option, counted over RadioButtons only, passed
        /// through DataEncrypt.Encrypt with DataEncrypt.pass. If the second option is checked, the
        /// result is Encrypt("1", DataEncrypt.pass). If none is checked, it returns the literal
        /// string "null".
        /// </summary>
        public String CreateInsertStatement()
        {
            int i = 0;
            string recommend = "null";
            foreach (object o in RecommendationList.Items)
            {
                if (o is RadioButton)
                {
                    RadioButton rb = o as RadioButton;
                    if (rb.IsChecked == true)
                    {
                        recommend = DataEncrypt.Encrypt(i.ToString(), DataEncrypt.pass);
                        break;
                    }
                    // Incremented only past unchecked RadioButtons, so i equals the checked
                    // button's index among RadioButtons when the loop breaks.
                    i++;
                }
            }

            return recommend;
        }

        /// <summary>
        /// Unchecks every RadioButton in the list, whatever the sender or event arguments.
        /// </summary>
        public void selectionChanged(object sender, EventArgs e)
        {
            foreach(object o in RecommendationList.Items)
            {
                if(o is RadioButton)
                {
                    RadioButton rb = o as RadioButton;
                    rb.IsChecked = false;
                }
            }
        }
    }
}
