using System;
using System.Runtime.InteropServices;

namespace Elrevia.Vcl.Db
{
public enum TDBScreenCursor : byte{
	dcrDefault,
	dcrHourGlass,
	dcrSQLWait,
	dcrOther
}

/// <summary>
/// The screen as data code sees it: only the cursor shape. Db.Unit.DBScreen holds the one in use.
/// </summary>
public interface IDBScreen
{
	TDBScreenCursor GetCursor();
	void SetCursor(TDBScreenCursor Cursor);
}

public interface IDBApplication
{
	string GetTitle();
	void SetTitle([In] string Value);
	void ProcessMessages();
}

/// <summary>
/// A session that keeps passwords for the password dialog.
/// </summary>
public interface IDBSession
{
	void AddPassword([In] string Password);
	void RemovePassword([In] string Password);
	void RemoveAllPasswords();
}
}
