// Stands in for the Windows API (kernel32 and advapi32: libraries, the last error, global memory,
// the registry; user32: the clipboard and the system metrics). LoadLibrary opens a shared library
// with dlopen: `NAME.dll` or `libNAME.so` beside the program, in any letter case; a module handle
// is a number in the table below (above 32, as Windows module handles are). Registry calls hand
// on to Microsoft.Win32.Registry. The clipboard belongs to the process; global memory blocks are
// numbers that map to unmanaged memory.
namespace Elrevia.Vcl.Windows
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Elrevia.Delphi.System;

    public partial class Unit
    {
        [DllImport("libdl.so.2")] static extern IntPtr dlopen(string file, int mode);
        [DllImport("libdl.so.2")] static extern IntPtr dlsym(IntPtr handle, string name);
        [DllImport("libdl.so.2")] static extern int dlclose(IntPtr handle);

        static readonly Dictionary<int, IntPtr> Modules = new Dictionary<int, IntPtr>();
        static readonly Dictionary<uint, RegistryKey> RegKeys = new Dictionary<uint, RegistryKey>();
        static readonly Dictionary<int, IntPtr> Blocks = new Dictionary<int, IntPtr>();
        static readonly Dictionary<int, int> BlockSizes = new Dictionary<int, int>();
        static readonly SortedDictionary<uint, int> ClipData = new SortedDictionary<uint, int>();
        static readonly List<string> ClipFormats = new List<string>();

        public static uint GetLastError() => LastError;

        /// <summary>
        /// The library file: the name as given when it exists, else `NAME.dll` or `libNAME.so` in the
        /// program's folder, in any letter case.
        /// </summary>
        static string LibraryFile(string Name)
        {
            if (File.Exists(Name)) return Path.GetFullPath(Name);
            string Base = Path.GetFileNameWithoutExtension(Name);
            string Dir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string F in Directory.GetFiles(Dir))
            {
                string N = Path.GetFileName(F);
                if (string.Equals(N, Path.GetFileName(Name), StringComparison.OrdinalIgnoreCase) || string.Equals(N, Base + ".dll", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(N, "lib" + Base + ".so", StringComparison.OrdinalIgnoreCase)) return F;
            }
            return Name;
        }

        public static int LoadLibrary(string lpLibFileName)
        {
            if (string.IsNullOrEmpty(lpLibFileName)) { LastError = 126; return 0; }
            IntPtr P = dlopen(LibraryFile(lpLibFileName.Replace('\\', '/')), 2);   // RTLD_NOW
            if (P == IntPtr.Zero) { LastError = 126; return 0; }                   // ERROR_MOD_NOT_FOUND
            lock (Modules)
            {
                foreach (KeyValuePair<int, IntPtr> M in Modules) if (M.Value == P) { dlclose(P); return M.Key; }
                int H = 0x1000 + Modules.Count;
                while (Modules.ContainsKey(H)) H++;
                Modules[H] = P;
                return H;
            }
        }

        public static IntPtr GetProcAddress(IntPtr hModule, string lpProcName)
        {
            IntPtr P;
            lock (Modules) if (!Modules.TryGetValue((int)(long)hModule, out P)) { LastError = 6; return IntPtr.Zero; }
            IntPtr R = dlsym(P, lpProcName);
            if (R == IntPtr.Zero) LastError = 127;                                   // ERROR_PROC_NOT_FOUND
            return R;
        }

        /// <summary>The module stays loaded (as Windows keeps a library with other users); the handle goes.</summary>
        public static LongBool FreeLibrary(int hLibModule)
        {
            IntPtr P;
            lock (Modules) if (!Modules.TryGetValue(hLibModule, out P)) return false; else Modules.Remove(hLibModule);
            // No dlclose: objects the library handed out may still be released by finalizers later.
            return true;
        }

        // ---- registry ----

        static RegistryKey KeyOf(uint hKey)
        {
            switch (hKey)
            {
                case 0x80000000: return Registry.ClassesRoot;
                case 0x80000001: return Registry.CurrentUser;
                case 0x80000002: return Registry.LocalMachine;
                case 0x80000003: return Registry.Users;
                case 0x80000005: return Registry.CurrentConfig;
            }
            RegistryKey K;
            lock (RegKeys) return RegKeys.TryGetValue(hKey, out K) ? K : null;
        }

        public static int RegOpenKeyEx(uint hKey, string lpSubKey, uint ulOptions, uint samDesired, ref uint phkResult)
        {
            RegistryKey K = KeyOf(hKey)?.OpenSubKey(lpSubKey ?? "", (samDesired & 0x20006) == 0x20006);
            if (K == null) return 2;                                                 // ERROR_FILE_NOT_FOUND
            lock (RegKeys) { phkResult = NewHandle(); RegKeys[phkResult] = K; }
            return 0;
        }

        public static int RegCloseKey(uint hKey)
        {
            RegistryKey K;
            lock (RegKeys) { if (!RegKeys.TryGetValue(hKey, out K)) return 6; RegKeys.Remove(hKey); }
            K.Close();
            return 0;
        }

        /// <summary>
        /// A value's type and data: strings as UTF-16 with the terminator, numbers as 4 or 8 bytes.
        /// Without a buffer only the type and size are given; a short buffer gives ERROR_MORE_DATA.
        /// </summary>
        public static int RegQueryValueEx(uint hKey, string lpValueName, IntPtr lpReserved, ref uint lpType, byte[] lpData, ref uint lpcbData)
        {
            RegistryKey K = KeyOf(hKey);
            object V = K?.GetValue(lpValueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
            if (V == null) return 2;
            RegistryValueKind Kind = K.GetValueKind(lpValueName);
            byte[] D = V is string ? Encoding.Unicode.GetBytes((string)V + "\0") : V is int ? BitConverter.GetBytes((int)V)
                : V is long ? BitConverter.GetBytes((long)V) : V is byte[] ? (byte[])V : V is string[] ? Encoding.Unicode.GetBytes(string.Join("\0", (string[])V) + "\0\0") : new byte[0];
            lpType = Kind == RegistryValueKind.String ? 1u : Kind == RegistryValueKind.ExpandString ? 2u : Kind == RegistryValueKind.Binary ? 3u
                : Kind == RegistryValueKind.DWord ? 4u : Kind == RegistryValueKind.MultiString ? 7u : Kind == RegistryValueKind.QWord ? 11u : 0u;
            uint Size = lpcbData;
            lpcbData = (uint)D.Length;
            if (lpData == null) return 0;
            if (Size < D.Length || lpData.Length < D.Length) return 234;             // ERROR_MORE_DATA
            Array.Copy(D, lpData, D.Length);
            return 0;
        }

        /// <summary>The default value of a key below hKey.</summary>
        public static int RegQueryValue(uint hKey, string lpSubKey, StringBuilder lpData, ref int lpcbData)
        {
            using (RegistryKey K = KeyOf(hKey)?.OpenSubKey(lpSubKey ?? ""))
            {
                string V = K?.GetValue("") as string;
                if (V == null) return 2;
                if (lpData != null)
                {
                    if (lpcbData < 2 * (V.Length + 1)) { lpcbData = 2 * (V.Length + 1); return 234; }
                    lpData.Length = 0;
                    lpData.Append(V);
                }
                lpcbData = 2 * (V.Length + 1);
                return 0;
            }
        }

        // ---- global memory ----

        public static int GlobalAlloc(uint uFlags, uint dwBytes)
        {
            IntPtr P = Marshal.AllocHGlobal((int)global::System.Math.Max(dwBytes, 1));
            if ((uFlags & 0x40) != 0) for (int I = 0; I < dwBytes; I++) Marshal.WriteByte(P, I, 0);   // GMEM_ZEROINIT
            lock (Blocks) { int H = (int)NewHandle(); Blocks[H] = P; BlockSizes[H] = (int)dwBytes; return H; }
        }

        public static IntPtr GlobalLock(int hMem) { IntPtr P; lock (Blocks) return Blocks.TryGetValue(hMem, out P) ? P : IntPtr.Zero; }

        public static LongBool GlobalUnlock(int hMem) => false;

        public static uint GlobalSize(int hMem) { int S; lock (Blocks) return BlockSizes.TryGetValue(hMem, out S) ? (uint)S : 0; }

        public static int GlobalFree(int hMem)
        {
            IntPtr P;
            lock (Blocks) { if (!Blocks.TryGetValue(hMem, out P)) return hMem; Blocks.Remove(hMem); BlockSizes.Remove(hMem); }
            Marshal.FreeHGlobal(P);
            return 0;
        }

        // ---- clipboard: the data set are global memory blocks, kept for the process ----

        static uint ClipOwner;
        static bool ClipOpen;

        public static uint RegisterClipboardFormat(string lpszFormat)
        {
            lock (ClipFormats)
            {
                int I = ClipFormats.FindIndex(F => string.Equals(F, lpszFormat, StringComparison.OrdinalIgnoreCase));
                if (I < 0) { ClipFormats.Add(lpszFormat); I = ClipFormats.Count - 1; }
                return (uint)(0xC000 + I);
            }
        }

        public static LongBool OpenClipboard([HWND] uint hWndNewOwner)
        {
            lock (ClipData) { if (ClipOpen) return false; ClipOpen = true; ClipOwner = hWndNewOwner; return true; }
        }

        public static LongBool CloseClipboard() { lock (ClipData) { bool Was = ClipOpen; ClipOpen = false; return Was; } }

        public static LongBool EmptyClipboard()
        {
            lock (ClipData)
            {
                if (!ClipOpen) return false;
                foreach (int H in ClipData.Values) GlobalFree(H);
                ClipData.Clear();
                return true;
            }
        }

        /// <summary>The clipboard takes over the block.</summary>
        public static int SetClipboardData(uint uFormat, int hMem)
        {
            lock (ClipData)
            {
                if (!ClipOpen) return 0;
                int Old;
                if (ClipData.TryGetValue(uFormat, out Old) && Old != hMem) GlobalFree(Old);
                ClipData[uFormat] = hMem;
                return hMem;
            }
        }

        public static int GetClipboardData(uint uFormat) { int H; lock (ClipData) return ClipData.TryGetValue(uFormat, out H) ? H : 0; }

        public static uint EnumClipboardFormats(uint format)
        {
            lock (ClipData) foreach (uint F in ClipData.Keys) if (F > format) return F;
            return 0;
        }

        public static int CountClipboardFormats() { lock (ClipData) return ClipData.Count; }

        public static LongBool IsClipboardFormatAvailable(uint format) { lock (ClipData) return ClipData.ContainsKey(format); }

        // ---- message box: a modal Windows Forms message box; only OK is offered (the answer is IDOK, 1) ----

        public const uint MB_OK = 0, MB_ICONSTOP = 0x10;

        public static int MessageBox([HWND] uint hWnd, string lpText, string lpCaption, uint uType)
        {
            System.Windows.Forms.MessageBox.Show(lpText, lpCaption, MessageBoxButtons.OK,
                (uType & MB_ICONSTOP) != 0 ? MessageBoxIcon.Error : MessageBoxIcon.None);
            return 1;
        }

        // ---- system metrics ----

        public static int GetSystemMetrics(int nIndex)
        {
            System.Drawing.Rectangle S = Screen.PrimaryScreen.Bounds;
            switch (nIndex)
            {
                case 0: case 16: case 78: return S.Width;                         // SM_CXSCREEN, SM_CXFULLSCREEN, SM_CXVIRTUALSCREEN
                case 1: case 17: case 79: return S.Height;                        // SM_CYSCREEN, SM_CYFULLSCREEN, SM_CYVIRTUALSCREEN
                case 2: case 21: return SystemInformation.VerticalScrollBarWidth;   // SM_CXVSCROLL, SM_CXHSCROLL
                case 3: case 20: return SystemInformation.HorizontalScrollBarHeight; // SM_CYHSCROLL, SM_CYVSCROLL
                case 4: return SystemInformation.CaptionHeight;                  // SM_CYCAPTION
                case 5: case 6: return 1;                                        // SM_CXBORDER, SM_CYBORDER
                case 7: case 8: return 3;                                        // SM_CXDLGFRAME, SM_CYDLGFRAME
                case 9: case 10: return SystemInformation.VerticalScrollBarThumbHeight;
                case 11: case 12: return 32;                                     // SM_CXICON, SM_CYICON
                case 13: case 14: return 32;                                     // SM_CXCURSOR, SM_CYCURSOR
                case 15: return SystemInformation.MenuHeight;                    // SM_CYMENU
                case 23: return SystemInformation.MouseButtonsSwapped ? 1 : 0;   // SM_SWAPBUTTON
                case 32: case 33: return 4;                                      // SM_CXFRAME, SM_CYFRAME
                case 36: case 37: return SystemInformation.DoubleClickSize.Width; // SM_CXDOUBLECLK
                case 45: case 46: return 2;                                      // SM_CXEDGE, SM_CYEDGE
                case 68: case 69: return SystemInformation.DragSize.Width;       // SM_CXDRAG, SM_CYDRAG
                case 75: return 1;                                               // SM_MOUSEWHEELPRESENT
                case 80: return Screen.AllScreens.Length;                        // SM_CMONITORS
            }
            return 0;
        }
    }
}
