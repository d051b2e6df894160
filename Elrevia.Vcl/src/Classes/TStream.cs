/*
 * Defines an abstract byte stream whose subclasses supply raw Read, Write and Seek. On top of
 * those three it builds position, size, exact-count buffers, little-endian typed values, component
 * loading and stream copying. TMemoryStream keeps the bytes in a growable array with its own size
 * and position; TFileStream forwards to a FileStream. Typed Read and Write split values into bytes
 * or assemble them byte by byte. The ReadBuffer and WriteBuffer forms turn a short transfer into
 * EReadError or EWriteError.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysUtils;

namespace Elrevia.Vcl.Classes
{
    /// <summary>
    /// A stream of bytes with a position. Subclasses give Read, Write and Seek; the typed Read,
    /// Write, ReadBuffer and WriteBuffer overloads move values in their little-endian byte form, and
    /// the Buffer forms raise EReadError or EWriteError when not all bytes could be moved.
    /// </summary>
    public abstract class TStream : IDisposable
    {
        static TStream()
        {
            // Forces Unit's static constructor to run before the stream classes are first used.
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public abstract int Read(byte[] Buffer, int Offset, int Count);
        public abstract int Write(byte[] Buffer, int Offset, int Count);
        /// <summary>
        /// Position and GetSize rely on Seek returning the resulting position counted from the
        /// start, as both subclasses here do.
        /// </summary>
        public abstract long Seek(long Offset, TSeekOrigin Origin);

        /// <summary>
        /// Seek with a numeric origin (0 from the start, 1 from the position, 2 from the end).
        /// </summary>
        public long Seek(int Offset, ushort Origin) => Seek((long)Offset, (TSeekOrigin)Origin);

        public virtual void Dispose() { }

        public void Free() { TObjectHelper.Free(this); }

        public long Position
        {
            // Seeking 0 from the current position moves nothing and only reports where the stream
            // stands.
            get { return Seek(0L, TSeekOrigin.soCurrent); }
            set { Seek(value, TSeekOrigin.soBeginning); }
        }

        protected internal virtual long GetSize()
        {
            // Saves the position, seeks to the end to learn the size, then seeks back, so the
            // position is unchanged afterwards.
            long Pos = Seek(0L, TSeekOrigin.soCurrent);
            long Result = Seek(0L, TSeekOrigin.soEnd);
            Seek(Pos, TSeekOrigin.soBeginning);
            return Result;
        }

        /// <summary>
        /// Does nothing unless a subclass overrides it, so setting Size on such a stream has no
        /// effect.
        /// </summary>
        public virtual void SetSize(long NewSize) { }

        public long Size
        {
            get { return GetSize(); }
            set { SetSize(value); }
        }

        //-- bytes -----------------------------------------------------------------------------------

        public int Read(byte[] Buffer, int Count) => Read(Buffer, 0, Count);

        public int Write(byte[] Buffer, int Count) => Write(Buffer, 0, Count);

        /// <summary>
        /// Reads into an array that grows to Count bytes when it is shorter.
        /// </summary>
        public int Read(ref byte[] Buffer, int Count)
        {
            // Array.Resize hands the caller a longer copy that keeps the bytes already there, or a
            // new array when Buffer was null.
            if (Buffer == null || Buffer.Length < Count) Array.Resize(ref Buffer, Count);
            return Read(Buffer, 0, Count);
        }

        public void ReadBuffer(byte[] Buffer, int Count) => ReadBuffer(Buffer, 0, Count);

        public void ReadBuffer(byte[] Buffer, int Offset, int Count)
        {
            // A zero count returns without calling Read at all. Otherwise, receiving fewer bytes
            // than asked raises EReadError, and the bytes already read stay in Buffer.
            if (Count != 0 && Read(Buffer, Offset, Count) != Count)
                throw new EReadError(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SReadError));
        }

        public void ReadBuffer(ref byte[] Buffer, int Count)
        {
            if (Buffer == null || Buffer.Length < Count) Array.Resize(ref Buffer, Count);
            ReadBuffer(Buffer, 0, Count);
        }

        public void WriteBuffer(byte[] Buffer, int Count) => WriteBuffer(Buffer, 0, Count);

        public void WriteBuffer(byte[] Buffer, int Offset, int Count)
        {
            // Same rule for writing: a Write that reports fewer than Count bytes raises
            // EWriteError.
            if (Count != 0 && Write(Buffer, Offset, Count) != Count)
                throw new EWriteError(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SWriteError));
        }

        //-- typed values (the first Count bytes of the value) ------------------------------------

        int ReadValue(out ulong Value, int Count, int Max)
        {
            // B starts zeroed and only min(Count, Max) bytes are filled, so missing high bytes
            // read as zero. The loop runs from the top index down and shifts left each step, which
            // puts B[0] in the lowest byte. Example: with Max 4 and bytes 01 02 read, Value is
            // 0x0201. Returns the count actually read.
            byte[] B = new byte[Max];
            int N = Read(B, 0, global::System.Math.Min(Count, Max));
            Value = 0;
            for (int I = Max - 1; I >= 0; I--) Value = (Value << 8) | B[I];
            return N;
        }

        int WriteValue(ulong Value, int Count, int Max)
        {
            byte[] B = new byte[Max];
            // Splits Value low byte first, then writes only the first min(Count, Max) bytes, so a
            // short Count keeps the low-order bytes. Example: int 0x11223344 with Count 2 writes
            // 44 33.
            for (int I = 0; I < Max; I++) { B[I] = (byte)Value; Value >>= 8; }
            return Write(B, 0, global::System.Math.Min(Count, Max));
        }

        /// <summary>
        /// Reads Count bytes into the low bytes of Value; the other bytes keep their value.
        /// </summary>
        ulong Merge(ulong Old, ulong New, int Count, int Max)
        {
            // Returning New when Count reaches Max is also needed because a 64-bit shift by 64
            // acts as a shift by 0 in C#, which would make the mask 0. Example: Old 0xAABBCCDD,
            // New 0x11, Count 1 and Max 4 give Mask 0xFF and the result 0xAABBCC11. Count 0 keeps
            // Old whole.
            if (Count >= Max) return New;
            ulong Mask = (1UL << (Count * 8)) - 1;
            return (Old & ~Mask) | (New & Mask);
        }

        /// <summary>
        /// Each overload passes N, the bytes actually read, to Merge, so after a short read the
        /// remaining bytes of Buffer keep their old values.
        /// </summary>
        public int Read(ref byte Buffer, int Count) { int N = ReadValue(out ulong V, Count, 1); Buffer = (byte)Merge(Buffer, V, N, 1); return N; }
        /// <summary>
        /// A bool changes only when a byte arrived; any nonzero byte reads as true.
        /// </summary>
        public int Read(ref bool Buffer, int Count) { int N = ReadValue(out ulong V, Count, 1); if (N > 0) Buffer = V != 0; return N; }
        public int Read(ref short Buffer, int Count) { int N = ReadValue(out ulong V, Count, 2); Buffer = (short)Merge((ushort)Buffer, V, N, 2); return N; }
        public int Read(ref ushort Buffer, int Count) { int N = ReadValue(out ulong V, Count, 2); Buffer = (ushort)Merge(Buffer, V, N, 2); return N; }
        public int Read(ref int Buffer, int Count) { int N = ReadValue(out ulong V, Count, 4); Buffer = (int)Merge((uint)Buffer, V, N, 4); return N; }
        public int Read(ref uint Buffer, int Count) { int N = ReadValue(out ulong V, Count, 4); Buffer = (uint)Merge(Buffer, V, N, 4); return N; }
        public int Read(ref long Buffer, int Count) { int N = ReadValue(out ulong V, Count, 8); Buffer = (long)Merge((ulong)Buffer, V, N, 8); return N; }
        /// <summary>
        /// A double is read through its 64-bit pattern, so a partial read replaces only the low
        /// bytes of that pattern.
        /// </summary>
        public int Read(ref double Buffer, int Count) { long L = BitConverter.DoubleToInt64Bits(Buffer); int N = Read(ref L, Count); Buffer = BitConverter.Int64BitsToDouble(L); return N; }
        /// <summary>
        /// A char moves as its two-byte UTF-16 code unit, low byte first.
        /// </summary>
        public int Read(ref char Buffer, int Count) { ushort C = Buffer; int N = Read(ref C, Count); Buffer = (char)C; return N; }

        public int Write(byte Buffer, int Count) => WriteValue(Buffer, Count, 1);
        /// <summary>
        /// true is written as byte 1 and false as byte 0.
        /// </summary>
        public int Write(bool Buffer, int Count) => WriteValue(Buffer ? 1UL : 0UL, Count, 1);
        public int Write(short Buffer, int Count) => WriteValue((ushort)Buffer, Count, 2);
        public int Write(ushort Buffer, int Count) => WriteValue(Buffer, Count, 2);
        public int Write(int Buffer, int Count) => WriteValue((uint)Buffer, Count, 4);
        public int Write(uint Buffer, int Count) => WriteValue(Buffer, Count, 4);
        public int Write(long Buffer, int Count) => WriteValue((ulong)Buffer, Count, 8);
        public int Write(double Buffer, int Count) => Write(BitConverter.DoubleToInt64Bits(Buffer), Count);
        public int Write(char Buffer, int Count) => WriteValue(Buffer, Count, 2);

        /// <summary>
        /// For the typed overloads, a Count larger than the value's size can never match.
        /// ReadBuffer(ref int, 8) reads at most 4 bytes and raises EReadError, and WriteBuffer(int,
        /// 8) likewise raises EWriteError.
        /// </summary>
        void CheckRead(int N, int Count)
        {
            if (N != Count) throw new EReadError(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SReadError));
        }

        void CheckWrite(int N, int Count)
        {
            if (N != Count) throw new EWriteError(Elrevia.Delphi.System.Unit.bft(typeof(RTLConsts.Unit), RTLConsts.Unit.SWriteError));
        }

        public void ReadBuffer(ref byte Buffer, int Count) => CheckRead(Read(ref Buffer, Count), Count);
        public void ReadBuffer(ref bool Buffer, int Count) => CheckRead(Read(ref Buffer, Count), Count);
        public void ReadBuffer(ref short Buffer, int Count) => CheckRead(Read(ref Buffer, Count), Count);
        public void ReadBuffer(ref ushort Buffer, int Count) => CheckRead(Read(ref Buffer, Count), Count);
        public void ReadBuffer(ref int Buffer, int Count) => CheckRead(Read(ref Buffer, Count), Count);
        public void ReadBuffer(ref uint Buffer, int Count) => CheckRead(Read(ref Buffer, Count), Count);
        public void ReadBuffer(ref long Buffer, int Count) => CheckRead(Read(ref Buffer, Count), Count);
        public void ReadBuffer(ref double Buffer, int Count) => CheckRead(Read(ref Buffer, Count), Count);
        public void ReadBuffer(ref char Buffer, int Count) => CheckRead(Read(ref Buffer, Count), Count);

        public void WriteBuffer(byte Buffer, int Count) => CheckWrite(Write(Buffer, Count), Count);
        public void WriteBuffer(bool Buffer, int Count) => CheckWrite(Write(Buffer, Count), Count);
        public void WriteBuffer(short Buffer, int Count) => CheckWrite(Write(Buffer, Count), Count);
        public void WriteBuffer(ushort Buffer, int Count) => CheckWrite(Write(Buffer, Count), Count);
        public void WriteBuffer(int Buffer, int Count) => CheckWrite(Write(Buffer, Count), Count);
        public void WriteBuffer(uint Buffer, int Count) => CheckWrite(Write(Buffer, Count), Count);
        public void WriteBuffer(long Buffer, int Count) => CheckWrite(Write(Buffer, Count), Count);
        public void WriteBuffer(double Buffer, int Count) => CheckWrite(Write(Buffer, Count), Count);
        public void WriteBuffer(char Buffer, int Count) => CheckWrite(Write(Buffer, Count), Count);

        /// <summary>
        /// Reads a component stream (TReader.ReadRootComponent) into Instance, or into a new
        /// component of the stream's class when Instance is null.
        /// </summary>
        public System.ComponentModel.Component ReadComponent(System.ComponentModel.Component Instance)
        {
            TReader Reader = new TReader(this, 4096);
            // The reader is freed in finally, so this also happens when reading raises.
            try { return Reader.ReadRootComponent(Instance); }
            finally { Reader.Free(); }
        }

        public void WriteComponent(System.ComponentModel.Component Instance) => WriteDescendent(Instance, null);

        public void WriteDescendent(System.ComponentModel.Component Instance, System.ComponentModel.Component Ancestor)
        {
            TWriter Writer = new TWriter(this, 4096);
            try { Writer.WriteDescendent(Instance, Ancestor); }
            finally { Writer.Free(); }
        }

        /// <summary>
        /// Copies Count bytes from Source at its position; Count 0 copies all of Source from its
        /// start. Gives the number of bytes copied.
        /// </summary>
        public long CopyFrom(TStream Source, long Count)
        {
            // With Count 0, Source is rewound and its whole Size is copied; otherwise copying
            // starts wherever Source stands.
            if (Count == 0)
            {
                Source.Position = 0;
                Count = Source.Size;
            }
            long Result = Count;
            // The buffer holds at most 0xF000 (61440) bytes, so large copies run in chunks.
            // Example: Count 100000 copies 61440 bytes, then 38560. ReadBuffer makes a source that
            // ends early raise EReadError rather than copy less.
            byte[] Buffer = new byte[(int)global::System.Math.Min(Count, 0xF000)];
            while (Count != 0)
            {
                int N = (int)global::System.Math.Min(Count, Buffer.Length);
                Source.ReadBuffer(Buffer, N);
                WriteBuffer(Buffer, N);
                Count -= N;
            }
            // Returns the count asked for, or Source's size. That is the count copied, since any
            // shortfall has already raised.
            return Result;
        }
    }

    /// <summary>
    /// A stream in memory: Memory is the buffer itself (at least Size bytes long).
    /// </summary>
    public class TMemoryStream : TStream
    {
        /// <summary>
        /// FMemory.Length is the capacity and only the first FSize bytes are data. Bytes past FSize
        /// stay zero, because shrinking clears them and Array.Resize zero-fills growth.
        /// </summary>
        internal byte[] FMemory = new byte[0];
        internal long FSize;
        /// <summary>
        /// Seek stores any value here without clamping, so it may be negative or past FSize; Read
        /// and Write check for that.
        /// </summary>
        internal long FPosition;

        static TMemoryStream()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TMemoryStream() { }

        /// <summary>
        /// Gives the live array, not a copy. A write that outgrows the capacity, or Clear, replaces
        /// the array, so a reference held from here stops following the stream.
        /// </summary>
        public byte[] Memory => FMemory;

        public long Capacity
        {
            get { return FMemory.Length; }
            // A capacity below FSize is ignored rather than raising, so data is never cut off. The
            // int cast limits the buffer to int range.
            set { if (value >= FSize) Array.Resize(ref FMemory, (int)value); }
        }

        public override int Read(byte[] Buffer, int Offset, int Count)
        {
            // Returns 0 for a negative position, a non-positive Count, or a position at or past
            // the end. Otherwise it copies min(FSize - FPosition, Count) bytes. Example: FSize 10,
            // position 7 and Count 5 read 3 bytes.
            if (FPosition < 0 || Count <= 0) return 0;
            long N = FSize - FPosition;
            if (N <= 0) return 0;
            if (N > Count) N = Count;
            Array.Copy(FMemory, FPosition, Buffer, Offset, N);
            FPosition += N;
            return (int)N;
        }

        public override int Write(byte[] Buffer, int Offset, int Count)
        {
            if (FPosition < 0 || Count <= 0) return 0;
            // Writing past FSize extends FSize to the end of the write, even when it starts beyond
            // the old end; the gap bytes read as zero.
            long Pos = FPosition + Count;
            if (Pos > FSize)
            {
                // The array grows to at least one and a half times its old length, so repeated
                // small writes do not resize every time. Example: length 100 and a write ending at
                // 110 grow the array to 150.
                if (Pos > FMemory.Length) Capacity = global::System.Math.Max(Pos, FMemory.Length + (FMemory.Length >> 1));
                FSize = Pos;
            }
            Array.Copy(Buffer, Offset, FMemory, FPosition, Count);
            FPosition = Pos;
            return Count;
        }

        public override long Seek(long Offset, TSeekOrigin Origin)
        {
            // Nothing is clamped, so the result may be negative or past the end; an unknown Origin
            // leaves the position unchanged.
            switch (Origin)
            {
                case TSeekOrigin.soBeginning: FPosition = Offset; break;
                case TSeekOrigin.soCurrent: FPosition += Offset; break;
                case TSeekOrigin.soEnd: FPosition = FSize + Offset; break;
            }
            return FPosition;
        }

        protected internal override long GetSize() => FSize;

        /// <summary>
        /// New bytes are zero; the position stays inside the new size.
        /// </summary>
        public override void SetSize(long NewSize)
        {
            long OldPosition = FPosition;
            // Growing sets the capacity to exactly NewSize. Shrinking zeroes the dropped bytes so
            // a later grow shows zeros. Example: FSize 10, position 8 and SetSize(5) clear bytes 5
            // to 9 and move the position to 5.
            if (NewSize > FMemory.Length) Capacity = NewSize;
            if (NewSize < FSize) Array.Clear(FMemory, (int)NewSize, (int)(FSize - NewSize));
            FSize = NewSize;
            if (OldPosition > NewSize) FPosition = NewSize;
        }

        public void Clear()
        {
            // Arrays taken earlier through Memory keep the old bytes, because the array is
            // replaced rather than cleared.
            FMemory = new byte[0];
            FSize = 0;
            FPosition = 0;
        }

        public void LoadFromStream(TStream Stream)
        {
            // The source is rewound and read whole. This stream's own position is left alone,
            // except that SetSize pulls it back inside a smaller size.
            Stream.Position = 0;
            long Count = Stream.Size;
            SetSize(Count);
            if (Count != 0) Stream.ReadBuffer(FMemory, (int)Count);
        }

        public void LoadFromFile([In] string FileName)
        {
            TFileStream Stream = new TFileStream(FileName, SysUtils.Unit.fmOpenRead);
            try { LoadFromStream(Stream); }
            finally { Stream.Free(); }
        }

        public void SaveToStream(TStream Stream)
        {
            // Writes all FSize bytes from the start whatever the current position, and leaves this
            // stream's position where it was.
            if (FSize != 0) Stream.WriteBuffer(FMemory, (int)FSize);
        }

        public void SaveToFile([In] string FileName)
        {
            // fmCreate makes the file, or empties an existing one.
            TFileStream Stream = new TFileStream(FileName, Unit.fmCreate);
            try { SaveToStream(Stream); }
            finally { Stream.Free(); }
        }

        public override void Dispose()
        {
            Clear();
        }
    }

    /// <summary>
    /// A stream on a file: fmCreate makes (or empties) it, else the low bits of Mode open it for
    /// reading, writing or both; the sharing bits are left to the system.
    /// </summary>
    public class TFileStream : TStream
    {
        internal FileStream FHandle;
        internal string FFileName;

        static TFileStream()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
        }

        public TFileStream([In] string FileName, ushort Mode)
        {
            FFileName = FileName;
            // Only an exact fmCreate takes this branch. FileMode.Create makes the file or
            // truncates an existing one, and other processes may only read it meanwhile.
            if (Mode == Unit.fmCreate)
                FHandle = new FileStream(FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            else
            {
                // Only the low two bits choose the access, and any other value there opens for
                // reading. A read-only open lets others read and write the file; an open for
                // writing lets them only read.
                FileAccess Access = (Mode & 3) == SysUtils.Unit.fmOpenWrite ? FileAccess.Write
                    : (Mode & 3) == SysUtils.Unit.fmOpenReadWrite ? FileAccess.ReadWrite : FileAccess.Read;
                FHandle = new FileStream(FileName, FileMode.Open, Access, Access == FileAccess.Read ? FileShare.ReadWrite : FileShare.Read);
            }
        }

        public TFileStream([In] string FileName, ushort Mode, uint Rights) : this(FileName, Mode) { }

        public string FileName => FFileName;

        public override int Read(byte[] Buffer, int Offset, int Count) => FHandle.Read(Buffer, Offset, Count);

        /// <summary>
        /// FileStream.Write returns nothing and throws on failure, so reaching the return means all
        /// Count bytes were written.
        /// </summary>
        public override int Write(byte[] Buffer, int Offset, int Count)
        {
            FHandle.Write(Buffer, Offset, Count);
            return Count;
        }

        /// <summary>
        /// The cast relies on TSeekOrigin numbering start, current and end as 0, 1 and 2, like
        /// SeekOrigin, as the numeric Seek overload also does.
        /// </summary>
        public override long Seek(long Offset, TSeekOrigin Origin) => FHandle.Seek(Offset, (SeekOrigin)Origin);

        /// <summary>
        /// GetSize is not overridden, so Size still reads through the base class's three seeks.
        /// </summary>
        public override void SetSize(long NewSize) => FHandle.SetLength(NewSize);

        public override void Dispose()
        {
            // Setting FHandle to null makes a second Dispose do nothing.
            if (FHandle != null) FHandle.Dispose();
            FHandle = null;
        }
    }
}
