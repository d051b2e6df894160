/*
 * Supports dynamically typed values: it maps .NET types to integer variant type codes and back,
 * converts values between types, compares them, and creates and indexes arrays. It also represents
 * error values as exception instances and raises variant errors. Codes 0 to 23 come from fixed
 * tables, a set 8192 bit marks an array, and codes from 256 upward name custom types. Custom types
 * live in the shared CustomVarTypes array, filled up to LastCustomVarType.
 * RegisterCustomVariantType writes to it under CustomVarTypeLocker's write side, and lookups read
 * it under the read side. A type must be registered before VarType or VarTypeToSystemType can
 * resolve its code.
 */
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysConst;
using Elrevia.Vcl.SysUtils;
using System;
using System.Reflection;

namespace Elrevia.Vcl.Variants
{
	public partial class VariantHelper : TClassHelperBase
	{
		/// <summary>
		/// Raised by ArrayCreate when the bounds array holds an odd number of values, so they
		/// cannot form low/high pairs.
		/// </summary>
		public static void VarArrayCreateIllegalBoundsError() => throw new EVariantArrayCreateError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SysConst.Unit), "Elrevia.Vcl.SysConst:SVariantArrayCreateErrorIllegalBounds"));

		/// <summary>
		/// The dimension number is the single format argument, and the exception built by
		/// EVariantError.CreateFmt with the apq kind is thrown.
		/// </summary>
		public static void VarArrayInvalidDimError(int Dim)
		{
			EVariantArrayInvalidDim.hb kind = EVariantArrayInvalidDim.hb.apq;
			string format = Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SysConst.Unit), "Elrevia.Vcl.SysConst:SVariantArrayInvalidDim");
			object[] args = new object[1];
			args[0] = Dim;
			throw EVariantError.CreateFmt(kind, format, args);
		}

		/// <summary>
		/// Raised by RegisterCustomVariantType once the next slot index would exceed 3839.
		/// </summary>
		public static void VarTooManyCustomTypesError() => throw new EVariantTooManyCustomTypes(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SysConst.Unit), "Elrevia.Vcl.SysConst:SVarTypeTooManyCustomTypes"));

		/// <summary>
		/// Throws the standard DivideByZeroException, so handlers for that .NET type also catch
		/// variant division failures.
		/// </summary>
		public static void VarDivideByZeroError() => throw new DivideByZeroException(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.SysConst.Unit), "Elrevia.Vcl.SysConst:SDivByZero"));

		/// <summary>
		/// HandleExceptionTranslation gets the first chance to deal with E. The generic type-cast
		/// error from the source code to NewType is raised only when it returns true. When it
		/// returns false, this method returns without raising anything.
		/// </summary>
		public static void UnhandledConversionException(global::System.Exception E, [global::System.Runtime.InteropServices.In][Variant] object AValue, [global::System.Runtime.InteropServices.In] int NewType)
		{
			if (HandleExceptionTranslation(E, VarType(AValue), NewType))
			{
				VarTypeCastError(VarType(AValue), NewType);
			}
		}

		/// <summary>
		/// Two-operand form of the same pattern: the invalid-operation error names the operation
		/// and the codes of both operands.
		/// </summary>
		public static void UnhandledOperationException(global::System.Exception E, [global::System.Runtime.InteropServices.In] string AOperation, [global::System.Runtime.InteropServices.In][Variant] object ALeft, [global::System.Runtime.InteropServices.In][Variant] object ARight)
		{
			if (HandleExceptionTranslation(E, VarType(ALeft), VarType(ARight)))
			{
				VarInvalidOpError(AOperation, VarType(ALeft), VarType(ARight));
			}
		}

		/// <summary>
		/// Single-operand form: only the one value's code is passed to the translation check and to
		/// the error.
		/// </summary>
		public static void UnhandledOperationException(global::System.Exception E, [global::System.Runtime.InteropServices.In] string AOperation, [global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			if (HandleExceptionTranslation(E, VarType(AValue)))
			{
				VarInvalidOpError(AOperation, VarType(AValue));
			}
		}

		/// <summary>
		/// Mirrors the operation handler, but reports a failed method invocation between two
		/// values.
		/// </summary>
		public static void UnhandledInvokeException(global::System.Exception E, [global::System.Runtime.InteropServices.In] string AMethod, [global::System.Runtime.InteropServices.In][Variant] object ALeft, [global::System.Runtime.InteropServices.In][Variant] object ARight)
		{
			if (HandleExceptionTranslation(E, VarType(ALeft), VarType(ARight)))
			{
				VarInvalidInvokeError(AMethod, VarType(ALeft), VarType(ARight));
			}
		}

		/// <summary>
		/// Single-value form of the invocation handler.
		/// </summary>
		public static void UnhandledInvokeException(global::System.Exception E, [global::System.Runtime.InteropServices.In] string AMethod, [global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			if (HandleExceptionTranslation(E, VarType(AValue)))
			{
				VarInvalidInvokeError(AMethod, VarType(AValue));
			}
		}

		/// <summary>
		/// Returns the code for ASystemType, registering the type first if it is new. The code is
		/// the slot index plus 256. Registering the same type again returns its existing code and
		/// adds no second slot. If the write lock cannot be taken, the method returns -1 and
		/// registers nothing.
		/// </summary>
		public static int RegisterCustomVariantType([global::System.Runtime.InteropServices.In] global::System.Type ASystemType)
		{
			int result;
			// The write side is needed because the array may be resized and LastCustomVarType
			// advanced while readers in VarType and FindCustomVariantType iterate it.
			if (CustomVarTypeLocker.BeginWrite())
			{
				try
				{
					for (int index = 0; index <= LastCustomVarType; index++)
					{
						if (CustomVarTypes[index].Equals(ASystemType))
						{
							Elrevia.Delphi.System.Unit.bfr = null;
							// This return leaves through the finally block, so the write lock is
							// still released.
							return checked(index + 256);
						}
					}
					// Next free slot. If LastCustomVarType is 4, the slot is 5 and the code
					// returned is 261.
					result = checked(LastCustomVarType + 1);
					if (result > 3839)
					{
						VarTooManyCustomTypesError();
					}
					// Grows capacity to the next multiple of 15 above the slot. Slot 15 gives
					// (15/15+1)*15 = 30 entries, while slot 14 fits in 15. A null array counts as
					// length 0.
					if (result >= ((CustomVarTypes != null) ? CustomVarTypes.Length : 0))
					{
						global::System.Array.Resize(ref CustomVarTypes, checked((result / 15 + 1) * 15));
					}
					CustomVarTypes[result] = ASystemType;
					// LastCustomVarType is advanced only after the slot is filled, so loops
					// bounded by it never reach an unset entry.
					LastCustomVarType = result;
					result = checked(result + 256);
				}
				finally
				{
					CustomVarTypeLocker.EndWrite();
				}
			}
			else
			{
				// -1 tells the caller the lock was not acquired and nothing was registered.
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Searches registered types, in slot order, for one whose class name compares equal (bgv
		/// result 0) to AClassName. The first match is instantiated through its parameterless
		/// constructor. The result is true only when an instance was created, so a match lacking
		/// such a constructor still yields false.
		/// </summary>
		public static bool FindCustomVariantType([global::System.Runtime.InteropServices.In] string AClassName, [Variant] out object ACustomVariant)
		{
			ACustomVariant = Unassigned();
			CustomVarTypeLocker.BeginRead();
			try
			{
				for (int index = 0; index <= LastCustomVarType; index++)
				{
					if (Elrevia.Delphi.System.Unit.bgv(Elrevia.Delphi.System.TObjectHelper.ClassName(Elrevia.Delphi.System.Unit.bge(CustomVarTypes[index].TypeHandle)), AClassName) == 0)
					{
						// GetConstructor with an empty type array finds only a public
						// parameterless instance constructor.
						global::System.Reflection.ConstructorInfo constructor = CustomVarTypes[index].GetConstructor(new global::System.Type[0]);
						if ((object)constructor != null)
						{
							ACustomVariant = constructor.Invoke(new object[0]);
						}
						// The search stops at the first name match, whether or not it could be
						// constructed.
						break;
					}
				}
			}
			finally
			{
				CustomVarTypeLocker.EndRead();
			}
			// Unassigned is null, so a non-null value here means the constructor ran.
			return ACustomVariant != null;
		}

		public static int VarType([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			// null is the unassigned value, and it maps to code 0, the same code the Type overload
			// gives a null type.
			if (AValue == null)
			{
				return 0;
			}
			return VarType(AValue.GetType());
		}

		/// <summary>
		/// The type's TypeCode is mapped through CTypeCodeToVarTypeArray. The generic result 12 is
		/// then refined: Currency gives 6, TDateTime gives 7, and arrays get the 8192 flag. Any
		/// other type gets its custom code if registered, and otherwise stays 12.
		/// </summary>
		public static int VarType([global::System.Runtime.InteropServices.In] global::System.Type ASystemType)
		{
			int result;
			if ((object)ASystemType == null)
			{
				result = 0;
			}
			else
			{
				result = Unit.CTypeCodeToVarTypeArray[(int)global::System.Type.GetTypeCode(ASystemType)];
				if (result == 12)
				{
					if (ASystemType.Equals(typeof(Currency)))
					{
						result = 6;
					}
					else if (ASystemType.Equals(typeof(TDateTime)))
					{
						result = 7;
					}
					else if (ASystemType.IsArray)
					{
						// Default for arrays whose element is itself an array. A jagged int[][]
						// therefore keeps 8204, the array flag combined with 12.
						result = 8204;
						if (ASystemType.HasElementType)
						{
							global::System.Type elementType = ASystemType.GetElementType();
							if (!elementType.IsArray)
							{
								// A one-level array takes the flag plus its element's code. For
								// example, Currency[] gives 8192 | 6.
								result = 8192 | VarType(ASystemType.GetElementType());
							}
						}
					}
					else
					{
						CustomVarTypeLocker.BeginRead();
						try
						{
							// The exact-match pass runs first, so a type registered in its own
							// right wins over a registered base type stored in an earlier slot.
							for (int index = 0; index <= LastCustomVarType; index++)
							{
								if (CustomVarTypes[index].Equals(ASystemType))
								{
									Elrevia.Delphi.System.Unit.bfr = null;
									return checked(index + 256);
								}
							}
							for (int index = 0; index <= LastCustomVarType; index++)
							{
								// A type that is not registered takes the code of the first
								// registered base class or interface it is assignable to, in slot
								// order.
								if (CustomVarTypes[index].IsAssignableFrom(ASystemType))
								{
									Elrevia.Delphi.System.Unit.bfr = null;
									return checked(index + 256);
								}
							}
						}
						finally
						{
							CustomVarTypeLocker.EndRead();
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// For array codes, the text is "Array of " followed by the element text. For the generic
		/// code 12, the text is the value's own class name rather than a fixed label. All other
		/// codes use the code-based overload.
		/// </summary>
		public static string VarTypeAsText([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			int varType = VarType(AValue);
			if ((varType & 8192) != 0)
			{
				string format = "Array of %s";
				object[] args = new object[1];
				// XOR removes the array flag, which is known to be set here, leaving the element
				// code.
				args[0] = VarTypeAsText(varType ^ 8192);
				return Elrevia.Vcl.SysUtils.Unit.Format(format, args);
			}
			if (varType == 12)
			{
				return Elrevia.Delphi.System.TObjectHelper.ClassName(Elrevia.Delphi.System.Unit.bgf(AValue));
			}
			return VarTypeAsText(varType);
		}

		/// <summary>
		/// Codes 0 to 23 read CVarTypeAsText. Other codes are resolved as custom codes to their
		/// registered type's class name. Unknown codes raise VarInvalidVarTypeError. For example,
		/// 8192 | 3 becomes "Array of " plus the table text for 3.
		/// </summary>
		public static string VarTypeAsText([global::System.Runtime.InteropServices.In] int AVarType)
		{
			global::System.Type systemType;
			string result = default(string);
			if ((AVarType & 8192) != 0)
			{
				string format = "Array of %s";
				object[] args = new object[1];
				args[0] = VarTypeAsText(AVarType ^ 8192);
				result = Elrevia.Vcl.SysUtils.Unit.Format(format, args);
			}
			else if (AVarType >= 0 && AVarType <= 23)
			{
				result = Unit.CVarTypeAsText[AVarType];
			}
			else
			{
				systemType = VarTypeToSystemType(AVarType);
				if ((object)systemType != null)
				{
					result = Elrevia.Delphi.System.TObjectHelper.ClassName(Elrevia.Delphi.System.Unit.bge(systemType.TypeHandle));
				}
				else
				{
					VarInvalidVarTypeError(AVarType);
				}
			}
			return result;
		}

		/// <summary>
		/// Codes 0 to 23 read CVarTypeToClass. Array codes are rejected, because no single Type is
		/// looked up for them here. Remaining codes are treated as custom: code 257 resolves to
		/// slot 1.
		/// </summary>
		public static global::System.Type VarTypeToSystemType([global::System.Runtime.InteropServices.In] int AVarType)
		{
			global::System.Type result = null;
			if (AVarType >= 0 && AVarType <= 23)
			{
				result = Unit.CVarTypeToClass[AVarType];
			}
			else if ((AVarType & 8192) != 0)
			{
				VarIsAnArrayError();
			}
			else
			{
				CustomVarTypeLocker.BeginRead();
				try
				{
					// Codes 24 to 255 give a negative index. For example, 100 gives -156, which
					// the range check below reports.
					int index = checked(AVarType - 256);
					if (index < 0 || index > LastCustomVarType)
					{
						VarInvalidVarTypeError(AVarType);
					}
					result = CustomVarTypes[index];
				}
				finally
				{
					CustomVarTypeLocker.EndRead();
				}
			}
			return result;
		}

		/// <summary>
		/// Unassigned is represented by null, which IsEmpty tests for and VarType maps to 0.
		/// </summary>
		[return: Variant]
		public static object Unassigned()
		{
			return null;
		}

		/// <summary>
		/// Null is represented by DBNull.Value, which IsNull tests for.
		/// </summary>
		[return: Variant]
		public static object Null()
		{
			return global::System.Convert.DBNull;
		}

		public static bool IsEmpty([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			return AValue == null;
		}

		public static bool IsNull([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			return AValue is global::System.DBNull;
		}

		/// <summary>
		/// Empty values count as clear. Objects are asked through an IsEmpty method or property
		/// getter. Every other simple kind, including the stNul case, yields false.
		/// </summary>
		public static bool IsClear([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			bool result;
			int varType;
			switch (FindSimpleType(AValue, out varType))
			{
			case TSimpleType.stEmp:
				result = true;
				break;
			case TSimpleType.stObj:
			{
				string[] methodNames = new string[2];
				methodNames[0] = "IsEmpty";
				methodNames[1] = "get_IsEmpty";
				object[] args = new object[0];
				// If the object exposes neither name, it is treated as not clear rather than
				// raising an error.
				if (!FindObjectInvoke(AValue, methodNames, args, out result))
				{
					result = false;
				}
				break;
			}
			default:
				result = false;
				break;
			}
			return result;
		}

		public static void Clear([Variant] ref object AValue)
		{
			AValue = Unassigned();
		}

		/// <summary>
		/// null stays unassigned. Boxed value types are returned as the same reference. ICloneable
		/// values are cloned. Any other reference type raises an invalid-operation error naming
		/// "Copy".
		/// </summary>
		[return: Variant]
		public static object Copy([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			if (AValue == null)
			{
				return Unassigned();
			}
			if (AValue is global::System.ValueType)
			{
				return AValue;
			}
			if (AValue is global::System.ICloneable)
			{
				return (AValue as global::System.ICloneable).Clone();
			}
			VarInvalidOpError("Copy", VarType(AValue));
			return Unassigned();
		}

		[return: Variant]
		public static object CopyAsVarType([global::System.Runtime.InteropServices.In][Variant] object AValue, [global::System.Runtime.InteropServices.In] int AVarType)
		{
			// The code is first resolved to a Type, which raises for array or unknown codes.
			// Conversion then runs with Reattempt on.
			return CopyAsSystemType(AValue, VarTypeToSystemType(AVarType), true);
		}

		/// <summary>
		/// Converts AValue to ASystemType. A value already of that type is returned unchanged. A
		/// null type yields Unassigned. DBNull under NullStrictConvert only converts to DBNull.
		/// Otherwise the target's TypeCode chooses a To* helper. The Object case tries Currency,
		/// TDateTime, static FromObject/op_Implicit/op_Explicit, and then Convert.ChangeType.
		/// Failures go first to the inner retry and then to UnhandledConversionException.
		/// </summary>
		[return: Variant]
		public static object CopyAsSystemType([global::System.Runtime.InteropServices.In][Variant] object AValue, [global::System.Runtime.InteropServices.In] global::System.Type ASystemType, [global::System.Runtime.InteropServices.DefaultParameterValue(true)] bool Reattempt)
		{
			object result = default(object);
			try
			{
				// IsInstanceOfType returns false for null, so a null value always goes through the
				// conversion switch. An int 5 with target typeof(int) is returned as is.
				if ((object)ASystemType != null && ASystemType.IsInstanceOfType(AValue))
				{
					result = AValue;
				}
				else
				{
					global::System.TypeCode typeCode;
					if ((object)ASystemType != null)
					{
						typeCode = global::System.Type.GetTypeCode(ASystemType);
					}
					else
					{
						typeCode = global::System.TypeCode.Empty;
					}
					// With strict null conversion, DBNull only converts to a DBNull target; any
					// other target raises the null-cast error with the target's code.
					if (NullStrictConvert && IsNull(AValue))
					{
						if (typeCode == global::System.TypeCode.DBNull)
						{
							result = Null();
						}
						else
						{
							VarTypeNullCastError(VarType(ASystemType));
						}
					}
					else
					{
						try
						{
							switch (typeCode)
							{
							case global::System.TypeCode.Empty:
								result = Unassigned();
								break;
							case global::System.TypeCode.DBNull:
								result = Null();
								break;
							case global::System.TypeCode.Boolean:
								result = (object)ToBoolean(AValue);
								break;
							case global::System.TypeCode.Char:
								result = (object)ToChar(AValue);
								break;
							case global::System.TypeCode.SByte:
								result = (object)ToSByte(AValue);
								break;
							case global::System.TypeCode.Byte:
								result = (object)ToByte(AValue);
								break;
							case global::System.TypeCode.Int16:
								result = (object)ToInt16(AValue);
								break;
							case global::System.TypeCode.UInt16:
								result = (object)ToUInt16(AValue);
								break;
							case global::System.TypeCode.Int32:
								result = (object)ToInt32(AValue);
								break;
							case global::System.TypeCode.UInt32:
								result = (object)ToUInt32(AValue);
								break;
							case global::System.TypeCode.Int64:
								result = (object)ToInt64(AValue);
								break;
							case global::System.TypeCode.UInt64:
								result = (object)ToUInt64(AValue);
								break;
							case global::System.TypeCode.Single:
								result = op_Implicit(ToSingle(AValue));
								break;
							case global::System.TypeCode.Double:
								result = op_Implicit(ToDouble(AValue));
								break;
							case global::System.TypeCode.Decimal:
								result = op_Implicit(ToDecimal(AValue));
								break;
							case global::System.TypeCode.DateTime:
								result = op_Implicit(ToDateTime(AValue));
								break;
							case global::System.TypeCode.String:
								result = op_Implicit(ToString(AValue));
								break;
							default:
								// ASystemType is non-null here, since a null type produced
								// TypeCode.Empty above.
								if (ASystemType.Equals(typeof(Currency)))
								{
									result = op_Implicit(ToCurrency(AValue));
								}
								else if (ASystemType.Equals(typeof(Elrevia.Delphi.System.TDateTime)))
								{
									result = op_Implicit(ToTDateTime(AValue));
								}
								else
								{
									string[] methodNames = new string[3];
									methodNames[0] = "FromObject";
									methodNames[1] = "op_Implicit";
									methodNames[2] = "op_Explicit";
									object[] args = new object[1];
									args[0] = AValue;
									// The static conversion methods are looked up on the target
									// type with the value as their only argument.
									if (!FindTypeInvoke(ASystemType, null, methodNames, args, out result))
									{
										// This is the last resort. Convert.ChangeType throws for
										// values that are not IConvertible, and the inner catch
										// below then handles that error.
										result = global::System.Convert.ChangeType(AValue, ASystemType);
									}
								}
								break;
							}
						}
						catch (global::System.Exception convertError)
						{
							Elrevia.Delphi.System.Unit.bfr = convertError;
							// With Reattempt set and any error other than
							// EVariantTypeCastOverflowError, the result comes from zm instead.
							// Overflow errors, or Reattempt false, rethrow to the outer catch.
							if (Reattempt && !(convertError is EVariantTypeCastOverflowError))
							{
								result = zm(AValue, ASystemType);
							}
							else
							{
								throw convertError;
							}
							Elrevia.Delphi.System.Unit.bfr = null;
						}
					}
				}
			}
			catch (global::System.Exception error)
			{
				Elrevia.Delphi.System.Unit.bfr = error;
				// Receives rethrown errors and any failure from zm. If the translation does not
				// raise, the method returns the result as it stands, which is null when no
				// assignment happened.
				UnhandledConversionException(error, AValue, VarType(ASystemType));
				Elrevia.Delphi.System.Unit.bfr = null;
			}
			return result;
		}

		/// <summary>
		/// A null-kind value gives ANullString, an empty value gives "", and anything else uses
		/// ToString.
		/// </summary>
		public static string ToStr([global::System.Runtime.InteropServices.In][Variant] object AValue, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.DefaultParameterValue("")] string ANullString)
		{
			string result = "";
			int varType;
			switch (FindSimpleType(AValue, out varType))
			{
			case TSimpleType.stNul:
				result = ANullString;
				break;
			case TSimpleType.stEmp:
				break;
			default:
				result = ToString(AValue);
				break;
			}
			return result;
		}

		/// <summary>
		/// Both ends are inclusive, and the comparison uses the variant operators: 5 in [1, 5] is
		/// true.
		/// </summary>
		public static bool InRange([global::System.Runtime.InteropServices.In][Variant] object AValue, [global::System.Runtime.InteropServices.In][Variant] object AMin, [global::System.Runtime.InteropServices.In][Variant] object AMax)
		{
			int inRange;
			if (!op_GreaterThanOrEqual(AValue, AMin) || !op_LessThanOrEqual(AValue, AMax))
			{
				inRange = 0;
			}
			else
			{
				inRange = 1;
			}
			return inRange != 0;
		}

		/// <summary>
		/// Clamps AValue. The lower bound is tested first, so 0 in [1, 10] gives 1 and 12 gives 10.
		/// If AMin exceeds AMax, a value below AMin still returns AMin.
		/// </summary>
		[return: Variant]
		public static object EnsureRange([global::System.Runtime.InteropServices.In][Variant] object AValue, [global::System.Runtime.InteropServices.In][Variant] object AMin, [global::System.Runtime.InteropServices.In][Variant] object AMax)
		{
			if (op_LessThan(AValue, AMin))
			{
				return AMin;
			}
			if (op_GreaterThan(AValue, AMax))
			{
				return AMax;
			}
			return AValue;
		}

		/// <summary>
		/// Codes 0 and 1 equal only themselves. If only the right value has code 0 or 1, the result
		/// is false without calling op_Equality. All other pairs use variant equality.
		/// </summary>
		public static bool SameValue([global::System.Runtime.InteropServices.In][Variant] object ALeft, [global::System.Runtime.InteropServices.In][Variant] object ARight)
		{
			int leftType = VarType(ALeft);
			int rightType = VarType(ARight);
			if (leftType == 0)
			{
				return rightType == 0;
			}
			if (leftType == 1)
			{
				return rightType == 1;
			}
			if (rightType >= 0 && rightType < 2)
			{
				return false;
			}
			return op_Equality(ALeft, ARight);
		}

		/// <summary>
		/// Uses the same 0/1 pre-checks as SameValue, mapped through CBooleanToRelationship with
		/// index 1 on a match. It then tests equality, less-than, and greater-than in order. A pair
		/// that passes none of these tests is reported as not equal.
		/// </summary>
		public static TVariantRelationship CompareValue([global::System.Runtime.InteropServices.In][Variant] object ALeft, [global::System.Runtime.InteropServices.In][Variant] object ARight)
		{
			int leftType = VarType(ALeft);
			int rightType = VarType(ARight);
			if (leftType == 0)
			{
				return v.CBooleanToRelationship[(rightType == 0) ? 1 : 0];
			}
			if (leftType == 1)
			{
				return v.CBooleanToRelationship[(rightType == 1) ? 1 : 0];
			}
			if (rightType >= 0 && rightType < 2)
			{
				return TVariantRelationship.vrNotEqual;
			}
			if (op_Equality(ALeft, ARight))
			{
				return TVariantRelationship.vrEqual;
			}
			if (op_LessThan(ALeft, ARight))
			{
				return TVariantRelationship.vrLessThan;
			}
			if (op_GreaterThan(ALeft, ARight))
			{
				return TVariantRelationship.vrGreaterThan;
			}
			return TVariantRelationship.vrNotEqual;
		}

		public static bool IsArray([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			// Only the array flag bit is tested, so jagged arrays with code 8204 also count.
			return (VarType(AValue) & 8192) != 0;
		}

		/// <summary>
		/// Strips the array flag: 8195 gives 3. Non-arrays yield false with an out value of 0.
		/// </summary>
		public static bool ArrayElementsType([global::System.Runtime.InteropServices.In][Variant] object AValue, out int AVarType)
		{
			int varType = VarType(AValue);
			bool isArray = (varType & 8192) != 0;
			if (isArray)
			{
				AVarType = varType ^ 8192;
			}
			else
			{
				AVarType = 0;
			}
			return isArray;
		}

		/// <summary>
		/// Unlike the out overload, this one raises VarNotAnArrayError for non-arrays.
		/// </summary>
		public static int ArrayElementsType([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			int varType;
			if (!ArrayElementsType(AValue, out varType))
			{
				VarNotAnArrayError();
			}
			return varType;
		}

		[return: Variant]
		public static object ArrayCreate([global::System.Runtime.InteropServices.In] int[] ABounds, int AVarType)
		{
			return ArrayCreate(ABounds, VarTypeToSystemType(AVarType));
		}

		/// <summary>
		/// ABounds holds low/high pairs, one pair per dimension. For example, [1, 3, 0, 1] gives
		/// low bounds [1, 0] and lengths [3, 2]. An odd count such as [0, 5, 1] makes (3-1)&amp;1
		/// zero and raises the illegal-bounds error.
		/// </summary>
		[return: Variant]
		public static object ArrayCreate([global::System.Runtime.InteropServices.In] int[] ABounds, global::System.Type ASystemType)
		{
			if (((((ABounds != null) ? ABounds.Length : 0) - 1) & 1) == 0)
			{
				VarArrayCreateIllegalBoundsError();
			}
			int dimCount = ((ABounds != null) ? ABounds.Length : 0) / 2;
			int[] lowBounds = new int[dimCount];
			int[] lengths = new int[dimCount];
			for (int index = 0; index < dimCount; index++)
			{
				lowBounds[index] = ABounds[checked(index * 2)];
				// Length is high - low + 1, so bounds 1..3 give 3. A high bound below low - 1
				// gives a negative length, which Array.CreateInstance rejects.
				lengths[index] = checked(ABounds[index * 2 + 1] - lowBounds[index] + 1);
			}
			return (object)global::System.Array.CreateInstance(ASystemType, lengths, lowBounds) as object;
		}

		/// <summary>
		/// Copies the values into a fresh object array, so later changes to the caller's params
		/// array do not show through. A null argument gives an empty array.
		/// </summary>
		[return: Variant]
		public static object ArrayOf([global::System.Runtime.InteropServices.In] params object[] AValues)
		{
			int count = (AValues != null) ? AValues.Length : 0;
			object[] values = new object[count];
			for (int index = 0; index < count; index++)
			{
				values[index] = AValues[index];
			}
			return (object)values as object;
		}

		/// <summary>
		/// Non-arrays give 0 rather than an error. A System.Array reports its Rank, any other IList
		/// counts as one dimension, and anything else raises an invalid-argument error.
		/// </summary>
		public static int ArrayDimCount([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			int result = 0;
			if (IsArray(AValue))
			{
				if (AValue is global::System.Array)
				{
					result = (AValue as global::System.Array).Rank;
				}
				else if (AValue is global::System.Collections.IList)
				{
					result = 1;
				}
				else
				{
					VarInvalidArgError();
				}
			}
			return result;
		}

		/// <summary>
		/// ADim is 1-based and becomes GetLowerBound(ADim - 1). An array created with bounds [1, 3]
		/// reports 1 for dimension 1. Lists that ArrayDimCount accepts are rejected here.
		/// </summary>
		public static int ArrayLowBound([global::System.Runtime.InteropServices.In][Variant] object AValue, int ADim)
		{
			int result = 0;
			if (IsArray(AValue))
			{
				if (AValue is global::System.Array)
				{
					result = (AValue as global::System.Array).GetLowerBound(checked(ADim - 1));
				}
				else
				{
					VarInvalidArgError();
				}
			}
			else
			{
				VarNotAnArrayError();
			}
			return result;
		}

		/// <summary>
		/// Same rules as ArrayLowBound. Bounds [1, 3] give 3 for dimension 1.
		/// </summary>
		public static int ArrayHighBound([global::System.Runtime.InteropServices.In][Variant] object AValue, int ADim)
		{
			int result = -1;
			if (IsArray(AValue))
			{
				if (AValue is global::System.Array)
				{
					result = (AValue as global::System.Array).GetUpperBound(checked(ADim - 1));
				}
				else
				{
					VarInvalidArgError();
				}
			}
			else
			{
				VarNotAnArrayError();
			}
			return result;
		}

		/// <summary>
		/// For a System.Array, the indices must match its rank and are real bound values, not
		/// zero-based offsets. A list accepts exactly one index.
		/// </summary>
		[return: Variant]
		public static object ArrayGetElement([global::System.Runtime.InteropServices.In][Variant] object AValue, [global::System.Runtime.InteropServices.In] params int[] AIndices)
		{
			object result = Unassigned();
			if (IsArray(AValue))
			{
				if (AValue is global::System.Array)
				{
					result = (AValue as global::System.Array).GetValue(AIndices);
				}
				else if (((AIndices != null) ? AIndices.Length : 0) == 1 && AValue is global::System.Collections.IList)
				{
					global::System.Collections.IList list = AValue as global::System.Collections.IList;
					result = list[AIndices[0]];
				}
				else
				{
					VarInvalidArgError();
				}
			}
			else
			{
				VarNotAnArrayError();
			}
			return result;
		}

		/// <summary>
		/// For a System.Array, AData is first converted to the array's element type with Reattempt
		/// on, so a string stored into an int array goes through CopyAsSystemType. For a list,
		/// AData is stored unconverted.
		/// </summary>
		public static void ArrayPutElement([global::System.Runtime.InteropServices.In][Variant] object AValue, [global::System.Runtime.InteropServices.In][Variant] object AData, [global::System.Runtime.InteropServices.In] params int[] AIndices)
		{
			if (IsArray(AValue))
			{
				if (AValue is global::System.Array)
				{
					global::System.Array array = AValue as global::System.Array;
					object value = CopyAsSystemType(AData, SafeGetType(AValue).GetElementType(), true);
					array.SetValue(value, AIndices);
				}
				else
				{
					int indexCount;
					if (AIndices == null)
					{
						indexCount = 0;
					}
					else
					{
						indexCount = AIndices.Length;
					}
					if (indexCount == 1 && AValue is global::System.Collections.IList)
					{
						global::System.Collections.IList list = AValue as global::System.Collections.IList;
						// The index is boxed as a variant and read back as an int before indexing
						// the list.
						list[ToInt32(op_Implicit(AIndices[0]))] = AData;
					}
					else
					{
						VarInvalidArgError();
					}
				}
			}
			else
			{
				VarNotAnArrayError();
			}
		}

		/// <summary>
		/// Indexer getter, routed through ArrayGetElement with the same array and list rules.
		/// </summary>
		[return: Variant]
		[global::System.Runtime.CompilerServices.SpecialName]
		public static object get_Items([Variant] object Self, params int[] AIndices)
		{
			return ArrayGetElement(Self, AIndices);
		}

		/// <summary>
		/// Indexer setter. The value is the last parameter here but the second argument to
		/// ArrayPutElement.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public static void set_Items([Variant] object Self, int[] AIndices, [global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			ArrayPutElement(Self, AValue, AIndices);
		}

		public static bool IsError([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			// Error values are represented by exception instances.
			return AValue is global::System.Exception;
		}

		public static bool IsError([global::System.Runtime.InteropServices.In][Variant] object AValue, out int AResult)
		{
			bool isError = IsError(AValue);
			if (isError)
			{
				// The error code carried by an error value is the exception's HResult.
				AResult = (AValue as global::System.Exception).HResult;
			}
			else
			{
				AResult = 0;
			}
			return isError;
		}

		public static bool IsError([global::System.Runtime.InteropServices.In][Variant] object AValue, out global::System.Exception AException)
		{
			bool isError = IsError(AValue);
			if (isError)
			{
				AException = AValue as global::System.Exception;
			}
			else
			{
				AException = null;
			}
			return isError;
		}

		/// <summary>
		/// Turns an HRESULT into an error value by letting Marshal.ThrowExceptionForHR throw and
		/// keeping the exception. A success code such as 0 throws nothing, so the result stays
		/// unassigned (null).
		/// </summary>
		[return: Variant]
		public static object FromErrorCode([global::System.Runtime.InteropServices.In] int AResult)
		{
			object result = Unassigned();
			try
			{
				global::System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(AResult);
			}
			catch (global::System.Exception error)
			{
				Elrevia.Delphi.System.Unit.bfr = error;
				result = (object)error as object;
				Elrevia.Delphi.System.Unit.bfr = null;
			}
			return result;
		}

		[return: Variant]
		public static object FromException([global::System.Runtime.InteropServices.In] global::System.Exception AException)
		{
			return (object)AException as object;
		}

		/// <summary>
		/// A value that is not an error raises a type-cast error from its code to code 10.
		/// </summary>
		public static global::System.Exception ToException([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			global::System.Exception result;
			if (!IsError(AValue, out result))
			{
				VarTypeCastError(VarType(AValue), 10);
				result = null;
			}
			return result;
		}

		[return: Variant]
		[global::System.Runtime.CompilerServices.SpecialName]
		public static object op_Increment([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			// Adds a boxed sbyte 1 through variant addition, so the result type follows the
			// addition rules for the operand.
			object result = op_Addition(AValue, op_Implicit((sbyte)1));
			return result;
		}

		[return: Variant]
		[global::System.Runtime.CompilerServices.SpecialName]
		public static object op_Decrement([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			object result = op_Subtraction(AValue, op_Implicit((sbyte)1));
			return result;
		}

		[return: Variant]
		[global::System.Runtime.CompilerServices.SpecialName]
		public static object op_Trunc([global::System.Runtime.InteropServices.In][Variant] object AValue)
		{
			object result = default(object);
			int varType;
			TSimpleType simpleType = FindSimpleType(AValue, out varType);
			switch (simpleType)
			{
			case TSimpleType.stErr:
				VarInvalidOpError("Trunc", varType);
				result = Unassigned();
				break;
			case TSimpleType.stEmp:
			case TSimpleType.stBoo:
			case TSimpleType.stI32:
			case TSimpleType.stU32:
			case TSimpleType.stI64:
			case TSimpleType.stU64:
				result = AValue;
				break;
			case TSimpleType.stNul:
				// With strict null operations, truncating DBNull is an error; otherwise DBNull
				// passes through unchanged.
				if (NullStrictOperations)
				{
					VarInvalidNullOpError("Trunc");
					result = Unassigned();
				}
				else
				{
					result = AValue;
				}
				break;
			case TSimpleType.stDec:
				result = op_Implicit(decimal.Truncate(ToDecimal(AValue)));
				break;
			case TSimpleType.stDtm:
			case TSimpleType.stDbl:
			case TSimpleType.stStr:
				result = (object)Elrevia.Delphi.System.Unit.bfv(ToDouble(AValue));
				break;
			case TSimpleType.stObj:
			{
				string[] methodNames = new string[1];
				methodNames[0] = "Truncate";
				object[] args = new object[1];
				args[0] = AValue;
				if (!FindClassInvoke(AValue, methodNames, args, out result))
				{
					VarInvalidInvokeError("Trunc", VarType(AValue));
					result = Unassigned();
				}
				break;
			}
			}
			return result;
		}
	}
}
