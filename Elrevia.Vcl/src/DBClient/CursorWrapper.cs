/*
 * Wraps a data-set cursor interface and two native filter handles, with object-style members
 * (Free, ClassName, InheritsFrom and others) that forward to TObjectHelper, passing either the
 * instance or the nested metaclass as Self. The nested metaclass ties itself to TCursorWrapper's
 * type handle and builds new instances. The DSIntf types are markers whose GetImplType reports an
 * underlying value type: byte for DSAttr, int for SAVEPOINT and hDSAggregate.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.DSIntf;

namespace Elrevia.Vcl.DBClient
{
	public class TCursorWrapper
	{
		static TCursorWrapper()
		{
			// Forces Unit's static constructor to run before any TCursorWrapper member is used;
			// the runtime runs a class constructor at most once.
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		public void  Free()
		{
			TObjectHelper.Free(this);
		}

		public Elrevia.Delphi.System.DelphiClass ClassType()
		{
			return TObjectHelper.ClassType(this);
		}

		public static string ClassName(CursorWrapperMetaclass Self)
		{
			return TObjectHelper.ClassName(Self);
		}

		public static bool ClassNameIs(CursorWrapperMetaclass Self, [In] string Name)
		{
			return TObjectHelper.ClassNameIs(Self, Name);
		}

		public static Elrevia.Delphi.System.DelphiClass ClassParent(CursorWrapperMetaclass Self)
		{
			return TObjectHelper.ClassParent(Self);
		}

		public static System.Type ClassInfo(CursorWrapperMetaclass Self)
		{
			return TObjectHelper.ClassInfo(Self);
		}

		public static bool InheritsFrom(CursorWrapperMetaclass Self, Elrevia.Delphi.System.DelphiClass AClass)
		{
			return TObjectHelper.InheritsFrom(Self, AClass);
		}

		public static System.Reflection.MemberInfo MethodAddress(CursorWrapperMetaclass Self, [In] string AName)
		{
			return TObjectHelper.MethodAddress(Self, AName);
		}

		public static string MethodName(CursorWrapperMetaclass Self, System.Reflection.MemberInfo ACode)
		{
			return TObjectHelper.MethodName(Self, ACode);
		}

		public object FieldAddress([In] string AName)
		{
			return TObjectHelper.FieldAddress(this, AName);
		}

		public void  Dispatch(ref object Message)
		{
			TObjectHelper.Dispatch(this, ref Message);
		}

		[CLSCompliantAttribute(false), ComVisibleAttribute(false)]
		public class CursorWrapperMetaclass : Elrevia.Delphi.System.DelphiClass
		{
			/// <summary>
			/// One shared metaclass instance, created when the metaclass type is first initialized.
			/// </summary>
			public static CursorWrapperMetaclass ClassObject = new CursorWrapperMetaclass();

			static CursorWrapperMetaclass()
			{
				// Chains initialization: touching the metaclass also runs TCursorWrapper's static
				// constructor and, through it, Unit's.
				RuntimeHelpers.RunClassConstructor(typeof(TCursorWrapper).TypeHandle);
			}

			public CursorWrapperMetaclass()
			{
				// Binds this metaclass to TCursorWrapper through the handle field inherited from
				// DelphiClass.
				FInstanceTypeHandle = typeof(TCursorWrapper).TypeHandle;
			}

			public virtual System.Object CreateInstance()
			{
				// Uses the parameterless constructor, so FCursor starts null and both filter
				// handles start as IntPtr.Zero.
				return new TCursorWrapper();
			}
		}

		internal IDSCursor FCursor;

		internal IntPtr FExprFilter;

		internal IntPtr FFuncFilter;
	}
}

namespace Elrevia.Vcl.DSIntf
{
	public class DSAttr : Elrevia.Delphi.System.TUniqueTypeModifier
	{
		public static System.Type GetImplType()
		{
			return typeof(byte);
		}
	}

	public class SAVEPOINT : Elrevia.Delphi.System.TUniqueTypeModifier
	{
		public static System.Type GetImplType()
		{
			return typeof(int);
		}
	}

	public class hDSAggregate : Elrevia.Delphi.System.TUniqueTypeModifier
	{
		public static System.Type GetImplType()
		{
			return typeof(int);
		}
	}
}
