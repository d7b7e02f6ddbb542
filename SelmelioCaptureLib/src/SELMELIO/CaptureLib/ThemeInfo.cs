using System.Windows;

// 自定义控件的默认样式在本程序集的 Themes/Generic.xaml 中
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
