namespace LibLbx
{
    /// <summary>
    /// Makes label documents: empty ones for a printer, or ones read from a file.
    /// </summary>
    public static class LbxFactory
    {
        /// <summary>
        /// An empty label for the printer (or, with no name, the model of the id) on its first media.
        /// </summary>
        public static ILbx Create(string printer, uint modelId)
        {
            return new PtLbx(lbxcore.ILbx.Create(printer ?? "", modelId));
        }

        public static ILbx CreateFromPath(string path)
        {
            return CreateFromPath(path, ILbx.SerializeOperation.None);
        }

        public static ILbx CreateFromPath(string path, ILbx.SerializeOperation op)
        {
            return CreateFromPath(path, op, null);
        }

        /// <summary>
        /// The label in the file, put on the given printer if one is given; null if the file is
        /// missing or no label.
        /// </summary>
        public static ILbx CreateFromPath(string path, ILbx.SerializeOperation op, PrinterInfo printer)
        {
            var lbx = new PtLbx(printer == null ? lbxcore.ILbx.Create("", 0) : lbxcore.ILbx.Create(printer.Name, 0));
            return lbx.Load(path, printer == null ? op : op | ILbx.SerializeOperation.CurrentPrinter) ? lbx : null;
        }
    }
}
