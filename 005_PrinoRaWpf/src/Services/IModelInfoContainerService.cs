/*
 * Contract that returns a LibLbx IModelInfo for a given name.
 */
using LibLbx;

namespace PrinoRa.Wpf.Services;

public interface IModelInfoContainerService
{
    IModelInfo Get(string name);
}
