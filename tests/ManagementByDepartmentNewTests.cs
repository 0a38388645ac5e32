/*
 * Runs the Manage by Department report against seeded transactions and checks its rows, both in
 * day-end mode by reconciliation id and in date-range mode. Each test inserts its own
 * transactions, then compares cells by column, using rowOf for labelled rows and lists for comment
 * text. Money cells are checked as displayed text in the two-decimal currency format.
 */
using System;
using System.IO;
using System.Linq;
using TorteBex.Day_End;
using Xunit;

namespace TorteBex.Tests
{
    public class ManagementByDepartmentNewTests
    {
        // Columns of the report's rows: 0 label, 1 product, 2 comments, 3 folio, 7 excl. tax,
        // 8 tax, 9 incl. tax, 10 tax %, 11 DR, 12 CR.
        private static string[] rowOf(Report pReport, string pLabel)
        {
            // First throws when no row carries the label, so a missing total fails the test.
            return pReport.Rows.First(r => r[0] == pLabel);
        }

        private static bool lists(Report pReport, string pComment)
        {
            // Rows shorter than three cells are skipped so that column 2 can be read.
            return pReport.Rows.Any(r => r.Length > 2 && r[2] == pComment);
        }

        [Fact]
        public void DayEndListsSectionsTotalsNettedBalanceAndOpeningBalance()
        {
            // Recon 11 opens at 250.00. Its entries are a 1150 charge with 150 tax, a 500 charge
            // with no tax, a bar tab of 115 and a payment of -300.
            TestDatabase.Execute(@"
INSERT INTO SdSalesRecon VALUES (11, 250.00);
INSERT INTO SdReservations (ReservationID) VALUES (201);
INSERT INTO SdTransactions (TransactionID, SalesReconID, ProductID, ReservationID, Comments, DateEffective, DateCreated, Amount, Tax1, Tax1Perc)
    VALUES (1101, 11, 2, 201, 'Room 12', '2026-03-01 14:00:00', '2026-03-01 14:00:00', 1150, 150, 15);
INSERT INTO SdTransactions (TransactionID, SalesReconID, ProductID, ReservationID, Comments, Amount, Tax1)
    VALUES (1102, 11, 3, 201, 'Retired suite', 500, 0);
INSERT INTO SdTransactions (TransactionID, SalesReconID, PaymentTypeID, ReservationID, Comments, BankDate, Amount, Tax1)
    VALUES (1103, 11, 1, 201, 'Card payment', '2026-03-01 15:00:00', -300, 0);
INSERT INTO SdTransactions (TransactionID, SalesReconID, ProductID, ReservationID, PosTabID, POSTerminalIDs, Comments, Amount, Tax1, Tax1Perc)
    VALUES (1104, 11, 4, 201, 7, 'T3', 'Bar tab', 115, 15, 15);");
            // Removing the file first lets the final File.Exists check show that this run wrote
            // the workbook.
            File.Delete("Manage by Department.xlsx");

            var report = new ManagementByDepartmentNew(11, DateTime.MinValue, DateTime.MinValue, false).GetViewer();

            Assert.Equal("Manage by Department Report for Day End no: 11", report.SubHeadings.Single());
            Assert.Equal(new[] { "DR", "CR" }, report.Rows[0].Skip(11));
            Assert.Equal("Opening Balance: 250.00", report.Rows[2][0]);
            Assert.Equal(new[] { "Accommodation", "Sales" }, report.Rows.Skip(3).Take(2).Select(r => r[0]));

            var room = report.Rows.First(r => r[1] == "Double Room");
            Assert.Equal(new[] { "Room 12", "201" }, room.Skip(2).Take(2));
            // The 1150 including tax less 150 tax gives 1,000.00 excluding tax, and the charge
            // lands in the CR column with DR left empty.
            Assert.Equal(new[] { "1,000.00", "150.00", "1,150.00", "15.0 %", "", "1,150.00" }, room.Skip(7));
            // The group row just above the product line carries the group name and the group's DR
            // and CR totals.
            var rooms = report.Rows[report.Rows.IndexOf(room) - 1];
            Assert.Equal("Rooms", rooms[1]);
            Assert.Equal(new[] { "0.00", "1,150.00" }, rooms.Skip(11));
            // Transaction 1102 on product 3 is expected to be left out of the report.
            Assert.False(lists(report, "Retired suite"));

            var payment = report.Rows.First(r => r.Length > 2 && r[2] == "Card payment");
            Assert.Equal(new[] { "-300.00", "" }, payment.Skip(11));
            Assert.Contains(report.Rows, r => r[0] == "POS sales Posted to Accommodation");

            // 1,265.00 is the 1,150.00 room charge plus the 115.00 bar tab, which is also counted
            // under accommodation.
            Assert.Equal(new[] { "0.00", "1,265.00" }, rowOf(report, "Total Accommodation").Skip(11));
            Assert.Equal(new[] { "0.00", "1,265.00" }, rowOf(report, "Total Accommodation Revenue").Skip(11));
            Assert.Equal(new[] { "-300.00", "0.00" }, rowOf(report, "Total Payments, Refunds & Commissions Paid").Skip(11));
            // 965.00 is the 1,265.00 CR less the 300.00 payment.
            Assert.Equal(new[] { "", "965.00" }, rowOf(report, "Balance Accommodation").Skip(11));
            Assert.Equal("0.00", rowOf(report, "Balance Conference")[11]);

            Assert.DoesNotContain(report.Rows, r => r[0] == "Terminal 1" || r[0] == "Pool Bar");
            Assert.Equal(new[] { "0.00", "115.00" }, rowOf(report, "Total Sales - Bar").Skip(11));
            // The bar balance pairs -115.00 DR with the tab's 115.00 CR.
            Assert.Equal(new[] { "-115.00", "115.00" }, rowOf(report, "Balance POS - Bar").Skip(11));
            Assert.True(File.Exists("Manage by Department.xlsx"));
        }

        [Fact]
        public void DayEndSignsReversalsOnce()
        {
            // 1301 was made in recon 10 and reversed in recon 12, while 1302 was made in recon 12
            // and reversed in recon 13.
            TestDatabase.Execute(@"
INSERT INTO SdReservations (ReservationID) VALUES (204);
INSERT INTO SdTransactions (TransactionID, SalesReconID, Reversed_SalesReconID, ProductID, ReservationID, Comments, Amount, Tax1, Tax1Perc)
    VALUES (1301, 10, 12, 2, 204, 'Reversed here', 575, 75, 15);
INSERT INTO SdTransactions (TransactionID, SalesReconID, Reversed_SalesReconID, ProductID, ReservationID, Comments, Amount, Tax1, Tax1Perc)
    VALUES (1302, 12, 13, 2, 204, 'Reversed later', 230, 30, 15);");

            var report = new ManagementByDepartmentNew(12, DateTime.MinValue, DateTime.MinValue, false).GetViewer();

            // In recon 12 the reversal shows once with every amount negated: 575 becomes -575.00
            // including tax, -75.00 tax and -500.00 excluding tax.
            Assert.Equal(new[] { "-500.00", "-75.00", "-575.00" }, report.Rows.First(r => r[2] == "Reversed here").Skip(7).Take(3));
            Assert.Equal(new[] { "", "230.00" }, report.Rows.First(r => r[2] == "Reversed later").Skip(11));
            // Each transaction counts once, with the reversal in DR and the new charge in CR.
            Assert.Equal(new[] { "-575.00", "230.00" }, rowOf(report, "Total Accommodation").Skip(11));
        }

        [Fact]
        public void DayEndListsGeneralExpensesAndConsumedItemsOnce()
        {
            // Recon 14 gets two expenses of -40 and -20 and a consumed tab item of 115, all on the
            // same reservation.
            TestDatabase.Execute(@"
INSERT INTO SdReservations (ReservationID) VALUES (205);
INSERT INTO SdTransactions (TransactionID, SalesReconID, ExpenseTypeID, ReservationID, Comments, Amount, Tax1)
    VALUES (1401, 14, 2, 205, 'Food cost', -40, 0);
INSERT INTO SdTransactions (TransactionID, SalesReconID, ExpenseTypeID, ReservationID, Comments, Amount, Tax1)
    VALUES (1402, 14, 26, 205, 'Tip', -20, 0);
INSERT INTO SdTransactions (TransactionID, SalesReconID, ProductID, ReservationID, PosTabID, ConsumedIndicator, Comments, Amount, Tax1, Tax1Perc)
    VALUES (1403, 14, 4, 205, 9, 1, 'Consumed wine', 115, 15, 15);");

            var report = new ManagementByDepartmentNew(14, DateTime.MinValue, DateTime.MinValue, false).GetViewer();

            Assert.Contains(report.Rows, r => r[0] == "Expenses");
            foreach (var comment in new[] { "Food cost", "Tip", "Consumed wine" })
            {
                Assert.Single(report.Rows, r => r.Length > 2 && r[2] == comment);
            }
            // 55.00 is the 115.00 consumed wine less the 40.00 and 20.00 expenses.
            Assert.Equal(new[] { "", "55.00" }, rowOf(report, "Balance Accommodation").Skip(11));
        }

        [Fact]
        public void DateRangeTakesPaymentsByBankDateUnlessPayByEffAndLeavesOutCancelled()
        {
            // 1201 is effective on 5 April but banked on 10 April, and 1202 falls on 10 April but
            // has a cancelling transaction.
            TestDatabase.Execute(@"
INSERT INTO SdReservations (ReservationID) VALUES (202);
INSERT INTO SdTransactions (TransactionID, PaymentTypeID, ReservationID, Comments, DateEffective, BankDate, Amount, Tax1)
    VALUES (1201, 1, 202, 'Banked late', '2026-04-05 10:00:00', '2026-04-10 10:00:00', -400, 0);
INSERT INTO SdTransactions (TransactionID, ProductID, ReservationID, Cancel_TransactionID, Comments, DateEffective, Amount, Tax1)
    VALUES (1202, 2, 202, 1299, 'Cancelled charge', '2026-04-10 12:00:00', 800, 0);");
            var day = new DateTime(2026, 4, 10);

            // Recon 0 with real dates selects date-range mode, and the last argument makes
            // payments go by effective date instead of bank date.
            var byBankDate = new ManagementByDepartmentNew(0, day, day, false).GetViewer();
            var byEffective = new ManagementByDepartmentNew(0, day, day, true).GetViewer();

            Assert.Equal("Manage by Department Report for 10/04/2026 to 10/04/2026", byBankDate.SubHeadings.Single());
            Assert.True(lists(byBankDate, "Banked late"));
            Assert.False(lists(byEffective, "Banked late"));
            Assert.False(lists(byBankDate, "Cancelled charge"));
            // Date-range mode prints no opening balance row.
            Assert.DoesNotContain(byBankDate.Rows, r => r[0].StartsWith("Opening Balance"));
        }

        [Fact]
        public void NoReconAndNoStartDateGivesAnEmptyReport()
        {
            // With recon 0 and a start date of MinValue neither mode applies, so the report keeps
            // its name but has no rows.
            var report = new ManagementByDepartmentNew(0, DateTime.MinValue, DateTime.MinValue, false).GetViewer();

            Assert.Empty(report.Rows);
            Assert.Equal("Manage by Department", report.Name);
        }
    }
}
