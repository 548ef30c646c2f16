/*
 * Converts numbers, GUIDs, strings and timestamps to text: numbers become fixed-width uppercase
 * hexadecimal, strings get a length prefix, and timestamps use a dotted date layout. Matching
 * readers parse these values back from the front of a string passed by ref. Each reader removes
 * exactly the characters it consumed, so reads must follow the same order the StrPrint calls
 * wrote. It also reads single characters and runs of decimal digits, and splits text at a word
 * boundary.
 */
using System;

namespace Ralvoro.Utils
{
    public class TSolvatoStringUtils
    {
        public static byte ReadBinByte(ref string AStr)
        {
            if (AStr.Length == 0)
            {
                throw new Exception("Trying to parse an empty string");
            }

            // The char is cast to a byte, so a character above 255 keeps only its low eight bits.
            byte result = (byte)AStr[0];
            AStr = AStr.Remove(0, 1);

            return result;
        }

        public static int ReadCardinal(ref string AStr)
        {
            if (AStr.Length == 0)
            {
                throw new Exception("Trying to parse an empty string");
            }

            int result = 0;
            do
            {
                byte code = ReadBinByte(ref AStr);
                // Subtracting 48 turns a digit character into its value; for example "42x" yields
                // 42 and leaves "x" in AStr.
                result = result * 10 + (code - 48);
            } while ((AStr.Length > 0) && (AStr[0] >= '0') && (AStr[0] <= '9'));

            return result;
        }

        public static string StrPrint(int ASourceInt)
        {
            return string.Format("{0:X8}", ASourceInt);
        }

        public static string StrPrint(byte ASourceByte)
        {
            return string.Format("{0:X2}", ASourceByte);
        }

        public static string StrPrint(short ASourceWord)
        {
            return string.Format("{0:X4}", ASourceWord);
        }

        public static string StrPrint(long ASourceLong)
        {
            return string.Format("{0:X16}", ASourceLong);
        }

        public static string StrPrint(Guid ASourceGUID)
        {
            return ASourceGUID.ToString();
        }

        public static string StrPrint(string ASourceStr)
        {
            // The length is written as four hex digits, so "abc" becomes "0003abc";
            // StrScanfLengthStr reads this back.
            return TSolvatoStringUtils.StrPrint((short)ASourceStr.Length) + ASourceStr;
        }

        public static string StrPrint(DateTime ASourceDateTime)
        {
            return ASourceDateTime.ToString("yyyy.MM.dd HH:mm:ss");
        }

        public static int StrScanfInt(ref string ASourceStr)
        {
            // Exactly eight hex characters are consumed, and HexNumber reads them as two's
            // complement, so "FFFFFFFF" gives -1.
            int result = Int32.Parse(ASourceStr.Substring(0, 8),
                System.Globalization.NumberStyles.HexNumber);
            ASourceStr = ASourceStr.Remove(0, 8);

            return result;
        }

        public static byte StrScanfByte(ref string ASourceStr)
        {
            byte result = Byte.Parse(ASourceStr.Substring(0, 2),
                System.Globalization.NumberStyles.HexNumber);
            ASourceStr = ASourceStr.Remove(0, 2);

            return result;
        }

        public static short StrScanfWord(ref string ASourceStr)
        {
            short result = Int16.Parse(ASourceStr.Substring(0, 4),
                System.Globalization.NumberStyles.HexNumber);
            ASourceStr = ASourceStr.Remove(0, 4);

            return result;
        }

        public static long StrScanfLong(ref string ASourceStr)
        {
            long result = Int64.Parse(ASourceStr.Substring(0, 16),
                System.Globalization.NumberStyles.HexNumber);
            ASourceStr = ASourceStr.Remove(0, 16);

            return result;
        }

        public static Guid StrScanfGUID(ref string ASourceStr)
        {
            throw new Exception("Method not implmented");
        }

        public static string StrScanfLengthStr(ref string ASourceStr)
        {
            // The four-digit hex prefix written by StrPrint(string) gives the number of characters
            // to take after it.
            short length = TSolvatoStringUtils.StrScanfWord(ref ASourceStr);
            string result = ASourceStr.Substring(0, length);
            ASourceStr = ASourceStr.Remove(0, length);

            return result;
        }

        public static DateTime StrScanfDateTime(ref string ASourceStr)
        {
            // These fixed offsets match the "yyyy.MM.dd HH:mm:ss" layout of StrPrint(DateTime);
            // the separators at positions 4, 7, 10, 13 and 16 are skipped without being checked.
            short year = Int16.Parse(ASourceStr.Substring(0, 4));
            short month = Int16.Parse(ASourceStr.Substring(5, 2));
            short day = Int16.Parse(ASourceStr.Substring(8, 2));
            short hour = Int16.Parse(ASourceStr.Substring(11, 2));
            short minute = Int16.Parse(ASourceStr.Substring(14, 2));
            short second = Int16.Parse(ASourceStr.Substring(17, 2));

            // The whole layout is 19 characters long.
            ASourceStr = ASourceStr.Remove(0, 19);

            return new DateTime(year, month, day, hour, minute, second);
        }

        // Breaks aSource after MaxLength characters, moving the split back to the
        // last space when a word would otherwise be cut
        public static void BreakString(string aSource, out string aDest1, out string aDest2, int MaxLength)
        {
            if (aSource.Length <= MaxLength)
            {
                aDest1 = aSource;
                aDest2 = "";
            }
            else
            {
                aDest1 = aSource.Substring(0, MaxLength);
                aDest2 = aSource.Substring(MaxLength);

                int SpaceIndex = aDest1.LastIndexOf(' ');
                // The split moves back only when the cut falls inside a word and a space exists
                // after position 0. For example, "hello world" with MaxLength 8 becomes "hello"
                // and "world".
                if ((aDest2[0] != ' ') && (SpaceIndex > 0))
                {
                    aDest1 = aSource.Substring(0, SpaceIndex).Trim();
                    aDest2 = aSource.Substring(SpaceIndex).Trim();
                }
            }
        }
    }
}
