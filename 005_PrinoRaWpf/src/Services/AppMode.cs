/*
 * Application modes None, Home and Civ, which the application-info service reads and sets.
 */
namespace PrinoRa.Wpf.Services;
public enum AppMode
{
    None,
    Home,
    Civ,
}
