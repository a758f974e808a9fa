// Stand-in for the host application's Eto platform, a renderer: it draws nothing. Every Eto
// handler is a proxy that keeps each value set on it and gives it back, reports controls enabled
// and visible, makes a plain widget (a window's screen) where one is asked for and none was set,
// and returns at once from Show and ShowModal.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Rhino.UI
{
  public class HostPlatform : Eto.Platform
  {
    public override string ID => "HostStandIn";

    public HostPlatform()
    {
      var create = typeof(DispatchProxy).GetMethod("Create");
      foreach (var type in typeof(Eto.Platform).Assembly.GetTypes().Where(t => t.IsInterface && typeof(Eto.Widget.IHandler).IsAssignableFrom(t)))
        Add(type, () => create.MakeGenericMethod(type, typeof(Handler)).Invoke(null, null));
    }

    public class Handler : DispatchProxy
    {
      readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

      protected override object Invoke(MethodInfo method, object[] args)
      {
        string name = method.Name.Substring(method.Name.IndexOf('_') + 1);
        if (method.Name.StartsWith("set_"))
          m_values[name] = args[0];
        else if (m_values.TryGetValue(name, out object value))
          return value;
        else if (method.ReturnType == typeof(bool) && (name == "Enabled" || name == "Visible"))
          return true;
        else if (typeof(Eto.Widget).IsAssignableFrom(method.ReturnType) && method.ReturnType.GetConstructor(Type.EmptyTypes) != null)
          return m_values[name] = Activator.CreateInstance(method.ReturnType);
        return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
      }
    }
  }
}
