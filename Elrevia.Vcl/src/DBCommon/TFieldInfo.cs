/*
 * Carries three strings naming a database, a table and an original field, and its static
 * constructor runs the Unit class constructor first.
 */
namespace Elrevia.Vcl.DBCommon {
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    using Elrevia.Delphi;
    using Elrevia.Vcl;
    using Elrevia.Vcl.SysUtils;
    using Elrevia.Vcl.Classes;
    using Elrevia.Vcl.Db;
    using Elrevia.Vcl.DBCommon;
    using Elrevia.Delphi.System;

    /// <summary>
    /// TFieldInfo.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    public struct TFieldInfo {
        /// <summary>
        /// A default instance has all three names null, not empty.
        /// </summary>
        public string DatabaseName;
        public string TableName;
        public string OriginalFieldName;

        #region Methods

        static TFieldInfo() {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        #endregion
    }
}
