/*
 * Wraps a timer message as TWMTimer. The timer ID is read and written through WParam, and the
 * callback pointer through LParam. The nested type-info class builds instances either empty or
 * from an existing TMessage.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Security.Permissions;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Delphi.Windows;
using Elrevia.Vcl.Messages;
namespace Elrevia.Vcl.Messages
{
	public class TWMTimer : TWMNoParams
	{
		/// <summary>
		/// The timer callback pointer is stored directly in LParam, and the setter writes it back
		/// there.
		/// </summary>
		protected internal IntPtr GetTimerProc() { return (IntPtr) LParam; }
		protected internal void SetTimerProc([In] IntPtr Value) { LParam = Value; }
		[Browsable(false)]
		public int TimerID { get { return GetWParam(); } [param: In] set { SetWParam(value); } }
		[Browsable(false)]
		public IntPtr TimerProc { get { return GetTimerProc(); } [param: In] set { SetTimerProc(value); } }
		static TWMTimer() { RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); }
		public TWMTimer(): base() {  }
		public TWMTimer([In] TMessage Message): base(Message) {  }
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class TWMTimerTypeInfo : TWMNoParams.TWMNoParamsTypeInfo
		{
			public static TWMTimer.TWMTimerTypeInfo DefaultInstance;
			/// <summary>
			/// Links to the TWMNoParams type-info as its parent class entry.
			/// </summary>
			public TWMTimerTypeInfo() { FInstanceTypeHandle = typeof(TWMTimer).TypeHandle; FClassParent = TWMNoParams.TWMNoParamsTypeInfo.DefaultInstance; }
			static TWMTimerTypeInfo() { DefaultInstance = new TWMTimer.TWMTimerTypeInfo();
			RuntimeHelpers.RunClassConstructor(typeof(TWMTimer).TypeHandle); }
			public override object CreateInstance() { return new TWMTimer(); }
			public override object CreateInstance(TMessage Message) { return new TWMTimer(Message); }
		}
	}
}
