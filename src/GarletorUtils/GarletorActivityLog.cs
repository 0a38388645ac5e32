using System;
using System.Collections.Generic;
using System.Data;
using DatabaseHandlers;
using GarletorUtils.Structs;

namespace GarletorUtils
{
    public static class GarletorActivityLog
    {
        /// <summary>
        /// Reads the activity log in ActionDate order. The dates filter only when pIncludeDates
        /// is set (from the start's midnight to the end of the end's day), the reservation only
        /// when pResID &gt; 0 and the user only when pUserName is not empty. On a failure the
        /// error is logged and null is returned.
        /// </summary>
        public static List<ActivityDetails> GetActivities(DateTime pStartDate, DateTime pEndDate, int pResID, string pUserName, bool pIncludeDates)
        {
            try
            {
                var query = "SELECT UserName, ActionDate, Tag, Category, Description FROM SdActivityLog WHERE 1 = 1";

                if (pIncludeDates)
                {
                    query += " AND ActionDate >= @StartDate AND ActionDate <= @EndDate";
                }

                if (pResID > 0)
                {
                    query += " AND Tag = @ResID";
                }

                if (!string.IsNullOrEmpty(pUserName))
                {
                    query += " AND UserName = @UserName";
                }

                query += " ORDER BY ActionDate";

                var activities = new List<ActivityDetails>();

                using (var db = DatabaseHandler.GetDatabaseHandler())
                {
                    db.CreateCommand(query);
                    db.AddParameter("@StartDate", DbType.DateTime, pStartDate.Date);
                    db.AddParameter("@EndDate", DbType.DateTime, pEndDate.ToEndOfDay());
                    db.AddParameter("@ResID", DbType.Int32, pResID);
                    db.AddParameter("@UserName", DbType.String, pUserName ?? "");

                    using (var reader = db.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            activities.Add(new ActivityDetails
                            {
                                UserName = db.SQLGetString(reader, 0),
                                ActionDate = db.SQLGetDateTime(reader, 1) ?? DateTime.MinValue,
                                Tag = db.SQLGetId(reader, 2),
                                Category = db.SQLGetId(reader, 3),
                                Description = db.SQLGetString(reader, 4)
                            });
                        }
                    }
                }

                return activities;
            }
            catch (Exception e)
            {
                Utils.WriteLog(e);
                return null;
            }
        }
    }
}
