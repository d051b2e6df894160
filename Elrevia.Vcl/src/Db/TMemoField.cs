/*
 * Defines a blob field for memo text that sets ftMemo and turns Transliterate on at construction,
 * and that widens character validation on Far East locales. A nested factory, linked to the blob
 * field factory's Instance5, creates instances.
 */
namespace Elrevia.Vcl.Db {
    public class TMemoField : TBlobField {
        public TMemoField(System.ComponentModel.Component AOwner) : base(AOwner) {
            SetDataType(TFieldType.ftMemo);
            // Set after SetDataType through the redeclared property, which forwards to the base.
            Transliterate = true;
        }
        /// <summary>
        /// When the base rejects a character and SysLocale.FarEast is set, any code above 255 is
        /// accepted, for example U+3042. A rejected code such as 200 stays rejected.
        /// </summary>
        public override bool IsValidChar(char InputChar) {
            bool Result = base.IsValidChar(InputChar);
            if (!Result && Elrevia.Vcl.SysUtils.Unit.SysLocale.FarEast) Result = InputChar > 255;
            return Result;
        }
        /// <summary>
        /// A DefaultValue of -1 marks true as the designer default, matching the constructor.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue((short)(-1))]
        public new bool Transliterate {
            get => base.Transliterate;
            set => base.Transliterate = value;
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        [System.CLSCompliant(false)]
        public class MemoFieldFactory : TBlobField.BlobFieldFactory {
            public static TMemoField.MemoFieldFactory MemoFactory;
            public MemoFieldFactory() : base() {
                FInstanceTypeHandle = typeof(TMemoField).TypeHandle;
                FClassParent = TBlobField.BlobFieldFactory.Instance5;
            }
            static MemoFieldFactory() {
                MemoFactory = new TMemoField.MemoFieldFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TMemoField).TypeHandle);
            }
            public override object CreateComponent(System.ComponentModel.Component AOwner) => new TMemoField(AOwner);
        }
    }
}
