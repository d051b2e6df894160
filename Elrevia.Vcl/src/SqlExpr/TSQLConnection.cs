/*
 * Drives a native SQL driver through the handle functions of Elrevia.Vcl.DBXpress. DoConnect loads
 * the library, obtains a driver, connection and metadata handle, and DoDisconnect releases them in
 * reverse order. Settings live in the Params string list, can be refreshed from a connection file
 * and a driver file, and are sent to the driver as options before the connect call. Most methods
 * test FISQLConnection, where IntPtr.Zero means closed, and FTransactionCount counts open
 * transactions. Schema lists and ad hoc SQL run through short-lived TCustomSQLDataSet objects or
 * raw command handles, and a clone can take statements over when the driver caps active
 * statements.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Elrevia.Vcl;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.IniFiles;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.DBXpress;
using TCursor = Elrevia.Vcl.Controls.TCursor;

namespace Elrevia.Vcl.SqlExpr
{
    /// <summary>
    /// One instance owns at most one native connection at a time, together with the driver and
    /// loaded module behind it. Registered datasets and TSQLMonitor objects are tied to it, and a
    /// clone made by CloneConnection points back to the connection it was copied from through
    /// FCloneParent.
    /// </summary>
    public class TSQLConnection : TCustomConnection
    {
        /// <summary>
        /// Factory that builds TSQLConnection objects for an owner component, exposed through the
        /// single static Instance.
        /// </summary>
        [ComVisible(false)]
        [CLSCompliant(false)]
        public class SqlConnectionFactory : TCustomConnection.tt
        {
            /// <summary>
            /// Assigned once by the static constructor below, before any code can read it.
            /// </summary>
            public static SqlConnectionFactory Instance;
            /// <summary>
            /// Records the TSQLConnection type handle as the type this factory produces; the parent
            /// value is taken as it stands from the base factory's static member.
            /// </summary>
            public SqlConnectionFactory()
            {
                FInstanceTypeHandle = (typeof(TSQLConnection)).TypeHandle;
                FClassParent = TCustomConnection.tt.bbx;
            }
            /// <summary>
            /// Creates Instance, then forces the TSQLConnection static constructor to run, so that
            /// class and the Unit statics it depends on are initialized before the factory hands
            /// out connections.
            /// </summary>
            static SqlConnectionFactory()
            {
                Instance = new SqlConnectionFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TSQLConnection).TypeHandle);
            }
            /// <summary>
            /// Each call returns a new, unconnected instance owned by AOwner.
            /// </summary>
            public override object CreateInstance(Component AOwner)
            {
                return new TSQLConnection(AOwner);
            }

        }
        /// <summary>
        /// Forces the static constructor of Unit, whose static members (SQLResources, DbxError,
        /// DataTypeMap, GetProfileString and others) this class calls, to run before any
        /// TSQLConnection code uses them.
        /// </summary>
        static TSQLConnection()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }
        /// <summary>
        /// Compared with FMaxStmtsPerConn in GetConnectionForStatement to decide whether a
        /// statement should go to a clone.
        /// </summary>
        internal uint FActiveStatements;
        internal bool FAutoClone;
        /// <summary>
        /// For a clone, the connection it was copied from. CloneConnection copies from FCloneParent
        /// when called on a clone, so this points to the first, non-cloned connection rather than
        /// to another clone.
        /// </summary>
        internal TSQLConnection FCloneParent;
        internal TConnectionState FConnectionState;
        internal String FConnectionName;
        internal String FConnectionRegistryFile;
        internal String FDriverName;
        internal String FDriverRegistryFile;
        internal String FGetDriverFunc;
        /// <summary>
        /// Raised by StartTransaction, lowered by Commit and Rollback, and reset to 0 in
        /// DoDisconnect; InTransaction is true while it is above 0, so two nested starts need two
        /// commits.
        /// </summary>
        internal int FTransactionCount;
        internal bool FIsCloned;
        /// <summary>
        /// Native connection handle. IntPtr.Zero means no connection; CheckActive, CheckInactive,
        /// GetConnected and the transaction methods all test it.
        /// </summary>
        internal IntPtr FISQLConnection;
        internal bool FKeepConnection;
        internal String FLastError;
        internal String FLibraryName;
        internal bool FLoadParamsOnConnect;
        /// <summary>
        /// TSQLMonitor objects added by RegisterTraceMonitor; CheckLoginParams, ClearMonitors,
        /// CloseDataSets and CloneConnection walk it.
        /// </summary>
        internal TList FMonitorUsers;
        internal TSQLConnectionLoginEvent FOnLogin;
        internal TStrings FParams;
        /// <summary>
        /// Once true, LoadParamsFromIniFile returns at once without reading the file;
        /// SetConnectionName, SetDriverName and DoDisconnect set it back to false so the next load
        /// reads the file again.
        /// </summary>
        internal bool FParamsLoaded;
        /// <summary>
        /// Filled from the driver's eConnMaxActiveComm option after connecting; 0 turns off cloning
        /// in GetConnectionForStatement.
        /// </summary>
        internal uint FMaxStmtsPerConn;
        internal String FQuoteChar;
        /// <summary>
        /// SetKeepConnection closes the connection only when this is 0.
        /// </summary>
        internal int FRefCount;
        /// <summary>
        /// Module handle from LoadLibrary; 0 means no module is loaded, which LoadSQLDll, DoConnect
        /// and DoDisconnect test before loading or freeing.
        /// </summary>
        internal int FSQLDllHandle;
        internal IntPtr FSQLDriver;
        internal bool FSQLHourGlass;
        internal IntPtr FSQLMetaData;
        /// <summary>
        /// Filled by ConnectionOptions from metadata as a 4-byte value; a non-zero value lets
        /// StartTransaction begin a second transaction while one is open.
        /// </summary>
        internal Elrevia.Delphi.System.LongBool FSupportsMultiTrans;
        internal TTableScopes FTableScope;
        /// <summary>
        /// Trace callback and client data are handed to the driver by RegisterTraceCallback only
        /// when the callback is set and the client data is non-zero.
        /// </summary>
        internal TSQLCallbackEvent FTraceCallbackEvent;
        internal int FTraceClientData;
        /// <summary>
        /// Filled by ConnectionOptions; while it is zero, StartTransaction, Commit and Rollback do
        /// nothing at all.
        /// </summary>
        internal Elrevia.Delphi.System.LongBool FTransactionsSupported;
        internal String FVendorLib;
        internal TTransIsolationLevel FTransIsoLevel;
        /// <summary>
        /// Raises the SDatabaseClosed resource message, naming this component, when no native
        /// connection exists.
        /// </summary>
        internal void CheckActive()
        {
            if (FISQLConnection == IntPtr.Zero) Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDatabaseClosed"), this);
        }
        /// <summary>
        /// Guards changes that need a closed connection. At design time an open connection is
        /// closed quietly; at run time the change is refused with SDatabaseOpen.
        /// </summary>
        internal void CheckInactive()
        {
            if (FISQLConnection != IntPtr.Zero)
            {
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) Close();
                else Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDatabaseOpen"), this);
            }
        }
        /// <summary>
        /// Validates settings just before DoConnect opens anything. With LoadParamsOnConnect set it
        /// first refreshes Params and the driver name from the connection file and reads the
        /// library, vendor library and driver function from the driver file; then it raises if
        /// driver name, library, vendor library or the Database parameter is missing. Last, every
        /// registered monitor is told SetStreamedActive.
        /// </summary>
        internal void CheckLoginParams()
        {
            if (FLoadParamsOnConnect)
            {
                // Reads the connection file only while FParamsLoaded is false, so after a first
                // load Params is re-read only once DoDisconnect or a name change has reset the
                // flag.
                LoadParamsFromIniFile("");
                FDriverName = Unit.GetProfileString(FConnectionName, "DriverName", ConnectionRegistryFile);
            }
            if (Elrevia.Delphi.System.Unit.bgv(FDriverName, "") == 0) Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SMissingDriverName"), null);
            // The library name lookup passes the design-time state to GetDriverRegistryFile, while
            // the vendor library and driver function lookups below pass false.
            if (LoadParamsOnConnect) FLibraryName = Elrevia.Vcl.SysUtils.Unit.Trim(Unit.GetProfileString(FDriverName, "LibraryName", Unit.GetDriverRegistryFile((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)));
            if (Elrevia.Delphi.System.Unit.bgv(FLibraryName, "") == 0) Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SMissingDLLName"), this);
            if (LoadParamsOnConnect) FVendorLib = Elrevia.Vcl.SysUtils.Unit.Trim(Unit.GetProfileString(FDriverName, "VendorLib", Unit.GetDriverRegistryFile(false)));
            if (Elrevia.Delphi.System.Unit.bgv(FVendorLib, "") == 0) Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SMissingDLLName"), this);
            if (LoadParamsOnConnect) FGetDriverFunc = Elrevia.Vcl.SysUtils.Unit.Trim(Unit.GetProfileString(FDriverName, "GetDriverFunc", Unit.GetDriverRegistryFile(false)));
            // The message depends on the connection name: with no name SConnectionNameMissing is
            // raised, otherwise SMissingDataBaseName, since the Database value is expected to come
            // from that named connection.
            if (Elrevia.Delphi.System.Unit.bgv(Params.get_Values("Database"), "") == 0)
                if (Elrevia.Delphi.System.Unit.bgv(FConnectionName, "") == 0) Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SConnectionNameMissing"), null);
                else Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SMissingDataBaseName"), null);
            for (int i = 0, iStop = FMonitorUsers.Count - 1; i <= iStop; i++)
                (FMonitorUsers[i] as TSQLMonitor).SetStreamedActive();
        }
        /// <summary>
        /// Detaches every dataset: an active one is closed, its statement freed, and its connection
        /// set to null. The loop reads index 0 each time and ends only when DataSetCount reaches 0,
        /// so SetConnection(null) must remove that dataset from this connection's list.
        /// </summary>
        internal void ClearConnectionUsers()
        {
            for (; DataSetCount > 0; this[0].FreeStatement(), this[0].SetConnection(null))
                if (this[0].Active) this[0].Close();
        }
        /// <summary>
        /// Called by Dispose after Close: a clone hands each monitor back to FCloneParent, while a
        /// non-cloned connection deactivates each monitor and clears its FSQLConnection field.
        /// </summary>
        internal void ClearMonitors()
        {
            // The loop runs once per monitor. SwitchConnection takes the monitor out of this
            // list, so a clone always uses index 0; clearing FSQLConnection leaves the list as it
            // is, so each monitor is taken at its own index.
            for (int i = 0, iStop = FMonitorUsers.Count - 1; i <= iStop; i++)
            {
                if (FIsCloned) (FMonitorUsers[0] as TSQLMonitor).SwitchConnection(FCloneParent);
                else
                {
                    (FMonitorUsers[i] as TSQLMonitor).SetActive(false);
                    (FMonitorUsers[i] as TSQLMonitor).FSQLConnection = null;
                }
            }
        }
        /// <summary>
        /// Disposes a dataset made by OpenSchemaTable. Its cloned connection is detached and freed
        /// first, then the dataset is freed with FKeepConnection forced to true, so CheckDisconnect
        /// reached during that free sees KeepConnection set and leaves this connection open; the
        /// previous value is put back afterwards.
        /// </summary>
        internal void FreeSchemaTable(TCustomSQLDataSet DataSet)
        {
            bool lb;
            // The field is cleared on the dataset before the clone is freed, so the dataset no
            // longer holds it while it is being freed.
            Object lo = DataSet.FClonedConnection;
            DataSet.FClonedConnection = null;
            Elrevia.Delphi.System.TObjectHelper.Free(lo);
            lb = FKeepConnection;
            FKeepConnection = true;
            DataSet?.Free();
            FKeepConnection = lb;
        }
        /// <summary>
        /// Returns a clone only when all four hold: the driver reported a limit (above 0), the
        /// active count has reached it, no transaction is open on this connection, and AutoClone is
        /// on. Example: limit 1, one active statement, count 0, AutoClone true gives a new clone;
        /// with a transaction open the statement stays here, since a clone has its own native
        /// connection. Each cloning call builds a new clone.
        /// </summary>
        internal TSQLConnection GetConnectionForStatement()
        {
            TSQLConnection Result;
            if (FMaxStmtsPerConn > 0 && FActiveStatements >= FMaxStmtsPerConn && FTransactionCount <= 0 && AutoClone) Result = CloneConnection();
            else Result = this;
            return Result;
        }
        internal String GetConnectionName()
        {
            return FConnectionName;
        }
        /// <summary>
        /// Looks the driver file up on first use and caches it; an empty cached value triggers
        /// another lookup, using the design-time state at the time of the call.
        /// </summary>
        internal String GetFDriverRegistryFile()
        {
            if (Elrevia.Delphi.System.Unit.bgv(FDriverRegistryFile, "") == 0) FDriverRegistryFile = Unit.GetDriverRegistryFile((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0);
            return FDriverRegistryFile;
        }
        /// <summary>
        /// LocaleCode is stored as hex text and turned back into an integer by prefixing
        /// HexDisplayPrefix before StrToInt; for example "0409" becomes 1033. A missing or empty
        /// value gives 0, and text that is not hex makes StrToInt raise.
        /// </summary>
        internal int GetLocaleCode()
        {
            if (Elrevia.Delphi.System.Unit.bgv(FParams.get_Values("LocaleCode"), "") != 0) return Elrevia.Vcl.SysUtils.Unit.StrToInt(Elrevia.Vcl.SysUtils.Unit.HexDisplayPrefix + FParams.get_Values("LocaleCode"));
            else return 0;
        }
        internal bool GetInTransaction()
        {
            return FTransactionCount > 0;
        }
        /// <summary>
        /// Returns the stored library name; only when it is empty and either LoadParamsOnConnect is
        /// set or the component is loading does it read LibraryName from the driver file, and that
        /// result is not stored back.
        /// </summary>
        internal String GetLibraryName()
        {
            String Result = FLibraryName;
            if (Elrevia.Delphi.System.Unit.bgv(Result, "") == 0)
                if (FLoadParamsOnConnect || (TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) != 0) Result = Elrevia.Vcl.SysUtils.Unit.Trim(Unit.GetProfileString(FDriverName, "LibraryName", DriverRegistryFile));
            return Result;
        }
        /// <summary>
        /// Fills LoginParams with the login values taken from Params, inside BeginUpdate and
        /// EndUpdate, and then, when LoginPrompt is set, lets Login change the user name and
        /// password before DoConnect uses them.
        /// </summary>
        internal void GetLoginParams(TStrings LoginParams)
        {
            LoginParams.BeginUpdate();
            try
            {
                LoginParams.Clear();
                for (int i = 0, iStop = FParams.Count - 1; i <= iStop; i++)
                {
                    // Only PASSWORD, USER_NAME and Database are copied into the login list; every
                    // other parameter is left out. SameText compares the line's name, in any case.
                    if (LoginParams.IndexOf(FParams.get_Strings(i)) <= -1)
                    {
                        String lS_ = FParams.get_Names(i);
                        if (Elrevia.Vcl.SysUtils.Unit.SameText(lS_, "PASSWORD")) LoginParams.Add(Elrevia.Vcl.SysUtils.Unit.Format("%s=%s", new Object[] { "PASSWORD", FParams.get_Values("PASSWORD") }));
                        else if (Elrevia.Vcl.SysUtils.Unit.SameText(lS_, "USER_NAME")) LoginParams.Add(Elrevia.Vcl.SysUtils.Unit.Format("%s=%s", new Object[] { "USER_NAME", FParams.get_Values("USER_NAME") }));
                        else if (Elrevia.Vcl.SysUtils.Unit.SameText(lS_, "Database")) LoginParams.Add(Elrevia.Vcl.SysUtils.Unit.Format("%s=%s", new Object[] { "Database", Elrevia.Vcl.SysUtils.Unit.Trim(FParams.get_Values("Database")) }));
                    }
                }
            }
            finally
            {
                LoginParams.EndUpdate();
            }
            // Runs after EndUpdate, so Login and any OnLogin handler see the finished list.
            if (LoginPrompt) Login(LoginParams);
        }
        /// <summary>
        /// Asks the metadata handle for at most one character. FQuoteChar is cleared first and
        /// stays empty unless the call returns status 0 and the character is non-zero, so a failed
        /// query yields an empty quote string. FSQLMetaData must already be obtained.
        /// </summary>
        internal String GetQuoteChar()
        {
            FQuoteChar = "";
            ushort lh;
            short l1 = 1;
            char lc = (char)0;
            lh = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_GetOption(FSQLMetaData, TSQLMetaDataOption.eMetaObjectQuoteChar, ref lc, l1, out l1);
            if ((int)lc != 0 && lh == 0) FQuoteChar = Elrevia.Delphi.System.Unit.bhf(lc);
            return FQuoteChar;
        }
        /// <summary>
        /// Same lookup rule as GetLibraryName, for the VendorLib entry of the driver file; the
        /// result is not stored back.
        /// </summary>
        internal String GetVendorLib()
        {
            String Result = FVendorLib;
            if (Elrevia.Delphi.System.Unit.bgv(Result, "") == 0)
                if (FLoadParamsOnConnect || (TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) != 0) Result = Elrevia.Vcl.SysUtils.Unit.Trim(Unit.GetProfileString(FDriverName, "VendorLib", DriverRegistryFile));
            return Result;
        }
        /// <summary>
        /// An OnLogin handler takes over completely and may edit LoginParams itself. Otherwise,
        /// when LoginDialogExProc is assigned, the dialog runs with the default cursor, a refused
        /// dialog raises SLoginError, and the entered user name and password overwrite the list;
        /// the password starts out as null. With neither set, the list is left as GetLoginParams
        /// built it.
        /// </summary>
        internal void Login(TStrings LoginParams)
        {
            String ls_UserName;
            String ls_Password = default(String);
            if (FOnLogin != null) FOnLogin(this, LoginParams);
            else
            {
                ls_UserName = LoginParams.get_Values("USER_NAME");
                if (Elrevia.Vcl.Db.Unit.LoginDialogExProc != null)
                {
                    SetCursor((int)TCursor.crDefault);
                    if (!Elrevia.Vcl.Db.Unit.LoginDialogExProc(ConnectionName, ref ls_UserName, ref ls_Password, false))
                        Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SLoginError"), new Object[] { ConnectionName }, null);
                    // Restores the hourglass that DoConnect set before login, since the connect
                    // call follows.
                    SetCursor((int)TCursor.crHourGlass);
                    LoginParams.set_Values("USER_NAME", ls_UserName);
                    LoginParams.set_Values("PASSWORD", ls_Password);
                }
            }
        }
        /// <summary>
        /// Forwards with an empty schema name.
        /// </summary>
        internal TCustomSQLDataSet OpenSchemaTable(TSchemaType eKind, String SInfo, [DefaultParameterValue("")] String SQualifier, [DefaultParameterValue("")] String SPackage) { return OpenSchemaTable(eKind, SInfo, SQualifier, SPackage, ""); }
        /// <summary>
        /// Opens the connection if needed, then builds an ownerless dataset bound to this
        /// connection and activates it for the requested schema. Any exception during setup or
        /// activation is swallowed: the dataset is released through FreeSchemaTable and null is
        /// returned, so callers must test for null, as OpenSchema and GetProcedureParams do.
        /// </summary>
        internal TCustomSQLDataSet OpenSchemaTable(TSchemaType eKind, String SInfo, [DefaultParameterValue("")] String SQualifier, [DefaultParameterValue("")] String SPackage, [DefaultParameterValue("")] String SSchemaName)
        {
            CheckConnection(EConnectFlag.eConnect);
            TCustomSQLDataSet DataSet = new TCustomSQLDataSet(null);
            try
            {
                DataSet.SetConnection(this);
                DataSet.SetSchemaInfo(eKind, SInfo, SQualifier, SPackage);
                DataSet.SchemaName = SSchemaName;
                DataSet.Active = true;
            }
            catch (Exception e)
            {
                {
                    // A non-Exception object thrown from other code arrives wrapped in
                    // RuntimeWrappedException; the wrapped object is what goes into
                    // Elrevia.Delphi.System.Unit.bfr while the cleanup runs, and the field is
                    // cleared afterwards.
                    Object v_e = e is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : e;
                    Elrevia.Delphi.System.Unit.bfr = v_e;
                    FreeSchemaTable(DataSet);
                    DataSet = null;
                    Elrevia.Delphi.System.Unit.bfr = null;
                }
            }

            return DataSet;
        }
        internal void RegisterTraceMonitor(Object Client)
        {
            FMonitorUsers.Add(Client);
        }
        /// <summary>
        /// With true, the callback is set on the driver, recorded in SQLResources against this
        /// handle, and its client data set, but only when both callback and client data are set.
        /// With false, all three are undone, and only while a handle exists. DoConnect calls it
        /// with true before connecting, DoDisconnect with false before releasing the handle.
        /// </summary>
        internal void RegisterTraceCallback(bool Value)
        {
            if (Value)
            {
                if (FTraceCallbackEvent != null & (0 != FTraceClientData))
                {
                    Check(Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnCallBack, FTraceCallbackEvent));
                    Unit.SQLResources.AddCallback(FISQLConnection, FTraceCallbackEvent);
                    Check(Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnCallBackInfo, FTraceClientData));
                }
            }
            else if (FISQLConnection != IntPtr.Zero)
            {
                Check(Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnCallBack, 0));
                Unit.SQLResources.RemoveCallback(FISQLConnection);
                Check(Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnCallBackInfo, 0));
            }
        }
        /// <summary>
        /// Leaves the driver option untouched when the key is absent or empty. Otherwise the
        /// trimmed, upper-cased value "TRUE" sends 1 and any other text sends 0; for example " true
        /// " gives 1 and "yes" gives 0. The status returned by the driver is not checked.
        /// </summary>
        internal void SetBoolParamOption(String Key, TSQLConnectionOption Option)
        {
            if (Elrevia.Delphi.System.Unit.bgv(FParams.get_Values(Key), "") != 0)
                if (Elrevia.Delphi.System.Unit.bgv(Elrevia.Vcl.SysUtils.Unit.UpperCase(Elrevia.Vcl.SysUtils.Unit.Trim(FParams.get_Values(Key))), "TRUE") == 0) Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, Option, 1);
                else Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, Option, 0);
        }
        /// <summary>
        /// Turns Params entries into driver options on the fresh connection handle before connect.
        /// Most entries are sent only when present and non-empty, so an absent key leaves the
        /// driver's own default in place.
        /// </summary>
        internal void SetConnectionParams()
        {
            if (Elrevia.Delphi.System.Unit.bgv(FParams.get_Values("HostName"), "") != 0) Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnHostName, Elrevia.Vcl.SysUtils.Unit.Trim(FParams.get_Values("HostName")));
            if (Elrevia.Delphi.System.Unit.bgv(FParams.get_Values("RoleName"), "") != 0) Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnRoleName, Elrevia.Vcl.SysUtils.Unit.Trim(FParams.get_Values("RoleName")));
            SetBoolParamOption("WaitOnLocks", TSQLConnectionOption.eConnWaitOnLocks);
            SetBoolParamOption("CommitRetain", TSQLConnectionOption.eConnCommitRetain);
            SetBoolParamOption("AutoCommit", TSQLConnectionOption.eConnAutoCommit);
            SetBoolParamOption("BlockingMode", TSQLConnectionOption.eConnBlockingMode);
            TTransIsolationLevel lbl_elvl;
            String ls_ServerCharSet = Elrevia.Vcl.SysUtils.Unit.Trim(FParams.get_Values("ServerCharSet"));
            if (Elrevia.Delphi.System.Unit.bgv(ls_ServerCharSet, "") != 0) Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnServerCharSet, ls_ServerCharSet);
            String ls_Connection;
            String ls_ConnProp = Elrevia.Vcl.SysUtils.Unit.Trim(FParams.get_Values("ConnectionString"));
            if (Elrevia.Delphi.System.Unit.bgv(ls_ConnProp, "") != 0) Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnConnectionString, ls_ConnProp);
            // FTransIsoLevel is reset to read committed on every connect, even when no isolation
            // entry exists and nothing is sent to the driver.
            FTransIsoLevel = TTransIsolationLevel.xilREADCOMMITTED;
            // The isolation key is built from the driver name, so a driver named "Foo" is read
            // from the "Foo TransIsolation" entry.
            ls_Connection = Elrevia.Vcl.SysUtils.Unit.Format("%s TransIsolation", new Object[] { DriverName });
            if (Elrevia.Delphi.System.Unit.bgv(FParams.get_Values(ls_Connection), "") != 0)
            {
                // Compared after LowerCase, so "RepeatableRead" maps to xilREPEATABLEREAD and
                // "DirtyRead" to xilDIRTYREAD; any other text falls back to xilREADCOMMITTED and
                // is still sent to the driver.
                if (Elrevia.Delphi.System.Unit.bgv(Elrevia.Vcl.SysUtils.Unit.LowerCase(FParams.get_Values(ls_Connection)), "repeatableread") == 0) lbl_elvl = TTransIsolationLevel.xilREPEATABLEREAD;
                else if (Elrevia.Delphi.System.Unit.bgv(Elrevia.Vcl.SysUtils.Unit.LowerCase(FParams.get_Values(ls_Connection)), "dirtyread") == 0) lbl_elvl = TTransIsolationLevel.xilDIRTYREAD;
                    else lbl_elvl = TTransIsolationLevel.xilREADCOMMITTED;
                FTransIsoLevel = lbl_elvl;
                Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnTxnIsoLevel, (int)lbl_elvl);
            }
            // StrToInt raises on non-numeric SqlDialect or Connection Timeout text, which aborts
            // DoConnect, and its finally block then releases the handle, driver and module.
            if (Elrevia.Delphi.System.Unit.bgv(FParams.get_Values("SqlDialect"), "") != 0) Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnSqlDialect, Elrevia.Vcl.SysUtils.Unit.StrToInt(Elrevia.Vcl.SysUtils.Unit.Trim(FParams.get_Values("SqlDialect"))));
            SetBoolParamOption("OS Authentication", TSQLConnectionOption.eConnOSAuthentication);
            // The port is sent as trimmed text, not as a number.
            if (Elrevia.Delphi.System.Unit.bgv(FParams.get_Values("Server Port"), "") != 0) Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnServerPort, Elrevia.Vcl.SysUtils.Unit.Trim(FParams.get_Values("Server Port")));
            SetBoolParamOption("Multiple Transaction", TSQLConnectionOption.eConnMultipleTransaction);
            SetBoolParamOption("Trim Char", TSQLConnectionOption.eConnTrimChar);
            if (Elrevia.Delphi.System.Unit.bgv(FParams.get_Values("Custom String"), "") != 0) Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnCustomInfo, Elrevia.Vcl.SysUtils.Unit.Trim(FParams.get_Values("Custom String")));
            if (Elrevia.Delphi.System.Unit.bgv(FParams.get_Values("Connection Timeout"), "") != 0) Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnTimeOut, Elrevia.Vcl.SysUtils.Unit.StrToInt(Elrevia.Vcl.SysUtils.Unit.Trim(FParams.get_Values("Connection Timeout"))));
        }
        /// <summary>
        /// Acts only when the name changes. It clears LastError, closes an open connection unless
        /// the component is loading, resets FParamsLoaded so the next load re-reads the file, and
        /// closes datasets. At design time outside loading, Params is cleared and then, for a
        /// non-empty name, refilled from the connection file.
        /// </summary>
        internal void SetConnectionName(String Value)
        {
            if (Elrevia.Delphi.System.Unit.bgv(FConnectionName, Value) != 0)
            {
                FLastError = "";
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
                    if (Connected) Connected = false;
                // Only when both driver and connection name end up empty are the library names and
                // Params wiped, since no source for them is left.
                if (Elrevia.Delphi.System.Unit.bgv(FDriverName, "") == 0 && Elrevia.Delphi.System.Unit.bgv(Value, "") == 0)
                {
                    FVendorLib = "";
                    FLibraryName = "";
                    FParams.Clear();
                }
                FParamsLoaded = false;
                // Stored before the design-time block, because LoadParamsFromIniFile raises on an
                // empty name and reads the section named by FConnectionName, and SetDriverName
                // loads driver defaults only while FConnectionName is empty.
                FConnectionName = Value;
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0) CloseDataSets();
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)
                    if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
                    {
                        FParams.Clear();
                        if (Elrevia.Delphi.System.Unit.bgv(Value, "") != 0)
                        {
                            String ls_DriverName = Unit.GetProfileString(FConnectionName, "DriverName", ConnectionRegistryFile);
                            // The driver name is assigned before loading, because at design time
                            // SetDriverName clears Params and FParamsLoaded; loading afterwards
                            // keeps the connection's own entries in Params.
                            if (Elrevia.Delphi.System.Unit.bgv(ls_DriverName, DriverName) != 0) DriverName = ls_DriverName;
                            LoadParamsFromIniFile("");
                        }
                    }
            }
        }
        /// <summary>
        /// Acts only when the name changes and refuses the change while connected at run time
        /// (CheckInactive). Without a connection name, library settings and Params are cleared. At
        /// design time outside loading, the vendor library, library and driver function are read
        /// from the driver file and, without a connection name, the driver's default parameters
        /// fill Params.
        /// </summary>
        internal void SetDriverName(String Value)
        {
            if (Elrevia.Delphi.System.Unit.bgv(FDriverName, Value) != 0)
            {
                CheckInactive();
                if (Elrevia.Delphi.System.Unit.bgv(FConnectionName, "") == 0)
                {
                    FVendorLib = "";
                    FLibraryName = "";
                    FGetDriverFunc = "";
                    FParams.Clear();
                }
                FDriverName = Value;
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)
                    if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
                    {
                        FParams.Clear();
                        FParamsLoaded = false;
                        if (Elrevia.Delphi.System.Unit.bgv(FDriverName, "") != 0)
                        {
                            try
                            {
                                FVendorLib = Elrevia.Vcl.SysUtils.Unit.Trim(Unit.GetProfileString(FDriverName, "VendorLib", DriverRegistryFile));
                                FLibraryName = Elrevia.Vcl.SysUtils.Unit.Trim(Unit.GetProfileString(FDriverName, "LibraryName", DriverRegistryFile));
                                FGetDriverFunc = Elrevia.Vcl.SysUtils.Unit.Trim(Unit.GetProfileString(FDriverName, "GetDriverFunc", DriverRegistryFile));
                                if (Elrevia.Delphi.System.Unit.bgv(FConnectionName, "") == 0) LoadDriverDefaults(this);
                            }
                            catch (Exception e)
                            {
                                {
                                    Object v_e = e is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : e;
                                    Elrevia.Delphi.System.Unit.bfr = v_e;
                                    Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDriverNotInConfigFile"), new Object[] { Value, DriverRegistryFile }, null);
                                    Elrevia.Delphi.System.Unit.bfr = null;
                                }
                            }
                        }
                    }
            }
        }
        /// <summary>
        /// Turning KeepConnection off closes the connection right away when FRefCount is 0; turning
        /// it on, or setting the same value, changes nothing else.
        /// </summary>
        internal void SetKeepConnection(bool Value)
        {
            if (FKeepConnection != Value)
            {
                FKeepConnection = Value;
                if (!Value && FRefCount == 0) Close();
            }
        }
        /// <summary>
        /// Params are copied with Assign, so the caller keeps its own list; changing them while
        /// connected at run time raises.
        /// </summary>
        internal void SetParams(TStrings Value)
        {
            CheckInactive();
            FParams.Assign(Value);
        }
        /// <summary>
        /// crDefault is always passed on so the cursor can be restored even with SQLHourGlass off;
        /// other cursors are shown only when SQLHourGlass is on. Nothing happens when
        /// ScreenCursorProc is not assigned.
        /// </summary>
        internal void SetCursor(int CursorType)
        {
            if (SQLHourGlass || CursorType == (int)TCursor.crDefault)
                if (Elrevia.Vcl.Db.Unit.ScreenCursorProc != null)
                    Elrevia.Vcl.Db.Unit.ScreenCursorProc(CursorType);
        }
        /// <summary>
        /// Stored as at least four hex digits, so 1033 becomes "0409", which GetLocaleCode reads
        /// back as 1033.
        /// </summary>
        internal void SetLocaleCode(int Value)
        {
            FParams.set_Values("LocaleCode", Elrevia.Vcl.SysUtils.Unit.IntToHex(Value, 4));
        }
        internal void UnregisterTraceMonitor(Object Client)
        {
            FMonitorUsers.Remove(Client);
        }
        /// <summary>
        /// A zero status is returned as is; any other status goes to SQLError with the connection's
        /// error text, which raises, so callers continue only after success.
        /// </summary>
        protected internal ushort Check(ushort status)
        {
            ushort Result;
            {
                if (status != 0) SQLError(status, TSQLExceptionType.exceptConnection, IntPtr.Zero);
                Result = status;
            }

            return Result;
        }
        /// <summary>
        /// Flags from eReconnect to eDisconnect close the connection first; flags up to eReconnect
        /// open it, so eReconnect closes and then reopens, while eConnect, as used by the methods
        /// here, only opens.
        /// </summary>
        protected internal void CheckConnection(EConnectFlag eFlag)
        {
            if (eFlag >= EConnectFlag.eReconnect && eFlag <= EConnectFlag.eDisconnect) Close();
            if (eFlag <= EConnectFlag.eReconnect) Open();
        }
        /// <summary>
        /// Closes the connection only when it is connected, KeepConnection is off, no transaction
        /// is open and the component is not loading; a single dataset in any state other than
        /// dsInactive keeps it open. Commit and Rollback call it after a successful end of
        /// transaction.
        /// </summary>
        protected internal virtual void CheckDisconnect()
        {
            if (Connected && !KeepConnection && !InTransaction && (TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
            {
                for (int i = 0, iStop = DataSetCount - 1; i <= iStop; i++)
                    if (this[i].State != TDataSetState.dsInactive) return;
                Close();
            }
        }
        /// <summary>
        /// Runs right after connect: caches the quote character, sends BlobSize from Params or -1
        /// when none is given, and reads both transaction support flags from metadata as 4-byte
        /// values, which StartTransaction, Commit and Rollback depend on.
        /// </summary>
        protected internal virtual void ConnectionOptions()
        {
            GetQuoteChar();
            if (Elrevia.Delphi.System.Unit.bgv(FParams.get_Values("BlobSize"), "") != 0) Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnBlobSize, Elrevia.Vcl.SysUtils.Unit.StrToInt(Elrevia.Vcl.SysUtils.Unit.Trim(FParams.get_Values("BlobSize"))));
            else Elrevia.Vcl.DBXpress.Unit.ISQLConnection_SetOption(FISQLConnection, TSQLConnectionOption.eConnBlobSize, -1);
            short ls_Dummy;
            Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_GetOption(FSQLMetaData, TSQLMetaDataOption.eMetaSupportsTransaction, ref FTransactionsSupported, (short)(4), out ls_Dummy);
            Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_GetOption(FSQLMetaData, TSQLMetaDataOption.eMetaSupportsTransactions, ref FSupportsMultiTrans, (short)(4), out ls_Dummy);
        }
        /// <summary>
        /// Validates settings, then loads the library, gets a driver and a connection handle,
        /// gathers login values, registers tracing, sends options and connects. After connect it
        /// registers the handle, reads the statement limit and metadata, and sets options. Only the
        /// final assignment of csStateOpen marks success; the finally block sees csStateConnecting
        /// after any failure and undoes handle, driver and module.
        /// </summary>
        protected internal override void DoConnect()
        {
            CheckLoginParams();
            ConnectionState = TConnectionState.csStateConnecting;
            SetCursor((int)TCursor.crHourGlass);
            TStrings LoginParams = new TStringList();
            try
            {
                LoadSQLDll();
                // A non-zero status here is reported as SDllLoadError naming the vendor library,
                // not the library loaded just before.
                ushort status = Elrevia.Vcl.DBXpress.Unit.GetSQLDriver(SQLDllHandle, GetDriverFunc, FVendorLib, Elrevia.Vcl.SysUtils.Unit.Trim(FParams.get_Values("ErrorResourceFile")), ref FSQLDriver);
                if (status != 0) Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDllLoadError"), new Object[] { FVendorLib }, null);
                Check(Elrevia.Vcl.DBXpress.Unit.ISQLDriver_SetOption(FSQLDriver, TSQLDriverOption.eDrvRestrict, 0));
                Check(Elrevia.Vcl.DBXpress.Unit.ISQLDriver_getSQLConnection(FSQLDriver, ref FISQLConnection));
                // Login values are gathered only after the library and driver loaded, so a prompt
                // is not shown for a driver that cannot start.
                GetLoginParams(LoginParams);
                // The trace callback is registered before the connect call, so it is in place
                // while the connection is made.
                RegisterTraceCallback(true);
                SetConnectionParams();
                Check(Elrevia.Vcl.DBXpress.Unit.ISQLConnection_connect(Connection, Elrevia.Vcl.SysUtils.Unit.Trim(LoginParams.get_Values("Database")), LoginParams.get_Values("USER_NAME"), LoginParams.get_Values("PASSWORD")));
                // The handle is recorded in SQLResources only once connect succeeded; the finally
                // block and DoDisconnect remove it again.
                Unit.SQLResources.AddConnection(FISQLConnection);
                short ls_Dummy;
                // The status is not checked; if the driver does not answer, FMaxStmtsPerConn keeps
                // its previous value.
                Elrevia.Vcl.DBXpress.Unit.ISQLConnection_GetOption(FISQLConnection, TSQLConnectionOption.eConnMaxActiveComm, ref FMaxStmtsPerConn, (short)(4), out ls_Dummy);
                Check(Elrevia.Vcl.DBXpress.Unit.ISQLConnection_getSQLMetaData(Connection, out FSQLMetaData));
                // A non-empty user name becomes the metadata schema name, so schema lists default
                // to that user's objects.
                String schemaName = Elrevia.Vcl.SysUtils.Unit.Trim(LoginParams.get_Values("USER_NAME"));
                if (Elrevia.Delphi.System.Unit.bgv(schemaName, "") != 0) Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_SetOption(FSQLMetaData, TSQLMetaDataOption.eMetaSchemaName, schemaName);
                ConnectionOptions();
                ConnectionState = TConnectionState.csStateOpen;
            }
            finally
            {
                SetCursor((int)TCursor.crDefault);
                LoginParams.Free();
                // csStateConnecting still set here means an exception left the connect unfinished;
                // the connection is released first, then the driver and module, mirroring
                // DoDisconnect.
                if (ConnectionState == TConnectionState.csStateConnecting)
                {
                    if (FISQLConnection != IntPtr.Zero)
                    {
                        Unit.SQLResources.RemoveConnection(FISQLConnection);
                        Elrevia.Vcl.DBXpress.Unit.ISQLConnection_release(FISQLConnection);
                        FISQLConnection = IntPtr.Zero;
                    }
                    ConnectionState = TConnectionState.csStateClosed;
                    if (SQLDllHandle != 0)
                    {
                        Elrevia.Vcl.DBXpress.Unit.ISQLDriver_release(FSQLDriver);
                        FSQLDriver = IntPtr.Zero;
                        Unit.SQLResources.FreeModule(SQLDllHandle);
                        SQLDllHandle = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Does its work only when a driver handle exists. Datasets are closed and tracing removed
        /// while the handle is still valid; then metadata, connection, driver and module are
        /// released in that order and the state returns to closed. FParamsLoaded is reset in every
        /// case, so the next connect with LoadParamsOnConnect re-reads the file.
        /// </summary>
        protected internal override void DoDisconnect()
        {
            if (FSQLDriver != IntPtr.Zero)
            {
                ConnectionState = TConnectionState.csStateDisconnecting;
                CloseDataSets();
                RegisterTraceCallback(false);
                if (FSQLMetaData != IntPtr.Zero)
                {
                    Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_release(FSQLMetaData);
                    FSQLMetaData = IntPtr.Zero;
                }
                if (FISQLConnection != IntPtr.Zero)
                {
                    Elrevia.Vcl.DBXpress.Unit.ISQLConnection_disconnect(FISQLConnection);
                    Unit.SQLResources.RemoveConnection(FISQLConnection);
                    // Transactions still open are dropped with the connection, so the count starts
                    // from 0 on the next connect.
                    FTransactionCount = 0;
                    Elrevia.Vcl.DBXpress.Unit.ISQLConnection_release(FISQLConnection);
                    FISQLConnection = IntPtr.Zero;
                }
                if (SQLDllHandle != 0)
                {
                    Elrevia.Vcl.DBXpress.Unit.ISQLDriver_release(FSQLDriver);
                    FSQLDriver = IntPtr.Zero;
                    Unit.SQLResources.FreeModule(SQLDllHandle);
                    SQLDllHandle = 0;
                }
                ConnectionState = TConnectionState.csStateClosed;
            }
            FParamsLoaded = false;
        }
        /// <summary>
        /// True only with a handle and a state other than closed, connecting or disconnecting;
        /// during DoConnect it stays false until csStateOpen is set, while csStateExecuting counts
        /// as connected.
        /// </summary>
        protected internal override bool GetConnected()
        {
            bool Result;
            {
                Result = FISQLConnection != IntPtr.Zero && ConnectionState != TConnectionState.csStateClosed && ConnectionState != TConnectionState.csStateConnecting && ConnectionState != TConnectionState.csStateDisconnecting;
            }

            return Result;
        }
        /// <summary>
        /// The cast uses as, so a dataset of another type comes back as null.
        /// </summary>
        protected internal TCustomSQLDataSet GetDataSet(int Index)
        {
            return base.GetDataSet(Index) as TCustomSQLDataSet;
        }
        protected internal override void Loaded()
        {
            base.Loaded();
        }
        /// <summary>
        /// Loads the module only when none is loaded, raises SDllLoadError naming LibraryName when
        /// loading fails, and records the handle with SQLResources.
        /// </summary>
        protected internal void LoadSQLDll()
        {
            if (SQLDllHandle == 0) SQLDllHandle = Elrevia.Vcl.Windows.Unit.LoadLibrary(LibraryName);
            if (SQLDllHandle == 0) Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDllLoadError"), new Object[] { LibraryName }, null);
            Unit.SQLResources.AddModule(SQLDllHandle);
        }
        protected internal override void Notification(Component AComponent, TOperation Operation)
        {
            base.Notification(AComponent, Operation);
        }
        /// <summary>
        /// Forwards with an empty schema name.
        /// </summary>
        protected internal void OpenSchema(TSchemaType eKind, String sInfo, TStrings List) { OpenSchema(eKind, sInfo, "", List); }
        /// <summary>
        /// Fills List with the distinct names of one schema column, chosen by eKind, from a schema
        /// dataset. The list is cleared first; duplicates are found with a case-sensitive
        /// AnsiCompareStr scan of the names already added, so rows "A", "a", "A" give the list "A",
        /// "a". The hourglass is shown while it runs, and the dataset is freed afterwards.
        /// </summary>
        protected internal void OpenSchema(TSchemaType eKind, String sInfo, String SSchemaName, TStrings List)
        {
            CheckConnection(EConnectFlag.eConnect);
            // Even after the connect attempt, a missing handle is reported as
            // SConnectionNameMissing.
            if (FISQLConnection == IntPtr.Zero) Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SConnectionNameMissing"), null);
            int i;
            int j;
            TCustomSQLDataSet DataSet = null;
            bool Found;
            TField Field = null;
            String V1, ls_Qualifier = default(String);
            // For procedures the given name is passed again as the package argument of
            // OpenSchemaTable.
            if (eKind == TSchemaType.stProcedures) ls_Qualifier = sInfo;
            CheckActive();
            SetCursor((int)TCursor.crHourGlass);
            try
            {
                DataSet = OpenSchemaTable(eKind, sInfo, "", ls_Qualifier, SSchemaName);
                // A null dataset means OpenSchemaTable swallowed an error, and List is then left
                // unchanged.
                if (DataSet != null)
                {
                    switch (eKind)
                    {
                        case TSchemaType.stColumns:
                            Field = DataSet.FieldByName("COLUMN_NAME");
                            break;
                        case TSchemaType.stProcedures:
                            Field = DataSet.FieldByName("PROC_NAME");
                            break;
                        case TSchemaType.stPackages:
                            Field = DataSet.FieldByName("OBJECT_NAME");
                            break;
                        case TSchemaType.stIndexes:
                            Field = DataSet.FieldByName("INDEX_NAME");
                            break;
                        case TSchemaType.stTables:
                        case TSchemaType.stSysTables:
                            Field = DataSet.FieldByName("TABLE_NAME");
                            break;
                        case TSchemaType.stNoSchema:
                            break;
                    }
                    List.BeginUpdate();
                    try
                    {
                        List.Clear();
                        while (!(DataSet.Eof))
                        {
                            V1 = Field.AsString;
                            Found = false;
                            for (i = 0, j = List.Count - 1; i <= j; i++)
                            {
                                if (Elrevia.Vcl.SysUtils.Unit.AnsiCompareStr(V1, List.get_Strings(i)) == 0)
                                {
                                    Found = true;
                                    break;
                                }
                            }
                            if (!(Found)) List.Add(V1);
                            DataSet.Next();
                        }
                    }
                    finally
                    {
                        List.EndUpdate();
                    }
                }
            }
            finally
            {
                SetCursor((int)TCursor.crDefault);
                if (DataSet != null) FreeSchemaTable(DataSet);
            }
        }
        protected internal override void RegisterClient(Object Client, [DefaultParameterValue(null)] TConnectChangeEvent Event)
        {
            base.RegisterClient(Client, Event);
        }
        /// <summary>
        /// Builds one message from up to two parts and raises it. The first part comes from the
        /// status code when it is 1 to 100, with 64 and 65 using their own resource keys and others
        /// the DbxError table. The second part is the driver's error text for the handle type in
        /// eType, read into a buffer one longer than the reported length. Both are joined with CR
        /// LF; with neither, the previous LastError is reused, and failing that an unknown-error
        /// message with the code, so 0xFFFF appears as 65535.
        /// </summary>
        protected internal void SQLError(ushort OpStatus, TSQLExceptionType eType, [In] IntPtr Command)
        {
            ushort lh;
            short l1 = 0;
            StringBuilder MaybeNull;
            String Msg1 = "";
            String Msg2 = "";
            String RealMsg = "";
            // Starting at 100 means that when eType matches no case, the checks below see a
            // non-zero status and no server text is added.
            lh = 100;
            MaybeNull = null;
            if (OpStatus > 0 && OpStatus <= 100)
            {
                if (OpStatus == 64) Msg1 = Elrevia.Vcl.SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDBXError"), new Object[] { Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNODATA") });
                else if (OpStatus == 65) Msg1 = Elrevia.Vcl.SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDBXError"), new Object[] { Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SSQLERROR") });
                    else Msg1 = Elrevia.Vcl.SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDBXError"), new Object[] { Unit.DbxError[OpStatus] });
            }
            switch (eType)
            {
                case TSQLExceptionType.exceptCommand:
                    lh = Elrevia.Vcl.DBXpress.Unit.ISQLCommand_getErrorMessageLen(Command, out l1);
                    if (lh == 0 && l1 > 0)
                    {
                        MaybeNull = new StringBuilder(l1 + 1);
                        lh = Elrevia.Vcl.DBXpress.Unit.ISQLCommand_getErrorMessage(Command, MaybeNull);
                    }
                    break;
                case TSQLExceptionType.exceptConnection:
                    lh = Elrevia.Vcl.DBXpress.Unit.ISQLConnection_getErrorMessageLen(FISQLConnection, out l1);
                    if (lh == 0 && l1 > 0)
                    {
                        MaybeNull = new StringBuilder(l1 + 1);
                        lh = Elrevia.Vcl.DBXpress.Unit.ISQLConnection_getErrorMessage(FISQLConnection, MaybeNull);
                    }
                    break;
                case TSQLExceptionType.exceptMetaData:
                    lh = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_getErrorMessageLen(FSQLMetaData, out l1);
                    if (lh == 0 && l1 > 0)
                    {
                        MaybeNull = new StringBuilder(l1 + 1);
                        lh = Elrevia.Vcl.DBXpress.Unit.ISQLMetaData_getErrorMessage(FSQLMetaData, MaybeNull);
                    }
                    break;
            }
            if (lh == 0 && l1 > 0) Msg2 = Elrevia.Vcl.SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SSQLServerError"), new Object[] { MaybeNull.ToString() });
            // A key without its resource text has no place for the server's message, so it follows the key.
            if (lh == 0 && l1 > 0 && Msg2.IndexOf(MaybeNull.ToString()) < 0) Msg2 = Msg2 + ": " + MaybeNull.ToString();
            if (Msg1.Length > 0) RealMsg = Msg1;
            if (Msg2.Length > 0)
            {
                if (RealMsg.Length > 0) RealMsg = RealMsg + '\r' + '\n';
                RealMsg = RealMsg + Msg2;
            }
            if (RealMsg.Length == 0 && Elrevia.Delphi.System.Unit.bgv(LastError, "") != 0) RealMsg = LastError;
            if (RealMsg.Length == 0) RealMsg = Elrevia.Vcl.SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDBXUNKNOWNERROR"), new Object[] { Elrevia.Vcl.SysUtils.Unit.IntToStr((int)OpStatus) });
            // Stored before raising, so LastError holds the message raised here and becomes the
            // fallback for the next error without text.
            FLastError = RealMsg;
            Elrevia.Vcl.Db.Unit.DatabaseError(RealMsg, null);
        }
        protected internal override void UnRegisterClient(Object Client)
        {
            base.UnRegisterClient(Client);
        }
        /// <summary>
        /// Same raw handle as the public SQLConnection property.
        /// </summary>
        protected internal IntPtr Connection
        {
            get
            {
                return FISQLConnection;
            }
        }
        protected internal String ConnectionRegistryFile
        {
            get
            {
                return FConnectionRegistryFile;
            }
        }
        protected internal IntPtr Driver
        {
            get
            {
                return FSQLDriver;
            }
        }
        /// <summary>
        /// Looked up lazily through GetFDriverRegistryFile.
        /// </summary>
        protected internal String DriverRegistryFile
        {
            get
            {
                return GetFDriverRegistryFile();
            }
        }
        protected internal String LastError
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
        protected internal String QuoteChar
        {
            get
            {
                return FQuoteChar;
            }
        }
        protected internal int SQLDllHandle
        {
            get
            {
                return FSQLDllHandle;
            }
            set
            {
                FSQLDllHandle = value;
            }
        }
        /// <summary>
        /// Sets up defaults: AutoClone, KeepConnection, SQLHourGlass and LoginPrompt on, tables and
        /// views in TableScope. A failure while locating the connection file is swallowed and
        /// leaves the file name empty.
        /// </summary>
        public TSQLConnection(Component AOwner) : base(AOwner)
        {
            FParams = new TStringList();
            FAutoClone = true;
            try
            {
                FConnectionRegistryFile = Unit.GetConnectionRegistryFile((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0);
            }
            catch (Exception e)
            {
                {
                    Object v_e = e is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : e;
                    Elrevia.Delphi.System.Unit.bfr = v_e;
                    FConnectionRegistryFile = "";
                    Elrevia.Delphi.System.Unit.bfr = null;
                }
            }
            FKeepConnection = true;
            FMonitorUsers = new TList();
            FSQLHourGlass = true;
            FQuoteChar = "";
            FTableScope = TTableScopes.tsTable | TTableScopes.tsView;
            LoginPrompt = true;
        }
        /// <summary>
        /// Runs only once, guarded by Disposed_. Datasets are detached and the connection closed
        /// before monitors are released, the monitor list is freed after ClearMonitors has read it,
        /// and Params is freed only after base.Dispose.
        /// </summary>
        public override void Dispose()
        {
            {
                if (!Disposed_)
                {
                    TComponentHelper.Destroying(this);
                    ClearConnectionUsers();
                    Close();
                    ClearMonitors();
                    {
                        Object __o = FMonitorUsers;
                        Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref __o);
                        FMonitorUsers = __o as TList;
                    }
                    base.Dispose();
                    {
                        Object __o = FParams;
                        Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref __o);
                        FParams = __o as TStrings;
                    }
                    Disposed_ = true;
                }
            }

        }
        /// <summary>
        /// Makes a new ownerless connection from the first, non-cloned connection, so a clone of a
        /// clone still points to it. The copy gets the same driver, connection name, Params and
        /// library settings, with login prompt and parameter loading off so it connects from the
        /// copied values. It is connected if this connection is, then every monitor is moved to it.
        /// </summary>
        public TSQLConnection CloneConnection()
        {
            TSQLConnection Result;
            {
                TSQLConnection LSQLConnection;
                if (FIsCloned) LSQLConnection = FCloneParent;
                else LSQLConnection = this;
                Result = new TSQLConnection(null);
                Result.FIsCloned = true;
                Result.FLoadParamsOnConnect = false;
                Result.LoginPrompt = false;
                Result.FDriverName = LSQLConnection.FDriverName;
                Result.FConnectionName = LSQLConnection.FConnectionName;
                // Each clone gets the same suffix, so several clones of one connection share one
                // name.
                Result.Name = LSQLConnection.Name + "Clone1";
                Result.FParams.AddStrings(LSQLConnection.FParams);
                Result.FGetDriverFunc = LSQLConnection.FGetDriverFunc;
                Result.FLibraryName = LSQLConnection.FLibraryName;
                Result.FVendorLib = LSQLConnection.VendorLib;
                Result.FTableScope = LSQLConnection.TableScope;
                // The connected state is taken from this connection, not from FCloneParent, so a
                // clone made through another clone follows that clone.
                Result.Connected = Connected;
                Result.FCloneParent = LSQLConnection;
                // All monitors follow the new clone; each switch takes the first one out of this list.
                for (int i = 0, iStop = FMonitorUsers.Count - 1; i <= iStop; i++) (FMonitorUsers[0] as TSQLMonitor).SwitchConnection(Result);
            }

            return Result;
        }
        /// <summary>
        /// Closes each active dataset and frees every dataset's statement. A clone also hands every
        /// monitor back to FCloneParent; on a non-cloned connection the second loop does nothing.
        /// </summary>
        public void CloseDataSets()
        {
            for (int i = 0, iStop = DataSetCount - 1; i <= iStop; i++)
            {
                if (this[i].Active) this[i].Close();
                this[i].FreeStatement();
            }
            for (int i = 0, iStop = FMonitorUsers.Count - 1; i <= iStop; i++)
                if (FIsCloned) (FMonitorUsers[0] as TSQLMonitor).SwitchConnection(FCloneParent);
        }
        /// <summary>
        /// Does nothing at all when transactions are unsupported. Otherwise it needs an open
        /// transaction and a live handle, raising SNoActiveTrans or SDatabaseClosed. TransDesc is
        /// copied into unmanaged memory for the driver call and freed right after. Statuses 0 and 5
        /// are accepted; any other raises through Check before the count is lowered. After success
        /// CheckDisconnect may close the connection.
        /// </summary>
        public void Commit(TTransactionDesc TransDesc)
        {
            {
                if ((int)FTransactionsSupported != 0)
                {
                    if (InTransaction) if (FISQLConnection != IntPtr.Zero)
                        {
                            ushort lh;
                            // The block lives only for the duration of the driver call; the
                            // finally block frees it even when the call throws.
                            IntPtr ptrTransDesc = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TTransactionDesc)));
                            try { Marshal.StructureToPtr(TransDesc, ptrTransDesc, false); lh = Elrevia.Vcl.DBXpress.Unit.ISQLConnection_commit(FISQLConnection, ptrTransDesc); }
                            finally
                            {
                                Marshal.FreeHGlobal(ptrTransDesc);
                            }
                            {
                                {
                                    switch (lh)
                                    {
                                        case 0:
                                        {
                                            break;
                                        }
                                        case 5:
                                        {
                                            break;
                                        }
                                        default:
                                        {
                                            Check(lh);
                                            break;
                                        }
                                    }
                                }
                            }
                            // Lowered only after an accepted status, so a failed commit leaves
                            // InTransaction unchanged.
                            FTransactionCount--;
                        }
                        else Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDatabaseClosed"), this);
                        else Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNoActiveTrans"), this);
                    CheckDisconnect();
                }
            }

        }
        /// <summary>
        /// Runs SQL for its row count only: the result-set slot starts as null, so the other
        /// overload frees its dataset itself.
        /// </summary>
        public int Execute([In] String SQL, TParams Params)
        {
            int Result;
            {
                Object lv = null;
                Result = Execute(SQL, Params, ref lv);
                if (lv != null) Elrevia.Delphi.System.TObjectHelper.Free(lv);
            }

            return Result;
        }
        /// <summary>
        /// With ResultSet null, the SQL is prepared on a dataset's command, parameters are bound,
        /// and it runs; the rows affected are returned. Otherwise the parameters are copied into
        /// the dataset as P1, P2 and so on, the dataset is opened, handed back through ResultSet,
        /// and 0 is returned. The state is csStateExecuting meanwhile and is set to csStateOpen in
        /// the finally block.
        /// </summary>
        public int Execute([In] String SQL, TParams Params, ref Object ResultSet)
        {
            ushort lh;
            int l1;
            int l0 = 0;
            String ls_SQL;
            uint ll = default(uint);
            TCustomSQLDataSet dataSet = new TCustomSQLDataSet(null);
            try
            {
                CheckConnection(EConnectFlag.eConnect);
                SetCursor((int)TCursor.crHourGlass);
                dataSet.SQLConnection = this;
                ConnectionState = TConnectionState.csStateExecuting;
                if (Params?.Count > 0)
                {
                    // With parameters, FixParams rewrites the SQL using the quote character just
                    // read from the driver, and l1 keeps the parameter count, for example 2 for
                    // two parameters.
                    ls_SQL = Unit.FixParams(SQL, Params.Count, GetQuoteChar());
                    l1 = Params.Count;
                }
                else
                {
                    ls_SQL = Elrevia.Delphi.System.Unit.bha(SQL, 1, SQL?.Length ?? 0);
                    l1 = 0;
                }
                dataSet.FCommandText = ls_SQL;
                if (ResultSet == null)
                {
                    dataSet.CheckStatement(false);
                    lh = Elrevia.Vcl.DBXpress.Unit.ISQLCommand_prepare(dataSet.FSQLCommand, ls_SQL, (ushort)(l1));
                    // Each step's status is checked at once, so a failed prepare stops before
                    // parameters are bound or the command runs.
                    if (lh != 0) SQLError(lh, TSQLExceptionType.exceptCommand, dataSet.FSQLCommand);
                    if (l1 > 0) Unit.SetQueryParams(this, dataSet.FSQLCommand, Params);
                    lh = Elrevia.Vcl.DBXpress.Unit.ISQLCommand_execute(dataSet.FSQLCommand, ref dataSet.FSQLCursor);
                    if (lh != 0) SQLError(lh, TSQLExceptionType.exceptCommand, dataSet.FSQLCommand);
                    lh = Elrevia.Vcl.DBXpress.Unit.ISQLCommand_getRowsAffected(dataSet.FSQLCommand, ref ll);
                    if (lh != 0) SQLError(lh, TSQLExceptionType.exceptCommand, dataSet.FSQLCommand);
                    l0 = (int)ll;
                }
                else
                {
                    if (l1 > 0)
                    {
                        // l1 is reused as the loop index, so parameter 0 becomes P1 and parameter
                        // 1 becomes P2.
                        for (l1 = 0; l1 < Params.Count; l1++)
                        {
                            dataSet.Params.CreateParam(Params[l1].DataType, Elrevia.Vcl.SysUtils.Unit.Format("P%d", new Object[] { l1 + 1 }), TParamType.ptInput);
                            dataSet.Params[l1].Value = Params[l1].Value;
                        }
                    }
                    // -1 is the blob size set for the returned dataset, the same value
                    // ConnectionOptions sends when Params has no BlobSize.
                    dataSet.MaxBlobSize = -1;
                    dataSet.Active = true;
                }
            }
            finally
            {
                SetCursor((int)TCursor.crDefault);
                // Without a result-set slot the dataset is freed here; otherwise ownership passes
                // to the caller through ResultSet.
                if (ResultSet == null) dataSet.Free();
                else ResultSet = dataSet;
                ConnectionState = TConnectionState.csStateOpen;
            }

            return l0;
        }
        /// <summary>
        /// Runs SQL without preparing it, possibly on a clone chosen by GetConnectionForStatement.
        /// The rowset size comes from the RowsetSize parameter, defaulting to 20. On success the
        /// rows affected are returned, and the command is closed when no cursor came back. A failed
        /// status raises only after the cursor and command are released. When no command handle can
        /// be obtained, 0 is returned without an error.
        /// </summary>
        public int ExecuteDirect([In] String SQL)
        {
            CheckConnection(EConnectFlag.eConnect);
            ushort lh;
            int RowsetSize;
            TSQLConnection ActiveConnection;
            int Result;
            IntPtr SQLCommand;
            IntPtr GenCommand = IntPtr.Zero;
            Result = 0;
            RowsetSize = 20;
            ActiveConnection = GetConnectionForStatement();
            uint ll = default(uint);
            if (Elrevia.Vcl.DBXpress.Unit.ISQLConnection_getSQLCommand(ActiveConnection.FISQLConnection, out SQLCommand) == 0)
            {
                // The value is read from this connection's Params even when a clone runs the
                // statement.
                if (Elrevia.Delphi.System.Unit.bgv(Params.get_Values("RowsetSize"), "") != 0)
                {
                    try
                    {
                        // Text that is not a number, such as "abc", makes StrToInt raise; the
                        // handler below keeps 20.
                        RowsetSize = Elrevia.Vcl.SysUtils.Unit.StrToInt(Elrevia.Vcl.SysUtils.Unit.Trim(Params.get_Values("RowsetSize")));
                    }
                    catch (Exception e)
                    {
                        {
                            Object v_e = e is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : e;
                            Elrevia.Delphi.System.Unit.bfr = v_e;
                            RowsetSize = 20;
                            Elrevia.Delphi.System.Unit.bfr = null;
                        }
                    }
                }
                Elrevia.Vcl.DBXpress.Unit.ISQLCommand_SetOption(SQLCommand, TSQLCommandOption.eCommRowsetSize, RowsetSize);
                lh = Elrevia.Vcl.DBXpress.Unit.ISQLCommand_executeImmediate(SQLCommand, SQL, ref GenCommand);
                if (lh == 0)
                {
                    lh = Elrevia.Vcl.DBXpress.Unit.ISQLCommand_getRowsAffected(SQLCommand, ref ll);
                    Result = (int)ll;
                    if (GenCommand == IntPtr.Zero) Elrevia.Vcl.DBXpress.Unit.ISQLCommand_close(SQLCommand);
                }
                try { if (lh != 0) SQLError(lh, TSQLExceptionType.exceptCommand, SQLCommand); }
                finally
                {
                    // The handles count no references, so the cursor and command are released here.
                    if (GenCommand != IntPtr.Zero) Elrevia.Vcl.DBXpress.Unit.ISQLCursor_release(GenCommand);
                    Elrevia.Vcl.DBXpress.Unit.ISQLCommand_release(SQLCommand);
                }
            }
            return Result;
        }
        /// <summary>
        /// Column names of TableName, distinct, through OpenSchema.
        /// </summary>
        public void GetFieldNames([In] String TableName, TStrings List)
        {
            OpenSchema(TSchemaType.stColumns, TableName, List);
        }
        /// <summary>
        /// Index names of TableName with no schema name.
        /// </summary>
        public void GetIndexNames([In] String TableName, TStrings List)
        {
            OpenSchema(TSchemaType.stIndexes, TableName, "", List);
        }
        public void GetIndexNames([In] String TableName, [In] String SchemaName, TStrings List)
        {
            OpenSchema(TSchemaType.stIndexes, TableName, SchemaName, List);
        }
        /// <summary>
        /// Procedure names with an empty name filter, which OpenSchema also passes as the package.
        /// </summary>
        public void GetProcedureNames(TStrings List)
        {
            OpenSchema(TSchemaType.stProcedures, "", List);
        }
        /// <summary>
        /// Procedure names of one package, passed on as the schema info.
        /// </summary>
        public void GetProcedureNames([In] String PackageName, TStrings List)
        {
            OpenSchema(TSchemaType.stProcedures, PackageName, "", List);
        }
        public void GetProcedureNames([In] String PackageName, [In] String SchemaName, TStrings List)
        {
            OpenSchema(TSchemaType.stProcedures, PackageName, SchemaName, List);
        }
        /// <summary>
        /// Package names of the connected database.
        /// </summary>
        public void GetPackageNames(TStrings List)
        {
            OpenSchema(TSchemaType.stPackages, "", List);
        }
        public void GetProcedureParams(String ProcedureName, TList List)
        {
            GetProcedureParams(ProcedureName, "", List);
        }
        public void GetProcedureParams(String ProcedureName, String PackageName, TList List)
        {
            GetProcedureParams(ProcedureName, PackageName, "", List);
        }
        /// <summary>
        /// Appends one SPParamDesc per row of the procedure parameter schema to List, without
        /// clearing it first. A null schema dataset raises through SQLError with 0xFFFF and
        /// metadata error text. Null columns fall back to ptUnknown, ftUnknown, zero precision,
        /// scale and length, and the name "Result"; a subtype of 31 overrides the mapped data type
        /// with ftFixedChar.
        /// </summary>
        public void GetProcedureParams(String ProcedureName, String PackageName, String SchemaName, TList List)
        {
            Object lv;
            TCustomSQLDataSet DataSet = null;
            try
            {
                DataSet = OpenSchemaTable(TSchemaType.stProcedureParams, ProcedureName, "", PackageName, SchemaName);
                if (DataSet == null) SQLError(0xFFFF, TSQLExceptionType.exceptMetaData, IntPtr.Zero);
                for (; !DataSet.Eof;)
                {
                    SPParamDesc ParamDesc = new SPParamDesc();
                    ParamDesc.iParamNum = Convert.ToUInt16(DataSet.FieldByName("PARAM_POSITION").Value);
                    lv = DataSet.FieldByName("PARAM_TYPE").Value;
                    if (Elrevia.Vcl.Variants.Unit.VarIsNull(lv)) ParamDesc.iArgType = TParamType.ptUnknown;
                    else ParamDesc.iArgType = (TParamType)(int)lv;
                    lv = DataSet.FieldByName("PARAM_DATATYPE").Value;
                    if (Elrevia.Vcl.Variants.Unit.VarIsNull(lv)) ParamDesc.iDataType = TFieldType.ftUnknown;
                    else ParamDesc.iDataType = Unit.DataTypeMap[(int)lv];
                    lv = DataSet.FieldByName("PARAM_SUBTYPE").Value;
                    if (!Elrevia.Vcl.Variants.Unit.VarIsNull(lv))
                        if (Convert.ToInt32(lv) == 31)
                            ParamDesc.iDataType = TFieldType.ftFixedChar;
                    lv = DataSet.FieldByName("PARAM_PRECISION").Value;
                    if (Elrevia.Vcl.Variants.Unit.VarIsNull(lv)) ParamDesc.iUnits1 = 0;
                    else ParamDesc.iUnits1 = Convert.ToInt16(lv);
                    lv = DataSet.FieldByName("PARAM_SCALE").Value;
                    if (Elrevia.Vcl.Variants.Unit.VarIsNull(lv)) ParamDesc.iUnits2 = 0;
                    else ParamDesc.iUnits2 = Convert.ToInt16(lv);
                    lv = DataSet.FieldByName("PARAM_LENGTH").Value;
                    if (Elrevia.Vcl.Variants.Unit.VarIsNull(lv)) ParamDesc.iLen = 0;
                    else ParamDesc.iLen = Convert.ToUInt32(lv);
                    lv = DataSet.FieldByName("PARAM_NAME").Value;
                    if (Elrevia.Vcl.Variants.Unit.VarIsNull(lv)) ParamDesc.szName = "Result";
                    else ParamDesc.szName = Convert.ToString(lv);
                    List.Add(ParamDesc);
                    DataSet.Next();
                }
            }
            finally
            {
                // Freed in finally, so the dataset is released even when a row fails to convert.
                if (DataSet != null) FreeSchemaTable(DataSet);
            }
        }
        /// <summary>
        /// SystemTables selects stSysTables instead of stTables; either way the names are distinct
        /// and replace the list contents.
        /// </summary>
        public void GetTableNames(TStrings List, String SchemaName, [DefaultParameterValue(false)] bool SystemTables)
        {
            TSchemaType eType;
            if (SystemTables) eType = TSchemaType.stSysTables;
            else eType = TSchemaType.stTables;
            OpenSchema(eType, "", SchemaName, List);
        }
        public void GetTableNames(TStrings List, [DefaultParameterValue(false)] bool SystemTables) { GetTableNames(List, "", SystemTables); }
        /// <summary>
        /// Does nothing once FParamsLoaded is set. Otherwise it needs a connection name, reads the
        /// section named after it from FFileName or, when that is empty, from
        /// ConnectionRegistryFile, and replaces Params with that section's lines. A missing file
        /// raises SMissingDriverRegFile; FParamsLoaded becomes true only when no exception
        /// occurred.
        /// </summary>
        public void LoadParamsFromIniFile([DefaultParameterValue("")] String FFileName)
        {
            if (!FParamsLoaded)
            {
                if (Elrevia.Delphi.System.Unit.bgv(FConnectionName, "") == 0) Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SConnectionNameMissing"), null);
                TStrings Sections = new TStringList();
                try
                {
                    TMemIniFile lIniFile;
                    String FileName;
                    if (Elrevia.Delphi.System.Unit.bgv(FFileName, "") == 0) FileName = ConnectionRegistryFile;
                    else FileName = FFileName;
                    lIniFile = new TMemIniFile(FileName);
                    try
                    {
                        if (Elrevia.Vcl.SysUtils.Unit.FileExists(FileName))
                        {
                            lIniFile.ReadSectionValues(FConnectionName, Sections);
                            Params.BeginUpdate();
                            try
                            {
                                // Clear and AddStrings run inside one update, so Params is
                                // replaced as a whole.
                                Params.Clear();
                                Params.AddStrings(Sections);
                            }
                            finally
                            {
                                Params.EndUpdate();
                            }
                        }
                        else Elrevia.Vcl.Db.Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SMissingDriverRegFile"), new Object[] { FileName }, null);
                    }
                    finally
                    {
                        lIniFile.Free();
                    }
                }
                finally
                {
                    Sections.Free();
                }
                FParamsLoaded = true;
            }
        }
        /// <summary>
        /// Same rules as Commit, with the driver's rollback call: a silent no-op without
        /// transaction support, errors when no transaction is open or the handle is gone, statuses
        /// 0 and 5 accepted, the count lowered only after success, and CheckDisconnect afterwards.
        /// </summary>
        public void Rollback(TTransactionDesc TransDesc)
        {
            {
                if ((int)FTransactionsSupported != 0)
                {
                    if (InTransaction) if (FISQLConnection != IntPtr.Zero)
                        {
                            ushort lh;
                            IntPtr ptrTransDesc = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TTransactionDesc)));
                            try { Marshal.StructureToPtr(TransDesc, ptrTransDesc, false); lh = Elrevia.Vcl.DBXpress.Unit.ISQLConnection_rollback(FISQLConnection, ptrTransDesc); }
                            finally
                            {
                                Marshal.FreeHGlobal(ptrTransDesc);
                            }
                            {
                                {
                                    switch (lh)
                                    {
                                        case 0:
                                        {
                                            break;
                                        }
                                        case 5:
                                        {
                                            break;
                                        }
                                        default:
                                        {
                                            Check(lh);
                                            break;
                                        }
                                    }
                                }
                            }
                            FTransactionCount--;
                        }
                        else Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDatabaseClosed"), this);
                        else Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SNoActiveTrans"), this);
                    CheckDisconnect();
                }
            }

        }
        /// <summary>
        /// Stores the callback and client data in every case but applies them to the driver only
        /// while connected and not loading; a null callback or client data of 0 or less removes any
        /// registered callback. Otherwise DoConnect applies them on the next connect.
        /// </summary>
        public void SetTraceCallbackEvent(TSQLCallbackEvent Event, int IClientInfo)
        {
            FTraceCallbackEvent = Event;
            FTraceClientData = IClientInfo;
            if (Connected && (TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
            {
                bool lb;
                if (Event == null || IClientInfo <= 0) lb = false;
                else lb = true;
                RegisterTraceCallback(lb);
            }
        }
        /// <summary>
        /// Connects if needed and raises SDatabaseClosed when that did not give a connection.
        /// Without transaction support it does nothing. A second transaction is allowed only when
        /// the driver supports several at once; otherwise SActiveTrans is raised. Example: with one
        /// open and support, the count becomes 2 and two commits are needed before InTransaction is
        /// false. Statuses 0 and 5 are accepted before counting.
        /// </summary>
        public void StartTransaction(TTransactionDesc TransDesc)
        {
            CheckConnection(EConnectFlag.eConnect);
            if (Connected)
            {
                if ((int)FTransactionsSupported != 0)
                {
                    CheckActive();
                    if (!InTransaction || (int)FSupportsMultiTrans != 0)
                    {
                        ushort lh;
                        IntPtr ptrTransDesc = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TTransactionDesc)));
                        try { Marshal.StructureToPtr(TransDesc, ptrTransDesc, false); lh = Elrevia.Vcl.DBXpress.Unit.ISQLConnection_beginTransaction(FISQLConnection, ptrTransDesc); }
                        finally
                        {
                            Marshal.FreeHGlobal(ptrTransDesc);
                        }
                        {
                            {
                                switch (lh)
                                {
                                    case 0:
                                    {
                                        break;
                                    }
                                    case 5:
                                    {
                                        break;
                                    }
                                    default:
                                    {
                                        Check(lh);
                                        break;
                                    }
                                }
                            }
                        }
                        FTransactionCount++;
                    }
                    else Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SActiveTrans"), this);
                }
            }
            else Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(SqlConst.Unit), "Elrevia.Vcl.SqlConst:SDatabaseClosed"), this);
        }
        /// <summary>
        /// Fills Params with the driver's default settings. FConnectionName is set to the driver
        /// name for a moment so LoadParamsFromIniFile reads the driver's section from the driver
        /// file, then emptied again. Library entries are removed from Params because they have
        /// their own properties. FParamsLoaded stays true afterwards, so later loads are skipped
        /// until it is reset.
        /// </summary>
        private static void LoadDriverDefaults([In] TSQLConnection Self)
        {
            Self.FConnectionName = Self.DriverName;
            Self.LoadParamsFromIniFile(Self.DriverRegistryFile);
            Self.FConnectionName = "";
            int Index = Self.Params.IndexOfName("VendorLib");
            if (Index != -1) Self.Params.Delete(Index);
            Index = Self.Params.IndexOfName("LibraryName");
            if (Index != -1) Self.Params.Delete(Index);
            Index = Self.Params.IndexOfName("GetDriverFunc");
            if (Index != -1) Self.Params.Delete(Index);
        }
        [Browsable(false)]
        public uint ActiveStatements
        {
            get
            {
                return FActiveStatements;
            }
        }
        [Browsable(false)]
        public bool AutoClone
        {
            get
            {
                return FAutoClone;
            }
            set
            {
                FAutoClone = value;
            }
        }
        /// <summary>
        /// Writable from outside; DoConnect, DoDisconnect and Execute set it, and GetConnected
        /// reads it.
        /// </summary>
        [Browsable(false)]
        public TConnectionState ConnectionState
        {
            get
            {
                return FConnectionState;
            }
            set
            {
                FConnectionState = value;
            }
        }
        /// <summary>
        /// Exposed as an indexer named DataSets; GetDataSet returns null for a dataset that is not
        /// a TCustomSQLDataSet.
        /// </summary>
        [IndexerName("DataSets")]
        [Browsable(false)]
        public TCustomSQLDataSet this[int Index]
        {
            get
            {
                return GetDataSet(Index);
            }
        }
        [Browsable(false)]
        public bool InTransaction
        {
            get
            {
                return GetInTransaction();
            }
        }
        /// <summary>
        /// Read and written as an integer but kept as hex text in Params under LocaleCode.
        /// </summary>
        [Browsable(false)]
        public int LocaleCode
        {
            get
            {
                return GetLocaleCode();
            }
            set
            {
                SetLocaleCode(value);
            }
        }
        [Browsable(false)]
        public uint MaxStmtsPerConn
        {
            get
            {
                return FMaxStmtsPerConn;
            }
        }
        [Browsable(false)]
        public IntPtr MetaData
        {
            get
            {
                return FSQLMetaData;
            }
        }
        [Browsable(false)]
        public Elrevia.Delphi.System.LongBool MultipleTransactionsSupported
        {
            get
            {
                return FSupportsMultiTrans;
            }
        }
        [Browsable(false)]
        public bool ParamsLoaded
        {
            get
            {
                return FParamsLoaded;
            }
            set
            {
                FParamsLoaded = value;
            }
        }
        /// <summary>
        /// The setter replaces the raw handle without releasing the old one or touching
        /// SQLResources.
        /// </summary>
        [Browsable(false)]
        public IntPtr SQLConnection
        {
            get
            {
                return FISQLConnection;
            }
            set
            {
                FISQLConnection = value;
            }
        }
        [Browsable(false)]
        public bool SQLHourGlass
        {
            get
            {
                return FSQLHourGlass;
            }
            set
            {
                FSQLHourGlass = value;
            }
        }
        [Browsable(false)]
        public TSQLCallbackEvent TraceCallbackEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return FTraceCallbackEvent;
            }
        }
        [Browsable(false)]
        public Elrevia.Delphi.System.LongBool TransactionsSupported
        {
            get
            {
                return FTransactionsSupported;
            }
        }
        /// <summary>
        /// The setter goes through SetConnectionName, which may disconnect and, at design time,
        /// reload Params.
        /// </summary>
        [Browsable(true)]
        public String ConnectionName
        {
            get
            {
                return GetConnectionName();
            }
            set
            {
                SetConnectionName(value);
            }
        }
        /// <summary>
        /// The setter goes through SetDriverName, which refuses changes while connected at run
        /// time.
        /// </summary>
        [Browsable(true)]
        public String DriverName
        {
            get
            {
                return FDriverName;
            }
            set
            {
                SetDriverName(value);
            }
        }
        [Browsable(true)]
        public String GetDriverFunc
        {
            get
            {
                return FGetDriverFunc;
            }
            set
            {
                FGetDriverFunc = value;
            }
        }
        [DefaultValue(true)]
        [Browsable(true)]
        public bool KeepConnection
        {
            get
            {
                return FKeepConnection;
            }
            set
            {
                SetKeepConnection(value);
            }
        }
        /// <summary>
        /// The getter may read the driver file when the stored name is empty; the setter stores the
        /// value as given.
        /// </summary>
        [Browsable(true)]
        public String LibraryName
        {
            get
            {
                return GetLibraryName();
            }
            set
            {
                FLibraryName = value;
            }
        }
        [DefaultValue(false)]
        [Browsable(true)]
        public bool LoadParamsOnConnect
        {
            get
            {
                return FLoadParamsOnConnect;
            }
            set
            {
                FLoadParamsOnConnect = value;
            }
        }
        [DefaultValue(true)]
        [Browsable(true)]
        public bool LoginPrompt
        {
            get
            {
                return base.LoginPrompt;
            }
            set
            {
                base.LoginPrompt = value;
            }
        }
        /// <summary>
        /// The setter copies the given list through SetParams instead of keeping it.
        /// </summary>
        [Browsable(true)]
        public TStrings Params
        {
            get
            {
                return FParams;
            }
            set
            {
                SetParams(value);
            }
        }
        [DefaultValue((int)12)]
        [Browsable(true)]
        public TTableScopes TableScope
        {
            get
            {
                return FTableScope;
            }
            set
            {
                FTableScope = value;
            }
        }
        /// <summary>
        /// Same getter fallback as LibraryName, for the VendorLib entry.
        /// </summary>
        [Browsable(true)]
        public String VendorLib
        {
            get
            {
                return GetVendorLib();
            }
            set
            {
                FVendorLib = value;
            }
        }
        /// <summary>
        /// Each connect and disconnect event, its accessor methods and its add and remove are
        /// synchronized and forward straight to the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_AfterConnect() { return base.get_AfterConnect(); }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterConnect(TNotifyEvent Value) { base.set_AfterConnect(Value); }
        public event TNotifyEvent AfterConnect
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterConnect += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterConnect -= value;
            }
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_AfterDisconnect() { return base.get_AfterDisconnect(); }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterDisconnect(TNotifyEvent Value) { base.set_AfterDisconnect(Value); }
        public event TNotifyEvent AfterDisconnect
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterDisconnect += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterDisconnect -= value;
            }
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_BeforeConnect() { return base.get_BeforeConnect(); }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeConnect(TNotifyEvent Value) { base.set_BeforeConnect(Value); }
        public event TNotifyEvent BeforeConnect
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeConnect += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeConnect -= value;
            }
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_BeforeDisconnect() { return base.get_BeforeDisconnect(); }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeDisconnect(TNotifyEvent Value) { base.set_BeforeDisconnect(Value); }
        public event TNotifyEvent BeforeDisconnect
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeDisconnect += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeDisconnect -= value;
            }
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TSQLConnectionLoginEvent get_OnLogin() { return FOnLogin; }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnLogin(TSQLConnectionLoginEvent Value) { FOnLogin = Value; }
        /// <summary>
        /// Holds a single handler: add replaces any earlier handler, and remove clears it only when
        /// the given delegate is the current one.
        /// </summary>
        public event TSQLConnectionLoginEvent OnLogin
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_OnLogin(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if (get_OnLogin() == value) set_OnLogin(null);
            }
        }
        /// <summary>
        /// Forwards to the base Connected; SetConnectionName and CloneConnection read and write it.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        public bool Connected
        {
            get
            {
                return base.Connected;
            }
            set
            {
                base.Connected = value;
            }
        }
    }
}
