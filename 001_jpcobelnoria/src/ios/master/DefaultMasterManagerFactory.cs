/*
 * Registered as the Default module, so MasterManagerFactory.newFactory() yields it; each
 * newManager gives a fresh DefaultMasterManager.
 */
using jp.co.belnoria.impl.ios.master;
using jp.co.belnoria.ws;
namespace jp.co.belnoria.ios.master
{
  [Module(Name="Default")]
  public class DefaultMasterManagerFactory : MasterManagerFactory
  {
    public override IMasterManager newManager()
    {
      return new DefaultMasterManager();
    }
  }
}
