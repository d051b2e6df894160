/*
 * Static helpers and the metaclass for TCustomClientDataSet, plus the TAggregates collection. The
 * helpers turn field and index definitions into descriptor records passed to DSBase, and read
 * field values from the cursor's record buffer. They also build semicolon-separated field lists,
 * fill and free unmanaged flag and constraint buffers, decide whether a filer should store the
 * dataset's data, and lay out aggregate result slots. TAggregates binds each added TAggregate to
 * the owning client dataset and, when cleared, asks that dataset to reset its aggregates.
 */
namespace Elrevia.Vcl.DBClient;

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using static Elrevia.Delphi.System.Unit;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBCommon;
using Elrevia.Vcl.DBConsts;
using Elrevia.Vcl.DSIntf;
using Elrevia.Vcl.SharedCom;
using Elrevia.Vcl.SharedDB;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Variants;

public partial class TCustomClientDataSet : TDataSet
{
    [ComVisible(false)]
    [CLSCompliant(false)]
    public class TCustomClientDataSetClass : TDataSet.DataSetClass
    {
        public static TCustomClientDataSetClass Metaclass;

        /// <summary>
        /// Sets FClassParent to the shared TDataSet.DataSetClass instance, so parent lookups on
        /// this metaclass lead to the TDataSet metaclass.
        /// </summary>
        public TCustomClientDataSetClass()
        {
            FInstanceTypeHandle = typeof(TCustomClientDataSet).TypeHandle;
            FClassParent = TDataSet.DataSetClass.SharedInstance;
        }

        static TCustomClientDataSetClass()
        {
            Metaclass = new TCustomClientDataSetClass();
            RuntimeHelpers.RunClassConstructor(typeof(TCustomClientDataSet).TypeHandle);
        }

        public override object CreateInstance(Component AOwner)
        {
            return new TCustomClientDataSet(AOwner);
        }
    }

    /// <summary>
    /// Flattens a tree of field definitions into FieldDescs in depth-first pre-order: each
    /// definition fills the slot at DescNo, and its child definitions follow directly after it.
    /// DescNo is advanced by reference and ends one past the last slot written, so FieldDescs needs
    /// one entry for every definition at every level. Example: definitions A (a dataset with
    /// children B and C) and D, starting at DescNo 0, fill A=0, B=1, C=2, D=3 and leave DescNo at
    /// 4.
    /// </summary>
    private static void EncodeFieldDefs(
        [In] TCustomClientDataSet Self,
        TFieldDefs FieldDefs,
        DSFLDDesc[] FieldDescs,
        ref int DescNo
    )
    {
        int count = FieldDefs.Count;
        for (int i = 0; i < count; i++)
        {
            TFieldDef fieldDef = FieldDefs[i];
            Self.EncodeFieldDesc(
                ref FieldDescs[DescNo],
                fieldDef.Name,
                fieldDef.DataType,
                fieldDef.Size,
                fieldDef.Precision,
                false,
                fieldDef.Attributes
            );
            DescNo = DescNo + 1;
            if (fieldDef.HasChildDefs())
            {
                // For a nested dataset, CountFieldDefs gets the children and, by reference,
                // iUnits2 of the parent's descriptor at DescNo - 1, because DescNo was already
                // advanced past the parent. Other types with children only have those children
                // encoded.
                if (fieldDef.DataType == TFieldType.ftDataSet)
                    CountFieldDefs(fieldDef.ChildDefs, ref FieldDescs[DescNo - 1].iUnits2);
                EncodeFieldDefs(Self, fieldDef.ChildDefs, FieldDescs, ref DescNo);
            }
        }
    }

    /// <summary>
    /// Registers every entry of IndexDefs with DSBase in list order, reusing one descriptor that
    /// EncodeIndexDesc refills each time; the return code of each CreateIndex call goes to Check.
    /// </summary>
    private static void CreateIndexes([In] TCustomClientDataSet Self)
    {
        DSIDXDesc indexDesc = default;
        indexDesc.__Initialize__();
        int count = Self.IndexDefs.Count;
        for (int i = 0; i < count; i++)
        {
            TIndexDef indexDef = Self.IndexDefs[i];
            Self.EncodeIndexDesc(
                ref indexDesc,
                indexDef.Name,
                indexDef.Fields,
                indexDef.DescFields,
                indexDef.CaseInsFields,
                indexDef.Options
            );
            Self.Check(Self.DSBase.CreateIndex(ref indexDesc));
        }
    }

    /// <summary>
    /// Returns the dataset's temporary buffer. GetCurrentRecord fills it only when GetProp with
    /// curpropGETORG_RECBUF returns nonzero; otherwise it is returned without that call.
    /// </summary>
    private static nint GetCurrentRecordBuffer([In] TCustomClientDataSet Self)
    {
        // The cursor is synced to the current record first, so the buffer matches the dataset's
        // position.
        Self.UpdateCursorPos();
        nint buffer = Self.TempBuffer();
        if (Self.DSCursor.GetProp(CURProp.curpropGETORG_RECBUF, buffer) != 0)
            Self.GetCurrentRecord(buffer);
        return buffer;
    }

    /// <summary>
    /// Maps the blank indicator onto a Variant. 2 gives Unassigned, 1 gives Null, and any other
    /// value, including 0, defers to InheritedGetStateFieldValue for the field's state. A zero
    /// Buffer skips the cursor call and counts as blank 2, so it yields Unassigned.
    /// </summary>
    [return: Variant]
    private static object GetFieldValue2([In] ref FieldStatePair FieldState, [In] TCustomClientDataSet Self, nint Buffer)
    {
        int blank = default;
        if (Buffer == IntPtr.Zero)
            blank = 2;
        else
            Self.Check(Self.DSCursor.GetField(Buffer, (uint)FieldState.Field.FieldNo, IntPtr.Zero, ref blank));
        if (blank == 2)
            return Variants.Unit.Unassigned();
        else if (blank == 1)
            return Variants.Unit.Null();
        else return Self.InheritedGetStateFieldValue(FieldState.State, FieldState.Field);
    }

    /// <summary>
    /// When bgv(FieldList, "") returns 0, the name becomes the whole list; otherwise it is appended
    /// after a semicolon, so appending Name to ID gives ID;Name.
    /// </summary>
    private static void AppendFieldName(ref string FieldList, [In] string FieldName)
    {
        if (bgv(FieldList, "") == 0)
            FieldList = FieldName;
        else
            FieldList = SysUtils.Unit.Format("%s;%s", new object[] { FieldList, FieldName });
    }

    /// <summary>
    /// Returns the zero-based position of the named field's FieldNo among the first iFields entries
    /// of iKeyFields. For example, key fields 3, 1, 5 and FieldNo 5 give 2. With no match,
    /// DatabaseErrorFmt is called with SIndexFieldMissing and the field name, and -1 is returned if
    /// that call returns.
    /// </summary>
    private static int FindIndexFieldPosition(
        [In] ref DSIDXDesc IndexDesc,
        [In] TCustomClientDataSet Self,
        [In] string FieldName
    )
    {
        int fieldNo = Self.FieldDefs.Find(FieldName).FieldNo;
        int count = IndexDesc.iFields;
        for (int i = 0; i < count; i++)
        {
            if (IndexDesc.iKeyFields[i] == fieldNo)
                return i;
        }

        Db.Unit.DatabaseErrorFmt(
            bft(typeof(DBConsts.Unit), "Elrevia.Vcl.DBConsts:SIndexFieldMissing"),
            new object[] { FieldName },
            Self
        );

        return -1;
    }

    /// <summary>
    /// With a zero Flag nothing is allocated and a zero pointer is returned. Otherwise the code
    /// allocates an unmanaged block of 4 bytes per entry of Holder.FieldList and sets every entry
    /// there and in FlagArray to 1. For 3 fields that is 12 bytes, with writes at offsets 0, 4 and
    /// 8. The caller owns the block and must release it with Marshal.FreeHGlobal.
    /// </summary>
    private static nint AllocFlagsBuffer([In] ref FieldListHolder Holder, LongBool Flag, ref int[] FlagArray)
    {
        nint buffer;

        if ((int)Flag == 0)
            buffer = IntPtr.Zero;
        else
        {
            buffer = Marshal.AllocHGlobal(Holder.FieldList.Count << 2);
            try
            {
                int count = Holder.FieldList.Count;
                for (int i = 0; i < count; i++)
                {
                    FlagArray[i] = 1;
                    Marshal.WriteInt32(buffer, i << 2, 1);
                }
            }
            catch (System.Exception ex)
            {
                object exceptionObject = ex is RuntimeWrappedException wrapped
                    ? wrapped.WrappedException
                    : ex;
                bfr = exceptionObject;
                Marshal.FreeHGlobal(buffer);
                throw;
            }
        }

        return buffer;
    }

    /// <summary>
    /// Storage needs an active dataset that is not behind a dataset field, has no app server,
    /// returns 0 from the bgv check of ProviderName against "", and has no clone source. When the
    /// filer has an ancestor, storage is also skipped if that ancestor is active, has no app
    /// server, passes the same ProviderName check and has the same DataSize.
    /// </summary>
    private static bool ShouldStoreData([In] ref DataFilerHolder Holder, [In] TCustomClientDataSet Self)
    {
        bool result =
            Self.Active
            && Self.DataSetField is null
            && !Self.HasAppServer
            && bgv(Self.ProviderName, "") == 0
            && Self.FCloneSource is null;

        if (result && Holder.Filer.Ancestor is not null)
        {
            TCustomClientDataSet ancestor = (object)Holder.Filer.Ancestor as TCustomClientDataSet;
            result = !(
                ancestor.Active
                && !ancestor.HasAppServer
                && bgv(ancestor.ProviderName, "") == 0
                && ancestor.DataSize == Self.DataSize
            );
        }

        return result;
    }

    /// <summary>
    /// Linear scan that returns true at the first aggregate whose GroupingLevel equals Level; an
    /// empty FAggregates gives false.
    /// </summary>
    private static bool HasAggregateAtLevel([In] TCustomClientDataSet Self, int Level)
    {
        int count = Self.FAggregates.Count;
        for (int i = 0; i < count; i++)
        {
            if (Self.FAggregates[i].GroupingLevel == Level)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Lays out the aggregate result area. Each included field's aggregate gets RecBufOfs equal to
    /// the running FAggFieldsSize, which then grows by DataSize plus one. For example, DataSizes 8
    /// and 4 give offsets 0 and 9 and a total of 14. A field is included when its GroupingLevel is
    /// 0 or bgv of its IndexName against FIndexName returns 0. FAggGrpIndSize ends as the highest
    /// included GroupingLevel, or 0 if there is none.
    /// </summary>
    private static void InitAggregateFields([In] TCustomClientDataSet Self)
    {
        int maxLevel = 0;
        Self.FAggFieldsSize = 0;
        int count = Self.AggFields.Count;
        for (int i = 0; i < count; i++)
        {
            TAggregateField field = (TAggregateField)Self.AggFields[i];
            if (field.GroupingLevel == 0 || bgv(field.IndexName, Self.FIndexName) == 0)
            {
                if (field.GroupingLevel > maxLevel)
                    maxLevel = field.GroupingLevel;
                TAggregate aggregate;
                if (field.Handle is null)
                {
                    // A field with no handle gets a new TAggregate copied from it and stored in
                    // Handle, so later calls reuse that aggregate and only refresh ResultType.
                    aggregate = new TAggregate((TAggregates)null, Self);
                    aggregate.Assign(field);
                    if (!aggregate.Active && bgv(aggregate.Expression, "") != 0)
                    {
                        aggregate.Active = true;
                        aggregate.Active = false;
                    }
                    field.Handle = aggregate;
                    field.ResultType = aggregate.DataType;
                }
                else
                {
                    aggregate = field.Handle as TAggregate;
                    field.ResultType = aggregate.DataType;
                }
                aggregate.RecBufOfs = Self.FAggFieldsSize;
                Self.FAggFieldsSize += aggregate.DataSize + 1;
            }
        }

        Self.FAggGrpIndSize = maxLevel;
        Self.FAggFieldsInit = true;
    }

    /// <summary>
    /// Returns true if any index below List1.Size is set in both lists; List2 is read at every
    /// index of List1.
    /// </summary>
    private static bool BitsIntersect(TBits List1, TBits List2)
    {
        int count = List1.Size;
        for (int i = 0; i < count; i++)
        {
            if (List1[i] && List2[i])
                return true;
        }

        return false;
    }

    /// <summary>
    /// Does nothing when bgv(ExprText, "") returns 0. Otherwise AddSQLExprAttr writes into a
    /// 4096-byte unmanaged buffer and gets size by reference. That size value is then passed to
    /// AddOptParameter together with a zero-terminated byte copy of the ej.TypeStr entry for
    /// ConstraintType.
    /// </summary>
    private static void AddConstraintExpression(
        [In] TCustomClientDataSet Self,
        TExprParser ExprParser,
        [In] string ExprText,
        [In] string ExprErrMsg,
        [In] string FieldName,
        int FieldIndex,
        TConstraintType ConstraintType,
        bool Required
    )
    {
        if (bgv(ExprText, "") != 0)
        {
            int size = 4096;
            nint attrBuffer = Marshal.AllocHGlobal(size);
            try
            {
                Unit.AddSQLExprAttr(
                    ExprParser,
                    ExprText,
                    ExprErrMsg,
                    FieldName,
                    FieldIndex,
                    ConstraintType,
                    Required,
                    attrBuffer,
                    ref size
                );
                // The terminator is appended before conversion, so the copied bytes end in a zero
                // byte.
                byte[] typeName = Elrevia.Delphi.System.Unit.BytesOf(
                    string.Concat(ej.TypeStr[(int)ConstraintType], "\0")
                );
                int typeNameLength = typeName != null ? typeName.Length : 0;
                nint typeNameBuffer = Marshal.AllocHGlobal(typeNameLength);
                // The nested finally blocks free both unmanaged buffers even if AddOptParameter or
                // Check throws.
                try
                {
                    Marshal.Copy(typeName, 0, typeNameBuffer, typeNameLength);
                    Self.Check(Self.DSBase.AddOptParameter(0u, typeNameBuffer, (uint)ej.Attr, (uint)size, attrBuffer));
                }
                finally
                {
                    Marshal.FreeHGlobal(typeNameBuffer);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(attrBuffer);
            }
        }
    }
}

/// <summary>
/// Collection of TAggregate items whose owner is kept in FOwner and returned by GetOwner; Add and
/// Clear act on that owner only when it is a TCustomClientDataSet.
/// </summary>
public class TAggregates : TCollection
{
    internal MarshalByRefObject FOwner;

    [IndexerName("Items")]
    [Browsable(false)]
    public new TAggregate this[int Index]
    {
        get => GetItem(Index);
        set => SetItem(Index, value);
    }

    /// <summary>
    /// The as cast gives null for an item that is not a TAggregate, rather than throwing.
    /// </summary>
    internal new TAggregate GetItem(int Index) => base.GetItem(Index) as TAggregate;

    internal new void SetItem(int Index, TAggregate Value) => base.SetItem(Index, Value);

    [ComVisible(false)]
    [CLSCompliant(false)]
    public class TAggregatesClass : TCollection.CollectionMetaClass
    {
        public static TAggregatesClass Metaclass;

        public TAggregatesClass()
        {
            FInstanceTypeHandle = typeof(TAggregates).TypeHandle;
            FClassParent = TCollection.CollectionMetaClass.aqg;
        }

        static TAggregatesClass()
        {
            Metaclass = new TAggregatesClass();
            RuntimeHelpers.RunClassConstructor(typeof(TAggregates).TypeHandle);
        }

        public override object __n44d8890f883820620ec58307(MarshalByRefObject Owner)
        {
            return new TAggregates(Owner);
        }
    }

    protected internal override MarshalByRefObject GetOwner() => FOwner;

    public TAggregates(MarshalByRefObject Owner)
        : base(TAggregate.vu.bdx)
    {
        FOwner = Owner;
    }

    public TAggregate Add()
    {
        TAggregate aggregate = base.Add() as TAggregate;
        // FDataSet becomes the owner cast to TCustomClientDataSet, or null when the owner is
        // another kind of object.
        aggregate.FDataSet = GetOwner() as TCustomClientDataSet;
        return aggregate;
    }

    public void Clear()
    {
        base.Clear();
        TCustomClientDataSet dataSet = GetOwner() as TCustomClientDataSet;
        // After all items are removed, an owning TCustomClientDataSet resets its aggregates with
        // its current AggregatesActive value; with any other owner, Clear only empties the
        // collection.
        dataSet?.ResetAllAggs(dataSet.AggregatesActive);
    }

    public TAggregate Find([In] string DisplayName)
    {
        int index = IndexOf(DisplayName);
        if (index < 0)
            return null;
        else
            return this[index];
    }

    /// <summary>
    /// Returns the first position whose DisplayName matches under AnsiCompareText, or -1; Find
    /// turns -1 into null.
    /// </summary>
    public int IndexOf([In] string DisplayName)
    {
        int count = Count;
        for (int i = 0; i < count; i++)
        {
            if (SysUtils.Unit.AnsiCompareText(this[i].DisplayName, DisplayName) == 0)
                return i;
        }

        return -1;
    }

    static TAggregates() => RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
}
