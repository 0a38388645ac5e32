-- The tables the two reports read. Plain CREATE TABLE that SQL Server and SQLite both take.

CREATE TABLE SdSalesRecon (
    SalesReconID INT PRIMARY KEY,
    OpeningBalance DECIMAL(18,2)
);

CREATE TABLE SdReservations (
    ReservationID INT PRIMARY KEY,
    IsConference BIT NOT NULL DEFAULT 0,
    IsConfRoom BIT NOT NULL DEFAULT 0
);

CREATE TABLE GarletorProducts (
    ProductID INT PRIMARY KEY,
    Name NVARCHAR(100),
    Description NVARCHAR(255),
    ProductTypeID INT
);

CREATE TABLE SdTransactions (
    TransactionID INT PRIMARY KEY,
    SalesReconID INT,
    Reversed_SalesReconID INT,
    Cancel_TransactionID INT,
    ProductID INT,
    CategoryID INT,
    LevyID INT,
    PaymentTypeID INT,
    ExpenseTypeID INT,
    ReservationID INT,
    TransferedFrom_ReservationID INT,
    AccountID INT,
    PosTabID INT,
    POSTerminalIDs NVARCHAR(50),
    ConsumedIndicator BIT NOT NULL DEFAULT 0,
    Comments NVARCHAR(255),
    DateEffective DATETIME,
    BankDate DATETIME,
    DateCreated DATETIME,
    Amount DECIMAL(18,2),
    Tax1 DECIMAL(18,2),
    Tax1Perc FLOAT
);

CREATE TABLE SdProductTypes (
    ProductTypeID INT PRIMARY KEY,
    Name NVARCHAR(100),
    Description NVARCHAR(255),
    ProductTypeType INT,
    IsActive BIT
);

CREATE TABLE SdLevies (
    LevyID INT PRIMARY KEY,
    Name NVARCHAR(100),
    Description NVARCHAR(255),
    IsActive BIT
);

CREATE TABLE SdExpenseTypes (
    ExpenseTypeID INT PRIMARY KEY,
    Name NVARCHAR(100),
    Description NVARCHAR(255),
    ShowAsRefund BIT,
    IsActive BIT
);

CREATE TABLE SdPaymentTypes (
    PaymentTypeID INT PRIMARY KEY,
    Name NVARCHAR(100),
    Description NVARCHAR(255),
    IsActive BIT
);

CREATE TABLE SdTerminals (
    TermNo NVARCHAR(20) PRIMARY KEY,
    TermName NVARCHAR(50),
    IsActive BIT
);

CREATE TABLE SdActivityLog (
    ActivityID INT PRIMARY KEY,
    UserName NVARCHAR(50),
    ActionDate DATETIME,
    Tag INT,
    Category INT,
    Description NVARCHAR(500)
);
