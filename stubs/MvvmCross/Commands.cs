// Part of the MvvmCross replacement written for this tree: the commands (MvxCommand, MvxCommand<T>) and the
// MvxCommandBase that the tree's own commands derive from.
using System;
using System.Reflection;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        bool CanExecute();
        void Execute();
    }

    public interface IMvxCommand<T> : ICommand
    {
        bool CanExecute(T parameter);
        void Execute(T parameter);
    }

    public abstract class MvxCommandBase
    {
        /// <summary>
        /// Nothing in this stub ever raises CanExecuteChanged, unlike MvvmCross, whose commands
        /// raise it from RaiseCanExecuteChanged. A bound control therefore does not ask CanExecute
        /// again after it first reads it.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>ICommand's Execute for a subclass that only writes Execute(T) (IMvxCommand&lt;T&gt;) or Execute() (IMvxCommand).</summary>
        public void Execute(object parameter)
        {
            var typed = GetType().GetInterface(typeof(IMvxCommand<>).Name);
            if (typed == null)
            {
                ((IMvxCommand)this).Execute();
                return;
            }
            var type = typed.GenericTypeArguments[0];
            // A XAML CommandParameter comes as text ("-1"); it is converted to T as MvvmCross does.
            if (parameter is string text && type.IsPrimitive)
                parameter = Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
            typed.GetMethod(nameof(Execute)).Invoke(this, BindingFlags.DoNotWrapExceptions, null,
                new[] { parameter ?? (type.IsValueType ? Activator.CreateInstance(type) : null) }, null);
        }
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        readonly Action execute;
        readonly Func<bool> canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute() => canExecute == null || canExecute();

        public bool CanExecute(object parameter) => CanExecute();

        public void Execute()
        {
            if (CanExecute())
                execute();
        }

        public new void Execute(object parameter) => Execute();
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        readonly Action<T> execute;
        readonly Func<T, bool> canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// The parameter is cast straight to T here, so text such as "-1" given to an
        /// MvxCommand&lt;int&gt; throws InvalidCastException. MvvmCross instead converts a
        /// value-type parameter with Convert.ChangeType under the invariant culture.
        /// </summary>
        static T Cast(object parameter) => parameter == null ? default : (T)parameter;

        public bool CanExecute(T parameter) => canExecute == null || canExecute(parameter);

        public bool CanExecute(object parameter) => CanExecute(Cast(parameter));

        public bool CanExecute() => CanExecute(default(T));

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                execute(parameter);
        }

        public new void Execute(object parameter) => Execute(Cast(parameter));

        public void Execute() => Execute(default(T));
    }
}
