/*
 * Prism event carrying the table source loader whose filter should open.
 */
using Prism.Events;

namespace PrinoRa.Wpf.Model.Events
{
    public class OpenDatabaseFilterEvent : PubSubEvent<ITableSourceLoader> { }

}
