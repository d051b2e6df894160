using System;
using System.Runtime.CompilerServices;
using System.Text;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Registry
{
    /// <summary>
    /// Access to the system registry through the operating-system functions (RegOpenKeyEx,
    /// RegQueryValueEx, RegCloseKey): a root key, one open key below it, and its values.
    /// </summary>
    public class TRegistry : IDisposable
    {
        internal uint FRootKey = 0x80000001;
        internal uint FCurrentKey;
        internal string FCurrentPath = "";
        internal uint FAccess = 0xF003F;

        const uint KEY_READ = 0x20019;
        const int REG_SZ = 1, REG_EXPAND_SZ = 2;

        static TRegistry()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TRegistry() { }

        public virtual void Dispose() => CloseKey();

        public void Free() { TObjectHelper.Free(this); }

        public uint RootKey
        {
            get { return FRootKey; }
            set
            {
                if (value != FRootKey)
                {
                    CloseKey();
                    FRootKey = value;
                }
            }
        }

        public uint CurrentKey => FCurrentKey;

        public string CurrentPath => FCurrentPath;

        public void CloseKey()
        {
            if (FCurrentKey != 0)
            {
                Elrevia.Vcl.Windows.Unit.RegCloseKey(FCurrentKey);
                FCurrentKey = 0;
                FCurrentPath = "";
            }
        }

        /// <summary>
        /// Opens the key for reading: a path that starts with a backslash is taken from the root
        /// key, any other from the open key. False when it does not exist.
        /// </summary>
        public bool OpenKeyReadOnly([System.Runtime.InteropServices.In] string Key)
        {
            bool Relative = !(Key ?? "").StartsWith("\\", StringComparison.Ordinal);
            string S = Relative ? Key : Key.Substring(1);
            uint Base = Relative && FCurrentKey != 0 ? FCurrentKey : FRootKey;
            uint TempKey = 0;
            bool Result = Elrevia.Vcl.Windows.Unit.RegOpenKeyEx(Base, S, 0, KEY_READ, ref TempKey) == 0;
            if (Result)
            {
                if (FCurrentKey != 0 && Relative) S = FCurrentPath + "\\" + S;
                CloseKey();
                FCurrentKey = TempKey;
                FCurrentPath = S;
            }
            return Result;
        }

        /// <summary>
        /// A string value of the open key; "" when the value does not exist.
        /// </summary>
        public string ReadString([System.Runtime.InteropServices.In] string Name)
        {
            uint DataType = 0, Size = 0;
            if (Elrevia.Vcl.Windows.Unit.RegQueryValueEx(FCurrentKey, Name, IntPtr.Zero, ref DataType, null, ref Size) != 0) return "";
            if (DataType != REG_SZ && DataType != REG_EXPAND_SZ)
                throw new ERegistryException(SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SInvalidRegType), new object[] { Name }));
            byte[] Buffer = new byte[Size];
            if (Elrevia.Vcl.Windows.Unit.RegQueryValueEx(FCurrentKey, Name, IntPtr.Zero, ref DataType, Buffer, ref Size) != 0)
                throw new ERegistryException(SysUtils.Unit.Format(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SRegGetDataFailed), new object[] { Name }));
            return Encoding.Unicode.GetString(Buffer, 0, (int)Size).TrimEnd('\0');
        }
    }

    public class ERegistryException : global::System.Exception
    {
        public ERegistryException(string message) : base(message) { }
    }
}
