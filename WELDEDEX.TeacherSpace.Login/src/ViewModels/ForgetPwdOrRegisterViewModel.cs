/*
 * Backs the two links under the login form: one opens the password-retrieval window, the other
 * opens the registration verification window. Both open as modal dialogs. The registration window
 * receives the log, container and event aggregator that were injected into this view model.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;

using WELDEDEX.TeacherSpace.Interface;
using WELDEDEX.TeacherSpace.Login.Views;

namespace WELDEDEX.TeacherSpace.Login.ViewModels
{
    public class ForgetPwdOrRegisterViewModel : BindableBase
    {
        private IContainerExtension _container;
        private ILog _log;
        private IEventAggregator _ea;
        /// <summary>
        /// Created on first access and cached, so every binding gets the same command instance.
        /// </summary>
        public DelegateCommand<object> ForgetPwdCommond =>
            _forgetPwdCommond ?? (_forgetPwdCommond = new DelegateCommand<object>(ExecuteForgetPwdCommond));
        DelegateCommand<object> _forgetPwdCommond;
        public DelegateCommand<object> RegisterCommand =>
            _registerCommand ?? (_registerCommand = new DelegateCommand<object>(ExecuteRegisterCommand));
        DelegateCommand<object> _registerCommand;
        public ForgetPwdOrRegisterViewModel(ILog log, IContainerExtension container, IEventAggregator ea)
        {
            _container = container;
            _log = log;
            _ea = ea;
        }
        /// <summary>
        /// 忘记密码
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteForgetPwdCommond(object obj)
        {
            var view = new RetrievePwdWindow();
            // ShowDialog blocks until the retrieval window closes.
            view.ShowDialog();
        }
        /// <summary>
        /// 立即注册
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteRegisterCommand(object obj)
        {
            // Prism's IContainerExtension also implements IContainerProvider, which the
            // verification window uses to resolve its browser view.
            var view = new RegisterVerifyView(_log, _container as IContainerProvider, _ea);
            view.ShowDialog();
        }
    }
}
