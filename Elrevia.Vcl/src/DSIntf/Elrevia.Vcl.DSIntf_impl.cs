/*
 * Loads the midas.dll COM server on first use and makes data-set objects through its class
 * factory. It also converts byte data packets between managed byte arrays, OLE variants and native
 * SAFEARRAY handles. The static constructor initialises the units this code depends on, registers
 * Finalization as an exit handler and creates ThreadLock. CheckDbClient must run before the
 * DllGetClassObject delegate is used, and CreateDbClientObject makes that call first.
 */
using System;
using System.Drawing;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl;
using Elrevia.Vcl.ActiveX;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBCommon;
using Elrevia.Vcl.MidConst;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Types;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.WinUtils;
using Elrevia.Vcl.Windows;

namespace Elrevia.Vcl.DSIntf
{
	public class Unit
	{
		public static readonly string CLSID_DSBase;
		
		public static readonly string CLSID_DSCursor;
		
		public static readonly string CLSID_DSWriter;
		
		/// <summary>
		/// FieldTypeMap and FldSubTypeMap each hold 38 entries. DataTypeMap holds 26 entries and
		/// BlobTypeMap holds 15.
		/// </summary>
		public static readonly byte[] FieldTypeMap;
		
		public static readonly ushort[] FldSubTypeMap;
		
		public static readonly TFieldType[] DataTypeMap;
		
		public static readonly TFieldType[] BlobTypeMap;
		
		/// <summary>
		/// CheckDbClient locks on this object so that only one thread does the one-time library
		/// check. It is set to null by Finalization.
		/// </summary>
		internal static object ThreadLock;
		
		/// <summary>
		/// Read once without the lock and once under it, so after the first successful check later
		/// calls skip the lock entirely.
		/// </summary>
		internal static bool DbClientChecked;

		/// <summary>
		/// Holds null until CheckDbClient assigns it, so CreateDbClientObject relies on that call
		/// having completed.
		/// </summary>
		internal static TDllGetClassObject DllGetClassObject;
		
		internal static readonly string CLSID_IClassFactory;
		
		/// <summary>
		/// PreserveSig=false makes a failing HRESULT throw an exception, and the interface comes
		/// back as the return value.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("midas.dll", EntryPoint="DllGetClassObject", PreserveSig=false)]
		internal static extern IClassFactory _DllGetClassObject([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStruct)] Guid CLSID, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStruct)] Guid IID);
		
		[System.Runtime.InteropServices.DllImport("midas.dll", EntryPoint="DllRegisterServer")]
		[return: Elrevia.Vcl.Windows.HRESULT]
		internal static extern int Midas_DllRegisterServer();
		static Unit()
		{
CLSID_DSBase = "9E8D2FA1-591C-11D0-BF52-0020AF32BD64";

CLSID_DSCursor = "9E8D2FA3-591C-11D0-BF52-0020AF32BD64";

CLSID_DSWriter = "9E8D2FA5-591C-11D0-BF52-0020AF32BD64";

FieldTypeMap = new byte [] {(byte) 0, (byte) 1, (byte) 5, (byte) 6, (byte) 12, (byte) 4, (byte) 7, (byte) 7, (byte) 8, (byte) 2, (byte) 10, (byte) 11, (byte) 9, (byte) 15, (byte) 6, (byte) 3, (byte) 3, (byte) 3, (byte) 3, (byte) 3, (byte) 3, (byte) 3, (byte) 17, (byte) 1, (byte) 1, (byte) 18, (byte) 20, (byte) 21, (byte) 22, (byte) 23, (byte) 3, (byte) 3, (byte) 0, (byte) 0, (byte) 0, (byte) 1, (byte) 24, (byte) 25};

FldSubTypeMap = new ushort [] {(ushort) 0, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 21, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 29, (ushort) 23, (ushort) 22, (ushort) 26, (ushort) 24, (ushort) 25, (ushort) 27, (ushort) 28, (ushort) 0, (ushort) 31, (ushort) 32, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 34, (ushort) 33, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 38, (ushort) 24, (ushort) 0};

DataTypeMap = new TFieldType [] {TFieldType.ftUnknown, TFieldType.ftString, TFieldType.ftDate, TFieldType.ftBlob, TFieldType.ftBoolean, TFieldType.ftSmallint, TFieldType.ftInteger, TFieldType.ftFloat, TFieldType.ftBCD, TFieldType.ftBytes, TFieldType.ftTime, TFieldType.ftDateTime, TFieldType.ftWord, TFieldType.ftInteger, TFieldType.ftUnknown, TFieldType.ftVarBytes, TFieldType.ftUnknown, TFieldType.ftUnknown, TFieldType.ftLargeint, TFieldType.ftLargeint, TFieldType.ftADT, TFieldType.ftArray, TFieldType.ftReference, TFieldType.ftDataSet, TFieldType.ftTimeStamp, TFieldType.ftFMTBcd};

BlobTypeMap = new TFieldType [] {TFieldType.ftMemo, TFieldType.ftBlob, TFieldType.ftFmtMemo, TFieldType.ftParadoxOle, TFieldType.ftGraphic, TFieldType.ftDBaseOle, TFieldType.ftTypedBinary, TFieldType.ftBlob, TFieldType.ftBlob, TFieldType.ftBlob, TFieldType.ftBlob, TFieldType.ftOraClob, TFieldType.ftOraBlob, TFieldType.ftBlob, TFieldType.ftBlob};

DbClientChecked = false;

CLSID_IClassFactory = "00000001-0000-0000-C000-000000000046";
// Forces the dependent units' static constructors to run before this unit uses their members
// below.
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Windows.Unit).TypeHandle);
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.ActiveX.Unit).TypeHandle);
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Variants.Unit).TypeHandle);
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Db.Unit).TypeHandle);
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBCommon.Unit).TypeHandle);
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.WinUtils.Unit).TypeHandle);
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysUtils.Unit).TypeHandle);
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Types.Unit).TypeHandle);
System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.MidConst.Unit).TypeHandle);
Elrevia.Delphi.System.Unit.AddExitProc(new Elrevia.Delphi.System._FinalizeHandler(Finalization));
// Must run here, because CheckDbClient passes ThreadLock to Monitor.Enter.
CreateThreadLock();
		}
		
		/// <summary>
		/// Loads the named module and calls the registration entry point bound to midas.dll, then
		/// releases the module in the finally block even if registration throws.
		/// </summary>
		internal static void RegisterComServer([System.Runtime.InteropServices.In] string DLLName)
		{
			int hModule;
			EntryPointProc StartProc;
hModule = Elrevia.Vcl.SysUtils.Unit.SafeLoadLibrary(DLLName, 32768u);
// A handle of 32 or less counts as a load failure. The exception text combines the last OS error
// message with the module name.
if (hModule <= 32) {throw Elrevia.Vcl.SysUtils.ExceptionHelper.CreateFmt(Elrevia.Delphi.System.Unit.ClassOf(typeof(System.Exception).TypeHandle), "%s: %s", new object [] {Elrevia.Vcl.SysUtils.Unit.SysErrorMessage((int) Elrevia.Vcl.Windows.Unit.GetLastError()), DLLName});}
			try
			{
StartProc = new EntryPointProc(Midas_DllRegisterServer);
if ((object) StartProc != null) {StartProc();} else {Elrevia.Vcl.SysUtils.Unit.RaiseLastOSError();}
			}
			finally
			{
Elrevia.Vcl.Windows.Unit.FreeLibrary(hModule);
			}
		}
		
		/// <summary>
		/// Double-checked initialisation: the flag is tested before taking the lock and again
		/// inside it. The flag is set before any work, so a later call does not repeat the check
		/// even if this one throws.
		/// </summary>
		internal static void CheckDbClient([System.Runtime.InteropServices.In] Guid CLSID)
		{
			int hLib;
			string ModuleName;
			if (!DbClientChecked)
			{
System.Threading.Monitor.Enter(ThreadLock);
				
				try
{
if (!DbClientChecked)
					{
DbClientChecked = true;
hLib = 0;
var Buffer = new System.Text.StringBuilder((int) 256);
int BufferSize = 256;
// The CLSID's InProcServer32 registry value names the module to load. If the lookup does not
// return 0, the code falls back to MIDAS.DLL and tries to register it first.
if (Elrevia.Vcl.Windows.Unit.RegQueryValue(0x80000000u, Elrevia.Vcl.SysUtils.Unit.Format("CLSID\\%s\\InProcServer32", new object[]{CLSID.ToString()}), Buffer, ref BufferSize) == 0) {ModuleName = Buffer.ToString();} else {
ModuleName = "MIDAS.DLL";
								try
								{
RegisterComServer(ModuleName);
								}
								catch(System.Exception E)
								{
									// Any registration error is unwrapped and stored in
									// ExceptObject, then cleared, so it is swallowed and the load
									// attempt below still runs.
									object RaisedException = (E is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) E).WrappedException : E);
Elrevia.Delphi.System.Unit.ExceptObject = RaisedException;
Elrevia.Delphi.System.Unit.ExceptObject = null;
								}
}
						try
						{
// The library is only loaded to prove it can be loaded; the handle is freed right away in the
// finally block.
hLib = Elrevia.Vcl.Windows.Unit.LoadLibrary(ModuleName);
if (hLib == 0) {throw new System.Exception(Elrevia.Delphi.System.Unit.LoadResString(typeof(Elrevia.Vcl.MidConst.Unit), "Elrevia.Vcl.MidConst:SErrorLoadingMidas"));}
						}
						finally
						{
Elrevia.Vcl.Windows.Unit.FreeLibrary(hLib);
						}
DllGetClassObject = new TDllGetClassObject(_DllGetClassObject);
					}
				}
				finally
{
System.Threading.Monitor.Exit(ThreadLock);
				}
			}
		}
		
		/// <summary>
		/// Requires an STA thread, ensures the library is checked, asks for the CLSID's class
		/// factory and creates an instance of IID through it with no outer object.
		/// </summary>
		public static void CreateDbClientObject([System.Runtime.InteropServices.In] Guid CLSID, [System.Runtime.InteropServices.In] Guid IID, out object Obj)
		{
			IClassFactory BaseFactory;
Elrevia.Vcl.SysUtils.Unit.CheckThreadingModel(System.Threading.ApartmentState.STA);
CheckDbClient(CLSID);
BaseFactory = DllGetClassObject(CLSID, new Guid(CLSID_IClassFactory));
BaseFactory.CreateInstance(null, IID, out Obj);
		}
		
		/// <summary>
		/// Destroys the array and resets the handle to zero, so calling it again on the same
		/// variable does nothing.
		/// </summary>
		public static void FreeDataPacket(ref nint DataPacket)
		{
if (DataPacket != System.IntPtr.Zero) {Elrevia.Vcl.WinUtils.Unit.SafeArrayCheck(Elrevia.Vcl.ActiveX.Unit.SafeArrayDestroy(DataPacket)); DataPacket = System.IntPtr.Zero;}
		}
		
		/// <summary>
		/// A null variant yields a zero handle. Otherwise the variant must hold elements of type 17
		/// with a high bound above 20, which means at least 22 bytes; a 100-byte array has high
		/// bound 99, passes, and is copied into a new 100-element SAFEARRAY that the caller owns.
		/// </summary>
		public static nint VarToDataPacket([System.Runtime.InteropServices.In] [Elrevia.Vcl.Variants.OleVariant] object V)
		{
			nint VarToDataPacketResult = default;
			nint p = default;
int[] Bounds;
VarToDataPacketResult = System.IntPtr.Zero;
if (!Elrevia.Vcl.Variants.Unit.VarIsNull(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(V)))
{
if ((!Elrevia.Vcl.Variants.Unit.VarArrayElementsIsType(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(V), 17)) || (Elrevia.Vcl.Variants.Unit.VarArrayHighBound(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(V), 1) <= 20)) {Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.LoadResString(typeof(Elrevia.Vcl.MidConst.Unit), "Elrevia.Vcl.MidConst:SInvalidDataPacket"), null);}
var Bytes = V as byte[];
Bounds = new int [1];
Bounds[0] = Bytes == null ? 0 : Bytes.Length;
VarToDataPacketResult = Elrevia.Vcl.ActiveX.Unit.SafeArrayCreate(17, 1, Bounds);
Elrevia.Vcl.WinUtils.Unit.SafeArrayCheck(Elrevia.Vcl.ActiveX.Unit.SafeArrayAccessData(VarToDataPacketResult, out p));
						try
						{
// The copy runs between access and unaccess, and unaccess sits in the finally block so the array
// is unlocked even if the copy throws.
System.Runtime.InteropServices.Marshal.Copy(Bytes, 0, p, Bytes == null ? 0 : Bytes.Length);
						}
						finally
						{
Elrevia.Vcl.WinUtils.Unit.SafeArrayCheck(Elrevia.Vcl.ActiveX.Unit.SafeArrayUnaccessData(VarToDataPacketResult));
						}
}
			return VarToDataPacketResult;
		}
		
		/// <summary>
		/// An empty variant returns the default record with VType 0 and a zero VArray. Otherwise
		/// the record holds the variant's type code and a newly created packet.
		/// </summary>
		public static TVarArrayData VarToVarArrayData([System.Runtime.InteropServices.In] [Elrevia.Vcl.Variants.OleVariant] object V)
		{
			TVarArrayData VarToVarArrayDataResult = default;
if (!Elrevia.Vcl.Variants.Unit.VarIsEmpty(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(V)))
{
VarToVarArrayDataResult.VType = (ushort) Elrevia.Vcl.Variants.Unit.VarType(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(V));
VarToVarArrayDataResult.VArray = VarToDataPacket(V);
}
			return VarToVarArrayDataResult;
		}
		
		/// <summary>
		/// VType 0 or 1 gives a zero handle. Any other value must carry the 8192 flag and a packet
		/// larger than 20 bytes. The same handle is returned rather than a copy, so the record and
		/// the result share one array.
		/// </summary>
		public static nint VarArrayDataToDataPacket([System.Runtime.InteropServices.In] TVarArrayData V)
		{
			nint VarArrayDataToDataPacketResult = default;
VarArrayDataToDataPacketResult = System.IntPtr.Zero;
if ((V.VType != 1) && (V.VType != 0))
{
if (((V.VType & 8192) != 8192) || (DataPacketSize(V.VArray) <= 20)) {Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.LoadResString(typeof(Elrevia.Vcl.MidConst.Unit), "Elrevia.Vcl.MidConst:SInvalidDataPacket"), null);}
VarArrayDataToDataPacketResult = V.VArray;
}
			return VarArrayDataToDataPacketResult;
		}
		
		public static int DataPacketSize([System.Runtime.InteropServices.In] nint DataPacket)
		{
			int DataPacketSizeResult = default;
int I;
Elrevia.Vcl.WinUtils.Unit.SafeArrayCheck(Elrevia.Vcl.ActiveX.Unit.SafeArrayGetUBound(DataPacket, 1, out I));
// Size is the upper bound of dimension 1 plus one: a bound of 99 gives 100 bytes.
DataPacketSizeResult = I + 1;
			return DataPacketSizeResult;
		}
		
		/// <summary>
		/// Copies the packet's bytes into a new managed byte array stored in V; a zero handle
		/// stores a Null variant instead.
		/// </summary>
		public static void DataPacketToVariant([System.Runtime.InteropServices.In] nint DataPacket, [OleVariant] ref object V)
		{
			int Size;
			nint p = default;
			byte[] bytes = default;
if (DataPacket != System.IntPtr.Zero)
{
Size = DataPacketSize(DataPacket);
Elrevia.Vcl.WinUtils.Unit.SafeArrayCheck(Elrevia.Vcl.ActiveX.Unit.SafeArrayAccessData(DataPacket, out p));
try
{
// A negative size is clamped to zero, so allocating the array does not fail.
bytes = new byte[(Size < 0) ? 0 : Size];
System.Runtime.InteropServices.Marshal.Copy(p, bytes, 0, Size);
}
finally
{
Elrevia.Vcl.WinUtils.Unit.SafeArrayCheck(Elrevia.Vcl.ActiveX.Unit.SafeArrayUnaccessData(DataPacket));
}
V = bytes as object;
}
else
{
V = Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(Elrevia.Vcl.Variants.Unit.Null());
}
		}
		
		/// <summary>
		/// Returns an empty string unless the variant's elements are of type 17, in which case its
		/// bytes are turned into a string.
		/// </summary>
		public static string VariantArrayToString([System.Runtime.InteropServices.In] [OleVariant] object V)
		{
			string VariantArrayToStringResult = default;
VariantArrayToStringResult = "";
if (Elrevia.Vcl.Variants.Unit.VarArrayElementsIsType(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(V), 17))
{
VariantArrayToStringResult = Elrevia.Delphi.System.Unit.StringOf(V as byte[]);
}
			return VariantArrayToStringResult;
		}
		
		[return: OleVariant]
		public static object StringToVariantArray([System.Runtime.InteropServices.In] string S)
		{
			object StringToVariantArrayResult = default;
StringToVariantArrayResult = Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(Elrevia.Vcl.Variants.Unit.Null());
if ((S == null ? 0 : S.Length) > 0)
{
StringToVariantArrayResult = Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(Elrevia.Delphi.System.Unit.BytesOf(S));
}
			return StringToVariantArrayResult;
		}
		
		/// <summary>
		/// Runs as the exit handler registered in the static constructor. FreeAndNil works on a
		/// local copy, and whatever it leaves is written back into ThreadLock.
		/// </summary>
		public static void Finalization()
		{
			try
			{
object Lock = ThreadLock;
Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref Lock);
ThreadLock = Lock;
			}
			finally
			{
			}
		}
		
		public static void CreateThreadLock()
		{
ThreadLock = new object();
		}
	} // Unit
} // Elrevia.Vcl.DSIntf
