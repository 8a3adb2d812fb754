/*
 * Keeps the launcher's two saved settings, the installed version text and a pending-update flag.
 * On Start it loads them, or writes a first save when no file exists, and only then calls the
 * launcher's AfterStart.
 */
using UnityEngine;
using System.IO;

[System.Serializable]

public class PlayerData
{
    public string Version_Launcher;
    public bool New_Launcher;

    public PlayerData(Player player)
    {
        Version_Launcher = player.Version_Launcher;
        New_Launcher = player.New_Launcher;
    }
}
public class Player : MonoBehaviour
{
    RMLauncher _launcher;
    public GameObject Target;

    public string Version_Launcher;
    public bool New_Launcher;
    void Start()
    {
        _launcher = Target.GetComponent<RMLauncher>();

        // When no save file exists yet, the folder is created first, and the current Inspector
        // values become the first save.
        if (!File.Exists(_launcher.Launcher_Path + "/VelraRix/rzz/player.rzz"))
        {
            Directory.CreateDirectory(_launcher.Launcher_Path + "/VelraRix/rzz");
            SavePlayer();
        }
        else
        {
            LoadPlayer();
        }

         _launcher.AfterStart();



    }

    public void SavePlayer()
    {
        SaveSystem.SavePlayer(this);
     
    }
    public void LoadPlayer()
    {
        PlayerData data = SaveSystem.LoadPlayer();
        // A missing or unreadable save leaves the Inspector values in place.
        if (data == null)
        {
            return;
        }
        Version_Launcher = data.Version_Launcher;
        New_Launcher = data.New_Launcher;

    }



}
