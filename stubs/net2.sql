-- Sample Net2 site for the stand-in client library: the tables that the program's SQL reads,
-- the stand-in's own (operators, doors, events, door openings), and a small site.
CREATE TABLE Version (ApplicationVersion TEXT, InstallDate DATETIME);
INSERT INTO Version VALUES ('4.17.2010', '2019-03-01 10:00:00'), ('4.19.3120', '2021-06-15 09:00:00');

-- OperatorLevel 0 is an administrator; negative ids are built-in accounts.
CREATE TABLE Operators (OperatorID INTEGER PRIMARY KEY, OperatorName TEXT, Password TEXT, OperatorLevel INTEGER);
INSERT INTO Operators VALUES (-1, 'System engineer', 'engineer', 0), (1, 'Admin', 'admin', 0), (2, 'Attendant', 'attendant', 2);

CREATE TABLE AccessLevels (AccessLevelID INTEGER PRIMARY KEY, AccessLevelName TEXT);
INSERT INTO AccessLevels VALUES (1, 'Car park'), (2, 'Office');
CREATE TABLE Departments (DepartmentID INTEGER PRIMARY KEY, DepartmentName TEXT);
INSERT INTO Departments VALUES (1, 'Visitors'), (2, 'Staff');

-- A counter is a user with surname _counter: Telephone holds the count, Fax the maximum.
CREATE TABLE Users (UserID INTEGER PRIMARY KEY, AccessLevelID INTEGER, DepartmentID INTEGER, AntiPassbackUser BOOLEAN,
  AlarmUser BOOLEAN, FirstName TEXT, MiddleName TEXT, Surname TEXT, Telephone TEXT, Extension TEXT, PIN TEXT,
  ActivationDate DATETIME, Active BOOLEAN, Fax TEXT, ExpiryDate DATETIME, Field1_100 TEXT);
INSERT INTO Users VALUES
  (10, 1, 1, 0, 0, 'Visitors', '', '_counter', '3', '', '', '2021-01-01 00:00:00', 1, '50', '2099-12-31 00:00:00', ''),
  (11, 1, 2, 0, 0, 'Staff', '', '_counter', '12', '', '', '2021-01-01 00:00:00', 0, '40', '2099-12-31 00:00:00', 'CntrUsr_Marker'),
  (12, 1, 2, 0, 0, 'Old', '', '_counter', '0', '', '', '2021-01-01 00:00:00', 0, '10', '2099-12-31 00:00:00', ''),
  (20, 2, 2, 0, 0, 'John', '', 'Smith', '01234 567890', '', '1234', '2021-01-01 00:00:00', 1, '', '2099-12-31 00:00:00', '');
CREATE VIEW UsersEx AS SELECT u.*, a.AccessLevelName, d.DepartmentName FROM Users u
  LEFT JOIN AccessLevels a ON a.AccessLevelID = u.AccessLevelID LEFT JOIN Departments d ON d.DepartmentID = u.DepartmentID;

-- Areas: 1 the car park, 2 the office, 1000000 the outside world.
CREATE TABLE AreasEx (AreaId INTEGER PRIMARY KEY, AreaName TEXT);
INSERT INTO AreasEx VALUES (1, 'Car park'), (2, 'Office'), (1000000, 'Outside world');
CREATE TABLE AccessLevelMembers (AccessLevelId INTEGER, AreaId INTEGER, TimeZoneId INTEGER);
INSERT INTO AccessLevelMembers VALUES (1, 1, 1), (2, 2, 1);

-- Door 1001 leads from outside into the car park, door 1002 from the car park into the office.
-- Sub-address 0 names the door, 1 and 2 are its readers; Areas names the readers by peripheral id.
CREATE TABLE PeripheralNames (PeripheralId INTEGER, SerialNumber INTEGER, SubAddress INTEGER, PeripheralName TEXT);
INSERT INTO PeripheralNames VALUES (100, 1001, 0, 'Car park gate'), (101, 1001, 1, 'Gate entry reader'),
  (102, 1001, 2, 'Gate exit reader'), (200, 1002, 0, 'Office door'), (201, 1002, 1, 'Office reader'),
  (202, 1002, 2, 'Office exit reader');
CREATE TABLE Areas (AreaId INTEGER PRIMARY KEY, AreaName TEXT);
INSERT INTO Areas VALUES (101, 'Gate entry reader'), (102, 'Gate exit reader'), (201, 'Office reader'), (202, 'Office exit reader');
CREATE TABLE AreaGateways (PeripheralId INTEGER, ToAreaId INTEGER);
INSERT INTO AreaGateways VALUES (101, 1), (102, 1000000), (201, 2), (202, 1);
CREATE TABLE ReaderConfiguration (PeripheralId INTEGER, ReaderTypeId INTEGER, DefaultModeId INTEGER);
INSERT INTO ReaderConfiguration VALUES (101, 1, 1), (102, 1, 1), (201, 1, 1), (202, 1, 1);

CREATE TABLE Doors (Address INTEGER PRIMARY KEY, DoorOpenTime INTEGER);
INSERT INTO Doors VALUES (1001, 5), (1002, 7);
CREATE TABLE DoorOpenings (OpenedAt DATETIME DEFAULT CURRENT_TIMESTAMP, Address INTEGER, Relay INTEGER, Action INTEGER,
  OpenTime INTEGER, Options INTEGER);
CREATE TABLE Events (EventID INTEGER PRIMARY KEY, EventDate DATETIME DEFAULT CURRENT_TIMESTAMP, EventType TEXT,
  EventSubType TEXT, Address INTEGER, SubAddress INTEGER, UserID TEXT, CardNo INTEGER, EventDetail TEXT,
  LinkedEventID INTEGER, IOBoardID INTEGER, InputID INTEGER, OutputID INTEGER);
