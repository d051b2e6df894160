namespace Elrevia.Vcl.SqlExpr
{
    public partial class Unit
    {
        /// <summary>
        /// Scans Start from its second character, skipping text between quotes (' or QuoteChar).
        /// With EndParam false it gives the position just before the next ':' that starts a
        /// parameter name, so the text from the following position begins with the ':'. With
        /// EndParam true it gives the position of the first character that ends the name. 0 when
        /// there is none.
        /// </summary>
        internal static int NextPiece(string Start, bool InLiteral, char QuoteChar, bool EndParam = false)
        {
            int Len = Start != null ? Start.Length : 0;
            for (int I = 1; I < Len; I++)
            {
                char C = Start[I];
                if (C == '\'' || C == QuoteChar)
                    InLiteral = !InLiteral;
                else if (!InLiteral)
                {
                    if (EndParam)
                    {
                        if (!char.IsLetterOrDigit(C) && C != '_')
                            return I + 1;
                    }
                    else if (C == ':' && I + 1 < Len && Start[I + 1] != ':' && Start[I + 1] != '=' && Start[I - 1] != ':' && !char.IsLetterOrDigit(Start[I - 1]))
                        return I;
                }
            }
            return 0;
        }
    }
}
