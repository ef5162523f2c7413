/*
 * Forwards printer enumeration and lookup to the static PrinterFactory behind an interface.
 */
using LibLbx;



namespace PrinoRa.Wpf.Services;

public class PrinterFactoryService : IPrinterFactoryService

{

    /// <summary>

    /// インストールされているラベルプリンタのプリンタ情報を返す

    /// </summary>

    /// <returns>プリンタ情報。取得できない場合は空のリスト</returns>

    public List<PrinterInfo> EnumPrinterInfo()

    {

        var printerInfos = PrinterFactory.EnumPrinterInfo();

        // A null result becomes a new empty list, and otherwise ToList builds a new list, so
        // callers always get a list they can change.
        return printerInfos == null ? new List<PrinterInfo>() : printerInfos.ToList();

    }



    /// <summary>

    /// 名前からプリンタ情報を返す

    /// </summary>

    /// <param name="name"></param>

    /// <returns>プリンタ情報が未取得あるいは一致するものがない場合はnull</returns>

    public IPrinter? Get(string name)

    {

        // Returns null when no printer matches the name.
        return PrinterFactory.Get(name);

    }



    /// <summary>

    /// プリンタ情報からプリンタを返す

    /// </summary>

    /// <param name="info"></param>

    /// <returns>プリンタ情報が未取得あるいは一致するものがない場合はnull</returns>

    public IPrinter? Get(PrinterInfo info)

    {

        return PrinterFactory.Get(info);

    }

}
