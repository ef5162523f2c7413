/*
 * Prism event carrying the result of a finished progress task.
 */
using Prism.Events;

namespace PrinoRa.Wpf.Model.Events
{
    public class ProgressTaskFinishEvent : PubSubEvent<ProgressTaskResult> { }
}
