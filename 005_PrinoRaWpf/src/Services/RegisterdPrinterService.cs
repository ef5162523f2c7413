using LibLbx;



namespace PrinoRa.Wpf.Services;



/// <summary>

/// PrinterInfoのコレクションを扱うクラス

/// </summary>

public class RegisterdPrinterService : IRegisterdPrinterService

{

    /// <summary>

    /// 要素の追加

    /// </summary>

    /// <param name="printerInfo"></param>

    public void Add(PrinterInfo printerInfo)

    {

        // Adds to a static collection, so every instance of this service shares the same printer
        // list.
        RegisterdPrinter.Add(printerInfo);

    }



    /// <summary>

    /// リストの中身をクリア

    /// </summary>

    public void Clear()

    {

        RegisterdPrinter.Clear();

    }

}
