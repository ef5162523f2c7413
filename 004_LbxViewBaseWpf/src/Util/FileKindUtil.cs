/*
 * Classifies files by extension and by content, with extension lists for images, databases and
 * label files. Images get a real load test, and text files get their encoding detected. Every
 * extension check also requires the file to exist and ignores case.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace LbxViewBase.Wpf.Util;

public static class FileKindUtil
{
    public static List<string> ImageExtensions = new() { ".bmp", ".dib", ".jpg", ".jpeg", ".gif", ".tif", ".ico", ".wmf", ".emf", ".png"};
    public static List<string> DatabaseExtensions = new() { ".xlsm", ".xls", ".csv", ".txt", ".xlsx" };


    /// <summary>
    /// Win32 call returning the system's active ANSI code page, used below as the last fallback
    /// text encoding.
    /// </summary>
    [DllImport("kernel32.dll")]
    internal static extern int GetACP();
    

    public static bool IsSupportedDatabaseExtension(string filePath)
    {
        return File.Exists(filePath) && DatabaseExtensions.Contains(Path.GetExtension(filePath).ToLowerInvariant());
    }

    public static bool IsSupportedLbxExtension(string filePath)
    {
        return File.Exists(filePath) && (Path.GetExtension(filePath).ToLowerInvariant() == ".lbx" || Path.GetExtension(filePath).ToLowerInvariant() == ".lbxs");
    }

    public static bool HasExtension(string filePath, List<string> extensions)
    {        
        return File.Exists(filePath) && extensions.Contains(Path.GetExtension(filePath).ToLowerInvariant());
    }

    public static bool IsSupportedImageFile(string filePath)
    {
        return File.Exists(filePath) && ImageExtensions.Contains(Path.GetExtension(filePath).ToLowerInvariant());
    }

    public static bool IsActualImageFile(string filePath)
    {
        // Loads the file as a bitmap and disposes it at once; any exception means it is not an
        // image.
        try
        {
            using var img = new Bitmap(filePath);
        }
        catch
        {
            return false;
        }

        return true;
    }

    public static Encoding GetTextFileEncoding(string filePath)
    {
        // Tries a byte-order mark first, then rejects files containing a zero byte, then strict
        // UTF-8, and finally the ANSI code page unless the content looks binary; null means the
        // file is not usable as text.
        using (var reader = new StreamReader(filePath, detectEncodingFromByteOrderMarks: true))
        {
            // Peek makes the reader examine any byte-order mark before CurrentEncoding is read;
            // any encoding other than the Encoding.UTF8 instance is returned at once.
            reader.Peek();
            var encoding = reader.CurrentEncoding;
            if (!ReferenceEquals(encoding, Encoding.UTF8))
            {
                return encoding;
            }
        }

        var bytes = File.ReadAllBytes(filePath);
        // A zero byte marks the file as non-text, which also turns away UTF-16 without a
        // byte-order mark.
        if (bytes.Any((b) => b == 0))
        {
            return null;
        }

        try
        {
            // throwOnInvalidBytes makes invalid sequences throw instead of being replaced, so a
            // successful decode shows the bytes are valid UTF-8.
            var encodingUtf8 = new UTF8Encoding(false, throwOnInvalidBytes: true);
            encodingUtf8.GetString(bytes);
            return Encoding.UTF8;
        }
        catch (DecoderFallbackException)
        {
            if (IsLikelyBinary(bytes))
            {
                return null;
            }

            return Encoding.GetEncoding(GetACP());
        }
    }

    private static bool IsLikelyBinary(byte[] buffer)
    {
        int suspicious = 0;
        // Counts control bytes other than tab, LF, CR and form feed in the first 8192 bytes. More
        // than 1% means binary, so 82 such bytes in 8192 count as binary and 81 do not.
        int length = Math.Min(8192, buffer.Length);

        foreach (var b in buffer.Take(length))
        {
            if (b < 0x20 && b != 9 && b != 10 && b != 13 && b != 12)
            {
                suspicious++;
            }
        }

        return (double)suspicious / length > 0.01;
    }
}
