/*
 * A typed view over a TMessage for a font-setting window message. Font reads and writes the whole
 * WParam as an HFONT handle, and Redraw reads and writes the low word of LParam as a WordBool. The
 * nested factory builds instances either empty or wrapped around an existing TMessage.
 */
namespace Elrevia.Vcl.Messages {
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Elrevia.Delphi.System;
    using Elrevia.Vcl.Windows;

    public class TWMSetFont : TWMNoParams {
        
        public TWMSetFont() {
        }
        
        public TWMSetFont(TMessage Message) : 
                base(Message) {
        }
        
        [Browsable(false)]
        public uint Font {
            [return: HFONT()]
            get {
                return this.GetWParamHFONT();
            }
            [param: HFONT()]
            set {
                this.SetWParamHFONT(value);
            }
        }
        
        [Browsable(false)]
        public WordBool Redraw {
            get {
                // Only the low word of LParam is read, so bits in the high word have no effect on
                // Redraw.
                return this.GetLParamLoWordBool();
            }
            set {
                this.SetLParamLoWordBool(value);
            }
        }
        #region Nested Types
        [CLSCompliant(false), ComVisible(false)]
        public class TWMSetFontFactory : TWMNoParams.TWMNoParamsTypeInfo
        {
            
            public static TWMSetFont.TWMSetFontFactory Instance;
            
            public TWMSetFontFactory() {
                this.FInstanceTypeHandle = typeof(TWMSetFont).TypeHandle;
                // Records TWMSetFont's type handle and sets TWMNoParamsTypeInfo.atf as the class
                // parent.
                this.FClassParent = TWMNoParams.TWMNoParamsTypeInfo.atf;
            }
            
            public override object CreateInstance() {
                return new TWMSetFont();
            }
            
            public override object CreateInstanceWithMessage(TMessage Message) {
                return new TWMSetFont(Message);
            }
            static TWMSetFontFactory()
            {
                // Instance is created once, on first use of the factory type, and TWMSetFont's
                // class constructor is forced to run as well.
                TWMSetFont.TWMSetFontFactory.Instance = new TWMSetFont.TWMSetFontFactory();
                RuntimeHelpers.RunClassConstructor(typeof(TWMSetFont).TypeHandle);
            }
        }
        #endregion
    }
}
