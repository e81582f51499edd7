/*
 * Each subclass property calls GetBindableProperty in its getter and SetBindableProperty in its
 * setter, passing a lambda that names that same property. The lambda is never run; only its member
 * name is read, and that name becomes the dictionary key. Command properties use the same
 * dictionary, so from the second read on a command getter returns the stored instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using CaldaVex.Commands;

namespace CaldaVex.Base
{
    /// <summary>
    /// Property bag with change notification: values are kept by property name, a getter's default
    /// is stored on first read, and a set raises the property and the dependents its
    /// BindablePropertyLink names. Commands are built once per property and cached.
    /// </summary>
    public abstract class ExtendedBindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>
        /// The first read of a missing name stores defaultValue, and later reads return that stored
        /// object. For example, Blocks builds a new list on every read, but only the list from the
        /// first read is kept.
        /// </summary>
        protected T GetBindableProperty<T>(Expression<Func<T>> property, T defaultValue = default(T))
        {
            var name = GetPropertyName(property);
            lock (_values)
            {
                if (_values.TryGetValue(name, out object value))
                    return (T)value;

                _values[name] = defaultValue;
                return defaultValue;
            }
        }

        protected void SetBindableProperty<T>(Expression<Func<T>> property, T value)
        {
            var name = GetPropertyName(property);
            lock (_values)
            {
                // A value equal to the stored one returns without raising anything. For lists,
                // EqualityComparer uses reference equality, so assigning a new list with the same
                // items still notifies.
                if (_values.TryGetValue(name, out object old) && EqualityComparer<T>.Default.Equals((T)old, value))
                    return;

                _values[name] = value;
            }

            // The event is raised after the lock is released, so handlers never run while it is
            // held.
            RaisePropertyChanged(name);
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(GetPropertyName(property));
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            // Dependents come from a BindablePropertyLink on the public property of that name. A
            // name without that attribute raises only itself. For example, setting
            // WalletViewModel.Discounts also raises IsDiscountsEmpty.
            var link = GetType().GetProperty(propertyName)?.GetCustomAttribute<BindablePropertyLink>();
            link?.ListDependentPropertyNames.ForEach(dependent => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(dependent)));
        }

        public void RaisePropertyChangedAll()
        {
            // Indexers are skipped because they have no single property name. Links are not
            // followed here because every public property is raised anyway.
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.GetIndexParameters().Length == 0))
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property.Name));
        }

        /// <summary>
        /// The command runs again even while an earlier run is still going.
        /// </summary>
        protected IAsyncCommand SetCommandReentranceAllowAsync(Expression<Func<IAsyncCommand>> property, Func<Task> execute)
        {
            // The null default stores null on the first read. The ?? then builds the command, and
            // StoreCommand replaces that null, so each command is built once.
            return GetBindableProperty(property, null) ?? StoreCommand(property, new AsyncCommand(execute, true));
        }

        /// <summary>
        /// Runs while the command is busy are ignored, and CanExecute is false until it ends.
        /// </summary>
        protected IAsyncCommand SetCommandReentranceBlockAsync(Expression<Func<IAsyncCommand>> property, Func<Task> execute)
        {
            return GetBindableProperty(property, null) ?? StoreCommand(property, new AsyncCommand(execute, false));
        }

        protected IAsyncCommand<T> SetCommandReentranceAllowAsync<T>(Expression<Func<IAsyncCommand<T>>> property, Func<T, Task> execute)
        {
            return GetBindableProperty(property, null) ?? StoreCommand(property, new AsyncCommand<T>(execute, true));
        }

        protected IAsyncCommand<T> SetCommandReentranceBlockAsync<T>(Expression<Func<IAsyncCommand<T>>> property, Func<T, Task> execute)
        {
            return GetBindableProperty(property, null) ?? StoreCommand(property, new AsyncCommand<T>(execute, false));
        }

        private TCommand StoreCommand<TCommand>(Expression<Func<TCommand>> property, TCommand command)
        {
            lock (_values)
                _values[GetPropertyName(property)] = command;
            return command;
        }

        private static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            // Only a plain member access such as () => Name is accepted. Any other lambda body
            // throws ArgumentException.
            if (property.Body is MemberExpression member)
                return member.Member.Name;

            throw new ArgumentException("The expression must name a property.", nameof(property));
        }
    }
}
