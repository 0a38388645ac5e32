using System;
using System.Collections.Generic;

namespace TorteBex.ReportConverter
{
    public static class Converter
    {
        public static Report ConvertFromExcel(ClosedXML pExcelView, string pName, List<string> pDescription, DateTime pStartDate, DateTime pEndDate)
        {
            return ConvertFromExcel(pExcelView, pName, new List<string>(), pDescription, pStartDate, pEndDate);
        }

        /// <summary>
        /// Reads the sheet from row 1 to its last used row and from column 1 to its last used
        /// column, each cell as the text it displays. A null or blank sheet gives no rows.
        /// </summary>
        public static Report ConvertFromExcel(ClosedXML pExcelView, string pName, List<string> pSubHeadings, List<string> pDescription, DateTime pStartDate, DateTime pEndDate)
        {
            var report = new Report
            {
                Name = pName,
                SubHeadings = pSubHeadings,
                Description = pDescription,
                StartDate = pStartDate,
                EndDate = pEndDate,
                Rows = new List<string[]>()
            };

            var worksheet = pExcelView?.getWorksheet();
            var lastRow = worksheet?.LastRowUsed();
            var lastCol = worksheet?.LastColumnUsed();

            if (lastRow == null || lastCol == null)
            {
                return report;
            }

            for (var row = 1; row <= lastRow.RowNumber(); row++)
            {
                var cells = new string[lastCol.ColumnNumber()];

                for (var col = 1; col <= cells.Length; col++)
                {
                    cells[col - 1] = worksheet.Cell(row, col).GetFormattedString();
                }

                report.Rows.Add(cells);
            }

            return report;
        }
    }
}
