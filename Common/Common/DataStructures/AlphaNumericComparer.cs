/*
 * Compares two strings in natural order with a separate index into each, because a run of digits
 * may be a different length in each string. Digit runs are compared as whole numbers, and other
 * characters are compared one pair at a time. When every compared part is equal, the shorter
 * remainder comes first, and an ordinal comparison breaks any remaining tie.
 */
namespace Common.DataStructures {

    /// <summary>
    /// Orders names as people read them: runs of digits by their number ("file2" before "file10"),
    /// other characters without regard to case.
    /// </summary>
    public static class AlphaNumericComparer {

        public static int Compare(string a, string b) {
            int i = 0;
            int j = 0;
            while (i < a.Length && j < b.Length) {
                int result;
                if (char.IsDigit(a[i]) && char.IsDigit(b[j])) {
                    int startA = i;
                    int startB = j;
                    while (i < a.Length && char.IsDigit(a[i])) {
                        i++;
                    }
                    while (j < b.Length && char.IsDigit(b[j])) {
                        j++;
                    }
                    // Leading zeros are trimmed, so "007" and "7" count as the same number. A
                    // longer run is the larger number, and runs of the same length compare
                    // ordinally, digit by digit. For "file2" against "file10", "2" has length 1
                    // and "10" has length 2, so "file2" comes first; the numbers are never parsed,
                    // so no run is too long to compare.
                    string numberA = a.Substring(startA, i - startA).TrimStart('0');
                    string numberB = b.Substring(startB, j - startB).TrimStart('0');
                    result = numberA.Length != numberB.Length
                        ? numberA.Length.CompareTo(numberB.Length)
                        : string.CompareOrdinal(numberA, numberB);
                } else {
                    result = char.ToLowerInvariant(a[i]).CompareTo(char.ToLowerInvariant(b[j]));
                    i++;
                    j++;
                }
                if (result != 0) {
                    return result;
                }
            }
            // The ordinal tiebreak keeps the result from being 0 for strings that differ only in
            // case or in leading zeros, such as "File" against "file" ('F' is below 'f') or "a1"
            // against "a01".
            int rest = (a.Length - i).CompareTo(b.Length - j);
            return rest != 0 ? rest : string.CompareOrdinal(a, b);
        }

    }

}
