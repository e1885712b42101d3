/*
 * Lists appraisals as check boxes and, on Print, writes one formatted Excel sheet per checked
 * appraisal using NPOI. The constructor reads backslash-separated Tag records from two flat grids
 * and one nested summary grid into LB, grouping the summary entries under bold department labels.
 * PrintClick creates the workbook and the shared fonts and cell styles held in fields. For each
 * checked box it then rebuilds a ViewAppraisalForm from the Tag fields and passes its printable
 * controls to CreateWorksheet. CreateWorksheet moves down the sheet with a single row cursor,
 * stacking a header block, one section per control and closing signature blocks across columns
 * 0-9.
 */
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using PerformanceAppraisal.UserControls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
namespace PerformanceAppraisal
{
    /// <summary>
    /// Interaction logic for PrintPage.xaml
    /// </summary>
    public partial class PrintPage : Window
    {
        /// <summary>
        /// Fonts and cell styles belong to the workbook that created them, so PrintClick creates a
        /// fresh set from each new workbook before any CreateWorksheet call. CreateWorksheet reads
        /// these fields directly instead of taking them as parameters, so it must not run before
        /// PrintClick has assigned them.
        /// </summary>
        XSSFFont Redfont;
        XSSFFont Boldfont;
        XSSFFont AppraiserBoldfont;
        XSSFFont Titlefont;
        XSSFFont Numberingfont;
        XSSFFont HODfont;
        XSSFFont OpenEndedQHeaderFont;
        /// <summary>
        /// Set once in the constructor. When it is non-empty, CreateWorksheet writes it as a merged
        /// title across columns 0-9 of row 0 and starts the header block at row 1. Otherwise the
        /// header block starts at row 0.
        /// </summary>
        string sessionname;
        /// <summary>
        /// Each style is a single workbook-wide object shared by every cell it is assigned to. A
        /// SetFont or WrapText change made on one cell's style therefore applies to every cell
        /// using that style. For example, HODBold carries HODfont for both the session title and
        /// the Head of Department block.
        /// </summary>
        XSSFCellStyle HODBold;
        XSSFCellStyle MiddleBold;
        XSSFCellStyle Numberstyle;
        XSSFCellStyle appraiserGridStyle;
        XSSFCellStyle appraisertitleGridStyle;
        XSSFCellStyle TitleBold;
        XSSFCellStyle OpenEndedQHeader;
        XSSFCellStyle HighlightCell;
        XSSFCellStyle OptionCell;
        XSSFCellStyle DataCell;
        XSSFCellStyle AuthorCell;

        /// <summary>
        /// Checks every CheckBox in LB. The bold department Label entries are skipped by the type
        /// test. A box whose IsChecked is null does not compare equal to false, so it is left as it
        /// is.
        /// </summary>
        private void SelectAllClick(object sender, RoutedEventArgs e)
        {
            foreach (var Child in LB.Items)
            {
                if (Child is CheckBox)
                {
                    CheckBox child = Child as CheckBox;
                    if (child.IsChecked == false)
                        child.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Mirror of SelectAllClick: it clears only boxes whose IsChecked is exactly true, so
        /// labels and null-state boxes are not touched.
        /// </summary>
        private void DeselectAllClick(object sender, RoutedEventArgs e)
        {
            foreach (var Child in LB.Items)
            {
                if (Child is CheckBox)
                {
                    CheckBox child = Child as CheckBox;
                    if (child.IsChecked == true)
                        child.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// grid and grid1 hold StackPanels whose Tag strings carry the appraisal record.
        /// SummaryGrid holds StackPanels that each contain StackPane controls exposing an
        /// appraisee. LB ends up with entries from grid first, then grid1, then the summary entries
        /// grouped by department. accesslevel only affects the summary entries.
        /// </summary>
        public PrintPage(Grid grid, Grid grid1, Grid SummaryGrid, string SessionName, int accesslevel)
        {
            InitializeComponent();
            sessionname = SessionName;
            List<StackPanel> PromoOutput = new List<StackPanel>();
            List<StackPane> HCOutput = new List<StackPane>();
            // Totals entries from all three sources and is appended to the button caption after
            // the loops. It counts only entries, not the department labels.
            int count = 0;
                          //Confirmation
            foreach (var Child in grid.Children)
            {
                if (Child is StackPanel)
                {
                    StackPanel child = Child as StackPanel;
                    CheckBox Chd = new CheckBox();
                    // The Tag is a backslash-separated record. Only field 0 becomes the caption,
                    // while the whole Tag is copied onto the check box so PrintClick can split it
                    // again. A Tag with no backslash still yields one element, so array[0] is then
                    // the whole string.
                    string[] array = child.Tag.ToString().Split('\\');
                    Chd.Content = array[0];
                    Chd.Tag = child.Tag;
                    LB.Items.Add(Chd);
                    count++;
                }
            } //Promotion
            // Same handling as the first grid. These check boxes follow the first grid's entries
            // in LB, and their field 0 later becomes the sheet name.
            foreach (var Child in grid1.Children)
            {
                if (Child is StackPanel)
                {
                    StackPanel child = Child as StackPanel;
                    CheckBox Chd = new CheckBox();
                    string[] array = child.Tag.ToString().Split('\\');
                    Chd.Content = array[0];
                    Chd.Tag = child.Tag;
                    LB.Items.Add(Chd);
                    count++;
                }
            }//HC
            // Summary entries sit one level deeper: each StackPanel in SummaryGrid is scanned for
            // StackPane children. They are collected rather than added immediately so they can be
            // sorted before being listed.
            foreach (var Children in SummaryGrid.Children)
            {
                if (Children is StackPanel)
                {
                    StackPanel child = Children as StackPanel;
                    foreach (var Child in child.Children)
                    {
                        if (Child is StackPane)
                        {
                            StackPane Chd = Child as StackPane;
                            HCOutput.Add(Chd);
                            count++;
                        }
                    }
                }
            }
            // The ?. keeps a null caption from throwing. As an example, a caption "Select" with 12
            // entries becomes "Select(12)".
            selcbtn.Content = selcbtn.Content?.ToString() + "(" + count.ToString() + ")";

            if (HCOutput.Count > 0)//Sorting By Dept and Name
            {
                // Ordering by Dept and then Name keeps each department's people together. The
                // header logic below depends on that order, because a Label is added only when
                // Dept differs from the previous entry's Dept. Because Holder starts empty, the
                // first department gets a label unless its Dept equals the empty string.
                List<StackPane> sorted = HCOutput.OrderBy(o => o.appraisee.Dept).ThenBy(o => o.appraisee.Name).ToList();
                string Holder = "";
                foreach (var i in sorted)
                {
                    string current = i.appraisee.Dept;
                    if (Holder != current)
                    {
                        Holder = current;
                        Label label = new Label();
                        label.FontWeight = FontWeights.Bold;
                        label.Content = i.appraisee.Dept;
                        LB.Items.Add(label);
                    }
                    // Summary check boxes take their Tag from the StackPane, so that Tag must
                    // follow the same field layout PrintClick splits. The caption here is the
                    // person's name, which later becomes the sheet name.
                    CheckBox A = new CheckBox();
                    A.Content = i.appraisee.Name;
                    A.Tag = i.Tag;
                    LB.Items.Add(A);
                    // At accesslevel 3, entries whose Category is "mgt" in any letter case stay
                    // listed but disabled, so clicking cannot toggle them. Other access levels
                    // leave every summary entry enabled.
                    if (accesslevel == 3 && i.appraisee.Category.ToLower().Equals("mgt"))
                    {
                        A.IsEnabled = false;
                    }

                }
            }


        }


        /// <summary>
        /// Does nothing unless the save dialog returns OK. It builds the whole workbook in memory,
        /// adding one sheet per checked box in LB order, and writes it to disk only after the loop.
        /// An exception reaching this method's catch stops the export and shows the exception text,
        /// and if it happens during the loop no file is written.
        /// </summary>
        private void PrintClick(Object sender, EventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();

            saveFileDialog.Filter = "Excel Documents (*.xlsx)|*.xlsx";
            // The suggested name embeds the current date as two-digit day, abbreviated month name
            // and four-digit year. The month abbreviation follows the current culture.
            saveFileDialog.FileName = "Confirmation Promotion Appraisal(" + DateTime.Now.ToString("dd-MMM-yyyy") + ").xlsx";

            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The timing covers workbook building and the file write, not the dialog itself.
                Stopwatch sw = Stopwatch.StartNew();
                try
                {
                    // Every font and style field is replaced here from the new workbook before the
                    // loop below calls CreateWorksheet, which depends on them.
                    XSSFWorkbook wb = new XSSFWorkbook();
                    Redfont = (XSSFFont)wb.CreateFont();
                    Boldfont = (XSSFFont)wb.CreateFont();
                    AppraiserBoldfont = (XSSFFont)wb.CreateFont();
                    Numberingfont = (XSSFFont)wb.CreateFont();
                    Titlefont = (XSSFFont)wb.CreateFont();
                    HODfont = (XSSFFont)wb.CreateFont();
                    OpenEndedQHeaderFont = (XSSFFont)wb.CreateFont();
                    HODBold = (XSSFCellStyle)wb.CreateCellStyle();
                    MiddleBold = (XSSFCellStyle)wb.CreateCellStyle();
                    Numberstyle = (XSSFCellStyle)wb.CreateCellStyle();
                    appraiserGridStyle = (XSSFCellStyle)wb.CreateCellStyle();
                    appraisertitleGridStyle = (XSSFCellStyle)wb.CreateCellStyle();
                    TitleBold = (XSSFCellStyle)wb.CreateCellStyle();
                    OpenEndedQHeader = (XSSFCellStyle)wb.CreateCellStyle();
                    HighlightCell = (XSSFCellStyle)wb.CreateCellStyle();
                    OptionCell = (XSSFCellStyle)wb.CreateCellStyle();
                    DataCell = (XSSFCellStyle)wb.CreateCellStyle();
                    AuthorCell = (XSSFCellStyle)wb.CreateCellStyle();

                    // Fonts take effect only when CreateWorksheet attaches them to a style with
                    // SetFont. Changing a font here changes every cell whose style uses it.
                    Redfont.FontName = "Arial";
                    Redfont.FontHeightInPoints = 10;
                    Redfont.IsBold = true;
                    Redfont.Color = IndexedColors.Yellow.Index;

                    Boldfont.FontName = "Arial";
                    Boldfont.FontHeightInPoints = 11;
                    Boldfont.IsBold = true;

                    AppraiserBoldfont.FontName = "Calibri";
                    AppraiserBoldfont.FontHeightInPoints = 11;
                    AppraiserBoldfont.IsBold = true;

                    Titlefont.FontName = "Calibri";
                    Titlefont.FontHeightInPoints = 11;
                    Titlefont.IsBold = false;

                    Numberingfont.FontName = "Calibri";
                    Numberingfont.FontHeightInPoints = 20;
                    Numberingfont.IsBold = true;

                    HODfont.FontName = "Calibri";
                    HODfont.FontHeightInPoints = 16;
                    HODfont.IsBold = true;

                    // HODBold centres text both ways and receives HODfont in CreateWorksheet. It
                    // formats the session title in row 0 and the large Head of Department cell.
                    HODBold.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                    HODBold.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;


                    OpenEndedQHeaderFont.FontName = "Arial";
                    OpenEndedQHeaderFont.FontHeightInPoints = 14;
                    OpenEndedQHeaderFont.IsBold = true;
                    OpenEndedQHeaderFont.Color = IndexedColors.Black.Index;

                    // Used for MCQ option cells, giving medium side borders, thin top and bottom
                    // borders and centred text. HighlightCell swaps in for the option marked by a
                    // Rectangle.
                    MiddleBold.BorderRight = BorderStyle.Medium;
                    MiddleBold.BorderLeft = BorderStyle.Medium;
                    MiddleBold.BorderTop = BorderStyle.Thin;
                    MiddleBold.BorderBottom = BorderStyle.Thin;
                    MiddleBold.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

                    // Pale blue centred style for the ordinal columns ("1st", "2nd", …) in MCQ
                    // rating headers. Numberingfont is attached to it when those cells are
                    // written.
                    Numberstyle.FillForegroundColor = IndexedColors.PaleBlue.Index;
                    Numberstyle.FillPattern = FillPattern.SolidForeground;
                    Numberstyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                    Numberstyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;

                    // Both appraiser styles centre text. They are separate objects so that setting
                    // AppraiserBoldfont on the title style leaves the appraiser data rows in the
                    // default weight.
                    appraiserGridStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                    appraiserGridStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;

                    appraisertitleGridStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                    appraisertitleGridStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;

                    // Used for MCQ section headers. CreateWorksheet also turns on WrapText and
                    // attaches OpenEndedQHeaderFont to it when the first such header is written.
                    TitleBold.FillForegroundColor = IndexedColors.PaleBlue.Index;
                    TitleBold.FillPattern = FillPattern.SolidForeground;
                    TitleBold.BorderRight = BorderStyle.Medium;
                    TitleBold.BorderLeft = BorderStyle.Medium;
                    TitleBold.BorderTop = BorderStyle.Thin;
                    TitleBold.BorderBottom = BorderStyle.Thin;
                    TitleBold.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
                    TitleBold.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;

                    // Orange band used for the headings of the ECA, Comment, Recommendation, KAOR
                    // and Final Comments sections, each merged across columns 0-9.
                    OpenEndedQHeader.FillForegroundColor = IndexedColors.Orange.Index;
                    OpenEndedQHeader.FillPattern = FillPattern.SolidForeground;
                    OpenEndedQHeader.BorderRight = BorderStyle.Medium;
                    OpenEndedQHeader.BorderLeft = BorderStyle.Medium;
                    OpenEndedQHeader.BorderTop = BorderStyle.Medium;
                    OpenEndedQHeader.BorderBottom = BorderStyle.Medium;
                    OpenEndedQHeader.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
                    OpenEndedQHeader.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;

                    // Same borders as MiddleBold but with a yellow fill. It replaces MiddleBold on
                    // the option cell that a Rectangle marks.
                    HighlightCell.FillForegroundColor = IndexedColors.Yellow.Index;
                    HighlightCell.FillPattern = FillPattern.SolidForeground;
                    HighlightCell.BorderRight = BorderStyle.Medium;
                    HighlightCell.BorderLeft = BorderStyle.Medium;
                    HighlightCell.BorderTop = BorderStyle.Thin;
                    HighlightCell.BorderBottom = BorderStyle.Thin;
                    HighlightCell.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

                    // Wrapping left-aligned style for MCQ question text, which sits in a block
                    // merged over columns 0-7 and two rows.
                    OptionCell.BorderRight = BorderStyle.Medium;
                    OptionCell.BorderLeft = BorderStyle.Medium;
                    OptionCell.BorderTop = BorderStyle.Thin;
                    OptionCell.BorderBottom = BorderStyle.Thin;
                    OptionCell.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
                    OptionCell.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                    OptionCell.WrapText = true;

                    // CenterSelection centres text across a run of adjacent cells that share this
                    // alignment and are otherwise empty. That is why comment and KAOR rows fill
                    // neighbouring cells with DataCell instead of merging them. It also wraps the
                    // multi-line rule and judgement texts.
                    DataCell.Alignment = NPOI.SS.UserModel.HorizontalAlignment.CenterSelection;
                    DataCell.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                    DataCell.WrapText = true;

                    // Centred, wrapping style for the name column of comment rows. Boldfont is
                    // attached to it when those rows are written.
                    AuthorCell.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                    AuthorCell.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
                    AuthorCell.WrapText = true;

                    // Labels fail the CheckBox test, and unchecked or null-state boxes are
                    // skipped, so only boxes with IsChecked true produce a sheet.
                    for (int i = 0; i < LB.Items.Count; i++)
                    {
                        var item = LB.Items[i];
                        if (item is CheckBox)
                        {
                            CheckBox child = item as CheckBox;
                            if (child.IsChecked == true)
                            {
                                // The Tag needs at least ten fields. Fields 0-5 go to the
                                // appraisee constructor in order, followed by field 7 and then
                                // field 6. Fields 9 and 8 are parsed as integers for
                                // ViewAppraisalForm. Too few fields or a non-numeric field 8 or 9
                                // throws, and the catch below ends the whole export with no file.
                                string[] array = child.Tag.ToString().Split('\\');
                                appraisee app = new appraisee(array[0], array[1], array[2],
                                    array[3], array[4], array[5], array[7], array[6]);
                                // The form is built only to be read. CreateWorksheet walks its
                                // ReturnControlsToPrint list, acting on MCQ, ECA, Comment,
                                // Recommendation and KAOR entries and ignoring anything else. It
                                // also reads the form's header text boxes, appraiser grid and
                                // final comment panel.
                                ViewAppraisalForm run1 = new ViewAppraisalForm(Convert.ToInt32(array[9]), 1,
                                    Convert.ToInt32(array[8]), 6, app);
                                List<object> PrintList = run1.ReturnControlsToPrint();
                                // The sheet name is the check box caption: Tag field 0 for entries
                                // from the two flat grids, or the appraisee name for summary
                                // entries.
                                CreateWorksheet(wb, PrintList, child.Content.ToString(), run1);
                                run1 = null;
                                PrintList = null;
                            }
                        }

                    }
                    MemoryStream ms = new MemoryStream();
                    wb.Write(ms);

                    // FileMode.Create truncates an existing file of the same name, and the using
                    // block closes the stream even if Write throws.
                    using (FileStream file = new FileStream(saveFileDialog.FileName, FileMode.Create))
                    {
                        wb.Write(file);
                        file.Close();
                    }
                    wb = null;
                    ms.Close();
                    ms.Dispose();

                    sw.Stop();
                    var millis = sw.ElapsedMilliseconds;

                    // Milliseconds are divided by 1000 for display, so 2500 ms shows as "2.5s".
                    System.Windows.Forms.MessageBox.Show("Successfully Exported (" + (Convert.ToDouble(millis) / 1000) + "s)\n", "Attention", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
                catch (Exception ex)
                {
                    // ex.ToString() includes the exception type and stack trace, not just the
                    // message.
                    System.Windows.Forms.MessageBox.Show(ex.ToString(), "Alert", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }


            }
        }

        /// <summary>
        /// Lays out one label/value header row. Column 0 holds the label and columns 1-3 are merged
        /// for the value, both framed with medium borders. Only the value region receives a right
        /// border, so the line between label and value comes from the value region's left border.
        /// </summary>
        void MergeHeaderCells(int row, XSSFSheet ws, XSSFWorkbook wb)
        {
            // A one-cell merged region lets RegionUtil frame column 0 in the same way as the value
            // range.
            NPOI.SS.Util.CellRangeAddress FirstRegion = new NPOI.SS.Util.CellRangeAddress(row, row, 0, 0);
            ws.AddMergedRegion(FirstRegion);
            NPOI.SS.Util.CellRangeAddress SecondRegion = new NPOI.SS.Util.CellRangeAddress(row, row, 1, 3);
            ws.AddMergedRegion(SecondRegion);

            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, FirstRegion, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, SecondRegion, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, SecondRegion, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, FirstRegion, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, SecondRegion, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, FirstRegion, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, SecondRegion, ws, wb);
        }

        /// <summary>
        /// Returns an ordinal label: 1 gives "1st", 2 gives "2nd" and 3 gives "3rd". Every other
        /// value, including 0 and negatives, takes the default branch, so 4 gives "4TH" and 0 gives
        /// "0TH".
        /// </summary>
        string CreateOrdinal(int num)
        {
            switch (num)
            {
                case 1:
                    return "1st";
                case 2:
                    return "2nd";
                case 3:
                    return "3rd";
                default:
                    return num.ToString() + "TH";
            }
        }



        /// <summary>
        /// Renders one appraisal into a new sheet. ccount is the only row cursor: each block
        /// creates its rows at ccount and advances past them, so sections stack in list order,
        /// followed by final comments and the signature blocks. maxnumberCount is gathered from the
        /// appraiser grid and sets how many ordinal columns each MCQ rating header gets.
        /// </summary>
        void CreateWorksheet(XSSFWorkbook wb, List<object> list, string name, ViewAppraisalForm VAF)
        {
            int maxnumberCount = 0;
            int ccount = 0;
            // Placeholder only; it is replaced by the sheet the workbook creates below.
            XSSFSheet ws = new XSSFSheet();
            // Excel sheet names cannot contain '/', so it is turned into '-', which gives "A/B" →
            // "A-B".
            if (name.Contains('/'))
            {
                name = name.Replace('/', '-');
            }
            // If CreateSheet throws, for example because an earlier sheet already took this name,
            // the name is retried once with a "(1)" prefix. A third entry with the same caption
            // collides with "(1)name" too, and that second exception reaches PrintClick and ends
            // the export.
            try
            {
                ws = (XSSFSheet)wb.CreateSheet(name);
            }

            catch (Exception)
            {
                name = "(1)" + name;
                ws = (XSSFSheet)wb.CreateSheet(name);
            }

            // Row 0 becomes a centred, bordered title spanning columns 0-9, and the header block
            // is pushed down by one row.
            if (!string.IsNullOrEmpty(sessionname))
            {
                XSSFRow hdr = (XSSFRow)ws.CreateRow(ccount);
                hdr.CreateCell(0).SetCellValue(sessionname);
                hdr.GetCell(0).CellStyle = HODBold;
                hdr.GetCell(0).CellStyle.SetFont(HODfont);
                NPOI.SS.Util.CellRangeAddress HeaderRegion = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 9);
                ws.AddMergedRegion(HeaderRegion);

                NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, HeaderRegion, ws, wb);
                NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, HeaderRegion, ws, wb);
                NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, HeaderRegion, ws, wb);
                NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, HeaderRegion, ws, wb);
                ccount = 1;
            }

            // ccount advances together with i, so the six header rows land at rows 1-6 when a
            // session title exists and at rows 0-5 otherwise.
            for (int i = 0; i < 6; ccount++, i++)
            {
                XSSFRow row = (XSSFRow)ws.CreateRow(ccount);
                row.CreateCell(0);
                PropertyInfo[] appraiser = typeof(appraisee).GetProperties();
                switch (i)
                {
                    case 0:
                        row.GetCell(0).SetCellValue("Name:");
                        row.CreateCell(1).SetCellValue(VAF.AppraiseeNametxt.Text);
                        // GetCell(0).CellStyle returns a shared workbook style object, so this
                        // SetFont changes the font of every cell that shares that style, not just
                        // this label.
                        row.GetCell(0).CellStyle.SetFont(Titlefont);
                        // Called for each of the first five rows so that each label sits in column
                        // 0 and its value spans columns 1-3.
                        MergeHeaderCells(ccount, ws, wb);
                        break;
                    case 1:
                        row.GetCell(0).SetCellValue("Dept:");
                        row.CreateCell(1).SetCellValue(VAF.AppraiseeDepttxt.Text);
                        row.GetCell(0).CellStyle.SetFont(Titlefont);
                        MergeHeaderCells(ccount, ws, wb);
                        break;
                    case 2:
                        row.GetCell(0).SetCellValue("Role:");
                        row.CreateCell(1).SetCellValue(VAF.AppraiseeRoletxt.Text);
                        row.GetCell(0).CellStyle.SetFont(Titlefont);
                        MergeHeaderCells(ccount, ws, wb);
                        break;
                    case 3:
                        row.GetCell(0).SetCellValue("Joined:");
                        row.CreateCell(1).SetCellValue(VAF.AppraiseeJointxt.Text);
                        row.GetCell(0).CellStyle.SetFont(Titlefont);
                        MergeHeaderCells(ccount, ws, wb);
                        break;
                    case 4:
                        row.GetCell(0).SetCellValue("LastPromoted:");
                        row.CreateCell(1).SetCellValue(VAF.LastPromoTxt.Text);
                        row.GetCell(0).CellStyle.SetFont(Titlefont);
                        MergeHeaderCells(ccount, ws, wb);
                        break;
                    // Joins the Text of every TextBlock in AttendanceStack, adding a space after
                    // each one: "Late: 2" and "Absent: 1" become "Late: 2 Absent: 1 ". Any
                    // exception here is swallowed and leaves the cell empty, but the merge and
                    // borders below are still applied.
                    case 5:
                        try
                        {
                            string Holder = "";
                            foreach (var child in VAF.AttendanceStack.Children)
                            {
                                if (child is TextBlock)
                                {
                                    TextBlock txt = child as TextBlock;
                                    Holder += txt.Text + " ";
                                }
                            }

                            row.GetCell(0).SetCellValue(Holder);
                            row.GetCell(0).CellStyle.SetFont(Titlefont);
                        }
                        catch { }
                        // Unlike the other header rows, attendance uses no label/value split and
                        // spans columns 0-3 as one merged cell.
                        NPOI.SS.Util.CellRangeAddress AttendanceRegion = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 3);
                        ws.AddMergedRegion(AttendanceRegion);
                        NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, AttendanceRegion, ws, wb);
                        NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, AttendanceRegion, ws, wb);
                        NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, AttendanceRegion, ws, wb);
                        NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, AttendanceRegion, ws, wb);
                        break;
                }
            }

            // Fills columns 4-9 of the header rows from AppraisersGrid, read as a table with four
            // children per row: child (i-1)*4+j goes to sheet row i. For example, i=2 and j=1
            // reads child 5. Row 1 is the bold title row. Once an index runs past the children,
            // broken stops the next outer pass after it draws its right border.
            bool broken = false;
            for (int i = 1; i < 7; i++)
            {
                XSSFRow Appraiser = (XSSFRow)ws.GetRow(i);
                // The right border goes on row i-1, one row behind the row being filled. Rows 0-5
                // get their right edge here, and the last header row gets its edge from bottomRow
                // below.
                NPOI.SS.Util.CellRangeAddress AppraiserRegion = new NPOI.SS.Util.CellRangeAddress(i - 1, i - 1, 4, 9);
                NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, AppraiserRegion, ws, wb);
                if (broken) { break; }
                for (int j = 0; j < 4; j++)
                {
                    try
                    {
                        // A child that is not a TextBlock leaves its cell empty. An index past the
                        // end of Children throws, which the catch turns into broken.
                        if (VAF.AppraisersGrid.Children[(i - 1) * 4 + j] is TextBlock)
                        {
                            TextBlock txt = VAF.AppraisersGrid.Children[(i - 1) * 4 + j] as TextBlock;
                            // Grid column 0 goes to sheet column 4, merged through column 6. Grid
                            // columns 1-3 go unmerged to sheet columns 7, 8 and 9, computed as 6 +
                            // j.
                            if (j == 0)
                            {
                                Appraiser.CreateCell(4).SetCellValue(txt.Text);
                                if (i == 1)
                                {
                                    Appraiser.GetCell(4).CellStyle = appraisertitleGridStyle;
                                    Appraiser.GetCell(4).CellStyle.SetFont(AppraiserBoldfont);
                                    // Merged on row i, which is row 1 here. This header code runs
                                    // only for row 1 and assumes the title row is row 1.
                                    NPOI.SS.Util.CellRangeAddress Title = new NPOI.SS.Util.CellRangeAddress(i, i, 4, 6);
                                    ws.AddMergedRegion(Title);
                                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, Title, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, Title, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, Title, ws, wb);

                                }
                                else
                                {
                                    Appraiser.GetCell(4).CellStyle = appraiserGridStyle;
                                    NPOI.SS.Util.CellRangeAddress Appr = new NPOI.SS.Util.CellRangeAddress(i, i, 4, 6);
                                    ws.AddMergedRegion(Appr);
                                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, Appr, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, Appr, ws, wb);
                                }
                            }
                            else
                            {
                                Appraiser.CreateCell(6 + j).SetCellValue(txt.Text);
                                if (i == 1)
                                {
                                    Appraiser.GetCell(6 + j).CellStyle = appraisertitleGridStyle;
                                    Appraiser.GetCell((6 + j)).CellStyle.SetFont(AppraiserBoldfont);
                                    // This range is never merged. It only draws the title row's
                                    // frame around columns 7-9.
                                    NPOI.SS.Util.CellRangeAddress Title = new NPOI.SS.Util.CellRangeAddress(i, i, 7, 9);
                                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, Title, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, Title, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, Title, ws, wb);
                                }
                                else
                                {
                                    Appraiser.GetCell((6 + j)).CellStyle = appraiserGridStyle;
                                    // These columns are only framed, not merged, for each data
                                    // row.
                                    NPOI.SS.Util.CellRangeAddress Appr = new NPOI.SS.Util.CellRangeAddress(i, i, 7, 9);
                                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, Appr, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, Appr, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, Appr, ws, wb);
                                    // Grid column 1 of each data row counts when it parses as a
                                    // positive integer. For example, "1", "2" and "N/A" give
                                    // maxnumberCount 2, so MCQ rating headers later show "1st" and
                                    // "2nd" in columns 8 and 9.
                                    if (j == 1)
                                    {
                                        int numb = 0;
                                        if (int.TryParse(txt.Text, out numb))
                                        {
                                            if (numb > 0)
                                                maxnumberCount++;
                                        }
                                    }
                                }

                            }

                        }
                    }
                    catch (Exception)
                    {
                        // Marks the appraiser table as exhausted. The remaining j values still
                        // run, and any further failures are swallowed the same way.
                        broken = true;
                    }
                }
            }
            // ccount is now one past the header block, so ccount - 1 is its last row. Columns 4-9
            // of that row get a medium bottom and right edge and no top, which closes the
            // appraiser box.
            NPOI.SS.Util.CellRangeAddress bottomRow = new NPOI.SS.Util.CellRangeAddress(ccount - 1, ccount - 1, 4, 9);
            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.None, bottomRow, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, bottomRow, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, bottomRow, ws, wb);

            // Gives columns 4-6 of row 0 medium top, bottom and left edges.
            NPOI.SS.Util.CellRangeAddress bottomAut = new NPOI.SS.Util.CellRangeAddress(0, 0, 4, 6);
            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, bottomAut, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, bottomAut, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, bottomAut, ws, wb);
            // Leaves one blank row between the header block and the first section.
            ccount++;

            // Each printable control is matched by type. Types not listed here add nothing and
            // leave ccount where it was.
            foreach (var items in list)
            {
                if (items is MCQ)
                {
                    MCQ Mcq = items as MCQ;
                    // cell is the sheet column for the next option and resets to 8 after each
                    // TextBlock. currentMain records the row pair that the last option grid
                    // opened, so further grids at the same ccount fill the next columns of that
                    // pair instead of new rows.
                    int cell = 8;
                    int currentMain = 7;
                    foreach (var child in Mcq.QuestionGrid.Children)
                    {
                        if (child is TextBlock)
                        {
                            TextBlock txt = child as TextBlock;
                            // If a row already exists at ccount, because option grids just created
                            // it, the TextBlock is written as question text to the left of those
                            // options. If no row exists yet, GetRow returns null, CreateCell
                            // throws, and the catch treats the TextBlock as a section rating
                            // header.
                            try
                            {
                                XSSFRow OptionsHeader = (XSSFRow)ws.GetRow(ccount);
                                OptionsHeader.CreateCell(0).SetCellValue(txt.Text);
                                OptionsHeader.GetCell(0).CellStyle = OptionCell;
                                // Question text spans columns 0-7 over two rows, matching the two
                                // option rows, so ccount moves down by 2.
                                NPOI.SS.Util.CellRangeAddress Range = new NPOI.SS.Util.CellRangeAddress(ccount, ccount + 1, 0, 7);
                                ws.AddMergedRegion(Range);
                                NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, Range, ws, wb);
                                NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, Range, ws, wb);
                                NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, Range, ws, wb);
                                NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, Range, ws, wb);
                                ccount += 2;
                            }
                            catch
                            {
                                // Section header branch: it creates the row itself, writes the
                                // text in TitleBold with the bold 14-point font, and merges it
                                // over two rows.
                                XSSFRow RatingHeader = (XSSFRow)ws.CreateRow(ccount);
                                RatingHeader.CreateCell(0).SetCellValue(txt.Text);
                                RatingHeader.GetCell(0).CellStyle = TitleBold;
                                RatingHeader.GetCell(0).CellStyle.WrapText = true;
                                RatingHeader.GetCell(0).CellStyle.SetFont(OpenEndedQHeaderFont);
                                NPOI.SS.Util.CellRangeAddress Range = new NPOI.SS.Util.CellRangeAddress(ccount, ccount + 1, 0, 7);
                                ws.AddMergedRegion(Range);
                                NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, Range, ws, wb);
                                NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, Range, ws, wb);
                                NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, Range, ws, wb);
                                NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, Range, ws, wb);

                                // One merged two-row column per counted appraiser, starting at
                                // column 8. With maxnumberCount 3 the headers are "1st", "2nd" and
                                // "3rd" in columns 8, 9 and 10.
                                for (int i = 0; i < maxnumberCount; i++)
                                {
                                    RatingHeader.CreateCell(8 + i).SetCellValue(CreateOrdinal(i + 1));
                                    RatingHeader.GetCell(8 + i).CellStyle = Numberstyle;
                                    RatingHeader.GetCell(8 + i).CellStyle.SetFont(Numberingfont);
                                    NPOI.SS.Util.CellRangeAddress NumberRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount + 1, 8 + i, 8 + i);
                                    ws.AddMergedRegion(NumberRange);
                                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, NumberRange, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, NumberRange, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, NumberRange, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, NumberRange, ws, wb);

                                }
                                ccount += 2;
                            }
                            // Each question restarts its options at column 8.
                            cell = 8;
                        }
                        else if (child is Grid)
                        {
                            // A ccount that differs from currentMain means a new question has
                            // started, so fresh rows are created. A repeat at the same ccount
                            // means another option grid for the same question.
                            if (ccount != currentMain)
                            {
                                currentMain = ccount;
                                int cells = 0;
                                Grid optionGrid = child as Grid;
                                foreach (var element in optionGrid.Children)
                                {
                                    if (element is TextBlock)
                                    {
                                        TextBlock txt = element as TextBlock;
                                        // Within one option grid, the first TextBlock goes to the
                                        // upper row and the second to the lower row. Any further
                                        // TextBlocks only advance the counter.
                                        switch (cells)
                                        {
                                            case 0:
                                                // Only this first-grid branch creates the row pair.
                                                // The else branch below relies on these rows already
                                                // existing and only reads them with GetRow.
                                                XSSFRow Questions = (XSSFRow)ws.CreateRow(ccount);
                                                Questions.CreateCell(cell).SetCellValue(txt.Text);
                                                Questions.GetCell(cell).CellStyle = MiddleBold;
                                                break;
                                            case 1:
                                                XSSFRow QuestionsBelow = (XSSFRow)ws.CreateRow(ccount + 1);
                                                QuestionsBelow.CreateCell(cell).SetCellValue(txt.Text);
                                                QuestionsBelow.GetCell(cell).CellStyle = MiddleBold;
                                                break;
                                        }
                                        cells++;
                                    }
                                    else if (element is System.Windows.Shapes.Rectangle)
                                    {
                                        System.Windows.Shapes.Rectangle rect = element as System.Windows.Shapes.Rectangle;
                                        // The Rectangle highlights whichever text was written just
                                        // before it. For example, TextBlock, Rectangle, TextBlock
                                        // leaves cells at 1 when the Rectangle is met, so case 0
                                        // colours the upper row's cell. A Rectangle placed before
                                        // any text gives -1 and matches no case.
                                        switch (cells - 1)
                                        {
                                            case 0:
                                                XSSFRow Left = (XSSFRow)ws.GetRow(ccount);
                                                Left.GetCell(cell).CellStyle = HighlightCell;
                                                break;
                                            case 1:
                                                XSSFRow Right = (XSSFRow)ws.GetRow(ccount + 1);
                                                Right.GetCell(cell).CellStyle = HighlightCell;
                                                break;
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // Each extra grid for the same question moves one column right, so
                                // three grids fill columns 8, 9 and 10.
                                cell++;
                                int cells = 0;
                                Grid optionGrid = child as Grid;
                                foreach (var element in optionGrid.Children)
                                {
                                    if (element is TextBlock)
                                    {
                                        TextBlock txt = element as TextBlock;
                                        switch (cells)
                                        {
                                            case 0:
                                                XSSFRow Questions = (XSSFRow)ws.GetRow(ccount);
                                                Questions.CreateCell(cell).SetCellValue(txt.Text);
                                                Questions.GetCell(cell).CellStyle = MiddleBold;
                                                break;
                                            case 1:
                                                XSSFRow QuestionsBelow = (XSSFRow)ws.GetRow(ccount + 1);
                                                QuestionsBelow.CreateCell(cell).SetCellValue(txt.Text);
                                                QuestionsBelow.GetCell(cell).CellStyle = MiddleBold;
                                                break;
                                        }
                                        cells++;
                                    }
                                    else if (element is System.Windows.Shapes.Rectangle)
                                    {
                                        System.Windows.Shapes.Rectangle rect = element as System.Windows.Shapes.Rectangle;
                                        switch (cells - 1)
                                        {
                                            case 0:
                                                XSSFRow Left = (XSSFRow)ws.GetRow(ccount);
                                                Left.GetCell(cell).CellStyle = HighlightCell;


                                                break;
                                            case 1:
                                                XSSFRow Right = (XSSFRow)ws.GetRow(ccount + 1);
                                                Right.GetCell(cell).CellStyle = HighlightCell;
                                                break;
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                else if (items is ECA)
                {
                    // A blank spacer row comes before the section heading.
                    ccount++;
                    ECA Eca = items as ECA;
                    XSSFRow Header = (XSSFRow)ws.CreateRow(ccount);
                    Header.CreateCell(0).SetCellValue("Extra Curriculum Activities");
                    Header.GetCell(0).CellStyle = OpenEndedQHeader;
                    Header.GetCell(0).CellStyle.SetFont(OpenEndedQHeaderFont);
                    NPOI.SS.Util.CellRangeAddress rang = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 9);
                    ws.AddMergedRegion(rang);
                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, rang, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, rang, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, rang, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, rang, ws, wb);
                    ccount++;
                    XSSFRow Rules = (XSSFRow)ws.CreateRow(ccount);
                    // The fixed scoring rules go into one wrapped cell merged over five rows and
                    // columns 0-9, so ccount jumps by 5 afterwards.
                    Rules.CreateCell(0).SetCellValue("1)Committee Member (TPM,QCC,ISO.TS,MRC,First-Aid,Fire Fighting, Safety, 5S,etc.): 1 Point per commitee\n" +
                        "2)Participate in MRC, Safety Activities or QCC Convention, etc.: 1 point per activity\n" +
                        "3)Deputy/Chairman of Committee: 2.0 points per commitee(NON-BAR ONLY)\n" +
                        "4)Organize or assist in organizing company wide activities(QCC or any campaign):2.0 points per activity");
                    NPOI.SS.Util.CellRangeAddress RulesRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount + 4, 0, 9);
                    ws.AddMergedRegion(RulesRange);
                    Rules.GetCell(0).CellStyle = DataCell;
                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, RulesRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, RulesRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, RulesRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, RulesRange, ws, wb);
                    ccount += 5;

                    // Each Grid in Eca.sp becomes one cell from column 8 rightwards. Its first
                    // TextBlock is parsed as a whole number and turned into an ordinal, and any
                    // later TextBlocks are appended, so "2" and "3 pts" give "2nd: 3 pts". A first
                    // TextBlock that is not a whole number makes Convert.ToInt32 throw and ends
                    // the export.
                    XSSFRow NoOfActivity = (XSSFRow)ws.CreateRow(ccount);
                    int count = 8;
                    foreach (var child in Eca.sp.Children)
                    {
                        if (child is Grid)
                        {
                            Grid holder = child as Grid;
                            string check = "";
                            int i = 0;
                            foreach (var ch in holder.Children)
                            {
                                if (ch is TextBlock)
                                {
                                    TextBlock txt = ch as TextBlock;
                                    if (i == 0)
                                    {
                                        check += CreateOrdinal(Convert.ToInt32(txt.Text)) + ": ";
                                    }
                                    else
                                    {
                                        check += txt.Text;
                                    }
                                    i++;
                                }
                            }
                            NoOfActivity.CreateCell(count).SetCellValue(check);
                            count++;
                        }

                    }
                    ccount++;

                    // The column headings split the row into an Activity half (0-4) and a Position
                    // half (5-9), matching the data rows below.
                    XSSFRow ACTIVITIES = (XSSFRow)ws.CreateRow(ccount);
                    ACTIVITIES.CreateCell(0).SetCellValue("Activity");
                    ACTIVITIES.CreateCell(5).SetCellValue("Position");
                    NPOI.SS.Util.CellRangeAddress ActivityRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 4);
                    NPOI.SS.Util.CellRangeAddress PositionRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 5, 9);
                    ws.AddMergedRegion(ActivityRange);
                    ws.AddMergedRegion(PositionRange);
                    // Both heading cells start with the same default style, so this SetFont
                    // affects every cell still on that style.
                    ACTIVITIES.GetCell(0).CellStyle.SetFont(Boldfont);
                    ACTIVITIES.GetCell(5).CellStyle.SetFont(Boldfont);
                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, ActivityRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, ActivityRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, ActivityRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, ActivityRange, ws, wb);

                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, PositionRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, PositionRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, PositionRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, PositionRange, ws, wb);
                    ccount++;
                    // Always emits five activity slots, even when they are blank. Each slot takes
                    // two merged rows, so this part adds ten rows.
                    for (int i = 1; i < 6; i++)
                    {
                        string Activity = "";
                        string Position = "";
                        switch (i)
                        {
                            case 1:
                                Activity = Eca.Activity1.Text.Trim();
                                Position = Eca.Position1.Text.Trim();
                                break;
                            case 2:
                                Activity = Eca.Activity2.Text.Trim();
                                Position = Eca.Position2.Text.Trim();
                                break;
                            case 3:
                                Activity = Eca.Activity3.Text.Trim();
                                Position = Eca.Position3.Text.Trim();
                                break;
                            case 4:
                                Activity = Eca.Activity4.Text.Trim();
                                Position = Eca.Position4.Text.Trim();
                                break;
                            case 5:
                                Activity = Eca.Activity5.Text.Trim();
                                Position = Eca.Position5.Text.Trim();
                                break;
                        }
                        XSSFRow ActivityRow = (XSSFRow)ws.CreateRow(ccount);
                        ActivityRow.CreateCell(0).SetCellValue(Activity);
                        ActivityRow.CreateCell(5).SetCellValue(Position);
                        NPOI.SS.Util.CellRangeAddress ActivityCell = new NPOI.SS.Util.CellRangeAddress(ccount, ccount + 1, 0, 4);
                        NPOI.SS.Util.CellRangeAddress PositionCell = new NPOI.SS.Util.CellRangeAddress(ccount, ccount + 1, 5, 9);
                        ws.AddMergedRegion(ActivityCell);
                        ws.AddMergedRegion(PositionCell);
                        NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, ActivityCell, ws, wb);
                        NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, ActivityCell, ws, wb);
                        NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, ActivityCell, ws, wb);
                        NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, ActivityCell, ws, wb);

                        NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, PositionCell, ws, wb);
                        NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, PositionCell, ws, wb);
                        NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, PositionCell, ws, wb);
                        NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, PositionCell, ws, wb);
                        ccount += 2;
                    }

                    XSSFRow MostRecentHeader = (XSSFRow)ws.CreateRow(ccount);
                    MostRecentHeader.CreateCell(0).SetCellValue("Comments");
                    NPOI.SS.Util.CellRangeAddress HeaderRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 9);
                    ws.AddMergedRegion(HeaderRange);
                    MostRecentHeader.GetCell(0).CellStyle.SetFont(Boldfont);


                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, HeaderRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, HeaderRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, HeaderRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, HeaderRange, ws, wb);
                    ccount++;
                    foreach (var child in Eca.CommentstackPanel.Children)
                    {
                        if (child is TextBlock)
                        {
                            XSSFRow Content = (XSSFRow)ws.CreateRow(ccount);
                            TextBlock chi = child as TextBlock;
                            // The first Run is taken as the author text and the last as the
                            // remark. A TextBlock with a single Run therefore puts the same text
                            // in both cells.
                            Run Person = chi.Inlines.FirstInline as Run;
                            Run Remark = chi.Inlines.LastInline as Run;

                            string NameandDate = Person.Text;
                            string Comment = Remark.Text;
                            Content.CreateCell(0).SetCellValue(NameandDate);
                            Content.CreateCell(3).SetCellValue(Comment);
                            Content.GetCell(0).CellStyle = AuthorCell;
                            Content.GetCell(0).CellStyle.SetFont(Boldfont);
                            Content.GetCell(3).CellStyle = DataCell;
                            // Columns 4-9 get DataCell so that CenterSelection spreads the comment
                            // across columns 3-9 without a merge.
                            for (int j = 4; j < 10; j++)
                            {
                                Content.CreateCell(j).CellStyle = DataCell;
                            }

                            // Only the name range is merged. The comment range is framed but left
                            // unmerged and relies on CenterSelection.
                            NPOI.SS.Util.CellRangeAddress NameRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 2);
                            NPOI.SS.Util.CellRangeAddress CommentRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 3, 9);
                            ws.AddMergedRegion(NameRange);
                            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, NameRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, NameRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, NameRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, NameRange, ws, wb);

                            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, CommentRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, CommentRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, CommentRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, CommentRange, ws, wb);
                            ccount++;
                        }
                    }

                }
                else if (items is Comment)
                {
                    // Same layout as the ECA comments, but the heading text comes from the
                    // control's TitleTxt, and the author text is cut at its first colon.
                    ccount++;
                    Comment comment = items as Comment;
                    XSSFRow Numbers = (XSSFRow)ws.CreateRow(ccount);
                    Numbers.CreateCell(0).SetCellValue(comment.TitleTxt.Text);
                    Numbers.GetCell(0).CellStyle = OpenEndedQHeader;
                    Numbers.GetCell(0).CellStyle.SetFont(OpenEndedQHeaderFont);
                    NPOI.SS.Util.CellRangeAddress Range = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 9);
                    ws.AddMergedRegion(Range);
                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, Range, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, Range, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, Range, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, Range, ws, wb);
                    ccount++;
                    foreach (var child in comment.stackPanel.Children)
                    {
                        if (child is TextBlock)
                        {
                            XSSFRow Content = (XSSFRow)ws.CreateRow(ccount);
                            TextBlock chi = child as TextBlock;
                            Run Person = chi.Inlines.FirstInline as Run;
                            Run Remark = chi.Inlines.LastInline as Run;
                            // Keeps only the text before the first colon, so "Appraiser A: "
                            // becomes "Appraiser A". Text with no colon is kept whole.
                            string NameandDate = Person.Text.Split(':')[0];
                            Content.CreateCell(0).SetCellValue(NameandDate);
                            Content.CreateCell(3).SetCellValue(Remark.Text.Trim());

                            Content.GetCell(0).CellStyle = AuthorCell;
                            Content.GetCell(3).CellStyle = DataCell;
                            Content.GetCell(0).CellStyle.SetFont(Boldfont);
                            for (int j = 4; j < 10; j++)
                            {
                                Content.CreateCell(j).CellStyle = DataCell;
                            }
                            NPOI.SS.Util.CellRangeAddress NameRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 2);
                            NPOI.SS.Util.CellRangeAddress CommentRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 3, 9);
                            ws.AddMergedRegion(NameRange);
                            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, NameRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, NameRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, NameRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, NameRange, ws, wb);

                            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, CommentRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, CommentRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, CommentRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, CommentRange, ws, wb);
                            ccount++;
                        }
                    }

                }
                else if (items is Recommendation)
                {
                    // Identical layout to the Comment section, but with a fixed "Recommendation"
                    // heading and entries read from the Recommendations panel.
                    ccount++;
                    Recommendation comment = items as Recommendation;
                    XSSFRow Numbers = (XSSFRow)ws.CreateRow(ccount);
                    Numbers.CreateCell(0).SetCellValue("Recommendation");
                    Numbers.GetCell(0).CellStyle = OpenEndedQHeader;
                    Numbers.GetCell(0).CellStyle.SetFont(OpenEndedQHeaderFont);
                    NPOI.SS.Util.CellRangeAddress Range = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 9);
                    ws.AddMergedRegion(Range);
                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, Range, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, Range, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, Range, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, Range, ws, wb);
                    ccount++;
                    foreach (var child in comment.Recommendations.Children)
                    {
                        if (child is TextBlock)
                        {
                            XSSFRow Content = (XSSFRow)ws.CreateRow(ccount);
                            TextBlock chi = child as TextBlock;
                            Run Person = chi.Inlines.FirstInline as Run;
                            Run Remark = chi.Inlines.LastInline as Run;
                            string NameandDate = Person.Text.Split(':')[0];
                            Content.CreateCell(0).SetCellValue(NameandDate);
                            Content.CreateCell(3).SetCellValue(Remark.Text.Trim());

                            Content.GetCell(0).CellStyle = AuthorCell;
                            Content.GetCell(3).CellStyle = DataCell;
                            Content.GetCell(0).CellStyle.SetFont(Boldfont);
                            for (int j = 4; j < 10; j++)
                            {
                                Content.CreateCell(j).CellStyle = DataCell;
                            }
                            NPOI.SS.Util.CellRangeAddress NameRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 2);
                            NPOI.SS.Util.CellRangeAddress CommentRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 3, 9);
                            ws.AddMergedRegion(NameRange);
                            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, NameRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, NameRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, NameRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, NameRange, ws, wb);

                            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, CommentRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, CommentRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, CommentRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, CommentRange, ws, wb);
                            ccount++;
                        }
                    }

                }
                else if (items is KAOR)
                {
                    // The KAOR section stacks a heading, a two-row judgement band, an ordinal
                    // summary row, a four-column table and a comments list.
                    ccount++;
                    KAOR Kaor = items as KAOR;
                    XSSFRow Header = (XSSFRow)ws.CreateRow(ccount);
                    Header.CreateCell(0).SetCellValue("Key Areas Of Responsibility");
                    Header.GetCell(0).CellStyle = OpenEndedQHeader;
                    Header.GetCell(0).CellStyle.SetFont(OpenEndedQHeaderFont);
                    NPOI.SS.Util.CellRangeAddress Range = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 9);
                    ws.AddMergedRegion(Range);
                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, Range, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, Range, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, Range, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, Range, ws, wb);
                    ccount++;
                    XSSFRow Judgement = (XSSFRow)ws.CreateRow(ccount);
                    // The score bands are fixed text in one wrapped cell merged over two rows, so
                    // ccount advances by 2.
                    Judgement.CreateCell(0).SetCellValue("Judgement:\nExcellent : 45-50 | Good: 40-44 | Average: 35-39 | Satisfactory: 30-34 | Poor: <30");
                    NPOI.SS.Util.CellRangeAddress JudgementRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount + 1, 0, 9);
                    ws.AddMergedRegion(JudgementRange);
                    Judgement.GetCell(0).CellStyle = DataCell;
                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, JudgementRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, JudgementRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, JudgementRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, JudgementRange, ws, wb);
                    ccount += 2;

                    // Built the same way as the ECA summary row: one cell per Grid in Kaor.sp from
                    // column 8, formatted as the ordinal, a colon and the remaining text.
                    XSSFRow NoOfActivity = (XSSFRow)ws.CreateRow(ccount);
                    int count = 8;
                    foreach (var child in Kaor.sp.Children)
                    {
                        if (child is Grid)
                        {
                            Grid holder = child as Grid;
                            string check = "";
                            int i = 0;
                            foreach (var ch in holder.Children)
                            {
                                if (ch is TextBlock)
                                {
                                    TextBlock txt = ch as TextBlock;
                                    if (i == 0)
                                    {
                                        check += CreateOrdinal(Convert.ToInt32(txt.Text)) + ": ";
                                    }
                                    else
                                    {
                                        check += txt.Text;
                                    }
                                    i++;
                                }
                            }
                            NoOfActivity.CreateCell(count).SetCellValue(check);
                            count++;
                        }

                    }
                    ccount++;

                    // The table columns are Responsibility (0-2), Target (3-4), Achieved (5-6) and
                    // Areas to improve (7-9). The data rows below reuse these spans without
                    // merging.
                    XSSFRow ACTIVITIES = (XSSFRow)ws.CreateRow(ccount);
                    ACTIVITIES.CreateCell(0).SetCellValue("Responsibility");
                    ACTIVITIES.CreateCell(3).SetCellValue("Target");
                    ACTIVITIES.CreateCell(5).SetCellValue("Achieved");
                    ACTIVITIES.CreateCell(7).SetCellValue("Areas to improve");
                    NPOI.SS.Util.CellRangeAddress ActivityRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 2);
                    NPOI.SS.Util.CellRangeAddress QuantityRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 3, 4);
                    NPOI.SS.Util.CellRangeAddress AchievedRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 5, 6);
                    NPOI.SS.Util.CellRangeAddress Improvements = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 7, 9);
                    ws.AddMergedRegion(ActivityRange);
                    ws.AddMergedRegion(QuantityRange);
                    ws.AddMergedRegion(AchievedRange);
                    ws.AddMergedRegion(Improvements);
                    ACTIVITIES.GetCell(0).CellStyle.SetFont(Boldfont);
                    ACTIVITIES.GetCell(3).CellStyle.SetFont(Boldfont);
                    ACTIVITIES.GetCell(5).CellStyle.SetFont(Boldfont);
                    ACTIVITIES.GetCell(7).CellStyle.SetFont(Boldfont);
                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, ActivityRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, ActivityRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, ActivityRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, ActivityRange, ws, wb);

                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, QuantityRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, QuantityRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, QuantityRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, QuantityRange, ws, wb);

                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, AchievedRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, AchievedRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, AchievedRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, AchievedRange, ws, wb);

                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, Improvements, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, Improvements, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, Improvements, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, Improvements, ws, wb);
                    ccount++;
                    // Each grid row of MainGrid becomes one sheet row. The cell at grid column j
                    // maps to one of the four spans above.
                    for (int i = 0; i < Kaor.MainGrid.RowDefinitions.Count; i++)
                    {
                        XSSFRow ActivityRow = (XSSFRow)ws.CreateRow(ccount);
                        for (int j = 0; j < 4; j++)
                        {
                            TextBox txts = new TextBox();
                            string Text = "";
                            try
                            {
                                // Finds the first child placed at grid row i and column j. If
                                // there is none, First throws, a message box shows the error, and
                                // txts stays the empty TextBox created above, so the cell prints
                                // "-".
                                txts = Kaor.MainGrid.Children.Cast<UIElement>().First(
                                    e => Grid.GetRow(e) == i && Grid.GetColumn(e) == j) as TextBox;
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.ToString());
                            }
                            // Blank or whitespace-only entries print as "-", so an empty Target
                            // cell shows "-" instead of nothing.
                            if (string.IsNullOrWhiteSpace(txts.Text.Trim()))
                            {
                                Text = "-";
                            }
                            else
                            {
                                Text = txts.Text;
                            }

                            // Each value is written to the first column of its span, and the rest
                            // of the span is filled with DataCell cells. CenterSelection then
                            // centres the text across the span, which is only framed, not merged.
                            switch (j)
                            {
                                case 0:
                                    ActivityRow.CreateCell(0).SetCellValue(Text);
                                    ActivityRow.GetCell(0).CellStyle = DataCell;
                                    for (int t = 1; t < 3; t++)
                                        ActivityRow.CreateCell(t).CellStyle = DataCell;
                                    NPOI.SS.Util.CellRangeAddress ActivityCell = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 2);
                                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, ActivityCell, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, ActivityCell, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, ActivityCell, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, ActivityCell, ws, wb);
                                    break;
                                case 1:
                                    ActivityRow.CreateCell(3).SetCellValue(Text);
                                    ActivityRow.GetCell(3).CellStyle = DataCell;
                                    for (int t = 4; t < 5; t++)
                                        ActivityRow.CreateCell(t).CellStyle = DataCell;
                                    NPOI.SS.Util.CellRangeAddress QuanCell = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 3, 4);
                                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, QuanCell, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, QuanCell, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, QuanCell, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, QuanCell, ws, wb);
                                    break;
                                case 2:
                                    ActivityRow.CreateCell(5).SetCellValue(Text);
                                    ActivityRow.GetCell(5).CellStyle = DataCell;

                                    for (int t = 6; t < 7; t++)
                                        ActivityRow.CreateCell(t).CellStyle = DataCell;
                                    NPOI.SS.Util.CellRangeAddress AchievedCell = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 5, 6);
                                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, AchievedCell, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, AchievedCell, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, AchievedCell, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, AchievedCell, ws, wb);
                                    break;
                                case 3:
                                    ActivityRow.CreateCell(7).SetCellValue(Text);
                                    ActivityRow.GetCell(7).CellStyle = DataCell;
                                    for (int t = 8; t < 10; t++)
                                        ActivityRow.CreateCell(t).CellStyle = DataCell;
                                    NPOI.SS.Util.CellRangeAddress AreaCell = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 7, 9);
                                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, AreaCell, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, AreaCell, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, AreaCell, ws, wb);
                                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, AreaCell, ws, wb);
                                    break;
                            }
                        }
                        ccount++;
                    }
                    XSSFRow MostRecentHeader = (XSSFRow)ws.CreateRow(ccount);
                    MostRecentHeader.CreateCell(0).SetCellValue("Comments");
                    NPOI.SS.Util.CellRangeAddress HeaderRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 9);
                    ws.AddMergedRegion(HeaderRange);
                    MostRecentHeader.GetCell(0).CellStyle.SetFont(Boldfont);


                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, HeaderRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, HeaderRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, HeaderRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, HeaderRange, ws, wb);
                    ccount++;
                    foreach (var child in Kaor.CommentstackPanel.Children)
                    {
                        if (child is TextBlock)
                        {
                            XSSFRow Content = (XSSFRow)ws.CreateRow(ccount);
                            TextBlock chi = child as TextBlock;
                            Run Person = chi.Inlines.FirstInline as Run;
                            Run Remark = chi.Inlines.LastInline as Run;
                            string NameandDate = Person.Text;
                            string Comment = Remark.Text;
                            Content.CreateCell(0).SetCellValue(NameandDate);
                            Content.CreateCell(3).SetCellValue(Comment);
                            Content.GetCell(0).CellStyle = AuthorCell;
                            Content.GetCell(0).CellStyle.SetFont(Boldfont);
                            Content.GetCell(3).CellStyle = DataCell;
                            for (int j = 4; j < 10; j++)
                            {
                                Content.CreateCell(j).CellStyle = DataCell;
                            }

                            NPOI.SS.Util.CellRangeAddress NameRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 2);
                            NPOI.SS.Util.CellRangeAddress CommentRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 3, 9);
                            ws.AddMergedRegion(NameRange);
                            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, NameRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, NameRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, NameRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, NameRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, CommentRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, CommentRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, CommentRange, ws, wb);
                            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, CommentRange, ws, wb);
                            ccount++;
                        }
                    }
                }
            }

            // Final comments come from the form's own stackPanel, not from the printable list, so
            // they appear on every sheet after all list sections. Author text is cut at its first
            // colon, as in the Comment section.
            ccount++;
            XSSFRow Final = (XSSFRow)ws.CreateRow(ccount);
            Final.CreateCell(0).SetCellValue("Final Comments");
            Final.GetCell(0).CellStyle = OpenEndedQHeader;
            Final.GetCell(0).CellStyle.SetFont(OpenEndedQHeaderFont);
            NPOI.SS.Util.CellRangeAddress RangeFinal = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 9);
            ws.AddMergedRegion(RangeFinal);
            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, RangeFinal, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, RangeFinal, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, RangeFinal, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, RangeFinal, ws, wb);
            ccount++;
            foreach (var child in VAF.stackPanel.Children)
            {
                if (child is TextBlock)
                {
                    XSSFRow Content = (XSSFRow)ws.CreateRow(ccount);
                    TextBlock chi = child as TextBlock;
                    Run Person = chi.Inlines.FirstInline as Run;
                    Run Remark = chi.Inlines.LastInline as Run;
                    string NameandDate = Person.Text.Split(':')[0];

                    Content.CreateCell(0).SetCellValue(NameandDate);
                    Content.CreateCell(3).SetCellValue(Remark.Text.Trim());
                    Content.GetCell(0).CellStyle = AuthorCell;
                    Content.GetCell(3).CellStyle = DataCell;
                    Content.GetCell(0).CellStyle.SetFont(Boldfont);
                    for (int j = 4; j < 10; j++)
                    {
                        Content.CreateCell(j).CellStyle = DataCell;
                    }

                    NPOI.SS.Util.CellRangeAddress NameRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 2);
                    NPOI.SS.Util.CellRangeAddress CommentRange = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 3, 9);
                    ws.AddMergedRegion(NameRange);
                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, NameRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, NameRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, NameRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, NameRange, ws, wb);

                    NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Thin, CommentRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Thin, CommentRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, CommentRange, ws, wb);
                    NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, CommentRange, ws, wb);
                    ccount++;
                }
            }

            // Two blank rows separate the comments from the signature area.
            ccount++;
            ccount++;
            // The endorsement heading row is split into three bordered blocks (0-3, 4-6, 7-9) that
            // match the Head of Department blocks below.
            XSSFRow AppraiserEndorse = (XSSFRow)ws.CreateRow(ccount);
            AppraiserEndorse.CreateCell(0).SetCellValue("Appraiser's Endorsement");
            AppraiserEndorse.GetCell(0).CellStyle = appraisertitleGridStyle;
            AppraiserEndorse.GetCell(0).CellStyle.SetFont(AppraiserBoldfont);
            NPOI.SS.Util.CellRangeAddress AppraiserEdorsement = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 0, 3);
            ws.AddMergedRegion(AppraiserEdorsement);
            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, AppraiserEdorsement, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, AppraiserEdorsement, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, AppraiserEdorsement, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, AppraiserEdorsement, ws, wb);

            AppraiserEndorse.CreateCell(4).SetCellValue("Signature");
            AppraiserEndorse.GetCell(4).CellStyle = appraisertitleGridStyle;
            AppraiserEndorse.GetCell(4).CellStyle.SetFont(AppraiserBoldfont);
            NPOI.SS.Util.CellRangeAddress Signature = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 4, 6);
            ws.AddMergedRegion(Signature);
            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, Signature, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, Signature, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, Signature, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, Signature, ws, wb);

            AppraiserEndorse.CreateCell(7).SetCellValue("Date");
            AppraiserEndorse.GetCell(7).CellStyle = appraisertitleGridStyle;
            AppraiserEndorse.GetCell(7).CellStyle.SetFont(AppraiserBoldfont);
            NPOI.SS.Util.CellRangeAddress Date = new NPOI.SS.Util.CellRangeAddress(ccount, ccount, 7, 9);
            ws.AddMergedRegion(Date);
            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, Date, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, Date, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, Date, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, Date, ws, wb);
            ccount++;

            // Three five-row merged blocks follow: the label in columns 0-3 and empty signature
            // and date spaces in 4-6 and 7-9. ccount is not advanced past them because nothing is
            // written after this.
            XSSFRow HOD = (XSSFRow)ws.CreateRow(ccount);
            HOD.CreateCell(0).SetCellValue("Head of Department");
            HOD.GetCell(0).CellStyle = HODBold;
            HOD.GetCell(0).CellStyle.SetFont(HODfont);
            NPOI.SS.Util.CellRangeAddress HODZ = new NPOI.SS.Util.CellRangeAddress(ccount, ccount + 4, 0, 3);
            ws.AddMergedRegion(HODZ);
            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, HODZ, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, HODZ, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Medium, HODZ, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, HODZ, ws, wb);

            NPOI.SS.Util.CellRangeAddress HODT = new NPOI.SS.Util.CellRangeAddress(ccount, ccount + 4, 4, 6);
            ws.AddMergedRegion(HODT);
            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, HODT, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, HODT, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, HODT, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Thin, HODT, ws, wb);

            NPOI.SS.Util.CellRangeAddress HODD = new NPOI.SS.Util.CellRangeAddress(ccount, ccount + 4, 7, 9);
            ws.AddMergedRegion(HODD);
            NPOI.SS.Util.RegionUtil.SetBorderTop((int)BorderStyle.Medium, HODD, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderBottom((int)BorderStyle.Medium, HODD, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderLeft((int)BorderStyle.Thin, HODD, ws, wb);
            NPOI.SS.Util.RegionUtil.SetBorderRight((int)BorderStyle.Medium, HODD, ws, wb);
        }
    }
}
