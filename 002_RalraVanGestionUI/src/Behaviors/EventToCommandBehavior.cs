/*
 * Wires any view event to an ICommand through reflection. OnAttachedTo looks the event up by name
 * once and hooks a delegate built from OnEvent, and OnDetachingFrom removes that same delegate and
 * the context subscription. EventName must therefore be set before the behavior is added to a
 * view; changing it later has no effect on the hooked event.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Behaviors
{
    /// <summary>
    /// Executes Command when the attached view raises the event named EventName, with the event
    /// args (or what Converter makes of them) as the parameter. A behavior does not inherit a
    /// binding context, so it takes the view's, and Command binds to the page's view model.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty ConverterProperty =
            BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        /// <summary>
        /// Kept from attach so detach removes exactly the event and delegate that were added.
        /// </summary>
        private EventInfo eventInfo;
        private Delegate eventHandler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public IValueConverter Converter
        {
            get => (IValueConverter)GetValue(ConverterProperty);
            set => SetValue(ConverterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
            // A name the view's type does not expose throws ArgumentException at the moment the
            // behavior is added.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}");
            // OnEvent takes (object, EventArgs); CreateDelegate binds it to the event's own
            // handler type, which works when that type's args derive from EventArgs, as with
            // EventHandler<TextChangedEventArgs>.
            eventHandler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, eventHandler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            eventInfo.RemoveEventHandler(bindable, eventHandler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            BindingContext = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((BindableObject)sender).BindingContext;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            // The converter gets the raw event args with a null parameter and culture; its result
            // is the argument for both CanExecute and Execute.
            object parameter = Converter != null ? Converter.Convert(e, typeof(object), null, null) : e;
            // A null Command, or one whose CanExecute returns false, turns the event into a no-op.
            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
