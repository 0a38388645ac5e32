using System;
using System.Globalization;
using System.IO;

namespace GarletorUtils
{
    public static class Utils
    {
        public static decimal SQLObjectGetDecimal(object pValue)
        {
            return pValue == null || pValue == DBNull.Value ? 0M : Convert.ToDecimal(pValue, CultureInfo.InvariantCulture);
        }

        public static double SQLGetDouble(object pValue)
        {
            return pValue == null || pValue == DBNull.Value ? 0.0 : Convert.ToDouble(pValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Quotes a string for SQL text, doubling any single quote in it.
        /// </summary>
        public static string SQLString(string pValue)
        {
            return "'" + (pValue ?? "").Replace("'", "''") + "'";
        }

        /// <summary>
        /// Appends the time and the exception to Garletor.log in the application's base directory.
        /// </summary>
        public static void WriteLog(Exception pException)
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Garletor.log"),
                $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {pException}{Environment.NewLine}");
        }

        /// <summary>
        /// 23:59:59 on the same day.
        /// </summary>
        public static DateTime ToEndOfDay(this DateTime pDate)
        {
            return pDate.Date.AddDays(1).AddSeconds(-1);
        }
    }
}
