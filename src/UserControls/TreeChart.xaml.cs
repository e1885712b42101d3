/*
 * Builds a chart with one 150-pixel column for each row of the appraisers table. Each column first
 * lists that row's non-empty appraiser names. It then queries the appraisal SQLite database, with
 * an employee database attached, for assignments in the same group that have exactly that
 * combination of appraisers. The matching employees are listed under bold department headings. All
 * columns share one set of 35-pixel rows, so the tallest column sets how many rows the grid has.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PerformanceAppraisal.UserControls
{
    /// <summary>
    /// Interaction logic for TreeChart.xaml
    /// </summary>
    public partial class TreeChart : UserControl
    {
        public TreeChart(string name, DataTable dtAppraisers)
        {
            InitializeComponent();

            // The whole text of this file, which is read relative to the working directory, is
            // used as the employee database path and bound to the ATTACH statement as a parameter.
            string employeeDbPath = File.ReadAllText("..\\EMPLOYEE_DB_Location.txt");
            string cmdAttachEmployeesDB = "Attach Database @employeeDbPath as employees";


            // This connection is never opened. Each column builds its own connection from it at
            // the using block below.
            SQLiteConnection appraisalDBConnection = new SQLiteConnection("Data Source = AppraisalDB");


            // The width starts at zero and grows by 150 for each appraiser row, so three rows give
            // a width of 450.
            this.Width = 0;
            lbl1.Content = name;
            for (int i = 0; i < dtAppraisers.Rows.Count; i++)
            {
                ColumnDefinition column = new ColumnDefinition();
                column.Width = new GridLength(1, GridUnitType.Star);
                this.grid.ColumnDefinitions.Add(column);


                this.Width += 150;

                DataRow dr = dtAppraisers.Rows[i];

                int rowIndex = 0;
                // The loop walks from appraiser5 down to appraiser1, and empty slots take no row.
                // For example, if only appraiser1 and appraiser3 are filled, appraiser3 lands in
                // row 0 and appraiser1 in row 1.
                for (int j = 5; j > 0; j--)
                {
                    if (!string.IsNullOrEmpty(dr["appraiser" + j.ToString()].ToString()))
                    {
                        RowDefinition row = new RowDefinition();
                        row.Height = new GridLength(35);
                        // A row is added only when this column goes past the rows already created.
                        // Because rowIndex restarts at 0 for each column, later columns reuse rows
                        // that earlier columns made.
                        if (rowIndex >= this.grid.RowDefinitions.Count)
                            this.grid.RowDefinitions.Add(row);


                        Label lbl = new Label();
                        lbl.Content = dr["appraiser" + j.ToString()].ToString();
                        lbl.HorizontalContentAlignment = HorizontalAlignment.Center;
                        this.grid.Children.Add(lbl);
                        Grid.SetRow(lbl, rowIndex);
                        Grid.SetColumn(lbl, i);


                        rowIndex++;
                    }
                }


                // Each numN value filters a.appraiserN. A blank value becomes an "is null" test,
                // since an equality comparison never matches NULL. A filled value becomes a bound
                // parameter.
                Dictionary<string, object> queryParameters = new Dictionary<string, object>();

                string num1 = string.Empty;
                if (string.IsNullOrWhiteSpace(dr["num1"].ToString()))
                {
                    num1 = "is null";
                }
                else
                {
                    num1 = "= @num1";
                    queryParameters["@num1"] = dr["num1"].ToString();
                }

                string num2 = string.Empty;
                if (string.IsNullOrWhiteSpace(dr["num2"].ToString()))
                {
                    num2 = "is null";
                }
                else
                {
                    num2 = "= @num2";
                    queryParameters["@num2"] = dr["num2"].ToString();
                }

                string num3 = string.Empty;
                if (string.IsNullOrWhiteSpace(dr["num3"].ToString()))
                {
                    num3 = "is null";
                }
                else
                {
                    num3 = "= @num3";
                    queryParameters["@num3"] = dr["num3"].ToString();
                }
                string num4 = string.Empty;
                if (string.IsNullOrWhiteSpace(dr["num4"].ToString()))
                {
                    num4 = "is null";
                }
                else
                {
                    num4 = "= @num4";
                    queryParameters["@num4"] = dr["num4"].ToString();
                }
                string num5 = string.Empty;
                if (string.IsNullOrWhiteSpace(dr["num5"].ToString()))
                {
                    num5 = "is null";
                }
                else
                {
                    num5 = "= @num5";
                    queryParameters["@num5"] = dr["num5"].ToString();
                }
                // The group id is always bound, while the numN parameters exist only when their
                // values are filled.
                queryParameters["@groupid"] = dr["groupid"];


                DataTable dtCurrent = new DataTable();
                using (var myConnection = new SQLiteConnection(appraisalDBConnection))
                {
                    using (var myCommand = new SQLiteCommand(cmdAttachEmployeesDB, myConnection))
                    {
                        myCommand.Parameters.AddWithValue("@employeeDbPath", employeeDbPath);
                        // The ATTACH must run on the same connection as the SELECT, because an
                        // attached database is visible only to that connection.
                        myConnection.Open();
                        myCommand.ExecuteNonQuery();
                        // The path parameter is cleared so that it does not carry over into the
                        // SELECT's parameter set.
                        myCommand.Parameters.Clear();
                        // Only the fixed "is null" or "= @numN" fragments are concatenated into
                        // the text, and all values arrive through parameters. Sorting by
                        // department is what lets the loop below emit each department heading just
                        // once.
                        myCommand.CommandText = @"SELECT a.*,
       g.name,e.department,e.name as employee
  FROM appraisersassignment a
       LEFT JOIN
       groupids g ON g.GroupID = a.GroupID
       LEFT JOIN
       employees e ON e.emp = a.Appraisee

       where  g.groupid = @groupid  and (a.appraiser1  " + num1 + " ) and (a.appraiser2  " + num2 + " ) and( a.appraiser3  " + num3 + " ) and (a.appraiser4  " + num4 + " ) and (a.appraiser5  " + num5 + " ) order by e.department,e.category desc";
                        foreach (KeyValuePair<string, object> parameter in queryParameters)
                        {
                            myCommand.Parameters.AddWithValue(parameter.Key, parameter.Value);
                        }

                        using (var myAdapter = new SQLiteDataAdapter(myCommand))
                        {
                            myAdapter.Fill(dtCurrent);
                        }
                    }
                }




                // This holds the last heading shown in the column. Rows whose department is empty
                // compare equal to this starting value, so when they sort first they get no
                // heading.
                string department = "";
                for (int k = 0; k < dtCurrent.Rows.Count; k++)
                {
                    DataRow dr1 = dtCurrent.Rows[k];


                    // A department change starts a new bold heading row before the employee label.
                    if (!department.Equals(dr1["department"].ToString()))
                    {
                        department = dr1["department"].ToString();

                        RowDefinition row = new RowDefinition();
                        row.Height = new GridLength(35);
                        if (rowIndex >= this.grid.RowDefinitions.Count)
                            this.grid.RowDefinitions.Add(row);


                        Label lblDepartment = new Label();
                        lblDepartment.Content = dr1["department"].ToString();
                        lblDepartment.HorizontalContentAlignment = HorizontalAlignment.Center;
                        lblDepartment.FontWeight = FontWeights.Bold;
                        this.grid.Children.Add(lblDepartment);
                        Grid.SetRow(lblDepartment, rowIndex);
                        Grid.SetColumn(lblDepartment, i);

                        rowIndex++;
                    }

                    Label lblEmployee = new Label();
                    lblEmployee.Content = dr1["employee"].ToString();
                    lblEmployee.HorizontalContentAlignment = HorizontalAlignment.Center;
                    this.grid.Children.Add(lblEmployee);
                    Grid.SetRow(lblEmployee, rowIndex);
                    Grid.SetColumn(lblEmployee, i);


                    // The employee label is placed at rowIndex first, and the row is added
                    // afterwards only if that index does not exist yet.
                    RowDefinition row1 = new RowDefinition();
                    row1.Height = new GridLength(35);
                    if (rowIndex >= this.grid.RowDefinitions.Count)
                        this.grid.RowDefinitions.Add(row1);
                    rowIndex++;
                }

            }
        }
    }
}
