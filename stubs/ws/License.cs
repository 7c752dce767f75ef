// Licence stand-in for the web framework's licence checker: it always refuses. No key, no licence file.
namespace jp.co.belnoria.ws.license
{
  public class LicenseCheckerFactory
  {
    public static LicenseCheckerFactory newFactory(string name)
    {
      return new LicenseCheckerFactory();
    }

    public LicenseChecker CreateChecker(string name)
    {
      return new LicenseChecker();
    }
  }

  public class LicenseChecker
  {
    public void Initialize()
    {
    }

    public bool CheckOption(string name)
    {
      return false;
    }
  }
}
