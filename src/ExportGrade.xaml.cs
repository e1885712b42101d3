/*
 * Lets the user load a salary list from a spreadsheet and export an appraisal report for session
 * cb to an .xlsx workbook. ImportSalariesbtn_Click fills the shared salaryDT from the first two
 * columns of the sheet named Sheet1. ExportToExcel_Click attaches the employee database, queries
 * one row per employee for the session, and drops blank rows. It then merges the salaries in by
 * emp, moves Salary to column 8, and calls createWorksheet once for "Bar" and once for "Mgt". Each
 * call builds a sheet from the rows of that category, with fixed column positions, formulas and a
 * per-department grade count table, before the workbook is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Data;
using System.IO;
using System.Windows.Forms;
using NPOI;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.Util;
using NPOI.HSSF.Util;
using System.Security.Principal;
using BorderStyle = NPOI.SS.UserModel.BorderStyle;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;
using VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment;

namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for ExportGrade.xaml
    /// </summary>
    public partial class ExportGrade : Window
    {
        /// <summary>
        /// Salary list keyed by emp. It is filled by ImportSalariesbtn_Click and read by
        /// ExportToExcel_Click, and keeps its last import while the window stays open. If nothing
        /// was imported, the merged report still gains a Salary column, left blank.
        /// </summary>
        DataTable salaryDT = new DataTable();
        /// <summary>
        /// Read once, when the window is created, from a text file one folder above the working
        /// directory. The whole file content is taken as the attach path, and a missing file makes
        /// construction throw.
        /// </summary>
        string employeeDbLocation = File.ReadAllText("..\\EMPLOYEE_DB_Location.txt");
        /// <summary>
        /// Makes the employee database's tables reachable in the report query under the schema name
        /// employees; the path is bound as a parameter, not pasted into the text.
        /// </summary>
        string SQLAttach = "Attach Database @dbLocation as employees";
        /// <summary>
        /// Relative data source, so the file is looked up from the process's working directory; the
        /// connection is opened only for the length of one export and closed in its finally block.
        /// </summary>
        SQLiteConnection conn = new SQLiteConnection(@"Data Source = AppraisalDB");

        /// <summary>
        /// Appraisal session id as text; the export converts it with Convert.ToInt32, so a
        /// non-numeric value throws there rather than in the constructor.
        /// </summary>
        string cb;
        public ExportGrade(string cb)
        {
            InitializeComponent();
            this.cb = cb;
            //the export merges the salaries in on the report's "emp" key (key names must match in case), even when no salary file was imported
            salaryDT.Columns.Add("emp", typeof(string));
            salaryDT.Columns.Add("Salary", typeof(string));
        }

        private void ImportSalariesbtn_Click(object sender, EventArgs e)
        {
            OpenFileDialog OpenFileDialog = new OpenFileDialog();
            if (OpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Rows and columns are both removed because the columns are added again below
                // before the fill; each import therefore replaces the previous salary list instead
                // of extending it.
                salaryDT.Clear();
                salaryDT.Columns.Clear();
                salaryDT.AcceptChanges();


                string path = OpenFileDialog.FileName;
                // The chosen path is shown in Txtbox before the read, so it stays displayed even
                // if reading the file fails.
                Txtbox.Text = OpenFileDialog.FileName;
                // With HDR=No the provider names the sheet's columns F1, F2 and so on, so this
                // reads the first two columns of Sheet1 under the names the export merges on. A
                // header row in the sheet is read as an ordinary salary row.
                string importSQL = "SELECT F1 as emp, F2 as Salary FROM [Sheet1$]";
                using (OleDbConnection conn = new OleDbConnection(""))
                {
                    // Establish the connection to the specified Excel file
                    conn.ConnectionString = ConnectionString(path, "No");
                    using (OleDbCommand cmd = new OleDbCommand())
                    {
                        cmd.CommandText = importSQL;
                        cmd.Connection = conn;
                        using (OleDbCommand query = cmd)
                        {
                            conn.Open();
                            // Fetch data from the Excel file
                            OleDbDataReader reader = query.ExecuteReader();
                            // The adapter builds its own connection from the same connection
                            // string and fills salaryDT from the same query text.
                            OleDbDataAdapter adapter = new OleDbDataAdapter(query.CommandText, conn.ConnectionString);
                            // Fill maps result columns onto existing columns by name, so emp and
                            // Salary keep the string type set here rather than the type the
                            // provider reports. A string emp is what the export's key merge
                            // expects.
                            salaryDT.Columns.Add("emp", typeof(string));
                            salaryDT.Columns.Add("Salary", typeof(string));
                            salaryDT.AcceptChanges();
                            adapter.Fill(salaryDT);
                        }
                        salaryDT.AcceptChanges();
                    }
                }
            }
        }

        private void ExportToExcel_Click(object sender, EventArgs e)
        {

            // Returns one row per employee (GROUP BY e.emp) who has a form in session cb, ordered
            // by department then emp. The WHERE on f.sessionid drops employees with no form in
            // that session. f1, f2 and f3 take the final grade from the three previous sessions,
            // so cb "10" joins sessions 7, 8 and 9. a1 to a5 bring the total, percentage and
            // rating of appraiser levels 1 to 5 on this session's form. Service length and age
            // subtract year.monthday numbers (a 15 March becomes .0315), so they only approximate
            // years. Result columns 0 to 35 are positional.
            string command = @"SELECT e.category,
       e.department,
       e.emp,
       e.name,
       strftime('%d/%m/%Y',e.joindate) as 'Join date',
       round(strftime('%Y.%m%d', 'now') - strftime('%Y.%m%d', e.joindate), 2) AS 'Svc length',
       strftime('%d/%m/%Y',e.birthdate) as 'Birth Date',
       round(strftime('%Y.%m%d', 'now') - strftime('%Y.%m%d', birthdate), 2) AS age,
       e.designation,
       f.hlp,
       f.ABS,
       f.LATE,
       f.NPL,
       f.med,
       f.ugl,
       f.ugul,
       f.ia,f.SLU,
       f1.finalgrade,
       f2.finalgrade,
       f3.finalgrade,
       a1.Total,
       a1.percentage,
       a1.rating,
       a2.total,
       a2.percentage,
       a2.rating,
       a3.total,
       a3.percentage,
       a3.rating,
       a4.total,
       a4.percentage,
       a4.rating,
       a5.total,
       a5.percentage,
       a5.rating
  FROM employees e
       LEFT JOIN
       forms f ON f.emp = e.emp
       LEFT JOIN
       forms f1 ON f1.emp = f.emp AND 
                   f1.sessionid = " + (Convert.ToInt32(cb) - 3) + @"
       LEFT JOIN
       forms f2 ON f2.emp = f.emp AND 
                   f2.sessionid = " + (Convert.ToInt32(cb) - 2) + @"
       LEFT JOIN
       forms f3 ON f3.emp = f.emp AND 
                   f3.sessionid = " + (Convert.ToInt32(cb) - 1) + @"
       LEFT JOIN
       appraiser a1 ON a1.formid = f.formid AND 
                       a1.level = 1
       LEFT JOIN
       appraiser a2 ON a2.formid = f.formid AND 
                       a2.level = 2
       LEFT JOIN
       appraiser a3 ON a3.formid = f.formid AND 
                       a3.level = 3
       LEFT JOIN
       appraiser a4 ON a4.formid = f.formid AND 
                       a4.level = 4
       LEFT JOIN
       appraiser a5 ON a5.formid = f.formid AND 
                       a5.level = 5
 WHERE f.sessionid = @sessionid
 GROUP BY e.emp
 order by e.department,e.emp
";

            // Opened before the try so the finally only closes a connection that was actually
            // opened. One command object is reused, first for ATTACH and then for the report
            // query.
            conn.Open();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(SQLAttach, conn);
                cmd.Parameters.AddWithValue("@dbLocation", employeeDbLocation);
                cmd.ExecuteNonQuery();

                // Removes @dbLocation so the reused command carries only @sessionid into the
                // report query.
                cmd.Parameters.Clear();
                cmd.CommandText = command;
                cmd.Parameters.AddWithValue("@sessionid", Convert.ToInt32(cb));
                SQLiteDataAdapter adapter;
                DataTable dt;

                adapter = new SQLiteDataAdapter(cmd);
                dt = new DataTable();
                // the following line is required due to SQLite specific
                adapter.FillSchema(dt, SchemaType.Source);
                // emp becomes a string column after FillSchema and before any row is loaded, since
                // a column's type can only change while it holds no data. This gives it the same
                // type as salaryDT's emp, so the key merge below can pair rows.
                dt.Columns[2].DataType = typeof(string);
                adapter.Fill(dt);

                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "Excel Documents (*.xlsx)|*.xlsx";
                // The suggested name carries today's date in dd-MMM-yyyy form; the user can change
                // it in the dialog.
                sfd.FileName = "Appraisal Report(" + DateTime.Now.ToString("dd-MMM-yyyy") + ").xlsx";

                // Clone copies only the schema. A row is copied when at least one value is not
                // null, empty or whitespace; DBNull prints as empty, so a row of nulls is dropped.
                DataTable dtClone = dt.Clone();
                dtClone.Clear();
                foreach (DataRow row in dt.Rows)
                {
                    for (int i = 0; i < row.ItemArray.Count(); i++)
                    {
                        if (!string.IsNullOrWhiteSpace(row[i].ToString()))
                        {
                            dtClone.ImportRow(row);
                            break;
                        }
                    }
                }

                // Same filter for the salary list: rows whose emp and Salary are both blank are
                // left out.
                DataTable salaryDTClone = salaryDT.Clone();
                salaryDTClone.Clear();
                foreach (DataRow row in salaryDT.Rows)
                {
                    for (int i = 0; i < row.ItemArray.Count(); i++)
                    {
                        if (!string.IsNullOrWhiteSpace(row[i].ToString()))
                        {
                            salaryDTClone.ImportRow(row);
                            break;
                        }
                    }
                }

                // Merge pairs rows on these keys: a salary row whose emp equals a report row's emp
                // fills that row's Salary. An unmatched salary row is added as a new row with only
                // emp and Salary, so its blank category puts it on neither worksheet. Setting a
                // key throws if that column holds a repeated or null emp.
                dtClone.PrimaryKey = new DataColumn[] { dtClone.Columns["Emp"] };
                salaryDTClone.PrimaryKey = new DataColumn[] { salaryDTClone.Columns["Emp"] };

                try
                {
                    // With the default MissingSchemaAction.Add, the merge also appends the Salary
                    // column as column 36, after the 36 query columns.
                    dtClone.Merge(salaryDTClone);
                }
                catch (Exception )
                {
                    // If the merge throws, rows with a blank category (column 0) are marked
                    // deleted, and AcceptChanges below removes them.
                    foreach (DataRow row in dtClone.Rows)
                    {
                        if (string.IsNullOrWhiteSpace(row[0].ToString()))
                            row.Delete();
                    }
                }
                // Moves Salary from 36 to 8, pushing designation and every later column right by
                // one. The 37 columns are then: 0-7 category to age, 8 Salary, 9 designation,
                // 10-18 hlp to SLU, 19-21 the three past final grades, and 22-36 five appraiser
                // groups of total, percentage and rating. createWorksheet reads exactly these
                // positions.
                dtClone.Columns[36].SetOrdinal(8);
                dtClone.AcceptChanges();

                // The query and merge have already run when the dialog opens, so cancelling the
                // save only skips building and writing the workbook.
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        XSSFWorkbook wb = new XSSFWorkbook();
                        // createWorksheet catches and shows its own exceptions, so a failing sheet
                        // doesn't stop this sequence; the file is still written and success is
                        // reported.
                        createWorksheet("Bar", sfd, dtClone, wb);
                        createWorksheet("Mgt", sfd, dtClone, wb);

                        MemoryStream ms = new MemoryStream();
                        wb.Write(ms);

                        // FileMode.Create replaces an existing file. If the file is held open
                        // elsewhere, opening it throws and the catch below shows the
                        // close-the-sheet message, as it does for any other failure here.
                        using (FileStream file = new FileStream(sfd.FileName, System.IO.FileMode.Create))
                        {
                            wb.Write(file);
                            file.Close();
                        }


                        wb = null;
                        ms.Close();
                        ms.Dispose();
                        System.Windows.Forms.MessageBox.Show("Successfully Exported", "Attention", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch
                    {
                        System.Windows.Forms.MessageBox.Show("Please Close the excel sheet before replacing it", "Alert", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
            finally
            {
                conn.Close();
            }

        }

        /// <summary>
        /// Builds the sheet named Cat from the rows whose category equals Cat, matched exactly and
        /// with case. It lays out a two-row header at sheet rows 2 and 3, one data row per employee
        /// from row 4, and a per-department count of fifth-appraiser ratings below. Columns are
        /// read by the fixed positions set up in ExportToExcel_Click.
        /// </summary>
        private void createWorksheet(string Cat, SaveFileDialog sfd, DataTable dtClone, XSSFWorkbook wb)
        {
            try
            {
                // Starting from a schema-only clone keeps the columns when no row matches, since
                // CopyToDataTable throws on an empty sequence; the sheet then gets headers and an
                // empty ranking table.
                DataTable dt = dtClone.Clone();
                var query = dtClone.AsEnumerable().Where(r => r.Field<string>("Category") == Cat);
                if (query.Any())
                    dt = query.CopyToDataTable();

                XSSFSheet sheet = new XSSFSheet();


                // create the worksheet
                sheet = (XSSFSheet)wb.CreateSheet(Cat);

                // set the format for the cell for the new worksheet 

                //Styles
                XSSFCellStyle Centerborder = (XSSFCellStyle)wb.CreateCellStyle();
                XSSFFont fontH = (XSSFFont)wb.CreateFont();
                fontH.FontName = "Arial";
                fontH.FontHeightInPoints = 10;
                fontH.IsBold = true;
                fontH.Color = IndexedColors.Black.Index;
                XSSFFont fontN = (XSSFFont)wb.CreateFont();
                fontN.FontName = "Arial";
                fontN.FontHeightInPoints = 8;
                fontN.Color = IndexedColors.Black.Index;
                XSSFFont fontRatingHeader = (XSSFFont)wb.CreateFont();
                fontRatingHeader.FontName = "Arial";
                fontRatingHeader.FontHeightInPoints = 10;
                fontRatingHeader.IsBold = true;
                fontRatingHeader.Color = IndexedColors.Red.Index;
                Centerborder.BorderRight = BorderStyle.Medium;
                Centerborder.BorderLeft = BorderStyle.Medium;
                Centerborder.BorderTop = BorderStyle.Medium;
                Centerborder.BorderBottom = BorderStyle.Medium;
                Centerborder.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                Centerborder.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                XSSFCellStyle ratingHeader = (XSSFCellStyle)wb.CreateCellStyle();
                // ratingHeader is copied from Centerborder before any font is set, so later
                // SetFont calls on one style don't reach the other.
                ratingHeader.CloneStyleFrom(Centerborder);

                XSSFCellStyle grade = (XSSFCellStyle)wb.CreateCellStyle();
                grade.BorderRight = BorderStyle.Medium;
                grade.BorderLeft = BorderStyle.Medium;
                grade.BorderTop = BorderStyle.Thin;
                grade.BorderBottom = BorderStyle.Thin;
                grade.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                XSSFCellStyle gradeHeader = (XSSFCellStyle)wb.CreateCellStyle();
                // A separate copy, so the medium bottom border added to header cells leaves grade,
                // used by the data cells, unchanged.
                gradeHeader.CloneStyleFrom(grade);

                // Sheet rows are zero-based: row 3, the fourth row, holds per-column headers and
                // row 2 holds group headers. Data starts at row 4, which Excel shows as row 5.
                XSSFRow row = (XSSFRow)sheet.CreateRow(3);

                for (int k = 0; k < 10; k++)
                {
                    row.CreateCell(k).SetCellValue(dt.Columns[k].ColumnName.ToString());
                    row.GetCell(k).CellStyle = Centerborder;
                    // CellStyle returns the shared style object, so this sets fontH on
                    // Centerborder itself. Every cell with that style is affected, including the
                    // ranking table's header cells.
                    row.GetCell(k).CellStyle.SetFont(fontH);
                }

                XSSFRow row1 = (XSSFRow)sheet.CreateRow(2);
                // Columns 10 to 21 (hlp through the three past final grades) each get one header
                // merged over rows 2 and 3, shown in red bold from row 2. The copy written into
                // row 3 lies under the merge.
                for (int k = 10; k < 22; k++)
                {
                    CellRangeAddress mergedRegion = new CellRangeAddress(2, 3, k, k);
                    sheet.AddMergedRegion(mergedRegion);
                    row1.CreateCell(k).SetCellValue(dt.Columns[k].ColumnName.ToString());
                    row1.GetCell(k).CellStyle = ratingHeader;
                    row1.GetCell(k).CellStyle.SetFont(fontRatingHeader);

                    row.CreateCell(k).SetCellValue(dt.Columns[k].ColumnName.ToString());
                    row.GetCell(k).CellStyle = gradeHeader;
                    // Changes the shared gradeHeader style, not just this cell.
                    row.GetCell(k).CellStyle.BorderBottom = BorderStyle.Medium; ;
                }
                // Five appraiser groups of three columns start at column 22; group k covers
                // columns 22+3k to 24+3k. Appraiser 1 is W:Y and appraiser 5 is AI:AK, whose AK is
                // the rating the COUNTIFS below reads. Row 2 merges each group under "Appraiser
                // n", and row 3 labels the columns Total, Percentage and Rating.
                int j = 22;
                for (int k = 0; k < 5; k++)
                {
                    row1.CreateCell(j).SetCellValue("Appraiser " + (k + 1).ToString());
                    row1.GetCell(j).CellStyle = ratingHeader;
                    row1.GetCell(j).CellStyle.SetFont(fontRatingHeader);
                    row1.GetCell(j).CellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;


                    row.CreateCell(j).SetCellValue("Total");
                    row.GetCell(j).CellStyle = Centerborder;
                    row.GetCell(j).CellStyle.SetFont(fontH);

                    j++;
                    row1.CreateCell(j);
                    row1.GetCell(j).CellStyle = Centerborder;
                    row.CreateCell(j).SetCellValue("Percentage");
                    row.GetCell(j).CellStyle = Centerborder;
                    row.GetCell(j).CellStyle.SetFont(fontH);

                    j++;
                    row1.CreateCell(j);
                    row1.GetCell(j).CellStyle = Centerborder;
                    row.CreateCell(j).SetCellValue("Rating");
                    row.GetCell(j).CellStyle = Centerborder;
                    row.GetCell(j).CellStyle.SetFont(fontH);

                    CellRangeAddress mergedRegion1 = new CellRangeAddress(2, 2, j - 2, j);
                    sheet.AddMergedRegion(mergedRegion1);
                    j++;
                }

                // grade1 has thin edges all round; grade2 and grade3 add a medium left or right
                // edge to mark where a group starts or ends.
                XSSFCellStyle grade1 = (XSSFCellStyle)wb.CreateCellStyle();
                grade1.BorderRight = BorderStyle.Thin;
                grade1.BorderLeft = BorderStyle.Thin;
                grade1.BorderTop = BorderStyle.Thin;
                grade1.BorderBottom = BorderStyle.Thin;
                grade1.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

                XSSFCellStyle grade2 = (XSSFCellStyle)wb.CreateCellStyle();
                grade2.BorderRight = BorderStyle.Thin;
                grade2.BorderLeft = BorderStyle.Medium;
                grade2.BorderTop = BorderStyle.Thin;
                grade2.BorderBottom = BorderStyle.Thin;
                grade2.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

                XSSFCellStyle grade3 = (XSSFCellStyle)wb.CreateCellStyle();
                grade3.BorderRight = BorderStyle.Medium;
                grade3.BorderLeft = BorderStyle.Thin;
                grade3.BorderTop = BorderStyle.Thin;
                grade3.BorderBottom = BorderStyle.Thin;
                grade3.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Data row i goes to sheet row i+4, which Excel numbers i+5; the formulas
                    // below use that number.
                    XSSFRow row3 = (XSSFRow)sheet.CreateRow(i + 4);


                    // Columns 0 to 9 (category to designation, with Salary at 8) are written as
                    // text, with blank values shown as "0".
                    for (int l = 0; l < 10; l++)
                    {
                        string val = dt.Rows[i][l].ToString();
                        if (string.IsNullOrWhiteSpace(dt.Rows[i][l].ToString()))
                        {
                            val = "0";
                        }
                        row3.CreateCell(l).SetCellValue(val);
                        row3.GetCell(l).CellStyle = grade1;
                        // Sets fontN on the shared grade1 style, so the ranking-table cells that
                        // also use grade1 show the small font too.
                        row3.GetCell(l).CellStyle.SetFont(fontN);
                    }


                    IDataFormat dataFormatCustom = wb.CreateDataFormat();
                    // Replaces the SQL service length in column F with a formula. It takes today's
                    // date as dd/MM/yyyy text, subtracts the join date in column E of the same
                    // row, divides by 365 and rounds to two places; the first employee's formula
                    // reads E5. The result depends on Excel reading both dd/MM/yyyy strings as
                    // dates.
                    row3.GetCell(5).SetCellFormula("ROUND(((TEXT(\"" + (DateTime.Now.ToString("dd'/'MM'/'yyyy")) + "\"" + ",\"dd/MM/yyyy\")" + "-" +
                        "E" + (i + 5).ToString() + ")/365),2)");

                    // Same calculation for age in column H, from the birth date in column G.
                    row3.GetCell(7).SetCellFormula("ROUND(((TEXT(\"" + (DateTime.Now.ToString("dd'/'MM'/'yyyy")) + "\"" + ",\"dd/MM/yyyy\")" + "-" +
                    "G" + (i + 5).ToString() + ")/365),2)");


                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    XSSFRow row4 = (XSSFRow)sheet.GetRow(i + 4);

                    for (int k = 10; k < 19; k++)
                    {
                        double val;
                        if (string.IsNullOrWhiteSpace(dt.Rows[i][k].ToString()))
                        {
                            val = 0;
                        }
                        else
                        {
                            val = Convert.ToDouble(dt.Rows[i][k]);
                        }

                        row4.CreateCell(k).SetCellValue(val);
                        row4.GetCell(k).CellStyle = grade;
                        // Sets the shared grade style's bottom border; gradeHeader is a separate
                        // copy and stays as it is.
                        row4.GetCell(k).CellStyle.BorderBottom = BorderStyle.Thin;
                    }
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    XSSFRow row5 = (XSSFRow)sheet.GetRow(i + 4);

                    // The three past final grades are passed through Encryption.Decrypt. When that
                    // throws, the stored text is written as is, so plain values still appear;
                    // either way the cell holds text.
                    for (int k = 19; k < 22; k++)
                    {
                        string val = dt.Rows[i][k].ToString();
                        try
                        {
                            row5.CreateCell(k).SetCellValue(Encryption.Decrypt(val, "ENCRYPTION_KEY_PLACEHOLDER"));
                        }
                        catch
                        {
                            row5.CreateCell(k).SetCellValue(val);
                        }
                        row5.GetCell(k).CellStyle = grade;
                        row5.GetCell(k).CellStyle.BorderBottom = BorderStyle.Thin;
                    }
                }
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    XSSFRow row6 = (XSSFRow)sheet.GetRow(i + 4);

                    // Columns 22 to 36, the appraiser totals, percentages and ratings, use
                    // DataEncrypt.Decrypt with the same fall-back to the raw text.
                    for (int k = 22; k < dt.Columns.Count; k++)
                    {
                        string val = dt.Rows[i][k].ToString();
                        try
                        {
                            row6.CreateCell(k).SetCellValue(DataEncrypt.Decrypt(val, DataEncrypt.pass));
                        }
                        catch
                        {
                            row6.CreateCell(k).SetCellValue(val);
                        }

                        // grade2 gives the first column of each appraiser group (22, 25, 28, 31,
                        // 34) a medium left edge. The listed grade1 columns get thin edges on
                        // every side, and every other column gets a medium right edge.
                        if (k == 23 || k == 24 || k == 29 || k == 32 || k == 35)
                        {
                            row6.GetCell(k).CellStyle = grade1;
                        }
                        else if (k == 22 || k == 25 || k == 28 || k == 31 || k == 34)
                        {
                            row6.GetCell(k).CellStyle = grade2;
                        }
                        else
                        {
                            row6.GetCell(k).CellStyle = grade3;
                        }
                    }
                }

                DataTable group = new DataTable();
                group.Columns.Add("Department");
                // Distinct department names from this sheet's rows, sorted, one ranking row each;
                // a sheet with no rows gives an empty list.
                var view1 = dt.AsEnumerable().Select(r => r.Field<string>("department")).Distinct().OrderBy(s => s);

                if (view1.Any())
                {
                    foreach (var header in view1)
                    {
                        DataRow dr = group.Rows.Add(header);
                    }
                }
                // The ranking table starts two rows below the data. With 10 employees, data fills
                // sheet rows 4 to 13, rows 14 and 15 stay empty, and the two header rows are 16
                // and 17 (Excel 17 and 18).
                XSSFRow Ranking1 = (XSSFRow)sheet.CreateRow(dt.Rows.Count + 6);
                XSSFRow Ranking2 = (XSSFRow)sheet.CreateRow(dt.Rows.Count + 7);

                Ranking1.CreateCell(9).SetCellValue("Department");
                Ranking1.GetCell(9).CellStyle = Centerborder;

                Ranking2.CreateCell(9);
                Ranking2.GetCell(9).CellStyle = Centerborder;

                // The heading is merged across K to P by mergedRankingRegion2 below; the empty
                // styled cells at 11 to 15 carry the border along the merge.
                Ranking1.CreateCell(10).SetCellValue("Grades(Management Appraisal)");
                Ranking1.GetCell(10).CellStyle = Centerborder;

                List<string> ranks = new List<string>()
                    {
                        "A",
                        "B",
                        "C",
                        "D",
                        "E"
                    };

                // Grade letters A to E go in K to O of the second header row, with Total in P.
                for (int k = 0; k < ranks.Count; k++)
                {
                    Ranking1.CreateCell(11 + k);
                    Ranking1.GetCell(11 + k).CellStyle = Centerborder;

                    Ranking2.CreateCell(10 + k).SetCellValue(ranks[k]);
                    Ranking2.GetCell(10 + k).CellStyle = Centerborder;
                }

                Ranking2.CreateCell(15).SetCellValue("Total");
                Ranking2.GetCell(15).CellStyle = Centerborder;

                CellRangeAddress mergedRankingRegion1 = new CellRangeAddress(dt.Rows.Count + 6, dt.Rows.Count + 7, 9, 9);
                sheet.AddMergedRegion(mergedRankingRegion1);
                CellRangeAddress mergedRankingRegion2 = new
                     CellRangeAddress(dt.Rows.Count + 6, dt.Rows.Count + 6, 10, 15);
                sheet.AddMergedRegion(mergedRankingRegion2);

                for (int i = 0; i < group.Rows.Count; i++)
                {
                    XSSFRow Ranking = (XSSFRow)sheet.CreateRow(dt.Rows.Count + 8 + i);
                    Ranking.CreateCell(9).SetCellValue(group.Rows[i][0].ToString());
                    Ranking.GetCell(9).CellStyle = grade1;
                    for (int k = 0; k < ranks.Count; k++)
                    {
                        Ranking.CreateCell(10 + k).SetCellType(CellType.Formula);
                        Ranking.GetCell(10 + k).CellStyle = grade1;
                        // Counts this sheet's employees whose department in column B equals the
                        // row's department and whose fifth-appraiser rating in AK equals the grade
                        // letter. The range covers data rows 5 to Count+4, so 10 employees give
                        // $B$5:$B$14 and $AK$5:$AK$14. The department is upper-cased before it
                        // goes into the formula text.
                        Ranking.GetCell(10 + k).SetCellFormula("COUNTIFS($B$5:$B$" + (dt.Rows.Count + 4).ToString() + ", \"" + group.Rows[i][0].ToString().ToUpper() +
                            "\" ,$AK$5:$AK$" + (dt.Rows.Count + 4).ToString() + ", \"" + ranks[k] + "\")");

                    }

                    Ranking.CreateCell(15).SetCellType(CellType.Formula);
                    Ranking.GetCell(15).CellStyle = grade1;
                    // Department row i is sheet row Count+8+i, which Excel numbers Count+9+i; its
                    // Total sums its own K to O.
                    Ranking.GetCell(15).SetCellFormula("SUM(K" + (dt.Rows.Count + 9 + i).ToString() + ":O" +
                    (dt.Rows.Count + 9 + i).ToString() + ")");
                }

                // Totals row under the departments. Each of K to P sums Excel rows Count+9 to
                // Count+8+departments; 10 employees and 3 departments give K19:K21 on Excel row
                // 22.
                XSSFRow Ranking3 = (XSSFRow)sheet.CreateRow(dt.Rows.Count + 8 + group.Rows.Count);
                Ranking3.CreateCell(9).SetCellValue("Total");
                Ranking3.GetCell(9).CellStyle = Centerborder;

                List<string> columnLetters = new List<string>()
                    {
                        "K",
                        "L",
                        "M",
                        "N",
                        "O",
                        "P"
                    };

                for (int k = 0; k < columnLetters.Count; k++)
                {
                    Ranking3.CreateCell(10 + k).SetCellType(CellType.Formula);
                    Ranking3.GetCell(10 + k).CellStyle = Centerborder;
                    Ranking3.GetCell(10 + k).SetCellFormula("SUM(" + columnLetters[k] + (dt.Rows.Count + 8 + 1).ToString() + ":" + columnLetters[k] +
                    (dt.Rows.Count + 8 + group.Rows.Count).ToString() + ")");

                }
                //Formating
                XSSFRow Ranking4 = (XSSFRow)sheet.CreateRow(dt.Rows.Count + 8 + group.Rows.Count + 1);
                Ranking4.CreateCell(9).SetCellValue("Percentage");
                Ranking4.GetCell(9).CellStyle = Centerborder;

                XSSFCellStyle centerBorderPct = (XSSFCellStyle)wb.CreateCellStyle();
                centerBorderPct.BorderRight = BorderStyle.Medium;
                centerBorderPct.BorderLeft = BorderStyle.Medium;
                centerBorderPct.BorderTop = BorderStyle.Medium;
                centerBorderPct.BorderBottom = BorderStyle.Medium;
                centerBorderPct.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                centerBorderPct.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                centerBorderPct.DataFormat = wb.CreateDataFormat().GetFormat("0.00%");

                for (int k = 0; k < 5; k++)
                {
                    Ranking4.CreateCell(10 + k).SetCellType(CellType.Formula);
                    Ranking4.GetCell(10 + k).CellStyle = centerBorderPct;
                    // Each grade's share of all counted ratings: the totals-row cell divided by
                    // that row's P. K at 5 and P at 20 show 25.00%, and a P of 0 gives a division
                    // error in the sheet.
                    Ranking4.GetCell(10 + k).SetCellFormula("(" + columnLetters[k] + (dt.Rows.Count + group.Rows.Count + 8 + 1).ToString() + "/P" + (dt.Rows.Count + group.Rows.Count + 8 + 1).ToString() + ")");
                }

                XSSFCellStyle highlightStyle = (XSSFCellStyle)wb.CreateCellStyle();
                highlightStyle.FillForegroundColor = IndexedColors.Yellow.Index;
                highlightStyle.FillPattern = FillPattern.SolidForeground;
                highlightStyle.BorderRight = BorderStyle.Medium;
                highlightStyle.BorderLeft = BorderStyle.Medium;
                highlightStyle.BorderTop = BorderStyle.Thin;
                highlightStyle.BorderBottom = BorderStyle.Thin;
                highlightStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

                // Fills the three past final-grade columns (T to V) of every data row in yellow,
                // replacing the style set on them earlier.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    XSSFRow rs = (XSSFRow)sheet.GetRow(i + 4);

                    for (int k = 19; k < 22; k++)
                    {
                        rs.GetCell(k).CellStyle = highlightStyle;
                    }
                }

            }
            catch (Exception aa)
            {
                // Shows the full exception text; the caller still writes the workbook, with this
                // sheet left partly built.
                System.Windows.MessageBox.Show(aa.ToString());
            }
        }

        /// <summary>
        /// Only an .xls extension, in any letter case, picks the Jet 4.0 provider with Excel 8.0;
        /// every other extension, .xlsx included, picks ACE 12.0 with Excel 12.0. IMEX=1 and HDR
        /// from Header go into Extended Properties, and the file path becomes the data source.
        /// </summary>
        public string ConnectionString(string FileName, string Header)
        {
            OleDbConnectionStringBuilder csb = new OleDbConnectionStringBuilder();
            if (System.IO.Path.GetExtension(FileName).ToUpper() == ".XLS")
            {
                // Excel 97-2003
                csb.Provider = "Microsoft.Jet.OLEDB.4.0";
                csb.Add("Extended Properties",
                  String.Format("Excel 8.0;IMEX=1;HDR={0};", Header));
            }
            else
            {
                // Excel 2007
                csb.Provider = "Microsoft.ACE.OLEDB.12.0";
                csb.Add("Extended Properties",
                 String.Format("Excel 12.0;IMEX=1;HDR={0};", Header));
            }
            csb.DataSource = FileName;
            return csb.ConnectionString;
        }
    }
}
