/*
 * Puts the current date and time behind an interface, so another implementation can stand in for
 * the system clock.
 */
namespace PrinoRa.Wpf.Services;

public interface ILiveValueProvider
{
    DateTime CurrentDateTime();
}
