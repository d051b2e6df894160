/*
 * Holds the value records that grid code uses for a selection range and for drawing metrics, plus
 * the exception type for invalid grid operations. TGridDrawInfo pairs two TGridAxisDrawInfo
 * records, one per axis. The exception's static members take a type-info object as Self and
 * forward to ExceptionHelper or TObjectHelper. Its nested type-info class keeps a DefaultInstance
 * and builds instances through the constructors. Every type's static constructor forces the Unit
 * class constructor to run first.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Delphi.Windows;
using Elrevia.Vcl.ActnList;
using Elrevia.Vcl.Buttons;
using Elrevia.Vcl.Clipbrd;
using Elrevia.Vcl.Consts;
using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Dialogs;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.Graphics;
using Elrevia.Vcl.ImgList;
using Elrevia.Vcl.Menus;
using Elrevia.Vcl.Printers;
using Elrevia.Vcl.StdCtrls;
using Elrevia.Vcl.ExtCtrls;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Messages;
namespace Elrevia.Vcl.Grids
{
	/// <summary>
	/// Selection range held as a start and an end position.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	internal struct TSelection
	{
		public int StartPos;
		public int EndPos;
		static TSelection() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }
	}
	/// <summary>
	/// Drawing metrics for both axes, one TGridAxisDrawInfo for horizontal and one for vertical.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct TGridDrawInfo
	{
		public TGridAxisDrawInfo Horz;
		public TGridAxisDrawInfo Vert;
		static TGridDrawInfo() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }
	}
	/// <summary>
	/// Metrics for one axis; GetExtent is the delegate used to look up cell extents along that
	/// axis.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct TGridAxisDrawInfo
	{
		public int EffectiveLineWidth;
		public int FixedBoundary;
		public int GridBoundary;
		public int GridExtent;
		public int LastFullVisibleCell;
		public int FullVisBoundary;
		public int FixedCellCount;
		public int FirstGridCell;
		public int GridCellCount;
		public TGetExtentsFunc GetExtent;
		static TGridAxisDrawInfo() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }
	}
	public class EInvalidGridOperation : Exception
	{
		/// <summary>
		/// Each Create helper passes the type-info object to ExceptionHelper so that an exception
		/// of this class is built with the formatted message and/or help context.
		/// </summary>
		public static Exception CreateFmt(EInvalidGridOperation.EInvalidGridOperationTypeInfo Self, [In] string Msg, [In] params object[] Args) { return ExceptionHelper.CreateFmt(Self, Msg, Args); }
		public static Exception CreateHelp(EInvalidGridOperation.EInvalidGridOperationTypeInfo Self, [In] string Msg, int AHelpContext) { return ExceptionHelper.CreateHelp(Self, Msg, AHelpContext); }
		public static Exception CreateFmtHelp(EInvalidGridOperation.EInvalidGridOperationTypeInfo Self, [In] string Msg, [In] object[] Args, int AHelpContext) { return ExceptionHelper.CreateFmtHelp(Self, Msg, Args, AHelpContext); }
		public void Free() { TObjectHelper.Free(this); }
		public DelphiClass ClassType() { return TObjectHelper.ClassType(this); }
		/// <summary>
		/// These static methods take the type-info object as Self so that class-level queries work
		/// without an instance.
		/// </summary>
		public static string ClassName(EInvalidGridOperation.EInvalidGridOperationTypeInfo Self) { return TObjectHelper.ClassName(Self); }
		public static bool ClassNameIs(EInvalidGridOperation.EInvalidGridOperationTypeInfo Self, [In] string Name) { return TObjectHelper.ClassNameIs(Self, Name); }
		public static DelphiClass ClassParent(EInvalidGridOperation.EInvalidGridOperationTypeInfo Self) { return TObjectHelper.ClassParent(Self); }
		public static Type ClassInfo(EInvalidGridOperation.EInvalidGridOperationTypeInfo Self) { return TObjectHelper.ClassInfo(Self); }
		public static bool InheritsFrom(EInvalidGridOperation.EInvalidGridOperationTypeInfo Self, DelphiClass AClass) { return TObjectHelper.InheritsFrom(Self, AClass); }
		public static MemberInfo MethodAddress(EInvalidGridOperation.EInvalidGridOperationTypeInfo Self, [In] string AName) { return TObjectHelper.MethodAddress(Self, AName); }
		public static string MethodName(EInvalidGridOperation.EInvalidGridOperationTypeInfo Self, MemberInfo ACode) { return TObjectHelper.MethodName(Self, ACode); }
		public object FieldAddress([In] string AName) { return TObjectHelper.FieldAddress(this, AName); }
		public void Dispatch(ref object Message) { TObjectHelper.Dispatch(this, ref Message); }
		static EInvalidGridOperation() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }
		public EInvalidGridOperation(): base() {  }
		public EInvalidGridOperation(string message): base(message) {  }
		public EInvalidGridOperation(string message, Exception innerException): base(message, innerException) {  }
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class EInvalidGridOperationTypeInfo : DelphiClass
		{
			public static EInvalidGridOperation.EInvalidGridOperationTypeInfo DefaultInstance;
			public EInvalidGridOperationTypeInfo() { FInstanceTypeHandle = typeof(EInvalidGridOperation).TypeHandle; }
			static EInvalidGridOperationTypeInfo() { DefaultInstance = new EInvalidGridOperation.EInvalidGridOperationTypeInfo();
			RuntimeHelpers.RunClassConstructor(typeof(EInvalidGridOperation).TypeHandle); }
			/// <summary>
			/// Each CreateInstance overload matches one public constructor.
			/// </summary>
			public virtual object CreateInstance() { return new EInvalidGridOperation(); }
			public virtual object CreateInstance(string message) { return new EInvalidGridOperation(message); }
			public virtual object CreateInstance(string message, Exception innerException) { return new EInvalidGridOperation(message, innerException); }
		}
	}
}
