/*
 * Defines an integer field whose data type is set to ftAutoInc at construction, plus a nested
 * factory that builds it for an owner component. The factory keeps one shared instance in a static
 * field, names the integer field factory's Instance as its parent, and forces the field type's
 * static initialization to run.
 */
namespace Elrevia.Vcl.Db {
    public class TAutoIncField : TIntegerField {
        public TAutoIncField(System.ComponentModel.Component AOwner) : base(AOwner) => SetDataType(TFieldType.ftAutoInc);
        [System.CLSCompliant(false)]
        [System.Runtime.InteropServices.ComVisible(false)]
        public class AutoIncFieldFactory : TIntegerField.IntegerFieldFactory {
            public static TAutoIncField.AutoIncFieldFactory AutoIncFactory;
            public AutoIncFieldFactory() : base() {
                FInstanceTypeHandle = typeof(TAutoIncField).TypeHandle;
                FClassParent = TIntegerField.IntegerFieldFactory.Instance;
            }
            static AutoIncFieldFactory() {
                AutoIncFactory = new TAutoIncField.AutoIncFieldFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TAutoIncField).TypeHandle);
            }
            public override object CreateInstance(System.ComponentModel.Component AOwner) => new TAutoIncField(AOwner);
        }
    }
}
