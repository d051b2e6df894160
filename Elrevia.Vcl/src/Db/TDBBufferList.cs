/*
 * Allocates unmanaged blocks and ANSI, platform-default or UTF-16 string copies through Marshal,
 * and records each returned pointer in FList so Dispose can free whatever is still outstanding in
 * one pass. FreeHGlobal releases a single block early and drops it from the list so it is not
 * freed again. Disposed_ makes repeated Dispose calls do nothing.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Db {
	/// <summary>
	/// TDBBufferList keeps track of the unmanaged memory allocated through it
	/// and frees all of it when it is disposed.
	/// </summary>
	public class TDBBufferList : IDisposable {
		[CLSCompliantAttribute(false), ComVisibleAttribute(false)]
		public class BufferListMetaclass : DelphiClass {
			public static BufferListMetaclass Instance = new BufferListMetaclass();
			public BufferListMetaclass() {
				FInstanceTypeHandle = typeof(TDBBufferList).TypeHandle;
			}
			static BufferListMetaclass() {
				// Runs TDBBufferList's static initialisation before the metaclass is used.
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TDBBufferList).TypeHandle);
			}
			public virtual System.Object CreateInstance() {
				return new TDBBufferList();
			}
		}

		internal TList FList;
		protected internal Boolean Disposed_ = false;

		/// <summary>
		/// Frees each recorded pointer and then the list itself. FreeAndNil takes an object by
		/// reference, hence the local, and the null check lets a second call pass.
		/// </summary>
		protected void FreeList() {
			if (FList != null) {
				for (Int32 i = 0, last = FList.Count - 1; i <= last; i++) {
					System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)FList[i]);
				}
				object list = FList;
				SysUtils.Unit.FreeAndNil(ref list);
				FList = list as TList;
			}
		}

		public TDBBufferList() : base() {
			FList = new TList();
		}

		public virtual void Dispose() {
			if (!Disposed_) {
				FreeList();
				GC.SuppressFinalize(this);
				Disposed_ = true;
			}
		}

		public IntPtr AllocHGlobal(Int32 Size) {
			IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(Size);
			// Recorded so that Dispose frees the block if the caller never does.
			FList.Add(ptr);
			return ptr;
		}

		public void FreeHGlobal(IntPtr Ptr) {
			System.Runtime.InteropServices.Marshal.FreeHGlobal(Ptr);
			FList.Remove(Ptr);
		}

		public IntPtr StringToHGlobalAnsi(String S) {
			IntPtr ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(S);
			FList.Add(ptr);
			return ptr;
		}

		public IntPtr StringToHGlobalAuto(String S) {
			IntPtr ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalAuto(S);
			FList.Add(ptr);
			return ptr;
		}

		public IntPtr StringToHGlobalUni(String S) {
			IntPtr ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(S);
			FList.Add(ptr);
			return ptr;
		}
	}
}
