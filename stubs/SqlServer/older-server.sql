-- Data of the SQL Server stand-in: an older server whose sys.tables has no is_memory_optimized
-- column, as before memory-optimized tables existed.
ATTACH DATABASE ':memory:' AS master;
ATTACH DATABASE ':memory:' AS Inventory;

CREATE TABLE master.logins (name TEXT, password TEXT);
INSERT INTO master.logins VALUES ('memcheck', 'M3mCheck!');

CREATE TABLE master.databases (name TEXT, database_id INTEGER, create_date TEXT, state_desc TEXT);
INSERT INTO master.databases VALUES
    ('master', 1, '2003-04-08 09:13:36', 'ONLINE'),
    ('Inventory', 5, '2012-05-20 14:00:00', 'ONLINE');
CREATE VIEW master.sysdatabases AS SELECT name, database_id AS dbid, create_date AS crdate FROM databases;

CREATE TABLE master.tables (object_id INTEGER, name TEXT);
CREATE TABLE Inventory.tables (object_id INTEGER, name TEXT);
INSERT INTO Inventory.tables VALUES (101, 'Products');
