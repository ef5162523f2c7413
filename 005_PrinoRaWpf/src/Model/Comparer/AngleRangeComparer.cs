/*
 * Equality comparer for (Start, End) int pairs. Two pairs are equal only when both ends match, so
 * (10, 20) and (20, 10) differ.
 */
using System.Collections.Generic;

namespace PrinoRa.Wpf.Model.Comparer
{
    public class AngleRangeComparer : IEqualityComparer<(int Start, int End)>
    {
        public bool Equals((int Start, int End) x, (int Start, int End) y)
        {
            return x.Start == y.Start && x.End == y.End;
        }

        public int GetHashCode((int Start, int End) obj)
        {
            unchecked
            {
                // Standard 17/23 combine inside unchecked, so overflow wraps instead of throwing;
                // (1, 2) hashes to (17 * 23 + 1) * 23 + 2 = 9018.
                int hash = 17;
                hash = hash * 23 + obj.Start.GetHashCode();
                hash = hash * 23 + obj.End.GetHashCode();
                return hash;
            }
        }
    }
}
