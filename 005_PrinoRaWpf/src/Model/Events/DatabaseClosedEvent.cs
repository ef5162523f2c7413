/*
 * Prism event that passes the table source loader of a closed database.
 */
using Prism.Events;

namespace PrinoRa.Wpf.Model.Events
{
    public class DatabaseClosedEvent : PubSubEvent<ITableSourceLoader> { }
}
