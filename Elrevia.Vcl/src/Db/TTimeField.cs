/*
 * Specializes the date-time field for time-only values. The constructor sets ftTime, which makes
 * the inherited text formatting use LongTimeFormat and parsing use StrToTime, and the data size is
 * reported as 4 bytes. A nested factory, linked to the date-time factory's shared instance,
 * creates instances.
 */
namespace Elrevia.Vcl.Db {
    public class TTimeField : TDateTimeField {
        protected internal override int GetDataSize() => (int)4;
        public TTimeField(System.ComponentModel.Component AOwner) : base(AOwner) => SetDataType(TFieldType.ftTime);
        [System.CLSCompliant(false)]
        [System.Runtime.InteropServices.ComVisible(false)]
        public class TimeFieldFactory : TDateTimeField.DateTimeFieldFactory {
            public static TTimeField.TimeFieldFactory TimeFactory;
            public TimeFieldFactory() : base() {
                FInstanceTypeHandle = typeof(TTimeField).TypeHandle;
                FClassParent = TDateTimeField.DateTimeFieldFactory.DateTimeFactory;
            }
            static TimeFieldFactory() {
                TimeFactory = new TTimeField.TimeFieldFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TTimeField).TypeHandle);
            }
            public override object CreateComponent(System.ComponentModel.Component AOwner) => new TTimeField(AOwner);
        }
    }
}
