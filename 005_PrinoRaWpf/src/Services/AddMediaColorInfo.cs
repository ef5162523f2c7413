/*
 * Added combinations grouped by model name, then by "NewMediaId:{id}" key.
 */
using System.Collections.Generic;

namespace PrinoRa.Wpf.Services;

public class AddMediaColorInfo
{
	public Dictionary<string,Dictionary<string,List<AddMediaColorCombination>>> AddColorInfo { get; set; }
}
