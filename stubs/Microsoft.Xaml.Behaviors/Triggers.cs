// Stand-in for Microsoft.Xaml.Behaviors.Wpf's EventTrigger and InvokeCommandAction (the package is
// not served by the package registry), as 005's views use them to hand control events to their
// view models' commands.
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Holds only EventTrigger items, and its action collection only InvokeCommandAction items,
    /// where the library's collections take any trigger or action; adding a trigger hooks its event
    /// on the element, and removing it unhooks it.
    /// </summary>
    public sealed class TriggerCollection : FreezableCollection<EventTrigger>
    {
        private readonly DependencyObject _associatedObject;

        internal TriggerCollection(DependencyObject associatedObject)
        {
            _associatedObject = associatedObject;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (EventTrigger trigger in e.OldItems ?? Array.Empty<EventTrigger>())
            {
                trigger.Detach();
            }
            foreach (EventTrigger trigger in e.NewItems ?? Array.Empty<EventTrigger>())
            {
                trigger.Attach(_associatedObject);
            }
        }

        protected override Freezable CreateInstanceCore() => new TriggerCollection(_associatedObject);
    }

    public sealed class TriggerActionCollection : FreezableCollection<InvokeCommandAction>
    {
        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }

    /// <summary>
    /// Runs its actions each time the element's event named by EventName is raised.
    /// </summary>
    [ContentProperty("Actions")]
    public class EventTrigger : Freezable
    {
        private static readonly DependencyProperty ActionsProperty =
            DependencyProperty.Register("ShadowActions", typeof(TriggerActionCollection), typeof(EventTrigger), null);

        private DependencyObject _source;
        private EventInfo _event;
        private Delegate _handler;

        public EventTrigger()
        {
            SetValue(ActionsProperty, new TriggerActionCollection());
        }

        /// <summary>
        /// A plain property that defaults to null here, so attaching a trigger without EventName
        /// throws ArgumentNullException from GetEvent; in the library it is a dependency property
        /// that defaults to Loaded.
        /// </summary>
        public string EventName { get; set; }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        internal void Attach(DependencyObject source)
        {
            _source = source;
            _event = source.GetType().GetEvent(EventName)
                ?? throw new ArgumentException($"{source.GetType().Name} has no event {EventName}.");
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this,
                typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _event.AddEventHandler(source, _handler);
        }

        internal void Detach()
        {
            _event?.RemoveEventHandler(_source, _handler);
            _source = null;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (var action in Actions)
            {
                action.Invoke(e);
            }
        }

        protected override Freezable CreateInstanceCore() => new EventTrigger();
    }

    /// <summary>
    /// Executes Command with CommandParameter, or with the event's arguments when
    /// PassEventArgsToCommand is set and no parameter is given.
    /// </summary>
    public class InvokeCommandAction : Freezable
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction), null);

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction), null);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool PassEventArgsToCommand { get; set; }

        internal void Invoke(EventArgs e)
        {
            var parameter = CommandParameter ?? (PassEventArgsToCommand ? e : null);
            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }

        protected override Freezable CreateInstanceCore() => new InvokeCommandAction();
    }
}
