/*
 * Declares the data-control interface, the navigator click signature, and navigator button enums
 * in ordinal and flag forms.
 */
using System;
using System.Configuration.Assemblies;
using Elrevia.Delphi;                  // Pascal compatibility library by Elrevia

namespace Elrevia.Vcl.DBCtrls {
public interface IDataControl  {
				                                 Elrevia.Vcl.Db.TDataLink GetDataLink();
				                             }
public delegate void ENavClick(object Sender, TNavigateBtn Button);
/// <summary>
/// Bit n here carries the name of TNavigateBtn ordinal n, so nbRefresh is ordinal 9 and flag 512.
/// That bit needs the ushort backing.
/// </summary>
[Serializable,
 Flags]
public enum TButtonSet : ushort{
	nbFirst	= 1 << 0,
	nbPrior	= 1 << 1,
	nbNext	= 1 << 2,
	nbLast	= 1 << 3,
	nbInsert	= 1 << 4,
	nbDelete	= 1 << 5,
	nbEdit	= 1 << 6,
	nbPost	= 1 << 7,
	nbCancel	= 1 << 8,
	nbRefresh	= 1 << 9
}
[Serializable,
 Flags]
public enum TNavButtonStyle : byte{
	nsAllowTimer	= 1 << 0,
	nsFocusRect	= 1 << 1
}

public enum TNavigateBtn : byte{
	nbFirst,
	nbPrior,
	nbNext,
	nbLast,
	nbInsert,
	nbDelete,
	nbEdit,
	nbPost,
	nbCancel,
	nbRefresh
}
} // Elrevia.Vcl.DBCtrls
