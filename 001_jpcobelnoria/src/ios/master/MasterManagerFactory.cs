/*
 * Picks a master manager factory by module name through Modules.Create; without a name it asks for
 * the one named Default.
 */
using jp.co.belnoria.ws;

namespace jp.co.belnoria.ios.master
{
  public abstract class MasterManagerFactory
  {
    public static MasterManagerFactory newFactory()
    {
      return newFactory("Default");
    }

    public static MasterManagerFactory newFactory(string name)
    {
      return Modules.Create<MasterManagerFactory>(name);
    }

    public abstract IMasterManager newManager();
  }
}
