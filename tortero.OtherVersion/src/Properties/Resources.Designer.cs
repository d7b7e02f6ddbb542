using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace IxneRix.Properties
{
  [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  [DebuggerNonUserCode]
  internal class Resources
  {
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal Resources()
    {
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static ResourceManager ResourceManager
    {
      get
      {
        if (IxneRix.Properties.Resources.resourceMan == null)
          IxneRix.Properties.Resources.resourceMan = new ResourceManager("IxneRix.Properties.Resources", typeof (IxneRix.Properties.Resources).Assembly);
        return IxneRix.Properties.Resources.resourceMan;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static CultureInfo Culture
    {
      get => IxneRix.Properties.Resources.resourceCulture;
      set => IxneRix.Properties.Resources.resourceCulture = value;
    }
  }
}
