namespace ExcelClient
{
    partial class ExcelClient
    {
        /// <summary>
        /// Reads a cell of the sheet that SendMessages opened, by its address such as "E12".
        /// Returns "" for an empty cell.
        /// </summary>
        private string GetCellValue(string cellName)
        {
            object value = excelWorksheet.get_Range(cellName, oMissing).Value2;
            return value == null ? "" : value.ToString();
        }
    }
}
