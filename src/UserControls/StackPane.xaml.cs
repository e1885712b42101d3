/*
 * Draws one horizontal strip for an appraisee: department, group, employee number and name,
 * followed by one cell per appraiser. For viewers above level 5, each appraiser cell is coloured
 * by status and becomes interactive. Hovering a green cell shows a hand cursor, and clicking it,
 * after confirmation, sets that appraiser's status to 'Saved' in the AppraisalDB SQLite database.
 * Appraiser cells carry level and form ID in their Tag. The button handlers instead read a
 * backslash-separated Tag from the button's parent StackPanel to open, edit or delete a form.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Data.SQLite;
using System.IO;
using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.MessageBox;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;

namespace PerformanceAppraisal.UserControls
{
    /// <summary>
    /// Interaction logic for StackPane.xaml
    /// </summary>
    public partial class StackPane : System.Windows.Controls.UserControl
    {
        public List<Appraiser> appraisers;
        public Appraisee appraisee;
        /// <summary>
        /// Passed on to ViewAppraisalForm when a form is opened from ViewClick.
        /// </summary>
        private int sessionid;

        private string employeeDbPath = File.ReadAllText("..\\EMPLOYEE_DB_Location.txt");
        private string SQLAttach = "Attach Database @dbPath as employees";

        /// <summary>
        /// Template connection that is not opened itself; appraiseeClick copies it into a fresh
        /// connection for each update.
        /// </summary>
        SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection("Data Source = AppraisalDB");
        public StackPane(List<Appraiser>appraisers, Appraisee appraisee, int level, int sessionid)
        {
            InitializeComponent();
            this.appraisers = appraisers;
            this.appraisee = appraisee;
            this.sessionid = sessionid;

            TextBlock dept = new TextBlock();
            dept.Text = appraisee.Dept.ToString();
            dept.FontSize = 12;
            dept.FontWeight = FontWeights.SemiBold;
            dept.VerticalAlignment = VerticalAlignment.Center;
            dept.HorizontalAlignment = HorizontalAlignment.Center;
            dept.TextAlignment = TextAlignment.Center;
            dept.Width = 120;

            TextBlock groupName = new TextBlock();
            groupName.Text = appraisee.GroupName.ToString();
            groupName.FontSize = 12;
            groupName.FontWeight = FontWeights.SemiBold;
            groupName.VerticalAlignment = VerticalAlignment.Center;
            groupName.HorizontalAlignment = HorizontalAlignment.Center;
            groupName.TextAlignment = TextAlignment.Center;
            groupName.Width = 120;

            TextBlock empNum = new TextBlock();
            empNum.Text = appraisee.EMP.ToString();
            empNum.FontSize = 12;
            empNum.FontWeight = FontWeights.SemiBold;
            empNum.VerticalAlignment = VerticalAlignment.Center;
            empNum.HorizontalAlignment = HorizontalAlignment.Center;
            empNum.TextAlignment = TextAlignment.Center;
            empNum.Width = 60;

            TextBlock name = new TextBlock();
            name.Text = appraisee.Name.ToString();
            name.FontSize = 12;
            name.FontWeight = FontWeights.SemiBold;
            name.VerticalAlignment = VerticalAlignment.Center;
            name.HorizontalAlignment = HorizontalAlignment.Center;
            name.TextAlignment = TextAlignment.Center;
            name.TextTrimming = TextTrimming.CharacterEllipsis;
            name.Width = 200;

            stack.Children.Add(dept);
            stack.Children.Add(groupName);
            stack.Children.Add(empNum);
            stack.Children.Add(name);

            foreach (Appraiser appraiser in appraisers)
            {
                TextBlock tb= new TextBlock();
                tb.Text = appraiser.Name.ToString();
                tb.FontSize = 12;
                tb.FontWeight = FontWeights.Normal;
                tb.VerticalAlignment = VerticalAlignment.Center;
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                tb.TextAlignment = TextAlignment.Center;
                tb.TextTrimming = TextTrimming.CharacterEllipsis;
                tb.Width = 150;
                tb.Margin = new Thickness(10, 0, 0, 0);

                // Appraisers above level 3 are shown in bold italic.
                if(appraiser.level > 3)
                {
                    tb.FontWeight = FontWeights.Bold;
                    tb.FontStyle = FontStyles.Italic;
                }

                Grid grd = new Grid();
                // The Tag holds level and form ID joined by '-', so level 4 and form 17 give
                // "4-17". appraiseeClick splits it back on '-', so a form ID containing '-' would
                // shift the parts.
                grd.Tag = appraiser.level + "-" + appraisee.FormID;
                grd.Children.Add(tb);
                grd.Margin = new Thickness(0, 0, 5, 5);
 
                // Only viewers above level 5 get status colours and handlers; for other viewers
                // the cell has no background and no events.
                if (level > 5)
                {
                    CheckStatus(grd, appraiser.Status);
                    grd.MouseEnter += new MouseEventHandler(Appraiser_hover);
                    grd.MouseLeave += new MouseEventHandler(Appraiser_leave);
                    grd.MouseLeftButtonDown += new MouseButtonEventHandler(appraiseeClick);
                }

                stack.Children.Add(grd);
            }
        }

        private void appraiseeClick(object sender, RoutedEventArgs e)
        {
            Grid tb = sender as Grid;
            string[] args = tb.Tag.ToString().Split('-');

            // Only green cells, which CheckStatus sets for "submitted", respond. A solid brush
            // prints as its colour, "#FF008000", regardless of its opacity.
            if (tb.Background.ToString().Equals("#FF008000"))
            {
                if (System.Windows.Forms.MessageBox.Show("Reject Form?", "ALERT", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning).Equals(DialogResult.OK) == true)
                {
                    try
                    {
                        // A new connection copied from the conn field is opened and disposed on
                        // each confirmed click.
                        using (SQLiteConnection cn = new SQLiteConnection(conn))
                        {
                            using (SQLiteCommand cm = new SQLiteCommand(SQLAttach, cn))
                            {
                                // ATTACH applies per connection, so it runs first on the same open
                                // connection that then executes the update.
                                cn.Open();
                                cm.Parameters.AddWithValue("@dbPath", employeeDbPath);
                                cm.ExecuteNonQuery();
                                // Cleared so the update carries only its own two parameters.
                                cm.Parameters.Clear();
                                cm.CommandText = "update appraiser set status = 'Saved' where formid = @formid and level = @level";
                                cm.Parameters.AddWithValue("@formid", args[1].ToString());
                                cm.Parameters.AddWithValue("@level", args[0].ToString());
                                cm.ExecuteNonQuery();
                            }
                        }

                        // Recoloured only after the update succeeds; on an exception the cell
                        // stays green and the exception text is shown instead.
                        tb.Background = new SolidColorBrush(Colors.Orange);
                        tb.Background.Opacity = 0.2;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Status must be one of the four lowercase values, matched case-sensitively. The opacity
        /// line needs a brush set by the switch, and a new Grid has no background.
        /// </summary>
        private void CheckStatus(Grid tb, string status)
        {

            switch (status)
            {
                case "not done":
                    tb.Background = new SolidColorBrush(Colors.Red);
                    break;

                case "saved":
                case "completed":
                    tb.Background = new SolidColorBrush(Colors.Orange);
                    break;

                case "submitted":
                    tb.Background = new SolidColorBrush(Colors.Green);
                    break;
            }

            // Opacity is set on the brush, so the cell tint is faint while the name text stays
            // fully opaque.
            tb.Background.Opacity = 0.2;
        }

        /// <summary>
        /// The Tag of the button's parent StackPanel holds fields separated by backslashes. Fields
        /// 0 to 7 build the appraisee, with field 7 passed before field 6. Fields 9 and 8 must
        /// parse as integers for the form window, which opens non-modally and stays on top.
        /// </summary>
        private void ViewClick(object sender, EventArgs e)
        {
            System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;
            StackPanel parent = button.Parent as StackPanel;

            string[] args = parent.Tag.ToString().Split('\\');

            appraisee app = new appraisee(args[0], args[1], args[2], args[3], args[4], args[5], args[7], args[6]);
            Window window = new ViewAppraisalForm(Convert.ToInt32(args[9]), sessionid, Convert.ToInt32(args[8]),6, app);
            window.Topmost = true;
            window.Show();
        }

        private void EditClick(object sender, EventArgs e)
        {
            System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;
            StackPanel parent = button.Parent as StackPanel;

            string[] args = parent.Tag.ToString().Split('\\');

            // Field 10 must be a two-digit year, month and day joined by hyphens, parsed with the
            // current culture. Fields 6, 5, 7 and 9 go to EditForms, which is shown modally.
            DateTime date = DateTime.ParseExact(args[10], "yy-MM-dd", null);
            EditForms window = new EditForms(args[6], args[5], args[7], args[9], date);
            window.ShowDialog();
        }

        private void DeleteClick(object sender, EventArgs e)
        {
            System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;
            StackPanel parent = button.Parent as StackPanel;

            string[] args = parent.Tag.ToString().Split('\\');

            // Field 0 names the person in the prompt, and Cancel is the default result.
            MessageBoxResult result = MessageBox.Show("Are you sure you want to delete " + args[0].ToString() + "'s form?", "Caution",
                      MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);

            if (result == MessageBoxResult.OK)
            {
                // Uses its own local connection rather than the conn field and does not attach the
                // employee database; only the forms row whose formid equals field 9 is deleted.
                using (SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB"))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("Delete from forms where formid = @formid", conn))
                    {
                        cmd.Parameters.AddWithValue("@formid", args[9].ToString());
                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Shows a hand cursor only over green cells, the ones appraiseeClick acts on.
        /// </summary>
        private void Appraiser_hover(object sender, RoutedEventArgs e)
        {
            Grid tb = sender as Grid;

            if (tb.Background.ToString().Equals("#FF008000"))
            {
                Mouse.OverrideCursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// Clears the application-wide override set by Appraiser_hover so the normal per-element
        /// cursor applies again.
        /// </summary>
        private void Appraiser_leave(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }
    }

    }
