using System;

namespace Elrevia.Vcl.Provider
{
    /// <summary>
    /// The fetch options DBClient passes to AS_GetRecords (bit n is TGetRecordOption ordinal n).
    /// The same declaration stands in 10.cs with the provider's other types: this file is built
    /// only until 10.cs joins the build (then it is left out).
    /// </summary>
    [Serializable, Flags]
    public enum TGetRecordOptions : byte
    {
        grMetaData = 1,
        grReset = 2,
        grXML = 4,
        grXMLUTF8 = 0x8
    }
}
