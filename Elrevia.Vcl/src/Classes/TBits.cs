/*
 * A growable array of bits over a BitArray. Reading checks the index against Size, while writing
 * past the end first extends the array with clear bits. Size can also be set directly, and OpenBit
 * scans for the first clear bit.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;

namespace Elrevia.Vcl.Classes
{
    /// <summary>
    /// A row of bits that grows when a bit beyond its size is set.
    /// </summary>
    public class TBits : IDisposable
    {
        internal BitArray FBits = new BitArray(0);

        static TBits()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TBits() { }

        /// <summary>
        /// Disposal empties the array rather than leaving it null, so later calls see Size 0.
        /// </summary>
        public virtual void Dispose() { FBits = new BitArray(0); }

        public void Free() { TObjectHelper.Free(this); }

        static void Error()
        {
            throw new EListError(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SBitsIndexError));
        }

        public int Size
        {
            get { return FBits.Length; }
            set
            {
                // Negative sizes raise EListError; shrinking drops the bits past the new size, and
                // growing adds clear bits.
                if (value < 0) Error();
                FBits.Length = value;
            }
        }

        [IndexerName("Bits")]
        public bool this[int Index]
        {
            get
            {
                if (Index < 0 || Index >= FBits.Length) Error();
                return FBits[Index];
            }
            set
            {
                if (Index < 0) Error();
                // Growth on write: with Size 3, setting bit 10 makes Size 11 and leaves bits 3 to
                // 9 clear.
                if (Index >= FBits.Length) FBits.Length = Index + 1;
                FBits[Index] = value;
            }
        }

        /// <summary>
        /// The first clear bit (Size when all are set).
        /// </summary>
        public int OpenBit()
        {
            // E.g. bits 1,1,0 give 2; four set bits give 4; an empty array gives 0.
            for (int I = 0; I < FBits.Length; I++) if (!FBits[I]) return I;
            return FBits.Length;
        }
    }
}
