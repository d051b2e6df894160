/*
 * Makes every change reach the file before the call returns. WriteString, EraseSection and
 * DeleteKey first let TMemIniFile change its copy in memory, then call UpdateFile. The nested
 * IniFileClassInfo registers TIniFile under the TMemIniFile class info, and its CreateIniFile
 * builds a TIniFile from a file name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.IniFiles
{
    /// <summary>
    /// An INI file that is written at once: every change goes to the file before the call returns,
    /// as the system's profile functions do.
    /// </summary>
    public class TIniFile : TMemIniFile
    {
        static TIniFile()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        [CLSCompliant(false), ComVisible(false)]
        public class IniFileClassInfo : TMemIniFile.MemIniFileClassInfo
        {
            public static TIniFile.IniFileClassInfo IniFileClassRef;
            public IniFileClassInfo()
            {
                FInstanceTypeHandle = typeof(TIniFile).TypeHandle;
                FClassParent = TMemIniFile.MemIniFileClassInfo.MemIniFileClassRef;
            }
            /// <summary>
            /// IniFileClassRef is set before TIniFile's class constructor runs, so the reference
            /// exists once TIniFile is initialised.
            /// </summary>
            static IniFileClassInfo()
            {
                IniFileClassRef = new TIniFile.IniFileClassInfo();
                RuntimeHelpers.RunClassConstructor(typeof(TIniFile).TypeHandle);
            }
            public override object CreateIniFile(string FileName) { return new TIniFile(FileName); }
        }

        public TIniFile(string FileName) : base(FileName) { }

        /// <summary>
        /// The order matters: the base call changes the data held in memory, and UpdateFile runs
        /// only after that, so the file gets the new value.
        /// </summary>
        public override void WriteString(string Section, string Ident, string Value)
        {
            base.WriteString(Section, Ident, Value);
            UpdateFile();
        }

        /// <summary>
        /// EraseSection and DeleteKey follow the same order as WriteString: change in memory first,
        /// then UpdateFile.
        /// </summary>
        public override void EraseSection(string Section)
        {
            base.EraseSection(Section);
            UpdateFile();
        }

        public override void DeleteKey(string Section, string Ident)
        {
            base.DeleteKey(Section, Ident);
            UpdateFile();
        }
    }
}
