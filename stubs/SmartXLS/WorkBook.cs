// Stand-in for SmartXLS (a spreadsheet library), written for this project: the WorkBook calls that ExcelHelper makes, handed on to ClosedXML.
using ClosedXML.Excel;

namespace SmartXLS
{
	public class WorkBook
	{
		readonly XLWorkbook m_Book = new XLWorkbook();
		readonly IXLWorksheet m_Sheet;

		public WorkBook() { m_Sheet = m_Book.AddWorksheet("Sheet1"); }

		// Rows and columns count from 0; -1 when the sheet is empty.
		public int getLastRow() { IXLRow last = m_Sheet.LastRowUsed(); return last == null ? -1 : last.RowNumber() - 1; }
		public void setText(int row, int col, string text) { m_Sheet.Cell(row + 1, col + 1).Value = text; }
		public void writeXLSX(string fileName) { m_Book.SaveAs(fileName); }
	}
}
