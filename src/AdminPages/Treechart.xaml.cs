/*
 * Shows one tree chart per appraisal group. The constructor clones the appraisal connection and
 * attaches the employee database, whose path comes from a text file. It loads the groups ordered
 * by name, then for each group loads its appraiser assignments with employee names and adds a
 * TreeChart built from them to TreePanel. A single command is reused for every query, so its text
 * and parameters are swapped between steps, and any failure is shown in a message box.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using PerformanceAppraisal.UserControls;

namespace PerformanceAppraisal.AdminPages
{
    /// <summary>
    /// Interaction logic for Treechart.xaml
    /// </summary>
    public partial class Treechart : Window
    {
        String EmployeeDbPath = File.ReadAllText(@"..\EMPLOYEE_DB_Location.txt");
        String SQLAttach = "Attach Database @employeeDb as employees";

        private SQLiteConnection conn = new SQLiteConnection("Data Source = AppraisalDB");
        public Treechart()
        {
            InitializeComponent();
            try
            {
                // Attached databases belong to one SQLite connection, so the attach and both
                // queries must all run on conn2; the field conn itself is never opened.
                using (SQLiteConnection conn2 = new SQLiteConnection(conn))
                {
                    using (SQLiteCommand comm = new SQLiteCommand(SQLAttach, conn2))
                    {
                        conn2.Open();
                        comm.Parameters.AddWithValue("@employeeDb", EmployeeDbPath);
                        comm.ExecuteNonQuery();
                        // Cleared so the path parameter is not carried into the group queries.
                        comm.Parameters.Clear();
                        DataTable groups = new DataTable();
                        comm.CommandText = "select groupid, name from groupids order by name";
                        using (SQLiteDataAdapter da = new SQLiteDataAdapter(comm))
                        {
                            da.Fill(groups);
                        }
                        foreach (DataRow group in groups.Rows)
                        {
                            comm.Parameters.AddWithValue("@groupid", group["groupid"]);
                            DataTable dtAppraisers = new DataTable();
                            // The LEFT JOINs keep an assignment row even when an appraiser slot
                            // matches no employee, leaving that name null.
                            comm.CommandText = @"SELECT DISTINCT a.appraiser1 AS num1, a.appraiser2 AS num2, a.appraiser3 AS num3, a.appraiser4 AS num4, a.appraiser5 AS num5,
       e1.name AS appraiser1, e2.name AS appraiser2, e3.name AS appraiser3, e4.name AS appraiser4, e5.name AS appraiser5, a.groupid
  FROM appraisersassignment a
       LEFT JOIN employees e1 ON e1.emp = a.appraiser1
       LEFT JOIN employees e2 ON e2.emp = a.appraiser2
       LEFT JOIN employees e3 ON e3.emp = a.appraiser3
       LEFT JOIN employees e4 ON e4.emp = a.appraiser4
       LEFT JOIN employees e5 ON e5.emp = a.appraiser5
 WHERE a.groupid = @groupid";
                            using (SQLiteDataAdapter da = new SQLiteDataAdapter(comm))
                            {
                                da.Fill(dtAppraisers);
                            }
                            // Cleared on each pass, since otherwise the next group's AddWithValue
                            // would add a second @groupid.
                            comm.Parameters.Clear();
                            TreePanel.Children.Add(new TreeChart(group["name"].ToString(), dtAppraisers));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
