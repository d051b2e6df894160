using Elrevia.Vcl.Controls;
using Elrevia.Vcl.Db;
using FormsUnit = Elrevia.Vcl.Forms.Unit;

namespace Elrevia.Vcl.DBCtrls
{
    /// <summary>
    /// The screen and application as data code sees them (Db.Unit.DBScreen, DBApplication), handed
    /// on to Forms' Screen and Application.
    /// </summary>
    public class TVCLScreenApplication : IDBScreen, IDBApplication
    {
        public TDBScreenCursor GetCursor()
        {
            if (FormsUnit.Screen == null) return TDBScreenCursor.dcrDefault;
            switch (FormsUnit.Screen.Cursor)
            {
                case TCursor.crDefault: return TDBScreenCursor.dcrDefault;
                case TCursor.crHourGlass: return TDBScreenCursor.dcrHourGlass;
                case TCursor.crSQLWait: return TDBScreenCursor.dcrSQLWait;
                default: return TDBScreenCursor.dcrOther;
            }
        }

        /// <summary>dcrOther names no shape of its own and leaves the cursor as it is.</summary>
        public void SetCursor(TDBScreenCursor Cursor)
        {
            if (FormsUnit.Screen == null) return;
            switch (Cursor)
            {
                case TDBScreenCursor.dcrDefault: FormsUnit.Screen.Cursor = TCursor.crDefault; break;
                case TDBScreenCursor.dcrHourGlass: FormsUnit.Screen.Cursor = TCursor.crHourGlass; break;
                case TDBScreenCursor.dcrSQLWait: FormsUnit.Screen.Cursor = TCursor.crSQLWait; break;
            }
        }

        public string GetTitle() => FormsUnit.Application != null ? FormsUnit.Application.Title : "";

        public void SetTitle(string Value)
        {
            if (FormsUnit.Application != null) FormsUnit.Application.Title = Value;
        }

        public void ProcessMessages()
        {
            if (FormsUnit.Application != null) FormsUnit.Application.ProcessMessages();
        }
    }
}
