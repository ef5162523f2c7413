using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  internal sealed class BcdObj : PtObj, IBarcodeObj
  {
    /// <summary>
    /// Native pointer to the engine's barcode object.
    /// </summary>
    internal lbxcore.IBcdObj barcode;

    public BcdObj(lbxcore.IBcdObj bcdObj)
      : base(bcdObj)
    {
      barcode = bcdObj;
    }

    /// <summary>
    /// The engine keeps the protocol and data itself (they are what it draws) and the rest of the
    /// settings as they were given.
    /// </summary>
    public void SetBarcodeProperty(BarcodeProperty properties)
    {
      barcode.Protocol = (int)properties.Protocol;
      barcode.Text = properties.Data ?? "";
      barcode.Set("Barcode", properties);
      Modified();
    }

    public BarcodeProperty GetBarcodeProperty()
    {
      var properties = barcode.Get<BarcodeProperty>("Barcode");
      properties.Protocol = (BarcodeProtocol)barcode.Protocol;
      properties.Data = barcode.Text;
      return properties;
    }

    public bool CheckData(string strInput)
    {
      return lbxcore.IBcdObj.CheckData(barcode.Protocol, strInput);
    }
  }
}
