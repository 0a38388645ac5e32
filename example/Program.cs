/*
 * Parses the command-line arguments into one of three report requests, builds that report and
 * prints its name, subheadings, description and rows as plain text. A wrong first word or argument
 * count prints the usage line to standard error and returns exit code 2. A printed report returns
 * 0.
 */
using System;
using System.Globalization;
using TorteBex.Day_End;
using TorteBex.SystemReports;

namespace TorteBex.Example
{
    /// <summary>
    /// Runs one report on the database that App.config names and prints it.
    ///   department reconId
    ///   department start end [payByEff]
    ///   activity start end [resId] [includeDates]
    /// Dates are yyyy-MM-dd, flags true or false.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] pArgs)
        {
            Report report;

            // Exactly two arguments select the day-end form, where the dates stay at
            // DateTime.MinValue and payByEff is false.
            if (pArgs.Length == 2 && pArgs[0] == "department")
            {
                report = new ManagementByDepartmentNew(int.Parse(pArgs[1]), DateTime.MinValue, DateTime.MinValue, false).GetViewer();
            }
            else if (pArgs.Length >= 3 && pArgs[0] == "department")
            {
                // Without a fourth argument payByEff stays false, and in this date form the
                // reconciliation id is 0.
                var payByEff = pArgs.Length > 3 && bool.Parse(pArgs[3]);
                report = new ManagementByDepartmentNew(0, date(pArgs[1]), date(pArgs[2]), payByEff).GetViewer();
            }
            else if (pArgs.Length >= 3 && pArgs[0] == "activity")
            {
                var resId = pArgs.Length > 3 ? pArgs[3] : "";
                // includeDates is true unless a fifth argument is given, and resId is an empty
                // string unless a fourth is given.
                var includeDates = pArgs.Length <= 4 || bool.Parse(pArgs[4]);
                report = new EmployeeActivityLog().EmployeeActivityLogReport(date(pArgs[1]), date(pArgs[2]), resId, includeDates, 0);
            }
            else
            {
                Console.Error.WriteLine("usage: Example.exe department <reconId> | department <start> <end> [payByEff] | activity <start> <end> [resId] [includeDates]");
                return 2;
            }

            Console.WriteLine(report.Name);
            report.SubHeadings.ForEach(Console.WriteLine);
            report.Description.ForEach(Console.WriteLine);
            Console.WriteLine();

            foreach (var row in report.Rows)
            {
                // Trailing empty cells are trimmed: a row {"Total", "", ""} joins to "Total |  | "
                // and prints as "Total".
                Console.WriteLine(string.Join(" | ", row).TrimEnd(' ', '|'));
            }

            return 0;
        }

        private static DateTime date(string pText)
        {
            return DateTime.ParseExact(pText, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
