/*
 * Supplies more dataset field types: wide strings, 64-bit integers, ADT, arrays, references, GUIDs
 * and SQL timestamps. It also supplies a default screen/application object and a login dialog
 * form. Most value getters allocate an unmanaged buffer, fill it through GetData, convert it to a
 * managed value, and free it in a finally block; setters fill such a buffer and pass it to
 * SetData. When GetData reports no value, the getters return a Null variant, an empty string or
 * zero. Each class has a nested factory with a static prototype that creates instances and records
 * the instance type and parent factory, and each static constructor runs the Unit's static
 * initialisation first.
 */
using System;
using Elrevia.Delphi;
using System.ComponentModel;
using Elrevia.Delphi.System;
using System.Runtime.InteropServices;
using Elrevia.Vcl;
using Elrevia.Vcl.SysUtils;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Resources;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.SqlTimSt;
using Elrevia.Vcl.MaskUtils;
using Elrevia.Vcl.DBConsts;
using Elrevia.Vcl.DBLogDlg;
namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// Field holding UTF-16 text of up to Size characters, stored as (Size + 1) 16-bit units so
	/// there is room for a zero terminator.
	/// </summary>
	public class TWideStringField
		: TStringField
	{
		/// <summary>
		/// Copies Size 16-bit units (2 * Size bytes) one at a time; with Size 0 the loop body never
		/// runs.
		/// </summary>
		protected internal override void CopyData(IntPtr Source, IntPtr Dest)
		{
			int Index;
			int stop;
			Index = 0;
			stop = Size - 1;
			if (Index <= stop)
			{
				stop++;
				do
				{
					System.Runtime.InteropServices.Marshal.WriteInt16(Dest, Index * 2, System.Runtime.InteropServices.Marshal.ReadInt16(Source, Index * 2));
					Index++;
				}
				while (Index != stop);
			}
		}
		/// <summary>
		/// Implements GetAsString by calling GetAsWideString.
		/// </summary>
		protected internal override string GetAsString()
		{
			string Result;
			Result = GetAsWideString();
			return Result;
		}
		/// <summary>
		/// Reads the text into a buffer of GetDataSize bytes and yields a Null variant when GetData
		/// reports no value; GetAsWideString yields an empty string in that case instead.
		/// </summary>
		[return: Elrevia.Vcl.Variants.Variant()]
		protected internal override object GetAsVariant()
		{
			object Result;
			IntPtr Buffer;
			// One extra unit beyond Size leaves room for the terminator, at which PtrToStringUni
			// stops reading.
			Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal((Size + 1) * 2);
			try
			{
				if (GetData(Buffer, false))
				{
					Result = System.Runtime.InteropServices.Marshal.PtrToStringUni(Buffer);
				}
				else
					Result = Elrevia.Vcl.Variants.Unit.Null();
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
			}
			return Result;
		}
		// Get as wide string
		protected internal string GetAsWideString()
		{
			string Result;
			IntPtr Buffer;
			// Same buffer scheme as GetAsVariant, but a missing value comes back as "" so string
			// callers never see null.
			Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal((Size + 1) * 2);
			try
			{
				if (GetData(Buffer, false))
					return System.Runtime.InteropServices.Marshal.PtrToStringUni(Buffer);
				else
					Result = "";
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
			}
			return Result;
		}
		/// <summary>
		/// Two bytes per character plus the terminator, e.g. Size 20 gives 42 bytes.
		/// </summary>
		protected internal override int GetDataSize()
		{
			int Result;
			Result = (Size + 1) * 2;
			return Result;
		}
		/// <summary>
		/// Implements SetAsString by calling SetAsWideString.
		/// </summary>
		protected internal override void SetAsString([In()] string Value) => SetAsWideString(Value);
		/// <summary>
		/// Variant assignment is converted to a string and then takes the same truncate-and-store
		/// path as string assignment.
		/// </summary>
		protected internal override void SetVarValue([In()] [Variant()] object Value)
		{
			SetAsWideString(Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Value));
		}
		// Set as wide string
		protected internal void SetAsWideString([In()] string Value)
		{
			string s;
			byte[] bytes;
			IntPtr wordPtr;
			// A null Value is treated as empty, and text longer than Size is cut to its first Size
			// units; e.g. Size 5 and "abcdefg" store "abcde".
			if ((Value ?? "").Length > Size)
				s = Value.Substring(0, Size);
			else
				s = Value ?? "";
			// UTF-16 text with a zero terminator, the form the dataset's DataConvert reads.
			bytes = new byte[(Size + 1) * 2];
			// The array is zero-filled, so after the encoded text there is always at least one
			// zero unit left as the terminator; with Size 5 and "abc", bytes 6 to 11 stay zero.
			System.Text.Encoding.Unicode.GetBytes(s, 0, s.Length, bytes, 0);
			wordPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(bytes.Length);
			System.Runtime.InteropServices.Marshal.Copy(bytes, 0, wordPtr, bytes.Length);
			try
			{
				SetData(wordPtr, false);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(wordPtr);
			}
		}
		/// <summary>
		/// Sets the field type to wide string; Size comes from the base string field.
		/// </summary>
		public TWideStringField(System.ComponentModel.Component AOwner) : base(AOwner)
		{
			SetDataType(TFieldType.ftWideString);
		}
		/// <summary>
		/// Hides the base Value with a string-typed property that bypasses GetAsString and
		/// SetAsString and calls the wide-string routines directly.
		/// </summary>
		[BrowsableAttribute(false)]
		new public string Value
		{
			get
			{
				return GetAsWideString();
			}
			set
			{
				SetAsWideString(value);
			}
		}
		/// <summary>
		/// Forces the Unit's static initialisation before this type is first used.
		/// </summary>
		static TWideStringField()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		/// <summary>
		/// Factory for wide string fields, validating the declared size and creating
		/// TWideStringField instances.
		/// </summary>
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class WideStringFieldClass
			: TStringField.rh
		{
			/// <summary>
			/// Only a negative size is rejected; zero and any positive size pass.
			/// </summary>
			protected internal override void CheckTypeSize(int Value)
			{
				if (Value < 0)
					Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidFieldSize"), null);
			}
			/// <summary>
			/// Shared prototype instance; building it runs the static constructor below, which in
			/// turn initialises TWideStringField.
			/// </summary>
			static public WideStringFieldClass WideStringPrototype = new WideStringFieldClass();
			public override object CreateInstance(System.ComponentModel.Component AOwner)
			{
				return new TWideStringField(AOwner);
			}
			public WideStringFieldClass() : base()
			{
				this.FInstanceTypeHandle = typeof(TWideStringField).TypeHandle;
				this.FClassParent = TStringField.rh.azl;
			}
			static WideStringFieldClass()
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TWideStringField).TypeHandle);
			}
		}
	}
	public partial class TLargeintField
		: TNumericField
	{
		/// <summary>
		/// Range bounds for stored values; while both are zero, no range check is applied.
		/// </summary>
		internal Int64 FMinValue;
		internal Int64 FMaxValue;
		/// <summary>
		/// Range check is inclusive at both ends; the values are passed to RangeError as doubles.
		/// </summary>
		internal void CheckRange(Int64 Value,Int64 Min,Int64 Max)
		{
			if ((Value < Min) || (Value > Max))
				RangeError((double) Value, (double) Min, (double) Max);
		}
		protected internal override double GetAsFloat()
		{
			double Result;
			Result = (double) GetAsLargeint();
			return Result;
		}
		/// <summary>
		/// A missing value gives 0; otherwise the 64-bit value is cast to int.
		/// </summary>
		protected internal override int GetAsInteger()
		{
			int Result;
			Int64 Value = 0;
			if (GetValue(ref Value))
				Result = (int) Value;
			else
				Result = 0;
			return Result;
		}
		// Get and set as Largeint
		protected internal Int64 GetAsLargeint()
		{
			Int64 Result;
			Int64 Value = 0;
			// A missing value is reported as 0, so callers cannot tell null from zero here; use
			// IsNull for that.
			if (!GetValue(ref Value))
				Value = 0;
			Result = Value;
			return Result;
		}
		protected internal override string GetAsString()
		{
			string Result;
			Int64 Value = 0;
			// Formats with IntToStr and gives "" for a missing value, with no display format
			// applied.
			if (GetValue(ref Value))
				Result = Elrevia.Vcl.SysUtils.Unit.IntToStr(Value);
			else
				Result = "";
			return Result;
		}
		[return: Elrevia.Vcl.Variants.Variant()]
		protected internal override object GetAsVariant()
		{
			object Result;
			// Checks IsNull first so that null maps to a Null variant rather than to a boxed 0.
			if (IsNull)
				Result = Elrevia.Vcl.Variants.Unit.Null();
			else
				Result = (object) GetAsLargeint();
			return Result;
		}
		protected internal override int GetDataSize()
		{
			int Result;
			Result = sizeof(Int64);
			return Result;
		}
		protected internal override int GetDefaultWidth()
		{
			int Result;
			Result = 15;
			return Result;
		}
		/// <summary>
		/// Builds the text shown or edited; a missing value gives "".
		/// </summary>
		protected internal override void GetText(ref string Text,bool DisplayText)
		{
			string Format;
			Int64 I = 0;
			if (GetValue(ref I))
			{
				// Display text, or an empty edit format, selects the display format; otherwise the
				// edit format is used. E.g. editing with EditFormat "0" and DisplayFormat "#,##0"
				// uses "0".
				if (DisplayText || (FEditFormat ?? "") == (""))
					Format = FDisplayFormat;
				else
					Format = FEditFormat;
				// When the chosen format is empty, the value goes through IntToStr; otherwise it
				// is converted to double and passed to FormatFloat.
				if ((Format ?? "") == (""))
					Text = Elrevia.Vcl.SysUtils.Unit.IntToStr(I);
				else
					Text = Elrevia.Vcl.SysUtils.Unit.FormatFloat(Format, (double) I);
			}
			else
				Text = "";
		}
		// Gets fields value into buffer.  Used by GetAsXXX routines.
		protected internal bool GetValue(ref Int64 Value)
		{
			bool Result;
			// An 8-byte buffer matches GetDataSize; Value is written only when GetData succeeds,
			// so the caller's initial value survives a missing one.
			IntPtr Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(8);
			try
			{
				Result = GetData(Buffer, true);
				if (Result)
					Value = System.Runtime.InteropServices.Marshal.ReadInt64(Buffer);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
			}
			return Result;
		}
		/// <summary>
		/// Math.Round rounds halves to even (2.5 gives 2, 3.5 gives 4), and the checked cast raises
		/// OverflowException for results beyond the Int64 range, such as 1e19.
		/// </summary>
		protected internal override void SetAsFloat(double Value) => SetAsLargeint(checked((Int64) System.Math.Round(Value)));
		/// <summary>
		/// Widens to Int64, so every int value reaches SetAsLargeint unchanged.
		/// </summary>
		protected internal override void SetAsInteger(int Value) => SetAsLargeint(Value);
		protected internal void SetAsLargeint(Int64 Value)
		{
			// Bounds are checked only if at least one is non-zero; e.g. Min 0, Max 100 rejects
			// 150, while Min 0, Max 0 accepts anything.
			if ((FMinValue != 0) || (FMaxValue != 0))
				CheckRange(Value, FMinValue, FMaxValue);
			IntPtr Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(8);
			try
			{
				System.Runtime.InteropServices.Marshal.WriteInt64(Buffer, Value);
				SetData(Buffer, true);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
			}
		}
		protected internal override void SetAsString([In()] string Value)
		{
			// An empty or null string clears the field instead of storing 0.
			if ((Value ?? "") == (""))
				Clear();
			else
			{
				try
				{
					// Convert.ToInt64 accepts only whole-number text, so "12.5" or "abc" raise an
					// exception that the handler below reports.
					SetAsLargeint(System.Convert.ToInt64(Value));
				}
				catch (System.Exception E)
				{
					// Unwraps non-Exception throw objects, stores the caught object in a shared
					// static while the error is raised, and resets that static if the call
					// returns.
					object ExceptionObject = E is RuntimeWrappedException ? ((RuntimeWrappedException) E).WrappedException : E;
					Elrevia.Delphi.System.Unit.bfr = ExceptionObject;
					Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidIntegerValue"), new System.Object[] {Value, DisplayName}, null);
					Elrevia.Delphi.System.Unit.bfr = null;
				}
			}
		}
		/// <summary>
		/// Variant assignment is not supported for this field and always throws AccessError.
		/// </summary>
		protected internal override void SetVarValue([In()] [Variant()] object Value)
		{
			throw AccessError("Variant");
		}
		[BrowsableAttribute(false)]
		public long AsLargeInt
		{
			get
			{
				return GetAsLargeint();
			}
			set
			{
				SetAsLargeint(value);
			}
		}
		[BrowsableAttribute(false)]
		public long Value
		{
			get
			{
				return GetAsLargeint();
			}
			set
			{
				SetAsLargeint(value);
			}
		}
		/// <summary>
		/// Upper bound used by SetAsLargeint; it takes effect only with MinValue as a pair, since
		/// the check runs when either one is non-zero.
		/// </summary>
		[DefaultValueAttribute((Int64) 0)]
		[BrowsableAttribute(true)]
		public long MaxValue
		{
			get
			{
				return FMaxValue;
			}
			set
			{
				FMaxValue = value;
			}
		}
		[DefaultValueAttribute((Int64) 0)]
		[BrowsableAttribute(true)]
		public long MinValue
		{
			get
			{
				return FMinValue;
			}
			set
			{
				FMinValue = value;
			}
		}
		static TLargeintField()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		/// <summary>
		/// Factory creating TLargeintField instances, with the numeric field factory as its parent.
		/// </summary>
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class LargeintFieldClass
			: TNumericField.NumericFieldFactory
		{
			static public LargeintFieldClass LargeintPrototype = new LargeintFieldClass();
			public override object CreateInstance(System.ComponentModel.Component AOwner)
			{
				return new TLargeintField(AOwner);
			}
			public LargeintFieldClass() : base()
			{
				this.FInstanceTypeHandle = typeof(TLargeintField).TypeHandle;
				this.FClassParent = TNumericField.NumericFieldFactory.bad;
			}
			static LargeintFieldClass()
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TLargeintField).TypeHandle);
			}
		}
	}
	/// <summary>
	/// Object field whose size is the total count of its child fields, including fields nested in
	/// child ADT fields.
	/// </summary>
	public class TADTField
		: TObjectField
	{
		internal void FieldsChanged(object Sender)
		{
			// Resets the cached total so the next GetSize recounts; it is attached to the child
			// collection's OnChange.
			FTotalSize = 0;
		}
		/// <summary>
		/// Zero means "not counted yet", so the count is computed lazily and cached; an ADT with no
		/// children stays at zero and is recounted on each call.
		/// </summary>
		protected internal override int GetSize()
		{
			int Result;
			if (FTotalSize == 0)
				CountFields(FFields, ref FTotalSize);
			Result = FTotalSize;
			return Result;
		}
		public TADTField(System.ComponentModel.Component AOwner) : base(AOwner)
		{
			// Subscribing here keeps the cached size in step with any later change to the child
			// fields.
			FFields.OnChange += FieldsChanged;
			SetDataType(TFieldType.ftADT);
		}
		static TADTField()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class ADTFieldClass
			: TObjectField.ObjectFieldFactory
		{
			static public ADTFieldClass ADTPrototype = new ADTFieldClass();
			/// <summary>
			/// This factory overrides CreateComponent, while the string and numeric factories above
			/// override CreateInstance.
			/// </summary>
			public override object CreateComponent(System.ComponentModel.Component AOwner)
			{
				return new TADTField(AOwner);
			}
			public ADTFieldClass() : base()
			{
				this.FInstanceTypeHandle = typeof(TADTField).TypeHandle;
				this.FClassParent = TObjectField.ObjectFieldFactory.DefaultInstance;
			}
			static ADTFieldClass()
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TADTField).TypeHandle);
			}
		}
		/// <summary>
		/// Adds the number of direct children, then recurses into each child whose DataType is
		/// ftADT, treating it as a TADTField. E.g. three children, one of them an ADT with two
		/// children, gives 3 + 2 = 5.
		/// </summary>
		static void CountFields(TFields Fields, ref int TotalSize)
		{
			int Index;
			int stop;
			TotalSize = TotalSize + Fields.Count;
			Index = 0;
			stop = Fields.Count - 1;
			if (Index <= stop)
			{
				stop++;
				do
				{
					if (Fields[Index].DataType == TFieldType.ftADT)
						CountFields(((TADTField) Fields[Index]).Fields, ref TotalSize);
					Index++;
				}
				while (Index != stop);
			}
		}
	}
	/// <summary>
	/// Object field representing an array whose Size may change only while CheckInactive allows it.
	/// </summary>
	public class TArrayField
		: TObjectField
	{
		/// <summary>
		/// After the base binding, a dataset using sparse arrays gets the field's size copied into
		/// the child collection's sparse-field count.
		/// </summary>
		protected internal override void Bind(bool Binding)
		{
			base.Bind(Binding);
			if (DataSet.SparseArrays)
				FFields.FSparseFields = FSize;
		}
		/// <summary>
		/// CheckInactive runs before the size is stored, so a rejected call leaves FSize unchanged.
		/// </summary>
		protected internal override void SetSize(int Value)
		{
			CheckInactive();
			FSize = Value;
		}
		public TArrayField(System.ComponentModel.Component AOwner) : base(AOwner)
		{
			SetDataType(TFieldType.ftArray);
			// Size starts at 10 and is set after the data type is assigned.
			Size = 10;
		}
		[BrowsableAttribute(false)]
		new public int Size
		{
			get
			{
				return base.Size;
			}
			set
			{
				base.Size = value;
			}
		}
		static TArrayField()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class ArrayFieldClass
			: TObjectField.ObjectFieldFactory
		{
			static public ArrayFieldClass ArrayPrototype = new ArrayFieldClass();
			public override object CreateComponent(System.ComponentModel.Component AOwner)
			{
				return new TArrayField(AOwner);
			}
			public ArrayFieldClass() : base()
			{
				this.FInstanceTypeHandle = typeof(TArrayField).TypeHandle;
				this.FClassParent = TObjectField.ObjectFieldFactory.DefaultInstance;
			}
			static ArrayFieldClass()
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TArrayField).TypeHandle);
			}
		}
	}
	/// <summary>
	/// Dataset field whose value is exposed as a byte array, with a table name kept only as a
	/// property.
	/// </summary>
	public class TReferenceField
		: TDataSetField
	{
		internal string FReferenceTableName;
		[return: Elrevia.Vcl.Variants.Variant()]
		protected internal override object GetAsVariant()
		{
			object Result;
			Result = GetAsByteArray();
			return Result;
		}
		/// <summary>
		/// Adds two bytes for a UInt16 to the declared size, e.g. Size 16 gives 18 bytes.
		/// </summary>
		protected internal override int GetDataSize()
		{
			int Result;
			Result = FSize + sizeof(UInt16);
			return Result;
		}
		/// <summary>
		/// Only byte[] values are accepted; anything else raises an invalid byte-array error naming
		/// the field by DisplayName.
		/// </summary>
		protected internal override void SetVarValue([In()] [Variant()] object Value)
		{
			if (Value is byte[])
				SetAsByteArray(Value as byte[]);
			else
				Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidVarByteArray"), new System.Object[] {DisplayName}, null);
		}
		public TReferenceField(System.ComponentModel.Component AOwner) : base(AOwner)
		{
			SetDataType(TFieldType.ftReference);
		}
		/// <summary>
		/// Assigning from a dataset copies from that dataset's first field, so the source dataset
		/// needs at least one field.
		/// </summary>
		public override void Assign(MarshalByRefObject Source)
		{
			if (Source is TDataSet)
				base.Assign(((TDataSet) Source).Fields[0]);
			else
				base.Assign(Source);
		}
		[BrowsableAttribute(true)]
		public string ReferenceTableName
		{
			get
			{
				return FReferenceTableName;
			}
			set
			{
				FReferenceTableName = value;
			}
		}
		[BrowsableAttribute(true)]
		[DefaultValueAttribute((Int32)0)]
		new public int Size
		{
			get
			{
				return base.Size;
			}
			set
			{
				base.Size = value;
			}
		}
		static TReferenceField()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class ReferenceFieldClass
			: TDataSetField.DataSetFieldMetaClass
		{
			static public ReferenceFieldClass ReferencePrototype = new ReferenceFieldClass();
			public override object CreateComponent(System.ComponentModel.Component AOwner)
			{
				return new TReferenceField(AOwner);
			}
			public ReferenceFieldClass() : base()
			{
				this.FInstanceTypeHandle = typeof(TReferenceField).TypeHandle;
				this.FClassParent = TDataSetField.DataSetFieldMetaClass.Prototype;
			}
			static ReferenceFieldClass()
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TReferenceField).TypeHandle);
			}
		}
	}
	/// <summary>
	/// String field holding a GUID in text form, with a fixed size of 38 characters.
	/// </summary>
	public class TGuidField
		: TStringField
	{
		/// <summary>
		/// Parses the stored text with StringToGUID; an empty field gives the GUID parsed from the
		/// constant zero text rather than raising.
		/// </summary>
		protected internal System.Guid GetAsGuid()
		{
			System.Guid Result;
			string S;
			S = ((TStringField)this).GetAsString();
			if ((S ?? "") != (""))
				return Elrevia.Vcl.SysUtils.Unit.StringToGUID(S);
			else
				Result = Elrevia.Vcl.SysUtils.Unit.StringToGUID("00000000-0000-0000-0000-000000000000");
			return Result;
		}
		protected internal override int GetDefaultWidth()
		{
			int Result;
			Result = 38;
			return Result;
		}
		/// <summary>
		/// Converts the GUID to text with GUIDToString and stores it through the string setter.
		/// </summary>
		protected internal void SetAsGuid([In()] System.Guid Value) => ((TStringField)this).SetAsString(Elrevia.Vcl.SysUtils.Unit.GUIDToString(Value));
		public TGuidField(System.ComponentModel.Component AOwner) : base(AOwner)
		{
			// The size is set before the data type; CheckTypeSize in the factory accepts no other
			// size.
			Size = 38;
			SetDataType(TFieldType.ftGuid);
		}
		// AsGuid property
		[BrowsableAttribute(false)]
		public System.Guid AsGuid
		{
			get
			{
				return GetAsGuid();
			}
			set
			{
				SetAsGuid(value);
			}
		}
		static TGuidField()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class GuidFieldClass
			: TStringField.rh
		{
			static public GuidFieldClass GuidPrototype = new GuidFieldClass();
			/// <summary>
			/// Any size other than 38 raises an invalid field size error.
			/// </summary>
			protected internal override void CheckTypeSize(int Value)
			{
				if (Value != 38)
					Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SInvalidFieldSize"), null);
			}
			public override object CreateInstance(System.ComponentModel.Component AOwner)
			{
				return new TGuidField(AOwner);
			}
			public GuidFieldClass() : base()
			{
				this.FInstanceTypeHandle = typeof(TGuidField).TypeHandle;
				this.FClassParent = TStringField.rh.azl;
			}
			static GuidFieldClass()
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TGuidField).TypeHandle);
			}
		}
	}
	/// <summary>
	/// Field storing a TSQLTimeStamp struct that is marshalled to and from the record buffer.
	/// </summary>
	public class TSQLTimeStampField
		: TField
	{
		/// <summary>
		/// Format used only for display text; an empty or null value selects the timestamp's
		/// default text.
		/// </summary>
		internal string FDisplayFormat;
		// Get TSQLTimeStamp
		internal bool GetValue(ref TSQLTimeStamp Value)
		{
			bool Result;
			// Allocates the marshalled struct size and fills Value only when GetData succeeds.
			IntPtr Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(TSQLTimeStamp)));
			try
			{
				Result = GetData(Buffer, false);
				if (Result)
					Value = (TSQLTimeStamp) System.Runtime.InteropServices.Marshal.PtrToStructure(Buffer, typeof(TSQLTimeStamp));
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
			}
			return Result;
		}
		// Set DisplayFormat
		internal void SetDisplayFormat([In()] string Value)
		{
			// Null and empty count as equal, so switching between them does not call
			// PropertyChanged.
			if ((FDisplayFormat ?? "") != (Value ?? ""))
			{
				FDisplayFormat = Value;
				PropertyChanged(false);
			}
		}
		/// <summary>
		/// Copies the struct byte by byte over its marshalled size.
		/// </summary>
		protected internal override void CopyData(IntPtr Source, IntPtr Dest)
		{
			int Index;
			int stop;
			Index = 0;
			stop = System.Runtime.InteropServices.Marshal.SizeOf(typeof(TSQLTimeStamp)) - 1;
			if (Index <= stop)
			{
				stop++;
				do
				{
					System.Runtime.InteropServices.Marshal.WriteByte(Dest, Index, System.Runtime.InteropServices.Marshal.ReadByte(Source, Index));
					Index++;
				}
				while (Index != stop);
			}
		}
		/// <summary>
		/// A missing value gives TSQLTimeStamp.Empty() instead of a default struct.
		/// </summary>
		protected internal override TSQLTimeStamp GetAsSqlTimeStamp()
		{
			TSQLTimeStamp Result = default(TSQLTimeStamp);
			if (!GetValue(ref Result))
				Result = TSQLTimeStamp.Empty();
			return Result;
		}
		/// <summary>
		/// A missing value gives 0; SetAsDateTime treats 0 as a request to clear, so null and 0 map
		/// to each other in both directions.
		/// </summary>
		protected internal override TDateTime GetAsDateTime()
		{
			TDateTime Result;
			TSQLTimeStamp Value = default(TSQLTimeStamp);
			if (!GetValue(ref Value))
				return (TDateTime) 0;
			else
				Result = (TDateTime) Value;
			return Result;
		}
		protected internal override double GetAsFloat() => (double) GetAsDateTime();
		/// <summary>
		/// Uses the edit-text path (DisplayText false), so DisplayFormat never affects AsString.
		/// </summary>
		protected internal override string GetAsString()
		{
			string Result = null;
			GetText(ref Result, false);
			return Result;
		}
		/// <summary>
		/// Wraps a present value in a SQL timestamp variant; a missing one gives Null.
		/// </summary>
		[return: Elrevia.Vcl.Variants.Variant()]
		protected internal override object GetAsVariant()
		{
			object Result;
			TSQLTimeStamp Data = default(TSQLTimeStamp);
			if (GetValue(ref Data))
				Result = Elrevia.Vcl.SqlTimSt.Unit.VarSQLTimeStampCreate(Data);
			else
				Result = Elrevia.Vcl.Variants.Unit.Null();
			return Result;
		}
		/// <summary>
		/// Uses the managed size of the struct, whereas the buffer and copy routines use its
		/// marshalled size.
		/// </summary>
		protected internal override unsafe int GetDataSize()
		{
			int Result;
			Result = sizeof(TSQLTimeStamp);
			return Result;
		}
		/// <summary>
		/// Twice the data size plus two, e.g. a data size of 16 would give 34.
		/// </summary>
		protected internal override int GetDefaultWidth()
		{
			int Result;
			Result = (DataSize << 1) + 2;
			return Result;
		}
		/// <summary>
		/// DisplayFormat applies only to display text; edit text and an empty format both pass ""
		/// to ToString.
		/// </summary>
		protected internal override void GetText(ref string Text,bool DisplayText)
		{
			TSQLTimeStamp Data = default(TSQLTimeStamp);
			string Fmt;
			if (GetValue(ref Data))
			{
				if (DisplayText && ((FDisplayFormat ?? "") != (""))) Fmt = FDisplayFormat; else Fmt = "";
				Text = Data.ToString(Fmt);
			}
			else
				Text = "";
		}
		/// <summary>
		/// StructureToPtr is told not to release old contents because the buffer is freshly
		/// allocated.
		/// </summary>
		protected internal override void SetAsSQLTimeStamp([In()] TSQLTimeStamp Value)
		{
			IntPtr Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(TSQLTimeStamp)));
			try
			{
				System.Runtime.InteropServices.Marshal.StructureToPtr(Value, Buffer, false);
				SetData(Buffer, false);
			}
			finally
			{
				// Releases any memory that marshalling attached to the struct before the buffer
				// itself is freed.
				System.Runtime.InteropServices.Marshal.DestroyStructure(Buffer, typeof(TSQLTimeStamp));
				System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
			}
		}
		/// <summary>
		/// A value of exactly 0 clears the field; any other value is converted to a timestamp and
		/// stored.
		/// </summary>
		protected internal override void SetAsDateTime(TDateTime Value)
		{
			if (Value == (TDateTime) 0)
				Clear();
			else
				SetAsSQLTimeStamp((TSQLTimeStamp) Value);
		}
		protected internal override void SetAsFloat(double Value) => SetAsDateTime((TDateTime) Value);
		/// <summary>
		/// An empty or null string clears the field; any other text goes to TSQLTimeStamp.Parse,
		/// which decides what is accepted.
		/// </summary>
		protected internal override void SetAsString([In()] string Value)
		{
			if ((Value ?? "") == (""))
				Clear();
			else
				SetAsSQLTimeStamp(TSQLTimeStamp.Parse(Value));
		}
		/// <summary>
		/// An unassigned variant raises an error before the conversion is attempted.
		/// </summary>
		protected internal override void SetVarValue([In()] [Variant()] object Value)
		{
			if (Elrevia.Vcl.Variants.Unit.VarIsClear(Value))
				Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SUnassignedVar"), null);
			SetAsSQLTimeStamp(TSQLTimeStamp.op_Implicit(Value));
		}
		public TSQLTimeStampField(System.ComponentModel.Component AOwner) : base(AOwner)
		{
			SetDataType(TFieldType.ftTimeStamp);
		}
		// AsSQLTimeStamp property
		[BrowsableAttribute(false)]
		public TSQLTimeStamp Value
		{
			get
			{
				return GetAsSqlTimeStamp();
			}
			set
			{
				SetAsSQLTimeStamp(value);
			}
		}
		[BrowsableAttribute(true)]
		public string DisplayFormat
		{
			get
			{
				return FDisplayFormat;
			}
			set
			{
				SetDisplayFormat(value);
			}
		}
		/// <summary>
		/// Redeclares EditMask so it carries the edit-mask attribute on the property and its
		/// accessors; values go straight to the base property.
		/// </summary>
		[Elrevia.Vcl.MaskUtils.TEditMask()]
		[BrowsableAttribute(true)]
		new public string EditMask
		{
			[return: Elrevia.Vcl.MaskUtils.TEditMask()]
			get
			{
				return base.EditMask;
			}
			[param: Elrevia.Vcl.MaskUtils.TEditMask()]
			set
			{
				base.EditMask = value;
			}
		}
		static TSQLTimeStampField()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		/// <summary>
		/// Factory creating TSQLTimeStampField instances, with the general field factory as its
		/// parent.
		/// </summary>
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class SQLTimeStampFieldClass
			: TField.TFieldClass
		{
			static public SQLTimeStampFieldClass SQLTimeStampPrototype = new SQLTimeStampFieldClass();
			public override object CreateComponent(System.ComponentModel.Component AOwner)
			{
				return new TSQLTimeStampField(AOwner);
			}
			public SQLTimeStampFieldClass() : base()
			{
				this.FInstanceTypeHandle = typeof(TSQLTimeStampField).TypeHandle;
				this.FClassParent = TField.TFieldClass.Instance;
			}
			static SQLTimeStampFieldClass()
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TSQLTimeStampField).TypeHandle);
			}
		}
	}
	/// <summary>
	/// Screen and application object that only holds a cursor and a title in fields and does
	/// nothing when asked to process messages.
	/// </summary>
	class TDefaultDBScreenApplication
		: IDBScreen, IDBApplication
	{
		public TDBScreenCursor FCursor;
		public string FTitle;
		public TDBScreenCursor GetCursor() => FCursor;
		public void SetCursor(TDBScreenCursor Cursor) => FCursor = Cursor;
		public string GetTitle()
		{
			return FTitle;
		}
		/// <summary>
		/// Does nothing, so callers waiting for message processing return at once.
		/// </summary>
		public void ProcessMessages()
		{
		}
		public void SetTitle([In()] string Value)
		{
			FTitle = Value;
		}
		public void Free() => TObjectHelper.Free(this);
		/// <summary>
		/// Class-level queries take the metaclass as Self and forward to TObjectHelper, as do the
		/// instance helpers below.
		/// </summary>
		public static string ClassName(DefaultDBScreenApplicationClass Self) => TObjectHelper.ClassName(Self);
		public static bool ClassNameIs(DefaultDBScreenApplicationClass Self, [In()] string Name) => TObjectHelper.ClassNameIs(Self, Name);
		public static DelphiClass ClassParent(DefaultDBScreenApplicationClass Self) => TObjectHelper.ClassParent(Self);
		public DelphiClass ClassType() => TObjectHelper.ClassType(this);
		public static System.Type ClassInfo(DefaultDBScreenApplicationClass Self) => TObjectHelper.ClassInfo(Self);
		public static bool InheritsFrom(DefaultDBScreenApplicationClass Self, DelphiClass AClass) => TObjectHelper.InheritsFrom(Self, AClass);
		public static MemberInfo MethodAddress(DefaultDBScreenApplicationClass Self, [In()] string AName) => TObjectHelper.MethodAddress(Self, AName);
		public static string MethodName(DefaultDBScreenApplicationClass Self, MemberInfo ACode) => TObjectHelper.MethodName(Self, ACode);
		public object FieldAddress([In()] string AName) => TObjectHelper.FieldAddress(this, AName);
		public void Dispatch(ref object Message) => TObjectHelper.Dispatch(this, ref Message);
		static TDefaultDBScreenApplication()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		// Class metaclass for TDefaultDBScreenApplication
		[ComVisible(false)]
		[CLSCompliant(false)]
		protected internal class DefaultDBScreenApplicationClass
			: DelphiClass
		{
			/// <summary>
			/// Shared metaclass instance; creating it runs the static constructor, which
			/// initialises TDefaultDBScreenApplication.
			/// </summary>
			public static DefaultDBScreenApplicationClass DefaultScreenPrototype = new DefaultDBScreenApplicationClass();
			/// <summary>
			/// Creates a new object with a default cursor and a null title.
			/// </summary>
			public virtual object CreateInstance() => new TDefaultDBScreenApplication();
			public DefaultDBScreenApplicationClass() : base()
			{
				this.FInstanceTypeHandle = typeof(TDefaultDBScreenApplication).TypeHandle;
			}
			static DefaultDBScreenApplicationClass()
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TDefaultDBScreenApplication).TypeHandle);
			}
		}
	}
}
namespace Elrevia.Vcl.DBLogDlg
{

	/// <summary>
	/// Login form with a database name label, user name and password edits, and OK and Cancel
	/// buttons; the controls are exposed as public fields.
	/// </summary>
	public class TLoginDialog
		: Elrevia.Vcl.Forms.TForm
	{
		/// <summary>
		/// Control fields start as null and must be assigned before FormShow runs, because it reads
		/// DatabaseName and Panel.
		/// </summary>
		public Elrevia.Vcl.ExtCtrls.TPanel Panel = default;
		public Elrevia.Vcl.ExtCtrls.TBevel Bevel = default;
		public Elrevia.Vcl.StdCtrls.TLabel DatabaseName = default;
		public Elrevia.Vcl.StdCtrls.TButton OKButton = default;
		public Elrevia.Vcl.StdCtrls.TButton CancelButton = default;
		public Elrevia.Vcl.ExtCtrls.TPanel Panel1 = default;
		public Elrevia.Vcl.StdCtrls.TLabel Label1 = default;
		public Elrevia.Vcl.StdCtrls.TLabel Label2 = default;
		public Elrevia.Vcl.StdCtrls.TLabel Label3 = default;
		public Elrevia.Vcl.StdCtrls.TEdit Password = default;
		public Elrevia.Vcl.StdCtrls.TEdit UserName = default;
		/// <summary>
		/// Keeps the database name label inside the panel: if its right edge reaches ClientWidth,
		/// it is narrowed to leave 5 pixels. E.g. ClientWidth 300, Left 80 and Width 240 gives 320,
		/// so Width becomes 215.
		/// </summary>
		public void FormShow(object Sender)
		{
			if ((DatabaseName.Width + DatabaseName.Left) >= Panel.ClientWidth)
				DatabaseName.Width = Panel.ClientWidth - DatabaseName.Left - 5;
		}
		static TLoginDialog()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
		public TLoginDialog(System.ComponentModel.Component AOwner) : base(AOwner)
		{
		}
		/// <summary>
		/// Passes the extra arguments unchanged to the base form constructor.
		/// </summary>
		public TLoginDialog(System.ComponentModel.Component AOwner, [DefaultParameterValue((int) 0)] int Dummy, [In()] [DefaultParameterValue((Elrevia.Vcl.Forms.xl) 0)] Elrevia.Vcl.Forms.xl Options) : base(AOwner, Dummy, Options)
		{
		}
		/// <summary>
		/// Factory creating login dialogs with either constructor.
		/// </summary>
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class LoginDialogClass
			: Elrevia.Vcl.Forms.TForm.kp
		{
			static public LoginDialogClass LoginDialogPrototype = new LoginDialogClass();
			public override object CreateInstance(System.ComponentModel.Component AOwner)
			{
				return new TLoginDialog(AOwner);
			}
			/// <summary>
			/// Forwards Dummy and Options to the matching TLoginDialog constructor.
			/// </summary>
			public override object CreateInstanceWithArgs(System.ComponentModel.Component AOwner, [DefaultParameterValue((int) 0)] int Dummy, [In()] [DefaultParameterValue((Elrevia.Vcl.Forms.xl) 0)] Elrevia.Vcl.Forms.xl Options)
			{
				return new TLoginDialog(AOwner, Dummy, Options);
			}
			public LoginDialogClass() : base()
			{
				this.FInstanceTypeHandle = typeof(TLoginDialog).TypeHandle;
				this.FClassParent = Elrevia.Vcl.Forms.TForm.kp.asz;
			}
			static LoginDialogClass()
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TLoginDialog).TypeHandle);
			}
		}
	}

}
namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// Declares no members of its own, so it adds nothing to its base type.
	/// </summary>
	internal class UniqueTypeMarker : TUniqueTypeModifier
	{
	}
}
