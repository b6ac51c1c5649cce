/*
 * Builds Finnish invoice reference numbers: strips leading zeros, checks the length, appends a
 * check digit from weights 7, 3, 1 repeated from the rightmost digit, and optionally splits the
 * result into space-separated groups of five.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Zenlero.Extensions;

namespace Zenlero
{
    public static class FinnishInvoiceTools
    {
        public static string MakeReferenceNumber(int input, bool groupDigits = true)
        {
            // Invariant culture keeps the digits free of group separators; a negative input keeps
            // its minus sign and is rejected by the digit check.
            return MakeReferenceNumber(input.ToString(System.Globalization.CultureInfo.InvariantCulture), groupDigits);
        }

        /// <summary>
        /// Makes finnish invoice refernce number from digit string.
        /// </summary>
        /// <param name="input">Input number</param>
        /// <param name="groupDigits">If <c>true</c> resulting string's digits will be grouped with spaces as finnish convention requires</param>
        /// <returns>Finnish invoice reference number</returns>
        public static string MakeReferenceNumber(string input, bool groupDigits = true)
        {
            if (input == null) { throw new ArgumentNullException("input"); }

            // Leading zeros are dropped before the length check and never appear in the result, so
            // "00123" and "123" give the same reference.
            string inputTrimmed = input.TrimStart('0');
            // The 3 to 19 limit applies to the digits before the check digit, so a full reference
            // has 4 to 20 digits; non-digits pass here and are rejected in the check-digit
            // calculation.
            if (inputTrimmed.Length < 3 || inputTrimmed.Length > 19)
            {
                throw new ArgumentOutOfRangeException("input", "Input length (without preceding zeros) should be 3 - 19.");
            }

            string noSpacesResult = inputTrimmed +
                                    CalculateReferenceNumberCheckDigit(inputTrimmed).
                                        ToString(System.Globalization.CultureInfo.InvariantCulture);

            if (!groupDigits) return noSpacesResult;

            // Groups of five are counted from the right, so a shorter group comes first, and the
            // groups are joined with single spaces.
            return noSpacesResult.
                Reverse().
                Paginate(5).
                Select(g => g.Reverse().JoinAsText(string.Empty)).
                Reverse().
                JoinAsText(" ");
        }

        public static int CalculateReferenceNumberCheckDigit(string input)
        {
            if (input == null) { throw new ArgumentNullException("input"); }
            if (input.Length < 1) { throw new ArgumentOutOfRangeException("input", "Input cannot be empty."); }
            if (!Regex.IsMatch(input, "^[0-9]+$"))
            {
                throw new ArgumentOutOfRangeException("input", "Only digits 0-9 are allowed!");
            }
            
            // Reversing gives the rightmost digit weight 7; Zip stops at the input's end because
            // the weights never run out. Example "1234": 4*7 + 3*3 + 2*1 + 1*7 = 46.
            var totalSum = input.Reverse().Select(char.GetNumericValue).
                Zip(GetReferenceNumberCheckDigitMultipliers(), (digit, multiplier) => ((int) digit)*multiplier).Sum();
            
            // The outer modulo maps a remainder of 0 to check digit 0 instead of 10; for the sum
            // 46, (10 - 6) % 10 = 4, so "1234" becomes "12344".
            return (10 - (totalSum%10))%10;
        }

        /// <summary>
        /// An endless 7, 3, 1 cycle; it must only be consumed alongside a finite sequence, as Zip
        /// does.
        /// </summary>
        private static IEnumerable<int> GetReferenceNumberCheckDigitMultipliers()
        {
            while (true)
            {
                yield return 7;
                yield return 3;
                yield return 1;
            }
        }
    }
}
