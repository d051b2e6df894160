using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysConst;
using Elrevia.Vcl.Windows;
using Elrevia.Vcl.Types;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Messages {
    /// <summary>
    /// Helpers that marshal managed data into unmanaged memory for SendMessage. Every buffer is
    /// freed in a finally block, so it is released even if the send throws.
    /// </summary>
    public partial class Unit {
        /// <summary>
        /// Unwrap TMessage() from a TMessageCracker
        /// </summary>
        public static TMessage UnwrapMessage(object Message) {
            // A cracker is replaced by the message it wraps. Anything that is neither a cracker
            // nor a TMessage gives null.
            if (Message is TMessageCracker) return ((TMessageCracker) Message).OriginalMessage;
            else return Message as TMessage;
        }

        /// <summary>
        /// Sends a message whose lParam points to an unmanaged copy of the given string.
        /// </summary>
        public static int SendTextMessage([Vcl.Windows.HWND] uint hWnd, uint Msg, int wParam, System.String lParam) {
            // The copy's character width follows Marshal.SystemDefaultCharSize, which must match
            // the receiving window's message charset.
            System.IntPtr lParamPtr = Marshal.StringToHGlobalAuto(lParam);

            try {
                // The pointer is cast to int for the call, so an address above the 32-bit range
                // does not fit the cast.
                return Windows.Unit.SendMessage(hWnd, Msg, wParam, lParamPtr);
            }
            finally {
                // The receiver may only read the string during the send. The buffer is freed as
                // soon as SendMessage returns.
                Marshal.FreeHGlobal(lParamPtr);
            }
        }

        /// <param name="ResultIsLen">If the result is a count of valid characters in lParam then set to true,
        /// otherwise result is BufferSize.</param>
        public static int SendGetTextMessage([Vcl.Windows.HWND] uint hWnd, uint Msg, int wParam, ref System.String lParam, int BufferSize = 1024, bool ResultIsLen = true) {
            int Result;
            // One extra character is allocated for the terminator. For example, 1024 characters at
            // 2 bytes each give 2050 bytes.
            System.IntPtr lParamPtr = Marshal.AllocHGlobal((BufferSize + 1) * Marshal.SystemDefaultCharSize); // Make space for the attached null string.
            
            try {
                // Sizes above short.MaxValue wrap when cast to short.
                Marshal.WriteInt16(lParamPtr, 0, ((short) BufferSize)); //The first word of the buffer specifies the maximum size, in TCHARs, of the string that can be copied to the buffer.
                Result = Windows.Unit.SendMessage(hWnd, Msg, wParam, lParamPtr);
                // The returned count becomes the read length. Without this, BufferSize characters
                // would be read, including whatever follows the text.
                if (ResultIsLen) BufferSize = Result;
                
				lParam = Marshal.PtrToStringAuto(lParamPtr, BufferSize);
            }
            finally {
                Marshal.FreeHGlobal(lParamPtr);
            }
			
			return Result;
		}

        /// <summary>
        /// VCL-like window message using a structure as parameter.
        /// </summary>
        public static int SendStructMessage([Vcl.Windows.HWND] uint Handle, uint Msg, int WParam, [In] object LParam) {
            // Marshal.SizeOf rejects null and types without a marshalable layout, and this happens
            // before any allocation.
            IntPtr DataStoragePtr = Marshal.AllocHGlobal(Marshal.SizeOf(LParam));
            try {
                // false means the new block is not treated as holding an old structure, because it
                // is freshly allocated.
                Marshal.StructureToPtr(LParam, DataStoragePtr, false);
                return Windows.Unit.SendMessage(Handle, Msg, WParam, DataStoragePtr);
            }
            finally {
                // Frees memory that the structure's reference fields hold, such as marshalled
                // strings, before the block itself is freed.
                Marshal.DestroyStructure(DataStoragePtr, LParam.GetType()); //avoid memleak
                Marshal.FreeHGlobal(DataStoragePtr);
            }
        }

        /// <summary>
        /// Returns the window's reply and replaces LParam with a new object read back from the
        /// buffer, of the same type as the one passed in.
        /// </summary>
        public static int SendGetStructMessage([Vcl.Windows.HWND] uint Handle, uint Msg, int WParam, ref object LParam, bool InitFromLParam = false) {
            int SizeOfLParamBufferStruct = Marshal.SizeOf(LParam);

            IntPtr DataStoragePtr = Marshal.AllocHGlobal(SizeOfLParamBufferStruct);
            try {
                // If the flag is off, the buffer holds unset memory until the window fills it.
                if (InitFromLParam) Marshal.StructureToPtr(LParam, DataStoragePtr, false);
                int Result = Windows.Unit.SendMessage(Handle, Msg, WParam, DataStoragePtr);

                LParam = Marshal.PtrToStructure(DataStoragePtr, LParam.GetType());
                return Result;
            }
            finally {
                // This runs on the replaced LParam, which has the same type, so the structure
                // layout used here is unchanged.
                if (InitFromLParam) Marshal.DestroyStructure(DataStoragePtr, LParam.GetType()); //avoid memleak
                Marshal.FreeHGlobal(DataStoragePtr);
            }
        }

        /// <summary>
        /// Dependent units are initialized in this order before local setup runs.
        /// </summary>
        static Unit() {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.System.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Windows.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Types.Unit).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.SysConst.Unit).TypeHandle);

            InitializeMessages();
        }

        public static void InitializeMessages() {
        }
    }
}
