/*
 * Declares theme enums: TThemedElement lists the themed element kinds, and one enum per part kind
 * names its states. Every part enum here starts with DontCare 0 and Root 1, with states numbered
 * from 2, and their values are explicit, so reordering lines leaves them unchanged.
 */
namespace Elrevia.Vcl.Themes
{
    /// <summary>
    /// Push buttons take five states, 2 to 6; radio buttons then use two blocks of four Normal,
    /// Hot, Pressed, Disabled values, 7 to 14, and check boxes use three blocks, 15 to 26, e.g.
    /// mixed hot is 15 + 8 + 1 = 24.
    /// </summary>
    public enum TThemedButton : byte
    {
        tbButtonDontCare = 0, 
        tbButtonRoot = 1, 
        tbPushButtonNormal = 2, 
        tbPushButtonHot = 3, 
        tbPushButtonPressed = 4, 
        tbPushButtonDisabled = 5, 
        tbPushButtonDefaulted = 6, 
        tbRadioButtonUncheckedNormal = 7, 
        tbRadioButtonUncheckedHot = 8, 
        tbRadioButtonUncheckedPressed = 9, 
        tbRadioButtonUncheckedDisabled = 10, 
        tbRadioButtonCheckedNormal = 11, 
        tbRadioButtonCheckedHot = 12, 
        tbRadioButtonCheckedPressed = 13, 
        tbRadioButtonCheckedDisabled = 14, 
        tbCheckBoxUncheckedNormal = 15, 
        tbCheckBoxUncheckedHot = 16, 
        tbCheckBoxUncheckedPressed = 17, 
        tbCheckBoxUncheckedDisabled = 18, 
        tbCheckBoxCheckedNormal = 19, 
        tbCheckBoxCheckedHot = 20, 
        tbCheckBoxCheckedPressed = 21, 
        tbCheckBoxCheckedDisabled = 22, 
        tbCheckBoxMixedNormal = 23, 
        tbCheckBoxMixedHot = 24, 
        tbCheckBoxMixedPressed = 25, 
        tbCheckBoxMixedDisabled = 26, 
        tbGroupBoxNormal = 27, 
        tbGroupBoxDisabled = 28, 
        tbUserButton = 29
    }
    public enum TThemedClock : byte
    {
        tcClockDontCare = 0, 
        tcClockRoot = 1, 
        tcTimeNormal = 2
    }
    /// <summary>
    /// The drop-down button states follow the Normal, Hot, Pressed, Disabled order, 2 to 5.
    /// </summary>
    public enum TThemedComboBox : byte
    {
        tcComboBoxDontCare = 0, 
        tcComboBoxRoot = 1, 
        tcDropDownButtonNormal = 2, 
        tcDropDownButtonHot = 3, 
        tcDropDownButtonPressed = 4, 
        tcDropDownButtonDisabled = 5
    }
    public enum TThemedEdit : byte
    {
        teEditDontCare = 0, 
        teEditRoot = 1, 
        teEditTextNormal = 2, 
        teEditTextHot = 3, 
        teEditTextSelected = 4, 
        teEditTextDisabled = 5, 
        teEditTextFocused = 6, 
        teEditTextReadOnly = 7, 
        teEditTextAssist = 8, 
        teEditCaret = 9
    }
    /// <summary>
    /// Members have no explicit values, so they number 0 to 23 in declaration order, teButton 0
    /// through teWindow 23; inserting or moving a name shifts every value after it.
    /// </summary>
    public enum TThemedElement : byte
    {
        teButton, teClock, teComboBox, teEdit, teExplorerBar, teHeader, teListView, teMenu, tePage, 
        teProgress, teRebar, teScrollBar, teSpin, teStartPanel, teStatus, teTab, teTaskBand, teTaskBar, 
        teToolBar, teToolTip, teTrackBar, teTrayNotify, teTreeview, teWindow
    }
    /// <summary>
    /// Header background, close, pin and selected pin states come in blocks of three, Normal, Hot,
    /// Pressed, from 2 to 13; group collapse and expand states also come in blocks of three.
    /// </summary>
    public enum TThemedExplorerBar : byte
    {
        tebExplorerBarDontCare = 0, 
        tebExplorerBarRoot = 1, 
        tebHeaderBackgroundNormal = 2, 
        tebHeaderBackgroundHot = 3, 
        tebHeaderBackgroundPressed = 4, 
        tebHeaderCloseNormal = 5, 
        tebHeaderCloseHot = 6, 
        tebHeaderClosePressed = 7, 
        tebHeaderPinNormal = 8, 
        tebHeaderPinHot = 9, 
        tebHeaderPinPressed = 10, 
        tebHeaderPinSelectedNormal = 11, 
        tebHeaderPinSelectedHot = 12, 
        tebHeaderPinSelectedPressed = 13, 
        /// <summary>
        /// Several members share a line here; their explicit values still run on without gaps, 14
        /// to 17.
        /// </summary>
        tebIEBarMenuNormal = 14, tebIEBarMenuHot = 15, tebIEBarMenuPressed = 16, tebNormalGroupBackground = 17, 
        tebNormalGroupCollapseNormal = 18, 
        tebNormalGroupCollapseHot = 19, 
        tebNormalGroupCollapsePressed = 20, 
        tebNormalGroupExpandNormal = 21, 
        tebNormalGroupExpandHot = 22, 
        tebNormalGroupExpandPressed = 23, 
        tebNormalGroupHead = 24, tebSpecialGroupBackground = 25, 
        tebSpecialGroupCollapseSpecial = 26, 
        tebSpecialGroupCollapseHot = 27, 
        tebSpecialGroupCollapsePressed = 28, 
        tebSpecialGroupExpandSpecial = 29, 
        tebSpecialGroupExpandHot = 30, 
        tebSpecialGroupExpandPressed = 31, 
        tebSpecialGroupHead = 32
    }
    /// <summary>
    /// Items take three blocks of Normal, Hot, Pressed: plain 2 to 4, left 5 to 7, right 8 to 10,
    /// then the two sort arrows are 11 and 12.
    /// </summary>
    public enum TThemedHeader : byte
    {
        thHeaderDontCare = 0, 
        thHeaderRoot = 1, 
        thHeaderItemNormal = 2, 
        thHeaderItemHot = 3,  
        thHeaderItemPressed = 4, 
        thHeaderItemLeftNormal = 5, 
        thHeaderItemLeftHot = 6, 
        thHeaderItemLeftPressed = 7, 
        thHeaderItemRightNormal = 8, 
        thHeaderItemRightHot = 9, 
        thHeaderItemRightPressed = 10, 
        thHeaderSortArrowSortedUp = 11, 
        thHeaderSortArrowSortedDown = 12
    }
    /// <summary>
    /// List item states 2 to 6 are followed by group, detail, sort detail and empty-text members, 7
    /// to 10.
    /// </summary>
    public enum TThemedListview : byte
    {
        tlListviewDontCare = 0, 
        tlListviewRoot = 1, 
        tlListItemNormal = 2, 
        tlListItemHot = 3, 
        tlListItemSelected = 4, 
        tlListItemDisabled = 5, 
        tlListItemSelectedNotFocus = 6, 
        tlListGroup = 7, 
        tlListDetail = 8, 
        tlListSortDetail = 9, 
        tlEmptyText = 10
    }
    public enum TThemedMenu : byte
    {
        tmMenuDontCare = 0, 
        tmMenuRoot = 1, 
        tmMenuItemNormal = 2, 
        tmMenuItemSelected = 3, 
        tmMenuItemDemoted = 4, 
        tmMenuDropDown = 5, tmMenuBarItem = 6, tmMenuBarDropDown = 7, 
        tmChevron = 8, 
        tmSeparator = 9
    }
    /// <summary>
    /// Four directions each take a block of four states, Normal, Hot, Pressed, Disabled, so 2 + 4 ×
    /// 3 = 14 starts the horizontal down block.
    /// </summary>
    public enum TThemedPage : byte
    {
        tpPageDontCare = 0, 
        tpPageRoot = 1, 
        tpUpNormal = 2, 
        tpUpHot = 3, 
        tpUpPressed = 4, 
        tpUpDisabled = 5, 
        tpDownNormal = 6, 
        tpDownHot = 7, 
        tpDownPressed = 8, 
        tpDownDisabled = 9, 
        tpUpHorzNormal = 10, 
        tpUpHorzHot = 11, 
        tpUpHorzPressed = 12, 
        tpUpHorzDisabled = 13, 
        tpDownHorzNormal = 14, 
        tpDownHorzHot = 15, 
        tpDownHorzPressed = 16, 
        tpDownHorzDisabled = 17
    }
}
