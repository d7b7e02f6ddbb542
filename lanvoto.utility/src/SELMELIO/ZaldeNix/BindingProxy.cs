/*
 * Keeps one object of any type in the Data dependency property of a Freezable subclass. Reads and
 * writes go through the dependency property system, so WPF bindings can set and read Data.
 */
using System.Windows;

namespace SELMELIO.ZaldeNix
{
    /// <summary>
    /// 用于绑定数据的代理类
    /// </summary>
    public class BindingProxy : Freezable
    {
        //用于保存数据的静态依赖属性
        public static readonly DependencyProperty DataProperty =
           DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }
        /// <summary>
        /// 用于绑定的数据
        /// </summary>
        public object Data
        {
            // GetValue returns the bound or locally set value, and null when nothing has been set.
            get { return (object)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
