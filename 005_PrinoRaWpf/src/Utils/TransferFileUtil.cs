/*
 * Builds short transfer names from file paths, measuring length in bytes of the system ANSI code
 * page with a cap of 15. GenerateTransferName takes the file name without extension and fits it
 * through GetValidTransferName and TruncateTransferName. For CSV files it then appends a counter
 * until the name is not in the CSV list. Empty names become the lowest unused number, and
 * IsInvalidTransferName rejects invalid file-name characters and dots.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace PrinoRa.Wpf.Utils;

public static class TransferFileUtil
{
    public const int TransferNameMaxLength = 15;

    [DllImport("kernel32.dll")]
    public static extern int GetACP();

    public static string GenerateTransferName(string filePath, List<string>? currentTransferName, List<string>? currentCsvTransferName)
    {
        var fileName = Path.GetFileNameWithoutExtension(filePath);
        var transferName = GetValidTransferName(fileName, currentTransferName, TransferNameMaxLength);

        if (Path.GetExtension(filePath).ToLower() == ".csv")
        {
            var i = 1;
            while (currentCsvTransferName.Contains(transferName))
            {
                // Room for the suffix is reserved first. With i = 12 the base is cut to 13 bytes
                // and "12" is appended, so the total stays at 15.
                transferName = GetValidTransferName(fileName, currentCsvTransferName, TransferNameMaxLength - $"{i}".Length) + i;
                i++;
            }
        }
        return transferName;
    }

    public static int GetTransferNameLength(string transferName)
    {
        // GetACP gives the active ANSI code page, so a character that encodes to two bytes uses
        // two units of the budget.
        return Encoding.GetEncoding(GetACP()).GetByteCount(transferName);
    }

    public static string TruncateTransferName(string transferName, int length = TransferNameMaxLength)
    {
        var builder = new StringBuilder();
        foreach (var c in transferName)
        {
            // Characters are added only while the byte count fits, so a multi-byte character that
            // would cross the limit is dropped whole rather than split.
            if (GetTransferNameLength($"{builder}{c}") > length)
            {
                break;
            }

            builder.Append(c);
        }

        transferName = builder.ToString();

        return transferName;
    }

    public static string GetValidTransferName(string transferName, List<string>? currentTransferName, int length = TransferNameMaxLength)
    {
        // Only the text before the first dot is kept, so "a.b.c" becomes "a". A name starting with
        // a dot gives an empty string and falls back to a number.
        var str = transferName.Split(".")[0];
        if (string.IsNullOrEmpty(str))
        {
            return $"{CreateNumber(currentTransferName)}";
        }

        if (GetTransferNameLength(str) > length)
        {
            str = TruncateTransferName(str, length);
        }

        return str;
    }

    private static int CreateNumber(List<string>? currentTransferName)
    {
        var i = 1;
        if (currentTransferName == null)
        {
            return i;
        }

        while (currentTransferName.Contains($"{i}"))
        {
            i++;
        }

        return i;
    }

    public static bool IsInvalidTransferName(string transferName)
    {
        var invalidCharacters = new HashSet<char>();
        foreach (var c in Path.GetInvalidFileNameChars().Concat(['.']))
        {
            invalidCharacters.Add(c);
        }

        return transferName.Any(invalidCharacters.Contains);
    }
}
