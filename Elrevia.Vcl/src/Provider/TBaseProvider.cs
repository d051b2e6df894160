/*
 * Turns record requests into data packets and passes row requests and update batches to a
 * resolver. InternalGetRecords asks CreateDataPacket for a packet, which in this base class is a
 * Null packet with zero records. DoOnGetData then lets an OnGetData handler edit that packet
 * through a reusable TPacketDataSet, and the merged data replaces the packet only when the handler
 * changed something. Row requests and deltas go to a resolver that CheckResolver creates on first
 * use through CreateResolver, which subclasses override to supply one. Each event property holds a
 * single handler rather than a chain.
 */
using System;
using Elrevia.Vcl;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.DBClient;
using System.ComponentModel;

namespace Elrevia.Vcl.Provider
{
	public class TBaseProvider : TCustomProvider
	{
		/// <summary>
		/// Scratch dataset shared by successive DoOnGetData calls; it is created on first use with
		/// this provider as owner and emptied at the end of each call.
		/// </summary>
		internal TPacketDataSet FDataDS;
		internal Elrevia.Vcl.Db.TUpdateMode FUpdateMode;
		/// <summary>
		/// Created on demand by CheckResolver and released by FreeResolver or Dispose.
		/// </summary>
		internal TCustomResolver FResolver;
		internal TProviderDataEvent FOnGetData;
		internal TProviderDataEvent FOnUpdateData;
		internal TResolverErrorEvent FOnUpdateError;
		internal TBeforeUpdateRecordEvent FBeforeUpdateRecord;
		internal TAfterUpdateRecordEvent FAfterUpdateRecord;
		internal TProviderOptions FProviderOptions;
		/// <summary>
		/// Builds the resolver only while the field is empty, so later calls reuse the same
		/// instance until FreeResolver clears it; if CreateResolver returns null, the next call
		/// tries again.
		/// </summary>
		protected internal void CheckResolver()
		{
			if (FResolver == null)
				FResolver = CreateResolver();
		}
		/// <summary>
		/// Factory hook for CheckResolver; the base class returns null.
		/// </summary>
		protected internal virtual TCustomResolver CreateResolver()
		{
			return null;
		}
		protected internal void FreeResolver()
		{
			FResolver.Free();
			// Clearing the field makes the next CheckResolver build a fresh resolver.
			FResolver = null;
		}
		/// <summary>
		/// Base packet: zero records and a Null variant; subclasses fill RecsOut and Data according
		/// to the request options PacketOpts and the provider options ProvOpts.
		/// </summary>
		protected internal virtual void CreateDataPacket(TGetRecordOptions PacketOpts, TProviderOptions ProvOpts, ref int RecsOut, [Elrevia.Vcl.Variants.OleVariant] ref object Data)
		{
			RecsOut = 0;
			Data = Elrevia.Vcl.Variants.OleVariantHelper.op_Implicit(Elrevia.Vcl.Variants.Unit.Null());
		}
		/// <summary>
		/// Does nothing unless an OnGetData handler is set. The packet is appended to the scratch
		/// dataset and the handler edits it there. If the change count is above zero, the change
		/// log is merged so the edits become the base data, and that data is returned; otherwise
		/// Data is left as it came in.
		/// </summary>
		protected internal void DoOnGetData([Elrevia.Vcl.Variants.OleVariant] ref object Data)
		{
			if (get_OnGetData() != null)
			{
				if (FDataDS == null)
					FDataDS = new TPacketDataSet(this);
				else
					FDataDS.StreamMetaData = false;
				FDataDS.AppendData(Data, false);
				get_OnGetData().Invoke(this, FDataDS);
				if (FDataDS.ChangeCount > 0)
				{
					FDataDS.MergeChangeLog();
					Data = FDataDS.Data;
				}
				// Emptying the scratch dataset keeps rows from carrying over into the next call.
				FDataDS.EmptyDataSet();
			}
		}
		protected internal void DoOnUpdateData(TPacketDataSet Delta)
		{
			if (FOnUpdateData != null)
			{
				// With change logging off, edits the handler makes to the delta change its records
				// in place instead of being logged as further changes.
				Delta.LogChanges = false;
				FOnUpdateData.Invoke(this, Delta);
			}
		}
		/// <summary>
		/// Empty hook; subclasses position Source on the record that Delta describes.
		/// </summary>
		protected internal virtual void LocateRecord(Elrevia.Vcl.Db.TDataSet Source, Elrevia.Vcl.Db.TDataSet Delta)
		{
		}
		/// <summary>
		/// Empty hook for writing Delta values into Source; BlobsOnly and KeyOnly narrow which
		/// fields are written.
		/// </summary>
		protected internal virtual void UpdateRecord(Elrevia.Vcl.Db.TDataSet Source, Elrevia.Vcl.Db.TDataSet Delta, bool BlobsOnly, bool KeyOnly)
		{
		}
		/// <summary>
		/// Empty hook for fetching detail data for the record in Delta.
		/// </summary>
		protected internal virtual void FetchDetails(Elrevia.Vcl.Db.TDataSet Source, Elrevia.Vcl.Db.TDataSet Delta)
		{
		}
		[return: Elrevia.Vcl.Variants.OleVariant]
		protected internal override object InternalRowRequest([System.Runtime.InteropServices.In] [Elrevia.Vcl.Variants.OleVariant] object Row, TFetchOptions RequestType)
		{
			// Makes sure a resolver exists before the request is forwarded to it.
			CheckResolver();
			return Resolver.RowRequest(Row, RequestType);
		}
		[return: Elrevia.Vcl.Variants.OleVariant]
		protected internal override object InternalApplyUpdates([System.Runtime.InteropServices.In] [Elrevia.Vcl.Variants.OleVariant] object Delta, int MaxErrors, out int ErrorCount)
		{
			// Read-only providers raise a database error before any resolver is created, so no
			// part of the delta is applied.
			if ((Options & TProviderOptions.poReadOnly) != 0)
				Elrevia.Vcl.Db.Unit.DatabaseError(Elrevia.Delphi.System.Unit.LoadResourceString(typeof(Elrevia.Vcl.MidConst.Unit), "Elrevia.Vcl.MidConst:SReadOnlyProvider"), null);
			CheckResolver();
			return Resolver.ApplyUpdates(Delta, MaxErrors, out ErrorCount);
		}
		[return: Elrevia.Vcl.Variants.OleVariant]
		protected internal override object InternalGetRecords(int Count, out int RecsOut, TGetRecordOptions Options, [System.Runtime.InteropServices.In] string CommandText, [Elrevia.Vcl.Variants.OleVariant] ref object Params)
		{
			// A request for zero records counts as a metadata request: with Count = 0 and empty
			// Options, grMetaData is added and RecsOut starts at 0.
			if (Count == 0)
				Options |= TGetRecordOptions.grMetaData;
			// RecsOut starts at the requested count; CreateDataPacket may overwrite it with the
			// number actually packed.
			RecsOut = Count;
			object data = null;
			// this.Options is the provider's Options property, because the parameter of the same
			// name holds the per-request options.
			CreateDataPacket(Options, this.Options, ref RecsOut, ref data);
			DoOnGetData(ref data);
			return data;
		}
		public TBaseProvider(Component AOwner) : base(AOwner)
		{
			FProviderOptions = TProviderOptions.poUseQuoteChar;
		}
		/// <summary>
		/// The Disposed_ guard makes repeat calls do nothing. The resolver goes through an object
		/// local because FreeAndNil takes a ref object, and the field is then set from that local.
		/// </summary>
		public override void Dispose()
		{
			if (!Disposed_)
			{
				object resolver = FResolver;
				Elrevia.Vcl.SysUtils.Unit.FreeAndNil(ref resolver);
				FResolver = resolver as TCustomResolver;
				base.Dispose();
				Disposed_ = true;
			}
		}
		[BrowsableAttribute(false)]
		public TCustomResolver Resolver
		{
			get { return FResolver; }
		}
		[BrowsableAttribute(false)]
		public TProviderOptions Options
		{
			get { return FProviderOptions; }
			set { FProviderOptions = value; }
		}
		[BrowsableAttribute(false)]
		public Elrevia.Vcl.Db.TUpdateMode UpdateMode
		{
			get { return FUpdateMode; }
			set { FUpdateMode = value; }
		}
		/// <summary>
		/// Synchronized instance methods lock on this provider. These accessors only pass through
		/// to the base event.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public TDataRequestEvent get_OnDataRequest()
		{
			return base.get_OnDataRequest();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void set_OnDataRequest(TDataRequestEvent Value)
		{
			base.set_OnDataRequest(Value);
		}
		[BrowsableAttribute(false)]
		public event TDataRequestEvent OnDataRequest
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { base.OnDataRequest += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { base.OnDataRequest -= value; }
		}
		/// <summary>
		/// The accessors below store a single delegate in their field.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public TProviderDataEvent get_OnGetData()
		{
			return FOnGetData;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void set_OnGetData(TProviderDataEvent Value)
		{
			FOnGetData = Value;
		}
		/// <summary>
		/// Adding replaces any stored handler instead of combining with it. Removing clears only
		/// the delegate that is stored: after adding A and then B, only B is kept, and removing A
		/// leaves B in place.
		/// </summary>
		[BrowsableAttribute(false)]
		public event TProviderDataEvent OnGetData
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { set_OnGetData(value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if (get_OnGetData() == value)
					set_OnGetData(null);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public TProviderDataEvent get_OnUpdateData()
		{
			return FOnUpdateData;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void set_OnUpdateData(TProviderDataEvent Value)
		{
			FOnUpdateData = Value;
		}
		[BrowsableAttribute(false)]
		public event TProviderDataEvent OnUpdateData
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { set_OnUpdateData(value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if (get_OnUpdateData() == value)
					set_OnUpdateData(null);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public TResolverErrorEvent get_OnUpdateError()
		{
			return FOnUpdateError;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void set_OnUpdateError(TResolverErrorEvent Value)
		{
			FOnUpdateError = Value;
		}
		[BrowsableAttribute(false)]
		public event TResolverErrorEvent OnUpdateError
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { set_OnUpdateError(value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if (get_OnUpdateError() == value)
					set_OnUpdateError(null);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public TBeforeUpdateRecordEvent get_BeforeUpdateRecord()
		{
			return FBeforeUpdateRecord;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void set_BeforeUpdateRecord(TBeforeUpdateRecordEvent Value)
		{
			FBeforeUpdateRecord = Value;
		}
		[BrowsableAttribute(false)]
		public event TBeforeUpdateRecordEvent BeforeUpdateRecord
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { set_BeforeUpdateRecord(value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if (get_BeforeUpdateRecord() == value)
					set_BeforeUpdateRecord(null);
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public TAfterUpdateRecordEvent get_AfterUpdateRecord()
		{
			return FAfterUpdateRecord;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void set_AfterUpdateRecord(TAfterUpdateRecordEvent Value)
		{
			FAfterUpdateRecord = Value;
		}
		[BrowsableAttribute(false)]
		public event TAfterUpdateRecordEvent AfterUpdateRecord
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { set_AfterUpdateRecord(value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				if (get_AfterUpdateRecord() == value)
					set_AfterUpdateRecord(null);
			}
		}
		[System.Runtime.InteropServices.ComVisibleAttribute(false)]
		[System.CLSCompliantAttribute(false)]
		public class ProviderFactory : TCustomProvider.CustomProviderFactory
		{
			public static TBaseProvider.ProviderFactory Instance;
			public ProviderFactory()
			{
				FInstanceTypeHandle = typeof(TBaseProvider).TypeHandle;
				FClassParent = TCustomProvider.CustomProviderFactory.Instance;
			}
			/// <summary>
			/// Creates the shared Instance and forces TBaseProvider's static constructor to run.
			/// </summary>
			static ProviderFactory()
			{
				Instance = new TBaseProvider.ProviderFactory();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TBaseProvider).TypeHandle);
			}
			public override object CreateInstance(Component AOwner)
			{
				return new TBaseProvider(AOwner);
			}
		}
	}
}
