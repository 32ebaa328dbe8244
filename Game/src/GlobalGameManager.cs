/*
 * A lazily created, process-wide holder: the first GlobalGameManager constructed becomes the
 * instance, later constructions leave it in place, and Instance builds one on first read.
 */
using System.Collections;

public class GlobalGameManager
{
    public string internalStateAfterTutorial = string.Empty;
    public bool removeAd;
    public ArrayList statesAfterTutorial;

    private static GlobalGameManager _instance;

    public GlobalGameManager()
    {
        if (_instance != null)
        {
            return;
        }

        _instance = this;

        Construct();
    }

    private void Construct()
    {
    }

    public static GlobalGameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                new GlobalGameManager();
            }

            return _instance;
        }
    }
}
