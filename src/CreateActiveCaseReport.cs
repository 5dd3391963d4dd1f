using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Ventilations_rapport
{
    class CreateActiveCaseReport
    {
        DAL dal = new DAL();

        public void CreateReport()
        {
            // Declared here, so the catch below can close what was opened before a failure.
            LoadingForm loadingBar = null;
            Microsoft.Office.Interop.Excel.Application excel = null;
            Microsoft.Office.Interop.Excel.Workbook workbook = null;
            try
            {
                //Set path to the report template
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Ventilation Rapport\\case-master.xlsx";

                //Check if report is found, and them make the report
                if (File.Exists(path))
                {
                    DataTable activeCases = dal.GetActiveCasesWithUser();

                    //Set loading bar
                    loadingBar = new LoadingForm();
                    loadingBar.Show();
                    // With no active cases Maximum is 0, the loop is skipped and an empty report
                    // is still saved and opened.
                    loadingBar.pb_Loading.Maximum = activeCases.Rows.Count;
                    loadingBar.pb_Loading.Step = 1;
                    loadingBar.pb_Loading.Value = 0;
                    loadingBar.pb_Loading.Show();
                    loadingBar.pb_Loading.Visible = true;

                    //Intilize the excel
                    excel = new Microsoft.Office.Interop.Excel.Application();
                    Microsoft.Office.Interop.Excel.Workbooks workbooks = excel.Workbooks;
                    workbook = workbooks.Open(path);
                    Microsoft.Office.Interop.Excel.Worksheet worksheet = workbook.ActiveSheet;

                    //Add all the active cases to the report
                    int x = 0;
                    // Row 1 of the template is left untouched; data starts at row 2, one row per
                    // case, using the first five columns of each result row.
                    foreach (DataRow dr in activeCases.Rows)
                    {
                        // Text format is set before the value is written, so the five columns keep
                        // leading zeros and are not turned into numbers or dates.
                        worksheet.Cells[2 + x, 1].NumberFormat = "@";
                        worksheet.Cells[2 + x, 1] = dr[0];
                        worksheet.Cells[2 + x, 2].NumberFormat = "@";
                        worksheet.Cells[2 + x, 2] = dr[1];
                        worksheet.Cells[2 + x, 3].NumberFormat = "@";
                        worksheet.Cells[2 + x, 3] = dr[2];
                        worksheet.Cells[2 + x, 4].NumberFormat = "@";
                        worksheet.Cells[2 + x, 4] = dr[3];
                        worksheet.Cells[2 + x, 5].NumberFormat = "@";
                        worksheet.Cells[2 + x, 5] = dr[4];

                        x++;
                        // Value is set to x, back to x - 1 and to x again, so the bar ends on the
                        // rows written; x never exceeds Maximum because Maximum is the row count.
                        loadingBar.pb_Loading.Value = x;

                        //Force value chage, to make transition shmoth
                        loadingBar.pb_Loading.Value = x - 1;
                        loadingBar.pb_Loading.Value = x;
                        // Percentage of rows written so far: with 4 rows the label shows 25, 50,
                        // 75 and 100%.
                        loadingBar.lbl_Loading.Text = Math.Round((Convert.ToDouble(loadingBar.pb_Loading.Value) / Convert.ToDouble(loadingBar.pb_Loading.Maximum)) * 100, 0).ToString() + "%";
                    }

                    //Save report as
                    string fileName = "Sag liste " + DateTime.Now.ToString().Replace("/", "-").Replace(":", ".") + ".xlsx";
                    // The folder setting is joined to the name as it stands, so it must end with a
                    // path separator.
                    workbook.SaveAs(Properties.Settings.Default["reportPath"] + fileName);

                    //Release excel sheets
                    Marshal.ReleaseComObject(worksheet);
                    Marshal.ReleaseComObject(workbooks);

                    //Close the file
                    workbook.Close(0, Type.Missing, Type.Missing);
                    Marshal.ReleaseComObject(workbook);
                    workbook = null;

                    //Close and release the excel
                    excel.Quit();
                    Marshal.ReleaseComObject(excel);
                    excel = null;

                    //Close loadingBar
                    loadingBar.Close();

                    //Open the excel, once compleat
                    Process.Start(Properties.Settings.Default["reportPath"] + fileName);
                }
                //File was not fount show error message
                else
                {
                    MessageBox.Show("excel documented der bruges til at lave rapporten kunne ikke finds, kontakt adimistratoren");
                }
            }
            catch
            {
                // Any failure lands here; the workbook, Excel and the loading window still open
                // are closed.
                workbook?.Close(0, Type.Missing, Type.Missing);
                excel?.Quit();
                loadingBar?.Close();
                MessageBox.Show("Noget gik galt under forsøget på at generere en liste af aktive sager, prøve igen og kontakt adimistratoren hvis det igen ikke virker.");
            }
        }
    }
}
