/*
 * Builds a spreadsheet of transactions for one day-end recon number or for a date range. The
 * output is split into Accommodation, Conference and Debtors sections, followed by one block per
 * POS terminal. The constructor does all the work: it writes the column headings, the opening
 * balance and each section, then saves the workbook, and GetViewer later converts that workbook
 * for display. Each section method builds a SQL WHERE fragment per active product, levy, expense
 * or payment type and passes it to printTransactions. That method writes the rows, adds to the
 * shared mTotalDR and mTotalCR, and groups the rows under a summed sub-header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DatabaseHandlers.DatabaseInterface;
using GarletorUtils;
using GarletorUtils.Enums;
using GarletorUtils.Structs;
using SBase;
using System.Drawing;
using System.Data.Common;
using System.Data.SqlTypes;
using DatabaseHandlers;

namespace TorteBex.Day_End
{
    /// <summary>
    /// An instance is built once per report; GetViewer reads the workbook that the constructor
    /// filled and saved.
    /// </summary>
    public class ManagementByDepartmentNew
    {
        /// <summary>
        /// The print methods switch on this value to pick their SQL filter. A value a method has no
        /// case for leaves that method's query as it was before the switch.
        /// </summary>
        private enum DepartmentSection
        {
            Accommodation,
            Conference,
            Debtors,
            POS
        }

        #region Constructor, Class Members and related methods

        /// <summary>
        /// Used as the workbook title and passed to the converter in GetViewer.
        /// </summary>
        private readonly string mReportName;

        /// <summary>
        /// The workbook being built; it stays null if the constructor takes its early return.
        /// </summary>
        private ClosedXML mExcelView;

        /// <summary>
        /// A value above zero selects day-end mode in every query; otherwise date-range mode
        /// applies.
        /// </summary>
        private Int32 mReconID;
        private DateTime mStartDate;
        private DateTime mEndDate;
        /// <summary>
        /// Only read in date-range mode: true filters every row by DateEffective, false filters
        /// payment rows by BankDate instead.
        /// </summary>
        private Boolean mPayByEff;

        /// <summary>
        /// Shared write cursor. Every block method moves mRow and sets mCol back to 1 before
        /// returning, so the next method starts in column 1.
        /// </summary>
        private Int32 mRow;
        private Int32 mCol;

        /// <summary>
        /// DR and CR column numbers; the defaults 12 and 13 match the positions the heading code
        /// assigns. mLastCol bounds the coloured band of section rows.
        /// </summary>
        private int mDRCol;
        private int mCRCol;
        private int mLastCol;

        /// <summary>
        /// Running sums of negative (DR) and non-negative (CR) incl-tax amounts. printTransactions
        /// adds to them; printSection and printPosTerminal read and reset them at each subtotal.
        /// </summary>
        private decimal mTotalDR;
        private decimal mTotalCR;

        /// <summary>
        /// Produces the whole report. Day-end mode is used when pReconID is above zero; otherwise
        /// pStartDate and pEndDate bound the rows. The report ends with SaveExcel, so GetViewer
        /// relies on a constructor that ran to the end.
        /// </summary>
        public ManagementByDepartmentNew(Int32 pReconID, DateTime pStartDate, DateTime pEndDate, Boolean pPayByEff)
        {
            mReportName = "Manage by Department";
            // These defaults stay in force if the early return below is taken, so
            // getHeaderAndDescription then sees no recon number and minimum dates.
            mReconID = -1;
            mStartDate = SqlDateTime.MinValue.Value;

            mEndDate = SqlDateTime.MinValue.Value;
            mRow = 1;
            mCol = 1;

            mDRCol = 12;
            mCRCol = 13;
            mLastCol = 13;

            try
            {
                // With neither a recon number nor a start date there is nothing to select: no
                // workbook is created and nothing is saved.
                if (pReconID <= 0 && pStartDate == DateTime.MinValue)
                {
                    return;
                }

                mExcelView = new ClosedXML(mReportName);

                mReconID = pReconID;
                mStartDate = pStartDate;
                mEndDate = pEndDate;
                mPayByEff = pPayByEff;

                // Headings go on row 1. Each block sets the width, format and alignment of a whole
                // column, writes its heading and advances mCol. From the left: a blank label
                // column, Product, Product Description, Folio, three dates, three currency
                // amounts, Tax %, DR and CR.
                mCol = 1;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setRowFontSize(mRow, 10);

                mExcelView.setColWidth(mCol, 30);
                mExcelView.setColFontBold(mCol);
                // Column 1 has no heading; it carries the section, block and total labels that the
                // print methods write.
                mExcelView.setCellValue(mRow, mCol++, "");

                mExcelView.setColWidth(mCol, 20);
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                mExcelView.setCellValue(mRow, mCol++, "Product");

                mExcelView.setColWidth(mCol, 20);
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                mExcelView.setCellValue(mRow, mCol++, "Product Description");

                mExcelView.setColWidth(mCol, 10);
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Center);
                mExcelView.setCellValue(mRow, mCol++, "Folio");

                mExcelView.setColWidth(mCol, 15);
                // The three date columns share a day-first format that includes the time.
                mExcelView.setColFormat(mCol, "dd/MM/yyyy HH:mm:ss");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                mExcelView.setCellValue(mRow, mCol++, "Effective Date");

                mExcelView.setColWidth(mCol, 15);
                mExcelView.setColFormat(mCol, "dd/MM/yyyy HH:mm:ss");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                mExcelView.setCellValue(mRow, mCol++, "Bank Date");

                mExcelView.setColWidth(mCol, 15);
                mExcelView.setColFormat(mCol, "dd/MM/yyyy HH:mm:ss");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                mExcelView.setCellValue(mRow, mCol++, "Capture Date");

                mExcelView.setColWidth(mCol, 15);
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                // Excl, Tax and Incl land in columns 8, 9 and 10, which groupAndPrintHeader sums
                // by fixed number.
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mExcelView.setCellValue(mRow, mCol++, "Excl. Tax");

                mExcelView.setColWidth(mCol, 15);
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mExcelView.setCellValue(mRow, mCol++, "Tax");

                mExcelView.setColWidth(mCol, 15);
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mExcelView.setCellValue(mRow, mCol++, "Incl. Tax");

                // Tax % gets no number format because printTransactions writes it as text with a
                // trailing percent sign.
                mExcelView.setColWidth(mCol, 15);
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setCellValue(mRow, mCol++, "Tax %");

                mExcelView.setColWidth(mCol, 15);
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mExcelView.setCellValue(mRow, mCol, "DR");
                // DR and CR take their column numbers from the cursor, so they follow any added
                // column. The fixed columns 8, 9 and 10 in groupAndPrintHeader do not follow such
                // a change.
                mDRCol = mCol++;

                mExcelView.setColWidth(mCol, 15);
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mExcelView.setCellValue(mRow, mCol, "CR");
                mCRCol = mCol++;

                mLastCol = mCRCol;

                // Leaves row 2 blank, so the first content starts on row 3.
                mRow++;
                mRow++;

                mCol = 1;

                // This order fixes the layout: the opening balance (day-end mode only), the three
                // department sections, then the POS terminals, each writing from the current mRow.
                printOpeningBalance();

                printSection(DepartmentSection.Accommodation);
                printSection(DepartmentSection.Conference);
                printSection(DepartmentSection.Debtors);
                printPosSection();

                // Saving comes after every section is written; an exception before this point
                // leaves nothing saved.
                mExcelView.SaveExcel();
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a plain Exception that keeps the message and holds
                // the original as its inner exception.
                throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// Builds the title lines for the converter. There is one sub-heading naming the day-end
        /// number, or the start and end dates in date-range mode, plus two fixed description lines.
        /// </summary>
        private void getHeaderAndDescription(out List<string> subHeadings, out List<string> description)
        {
            subHeadings = new List<string>();
            description = new List<string>();

            if (mReconID > 0)
            {
                subHeadings.Add($"Manage by Department Report for Day End no: {mReconID}");
            }
            else
            {
                subHeadings.Add($"Manage by Department Report for {mStartDate:dd/MM/yyyy} to {mEndDate:dd/MM/yyyy}");
            }

            description.Add("This report displays all transactions on the selected day - end and spits it into Accommodation, Conference and POS sections.");
            description.Add("POS is listed by terminal enabling separation of different POS areas such as Bar and Restaurant.");
        }

        /// <summary>
        /// Writes the opening balance on its own bold row, only in day-end mode. Date-range mode
        /// writes nothing and leaves mRow unchanged.
        /// </summary>
        private void printOpeningBalance()
        {
            if (mReconID > 0)
            {
                mCol = 1;

                decimal openBal = 0;
                try
                {
                    // The recon id is an Int32 formatted into the SQL text.
                    String query = "SELECT OpeningBalance FROM SdSalesRecon WHERE SalesReconID = " + mReconID.ToString();

                    using (var db = DatabaseHandler.GetDatabaseHandler())
                    {
                        db.CreateCommand(query);
                        using (var reader = db.ExecuteReader())
                        {
                            // If several rows come back the last one wins; no row leaves the
                            // balance at zero.
                            while (reader.Read())
                            {
                                openBal = Utils.SQLObjectGetDecimal(reader[0]);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failed read is logged, not thrown, and the row still shows 0.00.
                    Utils.WriteLog(e);
                }

                mExcelView.setRowFontBold(mRow);
                mExcelView.setCellValue(mRow, mCol, $"Opening Balance: {openBal:0.00}");

                mRow++;
            }
        }

        #endregion

        #region Print report

        /// <summary>
        /// Writes one department section as three subtotalled stages and a balance. Stage one
        /// covers sales, extras, swopped-in POS, POS postings, levies and cancellation fees. Stage
        /// two adds gratuities and expenses, both direct and from POS tabs, to give revenue. Stage
        /// three covers payments, refunds and commissions. mTotalDR and mTotalCR are captured and
        /// zeroed after each stage, so each subtotal only counts the blocks printed since the last
        /// reset.
        /// </summary>
        private void printSection(DepartmentSection pSectionEnum)
        {
            // Reset so that totals left by an earlier section or terminal do not leak into this
            // one.
            mTotalDR = 0;
            mTotalCR = 0;

            mCol = 1;
            mExcelView.setCellValue(mRow, mCol, pSectionEnum.ToString());
            mExcelView.setRowFontColor(mRow, Color.White);
            mExcelView.setRowFontSize(mRow, 10);
            // The section name row gets a blue band with white text across columns 1 to mLastCol.
            mExcelView.setRangeRowColor(mRow, mCol, mLastCol, Color.FromArgb(68, 114, 196));
            mRow++;

            // printRoomSales has no Debtors filter, so the sales block is only requested for
            // Accommodation and Conference.
            if (pSectionEnum != DepartmentSection.Debtors)
            {
                printRoomSales(pSectionEnum);
            }
            printExtras(pSectionEnum);
            printSwoppedInPOS(pSectionEnum);
            printPosSalesPostedTo(pSectionEnum);
            printLevies(pSectionEnum);
            printCancellationFees(pSectionEnum);

            // Stage one subtotal. Copies are taken before zeroing because the revenue total below
            // adds stage two onto them.
            var totDebit = mTotalDR;
            var totCredit = mTotalCR;
            mTotalDR = 0;
            mTotalCR = 0;

            mRow++;
            mExcelView.setRowFontSize(mRow, 10);
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol, $"Total {pSectionEnum}");
            // The subtotal row holds the captured stage sums as numbers in the DR and CR columns.
            mExcelView.setCellValue(mRow, mDRCol, totDebit);
            mExcelView.setCellValue(mRow, mCRCol, totCredit);

            mRow++;
            mRow++;

            // Each label is printed twice: first for rows without a POS tab, then for rows with
            // one, labelled "Posted to". The values 26 and 6 are expense type ids matched
            // directly; -1 selects the fixed group of expense types in printExpenses.
            printExpenses(pSectionEnum, false, 26, "Gratuities");
            printExpenses(pSectionEnum, true, 26, "Gratuities");
            printExpenses(pSectionEnum, false, -1, "Expenses");
            printExpenses(pSectionEnum, true, -1, "Expenses");

            // Revenue is cumulative. For example, a sales stage of CR 1000 and DR -50 plus
            // gratuities of DR -20 gives revenue of DR -70 and CR 1000.
            var revDebit = totDebit + mTotalDR;
            var revCredit = totCredit + mTotalCR;
            mTotalDR = 0;
            mTotalCR = 0;

            mRow++;
            mExcelView.setRowFontSize(mRow, 10);
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol, $"Total {pSectionEnum} Revenue");
            mExcelView.setCellValue(mRow, mDRCol, revDebit);
            mExcelView.setCellValue(mRow, mCRCol, revCredit);

            mRow++;
            mRow++;

            // Payments use -1, so every active payment type is listed, direct rows first, then
            // rows from POS tabs.
            printPayments(pSectionEnum, false, -1, "Payments");
            printPayments(pSectionEnum, true, -1, "Payments");
            printRefunds(pSectionEnum);
            printExpenses(pSectionEnum, false, 6, "Commissions Paid");

            // Stage three is kept apart from revenue until the balance row below combines them.
            var payDebit = mTotalDR;
            var payCredit = mTotalCR;
            mTotalDR = 0;
            mTotalCR = 0;

            mRow++;
            mExcelView.setRowFontSize(mRow, 10);
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol, $"Total Payments, Refunds & Commissions Paid");
            mExcelView.setCellValue(mRow, mDRCol, payDebit);
            mExcelView.setCellValue(mRow, mCRCol, payCredit);

            mRow++;
            mRow++;

            mExcelView.setRowFontSize(mRow, 10);
            // A grey band marks the balance row.
            mExcelView.setRangeRowColor(mRow, mCol, mLastCol, Color.FromArgb(205, 205, 205));
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol, $"Balance {pSectionEnum}");
            // DR values are negative, so adding them nets the balance. With CR 1000 and DR -300
            // the balance is 700. A positive balance is shown under CR, and zero or negative
            // under DR.
            var balance = (revCredit + payCredit) + (revDebit + payDebit);
            // Only one of the DR and CR cells is filled on this row.
            mExcelView.setCellValue(mRow, balance > 0 ? mCRCol : mDRCol, balance);

            mRow++;
            mRow++;
        }

        /// <summary>
        /// Writes the POS heading and one block per remaining terminal. Inactive terminals are
        /// skipped, as are those named TERMINAL 1, TERMINAL 2 or POSADMIN in any letter case. When
        /// no terminal remains, nothing is written, not even the heading.
        /// </summary>
        private void printPosSection()
        {
            var posTerminalList = new List<SdhTerminal>();

            // Zeroed here as well; printPosTerminal resets the totals again for each terminal.
            mTotalDR = 0;
            mTotalCR = 0;

            mCol = 1;

            // Terminals are printed in the order GarletorCache.Terminals yields them.
            foreach (var pos in GarletorCache.Terminals)
            {
                if (pos.IsActive == false || pos.TermName.ToUpper() == "TERMINAL 1" || pos.TermName.ToUpper() == "TERMINAL 2" || pos.TermName.ToUpper() == "POSADMIN")
                {
                    continue;
                }
                
                posTerminalList.Add(pos);
            }

            if (posTerminalList == null || posTerminalList.Count <= 0)
            {
                return;
            }

            // The POS heading is written only once at least one terminal qualifies.
            mExcelView.setCellValue(mRow, mCol, DepartmentSection.POS.ToString());
            mExcelView.setRowFontColor(mRow, Color.White);
            mExcelView.setRowFontSize(mRow, 10);
            mExcelView.setRangeRowColor(mRow, mCol, mLastCol, Color.FromArgb(68, 114, 196));
            mRow++;

            foreach (var posTerminal in posTerminalList)
            {
                printPosTerminal(posTerminal);
            }

            // Two blank rows follow the last terminal.
            mRow++;
            mRow++;
        }

        /// <summary>
        /// Writes one terminal's block with the same staged subtotals as printSection, with every
        /// query limited to this terminal's TermNo. Sales count only POS-tab rows linked to a
        /// reservation or account. The last stage lists the rows that the department sections show
        /// as swopped-in or posted from POS, with their signs flipped.
        /// </summary>
        private void printPosTerminal(SdhTerminal pPosTerminal)
        {
            mTotalDR = 0;
            mTotalCR = 0;

            mCol = 1;

            mExcelView.setCellValue(mRow, mCol, pPosTerminal.TermName);
            mExcelView.setRowFontBold(mRow);
            mExcelView.setRowFontSize(mRow, 10);
            // A grey band marks the terminal name row; one blank row follows before the first
            // block.
            mExcelView.setRangeRowColor(mRow, mCol, mLastCol, Color.FromArgb(228, 228, 228));
            mRow++;
            mRow++;

            // Extras and levies form the sales stage. Both methods print nothing when given no
            // terminal number.
            printExtras(DepartmentSection.POS, pPosTerminal.TermNo);
            printLevies(DepartmentSection.POS, pPosTerminal.TermNo);

            var totDebit = mTotalDR;
            var totCredit = mTotalCR;
            mTotalDR = 0;
            mTotalCR = 0;

            mRow++;
            mExcelView.setRowFontSize(mRow, 10);
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol, $"Total Sales - {pPosTerminal.TermName}");
            mExcelView.setCellValue(mRow, mDRCol, totDebit);
            mExcelView.setCellValue(mRow, mCRCol, totCredit);

            mRow++;
            mRow++;

            // Only the posted-to variant is requested here: POS-tab rows linked to a reservation
            // or account. Tabs with neither link are not listed for a terminal.
            printExpenses(DepartmentSection.POS, true, 26, "Gratuities", pPosTerminal.TermNo);
            printExpenses(DepartmentSection.POS, true, -1, "Expenses", pPosTerminal.TermNo);

            var revDebit = totDebit + mTotalDR;
            var revCredit = totCredit + mTotalCR;
            mTotalDR = 0;
            mTotalCR = 0;

            mRow++;
            mExcelView.setRowFontSize(mRow, 10);
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol, $"Total POS Revenue - {pPosTerminal.TermName}");
            mExcelView.setCellValue(mRow, mDRCol, revDebit);
            mExcelView.setCellValue(mRow, mCRCol, revCredit);
            mRow++;
            mRow++;

            printPayments(DepartmentSection.POS, true, -1, "Payments", pPosTerminal.TermNo);

            var payDebit = mTotalDR;
            var payCredit = mTotalCR;
            mTotalDR = 0;
            mTotalCR = 0;

            mRow++;
            mExcelView.setRowFontSize(mRow, 10);
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol, $"Total Payments - {pPosTerminal.TermName}");
            mExcelView.setCellValue(mRow, mDRCol, payDebit);
            mExcelView.setCellValue(mRow, mCRCol, payCredit);
            mRow++;
            mRow++;

            // Passing the terminal number turns on pInvertAmounts in printTransactions. A 200
            // charge posted to a room shows as CR 200 in Accommodation and as DR -200 here.
            printSwoppedInPOS(DepartmentSection.Accommodation, "(Accommodation)", pPosTerminal.TermNo);
            printSwoppedInPOS(DepartmentSection.Conference, "(Conference)", pPosTerminal.TermNo);
            printPosSalesPostedTo(DepartmentSection.Accommodation, pPosTerminal.TermNo);
            printPosSalesPostedTo(DepartmentSection.Conference, pPosTerminal.TermNo);
            printPosSalesPostedTo(DepartmentSection.Debtors, pPosTerminal.TermNo);

            var posDebit = mTotalDR;
            var posCredit = mTotalCR;
            mTotalDR = 0;
            mTotalCR = 0;

            // Movement adds the revenue, payment and posting stages. Unlike printSection, both the
            // DR and CR totals are written instead of one netted balance.
            var movDebit = revDebit + payDebit + posDebit;
            var movCredit = revCredit + payCredit + posCredit;

            // Written on the current row, without a blank row before it.
            mExcelView.setRowFontSize(mRow, 10);
            mExcelView.setRangeRowColor(mRow, mCol, mLastCol, Color.FromArgb(205, 205, 205));
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol, $"Balance POS - {pPosTerminal.TermName}");
            mExcelView.setCellValue(mRow, mDRCol, movDebit);
            mExcelView.setCellValue(mRow, mCRCol, movCredit);

            mRow++;
            mRow++;
        }

        /// <summary>
        /// Lists room charges for Accommodation or Conference: one grouped block per active product
        /// type whose type is AccCharge or ConfCharge. The label row "Sales" is written only if at
        /// least one type produced rows; otherwise the cursor is wound back and the block leaves
        /// nothing behind.
        /// </summary>
        private void printRoomSales(DepartmentSection pSection)
        {
            var query = string.Empty;

            // Pattern shared by every block method: firstRow keeps the label row, and any output
            // pushes mRow past lastRow. Starting at 10 with one type of three rows: header on 11,
            // data on 12 to 14, blank on 15, mRow ends at 16, the label goes on 10, and mRow
            // becomes 17.
            var firstRow = mRow;
            var lastRow = mRow;
            mRow++;
            lastRow = mRow;

            // The second OrderBy re-sorts the whole list. Since OrderBy is stable, types come out
            // by Description, with Name only breaking ties.
            foreach (var productType in GarletorCache.ProductTypes.OrderBy(pt => pt.Name).OrderBy(pt => pt.Description).ToList())
            {
                if (productType.IsActive == false)
                {
                    continue;
                }

                switch (pSection)
                {
                    case DepartmentSection.Accommodation:
                        {
                            if (productType.ProductTypeType != ProductTypeTypes.AccCharge)
                            {
                                continue;
                            }

                            // A transaction's own CategoryID is used when present; the product's
                            // type is only used when CategoryID is null. Each transaction
                            // therefore matches at most one product type.
                            query = $" AND (((SdTransactions.CategoryID IS NULL) AND (GarletorProducts.ProductTypeID = {productType.ProductTypeID})) OR ((SdTransactions.CategoryID IS NOT NULL) AND (SdTransactions.CategoryID = {productType.ProductTypeID})))";

                            break;
                        }
                    case DepartmentSection.Conference:
                        {
                            if (productType.ProductTypeType != ProductTypeTypes.ConfCharge)
                            {
                                continue;
                            }

                            query = $" AND (((SdTransactions.CategoryID IS NULL) AND (GarletorProducts.ProductTypeID = {productType.ProductTypeID})) OR ((SdTransactions.CategoryID IS NOT NULL) AND (SdTransactions.CategoryID = {productType.ProductTypeID})))";

                            break;
                        }
                }

                // The query holds this type's filter only; printTransactions puts the recon or
                // date clause in front of it.
                printTransactions(mReconID, mPayByEff, mStartDate, mEndDate, query, productType.Name);
            }

            // No type produced rows, so step back onto the label row for the next block.
            if (mRow <= lastRow)
            {
                //remove empty row
                mRow--;
                mCol = 1;
                return;
            }

            mCol = 1;
            mExcelView.setRowFontSize(firstRow, 9);
            mExcelView.setRowFontBold(firstRow);
            mExcelView.setCellValue(firstRow, mCol, "Sales");
            mCol = 1;
            mRow++;
        }

        /// <summary>
        /// Lists charges of independent product types (IndepCharge), one block per active type.
        /// Accommodation and Conference take non-POS rows transferred from a matching reservation.
        /// Debtors take account rows with no reservation or POS tab. POS takes POS-tab rows linked
        /// to a reservation or account at the given terminal. Cancellation-fee rows are kept out in
        /// every case; printCancellationFees lists them.
        /// </summary>
        private void printExtras(DepartmentSection pSection, string pPosTerminalTermNo = null)
        {
            var query = string.Empty;

            var firstRow = mRow;
            var lastRow = mRow;
            mRow++;
            lastRow = mRow;

            // A POS call without a terminal number prints nothing; mRow has already moved one row
            // and is not wound back.
            if (pSection == DepartmentSection.POS && string.IsNullOrEmpty(pPosTerminalTermNo))
            {
                return;
            }

            foreach (var productType in GarletorCache.ProductTypes.OrderBy(pt => pt.Name).OrderBy(pt => pt.Description).ToList())
            {
                if (productType.IsActive == false)
                {
                    continue;
                }

                if (productType.ProductTypeType != ProductTypeTypes.IndepCharge)
                {
                    continue;
                }

                switch (pSection)
                {
                    case DepartmentSection.Accommodation:
                    case DepartmentSection.Conference:
                        {
                            var conference = pSection == DepartmentSection.Conference;

                            // Conference takes reservations where either IsConference or
                            // IsConfRoom is true; Accommodation takes those where both are false.
                            // No reservation is therefore counted in both sections.
                            query = " AND SdTransactions.TransferedFrom_ReservationID IN " + $"(SELECT R.ReservationID FROM SdReservations R WHERE (R.IsConference={DatabaseHandler.SQLBoolean(conference)} {(conference ? "OR" : "AND")} R.IsConfRoom={DatabaseHandler.SQLBoolean(conference)})) " +
                                    $" AND SdTransactions.ProductID<>{Dbkey.PROD_CNL_FEE}" + " AND SdTransactions.PosTabID IS NULL " +
                                    $" AND (((SdTransactions.CategoryID IS NULL) AND (GarletorProducts.ProductTypeID = {productType.ProductTypeID})) " +
                                    $" OR ((SdTransactions.CategoryID IS NOT NULL) AND (SdTransactions.CategoryID = {productType.ProductTypeID})))";

                            break;
                        }
                    case DepartmentSection.Debtors:
                        {
                            query = " AND SdTransactions.AccountID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.PosTabID IS NULL" +
                                    $" AND SdTransactions.ProductID<>{Dbkey.PROD_CNL_FEE}" +
                                    $" AND (((SdTransactions.CategoryID IS NULL) AND (GarletorProducts.ProductTypeID = {productType.ProductTypeID}))" +
                                    $" OR ((SdTransactions.CategoryID IS NOT NULL) AND (SdTransactions.CategoryID = {productType.ProductTypeID})))";
                            break;
                        }
                    case DepartmentSection.POS:
                        {
                            // The terminal number is passed through Utils.SQLString and compared
                            // with POSTerminalIDs.
                            query = " AND SdTransactions.PosTabID IS NOT NULL AND (SdTransactions.ReservationID IS NOT NULL OR SdTransactions.AccountID IS NOT NULL)" +
                                    $" AND SdTransactions.ProductID<>{Dbkey.PROD_CNL_FEE}" +
                                    $" AND (((SdTransactions.CategoryID IS NULL) AND (GarletorProducts.ProductTypeID ={productType.ProductTypeID})) " +
                                    $" OR ((SdTransactions.CategoryID IS NOT NULL) AND (SdTransactions.CategoryID ={productType.ProductTypeID})))" +
                                    " AND POSTerminalIDs=" + Utils.SQLString(pPosTerminalTermNo);
                            break;
                        }
                }

                // The sub-header of each block is the product type's Name.
                printTransactions(mReconID, mPayByEff, mStartDate, mEndDate, query, productType.Name);
            }

            if (mRow <= lastRow)
            {
                //remove empty row
                mRow--;
                mCol = 1;
                return;
            }

            mCol = 1;
            mExcelView.setRowFontSize(firstRow, 9);
            mExcelView.setRowFontBold(firstRow);
            mExcelView.setCellValue(firstRow, mCol, "Extras");
            mCol = 1;
            mRow++;
        }

        /// <summary>
        /// Lists consumed rows (ConsumedIndicator true) of independent product types. These are
        /// rows for reservations of the section's kind, or, for Debtors, POS-tab account rows
        /// without a reservation. With a terminal number the rows are limited to that terminal and
        /// printed with flipped signs, and pExtraText is appended to the label.
        /// </summary>
        private void printSwoppedInPOS(DepartmentSection pSection, string pExtraText = null, string pPosTerminalTermNo = null)
        {
            var query = string.Empty;

            var firstRow = mRow;
            var lastRow = mRow;

            // posColumn drives the terminal filter, the sign flip in printTransactions and the
            // label choice.
            var posColumn = !string.IsNullOrEmpty(pPosTerminalTermNo);

            mRow++;
            lastRow = mRow;

            foreach (var productType in GarletorCache.ProductTypes.OrderBy(pt => pt.Name).OrderBy(pt => pt.Description).ToList())
            {
                if (productType.IsActive == false)
                {
                    continue;
                }

                if (productType.ProductTypeType != ProductTypeTypes.IndepCharge)
                {
                    continue;
                }

                switch (pSection)
                {
                    case DepartmentSection.Accommodation:
                    case DepartmentSection.Conference:
                        {
                            var conference = pSection == DepartmentSection.Conference;

                            query = " AND SdTransactions.ReservationID IN " +
                                    $"(SELECT R.ReservationID FROM SdReservations R WHERE R.IsConference={DatabaseHandler.SQLBoolean(conference)}) " +
                                    $" AND SdTransactions.ConsumedIndicator={DatabaseHandler.SQLBoolean(true)} " +
                                    $" AND (((SdTransactions.CategoryID IS NULL) AND (GarletorProducts.ProductTypeID = {productType.ProductTypeID}))" +
                                    $" OR ((SdTransactions.CategoryID IS NOT NULL) AND (SdTransactions.CategoryID = {productType.ProductTypeID})))";
                            break;
                        }
                    case DepartmentSection.Debtors:
                        {
                            query = " AND SdTransactions.AccountID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.PosTabID IS NOT NULL" +
                                $" AND SdTransactions.ConsumedIndicator={DatabaseHandler.SQLBoolean(true)} "
                                    + $" AND (((SdTransactions.CategoryID IS NULL) AND (GarletorProducts.ProductTypeID = {productType.ProductTypeID}))" +
                                    $" OR ((SdTransactions.CategoryID IS NOT NULL) AND (SdTransactions.CategoryID = {productType.ProductTypeID})))";
                            break;
                        }
                }

                // The terminal filter is appended after the switch, so it applies to whichever
                // section filter was built.
                if (posColumn)
                {
                    query += " AND POSTerminalIDs=" + Utils.SQLString(pPosTerminalTermNo);
                }

                printTransactions(mReconID, mPayByEff, mStartDate, mEndDate, query, productType.Name, posColumn);
            }

            if (mRow <= lastRow)
            {
                //remove empty row
                mRow--;
                mCol = 1;
                return;
            }

            mCol = 1;
            mExcelView.setRowFontSize(firstRow, 9);
            mExcelView.setRowFontBold(firstRow);

            // The extra text only appears on terminal blocks, for example "Swopped In POS -
            // (Conference)".
            if (posColumn && !string.IsNullOrEmpty(pExtraText))
            {
                mExcelView.setCellValue(firstRow, mCol, $"Swopped In POS - {pExtraText}");
            }
            else
            {
                mExcelView.setCellValue(firstRow, mCol, "Swopped In POS");
            }

            mCol = 1;
            mRow++;
        }

        /// <summary>
        /// Lists POS-tab rows that are not consumed and are not cancellation fees. These are
        /// charged to a reservation of the section's kind, or, for Debtors, to an account without a
        /// reservation. A terminal number narrows and flips the rows as in printSwoppedInPOS.
        /// </summary>
        private void printPosSalesPostedTo(DepartmentSection pSection, string pPosTerminalTermNo = null)
        {
            var query = string.Empty;

            var firstRow = mRow;
            var lastRow = mRow;

            var posColumn = !string.IsNullOrEmpty(pPosTerminalTermNo);

            mRow++;
            lastRow = mRow;

            foreach (var productType in GarletorCache.ProductTypes.OrderBy(pt => pt.Name).OrderBy(pt => pt.Description).ToList())
            {
                if (productType.IsActive == false)
                {
                    continue;
                }

                if (productType.ProductTypeType != ProductTypeTypes.IndepCharge)
                {
                    continue;
                }

                switch (pSection)
                {
                    case DepartmentSection.Accommodation:
                    case DepartmentSection.Conference:
                        {
                            var conference = pSection == DepartmentSection.Conference;
                            // Consumed items are left out whichever way the type matches;
                            // printSwoppedInPOS lists them.
                            query = $" AND SdTransactions.ReservationID IN (SELECT R.ReservationID FROM SdReservations R WHERE R.IsConference={DatabaseHandler.SQLBoolean(conference)}) AND SdTransactions.ReservationID IS NOT NULL AND SdTransactions.PosTabID IS NOT NULL" +
                                        $" AND SdTransactions.ProductID<>{Dbkey.PROD_CNL_FEE}" +
                                        $" AND (((SdTransactions.CategoryID IS NULL) AND (GarletorProducts.ProductTypeID = {productType.ProductTypeID}))" +
                                        $" OR ((SdTransactions.CategoryID IS NOT NULL) AND (SdTransactions.CategoryID = {productType.ProductTypeID})))" +
                                        $" AND ConsumedIndicator = {DatabaseHandler.SQLBoolean(false)}";
                            break;
                        }
                    case DepartmentSection.Debtors:
                        {
                            query = $" AND SdTransactions.AccountID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.PosTabID IS NOT NULL" +
                                        $" AND SdTransactions.ProductID<>{Dbkey.PROD_CNL_FEE}" +
                                        $" AND (((SdTransactions.CategoryID IS NULL) AND (GarletorProducts.ProductTypeID = {productType.ProductTypeID}))" +
                                        $" OR ((SdTransactions.CategoryID IS NOT NULL) AND (SdTransactions.CategoryID = {productType.ProductTypeID})))" +
                                        $" AND ConsumedIndicator = {DatabaseHandler.SQLBoolean(false)}";
                            break;
                        }
                }

                if (posColumn)
                {
                    query += " AND POSTerminalIDs=" + Utils.SQLString(pPosTerminalTermNo);
                }

                printTransactions(mReconID, mPayByEff, mStartDate, mEndDate, query, productType.Name, posColumn);
            }

            if (mRow <= lastRow)
            {
                //remove empty row
                mRow--;
                mCol = 1;
                return;
            }

            mCol = 1;
            mExcelView.setRowFontSize(firstRow, 9);
            mExcelView.setRowFontBold(firstRow);

            // Terminal blocks read "POS Posting to"; department sections read "POS sales Posted
            // to".
            if (posColumn)
            {
                mExcelView.setCellValue(firstRow, mCol, $"POS Posting to {pSection}");
            }
            else
            {
                mExcelView.setCellValue(firstRow, mCol, $"POS sales Posted to {pSection}");
            }

            mCol = 1;
            mRow++;
        }

        /// <summary>
        /// Lists rows carrying a LevyID, one block per active levy in the cache. Department
        /// sections take non-POS rows of matching reservations, or, for Debtors, of accounts
        /// without a reservation. POS takes POS-tab rows linked to a reservation or account at the
        /// given terminal.
        /// </summary>
        private void printLevies(DepartmentSection pSection, string pPosTerminalTermNo = null)
        {
            var query = string.Empty;

            var firstRow = mRow;
            var lastRow = mRow;
            mRow++;
            lastRow = mRow;

            if (pSection == DepartmentSection.POS && string.IsNullOrEmpty(pPosTerminalTermNo))
            {
                return;
            }

            // Sorted the same way as the product lists: by mDescription, with ties broken by
            // mName.
            foreach (var levy in GarletorCache.Levies.OrderBy(pt => pt.mName).OrderBy(pt => pt.mDescription).ToList())
            {
                if (levy.mIsActive == false)
                {
                    continue;
                }

                switch (pSection)
                {
                    case DepartmentSection.Accommodation:
                    case DepartmentSection.Conference:
                        {
                            var conference = pSection == DepartmentSection.Conference;

                            query = " AND SdTransactions.PosTabID IS NULL AND SdTransactions.ReservationID IN " +
                                    $"(SELECT R.ReservationID FROM SdReservations R WHERE R.IsConference={DatabaseHandler.SQLBoolean(conference)}) " +
                                    " AND SdTransactions.LevyID IS NOT NULL" +
                                    $" AND SdTransactions.LevyID = {levy.mLevyID}";
                            break;
                        }
                    case DepartmentSection.Debtors:
                        {
                            query = " AND SdTransactions.AccountID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.PosTabID IS NULL AND SdTransactions.LevyID IS NOT NULL" +
                                    $" AND SdTransactions.LevyID = {levy.mLevyID}";
                            break;
                        }
                    case DepartmentSection.POS:
                        {
                            query = " AND SdTransactions.PosTabID IS NOT NULL AND (SdTransactions.ReservationID IS NOT NULL OR SdTransactions.AccountID IS NOT NULL) AND SdTransactions.LevyID IS NOT NULL" +
                                    $" AND SdTransactions.LevyID = {levy.mLevyID}" +
                                    " AND POSTerminalIDs=" + Utils.SQLString(pPosTerminalTermNo);
                            break;
                        }
                }

                // The sub-header of each block is the levy's mName.
                printTransactions(mReconID, mPayByEff, mStartDate, mEndDate, query, levy.mName);
            }

            if (mRow <= lastRow)
            {
                //remove empty row
                mRow--;
                mCol = 1;
                return;
            }

            mCol = 1;
            mExcelView.setRowFontSize(firstRow, 9);
            mExcelView.setRowFontBold(firstRow);
            mExcelView.setCellValue(firstRow, mCol, "Levies");
            mCol = 1;
            mRow++;
        }

        /// <summary>
        /// Prints a single block for the cancellation-fee product, Dbkey.PROD_CNL_FEE. It takes
        /// non-POS rows of matching reservations, or, for Debtors, of accounts without a
        /// reservation. POS has no case, so the query stays empty and printTransactions prints
        /// nothing.
        /// </summary>
        private void printCancellationFees(DepartmentSection pSection)
        {
            var query = string.Empty;

            var firstRow = mRow;
            var lastRow = mRow;
            mRow++;
            lastRow = mRow;

            switch (pSection)
            {
                case DepartmentSection.Accommodation:
                case DepartmentSection.Conference:
                    {
                        var conference = pSection == DepartmentSection.Conference;

                        query = " AND SdTransactions.PosTabID IS NULL AND SdTransactions.ReservationID IN " +
                                $"(SELECT R.ReservationID from SdReservations R WHERE R.IsConference={DatabaseHandler.SQLBoolean(conference)})" +
                                $" AND SdTransactions.ProductID={Dbkey.PROD_CNL_FEE}";
                        break;
                    }
                case DepartmentSection.Debtors:
                    {
                        query = " AND SdTransactions.AccountID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.PosTabID IS NULL" +
                                $" AND SdTransactions.ProductID={Dbkey.PROD_CNL_FEE}";
                        break;
                    }
            }

            // The product name, looked up once, becomes the block's sub-header.
            var productName = SdhProducts.GetProductName(Dbkey.PROD_CNL_FEE);
            printTransactions(mReconID, mPayByEff, mStartDate, mEndDate, query, productName);

            if (mRow <= lastRow)
            {
                //remove empty row
                mRow--;
                mCol = 1;
                return;
            }

            mCol = 1;
            mExcelView.setRowFontSize(firstRow, 9);
            mExcelView.setRowFontBold(firstRow);
            mExcelView.setCellValue(firstRow, mCol, "Cancellation Fee");
            mCol = 1;
            mRow++;
        }

        /// <summary>
        /// Lists expense rows for active expense types not flagged ShowAsRefund. pPostedTo selects
        /// rows with a POS tab over rows without one. For POS it selects tabs linked to a
        /// reservation or account over tabs with neither, and the terminal filter always applies.
        /// </summary>
        private void printExpenses(DepartmentSection pSection, Boolean pPostedTo, Int32 pExpenseTypeID, string pExpenseName, string pPosTerminalTermNo = null)
        {
            var query = string.Empty;

            var firstRow = mRow;
            var lastRow = mRow;
            mRow++;
            lastRow = mRow;

            if (pSection == DepartmentSection.POS && string.IsNullOrEmpty(pPosTerminalTermNo))
            {
                return;
            }

            foreach (var expenseType in GarletorCache.ExpenseTypes.OrderBy(pt => pt.Name).OrderBy(pt => pt.Description).ToList())
            {
                // Refund-flagged types are left to printRefunds, so each expense type appears in
                // only one of the two methods.
                if (expenseType.IsActive == false || expenseType.ShowAsRefund)
                {
                    continue;
                }

                // When a single type is requested only that type passes. The SQL filter is built
                // from the current expenseType, so the -1 group lists each of its types.
                if (pExpenseTypeID > 0)
                {
                    if (expenseType.ExpenseTypeID != pExpenseTypeID)
                    {
                        continue;
                    }
                }
                else
                {
                    // Without a specific id, only EXP_DIRECTCOST, EXP_FOOD, EXP_ADMIN and EXP_GS
                    // pass.
                    if (expenseType.ExpenseTypeID != Dbkey.EXP_DIRECTCOST &&
                        expenseType.ExpenseTypeID != Dbkey.EXP_FOOD &&
                        expenseType.ExpenseTypeID != Dbkey.EXP_ADMIN &&
                        expenseType.ExpenseTypeID != Dbkey.EXP_GS)
                    {
                        continue;
                    }
                }

                switch (pSection)
                {
                    case DepartmentSection.Accommodation:
                    case DepartmentSection.Conference:
                        {
                            var conference = pSection == DepartmentSection.Conference;

                            if (pPostedTo)
                            {
                                query = " AND SdTransactions.ReservationID IN " +
                                        $"(SELECT R.ReservationID FROM SdReservations R WHERE R.IsConference={DatabaseHandler.SQLBoolean(conference)}) " +
                                        " AND SdTransactions.PosTabID IS NOT NULL" +
                                        $" AND SdTransactions.ExpenseTypeID={expenseType.ExpenseTypeID}";
                            }
                            else
                            {
                                query = " AND SdTransactions.ReservationID IN " +
                                        $"(SELECT R.ReservationID FROM SdReservations R WHERE R.IsConference={DatabaseHandler.SQLBoolean(conference)}) " +
                                        " AND SdTransactions.PosTabID IS NULL" +
                                        $" AND SdTransactions.ExpenseTypeID={expenseType.ExpenseTypeID}";
                            }

                            break;
                        }
                    case DepartmentSection.Debtors:
                        {
                            if (pPostedTo)
                            {
                                query = " AND SdTransactions.AccountID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.PosTabID IS NOT NULL" +
                                        $" AND SdTransactions.ExpenseTypeID={expenseType.ExpenseTypeID}";
                            }
                            else
                            {
                                query = " AND SdTransactions.AccountID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.PosTabID IS NULL" +
                                        $" AND SdTransactions.ExpenseTypeID={expenseType.ExpenseTypeID}";
                            }
                            break;
                        }
                    case DepartmentSection.POS:
                        {
                            if (pPostedTo)
                            {
                                query = " AND SdTransactions.PosTabID IS NOT NULL AND (SdTransactions.ReservationID IS NOT NULL OR SdTransactions.AccountID IS NOT NULL)" +
                                        $" AND SdTransactions.ExpenseTypeID={expenseType.ExpenseTypeID}" +
                                        " AND POSTerminalIDs=" + Utils.SQLString(pPosTerminalTermNo);
                            }
                            else
                            {
                                query = " AND SdTransactions.PosTabID IS NOT NULL AND (SdTransactions.ReservationID IS NULL AND SdTransactions.AccountID IS NULL)" +
                                        $" AND SdTransactions.ExpenseTypeID={expenseType.ExpenseTypeID}" +
                                        " AND POSTerminalIDs=" + Utils.SQLString(pPosTerminalTermNo);
                            }

                            break;
                        }
                }

                printTransactions(mReconID, mPayByEff, mStartDate, mEndDate, query, expenseType.Name);
            }

            if (mRow <= lastRow)
            {
                //remove empty row
                mRow--;
                mCol = 1;
                return;
            }

            mCol = 1;
            mExcelView.setRowFontSize(firstRow, 9);
            mExcelView.setRowFontBold(firstRow);

            // POS blocks never say "Posted to", even when pPostedTo is true.
            if (pPostedTo && pSection != DepartmentSection.POS)
            {
                mExcelView.setCellValue(firstRow, mCol, $"{pExpenseName} Posted to {pSection}");
            }
            else
            {
                mExcelView.setCellValue(firstRow, mCol, $"{pExpenseName}");
            }

            mCol = 1;
            mRow++;
        }

        /// <summary>
        /// Has the same shape as printExpenses but filters on PaymentTypeID. A pPaymentTypeID of
        /// zero or below lists every active payment type, since there is no fallback group here.
        /// </summary>
        private void printPayments(DepartmentSection pSection, Boolean pPostedTo, Int32 pPaymentTypeID, string pPaymentName, string pPosTerminalTermNo = null)
        {
            var query = string.Empty;

            var firstRow = mRow;
            var lastRow = mRow;
            mRow++;
            lastRow = mRow;

            if (pSection == DepartmentSection.POS && string.IsNullOrEmpty(pPosTerminalTermNo))
            {
                return;
            }

            // Payment types come out by Description, with Name breaking ties.
            foreach (var paymentType in GarletorCache.PaymentTypes.OrderBy(pt => pt.Name).OrderBy(pt => pt.Description).ToList())
            {
                if (paymentType.IsActive == false)
                {
                    continue;
                }

                if (pPaymentTypeID > 0)
                {
                    if (paymentType.PaymentTypeID != pPaymentTypeID)
                    {
                        continue;
                    }
                }

                switch (pSection)
                {
                    case DepartmentSection.Accommodation:
                    case DepartmentSection.Conference:
                        {
                            var conference = pSection == DepartmentSection.Conference;

                            if (pPostedTo)
                            {
                                query = " AND SdTransactions.ReservationID IN " +
                                        $"(SELECT R.ReservationID FROM SdReservations R WHERE R.IsConference={DatabaseHandler.SQLBoolean(conference)}) " +
                                        " AND SdTransactions.PosTabID IS NOT NULL" +
                                        $" AND SdTransactions.PaymentTypeID = {paymentType.PaymentTypeID}";
                            }
                            else
                            {
                                query = " AND SdTransactions.ReservationID IN " +
                                        $"(SELECT R.ReservationID FROM SdReservations R WHERE R.IsConference={DatabaseHandler.SQLBoolean(conference)}) " +
                                        " AND SdTransactions.PosTabID IS NULL" +
                                        $" AND SdTransactions.PaymentTypeID = {paymentType.PaymentTypeID}";
                            }

                            break;
                        }
                    case DepartmentSection.Debtors:
                        {
                            if (pPostedTo)
                            {
                                query = " AND SdTransactions.AccountID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.PosTabID IS NOT NULL" +
                                        $" AND SdTransactions.PaymentTypeID = {paymentType.PaymentTypeID}";
                            }
                            else
                            {
                                query = " AND SdTransactions.AccountID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.PosTabID IS NULL" +
                                        $" AND SdTransactions.PaymentTypeID = {paymentType.PaymentTypeID}";
                            }
                            break;
                        }
                    case DepartmentSection.POS:
                        {
                            if (pPostedTo)
                            {
                                query = " AND SdTransactions.PosTabID IS NOT NULL AND (SdTransactions.AccountID IS NOT NULL OR SdTransactions.ReservationID IS NOT NULL)" +
                                        $" AND SdTransactions.PaymentTypeID = {paymentType.PaymentTypeID}" +
                                        " AND POSTerminalIDs=" + Utils.SQLString(pPosTerminalTermNo);
                            }
                            else
                            {
                                query = " AND SdTransactions.PosTabID IS NOT NULL AND (SdTransactions.AccountID IS NULL AND SdTransactions.ReservationID IS NULL)" +
                                        $" AND SdTransactions.PaymentTypeID = {paymentType.PaymentTypeID}" +
                                        " AND POSTerminalIDs=" + Utils.SQLString(pPosTerminalTermNo);
                            }

                            break;
                        }
                }

                printTransactions(mReconID, mPayByEff, mStartDate, mEndDate, query, paymentType.Name);
            }

            if (mRow <= lastRow)
            {
                //remove empty row
                mRow--;
                mCol = 1;
                return;
            }

            mCol = 1;
            mExcelView.setRowFontSize(firstRow, 9);
            mExcelView.setRowFontBold(firstRow);

            // As with expenses, the "Posted to" wording is left off for POS.
            if (pPostedTo && pSection != DepartmentSection.POS)
            {
                mExcelView.setCellValue(firstRow, mCol, $"{pPaymentName} Posted to {pSection}");
            }
            else
            {
                mExcelView.setCellValue(firstRow, mCol, $"{pPaymentName}");
            }

            mCol = 1;
            mRow++;
        }

        /// <summary>
        /// Lists non-POS rows for expense types flagged ShowAsRefund, the types that printExpenses
        /// skips, under the label "Refunds". There is no POS case.
        /// </summary>
        private void printRefunds(DepartmentSection pSection)
        {
            var query = string.Empty;

            var firstRow = mRow;
            var lastRow = mRow;
            mRow++;
            lastRow = mRow;

            foreach (var expenseType in GarletorCache.ExpenseTypes.OrderBy(pt => pt.Name).OrderBy(pt => pt.Description).ToList())
            {
                if (expenseType.IsActive == false || expenseType.ShowAsRefund == false)
                {
                    continue;
                }

                switch (pSection)
                {
                    case DepartmentSection.Accommodation:
                    case DepartmentSection.Conference:
                        {
                            var conference = pSection == DepartmentSection.Conference;

                            query = " AND SdTransactions.ReservationID IN " + $"(SELECT R.ReservationID FROM SdReservations R WHERE R.IsConference={DatabaseHandler.SQLBoolean(conference)}) AND SdTransactions.PosTabID IS NULL" +
                                    $" AND SdTransactions.ExpenseTypeID={expenseType.ExpenseTypeID}";

                            break;
                        }
                    case DepartmentSection.Debtors:
                        {
                            query = " AND SdTransactions.AccountID IS NOT NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.PosTabID IS NULL" +
                                    $" AND SdTransactions.ExpenseTypeID={expenseType.ExpenseTypeID}";

                            break;
                        }
                }

                printTransactions(mReconID, mPayByEff, mStartDate, mEndDate, query, expenseType.Name);
            }

            if (mRow <= lastRow)
            {
                //remove empty row
                mRow--;
                mCol = 1;
                return;
            }

            mCol = 1;
            mExcelView.setRowFontSize(firstRow, 9);
            mExcelView.setRowFontBold(firstRow);
            mExcelView.setCellValue(firstRow, mCol, "Refunds");
            mCol = 1;
            mRow++;
        }

        /// <summary>
        /// Runs one SELECT for the given filter. If rows come back, it writes a sub-header row, one
        /// row per transaction, and adds each incl-tax amount to mTotalDR or mTotalCR, then groups
        /// and sums the rows and leaves a blank row. An empty pWhereStr or an empty result writes
        /// nothing and leaves mRow unchanged; the block methods rely on this to detect an empty
        /// block.
        /// </summary>
        private void printTransactions(Int32 pReconID, Boolean pPayByEff, DateTime pStartDate, DateTime pEndDate, string pWhereStr, string pSubHeader, bool pInvertAmounts = false)
        {
            // Without this, an empty filter would select every transaction in the recon or date
            // range.
            if (string.IsNullOrEmpty(pWhereStr))
            {
                return;
            }

            string query = string.Empty;
            var total = 0M;
            var taxIncl = 0M;
            var taxAmount = 0M;
            // The percentage is read as a double through Utils.SQLGetDouble; the amounts are
            // decimals.
            var tax1Perc = 0.0;

            try
            {
                // The fragments use full table names while the SELECT aliases them as T and P, so
                // they are renamed here. Unprefixed column names such as POSTerminalIDs and
                // ConsumedIndicator are left as written.
                pWhereStr = pWhereStr.Replace("SdTransactions", "T").Replace("GarletorProducts", "P");

                if (pReconID > 0)
                {
                    // Day-end mode takes rows posted in this recon and rows reversed in it. The
                    // CASE keeps the sign of rows whose SalesReconID is this recon and negates the
                    // others, so a 500 charge reversed here shows as -500. Tax1Perc is negated the
                    // same way.
                    query = "SELECT T.Reversed_SalesReconID " +
                                ",P.Name " +
                                ",T.Comments " +
                                ",T.ReservationID " +
                                ",T.DateEffective " +
                                ",T.BankDate " +
                                ",T.DateCreated " +
                                ",ISNULL((CASE WHEN T.SalesReconID = @ReconID THEN T.Amount ELSE(T.Amount * -1) END), 0) AS Amount " +
                                ",ISNULL((CASE WHEN T.SalesReconID = @ReconID THEN T.Tax1 ELSE(T.Tax1 * -1) END), 0) AS Tax1 " +
                                ",ISNULL((CASE WHEN T.SalesReconID = @ReconID THEN T.Tax1Perc ELSE(T.Tax1Perc * -1) END), 0) AS Tax1Perc " +
                                "FROM SdTransactions AS T WITH (NOLOCK) LEFT OUTER JOIN " +
                                "GarletorProducts AS P WITH (NOLOCK) ON T.ProductID = P.ProductID " +
                                "WHERE (T.SalesReconID = @ReconID OR T.Reversed_SalesReconID = @ReconID) ";
                }
                else
                {
                    query = "SELECT T.Reversed_SalesReconID ,P.Name ,T.Comments ,T.ReservationID ,T.DateEffective ,T.BankDate ,T.DateCreated ,ISNULL(T.Amount, 0) AS Amount ,ISNULL(T.Tax1, 0) AS Tax1 ,ISNULL(T.Tax1Perc, 0) AS Tax1Perc FROM SdTransactions AS T WITH (NOLOCK) LEFT OUTER JOIN GarletorProducts AS P WITH (NOLOCK) ON T.ProductID = P.ProductID WHERE ";

                    // All rows are filtered by DateEffective, with the end value included.
                    if (pPayByEff)
                    {
                        query += " T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate";
                    }
                    else
                    {
                        // Non-payment rows are filtered by DateEffective; payment rows are
                        // filtered by BankDate with a strict upper bound.
                        query += " ((T.PaymentTypeID IS NULL and T.DateEffective >= @StartDate AND T.DateEffective <= @EndDate)";
                        query += " OR (T.PaymentTypeID IS NOT NULL and BankDate >= @StartDate and BankDate < @EndDate))";
                    }

                    // Date-range mode drops rows that carry a Cancel_TransactionID; day-end mode
                    // has no such test.
                    query += " AND T.Cancel_TransactionID IS NULL";
                }

                query += pWhereStr;
                // Within a block, rows are ordered by product name and description, then by
                // ReservationID descending.
                query += " ORDER BY P.Name, P.Description, T.ReservationID DESC";

                using (var data = DatabaseHandler.GetDatabaseHandler())
                {
                    data.CreateCommand(query);
                    // All three parameters are added in both modes, even where the query does not
                    // use them. @StartDate takes the date part only, and @EndDate is passed
                    // through ToEndOfDay.
                    data.AddParameter("@ReconID", System.Data.DbType.Int32, pReconID, System.Data.ParameterDirection.Input);
                    data.AddParameter("@StartDate", System.Data.DbType.Date, pStartDate.Date);
                    data.AddParameter("@EndDate", System.Data.DbType.DateTime, pEndDate.ToEndOfDay());

                    using (var rdr = data.ExecuteReader())
                    {
                        if (rdr.HasRows)
                        {
                            // The sub-header row is reserved before the first data row and filled
                            // by groupAndPrintHeader after the loop.
                            var headerRow = mRow++;

                            while (rdr.Read())
                            {
                                // Data starts in column 2, under Product; column 1 stays free for
                                // block labels.
                                mCol = 2;

                                // Any row carrying a Reversed_SalesReconID is treated as a
                                // reversal and shown in red. Its sign is flipped below only in
                                // date-range mode; in day-end mode the query has already signed it.
                                var reversal = data.SQLGetId(rdr, 0) > 0;

                                if (reversal)
                                {
                                    mExcelView.setRowFontColor(mRow, Color.Red);
                                }

                                mExcelView.setCellValue(mRow, mCol++, data.SQLGetString(rdr, 1));
                                // Wrap is set on column 3 before the comments are written into it.
                                mExcelView.setCellWrapText(mRow, mCol);
                                mExcelView.setCellValue(mRow, mCol++, data.SQLGetString(rdr, 2)); //comments
                                // A reservation number of zero or less leaves the Folio cell
                                // empty.
                                mExcelView.setCellValue(mRow, mCol++, (data.SQLGetId(rdr, 3) > 0) ? /*reservation no*/ data.SQLGetId(rdr, 3) + "" : "");
                                mExcelView.setCellValue(mRow, mCol++, data.SQLGetDateTime(rdr, 4));   //DateEffective
                                mExcelView.setCellValue(mRow, mCol++, data.SQLGetDateTime(rdr, 5));   //BankDate
                                mExcelView.setCellValue(mRow, mCol++, data.SQLGetDateTime(rdr, 6));   //DateCreated

                                taxIncl = data.SQLGetDecimal(rdr, 7);
                                taxAmount = data.SQLGetDecimal(rdr, 8);
                                tax1Perc = Utils.SQLGetDouble(rdr[9]);

                                // Amount is treated as tax-inclusive: Amount 115 with Tax1 15
                                // gives Excl 100, Tax 15 and Incl 115.
                                total = taxIncl - taxAmount;

                                // An inverted block flips the sign, and so does a reversal outside
                                // day-end mode. A row that is both is flipped only once, because
                                // the two conditions are combined with OR.
                                if (pInvertAmounts || (reversal && pReconID <= 0))
                                {
                                    taxIncl = -taxIncl;
                                    taxAmount = -taxAmount;
                                    total = -total;
                                }

                                mExcelView.setCellValue(mRow, mCol++, total);       //Amount Exc Tax
                                mExcelView.setCellValue(mRow, mCol++, taxAmount);   //Tax Amount
                                mExcelView.setCellValue(mRow, mCol++, taxIncl);     //Amount Incl Tax
                                // Written as text such as "15.0 %", so this column has no sum.
                                mExcelView.setCellValue(mRow, mCol++, tax1Perc.ToString("0.0") + " %");   //Tax1Perc

                                if (taxIncl < 0)
                                {
                                    // Only negative amounts reach this branch, so mTotalDR is zero
                                    // or negative.
                                    mTotalDR += taxIncl;
                                    // DR and CR cells are numbers, like the amount columns, so the
                                    // SUM formulas on the sub-header add them.
                                    mExcelView.setCellValue(mRow, mCol++, taxIncl);
                                    mExcelView.setCellValue(mRow, mCol++, "");
                                }
                                else
                                {
                                    // Zero amounts land here, in CR.
                                    mTotalCR += taxIncl;
                                    mExcelView.setCellValue(mRow, mCol++, "");
                                    mExcelView.setCellValue(mRow, mCol++, taxIncl);
                                }

                                mRow++;
                            }

                            // The sum range ends at mRow, the still-empty row after the last data
                            // row. Header 11 with data on 12 to 14 gives the range 12:15, and the
                            // increment below leaves row 15 blank.
                            groupAndPrintHeader(pSubHeader, headerRow, headerRow + 1, mRow);
                            mRow++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e);
            }
        }

        /// <summary>
        /// Groups the data rows so they can collapse under the sub-header, and writes the
        /// sub-header text in column 2. It then puts SUM formulas on the header row for Excl (8),
        /// Tax (9), Incl (10), DR and CR, built from getCellName for the first and last row of each
        /// range.
        /// </summary>
        private void groupAndPrintHeader(string pSubHeader, int pHeaderRow, int pDataStartRow, int pLastRow)
        {
            mExcelView.group(pDataStartRow, pLastRow);

            mExcelView.setRowFontSize(pHeaderRow, 9);
            mExcelView.setRowFontBold(pHeaderRow);

            mExcelView.setCellValue(pHeaderRow, 2, pSubHeader);

            mExcelView.setCellSumFormula1(pHeaderRow, 8, $"=SUM({mExcelView.getCellName(pDataStartRow, 8)}:{mExcelView.getCellName(pLastRow, 8)})");
            mExcelView.setCellSumFormula1(pHeaderRow, 9, $"=SUM({mExcelView.getCellName(pDataStartRow, 9)}:{mExcelView.getCellName(pLastRow, 9)})");
            mExcelView.setCellSumFormula1(pHeaderRow, 10, $"=SUM({mExcelView.getCellName(pDataStartRow, 10)}:{mExcelView.getCellName(pLastRow, 10)})");
            mExcelView.setCellSumFormula1(pHeaderRow, mDRCol, $"=SUM({mExcelView.getCellName(pDataStartRow, mDRCol)}:{mExcelView.getCellName(pLastRow, mDRCol)})");
            mExcelView.setCellSumFormula1(pHeaderRow, mCRCol, $"=SUM({mExcelView.getCellName(pDataStartRow, mCRCol)}:{mExcelView.getCellName(pLastRow, mCRCol)})");
        }

        #endregion

        /// <summary>
        /// Converts the saved workbook into a Report, together with the report name, the heading
        /// and description lines, and the stored date range. It depends on the constructor having
        /// built mExcelView.
        /// </summary>
        public Report GetViewer()
        {
            // Headings are built at view time from mReconID and the stored dates, so the day-end
            // number or the date range appears as the sub-heading.
            getHeaderAndDescription(out List<string> subHeadings, out List<string> description);

            return TorteBex.ReportConverter.Converter.ConvertFromExcel(mExcelView, mReportName, subHeadings, description, mStartDate, mEndDate);
        }
    }
}
