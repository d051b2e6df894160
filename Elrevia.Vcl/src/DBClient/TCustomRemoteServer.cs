/*
 * Defines a remote-server connection component that hands out an IAppServer reference and lists
 * provider names. It also defines a reconcile-error exception that carries a context string and a
 * previous error code, and a broker that forwards connection state and server lookups to another
 * remote server. Each class has a nested factory whose static constructor builds a singleton and
 * points it at its parent class's factory, so the factories form a chain that mirrors the
 * inheritance. A TConnectionBroker holds its parent connection, asks to be notified when that
 * component is removed, and clears the reference then. A connect request that arrives while the
 * broker is loading is held until Loaded runs.
 */
using System;
using Elrevia.Delphi.System;
using Elrevia.Vcl.MidConst;
using Elrevia.Vcl.ComObj;
using Elrevia.Vcl.SysInit;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.WinTypes;
using Elrevia.Vcl.Variants;
using Elrevia.Vcl.Db;
using Elrevia.Vcl.Forms;
using Elrevia.Vcl.FmtBcd;
using Elrevia.Vcl.Midas;

namespace Elrevia.Vcl.DBClient
{
/* TCustomRemoteServer */

public class TCustomRemoteServer : TCustomConnection 
{
	//-------------------------------------------------------------------------
	[System.Runtime.InteropServices.ComVisible(false)]
	[System.CLSCompliant(false)]
	public class RemoteServerFactory : TCustomConnection.tt
	{
		/// <summary>
		/// Singleton set by the static constructor; ConnectionBrokerFactory uses it as its
		/// FClassParent.
		/// </summary>
		public static RemoteServerFactory Instance;


		public RemoteServerFactory() 
		{
			// Records which component type this factory creates and which factory sits above it in
			// the chain.
			FInstanceTypeHandle = typeof(TCustomRemoteServer).TypeHandle;
			FClassParent = TCustomConnection.tt.bbx;
		}


		static RemoteServerFactory()
		{
			Instance = new RemoteServerFactory();
			// Forcing TCustomRemoteServer's static constructor here in turn runs the DBClient
			// unit's class constructor, so unit setup happens before the factory creates anything.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TCustomRemoteServer).TypeHandle);
		}


		public override Object CreateInstance(System.ComponentModel.Component AOwner)
		{
			// Builds a plain TCustomRemoteServer owned by AOwner; ConnectionBrokerFactory
			// overrides this to build a broker instead.
			return new TCustomRemoteServer(AOwner);
		}


	}


	/// <summary>
	/// Written only through SetAppServer and returned as is by the base GetAppServer;
	/// TConnectionBroker overrides GetAppServer and never reads it.
	/// </summary>
	internal IAppServer FAppServer;
	/// <summary>
	/// Holds at most one handler, because the event accessors below replace the delegate rather
	/// than combine it.
	/// </summary>
	internal TGetUsernameEvent FOnGetUsername;


	static TCustomRemoteServer()
	{
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBClient.Unit).TypeHandle);
	}


	// protected methods
	protected internal virtual IAppServer GetAppServer()
	{
		// Returns null if SetAppServer was never called; the AppServer property reads through this
		// virtual.
		return FAppServer;
	}

	protected internal virtual void SetAppServer(IAppServer Value)
	{
		// The previous server reference is only replaced. Its COM wrapper is left alive, since
		// other holders of that reference may still use it.
		FAppServer = Value;
	}

	protected internal override void RegisterClient(Object Client, TConnectChangeEvent Event)
	{
		// Passes straight through to TCustomConnection; the override adds no behaviour of its own.
		base.RegisterClient(Client, Event);
	}

	protected internal override void UnRegisterClient(Object Client)
	{
		base.UnRegisterClient(Client);
	}

	/// <summary>
	/// Synchronized locks on the instance, so reads and writes of the handler don't interleave with
	/// the event accessors on the same object.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	protected internal TGetUsernameEvent get_OnGetUsername()
	{
		return FOnGetUsername;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	protected internal void set_OnGetUsername(TGetUsernameEvent Value)
	{
		FOnGetUsername = Value;
	}


	[System.ComponentModel.Browsable(false)]
	protected internal event TGetUsernameEvent OnGetUsername 
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add
		{
			// Assigns rather than combines: adding handler A and then handler B leaves only B.
			set_OnGetUsername(value);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove
		{
			// Clears the handler only when value is the stored delegate; removing A after B was
			// added leaves B in place.
			if ((object)get_OnGetUsername() == (object)value) set_OnGetUsername(null);
		}
	}




	// public methods
	public TCustomRemoteServer(System.ComponentModel.Component AOwner) : base(AOwner) 
	{
	}

	public virtual IAppServer GetServer()
	{
		// The base class has no server to give; TConnectionBroker overrides this to return its
		// parent's server.
		return null;
	}

	[return: OleVariant]
	public virtual Object GetServerList()
	{
		// An OLE Null variant stands for "no server list" in this base class.
		Object result = OleVariantHelper.op_Implicit(Elrevia.Vcl.Variants.Unit.Null());
		return result;
	}

	[System.ComponentModel.Browsable(false)]
	public IAppServer AppServer 
	{
		get
		{
			// Goes through the virtual GetAppServer, so on a broker with no Connection this raises
			// SNoParentConnection, which GetProviderNames then catches.
			return GetAppServer();
		}
	}

	public virtual void GetProviderNames(TGetStrProc Proc)
	{
		// Connecting happens outside the try block, so a failure to connect propagates to the
		// caller.
		Connected = true;
		Object Provids = null;
		{
			// Any exception from reading AppServer or from AS_GetProviderNames is caught and
			// handed to Elrevia.Delphi.System.Unit.bfr, which is then cleared; Provids stays null
			// and the loop below does not run.
			try
			{
				Provids = AppServer.AS_GetProviderNames();
			}
			catch(Exception _e_)
			{
				Object E = _e_ is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)_e_).WrappedException : _e_;
				Elrevia.Delphi.System.Unit.bfr = E;
				Elrevia.Delphi.System.Unit.bfr = null;
			}
		}
		// Only a one-dimensional variant array is walked; null, a scalar or a multi-dimensional
		// array ends the method without calling Proc.
		if (Elrevia.Vcl.Variants.Unit.VarIsArray(OleVariantHelper.op_Implicit(Provids)) && Elrevia.Vcl.Variants.Unit.VarArrayDimCount(OleVariantHelper.op_Implicit(Provids)) == 1)
		{
			Int32 lowBound = Elrevia.Vcl.Variants.Unit.VarArrayLowBound(OleVariantHelper.op_Implicit(Provids), 1);
			Int32 highBound = Elrevia.Vcl.Variants.Unit.VarArrayHighBound(OleVariantHelper.op_Implicit(Provids), 1);
			// Both bounds are inclusive: with a low bound of 0 and a high bound of 2, Proc is
			// called three times, for items 0, 1 and 2, each converted to Variant.
			for (Int32 I = lowBound; I <= highBound; I++)
			{
				Proc.Invoke(VariantHelper.op_Implicit(OleVariantHelper.get_Items(Provids, new Int32[] {I})));
			}
		}
	}


}



/* EReconcileError */

public class EReconcileError : EDBClient 
{
	//-------------------------------------------------------------------------
	[System.CLSCompliant(false)]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ReconcileErrorFactory : EDBClient.EDBClientClassInfo
	{
		/// <summary>
		/// Singleton for EReconcileError's factory, chained to EDBClientClassInfo.Instance15.
		/// </summary>
		public static ReconcileErrorFactory Instance16;


		public ReconcileErrorFactory() 
		{
			FInstanceTypeHandle = typeof(EReconcileError).TypeHandle;
			FClassParent = EDBClient.EDBClientClassInfo.Instance15;
		}


		static ReconcileErrorFactory()
		{
			Instance16 = new ReconcileErrorFactory();
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(EReconcileError).TypeHandle);
		}


		public virtual Object CreateInstance(String NativeError, String Context, System.UInt16 ErrorCode, System.UInt16 PreviousError)
		{
			// Takes the exception's four constructor arguments instead of an owner, and is a new
			// virtual method rather than an override of a component-style CreateInstance.
			return new EReconcileError(NativeError, Context, ErrorCode, PreviousError);
		}


	}


	/// <summary>
	/// Together with FPreviousError, set once in the constructor and exposed read-only through
	/// Context and PreviousError.
	/// </summary>
	internal String FContext;
	internal System.UInt16 FPreviousError;


	static EReconcileError()
	{
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBClient.Unit).TypeHandle);
	}


	// public methods
	public EReconcileError(String NativeError, String Context, System.UInt16 ErrorCode, System.UInt16 PreviousError) : base(NativeError, ErrorCode) 
	{
		// NativeError and ErrorCode are passed to EDBClient; only these two extra values are kept
		// here.
		this.FContext = Context;
		this.FPreviousError = PreviousError;
	}


	// published properties
	[System.ComponentModel.Browsable(false)]
	public String Context 
	{
		get
		{
			return FContext;
		}
	}

	[System.ComponentModel.Browsable(false)]
	public System.UInt16 PreviousError 
	{
		get
		{
			return FPreviousError;
		}
	}
}


/* TConnectionBroker */

public class TConnectionBroker : TCustomRemoteServer 
{
	//-------------------------------------------------------------------------
	[System.CLSCompliant(false)]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ConnectionBrokerFactory : TCustomRemoteServer.RemoteServerFactory
	{
		/// <summary>
		/// Chained to RemoteServerFactory.Instance, which in turn is chained to
		/// TCustomConnection.tt.bbx.
		/// </summary>
		public static ConnectionBrokerFactory Instance17;


		public ConnectionBrokerFactory() 
		{
			FInstanceTypeHandle = typeof(TConnectionBroker).TypeHandle;
			FClassParent = TCustomRemoteServer.RemoteServerFactory.Instance;
		}


		static ConnectionBrokerFactory()
		{
			Instance17 = new ConnectionBrokerFactory();
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TConnectionBroker).TypeHandle);
		}


		public override Object CreateInstance(System.ComponentModel.Component AOwner)
		{
			return new TConnectionBroker(AOwner);
		}


	}


	/// <summary>
	/// Parent server that the broker delegates to; SetConnection rejects both the broker itself and
	/// any other TConnectionBroker.
	/// </summary>
	internal TCustomRemoteServer FConnection;
	/// <summary>
	/// Set when SetConnected is called during loading; Loaded then connects.
	/// </summary>
	internal bool FStreamedConnected;


	static TConnectionBroker()
	{
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.DBClient.Unit).TypeHandle);
	}


	// private methods
	internal void SetConnection(TCustomRemoteServer Value)
	{
		// Assigning the current value again does nothing.
		if (!System.Object.Equals(FConnection, Value))
		{
			// Both checks run before FConnection changes, so a rejected value leaves the previous
			// connection in place.
			if (System.Object.Equals(Value, this)) throw new Exception(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.MidConst.Unit), "Elrevia.Vcl.MidConst:SNoCircularConnection"));
			if ((Value != null) && (Value is TConnectionBroker)) throw new Exception(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.MidConst.Unit), "Elrevia.Vcl.MidConst:SNoConnectToBroker"));
			FConnection = Value;
			// Registers for a free notification so that Notification can null Connection when this
			// parent is removed.
			if (Value != null) TComponentHelper.FreeNotification(Value, this);
		}
	}


	// protected methods
	protected internal override IAppServer GetAppServer()
	{
		// On a broker, the server always comes from the parent and never from FAppServer; having
		// no parent is an error here, whereas GetServer returns null.
		if (Connection == null) throw new Exception(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.MidConst.Unit), "Elrevia.Vcl.MidConst:SNoParentConnection"));
		else return Connection.GetServer();
	}


	protected internal override bool GetConnected()
	{
		bool result = base.GetConnected();
		// When there is a parent, its state replaces the broker's own inherited state.
		if (Connection != null) result = Connection.Connected;
		return result;
	}


	protected internal override void Loaded()
	{
		base.Loaded();
		// The base Loaded runs first, then any connect that was deferred while streaming.
		if (FStreamedConnected) SetConnected(true);
	}


	protected internal override void Notification(System.ComponentModel.Component AComponent, TOperation Operation)
	{
		base.Notification(AComponent, Operation);
		// Clearing Connection on removal means later GetServer calls return null and GetAppServer
		// raises SNoParentConnection.
		if (Operation == TOperation.opRemove)
			if (System.Object.Equals(AComponent, FConnection)) Connection = null;
	}


	protected internal override void SetConnected(bool Value)
	{
		// While loading, only the flag is set and Value is not looked at; nothing connects until
		// Loaded.
		if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) != 0) FStreamedConnected = true;
		else
		{
			// Connecting without a parent fails before any state changes; disconnecting without a
			// parent is allowed.
			if (Value && (Connection == null)) throw new Exception(Elrevia.Delphi.System.Unit.bft(typeof(Elrevia.Vcl.MidConst.Unit), "Elrevia.Vcl.MidConst:SConnectionMissing"));
			FStreamedConnected = false;
			// The broker's own state changes first, then the same value is pushed to the parent,
			// so disconnecting the broker also disconnects its parent.
			base.SetConnected(Value);
			if (Connection != null) Connection.Connected = Value;
		}
	}


	// public methods
	public TConnectionBroker(System.ComponentModel.Component AOwner) : base(AOwner) 
	{
	}

	public override IAppServer GetServer()
	{
		// Returns null when there is no parent, unlike GetAppServer, which raises an exception.
		if (Connection != null) return Connection.GetServer();
		else return null;
	}


	// published properties
	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.DefaultValue((short)0)]
	public bool Connected 
	{
		get
		{
			// Reads go through the GetConnected override above, so a broker with a parent reports
			// the parent's state.
			return base.Connected;
		}
		set
		{
			base.Connected = value;
		}
	}

	[System.ComponentModel.Browsable(true)]
	public TCustomRemoteServer Connection 
	{
		get
		{
			return FConnection;
		}
		set
		{
			// Routed through SetConnection so the self and broker checks and the free notification
			// apply to every assignment.
			SetConnection(value);
		}
	}

	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.DefaultValue((short)0)]
	public bool LoginPrompt 
	{
		get
		{
			// Re-declared only to make the inherited login-prompt setting browsable on the broker.
			return base.LoginPrompt;
		}
		set
		{
			base.LoginPrompt = value;
		}
	}

	//-------------------------------------------------------------------------
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public new TNotifyEvent get_AfterConnect()
	{
		// This get_/set_ pair and the ones below re-declare the inherited connection events with
		// new so they are public on the broker; each one forwards to the base member without
		// change.
		return base.get_AfterConnect();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public new void set_AfterConnect(TNotifyEvent Value)
	{
		base.set_AfterConnect(Value);
	}

	public new event TNotifyEvent AfterConnect 
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add
		{
			base.AfterConnect += value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove
		{
			base.AfterConnect -= value;
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public new TNotifyEvent get_AfterDisconnect()
	{
		return base.get_AfterDisconnect();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public new void set_AfterDisconnect(TNotifyEvent Value)
	{
		base.set_AfterDisconnect(Value);
	}

	public new event TNotifyEvent AfterDisconnect 
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add
		{
			base.AfterDisconnect += value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove
		{
			base.AfterDisconnect -= value;
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public new TNotifyEvent get_BeforeConnect()
	{
		return base.get_BeforeConnect();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public new void set_BeforeConnect(TNotifyEvent Value)
	{
		base.set_BeforeConnect(Value);
	}

	public new event TNotifyEvent BeforeConnect 
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add
		{
			base.BeforeConnect += value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove
		{
			base.BeforeConnect -= value;
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public new TNotifyEvent get_BeforeDisconnect()
	{
		return base.get_BeforeDisconnect();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public new void set_BeforeDisconnect(TNotifyEvent Value)
	{
		base.set_BeforeDisconnect(Value);
	}

	public new event TNotifyEvent BeforeDisconnect 
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add
		{
			base.BeforeDisconnect += value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove
		{
			base.BeforeDisconnect -= value;
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public new TGetUsernameEvent get_OnGetUsername()
	{
		return base.get_OnGetUsername();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public new void set_OnGetUsername(TGetUsernameEvent Value)
	{
		base.set_OnGetUsername(Value);
	}

	public new event TGetUsernameEvent OnGetUsername 
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add
		{
			// The base add replaces the stored handler, so a broker keeps only the last
			// OnGetUsername handler added.
			base.OnGetUsername += value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove
		{
			base.OnGetUsername -= value;
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public new TLoginEvent get_OnLogin()
	{
		return base.get_OnLogin();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	public new void set_OnLogin(TLoginEvent Value)
	{
		base.set_OnLogin(Value);
	}

	public new event TLoginEvent OnLogin 
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add
		{
			// Forwards to the inherited OnLogin event; whether handlers combine depends on
			// TCustomConnection.
			base.OnLogin += value;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove
		{
			base.OnLogin -= value;
		}
	}
}


}
