/*
 * Answers each request with DateTime.Now, which is the machine's local time, read fresh on every
 * call.
 */
namespace PrinoRa.Wpf.Services;

public class LiveValueProvider : ILiveValueProvider
{
    public DateTime CurrentDateTime() => DateTime.Now;
}
