using SELMELIO.Logs;
using SELMELIO.SelvaRa.Common;
using SELMELIO.OsInfo;
using Newtonsoft.Json;
using lanvoto.sdkContext;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace IxneRix
{
  public class LoginControl : UserControl, IComponentConnector
  {
    private string url = "https://reader-service.example/jxw-sdk-web/saas";
    private string demoLoginUrl = "https://reader-service.example/jxw-sdk-web/saas/auth/authorizeCode.json";
    internal Grid loginArea;
    internal TextBox txtName;
    internal TextBox txtClientId;
    internal RadioButton envprod;
    internal RadioButton envtest;
    internal Button btnLogin;
    internal TextBox txtOrderId;
    internal Button btnLogout;
    private bool _contentLoaded;

    internal event EventHandler<DemoLoginEventArgs> OnLoginClick;

    internal event EventHandler<DemoLoginEventArgs> OnLogoutClick;

    public LoginControl()
    {
      this.InitializeComponent();
      this.envprod.Checked += new RoutedEventHandler(this.radio_Checked);
      this.envtest.Checked += new RoutedEventHandler(this.radio_Checked);
      this.envprod.Unchecked += new RoutedEventHandler(this.radio_Unchecked);
      this.envtest.Unchecked += new RoutedEventHandler(this.radio_Unchecked);
    }

    private void radio_Unchecked(object sender, RoutedEventArgs e)
    {
    }

    private void radio_Checked(object sender, RoutedEventArgs e)
    {
      if (!(sender is RadioButton radioButton))
        return;
      if (radioButton.Name == "envprod")
      {
        this.url = "https://reader-service.example/jxw-sdk-web/saas";
        this.demoLoginUrl = "https://reader-service.example/jxw-sdk-web/saas/auth/authorizeCode.json";
      }
      if (!(radioButton.Name == "envtest"))
        return;
      this.url = "https://test.reader-service.example/jxw-sdk-web/saas";
      this.demoLoginUrl = "https://test.reader-service.example/jxw-sdk-web/saas/auth/authorizeCode.json";
    }

    private void btnLogout_Click(object sender, RoutedEventArgs e)
    {
      EventHandler<DemoLoginEventArgs> onLogoutClick = this.OnLogoutClick;
      if (onLogoutClick != null)
        onLogoutClick((object) null, (DemoLoginEventArgs) null);
      this.loginArea.Visibility = Visibility.Visible;
      this.btnLogout.Visibility = Visibility.Collapsed;
    }

    private void btnLogin_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        SDKContext.Instance.Init(this.url, this.txtClientId.Text, System.Environment.OSVersion.IsLessThan(OsVersion.Win10), "161");
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary["client_id"] = this.txtClientId.Text;
        dictionary["user_id"] = this.txtName.Text;
        AppConstants.ORDER_NO = this.txtOrderId.Text;
        string json1 = HttpHelper.HttpPost(this.demoLoginUrl, dictionary, new int?(300000));
        DemoResultModel demoResultModel = JsonConvert.DeserializeObject<DemoResultModel>(json1);
        if (demoResultModel == null || demoResultModel.State != "500110")
        {
          int num = (int) MessageBox.Show("登录失败.[" + demoResultModel?.State + "]");
        }
        else
        {
          EventHandler<DemoLoginEventArgs> onLoginClick = this.OnLoginClick;
          if (onLoginClick != null)
            onLoginClick((object) this, new DemoLoginEventArgs()
            {
              LoginData = demoResultModel.LoginData
            });
          this.loginArea.Visibility = Visibility.Collapsed;
          this.btnLogout.Visibility = Visibility.Visible;
        }
      }
      catch (Exception ex)
      {
        int num = (int) MessageBox.Show(ex.ToString());
        LogHelper.Instance.Error(ex);
      }
    }

    private string PasswordBase64Encode(string password)
    {
      string str = string.Empty;
      byte[] bytes = Encoding.UTF8.GetBytes(password);
      try
      {
        str = Convert.ToBase64String(bytes);
      }
      catch
      {
        str = password;
      }
      return str;
    }

    private void txtName_TextChanged(object sender, TextChangedEventArgs e)
    {
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
        return;
      this._contentLoaded = true;
      Application.LoadComponent((object) this, new Uri("/tortero;component/lantevan/logincontrol.xaml", UriKind.Relative));
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
      switch (connectionId)
      {
        case 1:
          this.loginArea = (Grid) target;
          break;
        case 2:
          this.txtName = (TextBox) target;
          this.txtName.TextChanged += new TextChangedEventHandler(this.txtName_TextChanged);
          break;
        case 3:
          this.txtClientId = (TextBox) target;
          this.txtClientId.TextChanged += new TextChangedEventHandler(this.txtName_TextChanged);
          break;
        case 4:
          this.envprod = (RadioButton) target;
          break;
        case 5:
          this.envtest = (RadioButton) target;
          break;
        case 6:
          this.btnLogin = (Button) target;
          ((ButtonBase) this.btnLogin).Click += new RoutedEventHandler(this.btnLogin_Click);
          break;
        case 7:
          this.txtOrderId = (TextBox) target;
          this.txtOrderId.TextChanged += new TextChangedEventHandler(this.txtName_TextChanged);
          break;
        case 8:
          this.btnLogout = (Button) target;
          ((ButtonBase) this.btnLogout).Click += new RoutedEventHandler(this.btnLogout_Click);
          break;
        default:
          this._contentLoaded = true;
          break;
      }
    }
  }
}
