/*
 * Wraps a ClosedXML workbook that holds a single worksheet, so report builders can write values,
 * styles, formulas and row groups by 1-based row and column numbers and then save the result as an
 * .xlsx file. The worksheet is created in the constructor, and getWorksheet hands out that same
 * instance, so a reader sees everything written so far. The style setters act on whole rows or
 * columns, while the range and cell setters act on single cells.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ClosedXML.Excel;

namespace TorteBex
{
    /// <summary>
    /// The reports' spreadsheet: one workbook holding one worksheet named after the report.
    /// Rows and columns are numbered from 1.
    /// </summary>
    public class ClosedXML
    {
        private readonly string mSheetName;
        private readonly XLWorkbook mWorkbook;
        private readonly IXLWorksheet mWorksheet;

        public ClosedXML(string pSheetName)
        {
            // The sheet name is kept because SaveExcel also uses it as the file name.
            mSheetName = pSheetName;
            mWorkbook = new XLWorkbook();
            mWorksheet = mWorkbook.Worksheets.Add(pSheetName);
        }

        public IXLWorksheet getWorksheet()
        {
            return mWorksheet;
        }

        public void setRowFontBold(int pRow)
        {
            mWorksheet.Row(pRow).Style.Font.Bold = true;
        }

        public void setRowFontSize(int pRow, double pSize)
        {
            mWorksheet.Row(pRow).Style.Font.FontSize = pSize;
        }

        public void setRowFontColor(int pRow, Color pColor)
        {
            mWorksheet.Row(pRow).Style.Font.FontColor = XLColor.FromColor(pColor);
        }

        public void setColWidth(int pCol, double pWidth)
        {
            mWorksheet.Column(pCol).Width = pWidth;
        }

        public void setColFontBold(int pCol)
        {
            mWorksheet.Column(pCol).Style.Font.Bold = true;
        }

        public void setColFontSize(int pCol, double pSize)
        {
            mWorksheet.Column(pCol).Style.Font.FontSize = pSize;
        }

        public void setColAlignment(int pCol, HorizontalAlignment pAlignment)
        {
            // Every alignment other than Center or Right, Left included, ends up as left
            // alignment.
            var alignment = XLAlignmentHorizontalValues.Left;

            if (pAlignment == HorizontalAlignment.Center)
            {
                alignment = XLAlignmentHorizontalValues.Center;
            }
            else if (pAlignment == HorizontalAlignment.Right)
            {
                alignment = XLAlignmentHorizontalValues.Right;
            }

            mWorksheet.Column(pCol).Style.Alignment.Horizontal = alignment;
        }

        public void setColFormat(int pCol, string pFormat)
        {
            mWorksheet.Column(pCol).Style.NumberFormat.Format = pFormat;
        }

        public string getCurrencyFormat()
        {
            // Uses a thousands separator and two decimals, so 1000 shows as "1,000.00".
            return "#,##0.00";
        }

        /// <summary>
        /// Null leaves the cell blank. Strings stay text; numbers and dates keep their type.
        /// </summary>
        public void setCellValue(int pRow, int pCol, object pValue)
        {
            mWorksheet.Cell(pRow, pCol).Value = pValue == null ? Blank.Value : XLCellValue.FromObject(pValue);
        }

        public void setCellWrapText(int pRow, int pCol)
        {
            mWorksheet.Cell(pRow, pCol).Style.Alignment.WrapText = true;
        }

        public void setRangeRowColor(int pRow, int pFromCol, int pToCol, Color pColor)
        {
            mWorksheet.Range(pRow, pFromCol, pRow, pToCol).Style.Fill.BackgroundColor = XLColor.FromColor(pColor);
        }

        public void group(int pFromRow, int pToRow)
        {
            // Groups the inclusive span of rows into one outline level, so they collapse together
            // in Excel.
            mWorksheet.Rows(pFromRow, pToRow).Group();
        }

        public void setCellSumFormula1(int pRow, int pCol, string pFormula)
        {
            // The text is set as an A1-style formula, so cell names from getCellName can be
            // spliced into it, as in "SUM(C2:C5)".
            mWorksheet.Cell(pRow, pCol).FormulaA1 = pFormula;
        }

        public string getCellName(int pRow, int pCol)
        {
            // Returns the A1 address, so row 2, column 3 gives "C2".
            return mWorksheet.Cell(pRow, pCol).Address.ToString();
        }

        /// <summary>
        /// Saves the workbook as "sheet name.xlsx" in the current directory.
        /// </summary>
        public void SaveExcel()
        {
            // A sheet named "Manage by Department" is written to "Manage by Department.xlsx".
            mWorkbook.SaveAs(Path.Combine(Environment.CurrentDirectory, mSheetName + ".xlsx"));
        }
    }
}
