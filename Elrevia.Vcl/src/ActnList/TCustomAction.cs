/*
 * Holds an action list that refers to an image list, and actions that carry a checked flag, a
 * group index, an image index and a link back to their list; every property reads or writes its
 * field directly, with no change notification.
 */
using System.ComponentModel;
using Elrevia.Vcl.Classes;
using Elrevia.Vcl.Controls;

namespace Elrevia.Vcl.ActnList
{
    /// <summary>A list of actions with the images they show.</summary>
    public class TCustomActionList : Component, System.IDisposable
    {
        internal TCustomImageList FImages;
        public TCustomActionList(Component AOwner) { TComponentHelper.Create(this, AOwner); }
        public TCustomImageList Images { get { return FImages; } set { FImages = value; } }
        /// <summary>
        /// Being virtual, this Dispose can be overridden; it only calls the base Dispose.
        /// </summary>
        public new virtual void Dispose() { base.Dispose(); }
    }

    /// <summary>An action of an action list: checked state, group and image.</summary>
    public class TCustomAction : TBasicAction
    {
        internal bool FChecked;
        internal int FGroupIndex;
        /// <summary>
        /// Starts at -1, so a new action has no image index until one is set.
        /// </summary>
        internal int FImageIndex = -1;
        internal TCustomActionList FActionList;

        public TCustomAction(Component AOwner) : base(AOwner) { }

        public bool Checked { get { return FChecked; } set { FChecked = value; } }
        public int GroupIndex { get { return FGroupIndex; } set { FGroupIndex = value; } }
        public int ImageIndex { get { return FImageIndex; } set { FImageIndex = value; } }
        public TCustomActionList ActionList { get { return FActionList; } set { FActionList = value; } }
    }
}
