/*
 * Builds an Excel report for a list of case ids and a date range by filling a copy of a master
 * workbook template, then saving it to the configured report folder. ExportToExcel first asks bll
 * whether the license is active. If it is not, the method only starts a timed loading form, and
 * TimerCallback advances that form's progress bar from a timer thread until it closes the form
 * with a failure message. Otherwise the method gathers report headers for every case and sums
 * their line counts to size a progress bar and to refuse empty or oversized selections. It then
 * writes each report's lines onto 68-row pages of 40 lines each, copying a blank page kept beside
 * the first one. Afterwards it numbers the pages, removes the spare page and some shapes, names
 * the file after the cases, saves it under a free name, releases Excel and opens the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace Ventilations_rapport
{
    class CreateReport
    {
        /// <summary>
        /// Business-layer object behind the license check and every query here: report headers,
        /// line counts, report lines and case names.
        /// </summary>
        private BLL bll = new BLL();
        /// <summary>
        /// Created by ExportToExcel and closed by TimerCallback; being static, it is shared by
        /// every instance and by the timer thread.
        /// </summary>
        static LoadingForm tempLf;
        /// <summary>
        /// Value pushed to the timed progress bar on each tick; reset to 0 when a timed form starts
        /// and only grows after that.
        /// </summary>
        static int tempLoadingValue;
        /// <summary>
        /// Set false when a timed form starts and set back to true only when TimerCallback reaches
        /// 100 percent, so calls in between start nothing.
        /// </summary>
        static bool allowTempStart = true;
        /// <summary>
        /// Calls TimerCallback on a thread-pool thread; Change(-1, -1) stops further ticks.
        /// </summary>
        static System.Threading.Timer tempTimer;
        /// <summary>
        /// Runs once a second while the timed form is open. It reads the bar's current value as a
        /// whole percent and adds a step that shrinks as that percent rises. It then shows the new
        /// value with the old percent, so the label trails the bar by one tick. With Maximum 2500,
        /// the ticks go 0 to 200 to 400 (both under 10 percent), then to 500 at 16 percent, then to
        /// 575 at 20 percent.
        /// </summary>
        void TimerCallback(object o)
        {


                // Math.Round gives a whole percent, so for example 2488 of 2500 (99.52) already
                // counts as 100 and ends the run.
                double perc = Math.Round((Convert.ToDouble(tempLf.pb_Loading.Value) / Convert.ToDouble(tempLf.pb_Loading.Maximum)) * 100, 0);

                // Steps fall from 200 to 1 as the bar fills, so the bar moves fast at first and
                // slows near the end.
                if (perc < 10)
                {
                    tempLoadingValue += 200;
                }
                else if (perc < 20)
                {
                    tempLoadingValue += 100;
                }
                else if (perc < 30)
                {
                    tempLoadingValue += 75;
                }
                else if (perc < 40)
                {
                    tempLoadingValue += 50;
                }
                else if (perc < 50)
                {
                    tempLoadingValue += 40;
                }
                else if (perc < 60)
                {
                    tempLoadingValue += 30;
                }
                else if (perc < 70)
                {
                    tempLoadingValue += 20;
                }
                else if (perc < 80)
                {
                    tempLoadingValue += 10;
                }
                else if (perc < 90)
                {
                    tempLoadingValue += 5;
                }
                else if (perc < 100)
                {
                    tempLoadingValue += 1;
                }
                else
                {
                    // Reached only at 100 percent: the form is closed on its own thread, the timer
                    // is stopped, the failure message is shown, and allowTempStart is reset so a
                    // later export can start a new form.
                    if (tempLf.InvokeRequired)
                    {
                        tempLf.Invoke((MethodInvoker)delegate
                        {
                            tempLf.Close();
                        });
                    }
                    else
                    {
                        tempLf.Close();
                    }
                    tempTimer.Change(-1, -1);
                    MessageBox.Show("Report failed!");
                    allowTempStart = true;
                }
                // Controls must be changed on the thread that created them, so from the timer
                // thread the update is marshalled with Invoke; the else branch covers a call
                // already on that thread.
                if (tempLf.InvokeRequired)
                {
                    tempLf.Invoke((MethodInvoker)delegate {
                        tempLf.pb_Loading.Value = tempLoadingValue;
                        tempLf.lbl_Loading.Text = perc.ToString() + "%";
                    });
                }
                else
                {
                    tempLf.pb_Loading.Value = tempLoadingValue;
                    tempLf.lbl_Loading.Text = perc.ToString() + "%";
                }
            
        }
        /// <summary>
        /// caseId lists the cases; dateFrom and dateTo go unchanged to the header and case-name
        /// queries. Nothing is returned: the outcome is a saved and opened file, a message box, or,
        /// without an active license, only the timed form.
        /// </summary>
        public void ExportToExcel(List<int> caseId, DateTime dateFrom, DateTime dateTo)
        {
            // Declared here, so the catch below can close the workbook and Excel after a failure.
            Microsoft.Office.Interop.Excel.Application excel = null;
            Microsoft.Office.Interop.Excel.Workbook book = null;
            try
            {

                
                // Without an active license no report data is read and Excel is never started.
                if (!bll.CheckIfLicenseIsActive())
                {
                    // Only one timed form runs at a time; a call while one is running does
                    // nothing.
                    if (allowTempStart)
                    {
                        allowTempStart = false;
                        tempLf = new LoadingForm();
                        tempLf.Show();
                        tempLoadingValue = 0;
                        // The maximum of 2500 set here is what TimerCallback measures its percent
                        // against.
                        tempLf.pb_Loading.Maximum = 2500;
                        tempLf.pb_Loading.Show();
                        tempLf.pb_Loading.Visible = true;
                        tempLf.pb_Loading.Step = 1;
                        tempLf.pb_Loading.Value = 0;
                        // A due time of 0 makes the first tick run at once, and then one follows
                        // every 1000 ms.
                        tempTimer = new System.Threading.Timer(TimerCallback, null, 0, 1000);
                    }

                }
                else
                {
                    // rowCount becomes the total number of report lines over all headers; it sets
                    // the bar maximum and the size limits below.
                    int rowCount = 0;
                    LoadingForm lf = new LoadingForm();
                    lf.Show();
                    DataTable dt = new DataTable();

                    // Merge appends each case's header rows into one table. Column 0 of each row
                    // is the id passed to the line queries, and columns 1 to 12 are copied into
                    // the page header.
                    for (int i = 0; i < caseId.Count; i++)
                    {
                        dt.Merge(bll.GetReportInfo(caseId[i], dateFrom, dateTo));
                    }

                    // Line counts are queried per header before any lines are fetched, so the
                    // total is known before writing starts.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        rowCount += bll.GetReportRowCount(Convert.ToInt32(dt.Rows[i][0]));
                    }

                    // The maximum is set before the zero check; a total of zero returns before the
                    // bar is ever advanced.
                    lf.pb_Loading.Maximum = rowCount;
                    lf.pb_Loading.Show();
                    lf.pb_Loading.Visible = true;
                    lf.pb_Loading.Step = 1;
                    lf.pb_Loading.Value = 0;

                    // Both limits are checked before Excel is started, so returning here leaves no
                    // Excel process or workbook open, and nothing needs closing.
                    if (rowCount == 0)
                    {
                        MessageBox.Show("Disse sagsnummer har ikke noget data med de datoer");
                        lf.Close();
                        return;
                    }
                    // More than 1000 lines in total are refused; for example, three headers with
                    // 400 lines each give 1200.
                    if (rowCount > 1000)
                    {
                        MessageBox.Show("Der er valgt for mange rækker");
                        lf.Close();
                        return;
                    }


                    // The template is opened from the 32-bit Program Files folder; if it is
                    // missing, Open throws, and the catch quits Excel and shows the error.
                    excel = new Microsoft.Office.Interop.Excel.Application();
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Ventilation Rapport\master.xlsx";
                    Microsoft.Office.Interop.Excel.Workbooks books = excel.Workbooks;
                    book = books.Open(path);

                    // All cell writes below go to the template's active sheet.
                    Microsoft.Office.Interop.Excel.Worksheet excelWorkSheet = book.ActiveSheet;



                    // pageOffset is the row offset of the current page header and always
                    // grows by 68 per page. lineOffset is the row offset of the current data
                    // line below row 23. nextPage ends one higher than the number of pages.
                    bool checkAfMoedeDeltagerList = false;
                    int afMoedeDeltagereCount = 0;
                    int pageOffset = 0;
                    int lineOffset = 0;
                    int pageRowCount = 0;
                    int nextPage = 1;

                    // A1:AO62 is one template page. Copying it to AP1:CD62 before any data is
                    // written keeps a blank page, and every later page is copied from it.
                    Microsoft.Office.Interop.Excel.Range excelMainRange = excelWorkSheet.get_Range("A1", "AO62");
                    Microsoft.Office.Interop.Excel.Range excelSecondaryRange = excelWorkSheet.get_Range("AP1", "CD62");


                    excelMainRange.Copy(excelSecondaryRange);



                    // Reports are written in header order, and the page and line positions carry
                    // on from one report to the next.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Fetches the lines of this report by the header id in column 0.
                        DataTable reportRows = bll.GetAllReportInfo(Convert.ToInt32(dt.Rows[i][0]));

                        // A report with no rows gets no page, and nextPage does not move for it.
                        if (reportRows.Rows.Count > 0)
                        {

                            checkAfMoedeDeltagerList = false;
                            afMoedeDeltagereCount = 0;
                            // Every report after the first one with rows starts on a new page. For
                            // example, when the second report starts, nextPage is 2, so
                            // lineOffset becomes 68 and its first data line lands on row 91.
                            if (nextPage > 1)
                            {

                                // Copies the blank page so that the new page starts at row 69 +
                                // pageOffset, 68 rows below the current page's top row. pageOffset
                                // is raised only after the copy, which is why its old value is
                                // used here.
                                Microsoft.Office.Interop.Excel.Range newPageRange = excelWorkSheet.get_Range("A" + (69 + pageOffset).ToString(), "AO" + (111 + pageOffset).ToString());
                                excelSecondaryRange.Copy(newPageRange);
                                // Restarts the line count because the new report begins at the top
                                // of its own page.
                                pageRowCount = 0;
                                pageOffset += 68;

                                lineOffset = (nextPage - 1) * 68;


                            }
                            // Counted whether or not a page was copied, so the first report with
                            // rows takes page 1 and leaves nextPage at 2.
                            nextPage++;
                            foreach (DataRow ev in reportRows.Rows)
                            {

                                // Advances the bar once per written line; because Maximum equals
                                // rowCount, the label reaches 100 percent at the last line when
                                // the two counts agree.
                                lf.pb_Loading.Value += 1;
                                lf.lbl_Loading.Text = Math.Round(((Convert.ToDouble(lf.pb_Loading.Value) / Convert.ToDouble(lf.pb_Loading.Maximum)) * 100), 0).ToString() + "%";
                                // A page holds 40 lines, rows 23 to 62, so the 41st line of a
                                // report moves on to a fresh page.
                                if (pageRowCount == 40)
                                {
                                    // Counts the overflow page too, so the page total written at
                                    // the end includes it.
                                    nextPage++;
                                    Microsoft.Office.Interop.Excel.Range newPageRange = excelWorkSheet.get_Range("A" + (69 + pageOffset).ToString(), "AO" + (111 + pageOffset).ToString());
                                    excelSecondaryRange.Copy(newPageRange);
                                    pageOffset += 68;
                                    // At this point lineOffset already holds the 40 lines
                                    // just written, so adding 28 moves it to row 23 of the new
                                    // page.
                                    lineOffset += 28;
                                    pageRowCount = 0;
                                    // The participant list restarts on the new page, again in its
                                    // column 1 cell.
                                    checkAfMoedeDeltagerList = false;
                                    afMoedeDeltagereCount = 0;
                                }
                                // The header cells in rows 1 to 4 are rewritten for every line, so
                                // a page opened by overflow also carries the report's header. Each
                                // cell gets text format "@" before its value, so Excel keeps the
                                // value as text instead of converting it to a number or date.
                                excelWorkSheet.Cells[2 + pageOffset, 3].NumberFormat = "@";
                                excelWorkSheet.Cells[2 + pageOffset, 3] = dt.Rows[i][1];
                                excelWorkSheet.Cells[2 + pageOffset, 6].NumberFormat = "@";
                                excelWorkSheet.Cells[2 + pageOffset, 6] = dt.Rows[i][2];
                                excelWorkSheet.Cells[1 + pageOffset, 3].NumberFormat = "@";
                                excelWorkSheet.Cells[1 + pageOffset, 3] = dt.Rows[i][3];
                                // Every page after the first gets a manual page break at its top
                                // row; the first page starts at row 1 and gets none.
                                int headerRow = 1 + pageOffset;
                                if (headerRow > 1)
                                {
                                    Excel.Range pageBreakRange = excelWorkSheet.Range["A" + headerRow.ToString()];
                                    excelWorkSheet.HPageBreaks.Add(pageBreakRange);
                                }
                                excelWorkSheet.Cells[3 + pageOffset, 3].NumberFormat = "@";
                                excelWorkSheet.Cells[3 + pageOffset, 3] = dt.Rows[i][4];
                                excelWorkSheet.Cells[3 + pageOffset, 6].NumberFormat = "@";
                                excelWorkSheet.Cells[3 + pageOffset, 6] = dt.Rows[i][5];
                                excelWorkSheet.Cells[4 + pageOffset, 3].NumberFormat = "@";
                                excelWorkSheet.Cells[4 + pageOffset, 3] = dt.Rows[i][6];
                                excelWorkSheet.Cells[4 + pageOffset, 6].NumberFormat = "@";
                                excelWorkSheet.Cells[4 + pageOffset, 6] = dt.Rows[i][7];
                                excelWorkSheet.Cells[3 + pageOffset, 13].NumberFormat = "@";
                                excelWorkSheet.Cells[3 + pageOffset, 13] = dt.Rows[i][8];
                                excelWorkSheet.Cells[3 + pageOffset, 19].NumberFormat = "@";
                                excelWorkSheet.Cells[3 + pageOffset, 19] = dt.Rows[i][9];
                                excelWorkSheet.Cells[1 + pageOffset, 9].NumberFormat = "@";
                                excelWorkSheet.Cells[1 + pageOffset, 9] = dt.Rows[i][10];
                                excelWorkSheet.Cells[1 + pageOffset, 14].NumberFormat = "@";
                                excelWorkSheet.Cells[1 + pageOffset, 14] = dt.Rows[i][11];
                                excelWorkSheet.Cells[4 + pageOffset, 12].NumberFormat = "@";
                                excelWorkSheet.Cells[4 + pageOffset, 12] = dt.Rows[i][12];
                                // Data lines start at row 23 of each page; lineOffset already
                                // includes the page's offset and the lines written on it.
                                excelWorkSheet.Cells[23 + lineOffset, 1].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 1] = ev[0];
                                // A time whose text is exactly 00:00:00 leaves column 2 empty.
                                if (ev[1].ToString() != "00:00:00")
                                {
                                    excelWorkSheet.Cells[23 + lineOffset, 2].NumberFormat = "@";
                                    excelWorkSheet.Cells[23 + lineOffset, 2] = ev[1];
                                }
                                excelWorkSheet.Cells[23 + lineOffset, 3].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 3] = ev[2];
                                excelWorkSheet.Cells[23 + lineOffset, 4].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 4] = ev[3];
                                excelWorkSheet.Cells[23 + lineOffset, 5].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 5] = ev[4];
                                excelWorkSheet.Cells[23 + lineOffset, 6].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 6] = ev[5];
                                excelWorkSheet.Cells[23 + lineOffset, 7].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 7] = ev[6];
                                excelWorkSheet.Cells[23 + lineOffset, 8].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 8] = ev[7];
                                excelWorkSheet.Cells[23 + lineOffset, 9].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 9] = ev[8];
                                // A yes/no field is shown as an x in one of two adjacent columns:
                                // false marks the left one (10), true marks the right one (11),
                                // and null marks neither. The later pairs follow the same pattern.
                                if (ev[9] != DBNull.Value)
                                {
                                    if (!Convert.ToBoolean(ev[9]))
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 10].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 10] = "x";
                                    }
                                    else
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 11].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 11] = "x";
                                    }

                                }
                                excelWorkSheet.Cells[23 + lineOffset, 12].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 12] = ev[10];
                                excelWorkSheet.Cells[23 + lineOffset, 13].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 13] = ev[11];
                                excelWorkSheet.Cells[23 + lineOffset, 14].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 14] = ev[12];
                                excelWorkSheet.Cells[23 + lineOffset, 15].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 15] = ev[13];
                                excelWorkSheet.Cells[23 + lineOffset, 16].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 16] = ev[14];
                                excelWorkSheet.Cells[23 + lineOffset, 17].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 17] = ev[15];
                                excelWorkSheet.Cells[23 + lineOffset, 18].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 18] = ev[16];
                                if (ev[17] != DBNull.Value)
                                {
                                    if (!Convert.ToBoolean(ev[17]))
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 19].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 19] = "x";
                                    }
                                    else
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 20].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 20] = "x";
                                    }

                                }
                                if (ev[18] != DBNull.Value)
                                {
                                    if (!Convert.ToBoolean(ev[18]))
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 21].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 21] = "x";
                                    }
                                    else
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 22].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 22] = "x";
                                    }

                                }
                                // Values 1, 2 and 3 mark columns 23, 24 and 25; null or any other
                                // value marks none of them.
                                if (ev[19] != DBNull.Value)
                                {
                                    if (Convert.ToInt32(ev[19]) == 1)
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 23].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 23] = "x";
                                    }
                                    else if (Convert.ToInt32(ev[19]) == 2)
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 24].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 24] = "x";
                                    }
                                    else if (Convert.ToInt32(ev[19]) == 3)
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 25].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 25] = "x";
                                    }
                                }
                                excelWorkSheet.Cells[23 + lineOffset, 26].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 26] = ev[20];
                                excelWorkSheet.Cells[23 + lineOffset, 27].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 27] = ev[21];
                                excelWorkSheet.Cells[23 + lineOffset, 28].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 28] = ev[22];
                                excelWorkSheet.Cells[23 + lineOffset, 29].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 29] = ev[23];
                                excelWorkSheet.Cells[23 + lineOffset, 30].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 30] = ev[24];
                                excelWorkSheet.Cells[23 + lineOffset, 31].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 31] = ev[25];
                                excelWorkSheet.Cells[23 + lineOffset, 32].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 32] = ev[26];
                                if (ev[27] != DBNull.Value)
                                {
                                    if (!Convert.ToBoolean(ev[27]))
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 33].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 33] = "x";
                                    }
                                    else
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 34].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 34] = "x";
                                    }
                                }
                                if (ev[28] != DBNull.Value)
                                {
                                    if (!Convert.ToBoolean(ev[28]))
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 35].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 35] = "x";
                                    }
                                    else
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 36].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 36] = "x";
                                    }
                                }
                                excelWorkSheet.Cells[23 + lineOffset, 37].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 37] = ev[29];
                                excelWorkSheet.Cells[23 + lineOffset, 38].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 38] = ev[30];
                                excelWorkSheet.Cells[23 + lineOffset, 39].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 39] = ev[31];
                                // Lines whose column 32 text is not empty are listed in row 6 of
                                // the current page, each as column 0, a colon and that text. The
                                // first 10 go to column 1, the next 10 to column 6, the next 10 to
                                // column 15, and every later one to column 25. For example, the
                                // 11th entry finds the count at 10 with the flag cleared, so it
                                // raises the count to 11 and starts column 6 afresh.
                                if (Convert.ToString(ev[32]) != "")
                                {
                                    if (afMoedeDeltagereCount < 10)
                                    {
                                        afMoedeDeltagereCount++;
                                        if (checkAfMoedeDeltagerList == false)
                                        {
                                            // Plain assignment replaces whatever the cell held, so
                                            // each column's list starts with only this entry.
                                            excelWorkSheet.Cells[6 + pageOffset, 1] = ev[0].ToString() + ": " + Convert.ToString(ev[32]);
                                            checkAfMoedeDeltagerList = true;
                                        }
                                        else
                                        {
                                            // Later entries are appended after a newline to the
                                            // value already in the cell.
                                            excelWorkSheet.Cells[6 + pageOffset, 1].Value = (excelWorkSheet.Cells[6 + pageOffset, 1]).Value + "\n" + ev[0].ToString() + ": " + Convert.ToString(ev[32]);
                                        }
                                        // Clearing the flag at counts 10, 20 and 30, when a column
                                        // is full, means the next column starts with its own first
                                        // entry rather than appending to it.
                                        if (afMoedeDeltagereCount == 10)
                                        {
                                            checkAfMoedeDeltagerList = false;
                                        }
                                    }
                                    else if (afMoedeDeltagereCount < 20)
                                    {
                                        afMoedeDeltagereCount++;
                                        if (checkAfMoedeDeltagerList == false)
                                        {
                                            excelWorkSheet.Cells[6 + pageOffset, 6] = ev[0].ToString() + ": " + Convert.ToString(ev[32]);
                                            checkAfMoedeDeltagerList = true;
                                        }
                                        else
                                        {
                                            excelWorkSheet.Cells[6 + pageOffset, 6].Value = (excelWorkSheet.Cells[6 + pageOffset, 6]).Value + "\n" + ev[0].ToString() + ": " + Convert.ToString(ev[32]);
                                        }
                                        if (afMoedeDeltagereCount == 20)
                                        {
                                            checkAfMoedeDeltagerList = false;
                                        }
                                    }
                                    else if (afMoedeDeltagereCount < 30)
                                    {
                                        afMoedeDeltagereCount++;
                                        if (checkAfMoedeDeltagerList == false)
                                        {
                                            excelWorkSheet.Cells[6 + pageOffset, 15] = ev[0].ToString() + ": " + Convert.ToString(ev[32]);
                                            checkAfMoedeDeltagerList = true;
                                        }
                                        else
                                        {
                                            excelWorkSheet.Cells[6 + pageOffset, 15].Value = (excelWorkSheet.Cells[6 + pageOffset, 15]).Value + "\n" + ev[0].ToString() + ": " + Convert.ToString(ev[32]);
                                        }
                                        if (afMoedeDeltagereCount == 30)
                                        {
                                            checkAfMoedeDeltagerList = false;
                                        }
                                    }
                                    else
                                    {
                                        // This last column has no limit, so every entry from the
                                        // 31st on is appended here.
                                        afMoedeDeltagereCount++;
                                        if (checkAfMoedeDeltagerList == false)
                                        {
                                            excelWorkSheet.Cells[6 + pageOffset, 25] = ev[0].ToString() + ": " + Convert.ToString(ev[32]);
                                            checkAfMoedeDeltagerList = true;
                                        }
                                        else
                                        {
                                            excelWorkSheet.Cells[6 + pageOffset, 25].Value = (excelWorkSheet.Cells[6 + pageOffset, 25]).Value + "\n" + ev[0].ToString() + ": " + Convert.ToString(ev[32]);
                                        }
                                    }
                                }





                                // This format is set after the text is written.
                                excelWorkSheet.Cells[6 + pageOffset, 1].NumberFormat = "@";
                                excelWorkSheet.Cells[6 + pageOffset, 6].NumberFormat = "@";
                                excelWorkSheet.Cells[6 + pageOffset, 15].NumberFormat = "@";
                                excelWorkSheet.Cells[6 + pageOffset, 25].NumberFormat = "@";
                                // Column 33 becomes the word Nej for false or Ja for true in
                                // column 40, and the cell stays empty for null.
                                if (ev[33] != DBNull.Value)
                                {
                                    if (!Convert.ToBoolean(ev[33]))
                                    {

                                        excelWorkSheet.Cells[23 + lineOffset, 40].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 40] = "Nej";
                                    }
                                    else
                                    {
                                        excelWorkSheet.Cells[23 + lineOffset, 40].NumberFormat = "@";
                                        excelWorkSheet.Cells[23 + lineOffset, 40] = "Ja";
                                    }

                                }
                                excelWorkSheet.Cells[23 + lineOffset, 41].NumberFormat = "@";
                                excelWorkSheet.Cells[23 + lineOffset, 41] = ev[34];
                                // Both counters move on after each line: lineOffset gives the next
                                // row, and pageRowCount triggers a new page at 40.
                                lineOffset += 1;
                                pageRowCount += 1;
                            }

                        }
                    }

                    // Writes "n af total" in row 4, column 22, of each page. nextPage - 1 is the
                    // page count because nextPage starts at 1.
                    for (int i = 0; i < nextPage - 1; i++)
                    {
                        // For three pages, rows 4, 72 and 140 receive 1 af 3, 2 af 3 and 3 af 3.
                        excelWorkSheet.Cells[4 + (i * 68), 22].NumberFormat = "@";
                        excelWorkSheet.Cells[4 + (i * 68), 22] = (i + 1).ToString() + " af " + (nextPage - 1).ToString();
                    }
                    // The loading form is closed once all lines are written, before cleanup and
                    // saving.
                    lf.Close();

                    //Dette delete alt efter  a4 siden
                    excelWorkSheet.Range["AP1:CD62"].Clear();
                    // Counts shapes visited, whether deleted or kept.
                    int shapeCount = 0;
                    // Keeps the first 12 shapes and deletes at most the next 12. The loop stops
                    // after the 24th shape is visited. The shapes are listed before any is
                    // deleted, so a deletion does not shift the ones still to be visited.
                    foreach (Excel.Shape shape in excelWorkSheet.Shapes.Cast<Excel.Shape>().ToList())
                    {
                        if (shapeCount > 11)
                        {
                            shape.Delete();
                        }
                        shapeCount++;
                        if (shapeCount == 24)
                        {
                            break;
                        }
                    }

                    // The file name is built from case rows fetched with the same case ids and
                    // dates.
                    string fileName = "";
                    DataTable dtCases = new DataTable();
                    for (int i = 0; i < caseId.Count; i++)
                    {
                        dtCases.Merge(bll.GetCaseWithDate(caseId[i], dateFrom, dateTo));
                    }

                    bool firstCase = true;
                    foreach (DataRow caseRow in dtCases.Rows)
                    {
                        // Length is checked before each append, so the last case added can take
                        // the name past 100; a 95-character name still gets one more entry. With
                        // no case rows the name stays empty and the file is just .xlsx.
                        if (fileName.Length >= 100)
                        {
                            break;
                        }
                        if (firstCase)
                        {
                            firstCase = false;
                        }
                        else
                        {
                            fileName += " + ";
                        }

                        // Each case adds column 0 followed by column 1 in parentheses, and cases
                        // are joined with plus signs.
                        fileName += Convert.ToString(caseRow[0]) + "(" + Convert.ToString(caseRow[1]) + ")";

                    }
                    // stemLength marks where the name ends before .xlsx, so each retry replaces
                    // the previous suffix instead of stacking them: A(x).xlsx becomes A(x)
                    // (1).xlsx, then A(x) (2).xlsx.
                    int stemLength = fileName.Length;
                    fileName += ".xlsx";
                    int countFile = 1;
                    //Checker om file exists, og giver den en nummerering i parenthese.
                    while (File.Exists(Properties.Settings.Default["reportPath"] + fileName))
                    {
                        fileName = fileName.Substring(0, stemLength) + " (" + countFile + ").xlsx";
                        countFile++;
                    }

                    // SaveAs writes the filled workbook under the free name found above.
                    book.SaveAs(Properties.Settings.Default["reportPath"] + fileName);

                    // Releases the worksheet and Workbooks collection before the workbook is
                    // closed and Excel quits.
                    Marshal.ReleaseComObject(excelWorkSheet);
                    Marshal.ReleaseComObject(books);

                    // Close(0) closes without saving again, since SaveAs has already written the
                    // file.
                    book.Close(0);
                    Marshal.ReleaseComObject(book);
                    // Nulling book and excel after release makes the catch skip Close and Quit on
                    // released objects, for example if Process.Start fails.
                    book = null;

                    excel.Quit();
                    Marshal.ReleaseComObject(excel);
                    excel = null;

                    // Opens the saved report with whatever program the system associates with
                    // .xlsx files.
                    System.Diagnostics.Process.Start(Properties.Settings.Default["reportPath"] + fileName);
                }
            }
            catch (Exception exc)
            {
                // Any failure, including Excel or database errors, is shown with its full
                // exception text, after the workbook and Excel still open are closed.
                book?.Close(0);
                excel?.Quit();
                MessageBox.Show(exc.ToString());
            }
        }
    }
}
