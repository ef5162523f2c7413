/*
 * Gathers diagnostic data about the application, the operating system and the printers reported by
 * the printer provider, and packs it into a zip archive. GetSoftwareInformation and
 * GetSystemInformation copy values from the injected assembly and system services.
 * GetSupportPrinterInformation opens each provider printer through the winspool API, reads info
 * levels 5, 2 and 8 into native buffers, and marshals them into the nested structs.
 * GetPrinterStatusInformation keeps the provider's non-blank firmware strings.
 * SaveInfoDataToPTCFile takes those results, bundled in a SoftwareScanInformation, writes them as
 * JSON files into a temporary folder tree and zips that tree to the target path. The class holds
 * no state besides the three services set in the constructor.
 */
using LibLbx;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Provider;
using PrinoRa.Wpf.Utils;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;

namespace PrinoRa.Wpf.Services
{
    public class SoftwareScanService : ISoftwareScanService
    {
        private readonly IAssemblyInfoService _assemblyInfoService;
        private readonly ISystemInfoService _systemInfoService;
        private readonly IPrinterInfoProvider _printerInfoProvider;

        /// <summary>
        /// The three services are stored as given with no null check, so a null one fails only when
        /// the method that uses it runs.
        /// </summary>
        public SoftwareScanService(IAssemblyInfoService assemblyInfoService, ISystemInfoService systemInfoService, IPrinterInfoProvider printerInfoProvider)
        {
            _assemblyInfoService = assemblyInfoService;
            _systemInfoService = systemInfoService;
            _printerInfoProvider = printerInfoProvider;
        }

        // win32Api
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr hPrinter, IntPtr pDefault);

        /// <summary>
        /// Releases a handle from OpenPrinter; it is called from the finally block so the handle is
        /// closed even when reading a printer throws.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// Each info level is read with two calls. The first passes a null buffer and size 0 so
        /// that pcbNeeded reports the byte count, and its return value is ignored. The second
        /// passes a buffer of that size.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int cbBuf, out int pcbNeeded);


        /// <summary>
        /// Native DEVMODEW laid out by hand with 2-byte packing. Unions are expressed by giving
        /// several fields the same offset (76 and 182). DeviceName holds 32 UTF-16 characters, or
        /// 64 bytes, which is why SpecVersion starts at offset 64. In this class only DriverVersion
        /// is read.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode, Pack = 2)]
        public struct DEVMODEW               
        {
            [FieldOffset(0)]
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [FieldOffset(64)]
            public ushort SpecVersion;
            [FieldOffset(66)]
            public ushort DriverVersion;
            [FieldOffset(68)]
            public ushort structSize;
            [FieldOffset(70)]
            public ushort DriverExtra;
            [FieldOffset(72)]
            public int Fields;

            // // Union1
            [FieldOffset(76)]
            public Anonymity Union1_Anonymity;
            [FieldOffset(76)]
            public POINTL Union1_POINTL;
            [FieldOffset(76)]
            public int Union1_DisplayOrientation;
            [FieldOffset(76)]
            public int Union1_DisplayFixedOutput;

            [FieldOffset(92)]
            public short Color;
            [FieldOffset(94)]
            public short Duplex;
            [FieldOffset(96)]
            public short YResolution;
            [FieldOffset(98)]
            public short TTOption;
            [FieldOffset(100)]
            public short Collate;
            /// <summary>
            /// 32 UTF-16 characters take 64 bytes, so this field spans offsets 104 to 167 and
            /// LogPixels follows at 168.
            /// </summary>
            [FieldOffset(104)]
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string FormName;
            [FieldOffset(168)]
            public ushort LogPixels;
            [FieldOffset(170)]
            public int BitsPerPel;
            [FieldOffset(174)]
            public int PelsWidth;
            [FieldOffset(178)]
            public int PelsHeight;

            // // Union2
            [FieldOffset(182)]
            public int Union2_DisplayFlags;
            [FieldOffset(182)]
            public int Union2_Nup;

            [FieldOffset(186)]
            public int DisplayFrequency;
            [FieldOffset(190)]
            public int ICMMethod;
            [FieldOffset(194)]
            public int ICMIntent;
            [FieldOffset(198)]
            public int MediaType;
            [FieldOffset(202)]
            public int DitherType;
            [FieldOffset(206)]
            public int Reserved1;
            [FieldOffset(210)]
            public int Reserved2;
            [FieldOffset(214)]
            public int PanningWidth;
            [FieldOffset(216)]
            public int PanningHeight;
        };

        /// <summary>
        /// Printer half of the first union: eight consecutive 16-bit fields placed at offset 76 of
        /// DEVMODEW.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 2, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct Anonymity
        {
            [FieldOffset(0)]
            public short dmOrientation;
            [FieldOffset(2)]
            public short dmPaperSize;
            [FieldOffset(4)]
            public short dmPaperLength;
            [FieldOffset(6)]
            public short dmPaperWidth;
            [FieldOffset(8)]
            public short dmScale;
            [FieldOffset(10)]
            public short dmCopies;
            [FieldOffset(12)]
            public short dmDefaultSource;
            [FieldOffset(14)]
            public short dmPrintQuality;
        };

        [StructLayout(LayoutKind.Explicit, CharSet = System.Runtime.InteropServices.CharSet.Unicode, Pack = 4)]
        public struct POINTL
        {
            [FieldOffset(0)]
            public int X;
            [FieldOffset(4)]
            public int Y;
        };

        /// <summary>
        /// Sequential layout of the native level-2 record. Each string field is marshaled from a
        /// pointer to a UTF-16 string. pDevMode and pSecurityDescriptor stay raw pointers so the
        /// DEVMODE can be marshaled on its own.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PRINTER_INFO_2
        {
            public string pServerName;
            public string pPrinterName;
            public string pShareName;
            public string pPortName;
            public string pDriverName;
            public string pComment;
            public string pLocation;
            public IntPtr  pDevMode;
            public string pSepFile;
            public string pPrintProcessor;
            public string pDatatype;
            public string pParameters;
            public IntPtr pSecurityDescriptor;
            public uint Attributes;
            public uint Priority;
            public uint DefaultPriority;
            public uint StartTime;
            public uint UntilTime;
            public uint Status;
            public uint cJobs;
            public uint AveragePPM;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PRINTER_INFO_4
        {
            public string pPrinterName;
            public string pServerName;
            public uint Attributes;
        }

        /// <summary>
        /// Level-5 record; only Attributes is used here, to derive the Bidi and OnlineStatus flags.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PRINTER_INFO_5
        {
            public string pPrinterName;
            public string pPortName;
            public uint Attributes;
            public uint DeviceNotSelectedTimeout;
            public uint TransmissionRetryTimeout;
        }

        /// <summary>
        /// Level-8 record, which carries nothing but a pointer to a DEVMODE.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PRINTER_INFO_8
        {
            public IntPtr pDevMode;
        }


        /// <summary>
        /// Copies three properties of the assembly service into a new object; nothing is cached, so
        /// each call reads them again.
        /// </summary>
        public SoftwareInformation GetSoftwareInformation()
        {
            var softwareInformation = new SoftwareInformation()
            {
                Name = _assemblyInfoService.ProductName,
                Version = _assemblyInfoService.AssemblyVersion,
                Copyright = _assemblyInfoService.AssemblyCopyright
            };

            return softwareInformation;
        }


        /// <summary>
        /// Calls the six getters of the system service in turn; exceptions from any of them are not
        /// caught here.
        /// </summary>
        public SystemInformation GetSystemInformation()
        {
            var systemInformation = new SystemInformation()
            {
                OSName        = _systemInfoService.GetOSName(),
                Architecture  = _systemInfoService.GetArchitecture(),
                OSVersion     = _systemInfoService.GetOSVersion(),
                UserLocale    = _systemInfoService.GetUserLocale(),
                SystemLocale  = _systemInfoService.GetSystemLocale(),
                EdgeVersion   = _systemInfoService.GetEdgeVersion()
            };

            return systemInformation;
        }


        /// <summary>
        /// The result holds one entry per provider printer that OpenPrinter accepts and whose reads
        /// throw nothing. A printer that fails to open is skipped without error, and an exception
        /// anywhere in its block drops it through the catch. Entries are keyed by name, so a second
        /// printer with the same name makes Add throw and only the first is kept.
        /// </summary>
        public List<PrinterDriverInformation> GetSupportPrinterInformation()
        {
            // Printer attributes
            const uint PRINTER_ATTRIBUTE_HIDDEN = 0x00000020;
            const uint PRINTER_ATTRIBUTE_LOCAL = 0x00000040;
            const uint PRINTER_ATTRIBUTE_WORK_OFFLINE = 0x00000400; 
            const uint PRINTER_ATTRIBUTE_ENABLE_BIDI = 0x00000800;

            List<PrinterInfo> printers = _printerInfoProvider.SupportPrinters();
            string defaultPrinterName = string.Empty;
            // A new PrintDocument starts with the system default printer selected, so its
            // PrinterName gives the default printer's name. Each printer name is compared to it
            // with case-sensitive string equality.
            using (var pd = new PrintDocument())
            {
                defaultPrinterName = pd.PrinterSettings.PrinterName;
            }

            Dictionary<string, PrinterDriverInformation> dic = new Dictionary<string, PrinterDriverInformation>();

            foreach (var p in printers)
            {
                IntPtr h_printer = IntPtr.Zero;
                try
                {
                    // pDefault is null, so the printer is opened with default access; a false
                    // return leaves the handle at zero and no entry is added.
                    if (OpenPrinter(p.Name, out h_printer, IntPtr.Zero) == true)
                    {
                        var printerDriverInfo = new PrinterDriverInformation()
                        {
                            PrinterName = p.Name,
                            DefaultPrinter = defaultPrinterName == p.Name ? "Yes" : "No"
                        };
                        int needed;
                        GetPrinter(h_printer, 5, IntPtr.Zero, 0, out needed);
                        IntPtr p_info = Marshal.AllocHGlobal(needed);
                        // When this read fails, Bidi and OnlineStatus stay unset on the entry,
                        // which is still added.
                        if (GetPrinter(h_printer, 5, p_info, needed, out needed))
                        {
                            PRINTER_INFO_5 inf5 = new PRINTER_INFO_5();
                            inf5 = (PRINTER_INFO_5)Marshal.PtrToStructure(p_info, typeof(PRINTER_INFO_5));

                            // BiDi
                            if (((inf5.Attributes & PRINTER_ATTRIBUTE_ENABLE_BIDI) != 0) || ((inf5.Attributes & PRINTER_ATTRIBUTE_LOCAL) == 0))
                            {
                                printerDriverInfo.Bidi = "Yes";
                            }
                            else
                            {
                                printerDriverInfo.Bidi = "No";
                            }
                            // online
                            if(((inf5.Attributes & PRINTER_ATTRIBUTE_WORK_OFFLINE) == 0) && ((inf5.Attributes & PRINTER_ATTRIBUTE_HIDDEN) == 0))
                            {
                                printerDriverInfo.OnlineStatus = "Yes";  // online
                            }
                            else
                            {
                                printerDriverInfo.OnlineStatus = "No";   // offline
                            }
                        }
                        // Freed before the variable is reused for the level-2 and level-8 buffers.
                        Marshal.FreeHGlobal(p_info);

                        GetPrinter(h_printer, 2, IntPtr.Zero, 0, out needed);
                        p_info = Marshal.AllocHGlobal(needed);
                        if( GetPrinter( h_printer, 2, p_info, needed, out needed ) )
                        {
                            PRINTER_INFO_2 inf2 = new PRINTER_INFO_2();
                            inf2 = (PRINTER_INFO_2)Marshal.PtrToStructure(p_info, typeof(PRINTER_INFO_2));
                            // The DEVMODE that pDevMode points to is read while p_info is still
                            // allocated, and its DriverVersion becomes UserDriverVersion.
                            DEVMODEW devm = (DEVMODEW)Marshal.PtrToStructure( inf2.pDevMode, typeof( DEVMODEW ));

                            printerDriverInfo.DriverName        = inf2.pDriverName;
                            printerDriverInfo.PortName          = inf2.pPortName;
                            printerDriverInfo.UserDriverVersion = devm.DriverVersion.ToString();
                        }
                        Marshal.FreeHGlobal(p_info);

                        GetPrinter(h_printer, 8, IntPtr.Zero, 0, out needed);
                        p_info = Marshal.AllocHGlobal(needed);
                        if( GetPrinter( h_printer, 8, p_info, needed, out needed ) )
                        {
                            PRINTER_INFO_8 inf8 = (PRINTER_INFO_8)Marshal.PtrToStructure(p_info, typeof(PRINTER_INFO_8));
                            // The level-8 DEVMODE's DriverVersion is stored as
                            // SystemDriverVersion, separate from the level-2 value above.
                            DEVMODEW devm = (DEVMODEW)Marshal.PtrToStructure( inf8.pDevMode, typeof( DEVMODEW ));
                            printerDriverInfo.SystemDriverVersion = devm.DriverVersion.ToString();
                        }
                        Marshal.FreeHGlobal(p_info);
                        // The entry is added only after all three levels have been tried, so
                        // fields whose read failed keep their defaults.
                        dic.Add(printerDriverInfo.PrinterName, printerDriverInfo);
                    }
                }
                catch
                {
                    // continue still runs the finally block, so the handle is closed before the
                    // next printer.
                    continue;
                }
                finally
                {
                    // close
                    if (h_printer != IntPtr.Zero)
                    {
                        ClosePrinter(h_printer);
                        h_printer = IntPtr.Zero;
                    }
                }
            }
            // OrderBy sorts on PrinterName with the default culture-aware string comparer.
            return dic.Values.OrderBy(t => t.PrinterName).ToList();
        }


        /// <summary>
        /// Asks the provider for each printer's firmware string and keeps only non-blank ones, in
        /// provider order; no winspool call is made here.
        /// </summary>
        public List<PrinterStatusInformation> GetPrinterStatusInformation()
        {
            List<PrinterStatusInformation> ret = new List<PrinterStatusInformation>();
            List<PrinterInfo> printers = _printerInfoProvider.SupportPrinters();

            foreach (var p in printers)
            {
                string status = _printerInfoProvider.GetFirmwareInformationString(p.Name);
                if (string.IsNullOrWhiteSpace(status)) { continue; }

                ret.Add(new PrinterStatusInformation() 
                {
                    Name = p.Name,
                    Status = status
                });

            }
            return ret;
        }

        /// <summary>
        /// Returns false for a null info object or a blank path, on any failed JSON write, or on
        /// any exception. It returns true only when the archive exists at filePath afterwards. The
        /// finally block removes the temporary tree in every case.
        /// </summary>
        public bool SaveInfoDataToPTCFile(SoftwareScanInformation softwareScanInfo, string filePath)
        {
            string tmpDir = string.Empty;

            if(softwareScanInfo == null || string.IsNullOrWhiteSpace(filePath)) { return false; }

            try
            {
                // temp dir
                string baseDir = Path.GetTempPath();
                // A fresh GUID folder keeps repeated runs apart; for example, filePath
                // C:\out\scan.ptc gives %TEMP%\<guid>\scan as the root that gets zipped.
                tmpDir = Path.Combine(baseDir, Guid.NewGuid().ToString(), Path.GetFileNameWithoutExtension(filePath));
                Directory.CreateDirectory(tmpDir);

                DirectoryInfo infoDir = Directory.CreateDirectory(Path.Combine(tmpDir, "Application"));

                // info
                string jsonFileName = "PT(6)" + DateTime.Now.ToString("yyMMdd") + ".json";
                // The file name is PT(6) followed by the current local date as two-digit year,
                // month and day.
                if(FileUtil.ExportObjectToJsonFile(softwareScanInfo.SoftwareInfo, Path.Combine(infoDir.FullName, jsonFileName)) == false)
                {
                    return false;
                }
            
                // driver
                DirectoryInfo driverDir = Directory.CreateDirectory(Path.Combine(tmpDir, "Driver"));
                // A null PrinterDriverInfoList throws here, and the method returns false through
                // the catch; the status list behaves the same below.
                foreach (var d in softwareScanInfo.PrinterDriverInfoList)
                {
                    // One file per driver entry is named after its printer name, so that name must
                    // be valid as a file name. Otherwise the write throws and the method returns
                    // false.
                    string driverJsonFileName = d.PrinterName + "_files.json";
                    if(FileUtil.ExportObjectToJsonFile(d, Path.Combine(driverDir.FullName, driverJsonFileName)) == false)
                    {
                        return false;
                    }
                }

                // printVolume
                DirectoryInfo printVolumeDir = Directory.CreateDirectory(Path.Combine(tmpDir, "PrintVolume"));
                foreach (var p in softwareScanInfo.PrinterStatusInfoList)
                {
                    string statusJsonFileName = p.Name + ".json";
                    // json-type
                    string str = "\r\n";
                    // The status text is passed to IniUtil.ParseIniString along with a CRLF
                    // string, and the returned object, not the raw text, is serialized.
                    if (FileUtil.ExportObjectToJsonFile(IniUtil.ParseIniString(p.Status, str, true), Path.Combine(printVolumeDir.FullName, statusJsonFileName)) == false)
                    {
                        return false;
                    }
                }
            
                // system
                DirectoryInfo systemDir = Directory.CreateDirectory(Path.Combine(tmpDir, "System"));
                if(FileUtil.ExportObjectToJsonFile(softwareScanInfo.SystemInfo, Path.Combine(systemDir.FullName, "SystemInfo.json")) == false)
                {
                    return false;
                }

                // An existing file is removed first because ZipFile.CreateFromDirectory throws
                // when the destination already exists.
                if(File.Exists(filePath)) { File.Delete(filePath); }

                // The folder's contents become the archive root, so entries start at Application,
                // Driver, PrintVolume and System.
                ZipFile.CreateFromDirectory(tmpDir, filePath);

                return File.Exists(filePath);
            }
            catch
            {
                // error
                return false;
            }
            finally
            {
                // delete temp
                if(Directory.Exists(tmpDir))
                {
                    // Runs whether the save succeeded, returned false early or threw. If the
                    // failure came before tmpDir was set, it is still empty, and Directory.Exists
                    // is false for an empty path.
                    Directory.Delete(tmpDir, true);
                }
            }
        }
    }
}
