/*
 * Stand-in for WPF's WindowsBase, used only by the tests under Mono, whose own WindowsBase lacks
 * Dispatcher.Invoke(Action) and Invoke<T>(Func<T>). There is no message loop: the one dispatcher
 * runs each delegate at once on the calling thread. Dependency objects keep their values in a
 * dictionary.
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
    }

    public class DispatcherObject
    {
        public Dispatcher Dispatcher => Dispatcher.Jediny;
    }
}

namespace System.Windows
{
    public class DependencyProperty
    {
        private DependencyProperty(object defaultValue) => DefaultValue = defaultValue;

        internal object DefaultValue { get; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType) =>
            new DependencyProperty(propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null);
    }

    public class DependencyObject : DispatcherObject
    {
        private readonly Dictionary<DependencyProperty, object> _hodnoty = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp) =>
            _hodnoty.TryGetValue(dp, out var hodnota) ? hodnota : dp.DefaultValue;

        public void SetValue(DependencyProperty dp, object value) => _hodnoty[dp] = value;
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
