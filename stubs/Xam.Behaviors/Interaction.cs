// Stand-in for Xam.Behaviors: the attached Behaviors collection and EventToCommand, which runs a command of the element's binding context when a named event fires.
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xam.Behaviors
{
    public static class Interaction
    {
        public static readonly BindableProperty BehaviorsProperty = BindableProperty.CreateAttached(
            "Behaviors", typeof(BehaviorCollection), typeof(Interaction), null, propertyChanged: OnBehaviorsChanged);

        public static BehaviorCollection GetBehaviors(BindableObject bindable) => (BehaviorCollection)bindable.GetValue(BehaviorsProperty);

        public static void SetBehaviors(BindableObject bindable, BehaviorCollection value) => bindable.SetValue(BehaviorsProperty, value);

        static void OnBehaviorsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is BehaviorCollection behaviors)
                foreach (var behavior in behaviors)
                    behavior.AttachTo(bindable);
        }
    }

    public class BehaviorCollection : ObservableCollection<EventToCommand>
    {
    }

    public class EventToCommand : BindableObject
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommand));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommand));

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        internal void AttachTo(BindableObject element)
        {
            var eventInfo = element.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException("No event " + EventName + " on " + element.GetType().Name);
            var handler = typeof(EventToCommand).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);
            eventInfo.AddEventHandler(element, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handler));

            BindingContext = element.BindingContext;
            element.BindingContextChanged += (sender, e) => BindingContext = ((BindableObject)sender).BindingContext;
        }

        void OnEvent(object sender, EventArgs e)
        {
            if (Command != null && Command.CanExecute(null))
                Command.Execute(null);
        }
    }
}
