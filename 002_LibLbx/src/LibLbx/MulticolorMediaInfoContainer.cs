/*
 * Holds no members, and its private constructor stops it being created from outside.
 */
using System.Runtime;
using System.Runtime.CompilerServices;

#nullable enable
namespace LibLbx
{
#region Methods
    public class MulticolorMediaInfoContainer
    {
		private MulticolorMediaInfoContainer()
        {
        }
	}
#endregion
}
