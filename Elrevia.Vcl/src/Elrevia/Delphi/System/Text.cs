/*
 * Emulates Pascal-style text-file I/O over a TextReader and a TextWriter. Mode gates each
 * operation: reads need Mode equal to 55217, and writes need Mode to contain every bit of 55218. A
 * failed check sets the I/O result through Unit.SetInOutRes instead of throwing: 104 for reads,
 * 105 for writes, and 106 for a token that will not parse. Numeric reads call SeekEof to skip
 * leading whitespace, then collect one token. Every write method ends in WriteWideString, which
 * right-justifies the text with spaces. The nested TextClass supplies a class reference and a
 * factory for Text.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;
using System.Globalization;


namespace Elrevia.Delphi.System { 
 public class Text  {
    public ushort Mode;
    public ushort Flags;
    public ITextDeviceFactory Factory = null;
    public TextReader Reader = null;
    public TextWriter Writer = null;
    public string Filename;
    public static TTextLineBreakStyle DefaultTextLineBreakStyle;
public void Flush() { Writer?.Flush(); }
 
/// <summary>
/// Returns true only when a Reader exists and Peek returns -1. With no Reader it returns false.
/// </summary>
public bool Eof()
{int Result;
  if ((Reader==null) || (Reader.Peek()!=(-1))) Result = 0; else Result = 1;
  return Result!= 0;;
}
 
public bool Eoln()
{bool Result;
 if (Reader != null) 
  {{
  // End of input is treated as the character 0x1A, so Eoln is also true at end of input.
  int P = Reader.Peek(); char C = (P == -1) ? '\x1A' : (char)P;
  switch (C){  case '\n':  case '\r':  case '\x1A': { Result = true;  break;}
  default: Result = false; break;}
  }}else Result = false;
  return Result;
}
 
public bool SeekEof()
{
// Consumes every character up to and including space, except 26, without checking Mode. It returns
// true when it stops at end of input or at 26, and false at the first printable character.
int I=Reader.Peek();
while ((I != -1)&&(I != 26)&&(I <= ' ')) 
{
Reader.Read();
I = Reader.Peek();
}

return  ( I == -1 ) || ( I == 26 );
}
 
public bool SeekEoln()
{char C; bool Result;

 Result = false;
 if (  Mode  ==  55217 ) 
  {
	C = (char)Reader.Peek();
  	if (C <= ' ')
  	do {
      if ((C == '\n') || (C == '\r') || (C == '\x1A')) { Result = true;   break;}
      Reader.Read();
      C = (char)Reader.Peek();
     } while (!( C > ' ' ));
   }
    else  Unit.SetInOutRes( 104 ) ;
  return Result;

}
 
/// <summary>
/// Keeps only the low byte of the character that was read.
/// </summary>
public AnsiChar ReadAnsiChar()
{return ((AnsiChar)((byte)(ReadWideChar())));}
public char ReadWideChar()
{int r;

 if (  Mode  ==  55217 ) 
   { r = Reader.Read();
     // End of input is reported as 0x1A rather than as an error.
     if ( r == -1 )
	     return '\x1A';
       else 
	     return (char)r;
   }
 else  
  { Unit.SetInOutRes(104); return '\x1A';};
}
 
public int ReadInteger()
{StringBuilder s; int Result, I; int E = default;
 if (!SeekEof())
   {
  s = new StringBuilder(32);
  I = 0;
  do
  {
   if (Reader.Peek()<=' ') break;
   s.Append((char) Reader.Read());
   ++I;
  } while(!(I > 32));
   // The token goes to Unit.bfw. A nonzero E sets the result 106, and the value Unit.bfw returned
   // is still returned.
   Result = Unit.bfw(s.ToString(), ref E);
   if (  E != 0 ) 
    Unit.SetInOutRes( 106  );
  }
   else Result = 0;
  return Result;
}
 
public long ReadInt64()
{StringBuilder s; long Result; int I; int E = default;
 if (!SeekEof())
   {
  s = new StringBuilder(32); I = 0;
  do
  {
   if (Reader.Peek()<=' ') break;
   s.Append((char) Reader.Read());
   ++I;
  } while(!(I > 32));
   // Same flow as ReadInteger, but through Unit.bfy for a 64-bit result.
   Result = Unit.bfy(s.ToString(), ref E);
   if (  E != 0 ) 
    Unit.SetInOutRes( 106  );
  }
   else Result = 0;
  return Result;
}
 
public ulong ReadUInt64()
{StringBuilder s; ulong Result; int I; int E = default;
 if (!SeekEof())
   {
  s = new StringBuilder(32); I = 0;
  do
  {
   if (Reader.Peek()<=' ') break;
   s.Append((char) Reader.Read());
   ++I;
  } while(!(I > 32));
   // Passes the largest ulong as the upper bound.
   Result = Unit.ValUInt64Cvt(s.ToString(), ref E, (ulong)18446744073709551615UL);
   if (  E != 0 ) 
    Unit.SetInOutRes( 106  );
  }
   else Result = 0;
  return Result;
}
 
public AnsiString ReadAnsiString()
{AnsiString Result;
Result.Data= Unit.bhh(ReadWideString());
return Result;
}
 
public string ReadWideString()
{StringBuilder s; int c;
  if (  Mode  ==  55217 ) 
  { s=new StringBuilder(256);
   c=Reader.Peek();
   // Stops before CR or LF and leaves the break in the reader. Another call then returns "" until
   // ReadLn consumes the break.
   while (!((c == 10) || (c == 13))) 
   {
    c = Reader.Read();
    if (c == -1)
     break;
     
     s.Append((char)c);
     
    c=Reader.Peek();
   }
   
  return s.ToString();
  }
   else { Unit.SetInOutRes(104); return ""; }
}
 
public ShortString ReadShortString (int maxLen)
{ ShortString Result;

// Result.Data gets a new 256-byte array before Unit.bgx fills it from Buffer.
Result.Data = new byte[256];
byte[] Buffer = new byte[256];
Unit.bhl(ref Buffer,255, Unit.bgz(ReadAnsiString().Data,1, maxLen));
Unit.bgx(ref Result.Data, Buffer);

return Result; 
}
 
public double ReadFloat()
{StringBuilder s; double Result; int I;
 if (!SeekEof())
   {
   s = new StringBuilder(64);
   I = 0;
   // Takes up to 65 characters. Parsing uses the invariant culture, so "1.5" parses, but "1,5"
   // fails with the result 106 and TryParse leaves Result at 0.
   do
   {
   if (Reader.Peek()<=' ') break;
   s.Append((char) Reader.Read());
   ++I;
   } while(!(I > 64));
   if (!double.TryParse(s.ToString(),NumberStyles.Float,NumberFormatInfo.InvariantInfo,out Result))
    Unit.SetInOutRes( 106 ) ;
   }
   else Result = 0;
  return Result;
}
      
public void ReadLn()
{
 if (Mode == 55217)
   Reader.ReadLine();
 else  
   Unit.SetInOutRes( 104 );
 
}
 
public Text WriteAnsiChar(AnsiChar Ch, int Width)
{return WriteWideChar((char)(byte)Ch,Width);}
public Text WriteWideChar(char Ch, int Width)
{
 // Writing needs Mode to contain every bit of 55218. Otherwise the I/O result is set to 105.
 if ( ( ( Mode  &  55218 ) == 55218) ) 
  { if (Width > 1) WriteSpaces(Width - 1);
	Writer.Write(Ch);
  }
   else  Unit.SetInOutRes( 105 ) ;
  return this;
}
 
public Text WriteBoolean(bool Val, int Width)
{
 if (Val) return  WriteWideString("True",Width); 
   else return WriteWideString("False",Width); 
}
 
public Text WriteInteger(int Val, int Width)
{
 return WriteWideString(Convert.ToString(Val),Width); 
}
 
public Text WriteWideString([In] string S, int Width)
{
 if ( ( ( Mode  &  55218 ) == 55218) ) 
  { if (Width > 0) WriteSpaces(Width - (S?.Length ?? 0));
	Writer.Write(S);
  }
   else  Unit.SetInOutRes( 105 ) ;
  return this;
}
 
public Text WriteAnsiString([In] AnsiString S, int Width)
{
return WriteWideString(Unit.bhi(S.Data),Width);
}
 
public Text WriteShortString([In] ShortString s, int Width)
{
return WriteWideString(Unit.bhg(s.Data),Width);
}
 
public Text WriteFloat(double Val, int Width, int Prec)
{
  if (Prec>0) 
	 return WriteWideString(string.Format(CultureInfo.InvariantCulture, ("{0,"+Width.ToString()+":F"+Prec.ToString()+"}"), Val), Width);
	else 
     return WriteWideString(Val.ToString("0."+Unit.StringOfChar('0',14)+"E+"+Unit.StringOfChar('0',4), CultureInfo.InvariantCulture), Width); 
}
 
public Text WriteInt64(long Val, int Width)
{
 return WriteWideString(Convert.ToString(Val),Width); 
}
 
public Text WriteUInt64(ulong Val, int Width)
{
 return WriteWideString(Convert.ToString(Val),Width); 
}
      
public void WriteLn()
{
 if ( ( ( Mode  &  55218 ) == 55218) ) 
  { Writer.WriteLine(); Writer.Flush(); }
   else  Unit.SetInOutRes( 105 ) ;

}
 
protected internal void WriteSpaces(int Count)
{ 
 if (Count>0) Writer.Write(new String(' ',Count));
}
 
     static Text()
    {
      // Forces Unit's static initialization before the default line break style is set.
      RuntimeHelpers.RunClassConstructor(typeof(Unit).TypeHandle);
      DefaultTextLineBreakStyle = TTextLineBreakStyle.tlbsCRLF;
    }
    
    [ComVisibleAttribute(false)]
	[CLSCompliantAttribute(false)]
    public class TextClass : DelphiClass
     {
	    public static TextClass Instance;
  	    public TextClass() {FInstanceTypeHandle = typeof(Text).TypeHandle;}
  	    
        static TextClass()
	    {
	       Instance = new TextClass();
           RuntimeHelpers.RunClassConstructor(typeof(Text).TypeHandle);
	    }
 	    public virtual object CreateInstance()
        {
          return new Text();
        }
     }

     /// <summary>
     /// These helpers delegate to TObjectHelper. The static ones take the TextClass reference as
     /// Self in place of an instance.
     /// </summary>
     public void Free() { TObjectHelper.Free(this); }
     public DelphiClass ClassType() { return TObjectHelper.ClassType(this); }
     public static string ClassName(TextClass Self) { return TObjectHelper.ClassName(Self); }
     public static bool ClassNameIs(TextClass Self, [In] string Name) { return TObjectHelper.ClassNameIs(Self, Name); }
     public static DelphiClass ClassParent(TextClass Self) { return TObjectHelper.ClassParent(Self); }
     public static Type ClassInfo(TextClass Self) { return TObjectHelper.ClassInfo(Self); }
     public static bool InheritsFrom(TextClass Self, DelphiClass AClass) { return TObjectHelper.InheritsFrom(Self, AClass); }
     public static MemberInfo MethodAddress(TextClass Self, [In] string AName) { return TObjectHelper.MethodAddress(Self, AName); }
     public static string MethodName(TextClass Self, MemberInfo ACode) { return TObjectHelper.MethodName(Self, ACode); }
     public object FieldAddress([In] string AName) { return TObjectHelper.FieldAddress(this, AName); }
     public void Dispatch(ref object Message) { TObjectHelper.Dispatch(this, ref Message); }
    };
  }
