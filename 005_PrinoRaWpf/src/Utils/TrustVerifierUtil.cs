/*
 * Checks a file's Authenticode signature through WinVerifyTrust with the generic verify action,
 * showing no UI and doing no revocation checks. VerifyFileSignature fills a file-info struct and
 * copies it into unmanaged memory that the trust-data struct points to. It then calls the API,
 * maps the status to a bool and frees the memory in a finally block.
 */
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace PrinoRa.Wpf.Utils;

public static class TrustVerifierUtil
{
    /// <summary>
    /// Unicode sequential layout makes the path marshal as a wide-string pointer inside the struct
    /// that the API reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct WINTRUST_FILE_INFO
    {
        public int cbStruct;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pcwszFilePath;

        public IntPtr hFile;
        public IntPtr pgKnownSubject;
    }

    /// <summary>
    /// pFile holds a pointer to an unmanaged copy of WINTRUST_FILE_INFO rather than the struct
    /// inline, so that copy must exist before the call.
    /// </summary>
    struct WINTRUST_DATA
    {
        public int cbStruct;
        public IntPtr pPolicyCallbackData;
        public IntPtr pSIPClientData;
        public int dwUIChoice;
        public int fdwRevocationChecks;
        public int dwUnionChoice;
        public IntPtr pFile;
        public int dwStateAction;
        public IntPtr hWVTStateData;
        public IntPtr pwszURLReference;
        public int dwProvFlags;
        public int dwUIContext;
    }


    [DllImport("wintrust.dll", ExactSpelling = true, EntryPoint = "WinVerifyTrust", CharSet = CharSet.Unicode)]
    static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, [In, Out] ref WINTRUST_DATA pVTData);

    static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");

    const int WTD_UI_NONE = 2;
    const int WTD_REVOKE_NONE = 0;
    const int WTD_STATEACTION_VERIFY = 1;

    public static bool VerifyFileSignature(string filePath)
    {
        var fileInfo = new WINTRUST_FILE_INFO
        {
            cbStruct = Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)),
            pcwszFilePath = filePath,
            hFile = IntPtr.Zero,
            pgKnownSubject = IntPtr.Zero
        };

        var trustData = new WINTRUST_DATA
        {
            cbStruct = Marshal.SizeOf(typeof(WINTRUST_DATA)),
            pPolicyCallbackData = IntPtr.Zero,
            pSIPClientData = IntPtr.Zero,
            dwUIChoice = WTD_UI_NONE,
            fdwRevocationChecks = WTD_REVOKE_NONE,
            dwUnionChoice = WTD_STATEACTION_VERIFY,
            pFile = Marshal.AllocCoTaskMem(Marshal.SizeOf(fileInfo)),
            dwStateAction = WTD_STATEACTION_VERIFY,
            hWVTStateData = IntPtr.Zero,
            pwszURLReference = IntPtr.Zero,
            dwProvFlags = 0,
            dwUIContext = 0
        };

        try
        {
            // The API reads the file info only through pFile, so the copy must happen before the
            // call. false is passed because the freshly allocated block holds no earlier structure
            // to release.
            Marshal.StructureToPtr(fileInfo, trustData.pFile, false);
            var result = WinVerifyTrust(IntPtr.Zero, WINTRUST_ACTION_GENERIC_VERIFY_V2, ref trustData);
            // Zero is the success status. Any other value, including the codes returned for
            // unsigned or untrusted files, gives false.
            return result == 0;
        }
        finally
        {
            // Freeing here runs even when the copy or the API call throws.
            if (trustData.pFile != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(trustData.pFile);
            }
        }
    }
}
