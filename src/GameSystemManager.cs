/// <summary>
/// Frees what the disposed managers left behind before the game loads again.
/// </summary>
public class GameSystemManager
{
    private static GameSystemManager instance;
    public static GameSystemManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameSystemManager();
            }
            return instance;
        }
    }

    public void GC()
    {
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
    }
}
