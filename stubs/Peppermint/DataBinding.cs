// Stand-in for Peppermint DataBinding: bindable objects, observable lists, commands and the registry of
// binding sources the UI binds to by name. A small working replacement, written from this project's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null) =>
            BindingHelper.SetProperty(this, PropertyChanged, ref storage, value, propertyName);
    }

    public class BindableMonoBehaviour : MonoBehaviour, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null) =>
            BindingHelper.SetProperty(this, PropertyChanged, ref storage, value, propertyName);
    }

    public static class BindingHelper
    {
        /// <summary>The binding sources by name, as the UI finds them.</summary>
        public static readonly Dictionary<string, object> Sources = new Dictionary<string, object>();

        public static void AddSource(string name, object source) => Sources[name] = source;

        /// <summary>Drops every name under which this source is registered.</summary>
        public static void RemoveSource(object source)
        {
            foreach (var name in Sources.Where(p => p.Value == source).Select(p => p.Key).ToList()) Sources.Remove(name);
        }

        internal static bool SetProperty<T>(object sender, PropertyChangedEventHandler handler, ref T storage, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            handler?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }

    public enum NotifyCollectionChangedAction { Add, Remove, Replace, Reset }

    public class NotifyCollectionChangedEventArgs : EventArgs
    {
        public NotifyCollectionChangedAction Action { get; }
        public object Item { get; }

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object item = null)
        {
            Action = action;
            Item = item;
        }
    }

    /// <summary>A list that tells its bindings of each change, unless IsNotifying is off.</summary>
    public class ObservableList<T> : Collection<T>
    {
        public event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged;
        public bool IsNotifying { get; set; } = true;

        public void NotifyCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (IsNotifying) CollectionChanged?.Invoke(this, args);
        }

        /// <summary>A stable sort: items that compare equal keep their order.</summary>
        public void Sort(Comparison<T> comparison)
        {
            var sorted = this.OrderBy(x => x, Comparer<T>.Create(comparison)).ToList();
            Items.Clear();
            foreach (var item in sorted) Items.Add(item);
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item));
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    public interface ICommand
    {
        bool CanExecute();
        void Execute();
    }

    public class DelegateCommand : ICommand
    {
        readonly Action execute;
        readonly Func<bool> canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute() => canExecute == null || canExecute();

        public void Execute()
        {
            if (CanExecute()) execute();
        }
    }
}
