using System.ComponentModel;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.DBGrids
{
    /// <summary>A component that carries a column collection to and from a stream.</summary>
    public class TColumnsWrapper : Component
    {
        internal TDBGridColumns FColumns;

        public TColumnsWrapper(Component AOwner) { TComponentHelper.Create(this, AOwner); }

        public void Free() { Elrevia.Delphi.System.TObjectHelper.Free(this); }

        public TDBGridColumns Columns { get { return FColumns; } set { FColumns = value; } }
    }
}
