/*
 * Connects a dataset to the provider pipeline: it writes the dataset's records out as data
 * packets, resolves client deltas back either through the dataset itself or through generated SQL,
 * and runs commands and exchanges parameters through the dataset's IProviderSupport interface.
 * Fetching goes through InternalGetRecords, which opens the dataset on demand and hands batches to
 * a TDataPacketWriter created on first use. FDataSetOpened remembers whether the provider opened
 * the dataset, so Reset closes only a dataset it opened itself. InternalApplyUpdates starts a
 * transaction only when none is active and binds the resolver's update tree to the dataset for
 * that call. The overrides LocateRecord, UpdateRecord and FetchDetails find rows with FindRecord,
 * whose search key comes from AddWhereFields, while the before-hooks push command text and
 * parameters into the dataset.
 */
using Elrevia.Vcl;
using System.Runtime.CompilerServices;

namespace Elrevia.Vcl.Provider
{
    public partial class TDataSetProvider: TBaseProvider
    {
        /// <summary>
        /// The dataset this provider reads from and resolves into; Notification clears it when that
        /// component is removed.
        /// </summary>
        internal Elrevia.Vcl.Db.TDataSet FDataSet;
        /// <summary>
        /// Set by LocateRecord, FetchDetails and InternalGetRecords when they open an inactive
        /// dataset; Reset closes the dataset only while this is true, so a dataset the caller
        /// opened stays open.
        /// </summary>
        internal bool FDataSetOpened;
        /// <summary>
        /// Packet writer created on the first CreateDataPacket call and kept for later packets;
        /// Reset and InternalRowRequest reset it and Dispose frees it.
        /// </summary>
        internal TDataPacketWriter FDSWriter;
        /// <summary>
        /// Single handler slot behind OnGetTableName; adding a handler replaces the one stored
        /// instead of combining with it.
        /// </summary>
        internal TGetTableNameEvent FGetTableName;
        /// <summary>
        /// Single handler slot behind OnGetDataSetProperties, read by DoGetProviderAttributes.
        /// </summary>
        internal TGetDSProps FGetDSProps;
        /// <summary>
        /// Parameter list reused by SetParams, which clears and refills it on each call; it stays
        /// null until the first non-clear parameter value arrives.
        /// </summary>
        internal Elrevia.Vcl.Db.TParams FParams;
        /// <summary>
        /// Chooses the resolver class in CreateResolver: true gives TDataSetResolver, false gives
        /// TSQLResolver.
        /// </summary>
        internal bool FResolveToDataSet;
        /// <summary>
        /// Running total of records returned since the last Reset or metadata request; a batch of
        /// 10 followed by another 10 leaves 20.
        /// </summary>
        internal int FRecordsSent;
        /// <summary>
        /// Copied into the packet writer's Constraints on every CreateDataPacket call; the
        /// constructor sets it to true.
        /// </summary>
        internal bool FConstraints;
        /// <summary>
        /// Whether InternalApplyUpdates opened the transaction itself; only then does it end it.
        /// </summary>
        internal bool FTransactionStarted;

        /// <summary>
        /// Positions Source on the row that the current Delta record refers to and returns whether
        /// Locate found it. The key fields come from AddWhereFields for UpdateMode. For a delta
        /// packet their old values are searched, so the row is matched as it was before the
        /// client's edit; otherwise the current values are used. When no field qualifies,
        /// SNoKeySpecified is reported.
        /// </summary>
        internal bool FindRecord(Elrevia.Vcl.Db.TDataSet Source, Elrevia.Vcl.Db.TDataSet Delta, Elrevia.Vcl.Db.TUpdateMode UpdateMode)
        {
            bool FindRecord = false;
            bool IsDelta;
            int i = 0;
            Elrevia.Vcl.Classes.TList FieldsInWhere;
            object Values;
            string FieldList;
            Elrevia.Vcl.Db.TField Field;
            // Four-byte unmanaged buffer for the delta flag property. It is read back as a 32-bit
            // integer and freed in the finally block even if GetProp fails.
            System.IntPtr PropValue = System.Runtime.InteropServices.Marshal.AllocHGlobal(4);
            try
            {
                ((object)Delta as TPacketDataSet).DSBase.GetProp(Elrevia.Vcl.DSIntf.DSProp.dspropISDELTA, PropValue);
                // Any nonzero value marks Delta as a change log rather than plain data.
                IsDelta = System.Runtime.InteropServices.Marshal.ReadInt32(PropValue) != 0;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(PropValue);
            }
            // Holds the fields chosen for the search; the finally block frees it whatever Locate
            // does.
            FieldsInWhere = new Elrevia.Vcl.Classes.TList();
            try
            {
                AddWhereFields(Delta, UpdateMode, FieldsInWhere);
                // Several fields need a multi-field Locate: the names are joined with semicolons
                // and the values go into a variant array at matching positions.
                if (FieldsInWhere.Count > 1)
                {
                    // The bounds 0..Count-1 pair array position i with FieldsInWhere[i]; for three
                    // fields the bounds are 0..2.
                    int[] D = {0, FieldsInWhere.Count - 1};
                    Values = Elrevia.Vcl.Variants.Unit.VarArrayCreate(D, 12);
                    FieldList = "";
                    for (i = 0; i <= FieldsInWhere.Count - 1; i++)
                    {
                        Field = FieldsInWhere[i] as Elrevia.Vcl.Db.TField;
                        if (IsDelta)
                        {
                            Variants.VariantHelper.set_Items(Values, new int[]{ (int)i}, Field.OldValue);
                        }
                        else
                        {
                            Variants.VariantHelper.set_Items(Values, new int[]{ (int)i}, Field.Value);
                        }
                        // The separator goes only between names, so ID and Name give "ID;Name"
                        // with no leading or trailing semicolon.
                        if (FieldList != "")
                        {
                            FieldList = FieldList + ";";
                        }
                        FieldList = FieldList + Field.FieldName;
                    }
                    FindRecord = Source.Locate(FieldList, Values, 0);
                }
                else if (FieldsInWhere.Count == 1)
                {
                    // A single field is searched with its own value rather than a one-element
                    // array.
                    Field = FieldsInWhere[0] as Elrevia.Vcl.Db.TField;
                    if (IsDelta)
                    {
                        FindRecord = Source.Locate(Field.FieldName, Field.OldValue, 0);
                    }
                    else
                    {
                        FindRecord = Source.Locate(Field.FieldName, Field.Value, 0);
                    }
                }
                else
                {
                    // No field qualified under the update mode, so the record cannot be
                    // identified.
                    Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.MidConst.Unit), "Elrevia.Vcl.MidConst:SNoKeySpecified"), null);
                }
            }
            finally
            {
                FieldsInWhere.Free();
            }
            return FindRecord;
        }

        /// <summary>
        /// Returns the provider to its initial fetch state. It closes the dataset only if the
        /// provider opened it, resetting the packet writer along with it. It then lets the dataset
        /// reset its provider support, rewinds a still-open dataset to the first record and zeroes
        /// FRecordsSent. InternalGetRecords calls this on grReset, after a batch that differs from
        /// Count, and when fetching throws.
        /// </summary>
        internal void Reset()
        {
            CheckDataSet();
            if (FDataSetOpened)
            {
                // The writer is still null when no packet has been written yet.
                FDSWriter?.Reset();
                DataSet.Close();
                FDataSetOpened = false;
            }
            ((object)DataSet as Elrevia.Vcl.Db.IProviderSupport).PSReset();
            // A dataset the caller opened stays open, so it is rewound instead of closed.
            if (DataSet.Active)
            {
                DataSet.First();
            }
            FRecordsSent = 0;
        }

        /// <summary>
        /// Applies client-supplied command text to the dataset, and does so only when
        /// bgv(CommandText, "") is nonzero. Changing the text requires poAllowCommandText in
        /// Options; without it SCannotChangeCommandText is reported.
        /// </summary>
        internal void SetCommandText(string CommandText)
        {
            if (Elrevia.Delphi.System.Unit.bgv(CommandText, "") != 0)
            {
                if ((Options & TProviderOptions.poAllowCommandText) == 0)
                {
                    Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.MidConst.Unit), "Elrevia.Vcl.MidConst:SCannotChangeCommandText"), null);
                }
                // This check comes after the option check, so the option error is reported first
                // even when no dataset is attached.
                CheckDataSet();
                ((object)DataSet as Elrevia.Vcl.Db.IProviderSupport).PSSetCommandText(CommandText);
            }
        }

        /// <summary>
        /// Plain assignment used by the DataSet setter; Notification clears the field again if the
        /// component is removed.
        /// </summary>
        internal void SetDataSet(Elrevia.Vcl.Db.TDataSet ADataSet) => FDataSet = ADataSet;

        /// <summary>
        /// Switching the mode discards the existing resolver, because CreateResolver picks the
        /// resolver class from this flag and a kept resolver would be of the old kind. Setting the
        /// same value, or setting it before any resolver exists, only stores the flag.
        /// </summary>
        internal void SetResolveToDataSet(bool Value)
        {
            if (Value != FResolveToDataSet && Resolver != null)
            {
                FreeResolver();
            }
            FResolveToDataSet = Value;
        }

        /// <summary>
        /// Lets a handler supply or change TableName for DataSet; with no handler, TableName comes
        /// back unchanged.
        /// </summary>
        protected internal virtual void DoGetTableName(Elrevia.Vcl.Db.TDataSet DataSet, ref string TableName)
        {
            if (get_OnGetTableName() != null)
            {
                get_OnGetTableName().Invoke(this, DataSet, ref TableName);
            }
        }

        /// <summary>
        /// Applies the client's command text and parameters to the dataset before the base
        /// before-fetch processing runs.
        /// </summary>
        protected internal override void DoBeforeGetRecords(int Count, int Options, string CommandText, [Elrevia.Vcl.Variants.OleVariant] ref object Params, [Elrevia.Vcl.Variants.OleVariant] ref object OwnerData)
        {
            SetCommandText(CommandText);
            SetParams(Params);
            base.DoBeforeGetRecords(Count, Options, CommandText, ref Params, ref OwnerData);
        }

        /// <summary>
        /// Same preparation for command execution. InternalExecute does not read its own
        /// CommandText or Params arguments; it relies on the values set here.
        /// </summary>
        protected internal override void DoBeforeExecute(string CommandText, [Elrevia.Vcl.Variants.OleVariant] ref object Params, [Elrevia.Vcl.Variants.OleVariant] ref object OwnerData)
        {
            SetCommandText(CommandText);
            SetParams(Params);
            base.DoBeforeExecute(CommandText, ref Params, ref OwnerData);
        }

        /// <summary>
        /// Guard used before DataSet is dereferenced; reports SMissingDataSet when no dataset is
        /// attached.
        /// </summary>
        protected internal void CheckDataSet()
        {
            if (DataSet == null)
            {
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.MidConst.Unit), "Elrevia.Vcl.MidConst:SMissingDataSet"), null);
            }
        }

        /// <summary>
        /// Pushes packed parameter values into the dataset. A clear variant means no parameters
        /// were sent, and the dataset's parameters are left untouched.
        /// </summary>
        protected internal void SetParams([Elrevia.Vcl.Variants.OleVariant] object Values)
        {
            if (!Elrevia.Vcl.Variants.Unit.VarIsClear(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(Values)))
            {
                CheckDataSet();
                if (FParams == null)
                {
                    FParams = new Elrevia.Vcl.Db.TParams();
                }
                // Clearing first keeps parameters from an earlier call from surviving into this
                // one.
                FParams.Clear();
                Elrevia.Vcl.DBClient.Unit.UnpackParams(Values, FParams);
                ((object)DataSet as Elrevia.Vcl.Db.IProviderSupport).PSSetParams(FParams);
            }
        }

        /// <summary>
        /// Fills List with the packet attributes to write: first the dataset's own, then any from
        /// OnGetDataSetProperties. The handler returns OwnerData as an array of inner arrays. Each
        /// inner array whose high bound minus low bound equals 2 becomes an attribute, and anything
        /// else is skipped. For example, bounds 0..2 give 2 and are used, while bounds 0..1 give 1
        /// and are ignored.
        /// </summary>
        protected internal virtual void DoGetProviderAttributes(Elrevia.Vcl.Db.TDataSet DataSet, Elrevia.Vcl.Classes.TList List)
        {
            ((object)DataSet as Elrevia.Vcl.Db.IProviderSupport).PSGetAttributes(List);
            if (FGetDSProps != null)
            {
                FGetDSProps.Invoke(this, DataSet, out var OwnerData);
                // A non-array OwnerData adds nothing.
                if (Elrevia.Vcl.Variants.Unit.VarIsArray(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(OwnerData)))
                {
                    int i = Elrevia.Vcl.Variants.Unit.VarArrayLowBound(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(OwnerData), 1);
                    int j = Elrevia.Vcl.Variants.Unit.VarArrayHighBound(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(OwnerData), 1);
                    for (; i <= j; i++)
                    {
                        if (Elrevia.Vcl.Variants.Unit.VarIsArray(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(Elrevia.Vcl.Variants.OleVariantHelper.get_Items(OwnerData, new int[]{ (int)i}))))
                        {
                            if (Elrevia.Vcl.Variants.Unit.VarArrayHighBound(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(Elrevia.Vcl.Variants.OleVariantHelper.get_Items(OwnerData, new int[]{ (int)i})), 1) - Elrevia.Vcl.Variants.Unit.VarArrayLowBound(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(Elrevia.Vcl.Variants.OleVariantHelper.get_Items(OwnerData, new int[]{ (int)i})), 1) == 2)
                            {
                                AddAttribute(Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(Elrevia.Vcl.Variants.OleVariantHelper.get_Items(OwnerData, new int[]{ (int)i})), List);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolver factory hook; ResolveToDataSet selects writing changes through the dataset or
        /// through the SQL resolver.
        /// </summary>
        protected internal override TCustomResolver CreateResolver()
        {
            if (ResolveToDataSet)
            {
                return new TDataSetResolver(this);
            }
            return new TSQLResolver(this);
        }

        /// <summary>
        /// Builds an outgoing data packet from DataSet. The writer is created once and reconfigured
        /// on every call, so changes to Constraints and options since the last packet take effect.
        /// Its OnGetParams callback is wired to DoGetProviderAttributes, so attributes are gathered
        /// while the packet is written. RecsOut comes back from the writer.
        /// </summary>
        protected internal override void CreateDataPacket(TGetRecordOptions PacketOpts, TProviderOptions ProvOpts, ref int RecsOut, [Elrevia.Vcl.Variants.OleVariant] ref object Data)
        {
            if (FDSWriter == null)
            {
                FDSWriter = new TDataPacketWriter();
            }
            FDSWriter.Constraints = Constraints;
            FDSWriter.set_OnGetParams(new TGetParamsEvent(DoGetProviderAttributes));
            FDSWriter.PacketOptions = PacketOpts;
            FDSWriter.Options = ProvOpts;
            FDSWriter.GetDataPacket(DataSet, ref RecsOut, out Data);
        }

        /// <summary>
        /// Serves unidirectional sources, which are not searched with Locate. It asks the SQL
        /// resolver for a SELECT matching the delta under Mode, runs it through Source and returns
        /// the resulting dataset, which the caller must free. An empty result is reported as
        /// SRecordChanged, because no row matches the where values any more.
        /// </summary>
        protected internal Elrevia.Vcl.Db.TDataSet GetDataSetFromDelta(TUpdateTree ATree, Elrevia.Vcl.Db.TDataSet Source, Elrevia.Vcl.Db.TDataSet Delta, Elrevia.Vcl.Db.TUpdateMode Mode)
        {
            object Values = Elrevia.Vcl.Variants.Unit.Null();
            Elrevia.Vcl.Db.TDataSet GetDataSetFromDelta = null;
            Elrevia.Vcl.Classes.TStringList SQL = new Elrevia.Vcl.Classes.TStringList();
            Elrevia.Vcl.Db.TParams Statement = new Elrevia.Vcl.Db.TParams();
            try
            {
                CheckResolver();
                ((object)Resolver as TSQLResolver).GenSelectSQL(ATree, SQL, Statement, (Resolver.FUpdateTree.Data.HasObjects)?"A":"", Mode);
                ((object)Source as Elrevia.Vcl.Db.IProviderSupport).PSExecuteStatement(SQL.Text, Statement, ref Values);
                // The executed statement's result arrives in Values as a dataset.
                GetDataSetFromDelta = Values as Elrevia.Vcl.Db.TDataSet;
                if (GetDataSetFromDelta.Eof)
                {
                    Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SRecordChanged"), null);
                }
            }
            finally
            {
                // The SQL text and parameter list are only needed to run the statement and are
                // freed in every case.
                SQL.Free();
                Statement.Free();
            }
            return GetDataSetFromDelta;
        }

        /// <summary>
        /// Drops the dataset reference when that component is being removed, so the provider keeps
        /// no reference to a component on its way out.
        /// </summary>
        protected internal override void Notification(System.ComponentModel.Component AComponent, Elrevia.Vcl.Classes.TOperation Operation)
        {
            base.Notification(AComponent, Operation);
            if (Operation == Elrevia.Vcl.Classes.TOperation.opRemove && FDataSet != null && object.Equals(AComponent, FDataSet))
            {
                FDataSet = null;
            }
        }

        /// <summary>
        /// Positions Source on the row for the current Delta record, opening Source first when it
        /// is inactive. FDataSetOpened records the open so that a later Reset closes it. A row that
        /// cannot be found is reported as SRecordChanged.
        /// </summary>
        protected internal override void LocateRecord(Elrevia.Vcl.Db.TDataSet Source, Elrevia.Vcl.Db.TDataSet Delta)
        {
            FDataSetOpened = !Source.Active;
            if (FDataSetOpened)
            {
                Source.Open();
            }
            if (!FindRecord(Source, Delta, UpdateMode))
            {
                Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SRecordChanged"), null);
            }
        }

        /// <summary>
        /// Refreshes the current Delta record from the database row it refers to. KeyOnly narrows
        /// the search to key fields. A unidirectional source gets a fresh SELECT result through the
        /// resolver's provider, and any other source is searched in place with FindRecord. Values
        /// are then assigned field by field, matched by name, into Delta inside an Edit/Post pair.
        /// </summary>
        protected internal override void UpdateRecord(Elrevia.Vcl.Db.TDataSet Source, Elrevia.Vcl.Db.TDataSet Delta, bool BlobsOnly, bool KeyOnly)
        {
            Elrevia.Vcl.Db.TUpdateMode LocalUpdateMode;
            Elrevia.Vcl.Db.TField Field;
            Elrevia.Vcl.Db.TDataSet Destination;
            int i;
            if (KeyOnly)
            {
                LocalUpdateMode = Elrevia.Vcl.Db.TUpdateMode.upWhereKeyOnly;
            }
            else
            {
                LocalUpdateMode = UpdateMode;
            }
            if (Source.IsUniDirectional)
            {
                // This goes through the resolver's provider and update tree; the returned dataset
                // is freed at the end of this method.
                Destination = ((object)Resolver.FProvider as TDataSetProvider).GetDataSetFromDelta(Resolver.FUpdateTree, Source, Delta, LocalUpdateMode);
            }
            else
            {
                if (!FindRecord(Source, Delta, LocalUpdateMode))
                {
                    Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.DBConsts.Unit), "Elrevia.Vcl.DBConsts:SRecordChanged"), null);
                }
                Destination = Source;
            }
            Delta.Edit();
            for (i = 0; i <= Delta.FieldCount - 1; i++)
            {
                Field = Destination.FindField(Delta.Fields[i].FieldName);
                if (Field != null)
                {
                    // Lookup and calculated fields are not copied.
                    if (!Field.Lookup && !Field.Calculated)
                    {
                        // Without BlobsOnly every matched field is copied. With BlobsOnly only
                        // blob fields are copied, and only when the delta's NewValue for that
                        // field is null or an empty array; a blob carrying a non-empty new value
                        // keeps what was sent.
                        if (!BlobsOnly || ((object)Elrevia.Delphi.System.Unit.bgf(Field) as Elrevia.Vcl.Db.TField.TFieldClass).IsBlob() && (Variants.Unit.VarIsNull(Delta.Fields[i].NewValue) || Variants.Unit.VarIsArray(Delta.Fields[i].NewValue) && ((System.Array)Delta.Fields[i].NewValue).Length == 0))
                        {
                            Delta.Fields[i].Assign(Field);
                        }
                    }
                }
            }
            // Post ends the Edit opened above.
            Delta.Post();
            // Only the unidirectional path created Destination; on the other path it is Source and
            // must stay alive.
            if (Source.IsUniDirectional)
            {
                Destination.Free();
            }
        }

        /// <summary>
        /// Appends every record of Source, starting from the first, to Delta as new records,
        /// copying fields matched by name. Delta fields with no match in Source are left as Insert
        /// set them. Source is opened when inactive, and FDataSetOpened marks that for Reset.
        /// </summary>
        protected internal override void FetchDetails(Elrevia.Vcl.Db.TDataSet Source, Elrevia.Vcl.Db.TDataSet Delta)
        {
            FDataSetOpened = !Source.Active;
            if (FDataSetOpened)
            {
                Source.Open();
            }
            Source.First();
            while (!Source.Eof)
            {
                Delta.Insert();
                int j;
                Elrevia.Vcl.Db.TField Field;
                for (j = 0; j <= Delta.FieldCount - 1; j++)
                {
                    Field = Source.FindField(Delta.Fields[j].FieldName);
                    if (Field != null)
                    {
                        Delta.Fields[j].Assign(Field);
                    }
                }
                Delta.Post();
                Source.Next();
            }
        }

        /// <summary>
        /// Serves a single-row request with the resolver's update tree bound to DataSet while it
        /// runs. It opens the dataset when needed. In the finally block it unbinds the tree and
        /// closes the dataset again only if this call opened it, so a dataset that was already open
        /// is left alone.
        /// </summary>
        [return: Elrevia.Vcl.Variants.OleVariant]
        protected internal override object InternalRowRequest([Elrevia.Vcl.Variants.OleVariant] object Row, Elrevia.Vcl.DBClient.TFetchOptions Options)
        {
            CheckResolver();
            CheckDataSet();
            Resolver.FUpdateTree.InitData(DataSet);
            bool rowRequestOpened = false;
            try
            {
                if (!DataSet.Active)
                {
                    DataSet.Open();
                    rowRequestOpened = true;
                }
                // The finally block still runs before this result leaves the method.
                return base.InternalRowRequest(Row, Options);
            }
            finally
            {
                Resolver.FUpdateTree.InitData(null);
                if (rowRequestOpened)
                {
                    if (FDSWriter != null)
                    {
                        FDSWriter.Reset();
                    }
                    DataSet.Close();
                    FDataSetOpened = false;
                }
            }
        }

        /// <summary>
        /// Returns the dataset's parameters packed for the client, filtered by Types, which selects
        /// all kinds by default. A missing or empty parameter list gives a Null variant instead of
        /// an empty package.
        /// </summary>
        [return: Elrevia.Vcl.Variants.OleVariant]
        protected internal override object InternalGetParams([System.Runtime.InteropServices.DefaultParameterValue(Elrevia.Vcl.Db.TParamTypes.ptUnknown | Elrevia.Vcl.Db.TParamTypes.ptInput | Elrevia.Vcl.Db.TParamTypes.ptOutput | Elrevia.Vcl.Db.TParamTypes.ptInputOutput | Elrevia.Vcl.Db.TParamTypes.ptResult)] Elrevia.Vcl.Db.TParamTypes Types)
        {
            object InternalGetParams;
            object Result;
            CheckDataSet();
            Elrevia.Vcl.Db.TParams LParams;
            LParams = ((object)DataSet as Elrevia.Vcl.Db.IProviderSupport).PSGetParams();
            if (LParams != null && LParams.Count != 0)
            {
                Result = Elrevia.Vcl.DBClient.Unit.PackageParams(LParams, Types);
            }
            else
            {
                Result = Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(Elrevia.Vcl.Variants.Unit.Null());
            }
            InternalGetParams = Result;
            return InternalGetParams;
        }

        /// <summary>
        /// Runs the dataset's command. DoBeforeExecute already applied the command text and
        /// parameters, so the arguments are not read here.
        /// </summary>
        protected internal override void InternalExecute(string CommandText, [Elrevia.Vcl.Variants.OleVariant] ref object Params)
        {
            CheckDataSet();
            ((object)DataSet as Elrevia.Vcl.Db.IProviderSupport).PSExecute();
        }

        /// <summary>
        /// Returns up to Count records as a packet. With grReset the provider is rewound first, and
        /// a reset with Count 0 returns null before the dataset is opened here. Count 0 or
        /// grMetaData discards the cached FDataDS and restarts the sent count. BlockReadSize is set
        /// to Count during the base fetch and set back to 0 afterwards. Any exception resets the
        /// provider before it propagates.
        /// </summary>
        [return: Elrevia.Vcl.Variants.OleVariant]
        protected internal override object InternalGetRecords(int Count, out int RecsOut, TGetRecordOptions Options, string CommandText, [Elrevia.Vcl.Variants.OleVariant] ref object Params)
        {
            object InternalGetRecords = default(object);
            RecsOut = 0;
            try
            {
                if (!((Options & TGetRecordOptions.grReset) == 0))
                {
                    Reset();
                    if (Count == 0)
                    {
                        return InternalGetRecords;
                    }
                }
                if (!DataSet.Active)
                {
                    DataSet.Open();
                    FDataSetOpened = true;
                }
                if (Count == 0 || !((Options & TGetRecordOptions.grMetaData) == 0))
                {
                    FDataDS?.Free();
                    FDataDS = null;
                    FRecordsSent = 0;
                }
                DataSet.CheckBrowseMode();
                DataSet.BlockReadSize = Count;
                try
                {
                    InternalGetRecords = base.InternalGetRecords(Count, out RecsOut, Options, CommandText, ref Params);
                    FRecordsSent += RecsOut;
                    // A batch that differs from Count ends the session. With Count 10 and RecsOut
                    // 7, FRecordsSent grows by 7 and Reset closes or rewinds the dataset.
                    if (RecsOut != Count)
                    {
                        Reset();
                    }
                }
                finally
                {
                    // After Reset the dataset may be closed, so BlockReadSize and the cursor are
                    // only touched while it is active.
                    if (DataSet.Active)
                    {
                        DataSet.BlockReadSize = 0;
                        // After a full batch (Count 10, RecsOut 10) the cursor is stepped forward
                        // one record before the next request.
                        if (Count != 0 && RecsOut == Count)
                        {
                            DataSet.Next();
                        }
                    }
                }
                return InternalGetRecords;
            }
            catch (System.Exception)
            {
                // The dataset is rewound or closed before the exception is rethrown, so no
                // half-read state remains.
                Reset();
                throw;
            }
        }

        /// <summary>
        /// Applies a client delta inside a transaction. A transaction is started only when the
        /// dataset reports none active, and FTransactionStarted makes sure only that transaction is
        /// ended here; an outer transaction is left to its owner. The update tree is bound to
        /// DataSet just for the base call.
        /// </summary>
        [return: Elrevia.Vcl.Variants.OleVariant]
        protected internal override object InternalApplyUpdates([Elrevia.Vcl.Variants.OleVariant] object Delta, int MaxErrors, out int ErrorCount)
        {
            // Gives the out parameter a value before anything can fail; the outer finally block
            // reads it.
            ErrorCount = 0;
            CheckDataSet();
            FTransactionStarted = !((object)DataSet as Elrevia.Vcl.Db.IProviderSupport).PSInTransaction();
            if (FTransactionStarted)
            {
                ((object)DataSet as Elrevia.Vcl.Db.IProviderSupport).PSStartTransaction();
            }

            try
            {
                CheckResolver();
                Resolver.FUpdateTree.InitData(DataSet);
                try
                {
                    return base.InternalApplyUpdates(Delta, MaxErrors, out ErrorCount);
                }
                finally
                {
                    Resolver.FUpdateTree.InitData(null);
                }
            }
            finally
            {
                if (FTransactionStarted)
                {
                    var DBDataSetIntf = (object)DataSet as Elrevia.Vcl.Db.IProviderSupport;
                    // The flag is true when the error count stayed within MaxErrors, or when
                    // MaxErrors is -1, which sets no limit. MaxErrors 0 with 1 error passes false;
                    // MaxErrors 2 with 1 error passes true.
                    DBDataSetIntf.PSEndTransaction(ErrorCount <= MaxErrors || MaxErrors == -1);
                }
            }
        }

        /// <summary>
        /// The parameters last unpacked by SetParams; null until parameters have been received.
        /// </summary>
        protected internal Elrevia.Vcl.Db.TParams Params
        {
            get => FParams;
        }

        /// <summary>
        /// Defaults: resolve through SQL, update mode upWhereAll, constraints on, no writer yet and
        /// no records sent.
        /// </summary>
        public TDataSetProvider(System.ComponentModel.Component AOwner) : base(AOwner)
        {
            FResolveToDataSet = false;
            FUpdateMode = Elrevia.Vcl.Db.TUpdateMode.upWhereAll;
            FDSWriter = null;
            FConstraints = true;
            FRecordsSent = 0;
        }

        /// <summary>
        /// Runs once, guarded by Disposed_; it frees the writer and the parameter list before the
        /// base disposal.
        /// </summary>
        public override void Dispose()
        {
            if (!Disposed_)
            {
                // FreeAndNil takes an object by ref, so the typed field goes through a local and
                // the nulled result is written back.
                object Writer = FDSWriter;
                Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref Writer);
                FDSWriter = Writer as TDataPacketWriter;
                if (FParams != null)
                {
                    object ParamList = FParams;
                    Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref ParamList);
                    FParams = ParamList as Elrevia.Vcl.Db.TParams;
                }
                base.Dispose();
                Disposed_ = true;
            }
        }

        /// <summary>
        /// The setter goes through SetDataSet, which only stores the reference.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(true)]
        public Elrevia.Vcl.Db.TDataSet DataSet
        {
            get => FDataSet;
            set => SetDataSet(value);
        }

        [System.ComponentModel.BrowsableAttribute(true)]
        [System.ComponentModel.DefaultValueAttribute((short)(-1))]
        public bool Constraints
        {
            get => FConstraints;
            set => FConstraints = value;
        }

        [System.ComponentModel.BrowsableAttribute(true)]
        [System.ComponentModel.DefaultValueAttribute((short)0)]
        public bool ResolveToDataSet
        {
            get => FResolveToDataSet;
            set => SetResolveToDataSet(value);
        }

        /// <summary>
        /// Exported, Options and UpdateMode re-expose the base properties with designer attributes;
        /// reads and writes go straight to the base.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(true)]
        [System.ComponentModel.DefaultValueAttribute((short)(-1))]
        public bool Exported
        {
            get => base.Exported;
            set => base.Exported = value;
        }

        [System.ComponentModel.BrowsableAttribute(true)]
        [System.ComponentModel.DefaultValueAttribute((short)0)]
        public TProviderOptions Options
        {
            get => base.Options;
            set => base.Options = value;
        }

        [System.ComponentModel.BrowsableAttribute(true)]
        [System.ComponentModel.DefaultValueAttribute((short)0)]
        public Elrevia.Vcl.Db.TUpdateMode UpdateMode
        {
            get => base.UpdateMode;
            set => base.UpdateMode = value;
        }

        /// <summary>
        /// Each get_/set_ pair and event accessor below forwards to the base provider member of the
        /// same name. MethodImplOptions.Synchronized makes each accessor hold a lock on the
        /// instance while it runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TDataRequestEvent get_OnDataRequest() => base.get_OnDataRequest();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnDataRequest(TDataRequestEvent Value) => base.set_OnDataRequest(Value);

        public event TDataRequestEvent OnDataRequest
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnDataRequest += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnDataRequest -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TProviderDataEvent get_OnGetData() => base.get_OnGetData();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnGetData(TProviderDataEvent Value) => base.set_OnGetData(Value);

        public event TProviderDataEvent OnGetData
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnGetData += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnGetData -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TProviderDataEvent get_OnUpdateData() => base.get_OnUpdateData();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnUpdateData(TProviderDataEvent Value) => base.set_OnUpdateData(Value);

        public event TProviderDataEvent OnUpdateData
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnUpdateData += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnUpdateData -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TResolverErrorEvent get_OnUpdateError() => base.get_OnUpdateError();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnUpdateError(TResolverErrorEvent Value) => base.set_OnUpdateError(Value);

        public event TResolverErrorEvent OnUpdateError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.OnUpdateError += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.OnUpdateError -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TAfterUpdateRecordEvent get_AfterUpdateRecord() => base.get_AfterUpdateRecord();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterUpdateRecord(TAfterUpdateRecordEvent Value) => base.set_AfterUpdateRecord(Value);

        public event TAfterUpdateRecordEvent AfterUpdateRecord
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterUpdateRecord += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterUpdateRecord -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TBeforeUpdateRecordEvent get_BeforeUpdateRecord() => base.get_BeforeUpdateRecord();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeUpdateRecord(TBeforeUpdateRecordEvent Value) => base.set_BeforeUpdateRecord(Value);

        public event TBeforeUpdateRecordEvent BeforeUpdateRecord
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeUpdateRecord += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeUpdateRecord -= value;
            }
        }

        /// <summary>
        /// The before/after events for apply-updates, get-records, row-request, execute and
        /// get-params all use TRemoteEvent and forward in the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Elrevia.Vcl.DBClient.TRemoteEvent get_BeforeApplyUpdates() => base.get_BeforeApplyUpdates();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeApplyUpdates(Elrevia.Vcl.DBClient.TRemoteEvent Value) => base.set_BeforeApplyUpdates(Value);

        public event Elrevia.Vcl.DBClient.TRemoteEvent BeforeApplyUpdates
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeApplyUpdates += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeApplyUpdates -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Elrevia.Vcl.DBClient.TRemoteEvent get_AfterApplyUpdates() => base.get_AfterApplyUpdates();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterApplyUpdates(Elrevia.Vcl.DBClient.TRemoteEvent Value) => base.set_AfterApplyUpdates(Value);

        public event Elrevia.Vcl.DBClient.TRemoteEvent AfterApplyUpdates
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterApplyUpdates += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterApplyUpdates -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Elrevia.Vcl.DBClient.TRemoteEvent get_BeforeGetRecords() => base.get_BeforeGetRecords();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeGetRecords(Elrevia.Vcl.DBClient.TRemoteEvent Value) => base.set_BeforeGetRecords(Value);

        public event Elrevia.Vcl.DBClient.TRemoteEvent BeforeGetRecords
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeGetRecords += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeGetRecords -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Elrevia.Vcl.DBClient.TRemoteEvent get_AfterGetRecords() => base.get_AfterGetRecords();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterGetRecords(Elrevia.Vcl.DBClient.TRemoteEvent Value) => base.set_AfterGetRecords(Value);

        public event Elrevia.Vcl.DBClient.TRemoteEvent AfterGetRecords
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterGetRecords += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterGetRecords -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Elrevia.Vcl.DBClient.TRemoteEvent get_BeforeRowRequest() => base.get_BeforeRowRequest();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeRowRequest(Elrevia.Vcl.DBClient.TRemoteEvent Value) => base.set_BeforeRowRequest(Value);

        public event Elrevia.Vcl.DBClient.TRemoteEvent BeforeRowRequest
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeRowRequest += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeRowRequest -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Elrevia.Vcl.DBClient.TRemoteEvent get_AfterRowRequest() => base.get_AfterRowRequest();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterRowRequest(Elrevia.Vcl.DBClient.TRemoteEvent Value) => base.set_AfterRowRequest(Value);

        public event Elrevia.Vcl.DBClient.TRemoteEvent AfterRowRequest
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterRowRequest += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterRowRequest -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Elrevia.Vcl.DBClient.TRemoteEvent get_BeforeExecute() => base.get_BeforeExecute();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeExecute(Elrevia.Vcl.DBClient.TRemoteEvent Value) => base.set_BeforeExecute(Value);

        public event Elrevia.Vcl.DBClient.TRemoteEvent BeforeExecute
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeExecute += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeExecute -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Elrevia.Vcl.DBClient.TRemoteEvent get_AfterExecute() => base.get_AfterExecute();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterExecute(Elrevia.Vcl.DBClient.TRemoteEvent Value) => base.set_AfterExecute(Value);

        public event Elrevia.Vcl.DBClient.TRemoteEvent AfterExecute
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterExecute += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterExecute -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Elrevia.Vcl.DBClient.TRemoteEvent get_BeforeGetParams() => base.get_BeforeGetParams();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_BeforeGetParams(Elrevia.Vcl.DBClient.TRemoteEvent Value) => base.set_BeforeGetParams(Value);

        public event Elrevia.Vcl.DBClient.TRemoteEvent BeforeGetParams
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.BeforeGetParams += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.BeforeGetParams -= value;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public Elrevia.Vcl.DBClient.TRemoteEvent get_AfterGetParams() => base.get_AfterGetParams();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_AfterGetParams(Elrevia.Vcl.DBClient.TRemoteEvent Value) => base.set_AfterGetParams(Value);

        public event Elrevia.Vcl.DBClient.TRemoteEvent AfterGetParams
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                base.AfterGetParams += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.AfterGetParams -= value;
            }
        }

        /// <summary>
        /// OnGetTableName is stored in this class, not in the base, and holds one handler. Adding
        /// replaces the previous handler instead of combining with it. Removing clears the slot
        /// only when given the very delegate stored and otherwise does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TGetTableNameEvent get_OnGetTableName() => FGetTableName;

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnGetTableName(TGetTableNameEvent Value) => FGetTableName = Value;

        public event TGetTableNameEvent OnGetTableName
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_OnGetTableName(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                // Reference comparison: a different delegate instance, even one for the same
                // method, leaves the handler in place.
                if ((object)get_OnGetTableName() == (object)value)
                {
                    set_OnGetTableName(null);
                }
            }
        }

        /// <summary>
        /// Same single-slot scheme for the handler that DoGetProviderAttributes calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TGetDSProps get_OnGetDataSetProperties() => FGetDSProps;

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnGetDataSetProperties(TGetDSProps Value) => FGetDSProps = Value;

        public event TGetDSProps OnGetDataSetProperties
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                set_OnGetDataSetProperties(value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                if ((object)get_OnGetDataSetProperties() == (object)value)
                {
                    set_OnGetDataSetProperties(null);
                }
            }
        }

        /// <summary>
        /// Forces the static constructor of Unit to run before TDataSetProvider is first used.
        /// </summary>
        static TDataSetProvider()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        /// <summary>
        /// Collects the fields that identify a record under UpdateMode. Byte, varbyte, blob and
        /// object fields are never included. upWhereAll takes fields flagged pfInWhere,
        /// upWhereChanged takes key fields plus fields whose NewValue is not clear, upWhereKeyOnly
        /// takes only pfInKey fields, and other modes add nothing. Example: under upWhereChanged,
        /// an ID flagged pfInKey, a Name with a new value and an unchanged Price yield ID and Name.
        /// </summary>
        private static void AddWhereFields(Elrevia.Vcl.Db.TDataSet DataSet, Elrevia.Vcl.Db.TUpdateMode UpdateMode, Elrevia.Vcl.Classes.TList List)
        {
            int i;
            Elrevia.Vcl.Db.TField Field;
            for (i = 0; i <= DataSet.FieldCount - 1; i++)
            {
                Field = DataSet.Fields[i];
                Elrevia.Vcl.Db.TFieldType FieldType = Field.DataType;
                if (FieldType == Elrevia.Vcl.Db.TFieldType.ftBytes || FieldType == Elrevia.Vcl.Db.TFieldType.ftVarBytes)
                {
                    continue;
                }
                if (((object)Elrevia.Delphi.System.Unit.bgf(Field) as Elrevia.Vcl.Db.TField.TFieldClass).IsBlob() || (object)Field.DataSet.Fields[i] is Elrevia.Vcl.Db.TObjectField)
                {
                    continue;
                }
                switch (UpdateMode)
                {
                    case Elrevia.Vcl.Db.TUpdateMode.upWhereAll:
                        if ((Field.ProviderFlags & Elrevia.Vcl.Db.TProviderFlags.pfInWhere) != 0)
                        {
                            List.Add(Field.DataSet.Fields[i]);
                        }
                        break;
                    case Elrevia.Vcl.Db.TUpdateMode.upWhereChanged:
                        // A clear NewValue marks a field the delta did not change.
                        if ((Field.ProviderFlags & Elrevia.Vcl.Db.TProviderFlags.pfInKey) != 0 || !Elrevia.Vcl.Variants.Unit.VarIsClear(Field.NewValue))
                        {
                            List.Add(Field.DataSet.Fields[i]);
                        }
                        break;
                    case Elrevia.Vcl.Db.TUpdateMode.upWhereKeyOnly:
                        if ((Field.ProviderFlags & Elrevia.Vcl.Db.TProviderFlags.pfInKey) != 0)
                        {
                            List.Add(Field.DataSet.Fields[i]);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Builds one attribute from a variant array read relative to its low bound: element Low is
        /// the name, Low+1 the value and Low+2 the include-in-delta flag. Bounds 1..3 therefore
        /// read positions 1, 2 and 3. DoGetProviderAttributes checks the length before calling.
        /// </summary>
        private static void AddAttribute([Elrevia.Vcl.Variants.Variant] object V, Elrevia.Vcl.Classes.TList List)
        {
            int Low = Elrevia.Vcl.Variants.Unit.VarArrayLowBound(V, 1);
            Elrevia.Vcl.Db.TPacketAttribute Attribute = new Elrevia.Vcl.Db.TPacketAttribute();
            Attribute.Name = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Elrevia.Vcl.Variants.VariantHelper.get_Items(V, new int[]{ Low }));
            Attribute.Value = Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(Elrevia.Vcl.Variants.VariantHelper.get_Items(V, new int[]{ Low + 1 }));
            Attribute.IncludeInDelta = Elrevia.Vcl.Variants.VariantHelper.op_Implicit(Elrevia.Vcl.Variants.VariantHelper.get_Items(V, new int[]{ Low + 2 }));
            List.Add((object)Attribute);
        }
    }
}
