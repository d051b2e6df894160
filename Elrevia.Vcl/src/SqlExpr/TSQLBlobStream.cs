using System;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Db;

namespace Elrevia.Vcl.SqlExpr
{
    /// <summary>
    /// Holds a copy of one blob field of the current row, read through the dataset's
    /// GetBlobFieldData. The datasets are read-only, so written data stays in the stream.
    /// </summary>
    public class TSQLBlobStream : TMemoryStream
    {
        internal TCustomSQLDataSet FDataSet;
        internal TBlobField FField;
        internal int FFieldNo;

        public TSQLBlobStream(TBlobField Field, TBlobStreamMode Mode = TBlobStreamMode.bmRead)
        {
            FField = Field;
            FDataSet = (TCustomSQLDataSet)Field.DataSet;
            FFieldNo = Field.FieldNo;
            if (Mode != TBlobStreamMode.bmWrite)
                ReadBlobData();
        }

        public void ReadBlobData()
        {
            byte[] Buffer = null;
            int Size = FDataSet.GetBlobFieldData(FFieldNo, ref Buffer);
            Clear();
            if (Size > 0)
            {
                WriteBuffer(Buffer, Size);
                Position = 0;
            }
        }
    }
}
