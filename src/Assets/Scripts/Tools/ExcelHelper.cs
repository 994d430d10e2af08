using SmartXLS;

public static class ExcelHelper
{
    // one row a text: its key, what it is, its text in the current language
    public static void AddRow(WorkBook sheet, string[] values)
    {
        int row = sheet.getLastRow() + 1;
        for (int col = 0; col < values.Length; col++)
        {
            sheet.setText(row, col, values[col]);
        }
    }
}
