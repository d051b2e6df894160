/*
 * Defines a database error exception that fits a Delphi-style class-reference model. A nested
 * metaclass object stands for the exception type, and static members take that metaclass as an
 * explicit Self and forward to shared helpers, while instance members forward with this. Loading
 * the metaclass also runs the exception's static constructor, which runs Unit's static
 * constructor, so using either type sets up the unit first.
 */
namespace Elrevia.Vcl.Db
{
	using Elrevia.Delphi.System;
	
	using Elrevia.Vcl.SysUtils;
	
	using System;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Unit Elrevia.Vcl.Db
	/// </summary>
	
	
	public class EDatabaseError:Exception
	{
		/// <summary>
		/// Self is passed on so the helper receives the metaclass of the type to work with. These
		/// factories return the exception rather than throwing it.
		/// </summary>
		public static Exception CreateFmt(EDatabaseErrorClass Self, [In]string Msg, [In] params object[] Args) => ExceptionHelper.CreateFmt(Self, Msg, Args);
		public static Exception CreateHelp(EDatabaseErrorClass Self, [In]string Msg, int AHelpContext) => ExceptionHelper.CreateHelp(Self, Msg, AHelpContext);
		public static Exception CreateFmtHelp(EDatabaseErrorClass Self, [In]string Msg, [In] object[] Args, int AHelpContext) => ExceptionHelper.CreateFmtHelp(Self, Msg, Args, AHelpContext);
		
		public void Free() => TObjectHelper.Free(this);
		public DelphiClass ClassType() => TObjectHelper.ClassType(this);
		
		public static String ClassName(EDatabaseErrorClass Self) => TObjectHelper.ClassName(Self);
		public static bool ClassNameIs(EDatabaseErrorClass Self, [In]String Name) => TObjectHelper.ClassNameIs(Self, Name);
		public static DelphiClass ClassParent(EDatabaseErrorClass Self) => TObjectHelper.ClassParent(Self);
		public static Type ClassInfo(EDatabaseErrorClass Self) => TObjectHelper.ClassInfo(Self);
		public static bool InheritsFrom(EDatabaseErrorClass Self, DelphiClass AClass) => TObjectHelper.InheritsFrom(Self, AClass);
		public static MemberInfo MethodAddress(EDatabaseErrorClass Self, [In]String AName) => TObjectHelper.MethodAddress(Self, AName);
		public static String MethodName(EDatabaseErrorClass Self, MemberInfo ACode) => TObjectHelper.MethodName(Self, ACode);
		
		public Object FieldAddress([In]String AName) => TObjectHelper.FieldAddress(this, AName);
		public void Dispatch(ref Object Message) => TObjectHelper.Dispatch(this, ref Message);
		
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class EDatabaseErrorClass:DelphiClass
		{
			/// <summary>
			/// The single shared metaclass object, set once by the static constructor below.
			/// </summary>
			public static EDatabaseErrorClass Instance;
			
			public EDatabaseErrorClass()
			{
				// Records EDatabaseError's type handle as the type this metaclass describes.
				FInstanceTypeHandle = typeof(EDatabaseError).TypeHandle;
			}
			
			static EDatabaseErrorClass()
			{
				Instance = new EDatabaseErrorClass();
				// Forcing EDatabaseError's static constructor here means Unit's initialisation has
				// run before the metaclass is first used.
				RuntimeHelpers.RunClassConstructor(typeof(EDatabaseError).TypeHandle);
			}
			
			/// <summary>
			/// The three CreateInstance overloads mirror the three public constructors, so code
			/// holding only the metaclass can create an instance.
			/// </summary>
			public virtual Object CreateInstance()
			{
				return new EDatabaseError();
			}
			public virtual Object CreateInstance(String message)
			{
				return new EDatabaseError(message);
			}
			public virtual Object CreateInstance(String message, Exception innerException)
			{
				return new EDatabaseError(message, innerException);
			}
		}
		
		public EDatabaseError()
		{
		}
		
		public EDatabaseError(string message) : base(message)
		{
		}
		
		public EDatabaseError(string message, System.Exception innerException) : base(message, innerException)
		{
		}
		
		
		static EDatabaseError()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
	}
}
