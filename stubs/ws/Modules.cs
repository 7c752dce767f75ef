// Replacement for the web framework's module lookup: finds a module by its ModuleAttribute name and
// by the type asked for, over the loaded assemblies.
using System;
using System.Linq;

namespace jp.co.belnoria.ws
{
  public static class Modules
  {
    // A null name takes the first module of that type.
    public static T Create<T>(string name) where T : class
    {
      foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(n => !n.IsDynamic))
      {
        foreach (var type in assembly.GetExportedTypes())
        {
          if (type.IsAbstract || !typeof(T).IsAssignableFrom(type)) continue;
          var module = (ModuleAttribute)Attribute.GetCustomAttribute(type, typeof(ModuleAttribute));
          if (module != null && (name == null || module.Name == name))
          {
            return (T)Activator.CreateInstance(type);
          }
        }
      }
      return null;
    }
  }
}
