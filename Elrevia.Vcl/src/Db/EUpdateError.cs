using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Db
{
/// <summary>
/// An error met while applying one update: the context it happened in, its own code, the code of the
/// error before it and the exception that caused it.
/// </summary>
public class EUpdateError : EDatabaseError
{
	internal string FContext;
	internal int FErrorCode;
	internal int FPreviousError;
	internal Exception FOriginalException;

	public EUpdateError([In] string NativeError, [In] string Context, int ErrCode, int PrevError, Exception E) : base(NativeError)
	{
		FContext = Context;
		FErrorCode = ErrCode;
		FPreviousError = PrevError;
		FOriginalException = E;
	}

	public string Context => FContext;
	public int ErrorCode => FErrorCode;
	public int PreviousError => FPreviousError;
	public Exception OriginalException => FOriginalException;

	static EUpdateError()
	{
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
	}
}
}
