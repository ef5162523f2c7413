/*
 * Equality for DatabaseMergeFieldStyle: two nulls are equal, one null is not, otherwise the
 * style's own Equals decides; hashes combine IsJoinedField, FieldName and Name.
 */
using LibLbx;

namespace LbxViewBase.Wpf.Extension;

public class DatabaseMergeFieldStyleComparer : IEqualityComparer<DatabaseMergeFieldStyle>
{
    public bool Equals(DatabaseMergeFieldStyle? x, DatabaseMergeFieldStyle? y)
    {
        if (x == null)
        {
            return y == null;
        }
        if (y == null)
        {
            return x == null;
        }
        return x.Equals(y);
    }

    public int GetHashCode(DatabaseMergeFieldStyle obj)
    {
        return HashCode.Combine(obj.IsJoinedField, obj.FieldName, obj.Name);
    }
}
