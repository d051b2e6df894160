/*
 * Passes FreeNotification requests for this popup menu on to TComponentHelper.FreeNotification,
 * with both components.
 */
using System.ComponentModel;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.Menus
{
    public partial class TPopupMenu
    {
        public void FreeNotification(Component AComponent) => TComponentHelper.FreeNotification(this, AComponent);
    }
}
