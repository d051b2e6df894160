/*
 * Builds a menu as a tree. Each TMenuItem holds a caption, a short cut, a click handler and its
 * sub-items in the order they were added. TMenu creates one root item, owned by the menu, and
 * exposes it as Items, so the top-level entries are the root's children. TMenuItemHolder carries
 * one item in a field.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;

namespace Elrevia.Vcl.Menus
{
    /// <summary>One entry of a menu; its sub-items are kept in order.</summary>
    public class TMenuItem : Component, IDisposable
    {
        internal string FCaption = "";
        internal TShortCut FShortCut;
        /// <summary>
        /// Add appends here, so index order is insertion order. Add does not check for null or for
        /// an item added twice.
        /// </summary>
        internal global::System.Collections.Generic.List<TMenuItem> FItems = new global::System.Collections.Generic.List<TMenuItem>();
        internal TNotifyEvent FOnClick;

        public TMenuItem(Component AOwner) { TComponentHelper.Create(this, AOwner); }

        /// <summary>
        /// Null becomes "", so Caption never returns null.
        /// </summary>
        public string Caption { get { return FCaption; } set { FCaption = value ?? ""; } }
        public TShortCut ShortCut { get { return FShortCut; } set { FShortCut = value; } }
        public int Count => FItems.Count;
        /// <summary>
        /// An index outside 0..Count-1 throws, as List indexing does.
        /// </summary>
        public TMenuItem this[int Index] => FItems[Index];
        public void Add(TMenuItem Item) { FItems.Add(Item); }
        public event TNotifyEvent OnClick { add { FOnClick += value; } remove { FOnClick -= value; } }
        /// <summary>
        /// Click does nothing when no handler is attached; handlers run in the order they were
        /// added.
        /// </summary>
        public virtual void Click() { FOnClick?.Invoke(this); }
        public new virtual void Dispose() { base.Dispose(); }
    }

    /// <summary>Holds a menu item found by its short cut.</summary>
    internal class TMenuItemHolder
    {
        public TMenuItem Item;
    }

    /// <summary>A menu: the root item holds the entries.</summary>
    public class TMenu : Component, IDisposable
    {
        internal TMenuItem FItems;
        internal TCustomImageList FImages;

        public TMenu(Component AOwner)
        {
            // The component is registered with its owner first; the root item is then created with
            // the menu as its owner.
            TComponentHelper.Create(this, AOwner);
            FItems = new TMenuItem(this);
        }

        public TMenuItem Items => FItems;
        /// <summary>
        /// The setter only stores the reference.
        /// </summary>
        public TCustomImageList Images { get { return FImages; } set { FImages = value; } }
        public new virtual void Dispose() { base.Dispose(); }
    }
}
