// Stand-in for the XAML interactivity library (xmlns http://schemas.microsoft.com/expression/2010/interactivity),
// which no package registry serves: Interaction.Triggers holding EventTriggers whose InvokeCommandActions
// run their command when the element raises the named event.
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        // Registered under another name than the getter's, so that XAML fills the collection that
        // GetTriggers gives instead of setting a new one.
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static TriggerCollection GetTriggers(DependencyObject element)
        {
            var triggers = (TriggerCollection)element.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(element);
                element.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }

    public class TriggerCollection : Collection<EventTrigger>
    {
        private readonly DependencyObject _element;

        internal TriggerCollection(DependencyObject element)
        {
            _element = element;
        }

        protected override void InsertItem(int index, EventTrigger trigger)
        {
            base.InsertItem(index, trigger);
            trigger.Attach(_element);
        }
    }

    [ContentProperty("Actions")]
    public class EventTrigger
    {
        private string _eventName;
        private DependencyObject _element;

        /// <summary>
        /// An EventTrigger whose EventName is never set subscribes to no event in this stub, unlike
        /// the library's EventTrigger, which listens to Loaded by default.
        /// </summary>
        public string EventName
        {
            get => _eventName;
            set
            {
                _eventName = value;
                Subscribe();
            }
        }

        public Collection<InvokeCommandAction> Actions { get; } = new Collection<InvokeCommandAction>();

        internal void Attach(DependencyObject element)
        {
            _element = element;
            Subscribe();
        }

        private void Subscribe()
        {
            if (_element == null || _eventName == null)
            {
                return;
            }
            EventInfo eventInfo = _element.GetType().GetEvent(_eventName);
            MethodInfo handler = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            eventInfo.AddEventHandler(_element, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handler));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (InvokeCommandAction action in Actions)
            {
                action.Invoke(_element as IInputElement);
            }
        }
    }

    public class InvokeCommandAction
    {
        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        /// <summary>
        /// A routed command is routed from the element that raised the event.
        /// </summary>
        internal void Invoke(IInputElement source)
        {
            if (Command is RoutedCommand routed)
            {
                if (routed.CanExecute(CommandParameter, source))
                {
                    routed.Execute(CommandParameter, source);
                }
            }
            else if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
