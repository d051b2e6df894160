/*
 * Describes a dataset's indexes and looks them up. Every property setter of TIndexDef calls
 * Changed, which reports to the owning collection, and Fields and Expression clear each other
 * together with ixExpression. TIndexDefs refreshes itself from the dataset through Update before
 * searching by fields, and its Add, Find and FindIndexForFields raise a database error naming the
 * dataset when a name is taken or nothing fits.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// One index of a dataset: its fields (';'-separated), options, the fields sorted descending or
	/// without case, and how many leading fields group records.
	/// </summary>
	public class TIndexDef
		: TNamedItem
	{
		internal string FFields = "";
		internal string FExpression = "";
		internal string FSource = "";
		internal string FCaseInsFields = "";
		internal string FDescFields = "";
		internal TIndexOptions FOptions;
		/// <summary>
		/// Count of leading index fields that group records; 0 by default.
		/// </summary>
		internal int FGroupingLevel;

		public TIndexDef(TCollection Collection) : base(Collection)
		{
		}

		public TIndexDef(TIndexDefs Owner, [In] string Name, [In] string Fields, TIndexOptions Options) : base(Owner)
		{
			this.Name = Name;
			FFields = Fields;
			FOptions = Options;
		}

		internal void Changed()
		{
			// An item not yet in a collection changes silently.
			if (Collection != null) Collection.Update(this);
		}

		public override void Assign(MarshalByRefObject Source)
		{
			TIndexDef S = Source as TIndexDef;
			if (S == null)
			{
				base.Assign(Source);
				return;
			}
			Name = S.Name;
			FFields = S.FFields;
			FExpression = S.FExpression;
			FSource = S.FSource;
			FCaseInsFields = S.FCaseInsFields;
			FDescFields = S.FDescFields;
			FOptions = S.FOptions;
			FGroupingLevel = S.FGroupingLevel;
			// All fields are copied first and Changed runs once, so the collection hears a single
			// update.
			Changed();
		}

		/// <summary>
		/// The expression for an expression index, else the field list.
		/// </summary>
		[Browsable(false)]
		public string FieldExpression => (FOptions & TIndexOptions.ixExpression) != 0 ? FExpression : FFields;

		public string Fields
		{
			get => FFields;
			// Setting Fields turns the index back into a field index: the expression is dropped
			// and ixExpression cleared.
			set { FFields = value; FExpression = ""; FOptions &= ~TIndexOptions.ixExpression; Changed(); }
		}

		public string Expression
		{
			get => FExpression;
			// Empty text only clears the expression; Fields and ixExpression stay as they were.
			set { FExpression = value; if (Elrevia.Delphi.System.Unit.bgv(value, "") != 0) { FFields = ""; FOptions |= TIndexOptions.ixExpression; } Changed(); }
		}

		public string Source
		{
			get => FSource;
			set { FSource = value; Changed(); }
		}

		public string CaseInsFields
		{
			get => FCaseInsFields;
			set { FCaseInsFields = value; Changed(); }
		}

		public string DescFields
		{
			get => FDescFields;
			set { FDescFields = value; Changed(); }
		}

		public TIndexOptions Options
		{
			get => FOptions;
			set { FOptions = value; Changed(); }
		}

		[DefaultValue(0)]
		public int GroupingLevel
		{
			get => FGroupingLevel;
			set { FGroupingLevel = value; Changed(); }
		}

		static TIndexDef()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		[CLSCompliant(false)]
		[ComVisible(false)]
		public class IndexDefFactory : TNamedItem.TNamedItemMetaclass
		{
			public static IndexDefFactory DefaultInstance;

			public IndexDefFactory()
			{
				FInstanceTypeHandle = typeof(TIndexDef).TypeHandle;
				FClassParent = TNamedItem.TNamedItemMetaclass.Instance;
			}

			static IndexDefFactory()
			{
				// Creates the shared factory once and runs TIndexDef's static setup.
				DefaultInstance = new IndexDefFactory();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TIndexDef).TypeHandle);
			}

			public override object CreateInstance(TCollection Collection) => new TIndexDef(Collection);
		}
	}

	/// <summary>
	/// The index definitions of a dataset; Update asks the dataset for them when they are stale.
	/// </summary>
	public class TIndexDefs
		: TDefCollection
	{
		public TIndexDefs(TDataSet ADataSet) : base(ADataSet, ADataSet, TIndexDef.IndexDefFactory.DefaultInstance)
		{
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		[Browsable(false)]
		public new TIndexDef this[int Index]
		{
			// The cast gives null for an item that is not a TIndexDef.
			get => base[Index] as TIndexDef;
			set => base[Index] = value;
		}

		public TIndexDef AddIndexDef() => Add() as TIndexDef;

		public void Add([In] string Name, [In] string Fields, TIndexOptions Options)
		{
			// An empty name skips the duplicate check, so several unnamed indexes may exist.
			if (Elrevia.Delphi.System.Unit.bgv(Name, "") != 0 && IndexOf(Name) >= 0)
				Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SDuplicateIndexName"), new object[] { Name }, DataSet);
			// The owner argument places the definition in this collection; the reference is not
			// kept.
			new TIndexDef(this, Name, Fields, Options);
		}

		/// <summary>
		/// Raises when no index has the name.
		/// </summary>
		public new TIndexDef Find([In] string Name)
		{
			TIndexDef Result = base.Find(Name) as TIndexDef;
			if (Result == null)
				Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SIndexNotFound"), new object[] { Name }, DataSet);
			return Result;
		}

		/// <summary>
		/// The first index whose fields begin with Fields (all of them when it is an exact list),
		/// ignoring case; with CaseInsensitive only indexes marked ixCaseInsensitive count. Null when
		/// none fits.
		/// </summary>
		public TIndexDef GetIndexForFields([In] string Fields, bool CaseInsensitive)
		{
			int L = (Fields ?? "").Length;
			// Refreshes the definitions from the dataset first, so the search sees its current
			// indexes.
			Update();
			for (int I = 0; I < Count; I++)
			{
				TIndexDef Def = this[I];
				// Descending and expression indexes never match, whatever their fields.
				if ((Def.Options & (TIndexOptions.ixDescending | TIndexOptions.ixExpression)) != 0) continue;
				if (CaseInsensitive && (Def.Options & TIndexOptions.ixCaseInsensitive) == 0) continue;
				string F = Def.Fields ?? "";
				// Empty Fields matches nothing, so the result is null.
				if (L == 0) continue;
				// With Fields "A;B", index fields "a;b;c" match: L is 3, F[3] is ';' and "a;b"
				// equals "A;B" ignoring case; "A;BC" fails because F[3] is 'C'.
				if (Elrevia.Vcl.SysUtils.Unit.SameText(F, Fields) || (F.Length > L && F[L] == ';' && Elrevia.Vcl.SysUtils.Unit.SameText(F.Substring(0, L), Fields)))
					return Def;
			}
			return null;
		}

		public TIndexDef FindIndexForFields([In] string Fields)
		{
			// Searches without the case-insensitive restriction, then raises when no index fits.
			TIndexDef Result = GetIndexForFields(Fields, false);
			if (Result == null)
				Unit.DatabaseErrorFmt(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SNoIndexForFields"), new object[] { Fields }, DataSet);
			return Result;
		}

		public void Update()
		{
			// With no dataset nothing is refreshed; otherwise the dataset's UpdateIndexDefs is
			// passed to UpdateDefs.
			if (DataSet != null) UpdateDefs(DataSet.UpdateIndexDefs);
		}

		static TIndexDefs()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
	}
}
