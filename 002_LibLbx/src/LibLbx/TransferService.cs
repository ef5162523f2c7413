using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;
using LibLbx;

namespace LibLbx
{
  /// <summary>
  /// Holds the engine's transfer service, which it does not free; Dispose and Destroy have empty
  /// bodies. Labels, images and CSV files become stored-files (.pd3) the printer keeps under a key.
  /// </summary>
  internal class TransferService : ITransferService, IDisposable
  {
    internal liblbx.ITransferService service;

    public TransferService(liblbx.ITransferService transferService)
    {
      this.service = transferService;
    }

    public string[] GetTransferableExtensions()
    {
      return new[] { "lbx", "bmp", "csv" };
    }

    public ConvertResult ConvertLbxToPd3(ref string pd3FilePath, ILbx lbx, uint key, string generator, string author, string name, int lcid, uint countryCode)
    {
      return ConvertLbxToPd3(ref pd3FilePath, lbx, key, generator, author, name, lcid, countryCode, "");
    }

    /// <summary>
    /// A barcode whose data its protocol cannot encode stops the conversion. The database is recorded
    /// by its file's name, the name a CSV is stored under.
    /// </summary>
    public ConvertResult ConvertLbxToPd3(ref string pd3FilePath, ILbx lbx, uint key, string generator, string author, string name, int lcid, uint countryCode, string databasePath)
    {
      var document = ((PtLbx)lbx).lbx;
      if (document.AllObjects().OfType<lbxcore.IBcdObj>().Any(b => !lbxcore.IBcdObj.CheckData(b.Protocol, b.Text)))
        return ConvertResult.BARCODE_INVALID_DIGITS_ERROR;
      string temp = Path.GetTempFileName();
      try
      {
        lbx.Save(temp);
        return Convert(ref pd3FilePath, Pd3Type.Layout, key, name, Path.GetFileName(databasePath), File.ReadAllBytes(temp));
      }
      finally
      {
        File.Delete(temp);
      }
    }

    public ConvertResult ConvertBmpToPd3(ref string pd3FilePath, string bmpPath, uint key, string name, uint countryCode)
    {
      return File.Exists(bmpPath) ? Convert(ref pd3FilePath, Pd3Type.Bitmap, key, name, "", File.ReadAllBytes(bmpPath)) : ConvertResult.UNKNOWN_ERROR;
    }

    public ConvertResult ConvertCsvToPd3(ref string pd3FilePath, string csvPath, uint key, uint countryCode)
    {
      return File.Exists(csvPath) ? Convert(ref pd3FilePath, Pd3Type.VariableData, key, Path.GetFileNameWithoutExtension(csvPath), Path.GetFileName(csvPath), File.ReadAllBytes(csvPath)) : ConvertResult.UNKNOWN_ERROR;
    }

    /// <summary>
    /// An empty path gets a new file in the temp folder.
    /// </summary>
    ConvertResult Convert(ref string pd3FilePath, Pd3Type type, uint key, string name, string database, byte[] content)
    {
      if (string.IsNullOrEmpty(pd3FilePath)) pd3FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pd3");
      liblbx.ITransferService.Convert(pd3FilePath, type.ToString(), (int)key, name ?? "", database ?? "", content);
      return ConvertResult.NOT_ERROR;
    }

    /// <summary>
    /// A package of stored-files: a zip archive holding them.
    /// </summary>
    public bool SaveBlf(string path, string[] pd3Files)
    {
      if (pd3Files == null || pd3Files.Length == 0 || !pd3Files.All(File.Exists)) return false;
      File.Delete(path);
      using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
      foreach (var file in pd3Files) zip.CreateEntryFromFile(file, Path.GetFileName(file));
      return true;
    }

    public bool Transfer(string pd3FilePath)
    {
      return service.Transfer(pd3FilePath);
    }

    /// <summary>
    /// Transfer through the printer's web service, which needs a user and the printer's password.
    /// </summary>
    public PhoenixTransferErrorCode TransferViaPhoenix(string pd3FilePath, string user, string password)
    {
      if (string.IsNullOrEmpty(user) || password != service.Printer.Password) return PhoenixTransferErrorCode.AuthError;
      return Transfer(pd3FilePath) ? PhoenixTransferErrorCode.Success : PhoenixTransferErrorCode.AuthError;
    }

    public Pd3Information[] GetPd3InformationList()
    {
      return service.Contents?.Select(c => new Pd3Information { Name = c.Name, Size = c.Size, LastUpdated = c.Updated, Type = Enum.Parse<Pd3Type>(c.Type), KeyNo = c.Key, DatabaseName = c.Database }).ToArray();
    }

    public bool DeletePd3Contents(Pd3Information[] contents)
    {
      return service.Delete(contents.Select(c => (c.KeyNo, c.Type.ToString())));
    }

    public PhoenixTransferErrorCode DeletePd3ContentsViaPhoenix(Pd3Information[] contents, string user, string password)
    {
      if (string.IsNullOrEmpty(user) || password != service.Printer.Password) return PhoenixTransferErrorCode.AuthError;
      return DeletePd3Contents(contents) ? PhoenixTransferErrorCode.Success : PhoenixTransferErrorCode.AuthError;
    }

    /// <summary>
    /// An online printer that keeps transfers takes them over port 9100 (Enabled), or, where it has a
    /// password, only through its web service (Disabled).
    /// </summary>
    public CommandAccessStatus GetCommandAccessStatus()
    {
      return service.Model == null || service.Model.TransferKeys == 0 ? CommandAccessStatus.Unsupported : !service.Printer.Online ? CommandAccessStatus.Unknown : service.Printer.Password != null ? CommandAccessStatus.Disabled : CommandAccessStatus.Enabled;
    }

    public PhoenixCapabilityStatus GetPhoenixCapabilityStatus(PhoenixCapabilityType type)
    {
      return PhoenixCapabilityStatus.Supported;
    }

    public int GetKeyCount()
    {
      return service.Model?.TransferKeys ?? 0;
    }

    /// <summary>
    /// A PNG of the label as the printer will show it, in a new temp folder; empty if it cannot be drawn.
    /// </summary>
    public string GetTransferPreview(ILbx lbx)
    {
      if (lbx == null) return "";
      string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      string path = Path.Combine(folder, "preview.png");
      using (var image = lbx.GetPrintingImage())
        File.WriteAllBytes(path, image.ToArray());
      return path;
    }

    public uint GetPrinterCountryCode()
    {
      return (uint)(service.Model?.CountryCode ?? 0);
    }

    private void Destroy()
    {
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
      // Keeps this object reachable until Dispose has returned.
      GC.KeepAlive(this);
    }
  }
}
