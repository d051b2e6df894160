/*
 * Implements a read-only, unidirectional dataset that runs SQL, table reads, stored procedures or
 * schema queries through native command and cursor handles obtained from a TSQLConnection. Opening
 * goes through OpenCursor, then SetPrepared(true), PrepareStatement and CheckStatement, which
 * build the command handle and the native SQL. InternalOpen then calls ExecuteStatement to obtain
 * FSQLCursor, field definitions are read column by column, and GetRecord and GetFieldData pull
 * each row from the cursor on demand. SetSchemaInfo switches execution to metadata cursors opened
 * by OpenSchema. Parameters come from SQL parsing, stored procedure metadata or a master data
 * source, and FreeCursor, CloseStatement and FreeStatement tear the native state down in that
 * order. Native status codes go through Check and SQLError, which compose the message, remember it
 * in FLastError and raise.
 */
using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.SqlExpr
{
    /// <summary>
    /// Holds the native command and cursor handles together with the SQL text, parameters, index
    /// metadata and the blob and calculated-field buffers that depend on them. Most of this state
    /// is reset through FreeStatement and PropertyChanged, so a changed property does not run
    /// against a command prepared for the old one.
    /// </summary>
    public class TCustomSQLDataSet : Elrevia.Vcl.Db.TDataSet
    {
        /// <summary>
        /// Managed scratch array. InitBuffers resizes it to MaxBlobSize kilobytes,
        /// SetCurrentBlobSize resizes it to the current blob length, and FreeBuffers replaces it
        /// with an empty array.
        /// </summary>
        internal byte[] FBlobBuffer;
        /// <summary>
        /// Unmanaged block of CalcFieldsSize bytes taken from FBufferList. Each calculated field
        /// owns a flag byte at its Offset followed by DataSize data bytes; SetFieldData writes them
        /// and GetCalculatedField reads them.
        /// </summary>
        internal IntPtr FCalcFieldsBuffer;
        internal bool FCheckRowsAffected;
        /// <summary>
        /// Set only when GetConnectionForStatement returns a connection with FIsCloned.
        /// FreeStatement frees it, and GetInternalConnection prefers it over FSQLConnection for
        /// option and metadata calls.
        /// </summary>
        internal TSQLConnection FClonedConnection;
        internal string FCommandText;
        internal TSQLCommandType FCommandType;
        /// <summary>
        /// Length last passed to SetCurrentBlobSize. GetFieldData and GetBlobFieldData read it
        /// after SqlExpr.Unit.GetBlobSize to decide whether a blob read takes place.
        /// </summary>
        internal uint FCurrentBlobSize;
        internal Elrevia.Vcl.Db.TDataLink FDataLink;
        internal string FDesignerData;
        /// <summary>
        /// When true, SetPrepared keeps the cursor, and ExecuteStatement fetches the next result
        /// set of the existing command instead of binding parameters and executing again.
        /// </summary>
        internal bool FGetNextRecordSet;
        internal Elrevia.Vcl.Db.TIndexDefs FIndexDefs;
        /// <summary>
        /// Makes AddIndexDefs query index metadata once per load cycle. ClearIndexDefs resets it.
        /// CannotLoadIndexDefs sets it without a query, and so does AddIndexDefs when GetMetadata
        /// is false.
        /// </summary>
        internal bool FIndexDefsLoaded;
        /// <summary>
        /// Text of the last composed error. SQLError stores it before raising and reuses it when a
        /// later failure produces no message of its own. CheckPrepareError replays it through
        /// exceptUseLast, and CheckStatement clears it.
        /// </summary>
        internal string FLastError;
        /// <summary>
        /// Zero means not yet set, so SetConnection reads the BlobSize connection parameter. -1
        /// records that the parameter was absent or not an integer. A positive value sizes the blob
        /// buffer in kilobytes in InitBuffers.
        /// </summary>
        internal int FMaxBlobSize;
        /// <summary>
        /// Computed in InternalInitFieldDefs as the column count plus the lengths of the columns
        /// that are wider than the running total.
        /// </summary>
        internal uint FMaxColSize;
        /// <summary>
        /// The SQL actually sent to the server. CheckStatement fills it from CommandText when it is
        /// still unset, and the parser in SetParamsFromSQL rewrites it. PropertyChanged and
        /// SetFCommandText clear it so that it is rebuilt.
        /// </summary>
        internal string FNativeCommand;
        internal bool FGetMetadata;
        internal bool FNumericMapping;
        internal bool FParamCheck;
        /// <summary>
        /// -1 marks the count as unknown. CloseStatement and FreeStatement reset it to -1, and
        /// GetParamCount derives a count from FParams while it is -1.
        /// </summary>
        internal int FParamCount;
        internal Elrevia.Vcl.Db.TParams FParams;
        internal bool FPrepared;
        /// <summary>
        /// List of SPParamDesc entries that describe the stored-procedure parameters. GetProcParams
        /// loads it lazily and SetParamsFromProcedure rebuilds it.
        /// </summary>
        internal Elrevia.Vcl.Classes.TList FProcParams;
        /// <summary>
        /// Cached record count. -1 makes GetRecordCount run a count query; ExecuteStatement and
        /// PropertyChanged reset it to -1.
        /// </summary>
        internal int FRecords;
        /// <summary>
        /// Cached rows-affected figure. SetPrepared sets it to -1 before preparing and
        /// InternalExecSQL sets it to 0. GetRowsAffected returns it unchanged only while it is
        /// positive.
        /// </summary>
        internal int FRowsAffected;
        internal TSQLSchemaInfo FSchemaInfo;
        internal string FSortFieldNames;
        /// <summary>
        /// Native command handle; IntPtr.Zero means that no command exists. CheckStatement creates
        /// it and FreeStatement releases it.
        /// </summary>
        internal IntPtr FSQLCommand;
        internal TSQLConnection FSQLConnection;
        /// <summary>
        /// Native cursor handle. IsCursorOpen reports the dataset as open exactly when this is
        /// non-zero, and FreeCursor releases it.
        /// </summary>
        internal IntPtr FSQLCursor;
        /// <summary>
        /// Set by CheckStatement and ExecuteStatement and cleared by FreeCursor and InternalOpen's
        /// no-cursor path. CloseStatement closes the native command only while this is true.
        /// </summary>
        internal bool FStatementOpen;
        /// <summary>
        /// When positive, CheckStatement passes it to each new command as eCommTransactionID.
        /// </summary>
        internal short FTransactionLevel;
        internal string FSchemaName;
        /// <summary>
        /// Allocator that owns FCalcFieldsBuffer. InitBuffers allocates from it and FreeBuffers
        /// returns the block to it.
        /// </summary>
        internal Elrevia.Vcl.Db.TDBBufferList FBufferList;


        /// <summary>
        /// Returns true when every name in FieldNames resolves through FindField. ExtractFieldName
        /// advances Pos from 1 along the string, and the loop stops at the first name that does not
        /// resolve. A null or empty string skips the loop and yields true.
        /// </summary>
        internal bool CheckFieldNames([In] String FieldNames)
        {
            bool Result = true;
            string sFields = FieldNames;
            int Pos = 1;
            while (Result && (Pos <= (sFields?.Length ?? 0)))
            {
                Result = this.FindField(Elrevia.Vcl.Db.Unit.ExtractFieldName(sFields, ref Pos)) != null;
            }
            return Result;
        } // TCustomSQLDataSet.CheckFieldNames

        /// <summary>
        /// Delegates to the connection when one is attached. Without a connection, only eConnect
        /// and eReconnect raise SMissingSQLConnection; any other flag returns without effect.
        /// </summary>
        internal void CheckConnection(EConnectFlag eFlag)
        {
            if (this.FSQLConnection != null)
                this.FSQLConnection.CheckConnection(eFlag);
            else if ((eFlag == EConnectFlag.eConnect) || (eFlag == EConnectFlag.eReconnect))
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SMissingSQLConnection"), null);
        } // TCustomSQLDataSet.CheckConnection

        /// <summary>
        /// Adds detail-link parameters through AddParamSQLForDetail only when Pos finds no '?'
        /// marker in the SQL and finds "select" in its lowercased form. SQL that already has
        /// markers, or contains no select, is returned as it is.
        /// </summary>
        internal string CheckDetail([In] String SQL)
        {
            string Result;
            if ((Elrevia.Delphi.System.Unit.Pos("?", SQL) == 0) && (Elrevia.Delphi.System.Unit.Pos("select", Elrevia.Vcl.SysUtils.Unit.LowerCase(SQL)) > 0))
                Result = Elrevia.Vcl.DBCommon.Unit.AddParamSQLForDetail(this.Params, SQL, true, "");
            else
                Result = SQL;
            return Result;
        } // TCustomSQLDataSet.CheckDetail

        /// <summary>
        /// Creates a fresh native command on the connection chosen by GetConnectionForStatement,
        /// releasing any earlier command first. With ForSchema true it stops after the connection
        /// checks, because OpenSchema works through metadata calls rather than a command. Otherwise
        /// it requires CommandText, applies the rowset size and transaction options, and fills
        /// FNativeCommand if it is still unset.
        /// </summary>
        internal void CheckStatement(bool ForSchema = false)
        {
            // Cleared so that a message from an earlier failure is not reused by SQLError for this
            // statement.
            FLastError = "";
            TSQLConnection Conn;
            // Default rowset size, used when the RowsetSize connection parameter is absent or not
            // an integer.
            int BSz = 20;
            if (this.FSQLConnection == null)
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SMissingSQLConnection"), null);
            // The connection may differ from FSQLConnection; the command is created on Conn, so
            // Conn is the one whose state matters from here on.
            Conn = this.FSQLConnection.GetConnectionForStatement();
            // A cloned connection is remembered so that FreeStatement can free it and
            // GetInternalConnection can route option and metadata calls to it.
            if (Conn.FIsCloned)
                this.FClonedConnection = Conn;
            // Connection parameters are reloaded from the ini source before each statement when
            // the connection asks for it.
            if (Conn.LoadParamsOnConnect)
                Conn.LoadParamsFromIniFile("");
            // Any earlier command is released first, because getSQLCommand below overwrites
            // FSQLCommand and the old handle would otherwise be lost.
            if (this.FSQLCommand != IntPtr.Zero)
                this.FreeStatement();
            // A connection object with no native connection handle cannot create commands, so
            // SDatabaseOpen is raised before any native call.
            if (Conn.Connection == IntPtr.Zero)
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDatabaseOpen"), this);
            if (!ForSchema)
            {
                string SQL = this.FCommandText;
                // An empty CommandText is rejected for statement work; schema mode skips this test
                // because it has no SQL text.
                if ((SQL?.Length ?? 0) == 0)
                    Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SEmptySQLStatement"), this);
                // getSQLCommand writes the new handle straight into FSQLCommand. A non-zero status
                // raises through Check before any option is set on the handle.
                this.Check(Elrevia.Vcl.DBXpress.Unit.ISQLConnection_getSQLCommand(Conn.Connection, out this.FSQLCommand), TSQLExceptionType.exceptCommand);
                // Example: a RowsetSize value of " 50 " is trimmed and parsed to 50; a value of
                // "abc" makes StrToInt throw, and the catch restores 20.
                if (Elrevia.Delphi.System.Unit.bgv(this.FSQLConnection.Params.get_Values("RowsetSize"), "") != 0)
                {
                    try
                    {
                        BSz = Elrevia.Vcl.SysUtils.Unit.StrToInt(Elrevia.Vcl.SysUtils.Unit.Trim(this.FSQLConnection.Params.get_Values("RowsetSize")));
                    }
                    catch (System.Exception ex)
                    {
                        // Objects thrown from other runtimes that are not Exception instances
                        // arrive wrapped in RuntimeWrappedException, so the wrapped object is
                        // taken out. It is stored in bfr while the handler runs and then cleared,
                        // and the parse failure is not rethrown.
                        object obj = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
                        Elrevia.Delphi.System.Unit.bfr = obj;
                        BSz = 20;
                        Elrevia.Delphi.System.Unit.bfr = null;
                    }
                }
                // The option is set even when the parameter was missing, so every new command
                // carries a rowset size.
                Elrevia.Vcl.DBXpress.Unit.ISQLCommand_SetOption(this.FSQLCommand, Elrevia.Vcl.DBXpress.TSQLCommandOption.eCommRowsetSize, BSz);
                this.FStatementOpen = true;
                // Only a positive level is passed; with zero or a negative level,
                // eCommTransactionID is not set on the command.
                if (this.FTransactionLevel > 0)
                    Elrevia.Vcl.DBXpress.Unit.ISQLCommand_SetOption(this.FSQLCommand, Elrevia.Vcl.DBXpress.TSQLCommandOption.eCommTransactionID, this.FTransactionLevel);
                // An FNativeCommand already filled, for example by SetParamsFromSQL, is kept.
                // Otherwise, with parameters, FixParams rewrites CommandText for FParams.Count
                // markers using the connection's quote character; without parameters, the command
                // text is used verbatim.
                if (Elrevia.Delphi.System.Unit.bgv(this.FNativeCommand, "") == 0)
                    if (this.FParams.Count > 0)
                        this.FNativeCommand = SqlExpr.Unit.FixParams(this.CommandText, this.FParams.Count, Conn.GetQuoteChar());
                    else
                        this.FNativeCommand = this.CommandText;
            }
        } // TCustomSQLDataSet.CheckStatement

        /// <summary>
        /// Copies a calculated field out of FCalcFieldsBuffer. The byte at Field.Offset is a
        /// present flag and the data follows it. Example: with DataSize 4, bytes Offset+1 to
        /// Offset+4 land in Buffer[0] to Buffer[3]. A field with FieldNo of 1 or more, or with a
        /// zero flag, returns false and leaves Buffer untouched.
        /// </summary>
        internal bool GetCalculatedField(Elrevia.Vcl.Db.TField Field, ref IntPtr Buffer)
        {
            int I, Idx;
            bool Result = false;
            IntPtr TempBuff = this.FCalcFieldsBuffer;
            if (Field.FieldNo < 1)
            {
                TempBuff = IntPtr.Add(TempBuff, Field.Offset);
                if (Marshal.ReadByte(TempBuff) != 0)
                {
                    I = 1;
                    Idx = Field.DataSize;
                    // A DataSize below 1 copies nothing but still reports the field as present.
                    if (Idx >= I)
                    {
                        do
                        {
                            Marshal.WriteByte(Buffer, I - 1, Marshal.ReadByte(TempBuff, I));
                        }
                        while (I++ != Idx);
                    }
                    Result = true;
                }
            }
            return Result;
        } // TCustomSQLDataSet.GetCalculatedField

        /// <summary>
        /// Builds a probe dataset on the same connection. Its query selects all columns of the
        /// named table under a where clause that is false, so opening it yields field definitions
        /// without rows. Returns null when no table name is found or when the probe fails to open.
        /// A non-null result belongs to the caller, who must free it.
        /// </summary>
        internal TCustomSQLDataSet GetDataSetFromSQL(string TableName)
        {
            TCustomSQLDataSet Result;
            string Quote;
            object Temp;
            // When the bgv test of TableName against "" gives zero, a name is derived by passing
            // GetTableNameFromSQL a select built from the bha slice of CommandText that starts at
            // position 8.
            if (Elrevia.Delphi.System.Unit.bgv(TableName, "") == 0)
            {
                string CommandTail = Elrevia.Delphi.System.Unit.bha(this.CommandText, 8, (this.CommandText?.Length ?? 0) - 7);
                TableName = Elrevia.Vcl.DBCommon.Unit.GetTableNameFromSQL(" select * from " + CommandTail);
            };
            if (Elrevia.Delphi.System.Unit.bgv(TableName, "") == 0)
                Result = null;
            else
            {
                // Created without an owner, so nothing but the caller frees it.
                Result = new TCustomSQLDataSet(null);
                try
                {
                    // Attaching through SetConnection registers the probe as a client of the
                    // connection and picks up the BlobSize parameter, the same as for a normal
                    // dataset.
                    Result.SetConnection(this.SQLConnection);
                    Quote = this.FSQLConnection.GetQuoteChar();
                    // The quote character is placed around the whole table name.
                    Result.CommandText = " select * from " + Quote + TableName + Quote + " where " + " 0 = 1";
                    // Activating runs the full open path of the probe, including prepare and
                    // execute on the server.
                    Result.Active = true;
                }
                catch (System.Exception exception)
                {
                    // Any failure while connecting or opening frees the half-built probe.
                    // FreeAndNil leaves Temp null, so Result becomes null and the exception is not
                    // passed on.
                    object ExceptionObject = exception is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)exception).WrappedException : exception;
                    Elrevia.Delphi.System.Unit.bfr = ExceptionObject;
                    Temp = Result as object;
                    Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref Temp);
                    Result = Temp as TCustomSQLDataSet;
                    Elrevia.Delphi.System.Unit.bfr = null;
                } // try-catch
            };
            return Result;
        } // TCustomSQLDataSet.GetDataSetFromSQL

        /// <summary>
        /// Loads stored-procedure parameter descriptions only when the connection is connected and
        /// FProcParams is still null. Otherwise it returns the cached list, which is null if the
        /// connection was never connected.
        /// </summary>
        internal Elrevia.Vcl.Classes.TList GetProcParams()
        {
            if (this.FSQLConnection.Connected && (this.FProcParams == null))
            {
                this.FProcParams = new Elrevia.Vcl.Classes.TList();
                // The procedure name comes from CommandText, the package from FSchemaInfo and the
                // schema from FSchemaName.
                this.FSQLConnection.GetProcedureParams(this.CommandText, FSchemaInfo.PackageName, FSchemaName, this.FProcParams);
            }
            return this.FProcParams;
        } // TCustomSQLDataSet.GetProcParams

        /// <summary>
        /// A cloned connection set by CheckStatement takes precedence, so option and metadata calls
        /// go to the connection that FSQLCommand was created on.
        /// </summary>
        internal TSQLConnection GetInternalConnection()
        {
            if (this.FClonedConnection != null)
                return FClonedConnection;
            else
                return FSQLConnection;
        } // TCustomSQLDataSet.GetInternalConnection

        /// <summary>
        /// Counts how often iParamNum changes across the first Params.Count entries of ProcParams,
        /// starting from 0. Example: the values 1, 1, 2, 2, 3 change at the first, third and fifth
        /// entries, which gives 3.
        /// </summary>
        internal virtual int GetObjectProcParamCount()
        {
            // Ensures that FProcParams is loaded before it is indexed.
            this.GetProcParams();
            SPParamDesc P;
            int ObjIdx, I, Idx;
            int Result = 0;
            ObjIdx = 0;
            Idx = this.Params.Count - 1;
            I = 0;
            if (Idx >= I) do
                {
                    // ProcParams entries are paired with Params by position, so both lists must
                    // have at least Params.Count items.
                    P = this.ProcParams[I] as SPParamDesc;
                    if (P.iParamNum != ObjIdx)
                        Result += 1;
                    ObjIdx = P.iParamNum;
                }
                while (I++ != Idx);
            return Result;
        } // TCustomSQLDataSet.GetObjectProcParamCount

        /// <summary>
        /// Returns FParamCount when it is known. At -1 it derives a count: stored procedures with
        /// any ADT or array parameter use the number of distinct procedure parameter numbers, and
        /// every other case, or a derived count of 0, uses FParams.Count. With FParams null the
        /// result is 0. The derived value is returned without being stored in FParamCount.
        /// </summary>
        internal virtual int GetParamCount()
        {
            int Result = FParamCount;
            if (Result == -1)
            {
                Result = 0;
                if (FParams != null)
                {
                    if (this.FCommandType == TSQLCommandType.ctStoredProc)
                    {
                        int Idx = this.Params.Count - 1;
                        int I = 0;
                        if (Idx >= I) do
                            {
                                Elrevia.Vcl.Db.TFieldType ParamDataType = Params[I].DataType;
                                if ((ParamDataType == Elrevia.Vcl.Db.TFieldType.ftADT) || (ParamDataType == Elrevia.Vcl.Db.TFieldType.ftArray))
                                {
                                    Result = this.GetObjectProcParamCount();
                                    // The first ADT or array parameter decides the count; later
                                    // parameters are not inspected.
                                    break;
                                }
                            }
                            while (I++ != Idx);
                    };
                    if (Result == 0)
                        Result = this.FParams.Count;
                }
            }
            return Result;
        } // TCustomSQLDataSet.GetParamCount

        /// <summary>
        /// Produces the SQL handed to prepare. ctTable gives a select of all columns from the
        /// quoted, optionally schema-qualified table, with an order by clause from SortFieldNames.
        /// ctStoredProc gives the optionally schema-qualified procedure name. Every other type
        /// gives FNativeCommand, plus an order by clause when SortFieldNames is set and the command
        /// text has none. Example: schema HR, table EMP and sort NAME give " select * from " plus
        /// the quoted form of "HR.EMP" plus " order by NAME".
        /// </summary>
        internal virtual string GetQueryFromType()
        {

            System.Text.StringBuilder bldr;
            string s;
            string separator = ".";
            // This is only the initial capacity; the StringBuilder grows beyond it as needed.
            bldr = new System.Text.StringBuilder(2 * (this.FCommandText?.Length ?? 0));
            switch (this.CommandType)
            {
                case TSQLCommandType.ctTable:
                    // Without a schema name the table name is quoted alone, and the builder stays
                    // empty until the sort branch fills it.
                    if (Elrevia.Delphi.System.Unit.bgv(this.FSchemaName, "") != 0)
                    {
                        bldr.Append(this.FSchemaName);
                        bldr.Append(separator);
                        // With a sort order, or with no native command yet, the raw table name is
                        // used; otherwise FNativeCommand supplies the table part.
                        if (Elrevia.Delphi.System.Unit.bgv(this.FSortFieldNames, "") != 0 || Elrevia.Delphi.System.Unit.bgv(this.FNativeCommand, "") == 0)
                            bldr.Append(this.FCommandText);
                        else
                            bldr.Append(this.FNativeCommand);
                        // Quoting is applied to the combined "schema.table" string, so
                        // AddQuoteCharToObjectName receives both parts at once.
                        s = SqlExpr.Unit.AddQuoteCharToObjectName(this, bldr.ToString(), this.FSQLConnection.QuoteChar);
                    }
                    else
                        s = SqlExpr.Unit.AddQuoteCharToObjectName(this, this.FCommandText, this.FSQLConnection.QuoteChar);
                    if (Elrevia.Delphi.System.Unit.bgv(this.FSortFieldNames, "") != 0)
                    {
                        // The builder is reused for the final statement, so its schema-qualified
                        // content is discarded once s has been computed.
                        bldr.Remove(0, bldr.Length);
                        bldr.Append(" select * from ");
                        bldr.Append(s);
                        bldr.Append(" order by ");
                        bldr.Append(this.FSortFieldNames);
                        return bldr.ToString();
                    }
                    else
                        return " select * from " + s;
                // Procedure names are returned unquoted; the stored-procedure option set in
                // PrepareStatement tells the command how to treat the text.
                case TSQLCommandType.ctStoredProc:
                    if (Elrevia.Delphi.System.Unit.bgv(this.FSchemaName, "") != 0)
                    {
                        bldr.Append(this.FSchemaName);
                        bldr.Append(separator);
                    };
                    bldr.Append(this.FCommandText);
                    return bldr.ToString();
            }
            // Reached by every command type other than ctTable and ctStoredProc, since those two
            // cases return.
            bldr.Append(this.FNativeCommand);
            // The check on the lowercased FCommandText avoids adding a second order by clause to a
            // query that already has one. Only the form with spaces on both sides is detected.
            if ((Elrevia.Delphi.System.Unit.bgv(FSortFieldNames, "") > 0) && (Elrevia.Delphi.System.Unit.Pos(" order by ", Elrevia.Vcl.SysUtils.Unit.LowerCase(this.FCommandText)) == 0))
            {
                bldr.Append(" order by ");
                bldr.Append(FSortFieldNames);
            };
            return bldr.ToString();
        } // TCustomSQLDataSet.GetQueryFromType

        /// <summary>
        /// Returns a cached positive count. Otherwise it asks the command, or uses 0 when no
        /// command exists, and caches the result. A cached 0 or -1 is therefore queried again on
        /// each call while a command exists.
        /// </summary>
        internal int GetRowsAffected()
        {
            uint Result = default;
            // Positive values come from an earlier query, or from SetPrepared capturing the count
            // just before it freed the command.
            if (this.FRowsAffected > 0)
                return FRowsAffected;
            else
            {
                if (this.FSQLCommand != IntPtr.Zero)
                    this.Check(Elrevia.Vcl.DBXpress.Unit.ISQLCommand_getRowsAffected(this.FSQLCommand, ref Result), TSQLExceptionType.exceptCommand);
                else
                    Result = 0;
                // getRowsAffected reports an unsigned count. The cast to int keeps the bit
                // pattern, so a count above int.MaxValue comes out negative.
                this.FRowsAffected = (int)Result;
                return (int)Result;
            }
        } // TCustomSQLDataSet.GetRowsAffected

        /// <summary>
        /// Resizes the blob scratch buffer to MaxBlobSize kilobytes, keeping its leading bytes, and
        /// allocates the calculated-field block when CalcFieldsSize is positive. InternalOpen calls
        /// this after the fields are bound. A MaxBlobSize of 0 or -1 leaves the blob buffer as it
        /// is.
        /// </summary>
        internal void InitBuffers()
        {
            if (this.MaxBlobSize > 0)
            {
                // blobBufferRef aliases the field, so the assignment at the end replaces
                // FBlobBuffer itself.
                ref byte[] blobBufferRef = ref this.FBlobBuffer;
                byte[] oldBuffer = this.FBlobBuffer;
                // Example: MaxBlobSize 64 gives 64 << 10 = 65536 bytes. The shift is unchecked:
                // 2097152 shifts into the sign bit and the negative result is clamped to 0, and
                // larger values wrap around.
                int newSize = MaxBlobSize << 10;
                if (newSize < 0)
                {
                    newSize = 0;
                }
                byte[] newBuffer = new byte[newSize];
                byte[] copyTarget = newBuffer;
                // Bytes up to the smaller of the old and new lengths are copied into the new
                // array, which behaves like a resize that keeps content.
                if (newSize > 0 && oldBuffer != null)
                {
                    int copyLength;
                    if ((copyLength = oldBuffer.Length) > newSize)
                    {
                        copyLength = newSize;
                    }
                    if (copyLength > 0)
                    {
                        Array.Copy(oldBuffer, copyTarget, copyLength);
                    }
                }
                blobBufferRef = newBuffer;
            }
            // A new block is allocated on each open; InternalClose releases the previous one
            // through FreeBuffers first.
            if (this.CalcFieldsSize > 0)
                this.FCalcFieldsBuffer = this.FBufferList.AllocHGlobal(this.CalcFieldsSize);
        } // TCustomSQLDataSet.InitBuffers

        /// <summary>
        /// Fills one field descriptor from the open cursor for the 1-based column FieldID: the
        /// name, the type and subtype, the length, the precision into iUnits1, the scale into
        /// iUnits2, and the read-only flag. FSQLCursor must be open.
        /// </summary>
        internal void LoadFieldDef(ushort FieldID, ref Elrevia.Vcl.DBXpress.FLDDesc FldDesc)
        {
            FldDesc.iFldNum = FieldID;
            System.Text.StringBuilder bldr = new System.Text.StringBuilder(32);
            Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getColumnName(this.FSQLCursor, FieldID, bldr);
            FldDesc.szName = bldr.ToString();
            Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getColumnType(this.FSQLCursor, FieldID, ref FldDesc.iFldType, ref FldDesc.iSubType);
            Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getColumnLength(this.FSQLCursor, FieldID, ref FldDesc.iLen);
            Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getColumnPrecision(this.FSQLCursor, FieldID, ref FldDesc.iUnits1);
            Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getColumnScale(this.FSQLCursor, FieldID, ref FldDesc.iUnits2);
            Elrevia.Delphi.System.LongBool IsReadOnly = default;
            Elrevia.Vcl.DBXpress.Unit.ISQLCursor_isReadOnly(this.FSQLCursor, FieldID, ref IsReadOnly);
            // Only read-only columns change efldrRights; any other column keeps whatever value the
            // descriptor already held.
            if ((int)IsReadOnly != 0)
                FldDesc.efldrRights = Elrevia.Vcl.DBXpress.FLDRights.fldrREADONLY;
        } // TCustomSQLDataSet.LoadFieldDef

        /// <summary>
        /// Streaming reader for the DesignerData property that DefineProperties registers.
        /// </summary>
        internal void ReadDesignerData(Elrevia.Vcl.Classes.TReader Reader)
        {
            this.FDesignerData = Reader.ReadString();
        } // TCustomSQLDataSet.ReadDesignerData

        /// <summary>
        /// Reopens this dataset so that it reads its parameters from the master again, but only
        /// when the master dataset is active and not in dsSetKey. DisableControls and
        /// EnableControls bracket the reopen, and the finally re-enables controls even if Close or
        /// Open throws.
        /// </summary>
        internal void RefreshParams()
        {
            this.DisableControls();
            try
            {
                // With no master data source there is nothing to refresh, and the dataset is left
                // as it is.
                if (this.FDataLink.DataSource != null)
                {
                    Elrevia.Vcl.Db.TDataSet DS = FDataLink.DataSource.DataSet;
                    if ((DS?.Active == true) && (DS.State != Elrevia.Vcl.Db.TDataSetState.dsSetKey))
                    {
                        this.Close();
                        this.Open();
                    }
                }
            }
            finally
            {
                this.EnableControls();
            }
        } // TCustomSQLDataSet.RefreshParams

        /// <summary>
        /// Must be called while the dataset is inactive. Moves the client registration from the old
        /// connection to the new one and, on first attachment, picks up the BlobSize connection
        /// parameter. Example: a BlobSize of "32" gives FMaxBlobSize 32, and a missing or
        /// non-numeric value gives -1. Passing null only unregisters.
        /// </summary>
        internal virtual void SetConnection([In] TSQLConnection Value)
        {
            this.CheckInactive();
            // Unregistering first keeps the old connection from holding on to this dataset after
            // the switch.
            if (this.FSQLConnection != null)
                this.FSQLConnection.UnRegisterClient(this);
            this.FSQLConnection = Value;
            if (this.FSQLConnection != null)
            {
                this.FSQLConnection.RegisterClient(this, null);
                // Only an unset size (0) is replaced, so an explicit MaxBlobSize, or a -1 recorded
                // earlier, survives a change of connection.
                if (this.FMaxBlobSize == 0)
                    if (Elrevia.Delphi.System.Unit.bgv(this.FSQLConnection.Params.get_Values("BlobSize"), "") != 0)
                    {
                        try
                        {
                            this.FMaxBlobSize = Elrevia.Vcl.SysUtils.Unit.StrToInt(Elrevia.Vcl.SysUtils.Unit.Trim(this.FSQLConnection.Params.get_Values("BlobSize")));
                        }
                        catch (System.Exception ex)
                        {
                            object obj = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
                            Elrevia.Delphi.System.Unit.bfr = obj;
                            // A BlobSize that does not parse is recorded as -1, the same as a
                            // missing one, so InitBuffers skips the blob buffer.
                            this.FMaxBlobSize = -1;
                            Elrevia.Delphi.System.Unit.bfr = null;
                        }
                    }
                    else
                        this.FMaxBlobSize = -1;
            }
        } // TCustomSQLDataSet.SetConnection

        /// <summary>
        /// Records the new blob length and resizes FBlobBuffer to it, keeping the leading bytes. A
        /// value above int.MaxValue turns negative in the int cast and produces an empty buffer; 0
        /// also produces an empty buffer.
        /// </summary>
        internal void SetCurrentBlobSize(uint Value)
        {
            this.FCurrentBlobSize = Value;
            ref byte[] blobBufferRef = ref this.FBlobBuffer;
            byte[] oldBuffer = this.FBlobBuffer;
            uint newSize = (uint)FCurrentBlobSize;
            if ((int)FCurrentBlobSize < 0)
            {
                newSize = (uint)0;
            }
            byte[] newBuffer = new byte[(int)newSize];
            byte[] copyTarget = newBuffer;
            if ((int)FCurrentBlobSize > 0 && oldBuffer != null)
            {
                int copyLength;
                if ((copyLength = oldBuffer.Length) > (int)FCurrentBlobSize)
                {
                    copyLength = (int)FCurrentBlobSize;
                }
                if (copyLength > 0)
                {
                    Array.Copy(oldBuffer, copyTarget, copyLength);
                }
            }
            blobBufferRef = newBuffer;
        } // TCustomSQLDataSet.SetCurrentBlobSize

        /// <summary>
        /// Raises SCircularDataLink when Value is already linked to this dataset. Otherwise it
        /// assigns Value only when it differs from the current source.
        /// </summary>
        internal void SetDataSource(Elrevia.Vcl.Db.TDataSource Value)
        {
            if (this.IsLinkedTo(Value))
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SCircularDataLink"), this);
            if (!object.Equals(FDataLink.DataSource, Value))
                FDataLink.DataSource = Value;
        } // TCustomSQLDataSet.SetDataSource

        /// <summary>
        /// AssignValues copies values into the existing FParams instead of replacing the
        /// collection, so the dataset keeps its own TParams instance.
        /// </summary>
        internal void SetParameters([In] Elrevia.Vcl.Db.TParams Value)
        {
            this.FParams.AssignValues(Value);
        } // TCustomSQLDataSet.SetParameters

        /// <summary>
        /// Rebuilds FProcParams from the connection's procedure metadata while keeping the values
        /// already set. The current values go into Temp, the new descriptors are loaded into Temp
        /// through LoadParamListItems, and Temp replaces Params only when it holds items. A failure
        /// frees the descriptor list, and the error is not passed on.
        /// </summary>
        internal void SetParamsFromProcedure()
        {
            Elrevia.Vcl.Db.TParams Temp = new Elrevia.Vcl.Db.TParams();
            try
            {
                try
                {
                    // Values are captured before the descriptors are rebuilt, because
                    // LoadParamListItems works from Temp and the new list.
                    Temp.AssignValues(this.Params);
                    if (this.FProcParams != null)
                        SqlExpr.Unit.FreeProcParams(ref FProcParams);
                    this.ProcParams = new Elrevia.Vcl.Classes.TList();
                    // Reading ProcParams returns the list just stored, because GetProcParams loads
                    // only when FProcParams is null.
                    this.FSQLConnection.GetProcedureParams(this.CommandText, FSchemaInfo.PackageName, FSchemaName, ProcParams);
                    SqlExpr.Unit.LoadParamListItems(Temp, this.FProcParams);
                }
                catch (System.Exception ex)
                {
                    object obj = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
                    Elrevia.Delphi.System.Unit.bfr = obj;
                    SqlExpr.Unit.FreeProcParams(ref FProcParams);
                    Elrevia.Delphi.System.Unit.bfr = null;
                };
                // When nothing was loaded, Params is left untouched instead of being emptied.
                if (Temp.Count > 0)
                    this.Params.Assign(Temp);
            }
            finally
            {
                // Temp is freed in the finally, whether or not the assignment ran.
                Temp.Free();
            }
        } // TCustomSQLDataSet.SetParamsFromProcedure

        /// <summary>
        /// Rebuilds Params from the SQL text. Stored procedures delegate to SetParamsFromProcedure.
        /// Otherwise TSQLParams parses the text, rewrites FNativeCommand in place and returns a
        /// table name. Each parsed parameter becomes an input parameter and takes its data type
        /// from a matching field of DataSet or, at design time, of a probe dataset opened on that
        /// table. bFromFields makes the match use the parser's recorded field names instead of the
        /// parameter names.
        /// </summary>
        internal void SetParamsFromSQL(Elrevia.Vcl.Db.TDataSet DataSet, bool bFromFields)
        {
            TSQLParams Parser;
            int n;
            int Idx;
            Elrevia.Vcl.Db.TField Field;
            bool bOpened;
            string tname;
            bool createdDataSet = false;
            string sqlText = this.CommandText;
            // FNativeCommand starts as a bha slice of the command text, and the parser then edits
            // it through its ref argument.
            this.FNativeCommand = Elrevia.Delphi.System.Unit.bha(sqlText, 1, this.CommandText?.Length ?? 0);
            if (this.CommandType == TSQLCommandType.ctStoredProc)
                this.SetParamsFromProcedure();
            else
            {
                Parser = new TSQLParams(this);
                try
                {
                    tname = Parser.Parse(ref FNativeCommand, true);
                    // Values already held in Params are copied into the parser's list, so they
                    // survive the re-parse when Params is replaced below.
                    Parser.AssignValues(this.Params);
                    // Without a connection, or without parsed parameters, Params is cleared so
                    // that no parameters from an earlier statement remain.
                    if ((this.SQLConnection != null) && (Parser.Count > 0))
                    {
                        // bOpened records whether a caller's dataset was already active, so it can
                        // be closed again afterwards; a probe dataset counts as opened.
                        bOpened = true;
                        if (DataSet == null)
                        {
                            if (Elrevia.Delphi.System.Unit.bgv(tname, "") != 0)
                                if ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & Elrevia.Vcl.Classes.TComponentState.csDesigning) != 0)
                                {
                                    DataSet = this.GetDataSetFromSQL(tname);
                                    if (DataSet != null)
                                        createdDataSet = true;
                                }
                        }
                        else
                        {
                            // A caller's inactive dataset is opened only to read field types, and
                            // the line near the end closes it again.
                            bOpened = DataSet.Active;
                            if (!DataSet.Active)
                                DataSet.Active = true;
                        };
                        Idx = Parser.Count - 1;
                        n = 0;
                        if (Idx >= n) do
                        {
                            // Every parsed parameter is forced to ptInput, since plain SQL text
                            // carries no direction information.
                            Parser[n].ParamType = Elrevia.Vcl.Db.TParamType.ptInput;
                        }
                        while (n++ != Idx);
                        if (DataSet != null)
                            if (!Parser.BindAllFields || (Parser.Count == DataSet.FieldCount))
                            {
                                try
                                {
                                    int LastIdx = Parser.Count - 1;
                                    n = 0;
                                    if (LastIdx >= n) do
                                        {
                                            // Example with BindAllFields: the third parameter
                                            // takes its type from Fields[2]. Without it, names are
                                            // looked up, and a parameter whose index is beyond the
                                            // recorded field names gets no type.
                                            if (Parser.BindAllFields)
                                                Field = DataSet.Fields[n];
                                            else if (Parser.FFieldName.Count > n)
                                                if (bFromFields)
                                                    Field = DataSet.FieldByName(Parser.GetFieldName(n));
                                                else
                                                    Field = DataSet.FieldByName(Parser[n].Name);
                                            else
                                                Field = null;
                                            if (Field != null)
                                                if (Field.DataType != Elrevia.Vcl.Db.TFieldType.ftString)
                                                    Parser[n].DataType = Field.DataType;
                                                else if ((Field as Elrevia.Vcl.Db.TStringField).FixedChar)
                                                    Parser[n].DataType = Elrevia.Vcl.Db.TFieldType.ftFixedChar;
                                                else
                                                    Parser[n].DataType = Elrevia.Vcl.Db.TFieldType.ftString;
                                        }
                                        while (n++ != LastIdx);
                                }
                                catch (System.Exception ex)
                                {
                                    // A field lookup or type copy that throws ends the typing
                                    // loop; the parameters typed so far keep their types and the
                                    // error is not passed on.
                                    object obj = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
                                    Elrevia.Delphi.System.Unit.bfr = obj;
                                    Elrevia.Delphi.System.Unit.bfr = null;
                                } // try-catch
                            };
                        // Params.Assign replaces the collection with the parsed parameters in
                        // parser order.
                        if (Parser.Count > 0)
                            Params.Assign(Parser);
                        // Returns the caller's dataset to inactive if this method opened it.
                        if ((DataSet != null) && !bOpened)
                            DataSet.Active = false;
                    }
                    else
                        Params.Clear();
                }
                finally
                {
                    Parser.Free();
                    // Only a probe created here is freed; a DataSet supplied by the caller is left
                    // to its owner.
                    if (createdDataSet)
                        DataSet.Free();
                }
            }
        } // TCustomSQLDataSet.SetParamsFromSQL

        /// <summary>
        /// Prepares or unprepares the statement. In next-recordset mode only the flag changes and
        /// the cursor stays; otherwise the cursor is released first. Schema datasets set up or free
        /// the statement shell. Other datasets act only on a real change. A failure frees any
        /// partly built command, clears FPrepared and is not passed on, so OpenCursor and
        /// InternalExecSQL call CheckPrepareError afterwards to surface it.
        /// </summary>
        internal void SetPrepared(bool Value)
        {
            // Preparing needs a live connection; unpreparing works without one.
            if (Value)
                this.CheckConnection(EConnectFlag.eConnect);
            if (this.FGetNextRecordSet)
                this.FPrepared = Value;
            else
                this.FreeCursor();
            // Schema mode skips the change test: true runs the connection checks of
            // CheckStatement(true), and false frees any statement.
            if (this.FSchemaInfo.FType != TSchemaType.stNoSchema)
                if (Value)
                    this.CheckStatement(true);
                else
                    this.FreeStatement();
            else if (Value != this.Prepared)
            {
                try
                {
                    if (Value)
                    {
                        // A command that still exists at this point means a statement is already
                        // live, so SSQLDataSetOpen is raised instead of preparing over it.
                        if (this.FSQLCommand != IntPtr.Zero)
                            Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SSQLDataSetOpen"), this);
                        this.FRowsAffected = -1;
                        // FCheckRowsAffected makes a later unprepare capture RowsAffected before
                        // the command is released, since GetRowsAffected reads the count from the
                        // command.
                        this.FCheckRowsAffected = true;
                        this.PrepareStatement();
                    }
                    else
                    {
                        if (this.FCheckRowsAffected)
                            this.FRowsAffected = this.RowsAffected;
                        this.FreeStatement();
                        // After the statement is gone, the connection gets a chance to disconnect
                        // through CheckDisconnect.
                        if (this.FSQLConnection != null)
                            this.FSQLConnection.CheckDisconnect();
                    };
                    // FPrepared changes only after the prepare or free succeeded; the catch below
                    // clears it on failure.
                    this.FPrepared = Value;
                }
                catch (System.Exception exception)
                {
                    object ExceptionObject = exception is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)exception).WrappedException : exception;
                    Elrevia.Delphi.System.Unit.bfr = ExceptionObject;
                    // A command created before the failure is freed, so a later prepare does not
                    // hit the SSQLDataSetOpen check.
                    if (FSQLCommand != IntPtr.Zero)
                        FreeStatement();
                    FPrepared = false;
                    Elrevia.Delphi.System.Unit.bfr = null;
                } // try-catch
            }
        }

        /// <summary>
        /// A change of command type goes through PropertyChanged, which, outside loading,
        /// unprepares the statement and clears CommandText, SortFieldNames and Params. At run time,
        /// set CommandType before CommandText.
        /// </summary>
        internal virtual void SetCommandType([In] TSQLCommandType Value)
        {
            if (this.FCommandType != Value)
            {
                this.CheckInactive();
                this.FCommandType = Value;
                this.PropertyChanged();
                // Notifies the dataset's listeners that a property changed, after the state has
                // been reset.
                this.DataEvent(Elrevia.Vcl.Db.TDataEvent.dePropertyChange, null);
            }
        } // TCustomSQLDataSet.SetCommandType

        /// <summary>
        /// Streaming writer for DesignerData, the counterpart of ReadDesignerData.
        /// </summary>
        internal void WriteDesignerData(Elrevia.Vcl.Classes.TWriter Writer)
        {
            Writer.WriteString(this.FDesignerData);
        } // TCustomSQLDataSet.WriteDesignerData

        internal void SetSchemaName([In] string Value)
        {
            this.FSchemaName = Value;
        } // TCustomSQLDataSet.SetSchemaName

        /// <summary>
        /// Prepares the metadata session before OpenSchema queries it. When a schema object name is
        /// set, it goes to the connection as a qualified name, and the connection is then asked for
        /// the catalog, schema and object names, each read through the same zeroed 256-byte buffer.
        /// A missing catalog falls back to the Database parameter, and a missing schema to
        /// SchemaName and then USER_NAME. Values that are not empty are set as metadata options.
        /// </summary>
        internal void SetSchemaOption()
        {
            ushort eStatus = 0;
            short iSize;
            IntPtr Buffer = default;
            string SchemaName = this.FSchemaInfo.ObjectName;
            string TempCatalog = default;
            if (Elrevia.Delphi.System.Unit.bgv(SchemaName, "") != 0)
            {
                // The object name is handed over as eConnQualifiedName, and the three reads below
                // are the connection's answers for it.
                eStatus = Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(this.GetInternalConnection().FISQLConnection, Elrevia.Vcl.DBXpress.TSQLConnectionOption.eConnQualifiedName, SchemaName);
                if (eStatus != 0)
                    SQLError(eStatus, TSQLExceptionType.exceptConnection);
                try
                {
                    // A single buffer serves all three reads and is zeroed before each one. The
                    // finally frees it even when SQLError raises.
                    Buffer = Marshal.AllocHGlobal(256);
                    Elrevia.Vcl.DBCommon.Unit.InitializeBuffer(Buffer, 256, 0);
                    eStatus = Elrevia.Vcl.DBXpress.Unit.ISQLConnection_GetOption(this.GetInternalConnection().FISQLConnection, Elrevia.Vcl.DBXpress.TSQLConnectionOption.eConnCatalogName, Buffer, (short)256, out iSize);
                    if (eStatus != 0)
                        SQLError(eStatus, TSQLExceptionType.exceptConnection);
                    // iSize from GetOption bounds the conversion, so trailing bytes of the buffer
                    // are not read as part of the name.
                    TempCatalog = Marshal.PtrToStringAnsi(Buffer, (int)iSize);
                    Elrevia.Vcl.DBCommon.Unit.InitializeBuffer(Buffer, 256, 0);
                    eStatus = Elrevia.Vcl.DBXpress.Unit.ISQLConnection_GetOption(this.GetInternalConnection().FISQLConnection, Elrevia.Vcl.DBXpress.TSQLConnectionOption.eConnSchemaName, Buffer, (short)256, out iSize);
                    if (eStatus != 0)
                        SQLError(eStatus, TSQLExceptionType.exceptConnection);
                    SchemaName = Marshal.PtrToStringAnsi(Buffer, (int)iSize);
                    Elrevia.Vcl.DBCommon.Unit.InitializeBuffer(Buffer, 256, 0);
                    eStatus = Elrevia.Vcl.DBXpress.Unit.ISQLConnection_GetOption(this.GetInternalConnection().FISQLConnection, Elrevia.Vcl.DBXpress.TSQLConnectionOption.eConnObjectName, Buffer, (short)256, out iSize);
                    if (eStatus != 0)
                        SQLError(eStatus, TSQLExceptionType.exceptConnection);
                    // The object name is replaced by the one the connection reported, and the
                    // later metadata calls in OpenSchema use it.
                    this.FSchemaInfo.ObjectName = Marshal.PtrToStringAnsi(Buffer, (int)iSize);
                }
                finally
                {
                    Marshal.FreeHGlobal(Buffer);
                }
            };
            // Applies on both paths: with no object name, TempCatalog is still unset here, so the
            // Database parameter is tried.
            if ((TempCatalog?.Length ?? 0) == 0)
                TempCatalog = GetInternalConnection().FParams.get_Values("Database");
            if ((TempCatalog?.Length ?? 0) > 0)
                eStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_SetOption(this.GetInternalConnection().FSQLMetaData, Elrevia.Vcl.DBXpress.TSQLMetaDataOption.eMetaCatalogName, TempCatalog);
            // When no catalog was set, eStatus is still 0 from its initial value or from the
            // checked reads above, so this check passes.
            if (eStatus != 0)
                SQLError(eStatus, TSQLExceptionType.exceptMetaData);
            // The schema fallback chain is: the name the connection reported, then the SchemaName
            // property, then the USER_NAME connection parameter.
            if ((SchemaName?.Length ?? 0) == 0)
                SchemaName = this.SchemaName;
            if ((SchemaName?.Length ?? 0) == 0)
                SchemaName = GetInternalConnection().FParams.get_Values("USER_NAME");
            if ((SchemaName?.Length ?? 0) > 0)
                eStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_SetOption(this.GetInternalConnection().FSQLMetaData, Elrevia.Vcl.DBXpress.TSQLMetaDataOption.eMetaSchemaName, SchemaName);
            if (eStatus != 0)
                SQLError(eStatus, TSQLExceptionType.exceptMetaData);
        } // TCustomSQLDataSet.SetSchemaOption

        /// <summary>
        /// Ends the provider's transaction with a fixed TransactionID of 1 and the connection's
        /// isolation level. PSStartTransaction builds the same descriptor, so commit and rollback
        /// refer to the transaction it began.
        /// </summary>
        protected internal override void PSEndTransaction(bool Commit)
        {
            Elrevia.Vcl.DBXpress.TTransactionDesc Desc;
            Desc.TransactionID = 1;
            Desc.GlobalID = 0;
            Desc.IsolationLevel = this.FSQLConnection.FTransIsoLevel;
            Desc.CustomIsolation = 0;
            if (Commit)
                this.FSQLConnection.Commit(Desc);
            else
                this.FSQLConnection.Rollback(Desc);
        }

        /// <summary>
        /// Provider execution takes the prepared path, with ExecDirect false.
        /// </summary>
        protected internal override void PSExecute()
        {
            this.InternalExecSQL(false);
        }

        /// <summary>
        /// Ad hoc statements go straight to the connection and bypass this dataset's own command
        /// and parameters.
        /// </summary>
        protected internal override int PSExecuteStatement([In] string ASQL, Elrevia.Vcl.Db.TParams AParams, ref object ResultSet)
        {
            return this.FSQLConnection.Execute(ASQL, AParams, ref ResultSet);
        }

        /// <summary>
        /// After the base attributes, adds an LCID packet attribute carrying the connection's
        /// LocaleCode, with IncludeInDelta set to false.
        /// </summary>
        protected internal override void PSGetAttributes(Elrevia.Vcl.Classes.TList List)
        {
            base.PSGetAttributes(List);
            Elrevia.Vcl.Db.TPacketAttribute Attr;
            Attr.Name = "LCID";
            Attr.Value = Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(FSQLConnection.LocaleCode);
            Attr.IncludeInDelta = false;
            List.Add(Attr);
        }

        /// <summary>
        /// Looks for a default order in three steps: the base result, then an index derived from
        /// the order by clause of the query that GetQueryFromType builds, then, for datasets that
        /// are neither stored procedures nor in schema mode, the first primary index whose fields
        /// all appear among this dataset's fields. That index is returned as a new copy with no
        /// owner.
        /// </summary>
        protected internal override Elrevia.Vcl.Db.TIndexDef PSGetDefaultOrder()
        {
            int n;
            Elrevia.Vcl.Db.TIndexDef Result = base.PSGetDefaultOrder();
            if (Result == null)
                Result = Elrevia.Vcl.DBCommon.Unit.GetIndexForOrderBy(this.GetQueryFromType(), this);
            if ((Result == null) && (this.CommandType != TSQLCommandType.ctStoredProc))
            {
                int Idx;
                if (FSchemaInfo.FType == TSchemaType.stNoSchema)
                {
                    // Index metadata is loaded on demand. AddIndexDefs may leave IndexDefs empty,
                    // for example for multi-table queries or when GetMetadata is false.
                    if (!FIndexDefsLoaded)
                        this.AddIndexDefs(this, "");
                    Idx = this.IndexDefs.Count - 1;
                    n = 0;
                    if (Idx >= n) do
                        {
                            if (((this.IndexDefs[n].Options & Elrevia.Vcl.Db.TIndexOptions.ixPrimary) != 0) && FieldsInDataSet(this, this.IndexDefs[n].Fields))
                            {
                                // The match is copied into a fresh TIndexDef, so the caller does
                                // not hold a definition that belongs to IndexDefs.
                                Result = new Elrevia.Vcl.Db.TIndexDef(null);
                                Result.Assign(this.IndexDefs[n]);
                                break;
                            }
                        }
                        while (n++ != Idx);
                }
            }
            return Result;
        }

        /// <summary>
        /// Returns key fields for the provider: the base result when it is set, otherwise the
        /// fields of the first unique index whose fields are all found in this dataset. Stored
        /// procedures and schema datasets get no key fields. When no fields are defined, the first
        /// unique index is accepted without checking.
        /// </summary>
        protected internal override string PSGetKeyFields()
        {
            bool Found;
            int n, Idx;
            string Result = default;
            if (this.CommandType != TSQLCommandType.ctStoredProc)
            {
                int I;
                if (FSchemaInfo.FType == TSchemaType.stNoSchema)
                {
                    Result = base.PSGetKeyFields();
                    Found = false;
                    if (Elrevia.Delphi.System.Unit.bgv(Result, "") == 0)
                        if (FSchemaInfo.FType == TSchemaType.stNoSchema)
                        {
                            if (!FIndexDefsLoaded)
                                this.AddIndexDefs(this, "");
                            Idx = this.IndexDefs.Count - 1;
                            n = 0;
                            if (Idx >= n) do
                                {
                                    if ((this.IndexDefs[n].Options & Elrevia.Vcl.Db.TIndexOptions.ixUnique) != 0)
                                    {
                                        Result = IndexDefs[n].Fields;
                                        // With no fields defined there is nothing to check
                                        // against, so the index is accepted as it is.
                                        Found = this.FieldCount == 0;
                                        if (!Found)
                                        {
                                            I = 1;
                                            while (I <= (Result?.Length ?? 0))
                                            {
                                                Found = (this.FindField(Elrevia.Vcl.Db.Unit.ExtractFieldName(Result, ref I)) != null);
                                                if (!Found)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        if (Found)
                                        {
                                            break;
                                        }
                                    }
                                }
                                while (n++ != Idx);
                            // When no index qualified, the field list of the last unique index
                            // checked is discarded instead of being returned.
                            if (!Found)
                                Result = "";
                        }
                }
            }
            return Result;
        }

        /// <summary>
        /// Loads index metadata before answering, except for stored procedures and schema datasets,
        /// then filters FIndexDefs by the requested options through GetIndexDefs.
        /// </summary>
        protected internal override Elrevia.Vcl.Db.TIndexDefs PSGetIndexDefs(Elrevia.Vcl.Db.TIndexOptions IndexTypes)
        {
            if (!FIndexDefsLoaded && (this.CommandType != TSQLCommandType.ctStoredProc))
                if (FSchemaInfo.FType == TSchemaType.stNoSchema)
                    this.AddIndexDefs(this, "");
            return this.GetIndexDefs(FIndexDefs, IndexTypes);
        }

        protected internal override Elrevia.Vcl.Db.TParams PSGetParams()
        {
            return this.Params;
        }

        /// <summary>
        /// Returns the connection's QuoteChar when its bgv test against "" is non-zero, and an
        /// empty string otherwise. GetQuoteChar delegates here, so both report the same character.
        /// </summary>
        protected internal override string PSGetQuoteChar()
        {
            string Result = "";
            if (Elrevia.Delphi.System.Unit.bgv(FSQLConnection.QuoteChar, "") != 0)
                Result = FSQLConnection.QuoteChar;
            return Result;
        }

        /// <summary>
        /// Table datasets hold the table name directly in CommandText; for every other type,
        /// GetTableNameFromSQL parses it out of the SQL.
        /// </summary>
        protected internal override string PSGetTableName()
        {
            if (this.CommandType == TSQLCommandType.ctTable)
                return this.CommandText;
            else
                return Elrevia.Vcl.DBCommon.Unit.GetTableNameFromSQL(this.CommandText);
        }

        /// <summary>
        /// Supplies a generic SErrorMappingError exception when the provider passes none, so the
        /// base class receives an exception object.
        /// </summary>
        protected internal override Elrevia.Vcl.Db.EUpdateError PSGetUpdateException(System.Exception E, Elrevia.Vcl.Db.EUpdateError Prev)
        {
            if (E == null)
                E = new Elrevia.Vcl.Db.EDatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SErrorMappingError"));
            return base.PSGetUpdateException(E, Prev);
        }

        /// <summary>
        /// A missing connection counts as not being in a transaction.
        /// </summary>
        protected internal override bool PSInTransaction()
        {
            int inTransaction;
            if ((FSQLConnection == null) || !this.FSQLConnection.InTransaction)
                inTransaction = 0;
            else
                inTransaction = 1;
            return inTransaction != 0;
        }

        protected internal override bool PSIsSQLBased()
        {
            return true;
        }

        protected internal override bool PSIsSQLSupported()
        {
            return true;
        }

        /// <summary>
        /// After the base reset, an active dataset is moved back to the first row unless it is
        /// already at Bof.
        /// </summary>
        protected internal override void PSReset()
        {
            base.PSReset();
            if (this.Active && !this.Bof)
                this.First();
        }

        /// <summary>
        /// Text whose bgv test against "" gives zero is ignored, so CommandText and its
        /// PropertyChanged reset are left alone.
        /// </summary>
        protected internal override void PSSetCommandText([In] string ACommandText)
        {
            if (Elrevia.Delphi.System.Unit.bgv(ACommandText, "") != 0)
                this.CommandText = ACommandText;
        }

        /// <summary>
        /// Assigns the provider's parameters and then always closes, so the next open executes with
        /// them. A prepared statement whose native SQL has no '?' marker is unprepared, so the next
        /// open prepares it again. With no incoming parameters, only the close happens.
        /// </summary>
        protected internal override void PSSetParams(Elrevia.Vcl.Db.TParams AParams)
        {
            if (AParams.Count != 0)
            {
                this.Params.Assign(AParams);
                if (Prepared && (Elrevia.Delphi.System.Unit.Pos("?", this.FNativeCommand) == 0))
                    SetPrepared(false);
            };
            this.Close();
        }

        /// <summary>
        /// Uses the same fixed TransactionID of 1 as PSEndTransaction.
        /// </summary>
        protected internal override void PSStartTransaction()
        {
            Elrevia.Vcl.DBXpress.TTransactionDesc Desc;
            Desc.TransactionID = 1;
            Desc.GlobalID = 0;
            Desc.IsolationLevel = this.FSQLConnection.FTransIsoLevel;
            Desc.CustomIsolation = 0;
            this.FSQLConnection.StartTransaction(Desc);
        }

        /// <summary>
        /// Returns false for every update kind; the dataset applies no record updates itself.
        /// </summary>
        protected internal override bool PSUpdateRecord(Elrevia.Vcl.Db.TUpdateKind UpdateKind, Elrevia.Vcl.Db.TDataSet Delta)
        {
            return false;
        }

        /// <summary>
        /// Removes field bindings and buffers, then closes and unprepares each SQL detail dataset
        /// that GetDetailDataSets reports. The statement stays prepared, and only the cursor is
        /// released, when the connection keeps its connection open or serves more than one dataset.
        /// Otherwise SetPrepared(false) frees the statement and calls CheckDisconnect.
        /// </summary>
        protected internal override void InternalClose()
        {
            this.BindFields(false);
            // Fields are destroyed only when DefaultFields is true.
            if (this.DefaultFields)
                this.DestroyFields();
            this.FreeBuffers();
            Elrevia.Vcl.Contnrs.TObjectList lst = new Elrevia.Vcl.Contnrs.TObjectList();
            try
            {
                this.GetDetailDataSets(lst);
                int n;
                int Idx = lst.Count - 1;
                n = 0;
                if (Idx >= n) do
                    {
                        // Detail datasets of other classes are left alone.
                        if (lst[n] is TCustomSQLDataSet)
                        {
                            (lst[n] as TCustomSQLDataSet).Close();
                            (lst[n] as TCustomSQLDataSet).SetPrepared(false);
                        }
                    }
                    while (n++ != Idx);
            }
            finally
            {
                lst.Free();
            } // try-finally
            // A dataset with no connection always takes the full unprepare path.
            if (this.FSQLConnection != null)
                if (this.FSQLConnection.KeepConnection || (this.FSQLConnection.DataSetCount > 1))
                {
                    this.FreeCursor();
                    return;
                };
            this.SetPrepared(false);
        }

        protected internal override void InternalHandleException()
        {
        }

        /// <summary>
        /// Builds FieldDefs from the open cursor. Each 1-based column is checked for nullability
        /// into RequiredFields, described into FieldDescs[0] and passed to AddFieldDesc, which
        /// advances FieldID past that column and any child columns it consumes. Raises
        /// SDataSetClosed when no cursor is open.
        /// </summary>
        protected internal override void InternalInitFieldDefs()
        {
            Elrevia.Vcl.Classes.TBits RequiredFields;
            int FieldID;
            Elrevia.Vcl.DBXpress.FLDDesc[] FieldDescs;
            Elrevia.Delphi.System.LongBool IsNullable = default;
            ushort iCols = 0;
            if (this.FSQLCursor != IntPtr.Zero)
            {
                RequiredFields = new Elrevia.Vcl.Classes.TBits();
                try
                {
                    Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getColumnCount(this.FSQLCursor, ref iCols);
                    // One descriptor is allocated per column, but slot 0 is reused as scratch for
                    // top-level columns and slot 1 for ADT and array children.
                    FieldDescs = new Elrevia.Vcl.DBXpress.FLDDesc[iCols];
                    for (int n = 0; n < iCols; n++)
                        FieldDescs[n].__Initialize__();
                    // One extra bit is added so that the 1-based FieldID can index the set
                    // directly.
                    RequiredFields.Size = iCols + 1;
                    // Existing definitions are cleared, so a re-read does not collect duplicate
                    // names.
                    this.FieldDefs.Clear();
                    FieldID = 1;
                    // Example: three columns of lengths 2, 10 and 4, none of type code 3, start
                    // the total at 3. Only 10 exceeds 3, giving 13, and 4 does not exceed 13.
                    FMaxColSize = iCols;
                    while (FieldID <= iCols)
                    {
                        Elrevia.Vcl.DBXpress.Unit.ISQLCursor_isNullable(this.FSQLCursor, (ushort)FieldID, ref IsNullable);
                        // A column is marked required exactly when the cursor reports it as not
                        // nullable.
                        RequiredFields[FieldID] = !((int)(IsNullable) != 0);
                        LoadFieldDef((ushort)FieldID, ref FieldDescs[0]);
                        if ((FieldDescs[0].iLen > FMaxColSize) && (FieldDescs[0].iFldType != (ushort)3))
                            FMaxColSize += (uint)FieldDescs[0].iLen;
                        // FieldID is passed by ref and AddFieldDesc increments it, which is what
                        // ends this loop.
                        AddFieldDesc(FieldDescs, 0, ref FieldID, RequiredFields, FieldDefs);
                    }
                }
                finally
                {
                    RequiredFields.Free();
                }
            }
            else
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetClosed"), this);
        }

        /// <summary>
        /// Executes the prepared statement and, once a cursor exists, builds field definitions,
        /// fields and buffers. A statement that produced no cursor is closed and removed from
        /// SQLResources before SNoCursor is raised, so it is not left registered as open.
        /// </summary>
        protected internal override void InternalOpen()
        {
            this.ExecuteStatement();
            if (this.FSQLCursor == IntPtr.Zero)
            {
                Elrevia.Vcl.DBXpress.Unit.ISQLCommand_close(this.FSQLCommand);
                SqlExpr.Unit.SQLResources.RemoveCommand(this.FSQLCommand);
                this.FStatementOpen = false;
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNoCursor"), this);
            };
            // FieldDefs.Update runs InternalInitFieldDefs against the cursor just obtained.
            this.FieldDefs.Update();
            if (this.DefaultFields)
                this.CreateFields();
            this.BindFields(true);
            // Object type names are requested only when ObjectView is on.
            if (this.ObjectView)
                this.GetObjectTypeNames(this.Fields);
            // Buffers are sized last, after the fields are bound.
            this.InitBuffers();
        }

        protected internal override bool IsCursorOpen()
        {
            return !(this.FSQLCursor == IntPtr.Zero);
        }

        /// <summary>
        /// Turns one descriptor into a TFieldDef in FieldDefs and recurses for ADT and array
        /// children. Duplicate names get numeric suffixes. Type codes below 26 map through
        /// DataTypeMap and the rest become ftUnknown. Precision and scale are normalised for type
        /// codes 8 and 25, which GetFieldData reads with getBcd. FieldID advances by one per
        /// definition created, children included.
        /// </summary>
        protected internal void AddFieldDesc(Elrevia.Vcl.DBXpress.FLDDesc[] FieldDescs, int DescNo, ref int FieldID, Elrevia.Vcl.Classes.TBits RequiredFields, Elrevia.Vcl.Db.TFieldDefs FieldDefs)
        {
            Elrevia.Vcl.Db.TFieldDef FieldDef;
            int Suffix;
            Elrevia.Vcl.Db.TFieldType FieldType;
            int ChildPos;
            uint Size;
            bool Required;
            int FieldPrecision;
            string Name, UniqueName;
            Elrevia.Vcl.DBXpress.FLDDesc FieldDesc = default;
            FieldDesc.__Initialize__();
            FieldDesc = FieldDescs[DescNo];
            // FieldDesc is a struct copy, so the adjustments below leave FieldDescs[DescNo]
            // unchanged.
            FieldDesc.CloneUnUsed();
            Name = FieldDesc.szName;
            UniqueName = Name;
            Suffix = 0;
            // Example: with ID already defined, a second ID becomes ID_1 and a third ID_2; Suffix
            // counts up until IndexOf no longer finds the name.
            while (FieldDefs.IndexOf(UniqueName) >= 0)
                UniqueName = Elrevia.Vcl.SysUtils.Unit.Format("%s_%d", new object[] {Name, ++Suffix});
            if (FieldDesc.iFldType < (ushort)26)
                FieldType = SqlExpr.Unit.DataTypeMap[FieldDesc.iFldType];
            else
                FieldType = Elrevia.Vcl.Db.TFieldType.ftUnknown;
            switch (FieldDesc.iFldType)
            {
                case 8:
                case 25:
                    // Scale is made non-negative and precision is raised to at least the scale.
                    // Example: precision 10 and scale -2 give scale 2, and the type keeps its
                    // DataTypeMap entry because 10 is at most 14 and 2 is at most 4, unless
                    // NumericMapping forces ftFMTBcd.
                    FieldDesc.iUnits2 = (short)global::System.Math.Abs(FieldDesc.iUnits2);
                    if (FieldDesc.iUnits1 < FieldDesc.iUnits2)
                        FieldDesc.iUnits1 = FieldDesc.iUnits2;
                    // Precision above 14, scale above 4, or NumericMapping switches the field to
                    // ftFMTBcd under type code 25, so the second switch treats it as that code.
                    if ((FieldDesc.iUnits1 > 14) || (FieldDesc.iUnits2 > 4) || FNumericMapping)
                    {
                        FieldType = Elrevia.Vcl.Db.TFieldType.ftFMTBcd;
                        FieldDesc.iFldType = 25;
                        // Example: precision 38 with scale 0 or 38 becomes precision 32 and scale
                        // 8. Any other precision above 32 is capped at 32 and keeps its scale.
                        if (FieldDesc.iUnits1 == 38)
                        {
                            switch (FieldDesc.iUnits2)
                            {
                                case 0:
                                case 38:
                                    FieldDesc.iUnits1 = 32;
                                    FieldDesc.iUnits2 = 8;
                                    break;
                            }
                        }
                        if (FieldDesc.iUnits1 > 32)
                            FieldDesc.iUnits1 = 32;
                    }
                    break;
            }
            Size = 0;
            FieldPrecision = 0;
            // FieldID values outside RequiredFields count as not required.
            if (RequiredFields.Size > FieldID)
                Required = RequiredFields[FieldID];
            else
                Required = false;
            switch (FieldDesc.iFldType)
            {
                case 1:
                case 9:
                case 15:
                case 22:
                    // Codes 1, 9, 15 and 22 take their size from iUnits1, and a size of 0 makes
                    // the field ftUnknown.
                    if (FieldDesc.iUnits1 == 0)
                        FieldType = Elrevia.Vcl.Db.TFieldType.ftUnknown;
                    else
                        Size = (uint)FieldDesc.iUnits1;
                    break;
                case 5:
                case 12:
                    // Codes 5 and 12 keep their mapped type only when iLen is 2; any other length
                    // gives ftUnknown.
                    if (FieldDesc.iLen != 2)
                        FieldType = Elrevia.Vcl.Db.TFieldType.ftUnknown;
                    break;
                case 6:
                    if (((FieldDesc.iSubType == 29)))
                    {
                        // Subtype 29 of code 6 becomes ftAutoInc and is marked not required,
                        // whatever its nullability.
                        FieldType = Elrevia.Vcl.Db.TFieldType.ftAutoInc;
                        Required = false;
                    }
                    break;
                case 7:
                    if (((FieldDesc.iSubType == 21)))
                        FieldType = Elrevia.Vcl.Db.TFieldType.ftCurrency;
                    break;
                case 8:
                case 25:
                    // The normalised scale becomes Size and the precision becomes Precision.
                    Size = (uint)global::System.Math.Abs(FieldDesc.iUnits2);
                    FieldPrecision = FieldDesc.iUnits1;
                    break;
                case 20:
                case 21:
                    Size = (uint)FieldDesc.iUnits2;
                    FieldPrecision = FieldDesc.iUnits1;
                    break;
                case 3:
                    Size = (uint)FieldDesc.iUnits1;
                    // Subtypes 22 to 36 index BlobTypeMap from 0; other subtypes keep the type
                    // from DataTypeMap.
                    if ((FieldDesc.iSubType >= 22) && (FieldDesc.iSubType <= 36))
                        FieldType = SqlExpr.Unit.BlobTypeMap[FieldDesc.iSubType - (int)22];
                    break;
                case 0:
                    break;
            };
            FieldDef = FieldDefs.AddFieldDef();
            FieldDef.FieldNo = FieldID;
            // Incremented before any children are added, so children take the numbers that
            // directly follow their parent.
            FieldID = FieldID + 1;
            FieldDef.Name = UniqueName;
            FieldDef.DataType = FieldType;
            FieldDef.Size = (int)Size;
            FieldDef.Precision = FieldPrecision;
            // Attributes is assigned here rather than combined, so faRequired starts a fresh set
            // that the following lines extend.
            if (Required)
                FieldDef.Attributes = Elrevia.Vcl.Db.TFieldAttributes.faRequired;
            if (FieldDesc.efldrRights == Elrevia.Vcl.DBXpress.FLDRights.fldrREADONLY)
                FieldDef.Attributes = FieldDef.Attributes | Elrevia.Vcl.Db.TFieldAttributes.faReadonly;
            if (FieldDesc.iSubType == 31)
                FieldDef.Attributes = FieldDef.Attributes | Elrevia.Vcl.Db.TFieldAttributes.faFixed;
            // A non-zero bCalcField marks the definition as an internal calculated field.
            FieldDef.InternalCalcField = ((uint)(FieldDesc.bCalcField) != 0);
            switch (FieldType)
            {
                case Elrevia.Vcl.Db.TFieldType.ftADT:
                    // User Defined Types
                    if (FieldDesc.iSubType == 35)
                        FieldDef.Attributes = FieldDef.Attributes | Elrevia.Vcl.Db.TFieldAttributes.faUnNamed;
                    // The loop runs iUnits1 times. Each child is described into FieldDescs[1] from
                    // column FieldDef.FieldNo + ChildPos and added under ChildDefs.
                    int Idx = FieldDesc.iUnits1;
                    ChildPos = 1;
                    if (Idx >= ChildPos) do
                        {
                            LoadFieldDef((ushort)(FieldDef.FieldNo + ChildPos), ref FieldDescs[1]);
                            // The recursive call moves FieldID past each child, so numbering
                            // continues after the last child.
                            AddFieldDesc(FieldDescs, 1, ref FieldID, RequiredFields, FieldDef.ChildDefs);
                        }
                        while (ChildPos++ != Idx);
                    break;
                case Elrevia.Vcl.Db.TFieldType.ftArray:
                    // Arrays
                    Idx = FieldDesc.iUnits1;
                    ChildPos = 1;
                    if (Idx >= ChildPos) do
                        {
                            LoadFieldDef((ushort)(FieldDef.FieldNo + ChildPos), ref FieldDescs[1]);
                            // Array elements are named from a bha slice of the parent's name
                            // followed by "[0]"; the suffix loop then makes repeated element names
                            // unique within ChildDefs by appending _1, _2 and so on.
                            FieldDescs[1].szName = Elrevia.Delphi.System.Unit.bha(FieldDesc.szName, 1, 29) + "[0]";
                            AddFieldDesc(FieldDescs, 1, ref FieldID, RequiredFields, FieldDef.ChildDefs);
                        }
                        while (ChildPos++ != Idx);
                    break;
            };
        }

        /// <summary>
        /// Loads index definitions from the stIndexes schema table for the table this dataset
        /// reads. Rows are grouped by INDEX_NAME: the first row of an index adds it when all its
        /// columns exist in SourceDS, and later rows append their column with a semicolon.
        /// IndexName restricts loading to one index. Table datasets use CommandText as the table
        /// name; other types parse it from the SQL.
        /// </summary>
        protected internal void AddIndexDefs(TCustomSQLDataSet SourceDS, string IndexName = "")
        {
            // With GetMetadata off, loading is marked done without any server query, and IndexDefs
            // stay as they are.
            if (!FGetMetadata)
            {
                FIndexDefsLoaded = true;
            }
            if (!FIndexDefsLoaded)
            {
                TCustomSQLDataSet IndexDS;
                Elrevia.Vcl.Db.TIndexOptions Options;
                Elrevia.Vcl.Db.TIndexDef Def;
                int mask;
                string TableName, ColumnName, Name;
                string DescFlag;
                TSQLSchemaInfo SchemaInfo = FSchemaInfo;
                // CannotLoadIndexDefs also marks loading done for stored procedures and
                // multi-table queries, so they are not retried on later calls.
                if (SchemaInfo.FType == TSchemaType.stNoSchema && !CannotLoadIndexDefs(this))
                {
                    if (this.FCommandType == TSQLCommandType.ctTable)
                        TableName = this.FCommandText;
                    else
                        TableName = Elrevia.Vcl.DBCommon.Unit.GetTableNameFromSQL(this.CommandText);
                    IndexDS = FSQLConnection.OpenSchemaTable(TSchemaType.stIndexes, TableName, "", "", "");
                    if (IndexDS == null)
                    {
                        FSQLConnection.SQLError(0xFFFF, TSQLExceptionType.exceptMetaData, IntPtr.Zero);
                    }
                    try
                    {
                        // Both the field and the property are cleared; they name the same
                        // collection unless IndexDefs was replaced through its setter.
                        FIndexDefs.Clear();
                        IndexDefs.Clear();
                        while (!IndexDS.Eof)
                        {
                            Options = 0;
                            Name = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(IndexDS.FieldByName("INDEX_NAME").Value);
                            // With an IndexName given, rows of other indexes are skipped, but the
                            // cursor still advances below.
                            if (Elrevia.Delphi.System.Unit.bgv(IndexName, "") == 0 || Elrevia.Delphi.System.Unit.bgv(Name, IndexName) == 0)
                            {
                                if (this.FIndexDefs.IndexOf(Name) == -1)
                                {
                                    ColumnName = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(IndexDS.FieldByName("COLUMN_NAME").Value);
                                    if (SourceDS.CheckFieldNames(ColumnName))
                                    {
                                        // Example: INDEX_TYPE 6 sets both ixPrimary (bit value 4)
                                        // and ixUnique (bit value 2); 4 alone gives a primary
                                        // index that is not marked unique.
                                        mask = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(IndexDS.FieldByName("INDEX_TYPE").Value);
                                        if ((mask & 4) == 4)
                                        {
                                            Options |= Elrevia.Vcl.Db.TIndexOptions.ixPrimary;
                                        }
                                        if ((mask & 2) == 2)
                                        {
                                            Options |= Elrevia.Vcl.Db.TIndexOptions.ixUnique;
                                        }
                                        DescFlag = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(IndexDS.FieldByName("SORT_ORDER").Value);
                                        // When the bgv test of SORT_ORDER against "D" gives zero,
                                        // ixDescending is added.
                                        if (Elrevia.Delphi.System.Unit.bgv(DescFlag, "D") == 0)
                                        {
                                            Options |= Elrevia.Vcl.Db.TIndexOptions.ixDescending;
                                        }
                                        FIndexDefs.Add(Name, ColumnName, Options);
                                    }
                                }
                                else
                                {
                                    Def = FIndexDefs.Find(Name);
                                    // Multi-column indexes arrive as one row per column. Example:
                                    // rows with columns A and then B give Fields "A;B". This path
                                    // does not run CheckFieldNames again.
                                    Def.Fields = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Elrevia.Vcl.Variants.VariantHelper.op_Addition(Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Def.Fields + ";"), IndexDS.FieldByName("COLUMN_NAME").Value));
                                }
                            }
                            IndexDS.Next();
                        }
                    }
                    finally
                    {
                        // The schema table goes back to the connection even when a field lookup
                        // throws.
                        FSQLConnection.FreeSchemaTable(IndexDS);
                    }
                    // Set only after a complete scan, so a failure leaves loading to be retried.
                    FIndexDefsLoaded = true;
                }
            }
        }

        /// <summary>
        /// A zero status passes through. Any non-zero status goes to SQLError, which raises, so
        /// callers can wrap native calls inline.
        /// </summary>
        protected internal ushort Check(ushort status, TSQLExceptionType eType)
        {
            if (status != 0)
                SQLError(status, eType);
            return status;
        }

        /// <summary>
        /// Turns a silent preparation failure into an error. SetPrepared does not pass its
        /// exceptions on and leaves FSQLCommand zero, so a zero handle outside schema mode is the
        /// sign of failure. The last recorded error is raised again when one exists; otherwise
        /// queries and sorted datasets get SPrepareError, and table or procedure names get
        /// SObjectNameError.
        /// </summary>
        protected internal void CheckPrepareError()
        {
            if (this.FSQLCommand == IntPtr.Zero)
                if (FSchemaInfo.FType == TSchemaType.stNoSchema)
                    if (Elrevia.Delphi.System.Unit.bgv(FLastError, "") != 0)
                        SQLError(0, TSQLExceptionType.exceptUseLast);
                    else if (CommandType == TSQLCommandType.ctQuery || Elrevia.Delphi.System.Unit.bgv(SortFieldNames, "") != 0)
                        Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SPrepareError"), null);
                    else
                        Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SObjectNameError"), null);
        } // TCustomSQLDataSet.CheckPrepareError

        protected internal void ClearIndexDefs()
        {
            // Clearing the loaded flag together with the definitions makes the next AddIndexDefs
            // call query the server again.
            FIndexDefs.Clear();
            FIndexDefsLoaded = false;
        }

        protected internal override void CloseCursor()
        {
            base.CloseCursor();
        }

        /// <summary>
        /// Marks the parameter count unknown. If the command was opened, it is closed and dropped
        /// from SQLResources; the handle itself stays allocated, so a later execute can reuse it.
        /// </summary>
        protected internal void CloseStatement()
        {
            FParamCount = -1;
            if (this.FSQLCommand != IntPtr.Zero && this.FStatementOpen)
            {
                Elrevia.Vcl.DBXpress.Unit.ISQLCommand_close(this.FSQLCommand);
                SqlExpr.Unit.SQLResources.RemoveCommand(this.FSQLCommand);
            }
        } // TCustomSQLDataSet.CloseStatement

        /// <summary>
        /// Registers DesignerData as a streamed property with its reader and writer.
        /// DesignerDataStored decides whether it is written, comparing with the ancestor when there
        /// is one.
        /// </summary>
        protected internal override void DefineProperties(Elrevia.Vcl.Classes.TFiler Filer)
        {
            SqlFilerHolder Locals;
            Locals.Filer = Filer;
            base.DefineProperties(Locals.Filer);
            Locals.Filer.DefineProperty("DesignerData", new Elrevia.Vcl.Classes.TReaderProc(ReadDesignerData), new Elrevia.Vcl.Classes.TWriterProc(WriteDesignerData), DesignerDataStored(this, ref Locals));
        }

        /// <summary>
        /// Runs a statement and returns RowsAffected. ExecDirect false prepares and executes
        /// through the normal path; true sends CommandText with executeImmediate on a fresh
        /// command. A returned cursor triggers SetParamsFromCursor and is then released together
        /// with the statement. Without a cursor the prepared command is only closed, so a repeated
        /// call can reuse it.
        /// </summary>
        protected internal virtual int InternalExecSQL(bool ExecDirect = false)
        {
            this.CheckInactive();
            this.CheckConnection(EConnectFlag.eConnect);
            try
            {
                // Reset before execution so that GetRowsAffected asks the command afresh.
                this.FRowsAffected = 0;
                if (ExecDirect == false)
                {
                    this.SetPrepared(true);
                    // SetPrepared does not pass preparation errors on, so they are surfaced here
                    // before executing.
                    this.CheckPrepareError();
                    this.ExecuteStatement();
                }
                else
                {
                    // The direct path skips PrepareStatement and sends the original CommandText,
                    // not the text built by GetQueryFromType.
                    this.CheckStatement(false);
                    this.Check(Elrevia.Vcl.DBXpress.Unit.ISQLCommand_executeImmediate(this.FSQLCommand, this.CommandText, ref this.FSQLCursor), TSQLExceptionType.exceptCommand);
                }
                if (this.FSQLCursor != IntPtr.Zero)
                    this.SetParamsFromCursor();
                // RowsAffected is read before the finally block frees or closes the command that
                // it reads from.
                return this.RowsAffected;
            }
            finally
            {
                // Cleanup order: a cursor means the command is fully freed; a direct command is
                // not reused and is freed; a prepared command without a cursor is only closed.
                if (this.FSQLCursor != IntPtr.Zero)
                {
                    this.FreeCursor();
                    this.FreeStatement();
                }
                else if (ExecDirect) this.FreeStatement();
                else this.CloseStatement();
            }
        }

        /// <summary>
        /// Runs the prepared command, or opens a schema cursor in schema mode, leaving FSQLCursor
        /// set when a result set exists. Parameters are bound first, except when the next result
        /// set is fetched. Afterwards FStatementOpen is set and FRecords is reset to -1, so the
        /// next RecordCount counts again.
        /// </summary>
        protected internal void ExecuteStatement()
        {
            ushort iStatus;
            if (FSchemaInfo.FType == TSchemaType.stNoSchema)
            {
                // Stored procedures bind their parameters even when there are none; other
                // statements bind only when there are parameters.
                if (this.FParams != null && !this.FGetNextRecordSet)
                    if (this.CommandType == TSQLCommandType.ctStoredProc)
                        SqlExpr.Unit.SetProcedureParams(this.FSQLConnection, this.FSQLCommand, this.Params, ProcParams);
                    else if (FParams.Count > 0)
                        SqlExpr.Unit.SetQueryParams(this.FSQLConnection, this.FSQLCommand, this.Params);
                if (this.FGetNextRecordSet)
                {
                    // Status 100 is accepted without raising but makes the dataset inactive;
                    // output parameters are read only when a next cursor was obtained.
                    iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLCommand_getNextCursor(this.FSQLCommand, ref this.FSQLCursor);
                    switch (iStatus)
                    {
                        case 0: break;
                        case 100: break;
                        default: this.Check(iStatus, TSQLExceptionType.exceptCommand); break;
                    };
                    if (iStatus != 0)
                        Active = false;
                    else if (Params.Count > 0)
                        GetOutputParams(FProcParams);
                }
                else
                {
                    this.Check(Elrevia.Vcl.DBXpress.Unit.ISQLCommand_execute(this.FSQLCommand, ref this.FSQLCursor), TSQLExceptionType.exceptCommand);
                    // Stored procedures read back output parameters right after execution.
                    if ((this.CommandType == TSQLCommandType.ctStoredProc) && (this.Params.Count > 0))
                        this.GetOutputParams(this.FProcParams);
                }
            }
            else
                this.OpenSchema();
            this.FStatementOpen = true;
            this.FRecords = -1;
        }

        /// <summary>
        /// Releasing the cursor also clears FStatementOpen, so a following CloseStatement does not
        /// close the command.
        /// </summary>
        protected internal void FreeCursor()
        {
            if (this.FSQLCursor != IntPtr.Zero)
            {
                Elrevia.Vcl.DBXpress.Unit.ISQLCursor_release(FSQLCursor);
                FSQLCursor = IntPtr.Zero;
                FStatementOpen = false;
            }
        }

        /// <summary>
        /// Replaces the blob buffer with an empty array and returns the calculated-field block to
        /// FBufferList. The pointer is zeroed, so a second call does nothing to it.
        /// </summary>
        protected internal void FreeBuffers()
        {
            if (this.FBlobBuffer != null)
            {
                ref byte[] blobBufferRef = ref this.FBlobBuffer;
                byte[] oldBuffer = this.FBlobBuffer;
                byte[] newBuffer = new byte[0];
                byte[] copyTarget = newBuffer;
                if (oldBuffer != null)
                {
                    int copyLength;
                    if ((copyLength = oldBuffer.Length) > 0)
                    {
                        copyLength = 0;
                    }
                    if (copyLength > 0)
                    {
                        Array.Copy(oldBuffer, copyTarget, copyLength);
                    }
                }
                blobBufferRef = newBuffer;
            };
            if (this.FCalcFieldsBuffer != IntPtr.Zero)
            {
                this.FBufferList.FreeHGlobal(this.FCalcFieldsBuffer);
                this.FCalcFieldsBuffer = IntPtr.Zero;
            }
        } // TCustomSQLDataSet.FreeBuffers

        /// <summary>
        /// Tears down the native command: the cursor first, then the command is closed,
        /// unregistered and released, and any cloned connection is freed; FPrepared and FParamCount
        /// are reset. Schema datasets with no command still free a cloned connection. In each case
        /// FieldDefs are marked out of date and index definitions are cleared, so both load again
        /// on next use.
        /// </summary>
        protected internal void FreeStatement()
        {
            if (this.FSQLCommand != IntPtr.Zero)
            {
                this.FreeCursor();
                this.CloseStatement();
                SqlExpr.Unit.SQLResources.RemoveCommand(this.FSQLCommand);
                Elrevia.Vcl.DBXpress.Unit.ISQLCommand_release(this.FSQLCommand);
                // The handle is zeroed right after release, so later calls see no command and take
                // the no-command branch.
                this.FSQLCommand = IntPtr.Zero;
                if (this.FSQLConnection != null)
                    if (this.FClonedConnection != null)
                    {
                        object clonedConnectionObj = this.FClonedConnection as object;
                        Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref clonedConnectionObj);
                        this.FClonedConnection = clonedConnectionObj as TSQLConnection;
                    }
                this.FPrepared = false;
                this.FParamCount = -1;
            }
            else if (this.FSchemaInfo.FType != TSchemaType.stNoSchema)
                if (this.FClonedConnection != null)
                {
                    object clonedConnectionObj = this.FClonedConnection as object;
                    Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref clonedConnectionObj);
                    this.FClonedConnection = clonedConnectionObj as TSQLConnection;
                }
            if (this.FieldDefs != null)
                this.FieldDefs.Updated = false;
            this.ClearIndexDefs();

        } // TCustomSQLDataSet.FreeStatement

        protected internal override bool GetCanModify()
        {
            return false;
        }

        protected internal override Elrevia.Vcl.Db.TDataSource GetDataSource()
        {
            return FDataLink.DataSource;
        }

        /// <summary>
        /// Asks the cursor for the object type name of each TObjectField, passing an ObjTypeDesc
        /// through unmanaged memory that carries the field number in and the type name out. It then
        /// recurses into ADT and array children; for a sparse array whose first element is an ADT,
        /// it recurses into that element's fields.
        /// </summary>
        protected internal void GetObjectTypeNames(Elrevia.Vcl.Db.TFields Fields)
        {
            Elrevia.Vcl.Db.TObjectField o;
            int n;
            int Idx = Fields.Count - 1;
            n = 0;
            int iLen;
            short iSize;
            Elrevia.Vcl.DBXpress.ObjTypeDesc Desc = default;
            if (Idx >= n) do
                {
                    if (Fields[n] is Elrevia.Vcl.Db.TObjectField)
                    {
                        o = Fields[n] as Elrevia.Vcl.Db.TObjectField;
                        Desc.iFldNum = (ushort)o.FieldNo;
                        // The struct is marshalled into a buffer of its own size and read back
                        // only when GetOption returns 0; on any other status the field keeps its
                        // previous ObjectType.
                        iLen = Marshal.SizeOf(typeof(Elrevia.Vcl.DBXpress.ObjTypeDesc));
                        IntPtr Source = Marshal.AllocHGlobal(iLen);
                        try
                        {
                            Marshal.StructureToPtr(Desc, Source, false);
                            if (Elrevia.Vcl.DBXpress.Unit.ISQLCursor_GetOption(this.FSQLCursor, Elrevia.Vcl.DBXpress.TSQLCursorOption.eCurObjectTypeName, Source, (short)iLen, out iSize) == 0)
                            {
                                Desc = (Elrevia.Vcl.DBXpress.ObjTypeDesc)Marshal.PtrToStructure(Source, typeof(Elrevia.Vcl.DBXpress.ObjTypeDesc));
                                o.ObjectType = Desc.szTypeName;
                            }
                        }
                        finally
                        {
                            // The unmanaged block is freed in the finally, even if marshalling or
                            // the option call throws.
                            Marshal.FreeHGlobal(Source);
                        }
                        var FieldType = o.DataType;
                        if ((FieldType == Elrevia.Vcl.Db.TFieldType.ftADT) || (FieldType == Elrevia.Vcl.Db.TFieldType.ftArray))
                            if (o.DataType == Elrevia.Vcl.Db.TFieldType.ftArray && this.SparseArrays && o.Fields[0].DataType == Elrevia.Vcl.Db.TFieldType.ftADT)
                                this.GetObjectTypeNames(((Elrevia.Vcl.Db.TObjectField)o.Fields[0]).Fields);
                            else
                                this.GetObjectTypeNames(o.Fields);
                    }
                }
                while (n++ != Idx);
        } // TCustomSQLDataSet.GetObjectTypeNames

        /// <summary>
        /// Reads back output, input-output and result parameters after execution, pairing Params[n]
        /// with AProcParams[n] and native parameter number n + 1. Cursor-typed parameters are
        /// skipped. Each value is read into a temporary block of Size + 1 bytes and stored as Null
        /// or through SetData.
        /// </summary>
        protected internal void GetOutputParams(Elrevia.Vcl.Classes.TList AProcParams)
        {
            SPParamDesc PP;
            IntPtr Buffer;
            int n;
            int Idx = this.Params.Count - 1;
            n = 0;
            if (Idx >= n) do
                {
                    int IsNull = 0;
                    PP = AProcParams[n] as SPParamDesc;
                    Elrevia.Vcl.Db.TParamType ParamType = Params[n].ParamType;
                    if ((ParamType == Elrevia.Vcl.Db.TParamType.ptOutput || ParamType == Elrevia.Vcl.Db.TParamType.ptInputOutput || ParamType == Elrevia.Vcl.Db.TParamType.ptResult) && PP.iDataType != Elrevia.Vcl.Db.TFieldType.ftCursor)
                    {
                        Buffer = Marshal.AllocHGlobal(Params[n].Size + 1);
                        try
                        {
                            // getParameter receives Params[n].Size as the length, one byte less
                            // than the block allocated above.
                            this.Check(Elrevia.Vcl.DBXpress.Unit.ISQLCommand_getParameter(this.FSQLCommand, (ushort)(n + 1), 0, Buffer, Params[n].Size, ref IsNull), TSQLExceptionType.exceptCommand);
                            if (IsNull == 1)
                                Params[n].Value = Elrevia.Vcl.Variants.Unit.Null();
                            else
                                Params[n].SetData(Buffer);
                        }
                        finally
                        {
                            Marshal.FreeHGlobal(Buffer);
                        }
                    }
                }
                while (n++ != Idx);
        }

        /// <summary>
        /// Fetches the next cursor row. Status 0 yields grOK after calculated fields are computed
        /// into FCalcFieldsBuffer; 10 and 100 end the scan as grEOF without raising; any other
        /// status raises through Check. Buffer, GetMode and DoCheck are not read, because
        /// GetFieldData reads values from the cursor on demand.
        /// </summary>
        protected internal override Elrevia.Vcl.Db.TGetResult GetRecord(IntPtr Buffer, Elrevia.Vcl.Db.TGetMode GetMode, bool DoCheck)
        {
            ushort iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_next(FSQLCursor);
            switch (iStatus)
            {
                case 0: break;
                case 10: break;
                case 100: break;
                default: this.Check(iStatus, TSQLExceptionType.exceptCursor); break;
            };
            if (iStatus == 0)
            {
                this.GetCalcFields(this.FCalcFieldsBuffer);
                return Elrevia.Vcl.Db.TGetResult.grOK;
            }
            else
                return Elrevia.Vcl.Db.TGetResult.grEOF;
        }

        protected internal string GetSortFieldNames()
        {
            return FSortFieldNames;
        }

        protected internal override void InitRecord(IntPtr Buffer)
        {
        }

        /// <summary>
        /// Refreshes by closing and reopening the cursor between the inactive and browse states, so
        /// OpenCursor's prepare and parameter steps run again.
        /// </summary>
        protected internal override void InternalRefresh()
        {
            this.SetState(Elrevia.Vcl.Db.TDataSetState.dsInactive);
            this.CloseCursor();
            this.OpenCursor(false);
            this.SetState(Elrevia.Vcl.Db.TDataSetState.dsBrowse);
        }

        protected internal override void Loaded()
        {
            base.Loaded();
        }

        /// <summary>
        /// Forward-only search that scans rows from First. Before searching, it stores the current
        /// row's value for each field in CurrentValues along with the field names. If no row
        /// matches the key values, a second scan looks for the saved row. KeyFields may be
        /// separated by ';' or ','. SyncCursor is not read.
        /// </summary>
        protected internal bool LocateRecord([In] string KeyFields, [In] [Elrevia.Vcl.Variants.Variant] object KeyValues, Elrevia.Vcl.Db.TLocateOptions Options, bool SyncCursor)
        {
            this.CheckBrowseMode();
            this.CursorPosChanged();
            int n, Idx;
            Elrevia.Vcl.Classes.TStrings Fields;
            object CurrentValues;
            Elrevia.Vcl.Classes.TStrings Strings = new Elrevia.Vcl.Classes.TStringList();
            Fields = new Elrevia.Vcl.Classes.TStringList();
            try
            {
                // Semicolons become commas so that CommaText splits the key list; "A;B" yields the
                // items A and B.
                Strings.CommaText = Elrevia.Vcl.SysUtils.Unit.StringReplace(KeyFields, ";", ",", Elrevia.Vcl.SysUtils.TReplaceFlags.rfReplaceAll);
                bool bPartialKey = (Options & Elrevia.Vcl.Db.TLocateOptions.loPartialKey) != 0;
                bool bCaseIns = (Options & Elrevia.Vcl.Db.TLocateOptions.loCaseInsensitive) != 0;
                // A single key value is wrapped in a one-element array, so RecordMatches can index
                // it by position.
                object SearchValues = Elrevia.Vcl.Variants.Unit.VarIsArray(KeyValues) ? KeyValues : Elrevia.Vcl.Variants.Unit.VarArrayOf(new object[] {KeyValues});
                // The array bounds run from 0 to FieldCount, one element more than the number of
                // fields copied below.
                CurrentValues = Elrevia.Vcl.Variants.Unit.VarArrayCreate(new int[] {0, this.FieldCount}, 12);
                Idx = this.FieldCount - 1;
                n = 0;
                if (Idx >= n) do
                {
                    Elrevia.Vcl.Variants.VariantHelper.set_Items(CurrentValues, new int[]{n}, this.Fields[n].Value);
                    Fields.Add(this.Fields[n].FieldName);
                }
                while (n++ != Idx);

                this.First();
                while (!this.Eof)
                {
                    if (RecordMatches(this, Strings, SearchValues, bCaseIns, bPartialKey))
                    {
                        break;
                    }
                    this.Next();
                }
                if (this.Eof)
                {
                    this.First();
                    while (!this.Eof)
                    {
                        // The saved row is matched by an exact, case-sensitive comparison of each
                        // field.
                        if (RecordMatches(this, Fields, CurrentValues, false, false))
                        {
                            break;
                        }
                        this.Next();
                    }
                }
                return !this.Eof;
            }
            finally
            {
                // Both string lists are freed in the finally, even when a scan throws.
                Strings.Free();
                Fields.Free();
            }
        } // TCustomSQLDataSet.LocateRecord

        /// <summary>
        /// Opening sequence: a dataset outside schema mode must have command text, the connection
        /// must be connected, preparation must succeed as CheckPrepareError verifies, and
        /// parameters are refreshed from a master data source before the base class opens.
        /// </summary>
        protected internal override void OpenCursor(bool InfoQuery)
        {
            if (this.FSchemaInfo.FType == TSchemaType.stNoSchema && Elrevia.Delphi.System.Unit.bgv(FCommandText, "") == 0)
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNoSqlStatement"), null);
            this.CheckConnection(EConnectFlag.eConnect);
            this.SetPrepared(true);
            this.CheckPrepareError();
            if (this.FDataLink.DataSource != null)
                this.SetParamsFromCursor();
            base.OpenCursor(false);
        }

        /// <summary>
        /// Opens a metadata cursor into FSQLCursor for the current schema type, after
        /// SetSchemaOption has set the catalog and schema. Table and procedure lists pass
        /// IntPtr.Zero instead of a pattern when the bgv test of the pattern against "" gives zero,
        /// and procedure queries first set the package option and skip the query if that fails.
        /// iStatus starts at 100, so stNoSchema reaches SQLError; ExecuteStatement calls this only
        /// when a schema type is set.
        /// </summary>
        protected internal virtual void OpenSchema()
        {
            ushort iStatus = 100;
            if (this.FSQLConnection == null)
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SConnectionNameMissing"), null);
            SetSchemaOption();
            switch (this.FSchemaInfo.FType)
            {
                case TSchemaType.stTables:
                    // The table scope comes from the connection's FTableScope through
                    // GetTableScope.
                    uint iTableType = Unit.GetTableScope(GetInternalConnection().FTableScope);
                    if (Elrevia.Delphi.System.Unit.bgv(this.FSchemaInfo.Pattern, "") == 0)
                        iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_getTables(GetInternalConnection().FSQLMetaData, IntPtr.Zero, iTableType, out FSQLCursor);
                    else
                        iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_getTables(GetInternalConnection().FSQLMetaData, FSchemaInfo.Pattern, iTableType, out FSQLCursor);
                    break;
                case TSchemaType.stSysTables:
                    if (Elrevia.Delphi.System.Unit.bgv(this.FSchemaInfo.Pattern, "") == 0)
                        iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_getTables(GetInternalConnection().FSQLMetaData, IntPtr.Zero, 4, out FSQLCursor);
                    else
                        iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_getTables(GetInternalConnection().FSQLMetaData, FSchemaInfo.Pattern, 4, out FSQLCursor);
                    break;
                case TSchemaType.stColumns:
                    // Columns are requested for FSchemaInfo.ObjectName, which SetSchemaOption may
                    // have replaced with the name the connection reported.
                    iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_getColumns(GetInternalConnection().FSQLMetaData, FSchemaInfo.ObjectName, FSchemaInfo.Pattern, 0, out FSQLCursor);
                    break;
                case TSchemaType.stProcedures:
                    iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_SetOption(GetInternalConnection().FSQLMetaData, Elrevia.Vcl.DBXpress.TSQLMetaDataOption.eMetaPackageName, FSchemaInfo.PackageName);
                    if (iStatus == 0)
                        if (Elrevia.Delphi.System.Unit.bgv(this.FSchemaInfo.Pattern, "") == 0)
                            iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_getProcedures(GetInternalConnection().FSQLMetaData, IntPtr.Zero, 1, out FSQLCursor);
                        else
                            iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_getProcedures(GetInternalConnection().FSQLMetaData, FSchemaInfo.Pattern, 1, out FSQLCursor);
                    break;
                case TSchemaType.stPackages:
                    iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_getObjectList(GetInternalConnection().FSQLMetaData, Elrevia.Vcl.DBXpress.TSQLObjectType.eObjTypePackage, out FSQLCursor);
                    break;
                case TSchemaType.stProcedureParams:
                    iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_SetOption(GetInternalConnection().FSQLMetaData, Elrevia.Vcl.DBXpress.TSQLMetaDataOption.eMetaPackageName, FSchemaInfo.PackageName);
                    if (iStatus == 0)
                        if (Elrevia.Delphi.System.Unit.bgv(this.FSchemaInfo.Pattern, "") == 0)
                            iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_getProcedureParams(GetInternalConnection().FSQLMetaData, FSchemaInfo.ObjectName, IntPtr.Zero, out FSQLCursor);
                        else
                            iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_getProcedureParams(GetInternalConnection().FSQLMetaData, FSchemaInfo.ObjectName, FSchemaInfo.Pattern, out FSQLCursor);
                    break;
                case TSchemaType.stIndexes:
                    iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_getIndices(GetInternalConnection().FSQLMetaData, FSchemaInfo.ObjectName, 0, out FSQLCursor);
                    break;
                case TSchemaType.stNoSchema:
                    break;
            };
            // The error is raised through the internal connection, the one the metadata calls
            // used.
            if (iStatus != 0)
                GetInternalConnection().SQLError(iStatus, TSQLExceptionType.exceptMetaData, IntPtr.Zero);
        }

        /// <summary>
        /// Outside component loading, a property change unprepares and frees the statement and
        /// clears NativeCommand, the cached record count, SortFieldNames, CommandText and Params.
        /// During loading nothing is reset, so streamed values are kept.
        /// </summary>
        protected internal void PropertyChanged()
        {
            if ((Elrevia.Vcl.Classes.TComponentHelper.get_ComponentState(this) & Elrevia.Vcl.Classes.TComponentState.csLoading) == 0)
            {
                this.SetPrepared(false);
                this.FNativeCommand = "";
                this.FRecords = -1;
                this.FreeStatement();
                if (Elrevia.Delphi.System.Unit.bgv(SortFieldNames, "") != 0)
                    this.FSortFieldNames = "";
                if (Elrevia.Delphi.System.Unit.bgv(this.FCommandText, "") != 0)
                    this.FCommandText = "";
                this.FParams.Clear();
            }
        } // TCustomSQLDataSet.PropertyChanged

        protected internal override void SetBufListSize(int Value)
        {
        }

        /// <summary>
        /// Applies a new command text only when its bgv test against the current text is non-zero.
        /// The dataset must be inactive. PropertyChanged resets state first, including the old
        /// text, and the new text is stored without leading blanks. With a connection, ParamCheck
        /// on and a type other than ctTable, parameters are rebuilt from the SQL: an SQL master
        /// dataset types them by parameter name, and otherwise the parser's field names are matched
        /// against the design-time probe.
        /// </summary>
        protected internal virtual void SetCommandText([In] string Value)
        {
            if (Elrevia.Delphi.System.Unit.bgv(FCommandText, Value) != 0)
            {
                CheckInactive();
                PropertyChanged();
                // Only leading blanks are removed, so PrepareStatement's first-token check sees
                // the statement keyword at position 1.
                FCommandText = Elrevia.Vcl.SysUtils.Unit.TrimLeft(Value);
                if (this.SQLConnection != null && Elrevia.Delphi.System.Unit.bgv(Value, "") != 0 && FParamCheck && FCommandType != TSQLCommandType.ctTable)
                {
                    bool result;
                    if ((FDataLink.DataSource == null) || !(FDataLink.DataSource.DataSet is TCustomSQLDataSet))
                        result = false;
                    else
                        result = true;
                    bool sourceDSDefined = result;
                    Elrevia.Vcl.Db.TDataSet DataSet = (sourceDSDefined == true ? FDataLink.DataSource.DataSet : null);
                    this.SetParamsFromSQL(DataSet, !sourceDSDefined);
                }
                // Listeners are notified once, after the text and the parameters have both been
                // updated.
                this.DataEvent(Elrevia.Vcl.Db.TDataEvent.dePropertyChange, null);
            }
        } // TCustomSQLDataSet.SetCommandText

        /// <summary>
        /// Stores a calculated field in FCalcFieldsBuffer: a flag byte of 1 at Field.Offset
        /// followed by DataSize bytes, or a flag of 0 when Buffer is zero. Example: DataSize 2
        /// writes Buffer[0] and Buffer[1] to Offset+1 and Offset+2. Fields with FieldNo of 1 or
        /// more are ignored.
        /// </summary>
        protected internal override void SetFieldData(Elrevia.Vcl.Db.TField Field, IntPtr Buffer)
        {
            int I, Idx;
            IntPtr CalcFieldPtr = this.FCalcFieldsBuffer;
            if (Field.FieldNo < 1)
            {
                CalcFieldPtr = IntPtr.Add(CalcFieldPtr, Field.Offset);
                if (Buffer != IntPtr.Zero)
                {
                    Marshal.WriteByte(CalcFieldPtr, (byte)1);
                    I = 1;
                    Idx = Field.DataSize;
                    if (Idx >= I)
                    {
                        do
                        {
                            Marshal.WriteByte(CalcFieldPtr, I, Marshal.ReadByte(Buffer, I - 1));
                        }
                        while (I++ != Idx);
                    }
                }
                else
                    Marshal.WriteByte(CalcFieldPtr, (byte)0);
            }
        }

        /// <summary>
        /// Copies master field values, matched by parameter name, into parameters that are not
        /// bound, when a master data source exists and its dataset is not at Eof. Bound is set back
        /// to false after AssignField, so the next call refreshes the parameter again.
        /// </summary>
        protected internal void SetParamsFromCursor()
        {
            if (this.FDataLink.DataSource != null && FParams.Count > 0)
            {
                Elrevia.Vcl.Db.TParam Param;
                int n;
                Elrevia.Vcl.Db.TDataSet DataSet = this.FDataLink.DataSource.DataSet;
                // A master at Eof, or a data source with no dataset, leaves the parameters
                // unchanged.
                if (DataSet?.Eof == false)
                {
                    int Idx = FParams.Count - 1;
                    n = 0;
                    if (Idx >= n) do
                        {
                            Param = FParams[n];
                            if (!Param.Bound)
                            {
                                Param.AssignField(DataSet.FieldByName(Param.Name));
                                Param.Bound = false;
                            }
                        }
                        while (n++ != Idx);
                }
            }
        } // TCustomSQLDataSet.SetParamsFromCursor

        protected internal void SetSortFieldNames(string Value)
        {
            this.FSortFieldNames = Value;
        } // TCustomSQLDataSet.SetSortFieldNames

        /// <summary>
        /// Builds the error text and raises. A status from 1 to 100 adds an SDBXError line: SNODATA
        /// for 64, SSQLERROR for 65 and DbxError[OpStatus] otherwise. For cursor and command errors
        /// the native message is fetched into a buffer of its reported length plus one and
        /// formatted through SSQLServerError. The parts join with CR LF; if both are empty,
        /// LastError is reused, and failing that SDBXUNKNOWNERROR names the status.
        /// </summary>
        protected internal void SQLError(ushort OpStatus, TSQLExceptionType eType)
        {
            short iLen = default;
            ushort eStatus;
            System.Text.StringBuilder OpBuff;
            string OpMessage = "";
            string CmdMsg = "";
            string resString = "";
            // eStatus starts non-zero, so the native message is used only when a fetch below
            // succeeded.
            eStatus = 100;
            OpBuff = null;
            if (OpStatus > 0 && OpStatus <= 100)
                if (OpStatus == 64)
                    OpMessage = Elrevia.Vcl.SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDBXError"), new object[] {Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNODATA")});
                else if (OpStatus == 65)
                    OpMessage = Elrevia.Vcl.SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDBXError"), new object[] {Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SSQLERROR")});
                else
                    OpMessage = Elrevia.Vcl.SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDBXError"), new object[] {SqlExpr.Unit.DbxError[OpStatus]});
            // Connection and metadata error types fetch no native message here and rely on the
            // status line or LastError.
            switch (eType)
            {
                case TSQLExceptionType.exceptCursor:
                    eStatus = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getErrorMessageLen(this.FSQLCursor, out iLen);
                    if (eStatus == 0)
                        if (iLen > 0)
                        {
                            OpBuff = new System.Text.StringBuilder(iLen + 1);
                            eStatus = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getErrorMessage(this.FSQLCursor, OpBuff);
                        };
                    break;
                case TSQLExceptionType.exceptCommand:
                    eStatus = Elrevia.Vcl.DBXpress.Unit.ISQLCommand_getErrorMessageLen(this.FSQLCommand, out iLen);
                    if (eStatus == 0)
                        if (iLen > 0)
                        {
                            OpBuff = new System.Text.StringBuilder(iLen + 1);
                            eStatus = Elrevia.Vcl.DBXpress.Unit.ISQLCommand_getErrorMessage(this.FSQLCommand, OpBuff);
                        };
                    break;
                case TSQLExceptionType.exceptUseLast:
                    // exceptUseLast sets a non-zero status, so no native message is added and
                    // LastError is reused, which is what CheckPrepareError relies on when it
                    // passes status 0.
                    eStatus = 8;
                    break;
            };
            // Example: OpStatus 65 with the command message M gives the SDBXError line with
            // SSQLERROR, then CR LF, then the SSQLServerError text for M.
            if ((eStatus == 0) && (iLen > 0))
                CmdMsg = Elrevia.Vcl.SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SSQLServerError"), new object[] {OpBuff.ToString()});
            // A key without its resource text has no place for the server's message, so it follows the key.
            if ((eStatus == 0) && (iLen > 0) && CmdMsg.IndexOf(OpBuff.ToString()) < 0)
                CmdMsg = CmdMsg + ": " + OpBuff.ToString();
            if (OpMessage.Length > 0)
                resString = OpMessage;
            if (CmdMsg.Length > 0)
            {
                if (resString.Length > 0)
                    resString += "\r" + "\n";
                resString += CmdMsg;
            }
            // CheckStatement clears FLastError, so only an error recorded since the last statement
            // setup is reused here.
            if ((resString.Length == 0) && (Elrevia.Delphi.System.Unit.bgv(LastError, "") != 0))
                resString = LastError;
            if (resString.Length == 0)
                resString = Elrevia.Vcl.SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDBXUNKNOWNERROR"), new object[] {Elrevia.Vcl.SysUtils.Unit.IntToStr((int)OpStatus)});
            FLastError = resString;
            // The composed text is stored before raising, so a later call with no message of its
            // own can repeat it.
            Elrevia.Vcl.Db.Unit.DatabaseError(resString, null);
        } // TCustomSQLDataSet.SQLError

        /// <summary>
        /// Delegates to AddIndexDefs, which does nothing once FIndexDefsLoaded is set.
        /// </summary>
        protected internal override void UpdateIndexDefs()
        {
            this.AddIndexDefs(this, "");
        }

        protected internal byte[] BlobBuffer
        {
            get
            {
                return FBlobBuffer;
            }
            set
            {
                FBlobBuffer = value;
            }
        }
        /// <summary>
        /// Setting CurrentBlobSize resizes FBlobBuffer through SetCurrentBlobSize.
        /// </summary>
        protected internal uint CurrentBlobSize
        {
            get
            {
                return FCurrentBlobSize;
            }
            set
            {
                SetCurrentBlobSize(value);
            }
        }
        protected internal Elrevia.Vcl.Db.TDataLink DataLink
        {
            get
            {
                return FDataLink;
            }
        }
        /// <summary>
        /// Returns the cloned connection when one exists, otherwise the attached connection.
        /// </summary>
        protected internal TSQLConnection InternalConnection
        {
            get
            {
                return GetInternalConnection();
            }
        }
        protected internal string LastError
        {
            get
            {
                return FLastError;
            }
            set
            {
                FLastError = value;
            }
        }
        protected internal string NativeCommand
        {
            get
            {
                return FNativeCommand;
            }
            set
            {
                FNativeCommand = value;
            }
        }
        /// <summary>
        /// Reading loads the descriptors lazily through GetProcParams; setting stores the list as
        /// given.
        /// </summary>
        protected internal Elrevia.Vcl.Classes.TList ProcParams
        {
            get
            {
                return GetProcParams();
            }
            set
            {
                FProcParams = value;
            }
        }
        /// <summary>
        /// Read through GetRowsAffected, which caches positive counts.
        /// </summary>
        protected internal int RowsAffected
        {
            get
            {
                return GetRowsAffected();
            }
        }
        /// <summary>
        /// Stores the size and, when a command exists, passes it to the command as eCommBlobSize.
        /// </summary>
        protected internal void SetMaxBlobSize(int MaxSize)
        {
            FMaxBlobSize = MaxSize;
            if (FSQLCommand != IntPtr.Zero)
                Elrevia.Vcl.DBXpress.Unit.ISQLCommand_SetOption(FSQLCommand, Elrevia.Vcl.DBXpress.TSQLCommandOption.eCommBlobSize, MaxSize);
        }
        /// <summary>
        /// Sets the text directly, skipping PropertyChanged and parameter parsing; clearing
        /// FNativeCommand makes CheckStatement rebuild it from the new text.
        /// </summary>
        protected internal void SetFCommandText([In] String Value)
        {
            this.CheckInactive();
            this.FCommandText = Value;
            this.FNativeCommand = "";
        }
        /// <summary>
        /// Computed by GetParamCount; PrepareStatement passes it to the native prepare as the
        /// parameter count.
        /// </summary>
        protected internal int ParamCount
        {
            get
            {
                return GetParamCount();
            }
        }

        protected internal TSQLSchemaInfo SchemaInfo
        {
            get
            {
                return FSchemaInfo;
            }
            set
            {
                FSchemaInfo = value;
            }
        }

        protected internal TSQLCommandType CommandType
        {
            get
            {
                return FCommandType;
            }
            [ param: In ]
            set
            {
                SetCommandType(value);
            }
        }
        protected internal Elrevia.Vcl.Db.TDataSource DataSource
        {
            get
            {
                return GetDataSource();
            }
            set
            {
                SetDataSource(value);
            }
        }
        protected internal int MaxBlobSize
        {
            get
            {
                return FMaxBlobSize;
            }
            set
            {
                SetMaxBlobSize(value);
            }
        }
        /// <summary>
        /// Counts records with a separate count query and caches the result in FRecords until
        /// ExecuteStatement or PropertyChanged resets it to -1. Tables count through the quoted
        /// object name the connection reports. Single-table queries reuse their where part, with
        /// any order by part cut off. Queries with parameters, with distinct or with no parseable
        /// table, and all stored procedures, raise SNOTSUPPORTED.
        /// </summary>
        protected internal override int GetRecordCount()
        {
            string SQL = default;
            if (this.FRecords != -1)
                return FRecords;
            else
            {
                this.CheckConnection(EConnectFlag.eConnect);
                if (Elrevia.Delphi.System.Unit.bgv(CommandText, "") == 0)
                    Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNoSqlStatement"), null);
                ushort iStatus;
                int QuotePos;
                IntPtr Buffer;
                short BufferLen;
                switch (CommandType)
                {
                    case TSQLCommandType.ctTable:
                        // This first form is replaced below by the quoted name the connection
                        // reports for the qualified name.
                        SQL = "select count(*) from " + this.GetQuoteChar() + FCommandText + this.GetQuoteChar();
                        iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(this.GetInternalConnection().FISQLConnection, Elrevia.Vcl.DBXpress.TSQLConnectionOption.eConnQualifiedName, CommandText);
                        if (iStatus != 0)
                            SQLError(iStatus, TSQLExceptionType.exceptConnection);
                        Buffer = Marshal.AllocHGlobal(256);
                        try
                        {
                            Elrevia.Vcl.DBCommon.Unit.InitializeBuffer(Buffer, 256, 0);
                            iStatus = Elrevia.Vcl.DBXpress.Unit.ISQLConnection_GetOption(GetInternalConnection().FISQLConnection, Elrevia.Vcl.DBXpress.TSQLConnectionOption.eConnQuotedObjectName, Buffer, 256, out BufferLen);
                            if (iStatus != 0)
                                SQLError(iStatus, TSQLExceptionType.exceptConnection);
                            // PtrToStringAnsi without a length reads up to the first zero byte, so
                            // BufferLen is not used.
                            SQL = "select count(*) from " + Marshal.PtrToStringAnsi(Buffer);
                        }
                        finally
                        {
                            Marshal.FreeHGlobal(Buffer);
                        }
                        break;
                    case TSQLCommandType.ctQuery:
                        string ucText = Elrevia.Vcl.DBCommon.Unit.GetTableNameFromSQL(FCommandText);
                        // Any parameters rule out counting, since the count query would have no
                        // values to bind for them.
                        if (Elrevia.Delphi.System.Unit.bgv(ucText, "") == 0 || Params.Count > 0)
                            Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNOTSUPPORTED"), null);
                        if (Elrevia.Delphi.System.Unit.Pos(" distinct ", Elrevia.Vcl.SysUtils.Unit.LowerCase(FCommandText)) == 0)
                            SQL = "select count(*) from ";
                        else
                            Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNOTSUPPORTED"), null);
                        // QuotePos marks " where " in the lowercased text. Without it, the count
                        // runs over the whole quoted table. With it, the bha slice of FCommandText
                        // from that position is appended, and if " order by " then appears, a bha
                        // slice from position 1 up to it is kept.
                        QuotePos = Elrevia.Delphi.System.Unit.Pos(" where ", Elrevia.Vcl.SysUtils.Unit.LowerCase(FCommandText));
                        if (QuotePos == 0)
                            SQL = SQL + this.GetQuoteChar() + ucText + this.GetQuoteChar();
                        else
                        {
                            SQL = SQL + this.GetQuoteChar() + ucText + this.GetQuoteChar() + Elrevia.Delphi.System.Unit.bha(FCommandText, QuotePos, (FCommandText?.Length ?? 0) - (QuotePos - 1));
                            QuotePos = Elrevia.Delphi.System.Unit.Pos(" order by ", Elrevia.Vcl.SysUtils.Unit.LowerCase(SQL));
                            if (QuotePos > 0)
                                SQL = Elrevia.Delphi.System.Unit.bha(SQL, 1, QuotePos - 1);
                        }
                        break;
                    case TSQLCommandType.ctStoredProc:
                        Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNOTSUPPORTED"), null);
                        break;
                };
                // GetRows runs the count statement on FSQLConnection rather than on the internal
                // connection.
                this.FRecords = SqlExpr.Unit.GetRows(SQL, FSQLConnection);
                return this.FRecords;
            }
        }
        protected internal Elrevia.Vcl.Db.TParams Params
        {
            get
            {
                return FParams;
            }
            [ param: In ]
            set
            {
                SetParameters(value);
            }
        }
        protected internal bool ParamCheck
        {
            get
            {
                return FParamCheck;
            }
            set
            {
                this.FParamCheck = value;
            }
        }
        protected internal string SortFieldNames
        {
            get
            {
                return GetSortFieldNames();
            }
            set
            {
                SetSortFieldNames(value);
            }
        }
        /// <summary>
        /// Creates the owned parameter, data link and index collections and sets the -1 markers for
        /// the record and parameter counts. The dataset starts outside schema mode, unidirectional,
        /// with ObjectView off and ParamCheck on, so setting CommandText parses parameters.
        /// </summary>
        public TCustomSQLDataSet(System.ComponentModel.Component AOwner) : base(AOwner)
        {
            FParams = new Elrevia.Vcl.Db.TParams(this);
            FDataLink = new TSQLDataLink(this);
            FIndexDefs = new Elrevia.Vcl.Db.TIndexDefs(this);
            this.FCommandText = "";
            this.FParamCheck = true;
            this.FRecords = -1;
            this.FParamCount = -1;
            this.FSchemaInfo.FType = TSchemaType.stNoSchema;
            this.FBufferList = new Elrevia.Vcl.Db.TDBBufferList();
            this.SetUniDirectional(true);
            ObjectView = false;
        }

        /// <summary>
        /// Teardown order: close, release any remaining cursor and command, free the owned
        /// collections, detach from the connection, free the procedure descriptors, run the base
        /// disposal, then free the data link and the blob and calculated-field buffers. Disposed_
        /// makes repeated calls do nothing.
        /// </summary>
        public override void Dispose()
        {
            if (!Disposed_)
            {
                Close();
                if (this.FSQLCursor != IntPtr.Zero)
                    FreeCursor();
                if (this.FSQLCommand != IntPtr.Zero)
                    FreeStatement();
                object paramsObj = this.FParams as object;
                Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref paramsObj);
                this.FParams = paramsObj as Elrevia.Vcl.Db.TParams;
                object indexDefsObj = this.FIndexDefs as object;
                Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref indexDefsObj);
                this.FIndexDefs = indexDefsObj as Elrevia.Vcl.Db.TIndexDefs;
                object bufferListObj = this.FBufferList as object;
                Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref bufferListObj);
                this.FBufferList = bufferListObj as Elrevia.Vcl.Db.TDBBufferList;
                // Unregisters this client from the connection, so the connection keeps no
                // reference to the disposed dataset.
                this.SetConnection(null);
                SqlExpr.Unit.FreeProcParams(ref FProcParams);
                base.Dispose();
                FDataLink.Free();
                FreeBuffers();
                Disposed_ = true;
            }
        }

        [System.ComponentModel.BrowsableAttribute(false)]
        public string CommandText
        {
            get
            {
                return FCommandText;
            }
            [ param: In ]
            set
            {
                SetCommandText(value);
            }
        }

        /// <summary>
        /// Blob fields are streamed through TSQLBlobStream; the cast requires the field to be a
        /// TBlobField.
        /// </summary>
        public override Elrevia.Vcl.Classes.TStream CreateBlobStream(Elrevia.Vcl.Db.TField Field, Elrevia.Vcl.Db.TBlobStreamMode Mode)
        {
            return new TSQLBlobStream((Elrevia.Vcl.Db.TBlobField)Field, Mode);
        } // TCustomSQLDataSet.CreateBlobStream

        /// <summary>
        /// Reads a whole blob column of the current row into Buffer. Buffer is grown to the current
        /// blob size when it is shorter, keeping its leading bytes. The result is the blob size, or
        /// 0 for a null blob. The data pass through an unmanaged block of exactly that size. Raises
        /// SDataSetClosed when no cursor is open.
        /// </summary>
        public override int GetBlobFieldData(int FieldNo, ref byte[] Buffer)
        {
            int Result = 0;
            SqlExpr.Unit.GetBlobSize(this, FieldNo);
            if (this.FSQLCursor == IntPtr.Zero)
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetClosed"), this);
            Elrevia.Delphi.System.LongBool IsNull = default;
            ushort typ = default, stype = default;
            if (this.FCurrentBlobSize > 0)
            {
                // The column type is queried only for its status check; typ and stype are not used
                // afterwards.
                this.Check(Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getColumnType(this.FSQLCursor, (ushort)FieldNo, ref typ, ref stype), TSQLExceptionType.exceptCursor);
                if (this.FCurrentBlobSize == 0)
                    Result = 0;
                else
                {
                    IntPtr inBuff = Marshal.AllocHGlobal((int)CurrentBlobSize);
                    try
                    {
                        this.Check(Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getBlob(this.FSQLCursor, (ushort)FieldNo, inBuff, ref IsNull, this.FCurrentBlobSize), TSQLExceptionType.exceptCursor);
                        if ((int)IsNull == 0)
                        {
                            // Buffer is grown but never shrunk, so a larger array from the caller
                            // is reused and bytes past the blob keep their earlier contents.
                            if ((Buffer?.Length ?? 0) < CurrentBlobSize)
                            {
                                ref byte[] bufferRef = ref Buffer;
                                byte[] oldBuffer = Buffer;
                                uint newSize = (uint)this.FCurrentBlobSize;
                                if ((int)FCurrentBlobSize < 0)
                                {
                                    newSize = (uint)0;
                                }
                                byte[] newBuffer = new byte[(int)newSize];
                                byte[] copyTarget = newBuffer;
                                if ((int)FCurrentBlobSize > 0 && oldBuffer != null)
                                {
                                    int copyLength;
                                    if ((copyLength = oldBuffer.Length) > (int)FCurrentBlobSize)
                                    {
                                        copyLength = (int)FCurrentBlobSize;
                                    }
                                    if (copyLength > 0)
                                    {
                                        Array.Copy(oldBuffer, copyTarget, copyLength);
                                    }
                                }
                                bufferRef = newBuffer;
                            }
                            Marshal.Copy(inBuff, Buffer, 0, (int)CurrentBlobSize);
                        }
                    }
                    finally
                    {
                        // The unmanaged block is freed in the finally, even when getBlob raises
                        // through Check.
                        Marshal.FreeHGlobal(inBuff);
                    }
                }
            }
            if ((int)IsNull == 0)
            {
                Result = (int)CurrentBlobSize;
            }
            return Result;
        } // TCustomSQLDataSet.GetBlobFieldData

        /// <summary>
        /// Pairs master and detail fields by parameter name. For each parameter that names a field
        /// of the master dataset, that master field is listed, and the detail field of the same
        /// name is listed when this dataset has one. Both lists are cleared first, and without a
        /// master they stay empty.
        /// </summary>
        public override void GetDetailLinkFields(Elrevia.Vcl.Contnrs.TObjectList MasterFields, Elrevia.Vcl.Contnrs.TObjectList DetailFields)
        {
            MasterFields.Clear();
            DetailFields.Clear();
            if ((this.DataSource != null) && (this.DataSource.DataSet != null))
            {
                int n;
                int Idx = Params.Count - 1;
                n = 0;
                if (Idx >= n) do
                    {
                        if (AddFieldToList(Params[n].Name, DataSource.DataSet, MasterFields))
                            AddFieldToList(Params[n].Name, this, DetailFields);
                    }
                    while (n++ != Idx);
            }
        }

        /// <summary>
        /// Reads column FieldNo of the current row into Buffer with the getter that matches the
        /// native column type. IsNull starts non-zero, so type 0 and unknown types report no data.
        /// BCD values are normalised to the field's declared precision and size, and a field of any
        /// other class raises SBadFieldType. A blob column of size 0 counts as null. A non-zero
        /// status raises; the result is true only when a value was present.
        /// </summary>
        public override bool GetFieldData(int FieldNo, IntPtr Buffer)
        {
            ushort Typ = default, SubTyp = default, prec = default, size = default;
            if (this.FSQLCursor == IntPtr.Zero)
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetClosed"), this);
            ushort Status;
            Elrevia.Vcl.Db.TField Field;
            Elrevia.Delphi.System.LongBool IsNull = (Elrevia.Delphi.System.LongBool)(-1);
            Status = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getColumnType(this.FSQLCursor, (ushort)FieldNo, ref Typ, ref SubTyp);
            if (Status == 0)
                switch (Typ)
                {
                    case 0: break;
                    case 1:
                        Status = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getString(this.FSQLCursor, (ushort)FieldNo, Buffer, ref IsNull);
                        break;
                    case 5:
                    case 12:
                        Status = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getShort(this.FSQLCursor, (ushort)FieldNo, Buffer, ref IsNull);
                        break;
                    case 6:
                    case 13:
                        Status = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getLong(this.FSQLCursor, (ushort)FieldNo, Buffer, ref IsNull);
                        break;
                    case 7:
                        Status = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getDouble(this.FSQLCursor, (ushort)FieldNo, Buffer, ref IsNull);
                        break;
                    case 8:
                    case 25:
                        Status = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getBcd(this.FSQLCursor, (ushort)FieldNo, Buffer, ref IsNull);
                        // The field object supplies the precision and size used to normalise the
                        // raw value written by getBcd.
                        Field = FieldByNumber(FieldNo);
                        if (((int)IsNull == 0) && (Status == 0) && (Field != null))
                        {
                            if (Field is Elrevia.Vcl.Db.TBCDField)
                            {
                                prec = (ushort)(Field as Elrevia.Vcl.Db.TBCDField).Precision;
                                size = (ushort)(Field as Elrevia.Vcl.Db.TBCDField).Size;
                            }
                            else if (Field is Elrevia.Vcl.Db.TFMTBCDField)
                            {
                                prec = (ushort)(Field as Elrevia.Vcl.Db.TFMTBCDField).Precision;
                                size = (ushort)(Field as Elrevia.Vcl.Db.TFMTBCDField).Size;
                            }
                            else
                                Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SBadFieldType"), new object[] {Field.FieldName}, null);
                            SqlExpr.Unit.NormalizeBcdData(Buffer, prec, size);
                        }
                        break;
                    case 2:
                        Status = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getDate(this.FSQLCursor, (ushort)FieldNo, Buffer, ref IsNull);
                        break;
                    case 10:
                        Status = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getTime(this.FSQLCursor, (ushort)FieldNo, Buffer, ref IsNull);
                        break;
                    case 24:
                        Status = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getTimeStamp(this.FSQLCursor, (ushort)FieldNo, Buffer, ref IsNull);
                        break;
                    case 4:
                        Status = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getShort(this.FSQLCursor, (ushort)FieldNo, Buffer, ref IsNull);
                        break;
                    case 9:
                    case 15:
                        Status = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getBytes(this.FSQLCursor, (ushort)FieldNo, Buffer, ref IsNull);
                        break;
                    case 3:
                        // GetBlobSize runs before FCurrentBlobSize is read, and getBlob is passed
                        // that size as the number of bytes to copy.
                        SqlExpr.Unit.GetBlobSize(this, FieldNo);
                        if (this.FCurrentBlobSize == 0)
                            IsNull = (Elrevia.Delphi.System.LongBool)(-1);
                        else
                            Status = Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getBlob(this.FSQLCursor, (ushort)FieldNo, Buffer, ref IsNull, this.FCurrentBlobSize);
                        break;
                    default: break; // unknown
                };
            // Check runs after the switch, so a failure from any getter raises with the cursor's
            // error message.
            this.Check(Status, TSQLExceptionType.exceptCursor);
            return (int)IsNull == 0;
        } // TCustomSQLDataSet.GetFieldData

        /// <summary>
        /// With Buffer zero, the caller only asks whether the field has data. Blob fields answer
        /// from the blob size call, and at Eof a null is assumed. Other fields are read into a
        /// temporary block sized to the larger of Size and DataSize, which is freed afterwards.
        /// Calculated fields, with FieldNo below 1, come from FCalcFieldsBuffer.
        /// </summary>
        public override bool GetFieldData(Elrevia.Vcl.Db.TField Field, IntPtr Buffer)
        {
            if (!Active)
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDataSetClosed"), null);

            ushort FieldNo = (ushort)Field.FieldNo;
            IntPtr Temp;
            IntPtr TempBlob;
            uint Size = default;
            Elrevia.Delphi.System.LongBool Status = default;
            if (Buffer == IntPtr.Zero)
            {
                if (((object)Elrevia.Delphi.System.Unit.bgf(Field) as Elrevia.Vcl.Db.TField.TFieldClass).IsBlob())
                {
                    if (this.Eof)
                        Status = (Elrevia.Delphi.System.LongBool)(-1);
                    else
                        Elrevia.Vcl.DBXpress.Unit.ISQLCursor_getBlobSize(this.FSQLCursor, FieldNo, ref Size, ref Status);
                    return (int)Status == 0;
                }

                // The temporary block must hold whichever is larger, the declared Size or the
                // DataSize that GetCalculatedField copies.
                if (Field.Size > Field.DataSize)
                    Temp = Marshal.AllocHGlobal(Field.Size);
                else
                    Temp = Marshal.AllocHGlobal(Field.DataSize);
                TempBlob = Temp;
            }
            else
            {
                TempBlob = Buffer;
                Temp = IntPtr.Zero;
            }

            try
            {
                if (Field.FieldNo < 1)
                    return GetCalculatedField(Field, ref TempBlob);
                else
                    return GetFieldData((int)FieldNo, TempBlob);
            }
            finally
            {
                // Only a block allocated here is freed; a caller's Buffer is left alone.
                if (Temp != IntPtr.Zero)
                    Marshal.FreeHGlobal(Temp);
            }

        } // TCustomSQLDataSet.GetFieldData

        /// <summary>
        /// Loads index metadata first if needed, then fills List with the field list of each index,
        /// one entry per index, and returns the index count. EndUpdate runs in the finally even if
        /// Add throws.
        /// </summary>
        public int GetKeyFieldNames(Elrevia.Vcl.Classes.TStrings List)
        {
            if (!FIndexDefsLoaded)
                this.AddIndexDefs(this, "");
            int Idx, n;
            int Result = IndexDefs.Count;
            List.BeginUpdate();
            try
            {
                List.Clear();
                Idx = Result - 1;
                n = 0;
                if (Idx >= n) do
                    {
                        List.Add(IndexDefs[n].Fields);
                    }
                    while (n++ != Idx);
            }
            finally
            {
                List.EndUpdate();
            }
            return Result;
        } // TCustomSQLDataSet.GetKeyFieldNames

        /// <summary>
        /// Virtual hook; by default it defers to PSGetQuoteChar.
        /// </summary>
        public virtual string GetQuoteChar()
        {
            return PSGetQuoteChar();
        }

        public Elrevia.Vcl.Db.TParam ParamByName([In] String Value)
        {
            return FParams.ParamByName(Value);
        }

        /// <summary>
        /// Prepares the native command. It rejects an empty CommandText and raises the connection's
        /// active statement count when the first token of CommandText is a select, and again when
        /// the first token of the built query is. It then creates the command through
        /// CheckStatement, builds the final SQL with GetQueryFromType, adds detail-link parameters
        /// through CheckDetail when parameters exist, sets the stored-procedure option to 1 or 0,
        /// prepares with ParamCount and registers the command in SQLResources.
        /// </summary>
        public virtual void PrepareStatement()
        {
            Elrevia.Vcl.DBCommon.TSQLToken Token = default;
            string sQuery, tname = "";
            int pos;
            string sCommand = CommandText;
            if ((sCommand?.Length ?? 0) == 0)
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SqlConst.Unit), "Elrevia.Vcl.SqlConst:SEmptySQLStatement"), this);
            pos = 1;
            Token = Elrevia.Vcl.DBCommon.Unit.NextSQLToken(this.CommandText, ref pos, out tname, Token);
            if (Token == Elrevia.Vcl.DBCommon.TSQLToken.stSelect)
                this.FSQLConnection.FActiveStatements += 1;
            // CheckStatement must run before the query is built, because it fills FNativeCommand,
            // which GetQueryFromType uses for queries.
            this.CheckStatement(false);
            sQuery = this.GetQueryFromType();
            pos = 1;
            Token = Elrevia.Vcl.DBCommon.Unit.NextSQLToken(sQuery, ref pos, out tname, Token);
            if (Token == Elrevia.Vcl.DBCommon.TSQLToken.stSelect)
                this.FSQLConnection.FActiveStatements += 1;
            if (FParams.Count > 0)
                sQuery = this.CheckDetail(sQuery);
            // The option is set on each prepare, so a command reused after a change of type does
            // not keep the old setting.
            if (this.CommandType == TSQLCommandType.ctStoredProc)
                this.Check(Elrevia.Vcl.DBXpress.Unit.ISQLCommand_SetOption(this.FSQLCommand, Elrevia.Vcl.DBXpress.TSQLCommandOption.eCommStoredProc, 1), TSQLExceptionType.exceptCommand);
            else
                this.Check(Elrevia.Vcl.DBXpress.Unit.ISQLCommand_SetOption(this.FSQLCommand, Elrevia.Vcl.DBXpress.TSQLCommandOption.eCommStoredProc, 0), TSQLExceptionType.exceptCommand);
            // ParamCount is narrowed to ushort for the native prepare.
            this.Check(Elrevia.Vcl.DBXpress.Unit.ISQLCommand_prepare(this.FSQLCommand, sQuery, (ushort)this.ParamCount), TSQLExceptionType.exceptCommand);
            // Registration pairs with the RemoveCommand calls in CloseStatement, FreeStatement and
            // InternalOpen.
            SqlExpr.Unit.SQLResources.AddCommand(this.FSQLCommand);
        } // TCustomSQLDataSet.PrepareStatement

        [System.ComponentModel.BrowsableAttribute(false)]
        public Elrevia.Vcl.Db.TIndexDefs IndexDefs
        {
            get
            {
                return FIndexDefs;
            }
            set
            {
                FIndexDefs = value;
            }
        }
        public override bool IsSequenced()
        {
            return false;
        } // TCustomSQLDataSet.IsSequenced

        /// <summary>
        /// Wraps LocateRecord in the scroll events. AfterScroll and an exact, centred Resync run
        /// only when a record was found.
        /// </summary>
        public override bool Locate([In] string KeyFields, [In] [Elrevia.Vcl.Variants.Variant] object KeyValues, Elrevia.Vcl.Db.TLocateOptions Options)
        {
            this.DoBeforeScroll();
            var bLocated = this.LocateRecord(KeyFields, KeyValues, Options, true);
            if (bLocated)
            {
                this.Resync(Elrevia.Vcl.Db.TResyncMode.rmExact | Elrevia.Vcl.Db.TResyncMode.rmCenter);
                this.DoAfterScroll();
            }
            return bLocated;
        } // TCustomSQLDataSet.Locate

        /// <summary>
        /// Looks up without scroll events. After LocateRecord, calculated fields are computed in
        /// the dsCalcFields state so that ResultFields can include them, and the state returns to
        /// dsBrowse even on error. Returns Null when nothing matches.
        /// </summary>
        [return: Elrevia.Vcl.Variants.Variant]
        public override object Lookup([In] string KeyFields, [In] [Elrevia.Vcl.Variants.Variant] object KeyValues, [In] string ResultFields)
        {
            object Result = Elrevia.Vcl.Variants.Unit.Null();
            if (LocateRecord(KeyFields, KeyValues, 0, false))
            {
                this.SetTempState(Elrevia.Vcl.Db.TDataSetState.dsCalcFields);
                try
                {
                    CalculateFields(IntPtr.Zero);
                    Result = get_FieldValues(ResultFields);
                }
                finally
                {
                    this.RestoreState(Elrevia.Vcl.Db.TDataSetState.dsBrowse);
                }

            }
            return Result;
        } // TCustomSQLDataSet.Lookup

        /// <summary>
        /// Switches the dataset into a schema mode or back out of it. The current statement is
        /// freed first, a null object name is stored as empty, and the pattern and package are
        /// stored as given. Opening afterwards runs OpenSchema instead of an SQL statement.
        /// </summary>
        public void SetSchemaInfo(TSchemaType SchemaType, string SchemaObjectName, string SchemaPattern, string PackageName = "")
        {
            FreeStatement();
            FSchemaInfo.FType = SchemaType;
            FSchemaInfo.ObjectName = "";
            if (SchemaObjectName != null)
                FSchemaInfo.ObjectName = SchemaObjectName;
            FSchemaInfo.Pattern = SchemaPattern;
            FSchemaInfo.PackageName = PackageName;
        }
        [System.ComponentModel.BrowsableAttribute(false)]
        public bool Prepared
        {
            get
            {
                return FPrepared;
            }
            set
            {
                SetPrepared(value);
            }
        }
        [System.ComponentModel.BrowsableAttribute(false)]
        public string DesignerData
        {
            get
            {
                return FDesignerData;
            }
            set
            {
                FDesignerData = value;
            }
        }
        [System.ComponentModel.BrowsableAttribute(false)]
        public int RecordCount
        {
            get
            {
                return GetRecordCount();
            }
        }
        [System.ComponentModel.BrowsableAttribute(false)]
        public TSQLConnection SQLConnection
        {
            get
            {
                return FSQLConnection;
            }
            [ param: In ]
            set
            {
                this.SetConnection(value);
            }
        }
        [System.ComponentModel.BrowsableAttribute(false)]
        public short TransactionLevel
        {
            get
            {
                return FTransactionLevel;
            }
            set
            {
                this.FTransactionLevel = value;
            }
        }
        [ System.ComponentModel.BrowsableAttribute(true)]
        public string SchemaName
        {
            get
            {
                return FSchemaName;
            }
            [ param: In ]
            set
            {
                SetSchemaName(value);
            }
        }
        [ System.ComponentModel.BrowsableAttribute(true), System.ComponentModel.DefaultValueAttribute(unchecked((short)(-1)))]
        public bool GetMetadata
        {
            get
            {
                return FGetMetadata;
            }
            set
            {
                this.FGetMetadata = value;
            }
        }
        /// <summary>
        /// When true, each column of type code 8 or 25 is mapped to ftFMTBcd whatever its precision
        /// and scale.
        /// </summary>
        [ System.ComponentModel.BrowsableAttribute(true), System.ComponentModel.DefaultValueAttribute(unchecked((short)(0)))]
        public bool NumericMapping
        {
            get
            {
                return FNumericMapping;
            }
            set
            {
                this.FNumericMapping = value;
            }
        }
        [System.ComponentModel.DefaultValueAttribute(unchecked((short)(0))), System.ComponentModel.BrowsableAttribute(true)]
        public bool ObjectView
        {
            get
            {
                return base.ObjectView;
            }
            [ param: In ]
            set
            {
                base.ObjectView = value;
            }
        }
        /// <summary>
        /// Re-exposes the base event accessor. MethodImplOptions.Synchronized makes each call lock
        /// on this instance, and the remaining event accessors below follow the same pattern.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new Elrevia.Vcl.Db.TDataSetNotifyEvent get_BeforeOpen()
        {
            return base.get_BeforeOpen();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new void set_BeforeOpen(Elrevia.Vcl.Db.TDataSetNotifyEvent Value)
        {
            base.set_BeforeOpen(Value);
        }
        /// <summary>
        /// Adding and removing handlers forward to the base event under the same instance lock.
        /// </summary>
        public new event Elrevia.Vcl.Db.TDataSetNotifyEvent BeforeOpen
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { base.BeforeOpen += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { base.BeforeOpen -= value; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new Elrevia.Vcl.Db.TDataSetNotifyEvent get_AfterOpen()
        {
            return base.get_AfterOpen();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new void set_AfterOpen(Elrevia.Vcl.Db.TDataSetNotifyEvent Value)
        {
            base.set_AfterOpen(Value);
        }
        public new event Elrevia.Vcl.Db.TDataSetNotifyEvent AfterOpen
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { base.AfterOpen += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { base.AfterOpen -= value; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new Elrevia.Vcl.Db.TDataSetNotifyEvent get_BeforeClose()
        {
            return base.get_BeforeClose();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new void set_BeforeClose(Elrevia.Vcl.Db.TDataSetNotifyEvent Value)
        {
            base.set_BeforeClose(Value);
        }
        public new event Elrevia.Vcl.Db.TDataSetNotifyEvent BeforeClose
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { base.BeforeClose += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { base.BeforeClose -= value; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new Elrevia.Vcl.Db.TDataSetNotifyEvent get_AfterClose()
        {
            return base.get_AfterClose();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new void set_AfterClose(Elrevia.Vcl.Db.TDataSetNotifyEvent Value)
        {
            base.set_AfterClose(Value);
        }
        public new event Elrevia.Vcl.Db.TDataSetNotifyEvent AfterClose
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { base.AfterClose += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { base.AfterClose -= value; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new Elrevia.Vcl.Db.TDataSetNotifyEvent get_BeforeScroll()
        {
            return base.get_BeforeScroll();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new void set_BeforeScroll(Elrevia.Vcl.Db.TDataSetNotifyEvent Value)
        {
            base.set_BeforeScroll(Value);
        }
        public new event Elrevia.Vcl.Db.TDataSetNotifyEvent BeforeScroll
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { base.BeforeScroll += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { base.BeforeScroll -= value; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new Elrevia.Vcl.Db.TDataSetNotifyEvent get_AfterScroll()
        {
            return base.get_AfterScroll();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new void set_AfterScroll(Elrevia.Vcl.Db.TDataSetNotifyEvent Value)
        {
            base.set_AfterScroll(Value);
        }
        public new event Elrevia.Vcl.Db.TDataSetNotifyEvent AfterScroll
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { base.AfterScroll += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { base.AfterScroll -= value; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new Elrevia.Vcl.Db.TDataSetNotifyEvent get_BeforeRefresh()
        {
            return base.get_BeforeRefresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new void set_BeforeRefresh(Elrevia.Vcl.Db.TDataSetNotifyEvent Value)
        {
            base.set_BeforeRefresh(Value);
        }
        public new event Elrevia.Vcl.Db.TDataSetNotifyEvent BeforeRefresh
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { base.BeforeRefresh += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { base.BeforeRefresh -= value; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new Elrevia.Vcl.Db.TDataSetNotifyEvent get_AfterRefresh()
        {
            return base.get_AfterRefresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new void set_AfterRefresh(Elrevia.Vcl.Db.TDataSetNotifyEvent Value)
        {
            base.set_AfterRefresh(Value);
        }
        public new event Elrevia.Vcl.Db.TDataSetNotifyEvent AfterRefresh
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { base.AfterRefresh += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { base.AfterRefresh -= value; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new Elrevia.Vcl.Db.TDataSetNotifyEvent get_OnCalcFields()
        {
            return base.get_OnCalcFields();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new void set_OnCalcFields(Elrevia.Vcl.Db.TDataSetNotifyEvent Value)
        {
            base.set_OnCalcFields(Value);
        }
        public new event Elrevia.Vcl.Db.TDataSetNotifyEvent OnCalcFields
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { base.OnCalcFields += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { base.OnCalcFields -= value; }
        }
        /// <summary>
        /// Reads and writes go straight to the base Active property.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(unchecked((short)(0))), System.ComponentModel.BrowsableAttribute(true)]
        public new bool Active
        {
            get
            {
                return base.Active;
            }
            set
            {
                base.Active = value;
            }
        }

        /// <summary>
        /// Describes TCustomSQLDataSet for creation by class: CreateInstance builds a new dataset,
        /// and FClassParent links to the shared TDataSet descriptor.
        /// </summary>
        [System.CLSCompliantAttribute(false)]
        [System.Runtime.InteropServices.ComVisibleAttribute(false)]
        public class ClassDescriptor : Elrevia.Vcl.Db.TDataSet.DataSetClass
        {
            public static TCustomSQLDataSet.ClassDescriptor Instance;
            public ClassDescriptor() : base()
            {
                FInstanceTypeHandle = typeof(TCustomSQLDataSet).TypeHandle;
                FClassParent = Elrevia.Vcl.Db.TDataSet.DataSetClass.SharedInstance;
            }
            /// <summary>
            /// Creates the single Instance, then makes sure TCustomSQLDataSet's static constructor,
            /// which initialises SqlExpr.Unit, has run.
            /// </summary>
            static ClassDescriptor()
            {
                Instance = new TCustomSQLDataSet.ClassDescriptor();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TCustomSQLDataSet).TypeHandle);
            }
            public override object CreateInstance(System.ComponentModel.Component AOwner) => new TCustomSQLDataSet(AOwner);
        }
        /// <summary>
        /// Forces the static initialisation of SqlExpr.Unit before any instance uses its tables,
        /// such as DataTypeMap, BlobTypeMap and DbxError.
        /// </summary>
        static TCustomSQLDataSet()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(SqlExpr.Unit).TypeHandle);
        }
        /// <summary>
        /// Appends DataSet's field named FieldName to List when the field exists, and reports
        /// whether it did.
        /// </summary>
        private static bool AddFieldToList([In] string FieldName, Elrevia.Vcl.Db.TDataSet DataSet, Elrevia.Vcl.Classes.TList List)
        {
            Elrevia.Vcl.Db.TField Field = DataSet.FindField(FieldName);
            if (Field != null)
                List.Add(Field);
            return Field != null;
        } // TCustomSQLDataSet.AddFieldToList

        /// <summary>
        /// DesignerData is stored when its bgv test against the ancestor's DesignerData is non-zero
        /// or, when there is no ancestor, when its bgv test against "" is non-zero.
        /// </summary>
        private static bool DesignerDataStored([In] TCustomSQLDataSet Self, [In] ref SqlFilerHolder a)
        {
            if (a.Filer.Ancestor != null)
                return Elrevia.Delphi.System.Unit.bgv((a.Filer.Ancestor as TCustomSQLDataSet).DesignerData, Self.DesignerData) != 0;
            else
                return Elrevia.Delphi.System.Unit.bgv(Self.DesignerData, "") != 0;
        }

        /// <summary>
        /// True for stored procedures, and for queries that IsMultiTableQuery flags; table datasets
        /// and single-table queries give false. A true result also marks index definitions as
        /// loaded.
        /// </summary>
        private static bool CannotLoadIndexDefs([In] TCustomSQLDataSet Self)
        {
            bool Result = (Self.CommandType == TSQLCommandType.ctQuery) || (Self.CommandType == TSQLCommandType.ctStoredProc);
            if (Result && (Self.CommandType == TSQLCommandType.ctQuery))
                Result = Elrevia.Vcl.DBCommon.Unit.IsMultiTableQuery(Self.CommandText);
            if (Result)
                Self.FIndexDefsLoaded = true;
            return Result;
        }

        /// <summary>
        /// Checks each name in IdxFields against the comma text of this dataset's field names.
        /// Presence is tested with Pos against the whole comma text rather than name by name, and
        /// the first name that is not found ends the scan with false.
        /// </summary>
        private static bool FieldsInDataSet([In] TCustomSQLDataSet Self, string IdxFields)
        {
            int n;
            int Idx;
            Elrevia.Vcl.Classes.TStrings Fields, Names;
            bool Result = true;
            Fields = new Elrevia.Vcl.Classes.TStringList();
            try
            {
                Fields.CommaText = IdxFields;
                Names = new Elrevia.Vcl.Classes.TStringList();
                try
                {
                    Self.Fields.GetFieldNames(Names);
                    string FieldNames = Names.CommaText;
                    Idx = Fields.Count - 1;
                    n = 0;
                    if (Idx >= n) do
                        {
                            if (Elrevia.Delphi.System.Unit.Pos(Fields.get_Strings(n), FieldNames) == 0)
                            {
                                Result = false;
                                Elrevia.Delphi.System.Unit.bfr = null;
                                break;
                            }
                        }
                        while (n++ != Idx);
                }
                finally
                {
                    Names.Free();
                }
            }
            finally
            {
                Fields.Free();
            } // try-finally
            return Result;
        } // TCustomSQLDataSet.FieldsInDataSet

        /// <summary>
        /// Compares a field value with a key value. Non-strings compare through VarCompareValue
        /// equality. For strings, partial matching first takes the bha slice of the field text
        /// sized by the key's length; the comparison is then done after LowerCase on both sides, or
        /// with variant equality. Example: field "Smith", key "sm", partial and case-insensitive:
        /// the slice is compared with "sm" after both are lowered.
        /// </summary>
        private static bool CompareValues([Elrevia.Vcl.Variants.Variant] object V1, [Elrevia.Vcl.Variants.Variant] object V2, bool IsString, bool CaseInsensitive, bool PartialLength)
        {
            object Value1;
            bool Result;
            if (!IsString)
            {
                Result = Elrevia.Vcl.Variants.Unit.VarCompareValue(V1, V2) == Elrevia.Vcl.Variants.TVariantRelationship.vrEqual;
            }
            else
            {
                if (PartialLength)
                {
                    string Value2 = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(V2);
                    string Text1 = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(V1);
                    Value1 = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Elrevia.Delphi.System.Unit.bha(Text1, 1, Value2?.Length ?? 0));
                }
                else
                {
                    Value1 = V1;
                }

                if (CaseInsensitive)
                {
                    Result = Elrevia.Delphi.System.Unit.bgv(Elrevia.Vcl.SysUtils.Unit.LowerCase(Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value1)), Elrevia.Vcl.SysUtils.Unit.LowerCase(Elrevia.Vcl.Variants.VariantHelper.op_Implicit(V2))) == 0;
                }
                else
                {
                    Result = Elrevia.Vcl.Variants.VariantHelper.op_Equality(Value1, V2);
                }
            }

            return Result;
        } // TCustomSQLDataSet.CompareValues

        /// <summary>
        /// Matches the current row when each field named in AFields equals the value at the same
        /// index of Values. Fields of type ftString and ftFixedChar use the string rules of
        /// CompareValues, and other fields use value comparison. The first mismatch ends the check,
        /// and an empty AFields list matches any row.
        /// </summary>
        private static bool RecordMatches([In] TCustomSQLDataSet Self, Elrevia.Vcl.Classes.TStrings AFields, [Elrevia.Vcl.Variants.Variant] object Values, bool CaseInsensitive, bool PartialLength)
        {
            int n;
            Elrevia.Vcl.Db.TField Field;
            int Idx;
            bool Result = true;
            Idx = AFields.Count - 1;
            n = 0;
            if (Idx >= n) do
                {
                    Field = Self.FieldByName(AFields.get_Strings(n));
                    object FieldValue = Field.Value;
                    object KeyValue = Elrevia.Vcl.Variants.VariantHelper.get_Items(Values, new int[]{n});
                    bool IsString = (Field.DataType == Elrevia.Vcl.Db.TFieldType.ftString) || (Field.DataType == Elrevia.Vcl.Db.TFieldType.ftFixedChar);
                    if (!TCustomSQLDataSet.CompareValues(FieldValue, KeyValue, IsString, CaseInsensitive, PartialLength))
                    {
                        Result = false;
                        break;
                    }
                }
                while (n++ != Idx);
            return Result;
        } // TCustomSQLDataSet.RecordMatches
    }
}
