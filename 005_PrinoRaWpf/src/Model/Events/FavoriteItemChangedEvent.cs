/*
 * Prism event without payload, signalling that favorite items changed.
 */
using Prism.Events;

namespace PrinoRa.Wpf.Model.Events
{
    public class FavoriteItemChangedEvent : PubSubEvent { }

}
