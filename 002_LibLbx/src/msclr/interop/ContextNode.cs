/*
 * Declares a context node type with a static flag that starts false.
 */
namespace msclr.interop
{
	internal class ContextNode : context_node_base
	{
		public ContextNode()
		{
		}

		public static bool _Needs_Context = false;
	}
}
