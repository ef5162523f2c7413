// Stands in for the C++/CLI support library's marshal-context node base (msclr::interop).
namespace msclr.interop
{
    public class context_node_base { }
}
