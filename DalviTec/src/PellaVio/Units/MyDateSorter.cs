/*
 * Compares two strings in natural order for non-generic sorting APIs. Each string is split into
 * runs of digits and runs of other characters, and runs are compared pair by pair: digit runs by
 * numeric value, others by string comparison. The first differing pair decides, and a string that
 * runs out first sorts earlier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
 
namespace PellaVio.Units
{
    public class MyDateSorter : IComparer
    {
        private enum ChunkType { Alphanumeric, Numeric };
 
        /// <summary>
        /// Returns true when ch is the same kind as otherCh, the run's first character: both digits
        /// or both non-digits.
        /// </summary>
        private bool InChunk(char ch, char otherCh)
        {
            ChunkType type = ChunkType.Alphanumeric;
 
            if (char.IsDigit(otherCh))
            {
                type = ChunkType.Numeric;
            }
 
            if ((type == ChunkType.Alphanumeric && char.IsDigit(ch))
                || 
                (type == ChunkType.Numeric && !char.IsDigit(ch)))
            {
                return false;
            }
 
            return true;
        }
 
        public int Compare(object x, object y)
        {
          string s1 = x as string;
          string s2 = y as string;
 
          // If either argument is null or not a string, the two are reported equal.
          if (s1 == null || s2 == null)
          {
            return 0;
          }
 
          int thisMarker = 0, thatMarker = 0;
          long thisNumericChunk = 0, thatNumericChunk = 0;
 
          // Example: "a2" vs "a10" splits into "a","2" and "a","10"; the "a" runs tie and 2 < 10
          // gives -1, while plain string order would put "a10" first.
          while ((thisMarker < s1.Length) || (thatMarker < s2.Length))
          {
            // After equal runs, the string with characters left sorts later: "ab" vs "ab1" returns
            // -1.
            if (thisMarker >= s1.Length)
            {
              return -1;
            }
            else if (thatMarker >= s2.Length)
            {
              return 1;
            }
            char thisCh = s1[thisMarker];
            char thatCh = s2[thatMarker];
 
            StringBuilder thisChunk = new StringBuilder();
            StringBuilder thatChunk = new StringBuilder();
 
            while ((thisMarker < s1.Length) && (thisChunk.Length == 0 || InChunk(thisCh, thisChunk[0])))
            {
              thisChunk.Append(thisCh);
              thisMarker++;
 
              if (thisMarker < s1.Length)
              {
                thisCh = s1[thisMarker];
              }
            }
 
            while ((thatMarker < s2.Length) && (thatChunk.Length == 0 || InChunk(thatCh, thatChunk[0])))
            {
              thatChunk.Append(thatCh);
              thatMarker++;

              if (thatMarker < s2.Length)
              {
                thatCh = s2[thatMarker];
              }
            }

            int result = 0;
            // If both chunks contain numeric characters, sort them numerically 
            if (char.IsDigit(thisChunk[0]) && char.IsDigit(thatChunk[0]))
            {
              // Convert.ToInt64 throws OverflowException for a digit run beyond long's range, such
              // as a twenty-digit number.
              thisNumericChunk = Convert.ToInt64(thisChunk.ToString());
              thatNumericChunk = Convert.ToInt64(thatChunk.ToString());
 
              if (thisNumericChunk < thatNumericChunk)
              {
                result = -1;
              }
 
              if (thisNumericChunk > thatNumericChunk)
              {
                result = 1;
              }
            }
            else
            {
              // String.CompareTo uses the current culture, so non-digit runs follow culture rules
              // rather than ordinal character codes.
              result = thisChunk.ToString().CompareTo(thatChunk.ToString());
            }
 
            if (result != 0)
            {
              return result;
            }
          }

          return 0;
        }
    }
 
}
