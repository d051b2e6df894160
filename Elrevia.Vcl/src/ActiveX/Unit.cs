/*
 * Declares P/Invoke entry points for the OLE Automation SAFEARRAY functions in oleaut32.dll and
 * sets up this unit's static initialization. The static constructor forces the class constructors
 * of the Delphi System, Messages and Windows units to run, in that order, and then calls
 * InitializeActiveX, so any code touching this class sees those units already initialized.
 */
namespace Elrevia.Vcl.ActiveX {
    public class Unit {
        /// <summary>
        /// Each int in rgsabound is one field of a SAFEARRAYBOUND, so bounds go in pairs of element
        /// count then lower bound: a one-dimensional array of 10 elements starting at index 0 is
        /// SafeArrayCreate(vt, 1, 10, 0).
        /// </summary>
        [global::System.Runtime.InteropServices.DllImport("oleaut32.dll", EntryPoint = "SafeArrayCreate", CharSet = global::System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        public static extern global::System.IntPtr SafeArrayCreate(ushort vt, int cDims, [global::System.Runtime.InteropServices.In] params int[] rgsabound);

        [global::System.Runtime.InteropServices.DllImport("oleaut32.dll", EntryPoint = "SafeArrayDestroy", CharSet = global::System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        [return: Elrevia.Vcl.Windows.HRESULT()]
        public static extern int SafeArrayDestroy(global::System.IntPtr psa);

        [global::System.Runtime.InteropServices.DllImport("oleaut32.dll", EntryPoint = "SafeArrayGetUBound", CharSet = global::System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        [return: Elrevia.Vcl.Windows.HRESULT()]
        public static extern int SafeArrayGetUBound(global::System.IntPtr psa, int nDim, out int lUbound);

        /// <summary>
        /// SafeArrayAccessData locks the array and yields a pointer to its elements, so each
        /// successful call needs a matching SafeArrayUnaccessData before the array is passed to
        /// SafeArrayDestroy.
        /// </summary>
        [global::System.Runtime.InteropServices.DllImport("oleaut32.dll", EntryPoint = "SafeArrayAccessData", CharSet = global::System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        [return: Elrevia.Vcl.Windows.HRESULT()]
        public static extern int SafeArrayAccessData(global::System.IntPtr psa, out global::System.IntPtr pvData);

        [global::System.Runtime.InteropServices.DllImport("oleaut32.dll", EntryPoint = "SafeArrayUnaccessData", CharSet = global::System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        [return: Elrevia.Vcl.Windows.HRESULT()]
        public static extern int SafeArrayUnaccessData(global::System.IntPtr psa);

        static Unit() {
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Elrevia.Delphi.System.Unit).TypeHandle);
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Elrevia.Vcl.Messages.Unit).TypeHandle);
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Elrevia.Vcl.Windows.Unit).TypeHandle);
            InitializeActiveX();
        }
        public static void InitializeActiveX() {
        }
    }
}
