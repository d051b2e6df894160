/*
 * Defines two field types, each with a nested factory: a float field preset for currency, and a
 * date-only variant of the date-time field. The currency field sets ftCurrency and turns on the
 * currency flag, so inherited text output uses currency or fixed formatting with CurrencyDecimals
 * digits. The date field sets ftDate, which switches inherited formatting to ShortDateFormat and
 * parsing to StrToDate, and it reports a 4-byte data size.
 */
namespace Elrevia.Vcl.Db {
    public class TCurrencyField : TFloatField {
        public TCurrencyField(System.ComponentModel.Component AOwner) : base(AOwner) {
            SetDataType(TFieldType.ftCurrency);
            // Assigns the field directly rather than through SetCurrency, so no PropertyChanged
            // call happens during construction.
            FCurrency = true;
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue((short)(-1))]
        public new bool currency {
            get => base.currency;
            set => base.currency = value;
        }
        [System.CLSCompliant(false)]
        [System.Runtime.InteropServices.ComVisible(false)]
        public class CurrencyFieldFactory : TFloatField.FloatFieldFactory {
            public static TCurrencyField.CurrencyFieldFactory CurrencyFactory;
            public CurrencyFieldFactory() : base() {
                FInstanceTypeHandle = typeof(TCurrencyField).TypeHandle;
                // Reading FloatFactory runs the float factory's static constructor first if it has
                // not already run.
                FClassParent = TFloatField.FloatFieldFactory.FloatFactory;
            }
            static CurrencyFieldFactory() {
                CurrencyFactory = new TCurrencyField.CurrencyFieldFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TCurrencyField).TypeHandle);
            }
            public override object CreateInstance(System.ComponentModel.Component AOwner) => new TCurrencyField(AOwner);
        }
    }
    public class TDateField : TDateTimeField {
        protected internal override int GetDataSize() => (int)4;
        public TDateField(System.ComponentModel.Component AOwner) : base(AOwner) => SetDataType(TFieldType.ftDate);
        [System.CLSCompliant(false)]
        [System.Runtime.InteropServices.ComVisible(false)]
        public class DateFieldFactory : TDateTimeField.DateTimeFieldFactory {
            public static TDateField.DateFieldFactory DateFactory;
            public DateFieldFactory() : base() {
                FInstanceTypeHandle = typeof(TDateField).TypeHandle;
                FClassParent = TDateTimeField.DateTimeFieldFactory.DateTimeFactory;
            }
            static DateFieldFactory() {
                DateFactory = new TDateField.DateFieldFactory();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TDateField).TypeHandle);
            }
            public override object CreateComponent(System.ComponentModel.Component AOwner) => new TDateField(AOwner);
        }
    }
}
