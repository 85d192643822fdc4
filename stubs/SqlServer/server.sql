-- Data of the SQL Server stand-in: a server with memory-optimized tables.
-- Each database is an attached SQLite schema; its sys. views are plain tables in it.
-- master also holds the server-wide catalog and the logins.
ATTACH DATABASE ':memory:' AS master;
ATTACH DATABASE ':memory:' AS tempdb;
ATTACH DATABASE ':memory:' AS InMemSales;
ATTACH DATABASE ':memory:' AS InMemOrders;
ATTACH DATABASE ':memory:' AS Archive;

CREATE TABLE master.logins (name TEXT, password TEXT);
INSERT INTO master.logins VALUES ('memcheck', 'M3mCheck!');

CREATE TABLE master.databases (name TEXT, database_id INTEGER, create_date TEXT, state_desc TEXT);
INSERT INTO master.databases VALUES
    ('master', 1, '2003-04-08 09:13:36', 'ONLINE'),
    ('tempdb', 2, '2026-12-01 08:00:00', 'ONLINE'),
    ('InMemSales', 5, '2025-03-10 10:20:30', 'ONLINE'),
    ('InMemOrders', 6, '2025-06-01 12:00:00', 'ONLINE'),
    ('Archive', 7, '2024-01-15 09:00:00', 'ONLINE'),
    ('LegacyStore', 8, '2019-11-02 17:45:00', 'OFFLINE');
CREATE VIEW master.sysdatabases AS SELECT name, database_id AS dbid, create_date AS crdate FROM databases;

-- 16 GB of physical memory, 4 GB of it available.
CREATE TABLE master.dm_os_sys_memory (total_physical_memory_kb INTEGER, available_physical_memory_kb INTEGER);
INSERT INTO master.dm_os_sys_memory VALUES (16777216, 4194304);

CREATE TABLE master.tables (object_id INTEGER, name TEXT, is_memory_optimized INTEGER, durability INTEGER, durability_desc TEXT);
CREATE TABLE tempdb.tables (object_id INTEGER, name TEXT, is_memory_optimized INTEGER, durability INTEGER, durability_desc TEXT);

-- InMemSales: Customers (two hash indexes, one range index) and SalesOrders are memory-optimized,
-- Regions is not.
CREATE TABLE InMemSales.tables (object_id INTEGER, name TEXT, is_memory_optimized INTEGER, durability INTEGER, durability_desc TEXT);
INSERT INTO InMemSales.tables VALUES
    (101, 'Customers', 1, 0, 'SCHEMA_AND_DATA'),
    (102, 'SalesOrders', 1, 1, 'SCHEMA_ONLY'),
    (103, 'Regions', 0, 0, 'SCHEMA_AND_DATA');
CREATE TABLE InMemSales.indexes (object_id INTEGER, index_id INTEGER, name TEXT, type_desc TEXT);
INSERT INTO InMemSales.indexes VALUES
    (101, 1, 'PK_Customers', 'NONCLUSTERED HASH'),
    (101, 2, 'IX_Customers_Email', 'NONCLUSTERED HASH'),
    (101, 3, 'IX_Customers_Name', 'NONCLUSTERED'),
    (102, 1, 'PK_SalesOrders', 'NONCLUSTERED HASH'),
    (103, 1, 'PK_Regions', 'CLUSTERED');
CREATE TABLE InMemSales.hash_indexes (object_id INTEGER, index_id INTEGER, name TEXT, bucket_count INTEGER);
INSERT INTO InMemSales.hash_indexes VALUES
    (101, 1, 'PK_Customers', 1024),
    (101, 2, 'IX_Customers_Email', 2048),
    (102, 1, 'PK_SalesOrders', 4096);
-- Rows with a negative object_id belong to the system and have no name.
CREATE TABLE InMemSales.dm_db_xtp_table_memory_stats (object_id INTEGER, memory_allocated_for_table_kb INTEGER, memory_used_by_table_kb INTEGER, memory_allocated_for_indexes_kb INTEGER, memory_used_by_indexes_kb INTEGER);
INSERT INTO InMemSales.dm_db_xtp_table_memory_stats VALUES
    (101, 2048, 1536, 1024, 512),
    (102, 4096, 3072, 2048, 1024),
    (-1, 512, 256, 0, 0),
    (-2, 1024, 768, 512, 256);
CREATE TABLE InMemSales.dm_db_xtp_hash_index_stats (object_id INTEGER, index_id INTEGER, total_bucket_count INTEGER, empty_bucket_count INTEGER, avg_chain_length INTEGER, max_chain_length INTEGER);
INSERT INTO InMemSales.dm_db_xtp_hash_index_stats VALUES
    (101, 1, 1024, 256, 2, 5),
    (101, 2, 2048, 1536, 1, 3),
    (102, 1, 4096, 1024, 3, 8);
CREATE TABLE InMemSales.dm_db_xtp_index_stats (object_id INTEGER, index_id INTEGER, scans_started INTEGER, scans_retries INTEGER, rows_returned INTEGER, rows_touched INTEGER);
INSERT INTO InMemSales.dm_db_xtp_index_stats VALUES
    (101, 1, 120, 0, 1000, 1200),
    (101, 2, 45, 1, 300, 350),
    (101, 3, 80, 2, 640, 700),
    (102, 1, 10, 0, 50, 60);

-- InMemOrders: one memory-optimized table with one hash index.
CREATE TABLE InMemOrders.tables (object_id INTEGER, name TEXT, is_memory_optimized INTEGER, durability INTEGER, durability_desc TEXT);
INSERT INTO InMemOrders.tables VALUES (201, 'OrderLines', 1, 0, 'SCHEMA_AND_DATA');
CREATE TABLE InMemOrders.indexes (object_id INTEGER, index_id INTEGER, name TEXT, type_desc TEXT);
INSERT INTO InMemOrders.indexes VALUES (201, 1, 'PK_OrderLines', 'NONCLUSTERED HASH');
CREATE TABLE InMemOrders.hash_indexes (object_id INTEGER, index_id INTEGER, name TEXT, bucket_count INTEGER);
INSERT INTO InMemOrders.hash_indexes VALUES (201, 1, 'PK_OrderLines', 8192);
CREATE TABLE InMemOrders.dm_db_xtp_table_memory_stats (object_id INTEGER, memory_allocated_for_table_kb INTEGER, memory_used_by_table_kb INTEGER, memory_allocated_for_indexes_kb INTEGER, memory_used_by_indexes_kb INTEGER);
INSERT INTO InMemOrders.dm_db_xtp_table_memory_stats VALUES
    (201, 8192, 6144, 1024, 768),
    (-1, 256, 128, 0, 0);
CREATE TABLE InMemOrders.dm_db_xtp_hash_index_stats (object_id INTEGER, index_id INTEGER, total_bucket_count INTEGER, empty_bucket_count INTEGER, avg_chain_length INTEGER, max_chain_length INTEGER);
INSERT INTO InMemOrders.dm_db_xtp_hash_index_stats VALUES (201, 1, 8192, 4096, 2, 6);
CREATE TABLE InMemOrders.dm_db_xtp_index_stats (object_id INTEGER, index_id INTEGER, scans_started INTEGER, scans_retries INTEGER, rows_returned INTEGER, rows_touched INTEGER);
INSERT INTO InMemOrders.dm_db_xtp_index_stats VALUES (201, 1, 30, 0, 900, 950);

-- Archive: disk-based tables only.
CREATE TABLE Archive.tables (object_id INTEGER, name TEXT, is_memory_optimized INTEGER, durability INTEGER, durability_desc TEXT);
INSERT INTO Archive.tables VALUES (301, 'OldInvoices', 0, 0, 'SCHEMA_AND_DATA');
