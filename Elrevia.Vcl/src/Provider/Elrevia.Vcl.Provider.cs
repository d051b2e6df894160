/*
 * Builds a tree that mirrors a delta packet and its nested datasets, pairing each node's delta
 * with the source dataset the rows came from, and drives the resolver through that tree to apply
 * changes. InitData walks the source's dataset fields and detail datasets, and InitDelta walks the
 * delta's dataset fields; both create or reuse child nodes by name through GetTree. InitDelta also
 * loads per-field provider metadata from the packet's optional parameters. DoUpdates then visits
 * every delta record depth-first and stops at the first failure the resolver reports. Errors are
 * written into one error packet built at the root, and RefreshData re-reads records, blobs and
 * details afterwards.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBClient;

namespace Elrevia.Vcl.Provider
{
	/// <summary>
	/// One node per dataset level; the root has a null Parent, and a child is identified by the
	/// name of its dataset field or detail dataset.
	/// </summary>
	public class TUpdateTree : IDisposable
	{
		/// <summary>
		/// Replaced in InitDelta; for a child it becomes the nested dataset of the parent's delta
		/// field, which is why Dispose frees it only at the root.
		/// </summary>
		internal   TPacketDataSet FDeltaDS;
		/// <summary>
		/// Built lazily by GetErrorDS, so a non-null value is what HasErrors reports.
		/// </summary>
		internal   TPacketDataSet FErrorDS;
		/// <summary>
		/// True only when InitData opened the source itself, so InitData(null) closes only what it
		/// opened.
		/// </summary>
		internal   bool FOpened;
		internal   TDataSet FSourceDS;
		internal   TUpdateTree FParent;
		/// <summary>
		/// Child nodes, matched case-insensitively by name in GetTree.
		/// </summary>
		internal   TList FDetails;
		internal   TSQLInfo FData;
		internal   TCustomResolver FResolver;
		internal   string FName;
		protected internal bool Disposed_;

		internal int GetDetailCount()
		{
			int result = default(int);
			result = FDetails.Count;
			return result;
		}  // GetDetailCount

		internal TUpdateTree GetDetail(int Index)
		{
			TUpdateTree result = default(TUpdateTree);
			result = FDetails[Index] as TUpdateTree;
			return result;
		}  // GetDetail

		/// <summary>
		/// The root builds its error packet from its own delta's structure. A child instead takes
		/// the nested dataset of the parent's error field named after this delta's dataset field,
		/// so every level writes into the root's packet. Change logging is off and the
		/// autoincrement property is disabled on each packet.
		/// </summary>
		internal TPacketDataSet GetErrorDS()
		{
			TPacketDataSet result = default(TPacketDataSet);
			if (FErrorDS == null)
			{
				if (Parent == null)
				{
					FErrorDS = new TPacketDataSet(null);
					FErrorDS.ObjectView = true;
					FErrorDS.CreateFromDelta(Delta);
				}
				else
				{
					// Requires a nested delta: Delta.DataSetField must be set, which holds for
					// children created from dataset fields.
					TField LField = Parent.ErrorDS.FieldByName(Delta.DataSetField.FieldName);
					FErrorDS = (TPacketDataSet) (((TDataSetField) LField).NestedDataSet);
				}
				FErrorDS.LogChanges = false;
				FErrorDS.DSBase.SetProp(DSIntf.DSProp.dspropAUTOINC_DISABLED, 1);
			}
			result = FErrorDS;
			return result;
		}  // GetErrorDS

		/// <summary>
		/// Reflects only whether the error packet has been created, not whether it holds rows.
		/// </summary>
		internal bool GetHasErrors()
		{
			bool result = default(bool);
			result = FErrorDS != null;
			return result;
		}  // GetHasErrors

		internal bool GetIsNested()
		{
			bool result = default(bool);
			result = (Source != null) && (Source.DataSetField != null);
			return result;
		}  // GetIsNested

		/// <summary>
		/// Find-or-create, so it never returns null. Unmatched names append a new child sharing
		/// this node's resolver.
		/// </summary>
		internal TUpdateTree GetTree(string AName)
		{
			TUpdateTree result = default(TUpdateTree);
			int I = default(int);
			TUpdateTree LTree = default(TUpdateTree);
			for (I = 0; I <= (DetailCount - 1); I++)
			{
				if (SysUtils.Unit.CompareText(this[I].Name, AName) == 0)
				{
					result = this[I];
					return result;
				}
			}
			LTree = new TUpdateTree(this, FResolver);
			LTree.Name = AName;
			FDetails.Add(LTree);
			result = LTree;
			return result;
		}  // GetTree

		/// <summary>
		/// Children are freed here. The error packet is freed only at the root, because a child's
		/// error dataset is a nested part of the root's packet.
		/// </summary>
		protected internal void Clear()
		{
			int I = default(int);
			for (I = 0; I <= (DetailCount - 1); I++)
			{
				this[I].Free();
			}
			FDetails.Clear();
			FDeltaDS.Data = Variants.Unit.Null();
			if (Parent == null)
			{
				FErrorDS?.Free();
				FErrorDS = null;
			}
		}  // Clear

		/// <summary>
		/// Returns true when every record at this level and below resolves, and false as soon as
		/// the resolver or a detail fails. An empty delta skips the loop and returns true. An
		/// inserted record is resolved before its details, so the parent row exists first. Modified
		/// and deleted records are resolved after their details. For example, with an inserted A
		/// then a modified B, A is written and then its details, while B's details run before B is
		/// written.
		/// </summary>
		protected internal bool DoUpdates()
		{
			bool result = default(bool);
			int I = default(int);
			bool LError = true;
			Delta.First();
			while (Delta.Eof == false)
			{
				Delta.InitAltRecBuffers(false);
				FResolver.InternalBeforeResolve(this);
				if (((TCustomClientDataSet) Delta).UpdateStatus() == TUpdateStatus.usInserted)
				{
					LError = FResolver.InternalUpdateRecord(this);
					if (LError == false)
					{
						break;
					}
				}
				// A failing detail returns at once, without moving on to later records.
				for (I = 0; I <= (DetailCount - 1); I++)
				{
					LError = this[I].DoUpdates();
					if (LError == false)
					{
						result = LError;
						return result;
					}
				}
				// Status is read again after each step rather than cached, so later checks see the
				// state left by the buffer switch.
				if (((TCustomClientDataSet) Delta).UpdateStatus() == TUpdateStatus.usUnmodified)
				{
					Delta.InitAltRecBuffers(true);
				}
				if (((TCustomClientDataSet) Delta).UpdateStatus() == TUpdateStatus.usModified)
				{
					LError = FResolver.InternalUpdateRecord(this);
				}
				if (((TCustomClientDataSet) Delta).UpdateStatus() == TUpdateStatus.usDeleted)
				{
					LError = FResolver.InternalUpdateRecord(this);
				}
				if (LError == false)
				{
					break;
				}
				Delta.Next();
			}
			result = LError;
			return result;
		}  // DoUpdates

		/// <summary>
		/// With foRecord and a non-empty delta, one UpdateRecord call refreshes the current record.
		/// Otherwise foBlobs triggers at most one blob fetch, and only for a blob field whose new
		/// value is null or an empty array. LFetched makes any later fetch in the same call skip.
		/// </summary>
		protected internal void RefreshData(TFetchOptions Options)
		{
			TField LField = default(TField);
			int I = default(int);
			bool LFetched = false;
			if (((Options & TFetchOptions.foRecord) != 0) && (Delta.RecordCount > 0))
			{
				LFetched = true;
				FResolver.Provider.UpdateRecord(Source, Delta, false, true);
			}
			for (I = 0; I <= (Delta.FieldCount - 1); I++)
			{
				LField = Delta.Fields[I];
				if ((LFetched == false) && ((Options & TFetchOptions.foBlobs) != 0) && ((Elrevia.Delphi.System.TObjectHelper.ClassType(LField) as TField.TFieldClass).IsBlob()))
				{
					if (Variants.Unit.VarIsNull(LField.NewValue) || (Variants.Unit.VarIsArray(LField.NewValue) && ((LField.NewValue as Array).Length == 0)))
					{
						LFetched = true;
						FResolver.Provider.UpdateRecord(Source, Delta, true, false);
					}
				}
				if (LField is TDataSetField)
				{
					// If nothing was fetched yet, the source is positioned on the delta's record
					// before descending into the nested level.
					if (LFetched == false)
					{
						FResolver.Provider.LocateRecord(Source, Delta);
					}
					TUpdateTree LTree = GetTree(LField.FieldName);
					if (LTree != null)
					{
						// A non-null nested value with records recurses; a null nested value has
						// its details fetched whole instead.
						if (Variants.Unit.VarIsNull(LField.NewValue) == false)
						{
							if (LTree.Delta.RecordCount > 0)
							{
								LTree.RefreshData(Options);
							}
						}
						else
						{
							FResolver.Provider.FetchDetails(LTree.Source, LTree.Delta);
						}
					}
				}
			}
		}  // RefreshData

		/// <summary>
		/// Ancestors get a row for their current record first, by recursing with a null error and
		/// rrSkip. The row is found by ERROR_RECORDNO matching the delta cursor's record number, or
		/// appended when absent. An ancestor placeholder writes only the record number and posts. A
		/// null error with another response writes zeroed fields. A real error writes the response
		/// ordinal plus one, so the first response is stored as 1, keeping 0 for no error. Those
		/// last two rows are not posted here.
		/// </summary>
		protected internal void InitErrorPacket(EUpdateError E, TResolverResponse Response)
		{
			TPacketDataSet LErrorDS = ErrorDS;
			if (Parent != null)
			{
				Parent.InitErrorPacket(null, TResolverResponse.rrSkip);
			}
			Delta.UpdateCursorPos();
			uint LRecordNo = default(uint);
			Delta.DSCursor.GetRecordNumber(ref LRecordNo);
			if (((TCustomClientDataSet) LErrorDS).Locate("ERROR_RECORDNO", (int) LRecordNo, default(TLocateOptions)) == false)
			{
				LErrorDS.Append();
			}
			else
			{
				LErrorDS.Edit();
			}
			if (E == null)
			{
				if (Response == TResolverResponse.rrSkip)
				{
					LErrorDS.SetFields(new object [] {LRecordNo});
					((TCustomClientDataSet) LErrorDS).Post();
				}
				else
				{
					LErrorDS.SetFields(new object [] {LRecordNo, (byte) 0, "", "", (byte) 0, (byte) 0});
				}
			}
			else
			{
				LErrorDS.SetFields(new object [] {LRecordNo, (byte) Response + 1, E.Message, "", (byte) 1, E.ErrorCode});
			}
		}  // InitErrorPacket

		/// <summary>
		/// A null source tears down recursively, children first, and closes the source only if it
		/// was opened here. Otherwise the source is opened only when it has no fields, uses object
		/// view and is not unidirectional. Children come from ftDataSet fields, keyed by field
		/// name, and from detail datasets, keyed by component Name.
		/// </summary>
		protected internal void InitData(TDataSet ASource)
		{
			int I = default(int);
			TUpdateTree LTree = default(TUpdateTree);
			TDataSetField LField = default(TDataSetField);
			Contnrs.TObjectList LList = default(Contnrs.TObjectList);
			if (ASource == null)
			{
				for (I = 0; I <= (FDetails.Count - 1); I++)
				{
					(FDetails[I] as TUpdateTree).InitData(null);
				}
				if (FOpened)
				{
					FSourceDS.Close();
				}
				FOpened = false;
			}
			else
			{
				FSourceDS = ASource;
				FOpened = (FSourceDS.FieldCount == 0) && (FSourceDS.ObjectView == true) && (FSourceDS.IsUniDirectional == false);
				if (FOpened)
				{
					FSourceDS.Open();
				}
				if (FSourceDS.ObjectView)
				{
					for (I = 0; I <= (FSourceDS.FieldCount - 1); I++)
					{
						if (FSourceDS.Fields[I].DataType == TFieldType.ftDataSet)
						{
							LField = FSourceDS.Fields[I] as TDataSetField;
							LTree = GetTree(FSourceDS.Fields[I].FieldName);
							LTree.InitData(LField.NestedDataSet);
						}
					}
				}
				LList = new Contnrs.TObjectList();
				try
				{
					FSourceDS.GetDetailDataSets(LList);
					for (I = 0; I <= (LList.Count - 1); I++)
					{
						LTree = GetTree((LList[I] as TDataSet).Name);
						LTree.InitData(LList[I] as TDataSet);
					}
				}
				finally
				{
					LList.Free();
				}
			}
		}  // InitData

		/// <summary>
		/// An active delta is cleared first, dropping children and the root's error packet. The
		/// data is then loaded into the existing instance, so the overload does not free it.
		/// </summary>
		protected internal void InitDelta(object ADelta)
		{
			if (FDeltaDS.Active)
			{
				Clear();
			}
			FDeltaDS.Data = ADelta;
			InitDelta(FDeltaDS);
		}  // InitDelta

		/// <summary>
		/// A different previous delta is freed before being replaced. Each field then receives
		/// provider flags, origin, a server-calculated marker and streamed field properties from
		/// the optional parameters. Its origin is reduced to the original field name, falling back
		/// to the field name. Nested dataset fields recurse with their nested packet, so the
		/// resolver's InitTreeData runs on children before their parent.
		/// </summary>
		protected internal void InitDelta(TPacketDataSet ADelta)
		{
			const string sPropFlags = "PROVFLAGS";
			const string sOrigin = "ORIGIN";
			const string sCalculated = "SERVER_CALC";
			const string sFieldProps = "FIELDPROPS";
			object Params1 = null;
			int I = default(int);
			TMemoryStream LStm = default(TMemoryStream);
			TPropReader LReader = default(TPropReader);
			DBCommon.TFieldInfo LInfo = default(DBCommon.TFieldInfo);
			TUpdateTree LTree = default(TUpdateTree);
			bool LOriginUpdate = false;
			if ((FDeltaDS != null) && (object.Equals(FDeltaDS, ADelta) == false))
			{
				FDeltaDS.Free();
			}
			FDeltaDS = ADelta;
			FDeltaDS.LogChanges = false;
			LStm = new TMemoryStream();
			try
			{
				for (I = 0; I <= (FDeltaDS.FieldCount - 1); I++)
				{
					Params1 = FDeltaDS.InternalGetOptionalParam(sPropFlags, FDeltaDS.Fields[I].FieldNo);
					if ((Variants.Unit.VarIsNull(Params1) == false) && (Variants.Unit.VarIsClear(Params1) == false))
					{
						FDeltaDS.Fields[I].ProviderFlags = (TProviderFlags) (byte) Elrevia.Delphi.System.Unit.bgj((uint) Convert.ToByte(Params1), 1, 0, 1, 0);
					}
					Params1 = FDeltaDS.InternalGetOptionalParam(sOrigin, FDeltaDS.Fields[I].FieldNo);
					if ((Variants.Unit.VarIsNull(Params1) == false) && (Variants.Unit.VarIsClear(Params1) == false))
					{
						FDeltaDS.Fields[I].Origin = Convert.ToString(Params1);
					}
					Params1 = FDeltaDS.InternalGetOptionalParam(sCalculated, FDeltaDS.Fields[I].FieldNo);
					if ((Variants.Unit.VarIsClear(Params1) == false) && (Variants.Unit.VarIsNull(Params1) == false) && (Variants.Unit.VarType(Params1) == 11 /*VT_BOOL*/) && ((bool) Params1))
					{
						// Tag 1 marks a server-calculated field.
						FDeltaDS.Fields[I].Tag = 1;
					}
					Params1 = FDeltaDS.InternalGetOptionalParam(sFieldProps, FDeltaDS.Fields[I].FieldNo);
					if ((Variants.Unit.VarIsNull(Params1) == false) && (Variants.Unit.VarIsClear(Params1) == false) && (Variants.Unit.VarIsArray(Params1)))
					{
						LStm.Size = Variants.Unit.VarArrayHighBound(Params1, 1);
						LStm.Position = 0;
						LStm.Write(Params1 as byte [], (int) LStm.Size);
						LStm.Position = 0;
						Params1 = Variants.Unit.Null();
						// Reads a property list from the stream through a 1024-byte buffer,
						// applying each property to the current field.
						LReader = new TPropReader(LStm, 1024);
						try
						{
							LReader.ReadListBegin();
							while (LReader.EndOfList() == false)
							{
								LReader.ReadProperty(FDeltaDS.Fields[I]);
							}
						}
						finally
						{
							LReader.Free();
						}
					}
					if (DBCommon.Unit.GetFieldInfo(FDeltaDS.Fields[I].Origin, ref LInfo))
					{
						FDeltaDS.Fields[I].Origin = LInfo.OriginalFieldName;
					}
					else
					{
						FDeltaDS.Fields[I].Origin = FDeltaDS.Fields[I].FieldName;
					}
					// If any field carries provider flag 4, InitKeyFields is skipped after the
					// loop.
					if ((Convert.ToInt32(FDeltaDS.Fields[I].ProviderFlags) & 4) != 0)
					{
						LOriginUpdate = true;
					}
					if (Delta.Fields[I].DataType == TFieldType.ftDataSet)
					{
						TDataSetField LDsField = Delta.Fields[I] as TDataSetField;
						LTree = GetTree(Delta.Fields[I].FieldName);
						LTree.InitDelta(LDsField.NestedDataSet as TPacketDataSet);
					}
				}
			}
			finally
			{
				LStm.Free();
			}
			// Runs only after the whole subtree has its delta.
			FResolver.InitTreeData(this);
			if (LOriginUpdate == false)
			{
				FResolver.InitKeyFields(this, FDeltaDS);
			}
		}  // InitDelta

		protected internal TSQLInfo Data
		{
			get { return FData; }
			set { FData = value; }
		}  // Data

		protected internal TPacketDataSet Delta
		{
			get { return FDeltaDS; }
		}  // Delta

		protected internal int DetailCount
		{
			get { return GetDetailCount(); }
		}  // DetailCount

		[IndexerName("Details")]
		protected internal TUpdateTree this[int Index]
		{
			get { return GetDetail(Index); }
		}  // this

		protected internal TPacketDataSet ErrorDS
		{
			get { return GetErrorDS(); }
		}  // ErrorDS

		protected internal bool HasErrors
		{
			get { return GetHasErrors(); }
		}  // HasErrors

		protected internal string Name
		{
			get { return FName; }
			set { FName = value; }
		}  // Name

		protected internal TUpdateTree Parent
		{
			get { return FParent; }
		}  // Parent

		protected internal TDataSet Source
		{
			get { return FSourceDS; }
		}  // Source

		protected internal bool IsNested
		{
			get { return GetIsNested(); }
		}  // IsNested

		/// <summary>
		/// Each node starts with its own empty delta, using object view and hidden fields, and an
		/// empty child list. For children, InitDelta later replaces that delta.
		/// </summary>
		public TUpdateTree(TUpdateTree AParent, TCustomResolver AResolver) : base()
		{
			FResolver = AResolver;
			FParent = AParent;
			FDeltaDS = new TPacketDataSet(null);
			FDeltaDS.ObjectView = true;
			FDeltaDS.FieldDefs.HiddenFields = true;
			FDetails = new TList();
			FName = "";
		}  // TUpdateTree.Create

		/// <summary>
		/// FreeTreeData runs before Clear while the children still exist. Disposed_ makes repeated
		/// calls do nothing.
		/// </summary>
		public virtual void Dispose()
		{
			if (!Disposed_)
			{
				if (FResolver != null)
				{
					FResolver.FreeTreeData(this);
				}
				Clear();
				object tempObj = FDetails;
				SysUtils.Unit.FreeAndNil(ref tempObj);
				FDetails = tempObj as TList;
				// Only the root owns its delta; children's deltas come from the parent's delta
				// through InitDelta.
				if (Parent == null)
				{
					object tempObj2 = FDeltaDS;
					SysUtils.Unit.FreeAndNil(ref tempObj2);
					FDeltaDS = tempObj2 as TPacketDataSet;
				}
				Disposed_ = true;
			}
		}  // Destroy

		public void Free()
		{
			Elrevia.Delphi.System.TObjectHelper.Free(this);
		}

		public Elrevia.Delphi.System.DelphiClass ClassType()
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassType(this);
		}

		/// <summary>
		/// These class-reference helpers forward to TObjectHelper using UpdateTreeClass as the
		/// class.
		/// </summary>
		public static string ClassName(UpdateTreeClass Self)
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassName(Self);
		}

		public static bool ClassNameIs(UpdateTreeClass Self, string Name)
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassNameIs(Self, Name);
		}

		public static Elrevia.Delphi.System.DelphiClass ClassParent(UpdateTreeClass Self)
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassParent(Self);
		}

		public static Type ClassInfo(UpdateTreeClass Self)
		{
			return Elrevia.Delphi.System.TObjectHelper.ClassInfo(Self);
		}

		public static bool InheritsFrom(UpdateTreeClass Self, Elrevia.Delphi.System.DelphiClass AClass)
		{
			return Elrevia.Delphi.System.TObjectHelper.InheritsFrom(Self, AClass);
		}

		public static MemberInfo MethodAddress(UpdateTreeClass Self, string AName)
		{
			return Elrevia.Delphi.System.TObjectHelper.MethodAddress(Self, AName);
		}

		public static string MethodName(UpdateTreeClass Self, MemberInfo ACode)
		{
			return Elrevia.Delphi.System.TObjectHelper.MethodName(Self, ACode);
		}

		public object FieldAddress(string AName)
		{
			return Elrevia.Delphi.System.TObjectHelper.FieldAddress(this, AName);
		}

		public void Dispatch(ref object Message)
		{
			Elrevia.Delphi.System.TObjectHelper.Dispatch(this, ref Message);
		}

		/// <summary>
		/// Runs the Unit class constructor before the type is first used.
		/// </summary>
		static TUpdateTree()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		/// <summary>
		/// Class reference for TUpdateTree, with a singleton Instance. CreateInstance takes the
		/// same arguments as the TUpdateTree constructor.
		/// </summary>
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class UpdateTreeClass : Elrevia.Delphi.System.DelphiClass
		{
			public static UpdateTreeClass Instance;

			public UpdateTreeClass()
			{
				FInstanceTypeHandle = typeof(TUpdateTree).TypeHandle;
			}

			static UpdateTreeClass()
			{
				Instance = new UpdateTreeClass();
				RuntimeHelpers.RunClassConstructor(typeof(TUpdateTree).TypeHandle);
			}

			public virtual object CreateInstance(TUpdateTree AParent, TCustomResolver AResolver)
			{
				return new TUpdateTree(AParent, AResolver);
			}
		}  // UpdateTreeClass

	}  // TUpdateTree

	/// <summary>
	/// Value each node holds through Data; this code only stores and returns it.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct TSQLInfo
	{
		public bool IsSQLBased;
		public string QuoteChar;
		public string QuotedTable;
		public string QuotedTableDot;
		public bool Opened;
		public bool HasObjects;

		static TSQLInfo()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}
	};  // TSQLInfo

	/// <summary>
	/// Exposes TReader.ReadProperty so InitDelta can apply streamed properties to delta fields.
	/// </summary>
	internal class TPropReader : TReader
	{
		protected internal void ReadProperty(MarshalByRefObject AInstance)
		{
			base.ReadProperty(AInstance);
		}

		static TPropReader()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		public TPropReader(TStream Stream, int BufSize) : base(Stream, BufSize)
		{
		}

		/// <summary>
		/// Class reference for TPropReader, whose parent class is set from TReader.fw.aol.
		/// </summary>
		[CLSCompliant(false)]
		[ComVisible(false)]
		protected internal class PropReaderClass : TReader.fw
		{
			public static PropReaderClass Instance;

			public PropReaderClass()
			{
				FInstanceTypeHandle = typeof(TPropReader).TypeHandle;
				FClassParent = TReader.fw.aol;
			}

			static PropReaderClass()
			{
				Instance = new PropReaderClass();
				RuntimeHelpers.RunClassConstructor(typeof(TPropReader).TypeHandle);
			}

			/// <summary>
			/// Factory override that builds a TPropReader from a stream and buffer size.
			/// </summary>
			public override object __n44d8890f883820620ec58307(TStream Stream, int BufSize)
			{
				return new TPropReader(Stream, BufSize);
			}

		};  // PropReaderClass

	}  // TPropReader

}  // Elrevia.Vcl.Provider
