// Stand-in for Prism (not served here): only the members this suite calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }

    /// <summary>
    /// Finds the view model of a view: an explicit Register wins, otherwise the naming convention
    /// "…Views.X" -> "…ViewModels.XViewModel" (or "…ViewModels.XModel" when X ends with "View") in the view's assembly.
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<Type, Type> registered = new Dictionary<Type, Type>();
        private static Func<Type, object> factory = type => Activator.CreateInstance(type);

        public static void Register<TView, TViewModel>()
        {
            lock (registered)
            {
                registered[typeof(TView)] = typeof(TViewModel);
            }
        }

        /// <summary>The app start sets this to create view models through its container.</summary>
        public static void SetDefaultViewModelFactory(Func<Type, object> viewModelFactory)
        {
            factory = viewModelFactory;
        }

        internal static Type GetViewModelType(Type viewType)
        {
            lock (registered)
            {
                if (registered.TryGetValue(viewType, out var vmType))
                {
                    return vmType;
                }
            }
            string name = viewType.FullName.Replace(".Views.", ".ViewModels.");
            return viewType.Assembly.GetType(name + "ViewModel")
                ?? (name.EndsWith("View") ? viewType.Assembly.GetType(name + "Model") : null);
        }

        internal static void AutoWire(FrameworkElement view)
        {
            var vmType = GetViewModelType(view.GetType());
            if (vmType != null)
            {
                view.DataContext = factory(vmType);
            }
        }
    }

    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireChanged));

        public static bool GetAutoWireViewModel(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoWireViewModelProperty, value);
        }

        private static void OnAutoWireChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && d is FrameworkElement view)
            {
                ViewModelLocationProvider.AutoWire(view);
            }
        }
    }
}
