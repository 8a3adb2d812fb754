/*
 * Runs the launcher's startup and self-update on Unity's main thread. Player.Start calls
 * AfterStart once the settings are loaded. AfterStart either finishes a pending update by copying
 * the staged build over the installed one, or clears leftover staging files. It then downloads a
 * version archive and compares it with the saved version. A mismatch shows the update message,
 * whose button downloads and unpacks the new build into temp, saves the pending flag and quits.
 * The next launch copies the build into place, relaunches and quits again.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.Diagnostics;





public class RMLauncher : MonoBehaviour
{
    [Header("Extra")]
    public GameObject Target;
    Player _player;

    public GameObject Button_Games;

    [Header("Launcher")]
    public string Launcher_Path;
    public string Download_Launch_Version;

    public Text Launcher_Version;
    string _latestVersion;



    public string Download_new_Launcher;
    public Slider Patcher;
    public Text Kb;
    public GameObject New_Versione_Mex;

    [Header("Extra Link")]
    public string Web_Site;
    public string News_1;
    public string News_2;
    public string Social_1;
    public string Social_2;
    public string Social_3;

    void Awake()
    {
        Kb.text = "Current Version";
        Screen.SetResolution(1920, 1080, false);
        // Awake runs before any Start, so _player is set before Player.Start calls AfterStart.
        _player = Target.GetComponent<Player>();
    }

    /// <summary>
    /// With the flag set, the installed folder is replaced and CopyDirectory ends by relaunching
    /// and quitting. Otherwise the staging files are dropped. The version check is started in both
    /// cases.
    /// </summary>
    public void AfterStart()
    {
        Launcher_Version.text = _player.Version_Launcher;

        if (_player.New_Launcher == true)
        {
            Directory.Delete(Launcher_Path + "/VelraRix/RMLauncher", true);           
            string _root = Launcher_Path + "/VelraRix/temp/VelraRix-Test";
            string _final = Launcher_Path + "/VelraRix/RMLauncher";
            CopyDirectory(_root, _final);


        }
        else
        {
            // Staging is removed only when no update is pending, because the pending branch still
            // needs it as the copy source.
            if (Directory.Exists(Launcher_Path + "/VelraRix/temp/VelraRix-Test"))
            {
                File.Delete(Launcher_Path + "/VelraRix/temp/Launcher.zip");
                Directory.Delete(Launcher_Path + "/VelraRix/temp/VelraRix-Test", true);
            }

        }


        StartCoroutine(DownloadLauncherVersion());
    }

    /// <summary>
    /// On a failed request nothing is extracted, and neither the update message nor Button_Games is
    /// shown.
    /// </summary>
    IEnumerator DownloadLauncherVersion()
    {
        UnityWebRequest www = new UnityWebRequest(Download_Launch_Version, "GET");
        www.downloadHandler = new DownloadHandlerFile(Launcher_Path + "/VelraRix/RMLauncher/LauncherVersion.zip");
        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.Success)
        {
            // The extracted text file and this zip are deleted afterwards by DeleteCheckVersion,
            // so the next check starts without them.
            ZipFile.ExtractToDirectory(Launcher_Path + "/VelraRix/RMLauncher/LauncherVersion.zip", Launcher_Path + "/VelraRix/RMLauncher");
            string _path = Launcher_Path + "/VelraRix/RMLauncher/VelraRix-main/LauncherVersion.txt";
            ReadTextFile(_path);
        }
        www.Dispose();
    }

    /// <summary>
    /// The reader is handed to the local CheckVersion, which reads every line and closes the reader
    /// before comparing.
    /// </summary>
    void ReadTextFile(string _path)
    {
        StreamReader _srLine = new StreamReader(_path);
        CheckVersion();

        void CheckVersion()
        {
            // Only the last line survives. For example, a file holding "1.0" then "1.1" sets
            // _latestVersion to "1.1". An empty file leaves the previous value unchanged.
            while (!_srLine.EndOfStream)
            {
                _latestVersion = _srLine.ReadLine();
            }
            _srLine.Close();

            // Any difference shows the update message, whether the saved version is older or
            // newer; only an exact match reveals Button_Games.
            if (_player.Version_Launcher != _latestVersion)
            {
                New_Versione_Mex.SetActive(true);
            }
            else
            {
                _player.Version_Launcher = _latestVersion;
                Launcher_Version.text = _player.Version_Launcher;
                Button_Games.SetActive(true);
            }

            // The deletion runs 0.1 s later in a coroutine, after the reader above has been
            // closed.
            StartCoroutine(DeleteCheckVersion());

        }
    }

    IEnumerator DeleteCheckVersion()
    {
        yield return new WaitForSeconds(0.1f);
        File.Delete(Launcher_Path + "/VelraRix/RMLauncher/VelraRix-main/LauncherVersion.txt");
        File.Delete(Launcher_Path + "/VelraRix/RMLauncher/LauncherVersion.zip");
    }

    public void DownloadNewVersion()
    {
        StartCoroutine(DownloadNewLauncherVersion());
    }

    /// <summary>
    /// The outer zip unpacks into temp/VelraRix-Test, and the two zips inside it are then unpacked
    /// in place.
    /// </summary>
    IEnumerator DownloadNewLauncherVersion()
    {

        // File.Exists returns false for a directory, so this call runs every time; CreateDirectory
        // does nothing when the folder already exists.
        if(!File.Exists(Launcher_Path + "/VelraRix/temp"))
        {
            Directory.CreateDirectory(Launcher_Path + "/VelraRix/temp");
        }
        
        UnityWebRequest www = new UnityWebRequest(Download_new_Launcher, "GET");
        www.downloadHandler = new DownloadHandlerFile(Launcher_Path + "/VelraRix/temp/Launcher.zip");
        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.Success)
        {
            ZipFile.ExtractToDirectory(Launcher_Path + "/VelraRix/temp/Launcher.zip", Launcher_Path + "/VelraRix/temp");
            ZipFile.ExtractToDirectory(Launcher_Path + "/VelraRix/temp/VelraRix-Test/UnityDll.zip", Launcher_Path + "/VelraRix/temp/VelraRix-Test");

            ZipFile.ExtractToDirectory(Launcher_Path + "/VelraRix/temp/VelraRix-Test/RMLauncher_Data/sharedassets0.assets.resS.zip", Launcher_Path + "/VelraRix/temp/VelraRix-Test/RMLauncher_Data");

            
            _player.New_Launcher = true;
            // _latestVersion comes from the earlier check, so that version is saved as installed
            // before the flag takes effect on the next start.
            _player.Version_Launcher = _latestVersion;

            ProcessStartInfo _startInfo = new ProcessStartInfo(Launcher_Path + "/VelraRix/temp/VelraRix-Test/Launcher.bat");
            _startInfo.Verb = "runas";

            Process.Start(_startInfo);
            // The flag is saved after the batch file starts and before quitting, so the next
            // launch takes the copy branch of AfterStart.
            _player.SavePlayer();
            yield return new WaitForSeconds(0.1f);
            Application.Quit();
        }
        www.Dispose();
    }

    


    /// <summary>
    /// The slider maximum is the number of files in the source tree. Robocopy copies the tree, with
    /// /E for subfolders, and /R:0 /W:0 stop it from retrying locked files.
    /// </summary>
    void CopyDirectory(string sourceDir, string destinationDir)
    {
        // Get all files in the source directory
        string[] files = Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories);
        Patcher.maxValue = files.Length;

        // Use Robocopy to copy the directory with progress reporting
        int fileCount = 0;
        ProcessStartInfo processStartInfo = new ProcessStartInfo();
        processStartInfo.FileName = "robocopy";
        processStartInfo.Arguments = "\"" + sourceDir + "\" \"" + destinationDir + "\" /E /COPYALL /R:0 /W:0";
        processStartInfo.UseShellExecute = false;
        processStartInfo.RedirectStandardOutput = true;
        processStartInfo.RedirectStandardError = true;
        processStartInfo.CreateNoWindow = true;

        Process process = Process.Start(processStartInfo);
        process.OutputDataReceived += (sender, e) =>
        {
            if (!string.IsNullOrEmpty(e.Data) && e.Data.Contains("Copied"))
            {
                fileCount++;
                Patcher.value = fileCount;
                Kb.text = "Patch Extraction : " + Patcher.value.ToString();
            }
        };

        // Reading both streams to the end blocks the main thread until robocopy exits.
        string output = process.StandardOutput.ReadToEnd();
        string error = process.StandardError.ReadToEnd();
        process.WaitForExit();

        // Robocopy exit codes below 8 mean success
        if (process.ExitCode < 8)
        {
            OnCopyComplete();
        }
    }

    /// <summary>
    /// The flag is cleared and saved before quitting, so the relaunched copy takes the normal
    /// branch of AfterStart.
    /// </summary>
    void OnCopyComplete()
    {
        Kb.text = "Current Version";
        ProcessStartInfo startInfo = new ProcessStartInfo
        {
            FileName = Launcher_Path + "/VelraRix/RMLauncher/RMLauncher.exe",
            Verb = "runas",
            UseShellExecute = true,
        };
        Process.Start(startInfo);
        _player.New_Launcher = false;
        _player.SavePlayer();
        Application.Quit();
    }

    public void WebSite()
    {
        Application.OpenURL(Web_Site);
    }
    public void News1()
    {
        Application.OpenURL(News_1);
    }
    public void News2()
    {
        Application.OpenURL(News_2);
    }

    /// <summary>
    /// Social_1 to Social_3 back these three buttons in that order.
    /// </summary>
    public void Facebook()
    {
        Application.OpenURL(Social_1);
    }
    public void Discord()
    {
        Application.OpenURL(Social_2);
    }
    public void Youtube()
    {
        Application.OpenURL(Social_3);
    }



}
