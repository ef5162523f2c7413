using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;
using LibLbx;

namespace LibLbx
{
  /// <summary>
  /// Holds a raw native pointer that it does not free; Dispose and Destroy have empty bodies, so
  /// the caller keeps ownership of the pointer.
  /// </summary>
  internal class TransferService : ITransferService, IDisposable
  {
    internal unsafe liblbx.ITransferService* p;

    public unsafe TransferService(liblbx.ITransferService* transferService)
    {
      this.p = transferService;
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
      GC.SuppressFinalize((object) this);
      // Keeps this object reachable until Dispose has returned.
      GC.KeepAlive((object) this);
    }
  }
}
