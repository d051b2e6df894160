/*
 * Defines a blob field that sets its data type to ftGraphic at construction, with a nested factory
 * that builds it for an owner component. The factory keeps a shared instance in a static field,
 * names the blob field factory's Instance5 as its parent, and forces the field type's static
 * initialization to run.
 */
namespace Elrevia.Vcl.Db {
    public class TGraphicField : TBlobField {
        public TGraphicField(System.ComponentModel.Component AOwner) : base(AOwner) => SetDataType(TFieldType.ftGraphic);
        [System.CLSCompliant(false)]
        [System.Runtime.InteropServices.ComVisible(false)]
        public class GraphicFieldFactory : TBlobField.BlobFieldFactory {
            public static TGraphicField.GraphicFieldFactory GraphicFactory;
            public GraphicFieldFactory() : base() {
                FInstanceTypeHandle = typeof(TGraphicField).TypeHandle;
                FClassParent = TBlobField.BlobFieldFactory.Instance5;
            }
            static GraphicFieldFactory() {
                GraphicFactory = new TGraphicField.GraphicFieldFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TGraphicField).TypeHandle);
            }
            public override object CreateComponent(System.ComponentModel.Component AOwner) => new TGraphicField(AOwner);
        }
    }
}
