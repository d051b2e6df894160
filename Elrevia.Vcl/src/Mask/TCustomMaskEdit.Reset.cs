namespace Elrevia.Vcl.Mask
{
    public partial class TCustomMaskEdit
    {
        /// <summary>The text when the edit last received the focus; Reset puts it back.</summary>
        internal string FOldValue = "";

        protected internal override void DoEnter()
        {
            FOldValue = Text;
            base.DoEnter();
        }

        /// <summary>Undoes the changes made since the edit received the focus.</summary>
        public void Reset()
        {
            if (Modified)
            {
                Text = FOldValue;
                Modified = false;
            }
        }
    }
}
