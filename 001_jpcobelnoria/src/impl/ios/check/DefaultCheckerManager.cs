/*
 * Keeps the check list of device UUIDs in conf/checklist.csv under the program folder and marks
 * each one OK or NG during a collation. Load and Enable both read the file into a DefaultChecker:
 * the first keeps earlier results and the second clears them. Disable drops the list, and Save
 * writes the marks back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using jp.co.belnoria.ios.check;
using jp.co.belnoria.ios.device;
using Util;

namespace jp.co.belnoria.impl.ios.check
{
  /// <summary>
  /// The check list conf/checklist.csv: one device UUID a line; a collation appends ,OK or ,NG.
  /// </summary>
  public class DefaultCheckerManager : ICheckerManager
  {
    readonly string ListPath = Path.Combine(Application.GetProgramDirectory(), "conf", "checklist.csv");

    public IChecker Current { get; private set; }

    public bool Exists
    {
      get { return File.Exists(ListPath); }
    }

    public void Load()
    {
      Current = Exists ? new DefaultChecker(File.ReadAllLines(ListPath), true) : null;
    }

    public void Enable()
    {
      Current = Exists ? new DefaultChecker(File.ReadAllLines(ListPath), false) : null;
    }

    public void Disable()
    {
      Current = null;
    }

    public void Save()
    {
      if (Current != null)
      {
        // A line without a result is written as the UUID alone, so Load reads the saved file back
        // unchanged.
        File.WriteAllLines(ListPath, ((DefaultChecker)Current).Lines.Select(n => n[1] == "" ? n[0] : n[0] + "," + n[1]));
      }
    }
  }

  public class DefaultChecker : IChecker
  {
    // Each line: the UUID and its result ("", "OK" or "NG").
    internal readonly List<string[]> Lines;

    public DefaultChecker(IEnumerable<string> lines, bool keepResults)
    {
      // Blank lines are dropped and cells trimmed: " u1 , OK" gives ["u1","OK"], or ["u1",""] when
      // results are not kept.
      Lines = lines.Where(n => n.Trim() != "").Select(n => n.Split(',')).Select(n => new[] { n[0].Trim(), keepResults && n.Length > 1 ? n[1].Trim() : "" }).ToList();
    }

    public int Count
    {
      get { return Lines.Count; }
    }

    public int CheckedCount
    {
      get { return Lines.Count(n => n[1] != ""); }
    }

    public int NGCount
    {
      get { return Lines.Count(n => n[1] == "NG"); }
    }

    public void Check(IDeviceInfo dev)
    {
      foreach (var line in Lines.Where(n => n[0] == dev.UUID))
      {
        line[1] = dev.IsMatched ? "OK" : "NG";
      }
    }
  }
}
