namespace Elrevia.Vcl.DBClient;

public partial class TCustomClientDataSet
{
    /// <summary>
    /// TDataSet's own GetStateFieldValue (the "inherited" call of GetFieldValue2): reads the field
    /// in the temporary state, not through this class's override again.
    /// </summary>
    [return: Elrevia.Vcl.Variants.Variant]
    internal object InheritedGetStateFieldValue(Elrevia.Vcl.Db.TDataSetState State, Elrevia.Vcl.Db.TField Field) => base.GetStateFieldValue(State, Field);
}
