/*
 * Builds a spreadsheet log of user activity records grouped under category headings and returns it
 * as a Report. EmployeeActivityLogReport creates a fresh sheet, stores the category filter, parses
 * the optional reservation id and fetches activities for the date range through
 * GarletorActivityLog.GetActivities. It hands them to GenerateReport and then converts the filled
 * sheet. GenerateReport writes the header row through generateHeader, then walks a fixed category
 * list, writing a heading and one five-column row per matching activity. The methods share
 * mExcelView, mRow and mCol, so GenerateReport needs mExcelView and mSelectedCategory set
 * beforehand.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using GarletorUtils.Structs;
using GarletorUtils;
using TorteBex.ReportConverter;

namespace TorteBex.SystemReports
{
    public class EmployeeActivityLog
    {
        /// <summary>
        /// Sheet being filled; EmployeeActivityLogReport replaces it on each call, so rows from an
        /// earlier report never carry over.
        /// </summary>
        private ClosedXML mExcelView;
        /// <summary>
        /// Write cursor for the column; each data row resets it to 1 and advances it once per cell.
        /// </summary>
        private int mCol;
        /// <summary>
        /// Write cursor for the row; after the header it only grows, so later rows never overwrite
        /// earlier ones.
        /// </summary>
        private int mRow;
        /// <summary>
        /// Category filter copied from the caller and read by GenerateReport.
        /// </summary>
        private int mSelectedCategory;

        public Report EmployeeActivityLogReport(DateTime pStartDate, DateTime pEndDate, string pResID, bool pIncludeDates, int pSelectedCategory)
        {
            string reportname = "Employee Activity Log";

            List<string> info = new List<string>();
            info.Add("Generates a log of all active employee(s) activities for user specified dates.");
            info.Add("Log is divided into the categories: Reservation, System, Transaction, Conference & Stock.");

            mExcelView = new ClosedXML("Employee Activity Log");
            mCol = 1; mRow = 1;
            mSelectedCategory = pSelectedCategory;

            // Stays -1 when pResID is null, empty or not a valid Int32: "42" gives 42, while "abc"
            // or "99999999999" throws inside Convert.ToInt32 and the catch keeps -1.
            int iresId = -1;
            try
            {
                if (!string.IsNullOrEmpty(pResID))
                {
                    iresId = Convert.ToInt32(pResID);
                }
            }
            catch { iresId = -1; }

            // The sheet has to be filled before the conversion below, which reads mExcelView as it
            // stands.
            GenerateReport(GarletorActivityLog.GetActivities(pStartDate, pEndDate, iresId, "", pIncludeDates));

            return ReportConverter.Converter.ConvertFromExcel(mExcelView, reportname, info, pStartDate, pEndDate);
        }

        /// <summary>
        /// A null list returns before the header is written, which leaves the sheet blank.
        /// </summary>
        public void GenerateReport(List<ActivityDetails> pActivities)
        {
            if (pActivities == null)
            {
                return;
            }

            // Resets mRow to 1, so the first category heading lands on row 3.
            generateHeader();

            // List order, not ID order, sets the order of sections in the sheet: Contact (ID 4)
            // comes first and Invoice (ID 5) eighth. An activity whose Category matches none of
            // these IDs is never written.
            List<Category> categories = new List<Category> {
                    new Category   {ID = 4,Name = "Contact",},
                    new Category{ID = 6,Name = "POS",},
                    new Category{ID = 1,Name = "Reservation",},
                    new Category{ID = 2,Name = "System",},
                    new Category{ID = 3,Name = "Transaction",},
                    new Category{ID = 7,Name = "Conference",},
                    new Category{ID = 8,Name = "Stock",},
                    new Category{ID = 5,Name = "Invoice",},
                    new Category{ID=9,Name="Rates"},
                    new Category{ID = 10,Name="Account"},
                    new Category{ID = 11,Name = "Reviews"},
                    };

            foreach (var category in categories)
            {
                // A selected category above zero lists that category alone; zero or less lists
                // them all.
                if (mSelectedCategory > 0 && category.ID != mSelectedCategory)
                {
                    continue;
                }

                // Two increments leave one blank row before each category heading; because
                // headings are written even when no activity matches, an empty range still yields
                // eleven headings (or the selected one) under the header row.
                mRow++;
                mRow++;
                // Only the heading row is bold; the activity rows under it keep the default
                // weight.
                mExcelView.setRowFontBold(mRow);

                // Column 1 formatting is applied again for each heading so the category name shows
                // in the same small left-aligned text style as the usernames below it.
                mExcelView.setColFormat(1, "@");
                mExcelView.setColFontSize(1, 8);
                mExcelView.setColAlignment(1, HorizontalAlignment.Left);
                mExcelView.setCellValue(mRow, 1, category.Name);

                // The full activity list is scanned once per category, so work grows as categories
                // times activities; within a section, rows keep the order of pActivities.
                foreach (var activity in pActivities)
                {
                    if ((category.ID >= 0) || (activity.Category <= 0))
                    {
                        if (activity.Category == category.ID)
                        {
                            // Each match starts a new row and sends the column cursor back to 1,
                            // filling columns 1 to 5 in the header's order.
                            mRow++; mCol = 1;

                            mExcelView.setColFormat(mCol, "@");
                            mExcelView.setColFontSize(mCol, 8);
                            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(mRow, mCol++, activity.UserName);

                            // The cell receives text, not a date value; HH gives a 24-hour clock,
                            // so 2:07:09 PM is written as 14:07:09.
                            mExcelView.setColFormat(mCol, "dd/MM/yyyy HH:mm:ss AM/PM");
                            mExcelView.setColFontSize(mCol, 8);
                            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                            mExcelView.setCellValue(mRow, mCol++, activity.ActionDate.ToString("dd/MM/yyyy HH:mm:ss"));

                            mExcelView.setColFormat(mCol, "@");
                            mExcelView.setColFontSize(mCol, 8);
                            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                            // Reference shows the Tag only when positive: a Tag of 1234 writes
                            // "1234", while 0 or a negative Tag leaves the cell empty.
                            mExcelView.setCellValue(mRow, mCol++,
                                (activity.Tag > 0) ? activity.Tag.ToString() : "");

                            mExcelView.setColFormat(mCol, "@");
                            mExcelView.setColFontSize(mCol, 8);
                            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                            // Turns the numeric category into the same label used for the section
                            // headings in the list above.
                            if (activity.Category == 6)
                            {
                                mExcelView.setCellValue(mRow, mCol++, "POS");
                            }
                            else if (activity.Category == 1)
                            {
                                mExcelView.setCellValue(mRow, mCol++, "Reservation");
                            }
                            else if (activity.Category == 2)
                            {
                                mExcelView.setCellValue(mRow, mCol++, "System");
                            }
                            else if (activity.Category == 3)
                            {
                                mExcelView.setCellValue(mRow, mCol++, "Transaction");
                            }
                            else if (activity.Category == 4)
                            {
                                mExcelView.setCellValue(mRow, mCol++, "Contact");
                            }
                            else if (activity.Category == 7)
                            {
                                mExcelView.setCellValue(mRow, mCol++, "Conference");
                            }
                            else if (activity.Category == 8)
                            {
                                mExcelView.setCellValue(mRow, mCol++, "Stock");
                            }
                            else if (activity.Category == 5)
                            {
                                mExcelView.setCellValue(mRow, mCol++, "Invoice");
                            }
                            else if (activity.Category == 9)
                            {
                                mExcelView.setCellValue(mRow, mCol++, "Rates");
                            }
                            else if (activity.Category == 10)
                            {
                                mExcelView.setCellValue(mRow, mCol++, "Account");
                            }
                            else if (activity.Category == 11)
                            {
                                mExcelView.setCellValue(mRow, mCol++, "Reviews");
                            }
                            else
                            {
                                mExcelView.setCellValue(mRow, mCol++, "Unknown");
                            }

                            mExcelView.setColFormat(mCol, "@");
                            mExcelView.setColFontSize(mCol, 8);
                            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                            // Description goes last, into the 60-wide column set by
                            // generateHeader.
                            mExcelView.setCellValue(mRow, mCol++, activity.Description);
                        }//if (activity.Category == category.ID)
                    }
                }//foreach (var activity in pActivities)
            }//foreach (var category in categories)
        }

        /// <summary>
        /// Writes the bold header in row 1 and sets the widths of columns 1 to 5 to 15, 25, 10, 10
        /// and 60; it also resets both cursors, which GenerateReport relies on.
        /// </summary>
        private void generateHeader()
        {
            mCol = 1; mRow = 1;
            mExcelView.setRowFontBold(mRow);

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 15);
            mExcelView.setCellValue(mRow, mCol++, "Username");

            // The Activity Date column gets no text format here; GenerateReport gives it its date
            // pattern on each data row.
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 25);
            mExcelView.setCellValue(mRow, mCol++, "Activity Date");

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 10);
            mExcelView.setCellValue(mRow, mCol++, "Reference");

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 10);
            mExcelView.setCellValue(mRow, mCol++, "Category");

            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
            mExcelView.setColWidth(mCol, 60);
            mExcelView.setCellValue(mRow, mCol++, "Description");
        }

        /// <summary>
        /// Pairs the ID compared with ActivityDetails.Category against the label written as that
        /// section's heading.
        /// </summary>
        struct Category
        {
            public int ID;
            public string Name;
        }
        
    }
}
