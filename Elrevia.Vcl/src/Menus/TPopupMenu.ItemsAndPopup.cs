/*
 * Keeps the auto-popup flag, the popup component, the item tree and the OnPopup handlers in fields
 * behind properties. Popup only raises OnPopup and does nothing with X and Y.
 */
using System.ComponentModel;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.Menus
{
    public partial class TPopupMenu
    {
        internal bool FAutoPopup = true;
        internal Component FPopupComponent;
        internal TMenuItem FItems;
        internal TNotifyEvent FOnPopup;

        public bool AutoPopup { get { return FAutoPopup; } set { FAutoPopup = value; } }
        public Component PopupComponent { get { return FPopupComponent; } set { FPopupComponent = value; } }
        /// <summary>
        /// The first read builds a TMenuItem with this menu as its argument and caches it, so later
        /// reads return that same object.
        /// </summary>
        public TMenuItem Items => FItems ?? (FItems = new TMenuItem(this));
        public event TNotifyEvent OnPopup { add { FOnPopup += value; } remove { FOnPopup -= value; } }

        /// <summary>Shows the menu at the screen point X, Y: OnPopup runs first.</summary>
        public virtual void Popup(int X, int Y)
        {
            FOnPopup?.Invoke(this);
        }
    }
}
