/*
 * String helpers that use 1-based positions and return 0 for "not found": prefix and suffix tests,
 * repetition, left and right slices, offset search and Soundex phonetic codes. Soundex maps each
 * letter through GetSoundexCode and CSoundexTable, and SoundexSimilar and SoundexProc compare the
 * codes of two strings.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.System;
using Elrevia.Vcl.SysConst;
using Elrevia.Vcl.SysUtils;
using Elrevia.Vcl.Windows;
using System;
using System.Runtime.InteropServices;
using System.Text;


namespace Elrevia.Vcl.StrUtils {
    public class Unit {
        public static TCompareTextProc ResemblesProc;
        internal static byte[] AlphaNumeric;
        /// <summary>
        /// Soundex codes indexed by letter, 'A' to 'Z'. 0 marks the vowels (and Y), -1 marks H and
        /// W, which have no code.
        /// </summary>
        internal static readonly sbyte[] CSoundexTable = new sbyte[] {0, 1, 2, 3, 0, 1, 2, -1, 0, 2, 2, 4, 5, 5, 0, 1, 2, 6, 2, 3, 0, 1, -1, 2, 0, 2};

        /// <summary>
        /// Tries an exact StartsStr first and only upper-cases both strings when that fails, so a
        /// case-sensitive match skips the UpperCase calls.
        /// </summary>
        public static bool StartsText([In] string ASubText, [In] string AText) {
            bool Result;

            Result = StartsStr(ASubText, AText);
            if (!Result) Result = StartsStr(Vcl.SysUtils.Unit.UpperCase(ASubText), Vcl.SysUtils.Unit.UpperCase(AText));

            return Result;
        }

        public static bool StartsStr([In] string ASubText, [In] string AText) {
            int Result;
            Result = 0;
            // A null or empty AText gives false even when ASubText is empty; a null ASubText with
            // non-empty AText makes StartsWith throw.
            if ((AText?.Length ?? 0) == 0 || !AText.StartsWith(ASubText)) Result = 0; else Result = 1;

            return Result != 0;
        }

        public static bool EndsStr([In] string ASubText, [In] string AText) {
            int Result;
            Result = 0;
            if ((AText?.Length ?? 0) == 0 || !AText.EndsWith(ASubText)) Result = 0; else Result = 1;
            return Result != 0;
        }

        /// <summary>
        /// ACount of zero or less, or a null AText, gives an empty string.
        /// </summary>
        public static string DupeString([In] string AText, int ACount) {
            StringBuilder Result = new StringBuilder((AText?.Length ?? 0) * (ACount > 0 ? ACount : 0));

            if (ACount > 0) {
                do {
                    Result.Append(AText);
                    ACount--;
                }
                while (ACount > 0);
            }

            return Result.ToString();
        }

        public static string LeftStr([In] string AText, [In] int ACount) => Elrevia.Delphi.System.Unit.bha(AText, 1, ACount);

        /// <summary>
        /// The start is Length + 1 - ACount, so "Hello" with ACount 2 passes start 4.
        /// </summary>
        public static string RightStr([In] string AText, [In] int ACount) => Elrevia.Delphi.System.Unit.bha(AText, (AText?.Length ?? 0) + 1 - ACount, ACount);

        public static int PosEx([In] string SubStr, [In] string S, int Offset = 1) {
            // Offset is 1-based and the result is shifted back by one, so PosEx("l", "Hello", 4)
            // finds index 3 and returns 4, and a miss (-1) becomes 0.
            if (Offset <= 0 || (S?.Length ?? 0) == 0 || Offset > (S?.Length ?? 0)) return 0;
            else return S.IndexOf(SubStr, Offset - 1) + 1;
        }

        internal static int GetSoundexCode(int AChar) {
            int Result;

            Result = 0;
            AChar = Elrevia.Delphi.System.Unit.UpCase((char)AChar);
            // Anything outside 'A' to 'Z' after UpCase gets 0, the same as a vowel.
            if (AChar >= 65 && AChar <= 90) Result = CSoundexTable[AChar - 65];

            return Result;
        }

        public static string Soundex([In] string AText, TSoundexLength ALength = TSoundexLength.LENGTH4) {
            int LLastDig;
            int D;
            string Result;

            Result = "";
            if ((AText?.Length ?? 0) != 0) {
                Result = Elrevia.Delphi.System.Unit.bhf(Elrevia.Delphi.System.Unit.UpCase(AText[0]));
                // The first letter's code seeds LLastDig, so a following letter with the same code
                // adds no digit.
                LLastDig = GetSoundexCode(AText[0]);
                for (int I = 2; I <= AText.Length; I++) {
                    D = GetSoundexCode(AText[I - 1]);
                    if ((D > 0) && (D != LLastDig)) {
                        Result += Vcl.SysUtils.Unit.IntToStr(D);
                        if ((Result?.Length ?? 0) == (int) ALength) {
                            break;
                        }
                    }

                    // H and W (-1) leave LLastDig unchanged, so in "Ashcraft" the c repeats the s
                    // code 2 across the h and is skipped; vowels store 0, so a repeated code after
                    // a vowel is added again.
                    if (D != -1) LLastDig = D;
                }

                // A result shorter than ALength gets ALength '0' characters appended before going
                // through bha with 1 and ALength.
                if ((Result?.Length ?? 0) < (int) ALength) Result = Elrevia.Delphi.System.Unit.bha(Result + DupeString("0", (int) ALength), 1, (int) ALength);
            }

            return Result;
        }

        public static bool SoundexSimilar([In] string AText, [In] string AOther, TSoundexLength ALength = TSoundexLength.LENGTH4) => Soundex(AText, ALength) == Soundex(AOther, ALength);

        public static bool SoundexProc([In] string AText, [In] string AOther) => SoundexSimilar(AText, AOther, TSoundexLength.LENGTH4);

        public static char[] CharArrayOf([In] string AText) {
            char[] Result = new char[0];
            if ((AText?.Length ?? 0) > 0) Result = AText.ToCharArray();
            return Result;
        }

        public static void ReleaseStringUtilities() {
        }
    }
}
