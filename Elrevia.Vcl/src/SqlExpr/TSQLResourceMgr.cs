using System;
using System.Collections.Generic;
using Elrevia.Delphi.System;
using Elrevia.Vcl.DBXpress;

namespace Elrevia.Vcl.SqlExpr {
	/// <remarks>
	/// TSQLResourceMgr keeps the driver modules, connections, commands and trace callbacks that are
	/// in use, so a module is freed only by its last user and a callback handed to the driver stays
	/// alive while the driver may call it; whatever is left is released when the unit finalizes.
	/// </remarks>
	public class TSQLResourceMgr : IDisposable {
		internal readonly Dictionary<int, int> FModules = new Dictionary<int, int>();
		internal readonly List<IntPtr> FConnections = new List<IntPtr>();
		internal readonly List<IntPtr> FCommands = new List<IntPtr>();
		internal readonly Dictionary<IntPtr, TSQLCallbackEvent> FCallbacks = new Dictionary<IntPtr, TSQLCallbackEvent>();

		public void AddModule(int Handle) {
			int Count;
			FModules.TryGetValue(Handle, out Count);
			FModules[Handle] = Count + 1;
		}

		/// <summary>
		/// The library is unloaded only when its last user frees it.
		/// </summary>
		public void FreeModule(int Handle) {
			int Count;
			if (!FModules.TryGetValue(Handle, out Count))
				return;
			if (Count > 1)
				FModules[Handle] = Count - 1;
			else {
				FModules.Remove(Handle);
				Elrevia.Vcl.Windows.Unit.FreeLibrary(Handle);
			}
		}

		public void AddConnection(IntPtr Connection) { FConnections.Add(Connection); }
		public void RemoveConnection(IntPtr Connection) { FConnections.Remove(Connection); }
		public void AddCommand(IntPtr Command) { FCommands.Add(Command); }
		public void RemoveCommand(IntPtr Command) { FCommands.Remove(Command); }
		public void AddCallback(IntPtr Connection, TSQLCallbackEvent Callback) { FCallbacks[Connection] = Callback; }
		public void RemoveCallback(IntPtr Connection) { FCallbacks.Remove(Connection); }

		/// <summary>
		/// Commands go before their connections. The modules stay loaded: the runtime may still
		/// hold wrappers of driver objects that call into them while it shuts down.
		/// </summary>
		public void Destroy() {
			foreach (IntPtr Command in FCommands.ToArray())
				Elrevia.Vcl.DBXpress.Unit.ISQLCommand_release(Command);
			FCommands.Clear();
			foreach (IntPtr Connection in FConnections.ToArray())
				Elrevia.Vcl.DBXpress.Unit.ISQLConnection_release(Connection);
			FConnections.Clear();
			FCallbacks.Clear();
			FModules.Clear();
		}

		public void Dispose() { Destroy(); }
	}
}
