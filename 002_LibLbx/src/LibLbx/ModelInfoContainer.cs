using System.Collections.Generic;
using System.Runtime;
using System.Runtime.CompilerServices;

#nullable enable
namespace LibLbx
{
#region Methods
    /// <summary>
    /// Static-only holder. The private constructor blocks instances, and the dictionary is shared
    /// by every caller.
    /// </summary>
    public class ModelInfoContainer
    {
        private ModelInfoContainer()
        {
        }

        private static readonly Dictionary<string, IModelInfo> modelInfoDictionary =
            new Dictionary<string, IModelInfo>();
    }
#endregion
}
