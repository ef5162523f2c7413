/*
 * Init-only bundle of a data file's path, optional sheet name, header flag, delimiter and
 * DataTable contents.
 */
using System.Data;

namespace PrinoRa.Wpf.Model;

public sealed class PendingDatabaseConnection
{
    public string FilePath { get; init; }

    public string? SheetName { get; init; }

    public bool UseFirstRowAsHeader { get; init; }

    public DelimiterType Delimiter { get; init; }

    public DataTable Data { get; init; }
}
