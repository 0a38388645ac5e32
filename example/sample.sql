-- A few rows for each report, for a database made from src/Database/schema.sql.

INSERT INTO SdSalesRecon (SalesReconID, OpeningBalance) VALUES (1, 250.00);

INSERT INTO SdReservations (ReservationID, IsConference, IsConfRoom) VALUES (101, 0, 0);
INSERT INTO SdReservations (ReservationID, IsConference, IsConfRoom) VALUES (102, 1, 1);

INSERT INTO SdProductTypes (ProductTypeID, Name, Description, ProductTypeType, IsActive) VALUES (10, 'Rooms', 'Room charges', 1, 1);
INSERT INTO SdProductTypes (ProductTypeID, Name, Description, ProductTypeType, IsActive) VALUES (20, 'Venues', 'Conference venues', 2, 1);
INSERT INTO SdProductTypes (ProductTypeID, Name, Description, ProductTypeType, IsActive) VALUES (30, 'Beverages', 'Bar and restaurant', 3, 1);

INSERT INTO GarletorProducts (ProductID, Name, Description, ProductTypeID) VALUES (1, 'Cancellation Fee', 'Late cancellation', 10);
INSERT INTO GarletorProducts (ProductID, Name, Description, ProductTypeID) VALUES (2, 'Double Room', 'Double room per night', 10);
INSERT INTO GarletorProducts (ProductID, Name, Description, ProductTypeID) VALUES (3, 'Boardroom', 'Boardroom per day', 20);
INSERT INTO GarletorProducts (ProductID, Name, Description, ProductTypeID) VALUES (4, 'Wine', 'Bottle of wine', 30);

INSERT INTO SdLevies (LevyID, Name, Description, IsActive) VALUES (1, 'Tourism Levy', 'Tourism levy', 1);
INSERT INTO SdPaymentTypes (PaymentTypeID, Name, Description, IsActive) VALUES (1, 'Cash', 'Cash', 1);
INSERT INTO SdPaymentTypes (PaymentTypeID, Name, Description, IsActive) VALUES (2, 'Card', 'Credit card', 1);
INSERT INTO SdExpenseTypes (ExpenseTypeID, Name, Description, ShowAsRefund, IsActive) VALUES (3, 'Admin', 'Administration', 0, 1);
INSERT INTO SdExpenseTypes (ExpenseTypeID, Name, Description, ShowAsRefund, IsActive) VALUES (7, 'Refund', 'Refund to guest', 1, 1);
INSERT INTO SdTerminals (TermNo, TermName, IsActive) VALUES ('T3', 'Bar', 1);

-- Day end 1, 2026-03-01: a room charge, a conference venue, a wine (extra), a levy,
-- a payment, a charge from the bar terminal to reservation 101.
INSERT INTO SdTransactions (TransactionID, SalesReconID, ProductID, ReservationID, Comments, DateEffective, BankDate, DateCreated, Amount, Tax1, Tax1Perc)
    VALUES (1, 1, 2, 101, 'Room 12', '2026-03-01 14:00:00', NULL, '2026-03-01 14:00:00', 1150.00, 150.00, 15);
INSERT INTO SdTransactions (TransactionID, SalesReconID, ProductID, ReservationID, Comments, DateEffective, DateCreated, Amount, Tax1, Tax1Perc)
    VALUES (2, 1, 3, 102, 'Boardroom', '2026-03-01 09:00:00', '2026-03-01 09:00:00', 2300.00, 300.00, 15);
INSERT INTO SdTransactions (TransactionID, SalesReconID, ProductID, ReservationID, TransferedFrom_ReservationID, Comments, DateEffective, DateCreated, Amount, Tax1, Tax1Perc)
    VALUES (3, 1, 4, 101, 101, 'Wine to room', '2026-03-01 19:00:00', '2026-03-01 19:00:00', 230.00, 30.00, 15);
INSERT INTO SdTransactions (TransactionID, SalesReconID, LevyID, ReservationID, Comments, DateEffective, DateCreated, Amount, Tax1, Tax1Perc)
    VALUES (4, 1, 1, 101, 'Levy', '2026-03-01 14:00:00', '2026-03-01 14:00:00', 10.00, 0, 0);
INSERT INTO SdTransactions (TransactionID, SalesReconID, PaymentTypeID, ReservationID, Comments, DateEffective, BankDate, DateCreated, Amount, Tax1, Tax1Perc)
    VALUES (5, 1, 2, 101, 'Card payment', '2026-03-01 15:00:00', '2026-03-01 15:00:00', '2026-03-01 15:00:00', -1000.00, 0, 0);
INSERT INTO SdTransactions (TransactionID, SalesReconID, ProductID, ReservationID, PosTabID, POSTerminalIDs, Comments, DateEffective, DateCreated, Amount, Tax1, Tax1Perc)
    VALUES (6, 1, 4, 101, 501, 'T3', 'Bar tab', '2026-03-01 21:00:00', '2026-03-01 21:00:00', 115.00, 15.00, 15);

INSERT INTO SdActivityLog (ActivityID, UserName, ActionDate, Tag, Category, Description) VALUES (1, 'anna', '2026-03-01 08:05:00', 0, 2, 'Logged in');
INSERT INTO SdActivityLog (ActivityID, UserName, ActionDate, Tag, Category, Description) VALUES (2, 'anna', '2026-03-01 08:30:00', 101, 1, 'Checked in reservation 101');
INSERT INTO SdActivityLog (ActivityID, UserName, ActionDate, Tag, Category, Description) VALUES (3, 'ben', '2026-03-01 15:00:00', 101, 3, 'Card payment of 1000.00');
INSERT INTO SdActivityLog (ActivityID, UserName, ActionDate, Tag, Category, Description) VALUES (4, 'ben', '2026-03-01 21:00:00', 501, 6, 'Bar tab posted to room');
