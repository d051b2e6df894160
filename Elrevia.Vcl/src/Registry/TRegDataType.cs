/*
 * Declares the registry data types as plain ordinals from 0 to 4.
 */
namespace Elrevia.Vcl.Registry
{
    public enum TRegDataType : byte
    {
        rdUnknown = 0,
        rdString = 1,
        rdExpandString = 2,
        rdInteger = 3,
        rdBinary = 4
    }
}
