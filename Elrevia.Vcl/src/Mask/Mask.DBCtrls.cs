/*
 * Defines EDBEditError, an Exception subclass whose static Create helpers and class queries take a
 * type-info object as Self and forward to ExceptionHelper or TObjectHelper. Instance methods such
 * as Free and Dispatch forward the same way. The nested type-info class creates DefaultInstance in
 * its static constructor, and its CreateInstance overloads build the exception through the three
 * constructors.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Delphi.Windows;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Messages;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBCtrls;
namespace Elrevia.Vcl.Mask
{
	public class EDBEditError : Exception
	{
		/// <summary>
		/// The type-info object passed as Self lets ExceptionHelper build an exception of this
		/// class, formatting Msg with Args and/or attaching a help context.
		/// </summary>
		public static Exception CreateFmt(EDBEditError.EDBEditErrorTypeInfo Self, [In] string Msg, [In] params object[] Args) { return ExceptionHelper.CreateFmt(Self, Msg, Args); }
		public static Exception CreateHelp(EDBEditError.EDBEditErrorTypeInfo Self, [In] string Msg, int AHelpContext) { return ExceptionHelper.CreateHelp(Self, Msg, AHelpContext); }
		public static Exception CreateFmtHelp(EDBEditError.EDBEditErrorTypeInfo Self, [In] string Msg, [In] object[] Args, int AHelpContext) { return ExceptionHelper.CreateFmtHelp(Self, Msg, Args, AHelpContext); }
		public void Free() { TObjectHelper.Free(this); }
		public DelphiClass ClassType() { return TObjectHelper.ClassType(this); }
		public static string ClassName(EDBEditError.EDBEditErrorTypeInfo Self) { return TObjectHelper.ClassName(Self); }
		public static bool ClassNameIs(EDBEditError.EDBEditErrorTypeInfo Self, [In] string Name) { return TObjectHelper.ClassNameIs(Self, Name); }
		public static DelphiClass ClassParent(EDBEditError.EDBEditErrorTypeInfo Self) { return TObjectHelper.ClassParent(Self); }
		public static Type ClassInfo(EDBEditError.EDBEditErrorTypeInfo Self) { return TObjectHelper.ClassInfo(Self); }
		public static bool InheritsFrom(EDBEditError.EDBEditErrorTypeInfo Self, DelphiClass AClass) { return TObjectHelper.InheritsFrom(Self, AClass); }
		public static MemberInfo MethodAddress(EDBEditError.EDBEditErrorTypeInfo Self, [In] string AName) { return TObjectHelper.MethodAddress(Self, AName); }
		public static string MethodName(EDBEditError.EDBEditErrorTypeInfo Self, MemberInfo ACode) { return TObjectHelper.MethodName(Self, ACode); }
		public object FieldAddress([In] string AName) { return TObjectHelper.FieldAddress(this, AName); }
		public void Dispatch(ref object Message) { TObjectHelper.Dispatch(this, ref Message); }
		/// <summary>
		/// Forces the Unit class constructor to run before this type is used.
		/// </summary>
		static EDBEditError() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }
		public EDBEditError(): base() {  }
		public EDBEditError(string message): base(message) {  }
		public EDBEditError(string message, Exception innerException): base(message, innerException) {  }
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class EDBEditErrorTypeInfo : DelphiClass
		{
			/// <summary>
			/// Shared type-info object; its static constructor creates it and then runs the
			/// exception's static constructor.
			/// </summary>
			public static EDBEditError.EDBEditErrorTypeInfo DefaultInstance;
			public EDBEditErrorTypeInfo() { FInstanceTypeHandle = typeof(EDBEditError).TypeHandle; }
			static EDBEditErrorTypeInfo() { DefaultInstance = new EDBEditError.EDBEditErrorTypeInfo();
			RuntimeHelpers.RunClassConstructor(typeof(EDBEditError).TypeHandle); }
			public virtual object CreateInstance() { return new EDBEditError(); }
			public virtual object CreateInstance(string message) { return new EDBEditError(message); }
			public virtual object CreateInstance(string message, Exception innerException) { return new EDBEditError(message, innerException); }
		}
	}
}
