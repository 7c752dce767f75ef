using System;
using System.Collections.Generic;

namespace jp.co.belnoria.ios.diff
{
  /// <summary>
  /// Two condition tuples are the same when their element names (Item1) are equal.
  /// </summary>
  public class MasterComparer : IEqualityComparer<Tuple<string, string, string, string>>
  {
    public bool Equals(Tuple<string, string, string, string> x, Tuple<string, string, string, string> y)
    {
      return x.Item1 == y.Item1;
    }

    public int GetHashCode(Tuple<string, string, string, string> obj)
    {
      return obj.Item1.GetHashCode();
    }
  }
}
