using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data.SQLite;
using System.Data;

namespace PerformanceAppraisal.AdminPages
{
    /// <summary>
    /// Interaction logic for AppraiserAssignment.xaml
    /// </summary>
    public partial class AppraiserAssignment : Page
    {
        String EmployeeDbPath = File.ReadAllText(@"..\EMPLOYEE_DB_Location.txt");
        /// <summary>
        /// The path is bound as a parameter. The attachment holds only on the connection that runs
        /// it, so updateAppraisee attaches again.
        /// </summary>
        String SQLAttach = "Attach Database @employeeDb as employees";
        
        private SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        private DataTable AppraisersDT = new DataTable();
        public DataTable AppraiseeDT = new DataTable();
        public AppraiserAssignment()
        {
            InitializeComponent();
            // Both tables are later filled in place, so these views stay valid and the grids
            // follow every refill.
            AppraisersDataGrid.ItemsSource = AppraisersDT.AsDataView();
            AppraiseeDataGrid.DataContext = AppraiseeDT.AsDataView();

            try
            {
                using (SQLiteConnection conn2 = new SQLiteConnection(conn))
                {
                    using (SQLiteCommand comm = new SQLiteCommand(SQLAttach, conn2))
                    {
                        conn2.Open();
                        comm.Parameters.AddWithValue("@employeeDb", EmployeeDbPath);
                        comm.ExecuteNonQuery();
                        comm.Parameters.Clear();
                        // Only active employees are offered as appraisers.
                        comm.CommandText = "Select e.emp,e.department,e.name from  employees e " +
                                            " where " +
                                            " e.inactivedate is null " +
                                            "order by e.department";
                        using (SQLiteDataAdapter da = new SQLiteDataAdapter(comm))
                        {
                            da.Fill(AppraisersDT);
                        }
                        // Column order fixes the display indexes used below: 0 emp, 1 name, 2
                        // DEPT, 3 CAT, 4 Form, 5 group, 6–10 Appraiser1–5. DisplayIndex - 5 gives
                        // the appraiser number, so 7 maps to Appraiser2. This holds only while the
                        // grid shows columns in query order.
                        comm.CommandText = @"SELECT e.emp,
       e.name,
       e.department AS DEPT,
       e.category AS CAT,
       f.name AS Form,
       g.Name AS [group],
       e1.name AS Appraiser1,
       e2.name AS Appraiser2,
       e3.name AS Appraiser3,
       e4.name AS Appraiser4,
       e5.name AS Appraiser5
  FROM employees e
       LEFT JOIN
       appraisersassignment a ON a.appraisee = e.emp
       LEFT JOIN
       employees e1 ON e1.emp = a.appraiser1
       LEFT JOIN
       employees e2 ON e2.emp = a.appraiser2
       LEFT JOIN
       employees e3 ON e3.emp = a.appraiser3
       LEFT JOIN
       employees e4 ON e4.emp = a.appraiser4
       LEFT JOIN
       employees e5 ON e5.emp = a.appraiser5
       LEFT JOIN
       formtypes f ON f.Type = a.Type
       LEFT JOIN
       groupids g ON g.GroupID = a.groupid
 WHERE e.inactivedate IS NULL
 ORDER BY e.department,
          e.category;
";
                        using (SQLiteDataAdapter da = new SQLiteDataAdapter(comm))
                        {
                            da.Fill(AppraiseeDT);
                        }

                        // Column 0 is the group id, kept in the tag and written by
                        // SetGroupBtnClick; column 1 is shown.
                        comm.CommandText = @"select * from groupids order by name";

                        using (SQLiteDataReader rdr = comm.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                ComboBoxItem comboBoxItem = new ComboBoxItem();
                                comboBoxItem.Content = rdr[1].ToString();
                                comboBoxItem.Tag = rdr[0].ToString();
                                GroupComboBox.Items.Add(comboBoxItem);
                            }
                        }
                    }

                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void TreeBtnClick(object sender, RoutedEventArgs e)
        {
            Treechart treechart = new Treechart();
            treechart.Show();
        }

        private void DeleteBtnClick(object sender, RoutedEventArgs e)
        {
            if(AppraiseeDataGrid.SelectedCells.Count < 1)
            {
                MessageBox.Show("Please select a column");
                return;
            }
            else
            {
                // Form and group columns are refused here. Columns 0–3 cannot be selected at all.
                if(AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex == 4 || 
                   AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex == 5)
                {
                    MessageBox.Show("Please select a column");
                    return;
                }
            }

            // For two cells in the Appraiser2 column this builds "update appraisersassignment set
            // Appraiser2 = case appraisee when @appraisee0 then null when @appraisee1 then null
            // else Appraiser2 end". There is no WHERE, so every row is evaluated, but unselected
            // rows keep their value.
            String command = "update appraisersassignment set Appraiser" + (AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex - 5).ToString() + " = case appraisee  ";          
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            int cellIndex;
            cellIndex = AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex;
            foreach (DataGridCellInfo selectedCellInfo in AppraiseeDataGrid.SelectedCells)
            {
                DataGridColumn column = selectedCellInfo.Column;
                // All selected cells must share the first cell's column, since one statement sets
                // one column.
                if(cellIndex != column.DisplayIndex)
                {
                    MessageBox.Show("Please select one column at a time");
                    return;
                }
           
                DataRowView rowView = (DataRowView)selectedCellInfo.Item;
                String appraiseeParam = "@appraisee" + parameters.Count;
                command = command + "  when " + appraiseeParam + " then null ";
                parameters.Add(new SQLiteParameter(appraiseeParam, rowView["Emp"]));

                cellIndex = column.DisplayIndex;
 

            }
            command = command + " else Appraiser" + (AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex - 5).ToString() + " end";

            updateAppraisee(command, parameters);
        }

        private void AssignBtnClick(object sender, RoutedEventArgs e)
        {
            if(AppraiseeDataGrid.SelectedCells.Count < 1 || AppraisersDataGrid.SelectedCells.Count < 1)
            {
                MessageBox.Show("Please select a column");
                return;
            }else
            {
                if (AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex == 4 ||
                   AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex == 5)
                {
                    MessageBox.Show("Please select a column");
                    return;
                }
            }
            // The leading (0,0) row lets each selected cell be appended after a comma. It is
            // itself upserted as appraisee 0 every time.
            String command = "insert into appraisersassignment (appraisee,appraiser" + (AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex-5).ToString() + ") Values (0,0) ";
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            int row = 0;
            int cellIndex;
            cellIndex = AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex;
            foreach (DataGridCellInfo selectedCellInfo in AppraiseeDataGrid.SelectedCells)
            {
                DataGridColumn column = selectedCellInfo.Column;
                if(cellIndex != column.DisplayIndex)
                {
                    MessageBox.Show("Please select one column at a time");
                    return;
                }
                // The first selected appraiser is assigned to every selected cell.
                DataRowView rowViewSource = (DataRowView)AppraisersDataGrid.SelectedItems[0];
                DataRowView rowView = (DataRowView)selectedCellInfo.Item;
                command = command + ",(@appraisee" + row + ",@value" + row + ")";
                parameters.Add(new SQLiteParameter("@appraisee" + row, rowView["Emp"].ToString()));
                parameters.Add(new SQLiteParameter("@value" + row, rowViewSource["Emp"].ToString()));
                row++;
                
                cellIndex = column.DisplayIndex;
            }
            // The upsert needs a unique index on appraisee. Existing rows change only the chosen
            // appraiser column, taking the value offered for that row through excluded.
            command = command + " on conflict(appraisee) do update set appraiser"+(AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex - 5).ToString()+" = excluded.Appraiser" + (AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex - 5).ToString();
          
            updateAppraisee(command, parameters);
            

        }

        private void AppraiseeDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            foreach (DataGridCellInfo selectedCellInfo in e.AddedCells)
            {
                // Cells in emp, name, DEPT and CAT are removed from the selection as soon as they
                // are added. Only form, group and appraiser cells stay selected.
                if(selectedCellInfo.Column.DisplayIndex < 4)
                {
                    AppraiseeDataGrid.SelectedCells.Remove(selectedCellInfo);
                }
            }

        }

        /// <summary>
        /// Runs one statement built by a button handler, then reloads the appraisee table. Any
        /// failure is shown; if the statement itself fails, the table is not reloaded.
        /// </summary>
        private void updateAppraisee(String command, List<SQLiteParameter> parameters)
        {
            try
            {
                using (SQLiteConnection conn2 = new SQLiteConnection("Data Source = AppraisalDB"))
                {

                    using (SQLiteCommand comm = new SQLiteCommand(SQLAttach, conn2))
                    {
                        // The attach runs first because the refresh query joins employees on this
                        // connection.
                        conn2.Open();
                        comm.Parameters.AddWithValue("@employeeDb", EmployeeDbPath);
                        comm.ExecuteNonQuery();
                        comm.Parameters.Clear();
                        comm.CommandText = command;
                        foreach (SQLiteParameter parameter in parameters)
                        {
                            // The caller's parameter objects are added directly and cleared right
                            // after, so the refresh query runs without them.
                            comm.Parameters.Add(parameter);
                        }
                        comm.ExecuteNonQuery();
                        comm.Parameters.Clear();

                        comm.CommandText = @"SELECT e.emp,
       e.name,
       e.department AS DEPT,
       e.category AS CAT,
       f.name AS Form,
       g.Name AS [group],
       e1.name AS Appraiser1,
       e2.name AS Appraiser2,
       e3.name AS Appraiser3,
       e4.name AS Appraiser4,
       e5.name AS Appraiser5
  FROM employees e
       LEFT JOIN
       appraisersassignment a ON a.appraisee = e.emp
       LEFT JOIN
       employees e1 ON e1.emp = a.appraiser1
       LEFT JOIN
       employees e2 ON e2.emp = a.appraiser2
       LEFT JOIN
       employees e3 ON e3.emp = a.appraiser3
       LEFT JOIN
       employees e4 ON e4.emp = a.appraiser4
       LEFT JOIN
       employees e5 ON e5.emp = a.appraiser5
       LEFT JOIN
       formtypes f ON f.Type = a.Type
       LEFT JOIN
       groupids g ON g.GroupID = a.groupid
 WHERE e.inactivedate IS NULL
 ORDER BY e.department,
          e.category";
                        using (SQLiteDataAdapter da = new SQLiteDataAdapter(comm))
                        {
                            // Cleared and refilled in place so the bound grid keeps its view.
                            AppraiseeDT.Clear();
                            da.Fill(AppraiseeDT);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void SetFormBtnClick(object sender, RoutedEventArgs e)
        {
            if (AppraiseeDataGrid.SelectedCells.Count < 1)
            {
                MessageBox.Show("Please select form column");
                return;
            }
            else
            {
                // Only the Form column is accepted.
                if (AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex != 4)
                {
                    MessageBox.Show("Please select form column");
                    return;
                }              
                
            }
            if (FormComboBox.SelectedItem == null)
            {
                MessageBox.Show("Please choose a form");
                return;
            }
            String command = "insert into appraisersassignment (appraisee, type) Values (0,0) ";
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            int row = 0;
            int cellIndex;
            cellIndex = AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex;
            foreach (DataGridCellInfo selectedCellInfo in AppraiseeDataGrid.SelectedCells)
            {
                DataGridColumn column = selectedCellInfo.Column;
                if (cellIndex != column.DisplayIndex)
                {
                    MessageBox.Show("Please select one column at a time");
                    return;
                }
                DataRowView rowView = (DataRowView)selectedCellInfo.Item;
                command = command + ",(@appraisee" + row + ",@value" + row + ")";
                parameters.Add(new SQLiteParameter("@appraisee" + row, rowView["Emp"].ToString()));
                // Every selected appraisee gets the type from the chosen form's tag.
                parameters.Add(new SQLiteParameter("@value" + row, ((ComboBoxItem)FormComboBox.SelectedItem).Tag.ToString()));
                row++;

                cellIndex = column.DisplayIndex;
            }
            command = command + " on conflict(appraisee) do update set type = excluded.type" ;

            updateAppraisee(command, parameters);
        }
        private void SetGroupBtnClick(object sender, RoutedEventArgs e)
        {
            if (AppraiseeDataGrid.SelectedCells.Count < 1)
            {
                MessageBox.Show("Please select group column");
                return;
            }
            else
            {
                // Only the group column is accepted.
                if (AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex != 5)
                {
                    MessageBox.Show("Please select group column");
                    return;
                }
            }
            if (GroupComboBox.SelectedItem == null)
            {
                MessageBox.Show("Please choose a group");
                return;
            }
            String command = "insert into appraisersassignment (appraisee, groupid) Values (0,0) ";
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            int row = 0;
            int cellIndex;
            cellIndex = AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex;
            foreach (DataGridCellInfo selectedCellInfo in AppraiseeDataGrid.SelectedCells)
            {
                DataGridColumn column = selectedCellInfo.Column;
                if (cellIndex != column.DisplayIndex)
                {
                    MessageBox.Show("Please select one column at a time");
                    return;
                }
                DataRowView rowView = (DataRowView)selectedCellInfo.Item;
                command = command + ",(@appraisee" + row + ",@value" + row + ")";
                parameters.Add(new SQLiteParameter("@appraisee" + row, rowView["Emp"].ToString()));
                // The group id comes from the tag set when the combo box was filled.
                parameters.Add(new SQLiteParameter("@value" + row, ((ComboBoxItem)GroupComboBox.SelectedItem).Tag.ToString()));
                row++;

                cellIndex = column.DisplayIndex;
            }
            command = command + " on conflict(appraisee) do update set groupid = excluded.groupid";

            updateAppraisee(command, parameters);
        }

        private void DeleteFormBtnClick(object sender, RoutedEventArgs e)
        {
            if (AppraiseeDataGrid.SelectedCells.Count < 1)
            {
                MessageBox.Show("Please select group or form column");
                return;
            }

            String command = "update appraisersassignment set type = case appraisee  ";
            String columnName = "type";
            // DisplayIndex 4 clears type and 5 clears groupid; any other column is refused.
            switch (AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex)
            {
                case 4:
                    command = "update appraisersassignment set type = case appraisee  ";
                    columnName = "type";
                    break;
                case 5:
                    command = "update appraisersassignment set groupid = case appraisee  ";
                    columnName = "groupid";
                    break;
                default:
                    MessageBox.Show("Please select Group or form column");
                    return;
            }
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            int cellIndex;
            cellIndex = AppraiseeDataGrid.SelectedCells[0].Column.DisplayIndex;
            foreach (DataGridCellInfo selectedCellInfo in AppraiseeDataGrid.SelectedCells)
            {
                DataGridColumn column = selectedCellInfo.Column;
                if (cellIndex != column.DisplayIndex)
                {
                    MessageBox.Show("Please select one column at a time");
                    return;
                }

                DataRowView rowView = (DataRowView)selectedCellInfo.Item;
                String appraiseeParam = "@appraisee" + parameters.Count;
                command = command + "  when " + appraiseeParam + " then null ";
                parameters.Add(new SQLiteParameter(appraiseeParam, rowView["Emp"]));

                cellIndex = column.DisplayIndex;


            }
            // columnName in the else branch keeps the current value of every row not selected.
            command = command + " else " + columnName + " end";

            updateAppraisee(command, parameters);

        }

        private void SetGroupBtn_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
