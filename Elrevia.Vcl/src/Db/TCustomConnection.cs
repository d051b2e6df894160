/*
 * Connects and disconnects through the overridable DoConnect and DoDisconnect, running the Before
 * and After handlers around them and telling every registered client of the change. FClients and
 * FConnectEvents are parallel lists, so a client and its handler share an index, while FDataSets
 * keeps the datasets among the clients for GetDataSet and DataSetCount. While the component is
 * loading, SetConnected only records the wish, and Loaded acts on it afterwards. Dispose
 * disconnects before it empties the lists so that clients still hear the change.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.Db
{
	/// <summary>
	/// Base of the connection components: Connected opens and closes through DoConnect and
	/// DoDisconnect between the Before/After events, and the registered clients (datasets among
	/// them) hear of every change. A Connected read from a stream takes effect in Loaded.
	/// </summary>
	public class TCustomConnection : Component, IDisposable, IComponentService
	{
		/// <summary>
		/// Each entry matches the handler at the same index of FConnectEvents; RegisterClient and
		/// UnRegisterClient keep the two in step.
		/// </summary>
		internal TList FClients;
		internal TList FDataSets;
		internal TList FConnectEvents;
		internal bool FLoginPrompt;
		/// <summary>
		/// Connected as read during loading; Loaded opens the connection when it is true.
		/// </summary>
		internal bool FStreamedConnected;
		internal TNotifyEvent FAfterConnect;
		internal TNotifyEvent FAfterDisconnect;
		internal TNotifyEvent FBeforeConnect;
		internal TNotifyEvent FBeforeDisconnect;
		internal TLoginEvent FOnLogin;
		protected internal bool Disposed_;

		static TCustomConnection()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
		}

		public TCustomConnection(Component AOwner)
		{
			TComponentHelper.Create(this, AOwner);
			FClients = new TList();
			FDataSets = new TList();
			FConnectEvents = new TList();
		}

		public new virtual void Dispose()
		{
			if (!Disposed_)
			{
				// Set first so a second Dispose, or one reached again while disconnecting, does
				// nothing.
				Disposed_ = true;
				TComponentHelper.Destroying(this);
				// Disconnecting while clients are still registered lets them receive the
				// disconnect before the lists are cleared.
				if (GetConnected()) SetConnected(false);
				FClients.Clear();
				FDataSets.Clear();
				FConnectEvents.Clear();
				base.Dispose();
			}
		}

		/// <summary>
		/// Empty here; SetConnected calls it after BeforeConnect and before the clients are told.
		/// </summary>
		protected internal virtual void DoConnect()
		{
		}

		protected internal virtual void DoDisconnect()
		{
		}

		/// <summary>
		/// Always false in this class, so a disconnect request returns at once in SetConnected.
		/// </summary>
		protected internal virtual bool GetConnected() => false;

		/// <summary>
		/// While loading only the wish is kept; otherwise nothing happens when the state is already
		/// the one asked for.
		/// </summary>
		protected internal virtual void SetConnected(bool Value)
		{
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) != 0)
			{
				FStreamedConnected = Value;
				return;
			}
			if (Value == GetConnected()) return;
			if (Value)
			{
				FBeforeConnect?.Invoke(this);
				// If DoConnect raises, clients are not told and AfterConnect does not run.
				DoConnect();
				SendConnectEvent(true);
				FAfterConnect?.Invoke(this);
			}
			else
			{
				FBeforeDisconnect?.Invoke(this);
				// Clients are told before DoDisconnect, while the connection is still open.
				SendConnectEvent(false);
				DoDisconnect();
				FAfterDisconnect?.Invoke(this);
			}
		}

		/// <summary>
		/// Each client's own handler runs, and datasets also get deConnectChange.
		/// </summary>
		protected internal void SendConnectEvent(bool Connecting)
		{
			// The loop runs to FClients.Count and takes the handler from the same index of
			// FConnectEvents, so both lists must be the same length; a null handler is skipped.
			for (int I = 0; I < FClients.Count; I++)
			{
				TConnectChangeEvent Event = FConnectEvents[I] as TConnectChangeEvent;
				if (Event != null) Event(this, Connecting);
				if (FClients[I] is TDataSet DataSet) DataSet.DataEvent(TDataEvent.deConnectChange, Connecting);
			}
		}

		protected internal virtual void Loaded()
		{
			TComponentHelper.Loaded(this);
			// A streamed false needs no action, since nothing was opened while loading.
			if (FStreamedConnected) SetConnected(true);
		}

		protected internal virtual void Notification(Component AComponent, TOperation Operation)
		{
			TComponentHelper.Notification(this, AComponent, Operation);
		}

		protected internal virtual void RegisterClient(object Client, [DefaultParameterValue(null)] TConnectChangeEvent Event)
		{
			// A client registered twice appears twice and gets each event twice.
			if (Client is TDataSet) FDataSets.Add(Client);
			FClients.Add(Client);
			FConnectEvents.Add(Event);
		}

		protected internal virtual void UnRegisterClient(object Client)
		{
			if (Client is TDataSet) FDataSets.Remove(Client);
			// Only the first entry is removed, at one index in both lists; a client never
			// registered is ignored.
			int Index = FClients.IndexOf(Client);
			if (Index >= 0)
			{
				FClients.Delete(Index);
				FConnectEvents.Delete(Index);
			}
		}

		/// <summary>
		/// Index runs 0..DataSetCount-1 over the datasets only, not over all clients.
		/// </summary>
		protected internal TDataSet GetDataSet(int Index) => FDataSets[Index] as TDataSet;

		public void Open() => SetConnected(true);

		public void Close() => SetConnected(false);

		[Browsable(false)]
		public int DataSetCount => FDataSets.Count;

		[Browsable(false)]
		public bool Connected
		{
			get => GetConnected();
			set => SetConnected(value);
		}

		[DefaultValue(false)]
		public bool LoginPrompt
		{
			get => FLoginPrompt;
			set => FLoginPrompt = value;
		}

		public TNotifyEvent get_AfterConnect() => FAfterConnect;
		public void set_AfterConnect(TNotifyEvent Value) => FAfterConnect = Value;
		/// <summary>
		/// Each of these events holds a single handler: adding B after A leaves only B, and
		/// removing A then changes nothing.
		/// </summary>
		public event TNotifyEvent AfterConnect { add { set_AfterConnect(value); } remove { if (get_AfterConnect() == value) set_AfterConnect(null); } }

		public TNotifyEvent get_AfterDisconnect() => FAfterDisconnect;
		public void set_AfterDisconnect(TNotifyEvent Value) => FAfterDisconnect = Value;
		public event TNotifyEvent AfterDisconnect { add { set_AfterDisconnect(value); } remove { if (get_AfterDisconnect() == value) set_AfterDisconnect(null); } }

		public TNotifyEvent get_BeforeConnect() => FBeforeConnect;
		public void set_BeforeConnect(TNotifyEvent Value) => FBeforeConnect = Value;
		public event TNotifyEvent BeforeConnect { add { set_BeforeConnect(value); } remove { if (get_BeforeConnect() == value) set_BeforeConnect(null); } }

		public TNotifyEvent get_BeforeDisconnect() => FBeforeDisconnect;
		public void set_BeforeDisconnect(TNotifyEvent Value) => FBeforeDisconnect = Value;
		public event TNotifyEvent BeforeDisconnect { add { set_BeforeDisconnect(value); } remove { if (get_BeforeDisconnect() == value) set_BeforeDisconnect(null); } }

		public TLoginEvent get_OnLogin() => FOnLogin;
		public void set_OnLogin(TLoginEvent Value) => FOnLogin = Value;
		public event TLoginEvent OnLogin { add { set_OnLogin(value); } remove { if (get_OnLogin() == value) set_OnLogin(null); } }

		public string Name
		{
			get => TComponentHelper.get_Name(this);
			set => TComponentHelper.SetName(this, value);
		}

		void IComponentService.set_Name(string NewName) => TComponentHelper.SetName(this, NewName);
		bool IComponentService.UpdateAction(TBasicAction Action) => TComponentHelper.UpdateAction(this, Action);
		void IComponentService.SetParentComponent(Component Value) => TComponentHelper.SetParentComponent(this, Value);
		bool IComponentService.HasParent() => TComponentHelper.HasParent(this);
		Component IComponentService.GetParentComponent() => TComponentHelper.GetParentComponent(this);
		bool IComponentService.ExecuteAction(TBasicAction Action) => TComponentHelper.ExecuteAction(this, Action);
		void IComponentService.WriteState(TWriter Writer) => TComponentHelper.WriteState(this, Writer);
		void IComponentService.ValidateInsert(Component AComponent) => TComponentHelper.ValidateInsert(this, AComponent);
		void IComponentService.ValidateContainer(Component AComponent) => TComponentHelper.ValidateContainer(this, AComponent);
		void IComponentService.ValidateRename(Component AComponent, string CurName, string NewName) => TComponentHelper.ValidateRename(this, AComponent, CurName, NewName);
		void IComponentService.Updated() => TComponentHelper.Updated(this);
		void IComponentService.Updating() => TComponentHelper.Updating(this);
		void IComponentService.SetChildOrder(Component Child, int Order) => TComponentHelper.SetChildOrder(this, Child, Order);
		void IComponentService.SetName(string NewName) => TComponentHelper.SetName(this, NewName);
		void IComponentService.ReadState(TReader Reader) => TComponentHelper.ReadState(this, Reader);
		void IComponentService.PaletteCreated() => TComponentHelper.PaletteCreated(this);
		/// <summary>
		/// Notification and Loaded go to the virtual methods so overrides in descendants take
		/// effect; the other members go straight to TComponentHelper.
		/// </summary>
		void IComponentService.Notification(Component AComponent, TOperation Operation) => Notification(AComponent, Operation);
		void IComponentService.Loaded() => Loaded();
		Component IComponentService.GetChildParent() => TComponentHelper.GetChildParent(this);
		Component IComponentService.GetChildOwner() => TComponentHelper.GetChildOwner(this);
		void IComponentService.GetChildren(TGetChildProc Proc, Component Root) => TComponentHelper.GetChildren(this, Proc, Root);

		public void Free() { TObjectHelper.Free(this); }

		[CLSCompliant(false)]
		[ComVisible(false)]
		public class tt : DelphiClass
		{
			public static tt bbx;

			public tt()
			{
				FInstanceTypeHandle = typeof(TCustomConnection).TypeHandle;
			}

			static tt()
			{
				bbx = new tt();
				RuntimeHelpers.RunClassConstructor(typeof(TCustomConnection).TypeHandle);
			}

			/// <summary>
			/// Builds a TCustomConnection, whatever class a descendant reference stands for, unless
			/// overridden.
			/// </summary>
			public virtual object CreateInstance(Component AOwner) => new TCustomConnection(AOwner);
		}
	}
}
