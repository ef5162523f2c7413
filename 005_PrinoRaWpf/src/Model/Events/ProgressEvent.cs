/*
 * Prism event publishing progress as a current count, a total and a progress type.
 */
using PrinoRa.Wpf.ViewModels;
using Prism.Events;

namespace PrinoRa.Wpf.Model.Events
{
    public class ProgressEvent : PubSubEvent<(int now, int total, ProgressType type)> { }
}
