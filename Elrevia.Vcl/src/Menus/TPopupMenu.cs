using System;
using System.ComponentModel;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.Menus
{
    /// <summary>
    /// A menu that pops up over a control (TControl.PopupMenu). Only the component itself is here;
    /// its items and showing it belong to the Menus unit's later parts.
    /// </summary>
    public partial class TPopupMenu : Component, IDisposable
    {
        public TPopupMenu(Component AOwner) { TComponentHelper.Create(this, AOwner); }

        public new virtual void Dispose() { base.Dispose(); }
    }
}
