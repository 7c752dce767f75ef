// Replacement for the web framework's module attribute: names a class that the server finds by name.
using System;

namespace jp.co.belnoria.ws
{
  [AttributeUsage(AttributeTargets.Class)]
  public class ModuleAttribute : Attribute
  {
    public string Name { get; set; }

    // Kept, not enforced: sign-in services are not rebuilt.
    public bool requireAuth { get; set; } = true;
  }
}
