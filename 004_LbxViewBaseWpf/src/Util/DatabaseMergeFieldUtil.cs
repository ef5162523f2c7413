/*
 * Decides whether a database selection matches the current one and builds field lists from data
 * tables. All three comparison overloads funnel into one test: the same file name regardless of
 * folder, the same table name, and every earlier merge field found among the later ones. Field and
 * merge-field lists are read from column captions. Reassociation maps an old field to a new one by
 * a case-insensitive name match.
 */
using LibLbx;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;


namespace LbxViewBase.Wpf.Util;

public static class DatabaseMergeFieldUtil
{
    public class DatabaseMergeFieldSettings
    {
        public string FilePath;
        public string TableName;
        public DatabaseMergeFieldStyle[] MergeFieldStyles;
    }

    public class DatabaseDataTableSettings
    {
        public string FilePath;
        public string TableName;
        public DataTable DataTable;
    }

    public static bool IsDatabaseSameAsCurrent(ILbx lbx, string newFilePath, string newTableName, DatabaseMergeFieldStyle[] newMergeFieldStyles)
    {
            // Joined fields are left out of the document's current styles before the comparison.
            return IsDatabaseSameAsCurrent(new DatabaseMergeFieldSettings
            {
                FilePath = lbx.DatabaseFileName,
                TableName = lbx.DatabaseTableName,
                MergeFieldStyles = lbx.GetDatabaseMergeFieldStyles().Where((field) => !field.IsJoinedField).ToArray(),
            },
            new DatabaseMergeFieldSettings
            {
                FilePath = newFilePath,
                TableName = newTableName,
                MergeFieldStyles = newMergeFieldStyles,
            });
    }

    public static bool IsDatabaseSameAsCurrent(DatabaseDataTableSettings before, DatabaseDataTableSettings after)
    {
        // Merge fields come from each table's column captions; a null table yields an empty set.
        return IsDatabaseSameAsCurrent(new DatabaseMergeFieldSettings
        {
            FilePath = before.FilePath,
            TableName = before.TableName,
            MergeFieldStyles = ExtractDatabaseData(before.DataTable).Item2,
        },
        new DatabaseMergeFieldSettings
        {
            FilePath = after.FilePath,
            TableName = after.TableName,
            MergeFieldStyles = ExtractDatabaseData(after.DataTable).Item2,
        });
    }

    public static bool IsDatabaseSameAsCurrent(DatabaseMergeFieldSettings before, DatabaseMergeFieldSettings after)
    {
        var mergeFieldFlag = false;
        // The test is one-way: after may hold extra fields and still match. Before {A} against
        // after {A, B} matches, but before {A, B} against after {A} does not; an empty before
        // matches only an empty or null after.
        if (before.MergeFieldStyles == null || before.MergeFieldStyles.Length == 0)
        {
            mergeFieldFlag = after.MergeFieldStyles == null || after.MergeFieldStyles.Length == 0;
        }
        else
        {
            mergeFieldFlag = before.MergeFieldStyles.All((x) => after.MergeFieldStyles.Contains(x, new LbxViewBase.Wpf.Extension.DatabaseMergeFieldStyleComparer()));
        }

        // Only file names are compared, with case-sensitive ordinal equality, so the same name in
        // different folders counts as the same database.
        var nameFlag = Path.GetFileName(before.FilePath ?? "").Equals(Path.GetFileName(after.FilePath ?? ""));
        var tableFlag = (before.TableName ?? "").Equals(after.TableName ?? "");
        return nameFlag && tableFlag && mergeFieldFlag;
    }

    public static string ResolveReassociatedField(string oldFieldName, IEnumerable<string> newFields, bool oldUseHeader, bool newUseHeader)
    {
        // A match is attempted only when both the old and the new source use header rows. It is
        // then the first new field equal to the old name ignoring case, or null.
        if (!oldUseHeader || !newUseHeader)
        {
            return null;
        }

        if (string.IsNullOrEmpty(oldFieldName) || newFields == null)
        {
            return null;
        }

        return newFields.FirstOrDefault((field) => string.Equals(field, oldFieldName, StringComparison.OrdinalIgnoreCase));
    }

    public static (DatabaseField[], DatabaseMergeFieldStyle[]) ExtractDatabaseData(DataTable dataTable)
    {
        if (dataTable == null)
        {
            return (new DatabaseField[0], new DatabaseMergeFieldStyle[0]);
        }

        // Captions are used instead of column names; for a column whose caption was never set,
        // DataColumn returns its column name.
        var cols = dataTable.Columns.OfType<DataColumn>().Select((col) => col.Caption).ToList();
        var fields = cols.Select((f) => 
            new DatabaseField
            {
                FieldName = f,
            }).ToArray();
        var mergefields = cols.Select((f) => 
            new DatabaseMergeFieldStyle 
            { 
                IsJoinedField = false,
                FieldName = f,
                Name = f,
            }).ToArray();
        return (fields, mergefields);
    }
}
