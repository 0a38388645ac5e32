/*
 * Checks the employee activity log report against five fixed activity rows. The tests cover its
 * header row, the category headings it prints, which activities fall under which heading, and how
 * the date, reservation and category filters narrow the list. Reports are compared through the
 * text rows they expose.
 */
using System;
using System.Linq;
using TorteBex.SystemReports;
using Xunit;

namespace TorteBex.Tests
{
    public class EmployeeActivityLogTests
    {
        private static readonly DateTime mStart = new DateTime(2026, 5, 1);
        private static readonly DateTime mEnd = new DateTime(2026, 5, 2);

        public EmployeeActivityLogTests()
        {
            // xUnit makes a new instance for each test, so every test starts from exactly these
            // five rows. Row 5 lies after the date range, and row 4's category is never listed.
            TestDatabase.Execute(@"
DELETE FROM SdActivityLog;
INSERT INTO SdActivityLog VALUES (1, 'anna', '2026-05-01 08:00:00', 0, 2, 'Logged in');
INSERT INTO SdActivityLog VALUES (2, 'anna', '2026-05-01 09:00:00', 301, 1, 'Checked in 301');
INSERT INTO SdActivityLog VALUES (3, 'ben', '2026-05-02 23:30:00', 302, 6, 'Tab for 302');
INSERT INTO SdActivityLog VALUES (4, 'ben', '2026-05-01 10:00:00', 301, 12, 'Unlisted category');
INSERT INTO SdActivityLog VALUES (5, 'carl', '2026-05-03 07:00:00', 301, 3, 'Payment after the range');");
        }

        private static string[] descriptions(Report pReport)
        {
            // Returns the description cells of activity rows, since heading rows have an empty
            // column 4 and the header row starts with "Username".
            return pReport.Rows.Where(r => r.Length > 4 && r[4] != "" && r[0] != "Username").Select(r => r[4]).ToArray();
        }

        private static string[] headings(Report pReport)
        {
            return pReport.Rows.Where(r => r[1] == "").Select(r => r[0]).Where(s => s != "").ToArray();
        }

        [Fact]
        public void ListsActivitiesUnderTheirCategoriesInListOrderWithinTheDates()
        {
            var report = new EmployeeActivityLog().EmployeeActivityLogReport(mStart, mEnd, "", true, 0);

            Assert.Equal(new[] { "Username", "Activity Date", "Reference", "Category", "Description" }, report.Rows[0]);
            // All eleven headings are expected in this order, even though only POS, Reservation
            // and System have activities here.
            Assert.Equal(new[] { "Contact", "POS", "Reservation", "System", "Transaction", "Conference", "Stock", "Invoice", "Rates", "Account", "Reviews" }, headings(report));

            var rows = report.Rows.Select(r => string.Join("|", r)).ToList();
            Assert.True(rows.IndexOf("POS||||") < rows.IndexOf("ben|02/05/2026 23:30:00|302|POS|Tab for 302"));
            Assert.True(rows.IndexOf("Reservation||||") < rows.IndexOf("anna|01/05/2026 09:00:00|301|Reservation|Checked in 301"));
            Assert.True(rows.IndexOf("System||||") < rows.IndexOf("anna|01/05/2026 08:00:00||System|Logged in"));
            // Activities follow the heading order, not their times, so the 23:30 POS entry comes
            // before the 08:00 System one.
            Assert.Equal(new[] { "Tab for 302", "Checked in 301", "Logged in" }, descriptions(report));

            var undated = new EmployeeActivityLog().EmployeeActivityLogReport(mStart, mEnd, "", false, 0);
            Assert.Contains("Payment after the range", descriptions(undated));

            // The last argument 6 keeps only category 6, which the report heads as POS.
            var pos = new EmployeeActivityLog().EmployeeActivityLogReport(mStart, mEnd, "", true, 6);
            Assert.Equal(new[] { "POS" }, headings(pos));
            Assert.Equal(new[] { "Tab for 302" }, descriptions(pos));
        }

        [Fact]
        public void ReservationFilterKeepsItsActivitiesAndAnUnreadableOneKeepsAll()
        {
            var reservation = new EmployeeActivityLog().EmployeeActivityLogReport(mStart, mEnd, "301", true, 0);
            var unreadable = new EmployeeActivityLog().EmployeeActivityLogReport(mStart, mEnd, "abc", true, 0);

            Assert.Equal(new[] { "Checked in 301" }, descriptions(reservation));
            // A reservation filter that does not parse as a number filters nothing, while "301"
            // keeps only its one activity that is in range and in a listed category.
            Assert.Equal(new[] { "Tab for 302", "Checked in 301", "Logged in" }, descriptions(unreadable));
        }
    }
}
