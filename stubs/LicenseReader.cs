// Licence stand-in for the licence reader: there is no licence, so it always refuses. No key, no
// licence file format.
using System;

namespace jp.co.belnoria.impl.ios.license
{
  public class LicenseReader
  {
    public void Initialize()
    {
    }

    public bool CheckExpire()
    {
      return false;
    }

    public bool IsRegistered(string key)
    {
      return false;
    }

    public bool CheckNumberOfDevices2()
    {
      return false;
    }

    public void Consume(Tuple<string, string, DateTime> device)
    {
    }
  }
}
