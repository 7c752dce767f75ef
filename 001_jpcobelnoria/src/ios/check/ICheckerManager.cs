/*
 * Holds the current check list and moves it to and from storage.
 */
namespace jp.co.belnoria.ios.check
{
  public interface ICheckerManager
  {
    void Enable();
    void Disable();
    void Load();
    void Save();
    bool Exists { get; }
    IChecker Current { get; }
  }
}
