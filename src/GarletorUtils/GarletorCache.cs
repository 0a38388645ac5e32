/*
 * Holds five lookup lists in static fields. Each list is filled by readList the first time its
 * property is read and is returned from memory after that. Every fill opens its own connection,
 * runs one SELECT and maps each row by column position through a lambda, so the column order in
 * each query must match the indexes the lambda reads. Once a list is read, later changes to its
 * table are not seen for the rest of the process.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using GarletorUtils.Enums;
using GarletorUtils.Structs;
using SBase;

namespace GarletorUtils
{
    /// <summary>
    /// Lookup lists, each read once from its table on first use. Flags are read through SQLGetId,
    /// so a NULL flag (-1) counts as false.
    /// </summary>
    public static class GarletorCache
    {
        /// <summary>
        /// Each field is null until its property first runs. An empty table leaves an empty but
        /// non-null list, so the query is not repeated.
        /// </summary>
        private static List<SdhTerminal> mTerminals;
        private static List<ProductType> mProductTypes;
        private static List<SdhLevy> mLevies;
        private static List<ExpenseType> mExpenseTypes;
        private static List<PaymentType> mPaymentTypes;

        public static List<SdhTerminal> Terminals
        {
            get
            {
                // NULL text columns come back as empty strings, so TermNo and TermName are never
                // null.
                return mTerminals ?? (mTerminals = readList("SELECT TermNo, TermName, IsActive FROM SdTerminals",
                    (db, r) => new SdhTerminal { TermNo = db.SQLGetString(r, 0), TermName = db.SQLGetString(r, 1), IsActive = db.SQLGetId(r, 2) > 0 }));
            }
        }

        public static List<ProductType> ProductTypes
        {
            get
            {
                // A NULL ProductTypeType reads as -1 and is cast as it stands, which gives a value
                // outside the three named members.
                return mProductTypes ?? (mProductTypes = readList("SELECT ProductTypeID, Name, Description, ProductTypeType, IsActive FROM SdProductTypes",
                    (db, r) => new ProductType
                    {
                        ProductTypeID = db.SQLGetId(r, 0),
                        Name = db.SQLGetString(r, 1),
                        Description = db.SQLGetString(r, 2),
                        ProductTypeType = (ProductTypeTypes)db.SQLGetId(r, 3),
                        IsActive = db.SQLGetId(r, 4) > 0
                    }));
            }
        }

        public static List<SdhLevy> Levies
        {
            get
            {
                // Levies are filled through public fields, whereas the other lists use properties.
                return mLevies ?? (mLevies = readList("SELECT LevyID, Name, Description, IsActive FROM SdLevies",
                    (db, r) => new SdhLevy { mLevyID = db.SQLGetId(r, 0), mName = db.SQLGetString(r, 1), mDescription = db.SQLGetString(r, 2), mIsActive = db.SQLGetId(r, 3) > 0 }));
            }
        }

        public static List<ExpenseType> ExpenseTypes
        {
            get
            {
                return mExpenseTypes ?? (mExpenseTypes = readList("SELECT ExpenseTypeID, Name, Description, ShowAsRefund, IsActive FROM SdExpenseTypes",
                    (db, r) => new ExpenseType
                    {
                        ExpenseTypeID = db.SQLGetId(r, 0),
                        Name = db.SQLGetString(r, 1),
                        Description = db.SQLGetString(r, 2),
                        ShowAsRefund = db.SQLGetId(r, 3) > 0,
                        IsActive = db.SQLGetId(r, 4) > 0
                    }));
            }
        }

        public static List<PaymentType> PaymentTypes
        {
            get
            {
                return mPaymentTypes ?? (mPaymentTypes = readList("SELECT PaymentTypeID, Name, Description, IsActive FROM SdPaymentTypes",
                    (db, r) => new PaymentType { PaymentTypeID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), Description = db.SQLGetString(r, 2), IsActive = db.SQLGetId(r, 3) > 0 }));
            }
        }

        /// <summary>
        /// Reads every row of the query into a new list. The reader and the connection are disposed
        /// before the list is returned, so the lambda must copy values out and not keep the reader.
        /// </summary>
        private static List<T> readList<T>(string pQuery, Func<IDatabaseHandler, DbDataReader, T> pReadRow)
        {
            var list = new List<T>();

            using (var db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand(pQuery);
                using (var reader = db.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(pReadRow(db, reader));
                    }
                }
            }

            return list;
        }
    }
}
