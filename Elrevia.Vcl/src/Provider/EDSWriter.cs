/*
 * Defines an exception that carries a numeric status code alongside its message, plus a nested
 * class-reference type whose single shared instance can create such exceptions through
 * `CreateInstance`. The many static members take that class reference as `Self` and simply forward
 * to `ExceptionHelper` or `TObjectHelper`, while instance members forward with `this`. Static
 * construction is chained: touching `ProviderErrorKind` builds its singleton, then runs the
 * `EDSWriter` class constructor, which in turn runs `Unit`'s.
 */
using System;
using Elrevia.Vcl;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Constraints;

namespace Elrevia.Vcl.Provider
{
    public partial class EDSWriter  : Exception 
    {
        /// <summary>
        /// The message goes to the base `Exception`; the status is kept only in `FErrorCode` and
        /// read back through `ErrorCode`.
        /// </summary>
        public EDSWriter(string ErrMsg, int Status) : base(ErrMsg) { FErrorCode = Status; }
        /// <summary>
        /// Hides `ErrorCode` from designer property browsers; it is still readable from code.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute (false)]
        public int ErrorCode { get { return FErrorCode; } }
        /// <summary>
        /// Internal, so code in the same assembly can change the code after construction even
        /// though `ErrorCode` is read-only.
        /// </summary>
        internal int FErrorCode;
        /// <summary>
        /// These `new` statics shadow inherited members and pass the class reference straight to
        /// `ExceptionHelper`, which builds and returns the exception.
        /// </summary>
        static new public Exception CreateFmt(ProviderErrorKind Self, string Msg, params System.Object[] Args)
        {
            return Elrevia.Vcl.SysUtils.ExceptionHelper.CreateFmt(Self, Msg, Args);
        }
        static new public Exception CreateHelp(ProviderErrorKind Self, string Msg, int AHelpContext)
        {
            return Elrevia.Vcl.SysUtils.ExceptionHelper.CreateHelp(Self, Msg, AHelpContext);
        }
        static new public Exception CreateFmtHelp(ProviderErrorKind Self, string Msg, Object[] Args, Int32 AHelpContext)
        {
            return Elrevia.Vcl.SysUtils.ExceptionHelper.CreateFmtHelp(Self, Msg, Args, AHelpContext);
        }
        /// <summary>
        /// Instance helpers forward `this` to `TObjectHelper`, whereas the class-level helpers
        /// below forward the `Self` class reference instead.
        /// </summary>
        public new void Free() {  Elrevia.Delphi.System.TObjectHelper.Free(this); }
        public new Elrevia.Delphi.System.DelphiClass ClassType() {  return Elrevia.Delphi.System.TObjectHelper.ClassType(this); }
        static new public System.String ClassName(ProviderErrorKind Self) {  return Elrevia.Delphi.System.TObjectHelper.ClassName(Self); }
        static new public bool ClassNameIs(ProviderErrorKind Self, string Name) {  return Elrevia.Delphi.System.TObjectHelper.ClassNameIs(Self, Name); }
        static new public Elrevia.Delphi.System.DelphiClass ClassParent(ProviderErrorKind Self) {  return Elrevia.Delphi.System.TObjectHelper.ClassParent(Self); }
        static new public System.Type ClassInfo(ProviderErrorKind Self) {  return Elrevia.Delphi.System.TObjectHelper.ClassInfo(Self); }
        static new public bool InheritsFrom(ProviderErrorKind Self, Elrevia.Delphi.System.DelphiClass AClass) {  return Elrevia.Delphi.System.TObjectHelper.InheritsFrom(Self, AClass); }
        static new public System.Reflection.MemberInfo MethodAddress(ProviderErrorKind Self, string AName) {  return Elrevia.Delphi.System.TObjectHelper.MethodAddress(Self, AName); }
        static new public string MethodName(ProviderErrorKind Self, System.Reflection.MemberInfo ACode) {  return Elrevia.Delphi.System.TObjectHelper.MethodName(Self, ACode); }
        public new System.Object FieldAddress(string AName) {  return Elrevia.Delphi.System.TObjectHelper.FieldAddress(this, AName); }
        public new void Dispatch(ref Object Message) {  Elrevia.Delphi.System.TObjectHelper.Dispatch(this, ref Message); }

        static EDSWriter()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle); // for dependent static methods
        } // EDSWriter
        
        [System.Runtime.InteropServices.ComVisible(false), System.CLSCompliant(false)]
        public partial class ProviderErrorKind : Elrevia.Delphi.System.DelphiClass  
        {
            public ProviderErrorKind()
            {
                // Records `EDSWriter` as the type this class reference stands for.
                FInstanceTypeHandle = typeof(EDSWriter).TypeHandle;
            }
       
            public static ProviderErrorKind Instance;
            /// <summary>
            /// An alias that returns the same object as `Instance`.
            /// </summary>
            public static ProviderErrorKind beq => Instance;


            /// <summary>
            /// Virtual, so a derived class reference can override it to build a different exception
            /// from the same message and status.
            /// </summary>
            public virtual System.Object CreateInstance(string ErrMsg, int Status) 
            {
                return  new EDSWriter( ErrMsg,  Status); 
            }

            static ProviderErrorKind()
            {
                // `Instance` is assigned before the `EDSWriter` static constructor is triggered,
                // so code running from there already sees a non-null singleton.
                Instance = new ProviderErrorKind(); // singleton
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(EDSWriter).TypeHandle); // for dependent static methods
            }
        } // EDSWriter.ProviderErrorKind


    } // EDSWriter
} // Elrevia.Vcl.Provider
