-- The program's tables. Each CREATE TABLE runs when its table is missing; the SQL keeps to what
-- Jet (Access) and SQLite both run.

CREATE TABLE Settings (
    SettingKey TEXT(50) NOT NULL,
    SettingValue TEXT(255)
);

-- Drivers and their activities
CREATE TABLE Users (
    UserID INTEGER NOT NULL CONSTRAINT PK_Users PRIMARY KEY,
    UserGUID TEXT(38),
    CardNumber TEXT(20),
    CardExpiryDate DATETIME,
    LastName TEXT(100),
    FirstName TEXT(100),
    DateOfBirth TEXT(20),
    UserLanguage TEXT(10),
    BeginDate DATETIME,
    EndDate DATETIME,
    StateID INTEGER,
    HolidaySchemeID INTEGER
);

CREATE TABLE DriverImports (
    ImportID INTEGER NOT NULL CONSTRAINT PK_DriverImports PRIMARY KEY,
    FK_UserID INTEGER NOT NULL,
    CardReadingDate DATETIME,
    FirstActivityDate DATETIME,
    LastActivityDate DATETIME
);

CREATE TABLE DriverWorkingDays (
    RecID INTEGER NOT NULL CONSTRAINT PK_DriverWorkingDays PRIMARY KEY,
    FK_UserID INTEGER NOT NULL,
    ImportID INTEGER,
    Datum DATETIME,
    Distance INTEGER,
    PresenceCounter INTEGER
);

CREATE TABLE DriverActivities (
    RecID INTEGER NOT NULL CONSTRAINT PK_DriverActivities PRIMARY KEY,
    FK_UserID INTEGER NOT NULL,
    ImportID INTEGER,
    Zeit DATETIME,
    Datum DATETIME,
    TatArt INTEGER,
    TatArtOrgin INTEGER,
    TatArtID INTEGER,
    KStat INTEGER,
    Platz TEXT(5),
    OdoMeterValueMidnight INTEGER,
    CopyState INTEGER,
    ActivityComment TEXT(255),
    LastChange DATETIME,
    TimeFormat INTEGER,
    TimeZoneOffset INTEGER
);

CREATE TABLE DriverVehicles (
    RecID INTEGER NOT NULL CONSTRAINT PK_DriverVehicles PRIMARY KEY,
    FK_UserID INTEGER NOT NULL,
    ImportID INTEGER,
    VuFirstUse DATETIME,
    VuLastUse DATETIME,
    VuOdometerBegin INTEGER,
    VuOdometerEnd INTEGER,
    VuRegistrationNationShort TEXT(5),
    VuRegistrationNumber TEXT(20)
);

-- Vehicle units
CREATE TABLE VIN (
    VIN_ID INTEGER NOT NULL CONSTRAINT PK_VIN PRIMARY KEY,
    VehicleIdentificationNumber TEXT(17),
    VehicleRegistrationNumber TEXT(20),
    VinAlias TEXT(100),
    BeginDate DATETIME,
    EndDate DATETIME,
    VinState INTEGER,
    IsActive INTEGER,
    VinDescription TEXT(255)
);

CREATE TABLE VIN_History (
    HistoryID INTEGER NOT NULL CONSTRAINT PK_VIN_History PRIMARY KEY,
    VIN_ID INTEGER NOT NULL,
    VinState INTEGER,
    BeginDate DATETIME,
    EndDate DATETIME
);

CREATE TABLE PRDT_Overview (
    OverviewID INTEGER NOT NULL CONSTRAINT PK_PRDT_Overview PRIMARY KEY,
    VIN_ID INTEGER NOT NULL,
    DownloadTime DATETIME,
    CompanyName TEXT(100)
);

CREATE TABLE PRDT_Activities (
    PRDT_ID INTEGER NOT NULL CONSTRAINT PK_PRDT_Activities PRIMARY KEY,
    VIN_ID INTEGER NOT NULL,
    ActivityDate DATETIME,
    OdoMeterValueMidnight INTEGER
);

CREATE TABLE PRDT_ActivityChanges (
    RecID INTEGER NOT NULL CONSTRAINT PK_PRDT_ActivityChanges PRIMARY KEY,
    PRDT_ID INTEGER NOT NULL,
    VIN_ID INTEGER NOT NULL,
    Zeit DATETIME,
    TatArt INTEGER,
    KStat INTEGER,
    Platz TEXT(5)
);

CREATE TABLE VuCardIW (
    RecordID INTEGER NOT NULL CONSTRAINT PK_VuCardIW PRIMARY KEY,
    PRDT_ID INTEGER NOT NULL,
    VIN_ID INTEGER NOT NULL,
    HolderSurname TEXT(100),
    HolderFirstNames TEXT(100),
    CardNumber TEXT(20),
    CardInsertionTime DATETIME,
    OdometerAtInsertion INTEGER
);

CREATE TABLE VuPlaceDailyWorkPeriod (
    RecordID INTEGER NOT NULL CONSTRAINT PK_VuPlaceDailyWorkPeriod PRIMARY KEY,
    PRDT_ID INTEGER NOT NULL,
    VIN_ID INTEGER NOT NULL,
    EntryTime DATETIME,
    VehicleOdometerValue INTEGER
);

-- Company cards
CREATE TABLE CompanyCards (
    CardID INTEGER NOT NULL CONSTRAINT PK_CompanyCards PRIMARY KEY,
    CardChipIC TEXT(50),
    CardNumber TEXT(20),
    CardIssuingMemberState INTEGER,
    CardIssuingAuthorityName TEXT(100),
    CardIssueDate DATETIME,
    CardValidityBegin DATETIME,
    CardExpiryDate DATETIME,
    CompanyName TEXT(100),
    CompanyAddress TEXT(255),
    CardHolderPreferredLanguage TEXT(10)
);

CREATE TABLE CompanyCardImports (
    ImportID INTEGER NOT NULL CONSTRAINT PK_CompanyCardImports PRIMARY KEY,
    CardNumber TEXT(20),
    ImportTime DATETIME
);

-- Holiday calendars and special days: a calendar (one community) with its years and their days,
-- the drivers' special days and their types (filled below when the table is created).
CREATE TABLE HolidaySchemes (
    SchemeID INTEGER NOT NULL CONSTRAINT PK_HolidaySchemes PRIMARY KEY,
    SchemeDescription TEXT(100),
    SchemeVersion TEXT(20),
    CountryCode TEXT(10),
    CountryName TEXT(100),
    RegionCode TEXT(10),
    RegionName TEXT(100),
    ComunityCode TEXT(100),
    ComunityName TEXT(100),
    CreateDate DATETIME,
    ChangeDate DATETIME,
    SchemeSource TEXT(255),
    ChangeText TEXT(255),
    SchemeComment TEXT(255),
    CONSTRAINT UQ_HolidaySchemes_Place UNIQUE (CountryName, RegionName, ComunityName)
);

CREATE TABLE HolidayYears (
    YearID INTEGER NOT NULL CONSTRAINT PK_HolidayYears PRIMARY KEY,
    SchemeID INTEGER NOT NULL,
    HolidayYear INTEGER
);

CREATE TABLE HolidayDays (
    DayID INTEGER NOT NULL CONSTRAINT PK_HolidayDays PRIMARY KEY,
    YearID INTEGER NOT NULL,
    HolidayDate DATETIME,
    NameDE TEXT(100),
    NameFR TEXT(100),
    Share DOUBLE
);

CREATE TABLE SpecialDays (
    SpecialDayID INTEGER NOT NULL CONSTRAINT PK_SpecialDays PRIMARY KEY,
    UserID INTEGER NOT NULL,
    HolidayID INTEGER,
    SpecialDayTypeID INTEGER,
    StartDate DATETIME,
    EndDate DATETIME,
    StartTime TEXT(6),
    EndTime TEXT(6),
    Duration TEXT(6),
    IsFullDay INTEGER,
    IsActive INTEGER,
    SeriesIndex INTEGER,
    SpecialDayComment TEXT(255)
);

CREATE TABLE SpecialDayTypes (
    TypeID INTEGER NOT NULL CONSTRAINT PK_SpecialDayTypes PRIMARY KEY,
    DescriptionDE TEXT(100),
    DescriptionFR TEXT(100),
    Is26WeekRelevant INTEGER,
    IsWork INTEGER
);

INSERT INTO SpecialDayTypes (TypeID, DescriptionDE, DescriptionFR, Is26WeekRelevant, IsWork) VALUES (11, 'Ferien', 'Vacances', 1, 0);
INSERT INTO SpecialDayTypes (TypeID, DescriptionDE, DescriptionFR, Is26WeekRelevant, IsWork) VALUES (12, 'Krankheit', 'Maladie', 1, 0);
INSERT INTO SpecialDayTypes (TypeID, DescriptionDE, DescriptionFR, Is26WeekRelevant, IsWork) VALUES (13, 'Unfall', 'Accident', 1, 0);
INSERT INTO SpecialDayTypes (TypeID, DescriptionDE, DescriptionFR, Is26WeekRelevant, IsWork) VALUES (14, 'Todesfall', 'Deuil', 1, 0);
INSERT INTO SpecialDayTypes (TypeID, DescriptionDE, DescriptionFR, Is26WeekRelevant, IsWork) VALUES (15, 'Militärdienst', 'Service militaire', 1, 1);
INSERT INTO SpecialDayTypes (TypeID, DescriptionDE, DescriptionFR, Is26WeekRelevant, IsWork) VALUES (16, 'Weiterbildung', 'Formation continue', 1, 1);
INSERT INTO SpecialDayTypes (TypeID, DescriptionDE, DescriptionFR, Is26WeekRelevant, IsWork) VALUES (17, 'Kompensation Nachtarbeit', 'Compensation travail de nuit', 0, 0);
INSERT INTO SpecialDayTypes (TypeID, DescriptionDE, DescriptionFR, Is26WeekRelevant, IsWork) VALUES (20, 'Feiertag', 'Jour férié', 1, 0);
-- Licence and activation: the customer data of the activation, one row
CREATE TABLE Activation (
    InstallationNumber TEXT(50),
    SerialNumber TEXT(50),
    UserName TEXT(100),
    Parameter TEXT(100),
    FirstName TEXT(100),
    LastName TEXT(100),
    CompanyName TEXT(100),
    City TEXT(100),
    PostalCode TEXT(20),
    Country TEXT(100),
    Email TEXT(255),
    ClientLanguage TEXT(50),
    NewsLetter INTEGER
);
