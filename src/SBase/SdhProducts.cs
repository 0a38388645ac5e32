/*
 * Looks up one product name by id on a connection that is opened and closed within the call.
 */
using System.Data;
using DatabaseHandlers;

namespace SBase
{
    public static class SdhProducts
    {
        /// <summary>
        /// The product's name, or "" when there is no such product.
        /// </summary>
        public static string GetProductName(int pProductID)
        {
            using (var db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand("SELECT Name FROM GarletorProducts WHERE ProductID = @ProductID");
                db.AddParameter("@ProductID", DbType.Int32, pProductID);
                using (var reader = db.ExecuteReader())
                {
                    // Only the first matching row is read, and a NULL name also comes back as an
                    // empty string.
                    return reader.Read() ? db.SQLGetString(reader, 0) : "";
                }
            }
        }
    }
}
