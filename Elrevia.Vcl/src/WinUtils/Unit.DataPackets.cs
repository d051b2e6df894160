namespace Elrevia.Vcl.WinUtils {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Native buffers of structures (the client dataset's field descriptors) and the status check of
    /// the SafeArray calls that carry data packets.
    /// </summary>
    public partial class Unit {
        /// <summary>Raises the error for a failed SafeArray call (a negative HRESULT).</summary>
        public static void SafeArrayCheck(int AResult) {
            if (AResult < 0) throw new ESafeArrayError(AResult, "", default(Elrevia.Delphi.System.xp));
        }

        /// <summary>
        /// Copies the structures of AArray one after another into a native buffer: Buffer when given,
        /// else a new one from AllocHGlobal that the caller frees.
        /// </summary>
        public static IntPtr ArrayToNativeBuf(Array AArray, IntPtr Buffer) {
            int Size = Marshal.SizeOf(AArray.GetType().GetElementType());
            if (Buffer == IntPtr.Zero) Buffer = Marshal.AllocHGlobal(global::System.Math.Max(1, Size * AArray.Length));
            for (int I = 0; I < AArray.Length; I++) Marshal.StructureToPtr(AArray.GetValue(I), IntPtr.Add(Buffer, I * Size), false);
            return Buffer;
        }

        /// <summary>Fills AArray from the structures laid one after another in Buffer and returns it.</summary>
        public static Array NativeBufToArray(IntPtr Buffer, Array AArray) {
            Type T = AArray.GetType().GetElementType();
            int Size = Marshal.SizeOf(T);
            for (int I = 0; I < AArray.Length; I++) AArray.SetValue(Marshal.PtrToStructure(IntPtr.Add(Buffer, I * Size), T), I);
            return AArray;
        }
    }
}
