/*
 * Declares masked-edit state flags that combine, each a single bit.
 */
using System;

namespace Elrevia.Vcl.Mask
{
    [Serializable, Flags]
    public enum TMaskedState : byte
    {
        msMasked = 1,
        msReEnter = 2,
        msDBSetText = 4
    }
}
