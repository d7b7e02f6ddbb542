// Stand-in for Prism (not served here): only the members this suite calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Prism.Common;
using Prism.Mvvm;
using Unity;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None,
        OK,
        Cancel,
        No,
        Yes
    }

    public interface IDialogParameters
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);
    }

    public class DialogParameters : IDialogParameters
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Add(string key, object value)
        {
            values[key] = value;
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>The value under the key, or default(T) when it is missing or of another type.</summary>
        public T GetValue<T>(string key)
        {
            ParametersExtensions.TryGetValue(values, key, out T value);
            return value;
        }
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }

        IDialogParameters Parameters { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult(ButtonResult result) : this(result, new DialogParameters())
        {
        }

        public DialogResult(ButtonResult result, IDialogParameters parameters)
        {
            Result = result;
            Parameters = parameters ?? new DialogParameters();
        }

        public ButtonResult Result { get; }

        public IDialogParameters Parameters { get; }
    }

    public interface IDialogAware
    {
        string Title { get; }

        event Action<IDialogResult> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogWindow
    {
        object Content { get; set; }

        object DataContext { get; set; }

        Window Owner { get; set; }

        Style Style { get; set; }

        IDialogResult Result { get; set; }

        event RoutedEventHandler Loaded;

        event CancelEventHandler Closing;

        event EventHandler Closed;

        void Show();

        bool? ShowDialog();

        void Close();
    }

    public interface IDialogService
    {
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);

        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    /// <summary>
    /// Shows a view registered by RegisterDialog inside the window registered by RegisterDialogWindow; the view model
    /// (IDialogAware) gets the parameters, closes the window through RequestClose, and its result goes to the callback.
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly IUnityContainer container;

        public DialogService(IUnityContainer container)
        {
            this.container = container;
        }

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            Open(name, parameters, callback).Show();
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            Open(name, parameters, callback).ShowDialog();
        }

        private IDialogWindow Open(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var view = (FrameworkElement)container.Resolve<object>(name);
            if (view.DataContext == null)
            {
                ViewModelLocationProvider.AutoWire(view);
            }
            var window = container.Resolve<IDialogWindow>();
            var aware = view.DataContext as IDialogAware;
            Action<IDialogResult> requestClose = result =>
            {
                window.Result = result;
                window.Close();
            };
            CancelEventHandler closing = (s, e) => e.Cancel = aware != null && !aware.CanCloseDialog();
            EventHandler closed = null;
            closed = (s, e) =>
            {
                window.Closing -= closing;
                window.Closed -= closed;
                if (aware != null)
                {
                    aware.RequestClose -= requestClose;
                    aware.OnDialogClosed();
                }
                callback?.Invoke(window.Result ?? new DialogResult(ButtonResult.None));
            };
            if (aware != null)
            {
                aware.RequestClose += requestClose;
                aware.OnDialogOpened(parameters ?? new DialogParameters());
            }
            window.Closing += closing;
            window.Closed += closed;
            window.Content = view;
            window.DataContext = view.DataContext;
            if (window is Window wpfWindow)
            {
                wpfWindow.SetBinding(Window.TitleProperty, new Binding(nameof(IDialogAware.Title)));
            }
            window.Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            return window;
        }
    }
}
