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

        /// <summary>
        /// The model's information, made once per model and shared; null for a model the engine
        /// does not know.
        /// </summary>
        public static IModelInfo? Get(string model)
        {
            lock (modelInfoDictionary)
            {
                if (!modelInfoDictionary.TryGetValue(model ?? "", out var info))
                {
                    var data = printsdk.Catalogue.FindModel(model);
                    if (data == null) return null;
                    modelInfoDictionary[model!] = info = new ModelInfo(data);
                }
                return info;
            }
        }

        private static readonly Dictionary<string, IModelInfo> modelInfoDictionary =
            new Dictionary<string, IModelInfo>();
    }
#endregion
}
