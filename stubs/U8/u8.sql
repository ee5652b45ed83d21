-- The two tables of the U8 database that TaskMessagePush reads, for the SQLite replacement behind stubs/U8/OleDb.cs.
CREATE TABLE UserHrPersonContro (cPsn_num TEXT, cuser_id TEXT);
CREATE TABLE VouchAPPMappingTable (cBizObjectID TEXT, ProcessAppID TEXT);
