/*
 * Wraps the static TransferServiceFactory.Get behind an injectable interface and passes the
 * printer info straight through.
 */
using LibLbx;

namespace PrinoRa.Wpf.Services
{
    public class TransferFactoryService : ITransferFactoryService
    {
        public ITransferService Get(PrinterInfo info)
        {
            return TransferServiceFactory.Get(info);
        }
    }
}
