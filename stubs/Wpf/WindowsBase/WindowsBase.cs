/*
 * Stand-in for WPF's WindowsBase, used only by the tests under Mono, whose own WindowsBase lacks
 * Dispatcher.Invoke(Action) and Invoke<T>(Func<T>). There is no message loop: the one dispatcher
 * runs each delegate at once on the calling thread. Dependency objects keep their values in a
 * dictionary and call the property's change callback.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static readonly Dispatcher Jediny = new Dispatcher();

        public void Invoke(Action callback) => callback();

        public TResult Invoke<TResult>(Func<TResult> callback) => callback();

        public DispatcherOperation BeginInvoke(Delegate method, params object[] args)
        {
            method.DynamicInvoke(args);
            return new DispatcherOperation();
        }
    }

    public class DispatcherOperation
    {
    }

    public class DispatcherObject
    {
        public Dispatcher Dispatcher => Dispatcher.Jediny;
    }
}

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public struct DependencyPropertyChangedEventArgs
    {
        public DependencyPropertyChangedEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback = null)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; }

        public PropertyChangedCallback PropertyChangedCallback { get; }
    }

    public class DependencyProperty
    {
        private DependencyProperty(PropertyMetadata metadata) => DefaultMetadata = metadata;

        public PropertyMetadata DefaultMetadata { get; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType) =>
            Register(name, propertyType, ownerType, null);

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType,
            PropertyMetadata typeMetadata) =>
            new DependencyProperty(typeMetadata ?? new PropertyMetadata(
                propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null));
    }

    public class DependencyObject : DispatcherObject
    {
        private readonly Dictionary<DependencyProperty, object> _hodnoty = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp) =>
            _hodnoty.TryGetValue(dp, out var hodnota) ? hodnota : dp.DefaultMetadata.DefaultValue;

        public void SetValue(DependencyProperty dp, object value)
        {
            _hodnoty[dp] = value;
            dp.DefaultMetadata.PropertyChangedCallback?.Invoke(this, new DependencyPropertyChangedEventArgs(value));
        }
    }
}

namespace System.ComponentModel
{
    public struct SortDescription
    {
        public SortDescription(string propertyName, ListSortDirection direction)
        {
            PropertyName = propertyName;
            Direction = direction;
        }

        public string PropertyName { get; }

        public ListSortDirection Direction { get; }
    }

    public class SortDescriptionCollection : Collection<SortDescription>
    {
    }
}
