// Stands in for Microsoft Excel's interop types (Microsoft.Office.Interop.Excel). Excel can't be had
// here, so these classes hold only the members that the report builders call, and do their work on
// the .xlsx file through ClosedXML.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        /// <summary>
        /// Closes every workbook still open, without saving.
        /// </summary>
        public void Quit()
        {
            foreach (Workbook workbook in Workbooks.Opened.ToList())
                workbook.Close();
        }
    }

    public class Workbooks
    {
        internal readonly List<Workbook> Opened = new List<Workbook>();

        public Workbook Open(string path)
        {
            var workbook = new Workbook(this, new XLWorkbook(path));
            Opened.Add(workbook);
            return workbook;
        }
    }

    public class Workbook : System.IDisposable
    {
        readonly Workbooks workbooks;
        readonly XLWorkbook book;

        internal Workbook(Workbooks workbooks, XLWorkbook book)
        {
            this.workbooks = workbooks;
            this.book = book;
        }

        public Worksheet ActiveSheet
        {
            get { return new Worksheet(book.Worksheets.FirstOrDefault(sheet => sheet.TabActive) ?? book.Worksheet(1)); }
        }

        public void SaveAs(string path)
        {
            book.SaveAs(path);
        }

        /// <summary>
        /// Closes without saving, as the callers ask with SaveChanges 0.
        /// </summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            Dispose();
        }

        public void Dispose()
        {
            workbooks.Opened.Remove(this);
            book.Dispose();
        }
    }

    public class Worksheet
    {
        readonly IXLWorksheet sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public Range Cells
        {
            get { return new Range(sheet.Range(1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber)); }
        }

        /// <summary>
        /// The whole sheet, so that Range["A1"] and Range["A1:B2"] give those addresses.
        /// </summary>
        public Range Range
        {
            get { return Cells; }
        }

        public Range get_Range(object Cell1, object Cell2)
        {
            return new Range(sheet.Range(Cell1.ToString(), Cell2.ToString()));
        }

        public HPageBreaks HPageBreaks
        {
            get { return new HPageBreaks(sheet.PageSetup); }
        }

        public Shapes Shapes
        {
            get { return new Shapes(sheet); }
        }
    }

    public class Range
    {
        readonly IXLRange range;

        internal Range(IXLRange range)
        {
            this.range = range;
        }

        internal int Row
        {
            get { return range.RangeAddress.FirstAddress.RowNumber; }
        }

        /// <summary>
        /// The cell at row and column, counted from this range's first cell. Assigning to it sets the
        /// cell's value, as the default property of Excel's range does.
        /// </summary>
        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get { return new Range(range.Cell((int)RowIndex, (int)ColumnIndex).AsRange()); }
            set { this[RowIndex, ColumnIndex].Value = value; }
        }

        public Range this[string address]
        {
            get { return new Range(range.Range(address)); }
        }

        public object NumberFormat
        {
            set { range.Style.NumberFormat.Format = value.ToString(); }
        }

        /// <summary>
        /// The first cell's value: null when empty, else text, number, boolean or date.
        /// </summary>
        public object Value
        {
            get
            {
                XLCellValue value = range.FirstCell().Value;
                switch (value.Type)
                {
                    case XLDataType.Blank: return null;
                    case XLDataType.Text: return value.GetText();
                    case XLDataType.Boolean: return value.GetBoolean();
                    case XLDataType.DateTime: return value.GetDateTime();
                    default: return value.GetUnifiedNumber();
                }
            }
            set { range.FirstCell().Value = XLCellValue.FromObject(value, CultureInfo.CurrentCulture); }
        }

        public void Copy(Range Destination)
        {
            range.CopyTo(Destination.range);
        }

        public void Clear()
        {
            range.Clear();
        }
    }

    public class HPageBreaks
    {
        readonly IXLPageSetup pageSetup;

        internal HPageBreaks(IXLPageSetup pageSetup)
        {
            this.pageSetup = pageSetup;
        }

        /// <summary>
        /// Adds a break above the range's first row, once.
        /// </summary>
        public void Add(Range Before)
        {
            if (!pageSetup.RowBreaks.Contains(Before.Row - 1))
                pageSetup.AddHorizontalPageBreak(Before.Row - 1);
        }
    }

    public class Shapes : IEnumerable
    {
        readonly IXLWorksheet sheet;

        internal Shapes(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public IEnumerator GetEnumerator()
        {
            return sheet.Pictures.Select(picture => new Shape(picture)).ToList().GetEnumerator();
        }
    }

    public class Shape
    {
        readonly ClosedXML.Excel.Drawings.IXLPicture picture;

        internal Shape(ClosedXML.Excel.Drawings.IXLPicture picture)
        {
            this.picture = picture;
        }

        public void Delete()
        {
            picture.Delete();
        }
    }
}
