/* Stand-in for the iSeries client library (dbexpca400), built on SQLite: the numbers it shares with Elrevia.Data (Enums.cs). */
#ifndef DBEXPCA400_H
#define DBEXPCA400_H

/* Status codes: the same numbers as Elrevia.Data.Common.BdpError; 14 is this library's "SQL error" (text via
   ConGetConnError / CmdGetError). */
#define DBX_OK            0
#define DBX_NOMEMORY      1
#define DBX_INVALIDHNDL   3
#define DBX_NOTSUPPORTED  5
#define DBX_INVALIDPARAM  7
#define DBX_EOF          10
#define DBX_SQLERROR     14

/* Elrevia.Data.Common.BdpType (types, then subtypes) */
enum {
	BDP_UNKNOWN = 0, BDP_STRING = 1, BDP_BOOLEAN = 2, BDP_INT16 = 3, BDP_INT32 = 4, BDP_INT64 = 5, BDP_FLOAT = 6,
	BDP_DOUBLE = 7, BDP_DECIMAL = 8, BDP_BCD = 9, BDP_DATE = 10, BDP_TIME = 11, BDP_DATETIME = 12, BDP_BINARY = 13,
	BDP_VARBINARY = 14, BDP_BLOB = 15, BDP_BYTEA = 16, BDP_VARBYTEA = 17,
	BDP_FIXED = 30, BDP_HBINARY = 31, BDP_HMEMO = 32
};

/* Elrevia.Data.Schema.MetaDataType, TableType flags and IndexType values */
enum { MD_TABLE = 1, MD_COLUMN = 2, MD_INDEX = 3, MD_PRIMARYKEY = 4, MD_PROCEDURE = 5, MD_PROCPARAMS = 6 };
enum { TT_TABLE = 1, TT_VIEW = 2, TT_SYSTABLE = 4, TT_SYNONYM = 8 };
enum { IT_ALL = 0, IT_PRIMARYKEY = 1, IT_FOREIGNKEY = 2, IT_INDEX = 4, IT_UNIQUE = 8 };

/* ConTransact modes */
enum { DBX_TX_BEGIN = 1, DBX_TX_COMMIT = 2, DBX_TX_ROLLBACK = 5 };

/* The data folder for the system name "*": this variable, else the folder "data" beside the library file. */
#define DBX_DATA_ENV "DBEXPCA400_DATA"

/* The flat API (ConXxx, CmdXxx, CurXxx, MetXxx) is declared on the caller's side in 002's BdpiSeries.cs; every
   function returns one of the status codes above. */

#endif
