/*
 * Registration window where the user picks a school from a searchable ComboBox and enters a
 * registration code. Typing or focusing the text box starts a short timer; when it fires, the
 * school list is fetched again from LoginService, filtered by the typed text, and loaded into the
 * drop-down. Picking an item sets insertText, so the text written by code does not start another
 * search, and stores the chosen school. On submit the inputs and the code are checked, and then a
 * browser view is hosted in a RegisterView and this window closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Prism.Ioc;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.CefSharp.Tools;
using WELDEDEX.TeacherSpace.CefSharp.ViewModels;
using WELDEDEX.TeacherSpace.CefSharp.Views;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Interface;
using System.Collections.ObjectModel;
using WELDEDEX.TeacherSpace.CommonUI.Views;
using Prism.Events;

namespace WELDEDEX.TeacherSpace.Login.Views
{
    /// <summary>
    /// RegisterVerifyView.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterVerifyView : Window
    {
        public LoginService LoginService;
        private System.Collections.ObjectModel.ObservableCollection<SchoolInfo> schoolInfos;
        public System.Collections.ObjectModel.ObservableCollection<SchoolInfo> SchoolInfos { 
            get { return schoolInfos; } 
            set { schoolInfos = value; } 
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler has to
        /// marshal back to the UI thread.
        /// </summary>
        System.Timers.Timer keypressTimer;//实例化Timer类，设置间隔时间为（单位：毫秒）; 这里实际是延迟时间，用户输入后多少毫秒开始搜索
        /// <summary>
        /// Set before code changes the text. The next TextChanged or GotFocus clears it and skips
        /// one search.
        /// </summary>
        bool insertText;//内容来源标记(如果手动输人，则为false。如果是自动插人的，则为true)
        int delayTime = 100;//延迟时间
        /// <summary>
        /// With a threshold of 0, any text length, including empty, starts a search.
        /// </summary>
        int searchThreshold = 0;//触发搜索的字数下限
        SchoolInfo schoolInfo { get; set; }
        private IContainerProvider _container;
        private IEventAggregator _ea;
        private ILog _log;
        private delegate void TextChangedCallback();
        public RegisterVerifyView(ILog log, IContainerProvider container, IEventAggregator ea)
        {
            InitializeComponent();
            _container = container;
            _ea = ea;
            _log = log;
            SelectSchoolTipText.Visibility = Visibility.Hidden;
            InputNumText.Visibility = Visibility.Collapsed;
            LoginService = new LoginService(log);
            // Field initialisers run before the constructor body, so msg is already "" here. The
            // empty filter loads the initial list, and any error text from the service lands in
            // msg.
            SchoolInfos = new ObservableCollection<SchoolInfo>(LoginService.GetSchoolList("", ref msg));
            
            searchThreshold = 0;//搜索词长度阀值
            delayTime = 100;//延迟时间;
            keypressTimer = new System.Timers.Timer();
            // Subscribed once; the handler stops the timer so it does not repeat.
            keypressTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);//到时间的时候执行事件；
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox.SelectedItem != null)
            {
                // Must be set before the Text assignment, because that assignment raises
                // textBox_TextChanged, which would otherwise start a search on the selected name.
                insertText = true;
                var item = (SchoolInfo)comboBox.SelectedItem;
                textBox.Text = item.unitName.ToString();
                // Kept so that submit can check the chosen school's id and name against the text
                // box.
                this.schoolInfo = item;
            }
        }

        string msg = "";

        //关键方法-执行搜索
        private void TextChanged()
        {
            try
            {
                // The ComboBox is filled through Items directly, so it is cleared before each
                // search result is added.
                comboBox.Items.Clear();
                if (textBox.Text.Length >= searchThreshold)
                {
                    SchoolInfos= new System.Collections.ObjectModel.ObservableCollection<SchoolInfo>(LoginService.GetSchoolList(textBox.Text.ToString(), ref msg));
                    if (SchoolInfos.Count != 0)
                    {
                        foreach (var item in SchoolInfos)
                        {
                            comboBox.Items.Add(item);
                        }
                    }
                    // The drop-down opens only when the search returned at least one school.
                    comboBox.IsDropDownOpen = comboBox.HasItems;
                }
                else
                    comboBox.IsDropDownOpen = false;
            }
            catch
            { }  
        }


        //定时时间到了执行事件，委托用到了
        private void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            // Stopped first so each start gives one search.
            keypressTimer.Stop();
            // BeginInvoke queues TextChanged on the window's dispatcher, because the ComboBox and
            // TextBox can only be accessed on the UI thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new TextChangedCallback(TextChanged));//主要是为了让异步线程里面的方法在主线程里面执行，不然会报错的
        }


        #region 响应ComboBox中文本框的变化
        /// <summary>
        /// ComboBox中文本框选择字符后发生变化激发操作
        /// </summary>
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (insertText)
            {
                insertText = false;
                return;
            }

            // With delayTime at 100 ms the timer path is taken; at 0 the search would run at once
            // on the UI thread.
            if (delayTime > 0)//判断输入时是否存在延迟
            {
                keypressTimer.Interval = delayTime;
                keypressTimer.Start();
            }
            else
            {
                TextChanged();
            }
        }

        /// <summary>
        /// ComboBox中文本框获得焦点时激发,主要用于其他地方获得焦点，再点击文本框这种情况
        /// </summary>
        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (insertText)
            {
                insertText = false;
                return;
            }
            if (delayTime > 0)
            {
                keypressTimer.Interval = delayTime;
                keypressTimer.Start();
            }
            else
            {
                TextChanged();
            }
        }

        /// <summary>
        /// ComboBox中文本框按下Key键触发操作
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            //如果为输入法输入，则隐藏下拉列表
            if (textBox.IsInputMethodEnabled)
            {
                // Closes the drop-down while an input method is composing text.
                comboBox.IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// ComboBox中文本框按下Key后又松开(弹起)时激发操作
        /// </summary>
        private void textBox_KeyUp(object sender, KeyEventArgs e)
        {
            //如果按下的是向下键，则将焦点移到下拉框
            if (e.Key == Key.Down && comboBox.IsDropDownOpen)
            {
                // Pressing Down with the list open moves focus into it so a school can be picked
                // with the keyboard.
                comboBox.Focus();
            }
        }

        #endregion

        private void GotoCefSharpVerify (object sender, RoutedEventArgs e)
        {
            // If both fields are empty, both hints are shown at once before returning.
            if (this.textBox.Text == "" && this.RegisterCodeNum.Text == "")
            {
                SelectSchoolTipText.Visibility= Visibility.Visible;
                InputNumText.Visibility= Visibility.Visible;
                return;
            }
            else if (this.textBox.Text == "" )
            {
                SelectSchoolTipText.Visibility = Visibility.Visible;
                return;
            }
            else if (this.RegisterCodeNum.Text == "" )
            {
                InputNumText.Visibility = Visibility.Visible;
                return;
            }
            // The school must have come from the list, with a non-empty id, and its name must
            // still match the text. If the user picks "A" and then edits the text to "AB", a tip
            // is shown.
            if (schoolInfo == null || schoolInfo.id == "" || schoolInfo.id == null || schoolInfo.unitName != this.textBox.Text)
            {
               
                new TipsView() { ViewModel = { Info = "请选择正确的学校" } }.ShowDialog();
                return;
            }
            string msg = "";
            // The service reports a rejected code by filling msg.
            LoginService.RegistrationCodeCheck(schoolInfo.id, this.RegisterCodeNum.Text.ToString(), ref msg);
            if (msg != "")
            {
                new TipsView() { ViewModel = { Info = msg.ToString() } }.ShowDialog();
                return;
            }
            if (schoolInfo.id == "" || schoolInfo.id == null)
            {
                schoolInfo = null;
                return;
            }

            // Carries the event aggregator, base address, school id, school name and code into the
            // browser page.
            RegisterBoundObject registerobj = new RegisterBoundObject(_ea,AppVersion.BaseAddress, schoolInfo.id, schoolInfo.unitName, this.RegisterCodeNum.Text.ToString());
            CefSharpView cefSharpView = _container.Resolve<CefSharpView>();
            cefSharpView.RegisterObj(registerobj);
            var viewmodel = (cefSharpView.DataContext) as CefSharpViewModel;
            if (viewmodel != null)
            {
                // The page address is only set when the resolved view's DataContext is a
                // CefSharpViewModel.
                string address = TeacherSpaceCoreConst.GetExamTempPage();
                viewmodel.Address = address;
            }
            cefSharpView.DataContext = viewmodel;
            // The registration view is opened modeless with the browser as its content, and then
            // this window closes.
            new Views.RegisterView(_ea) { ReigsterControl = { Content = cefSharpView } }.Show();
            this.Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
