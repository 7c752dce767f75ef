/*
 * Picks a checker manager factory by module name through Modules.Create; the parameterless form
 * asks for the one named Default.
 */
using jp.co.belnoria.ws;

namespace jp.co.belnoria.ios.check
{
  public abstract class CheckerManagerFactory
  {
    public static CheckerManagerFactory newFactory()
    {
      return newFactory("Default");
    }

    public static CheckerManagerFactory newFactory(string name)
    {
      return Modules.Create<CheckerManagerFactory>(name);
    }

    public abstract ICheckerManager newChecker();
  }
}
