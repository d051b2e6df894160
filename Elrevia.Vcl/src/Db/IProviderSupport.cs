using System;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.Db
{
/// <summary>
/// What a provider asks of the dataset it serves; TDataSet implements it explicitly and hands each
/// call to its protected virtual PS* method.
/// </summary>
public interface IProviderSupport
{
	void PSEndTransaction(bool Commit);
	void PSExecute();
	int PSExecuteStatement(string ASQL, TParams AParams, ref object ResultSet);
	void PSGetAttributes(TList List);
	TIndexDef PSGetDefaultOrder();
	string PSGetKeyFields();
	TParams PSGetParams();
	string PSGetQuoteChar();
	string PSGetTableName();
	TIndexDefs PSGetIndexDefs(TIndexOptions IndexTypes);
	EUpdateError PSGetUpdateException(Exception E, EUpdateError Prev);
	bool PSInTransaction();
	bool PSIsSQLBased();
	bool PSIsSQLSupported();
	void PSReset();
	void PSSetParams(TParams AParams);
	void PSSetCommandText(string CommandText);
	void PSStartTransaction();
	bool PSUpdateRecord(TUpdateKind UpdateKind, TDataSet Delta);
}
}
