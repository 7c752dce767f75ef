/*
 * Registered as the Default module, so CheckerManagerFactory.newFactory() yields it; each
 * newChecker gives a fresh DefaultCheckerManager.
 */
using jp.co.belnoria.impl.ios.check;
using jp.co.belnoria.ws;
namespace jp.co.belnoria.ios.check
{
  [Module(Name="Default")]
  public class DefaultCheckerManagerFactory : CheckerManagerFactory
  {
    public override ICheckerManager newChecker()
    {
      return new DefaultCheckerManager();
    }
  }
}
