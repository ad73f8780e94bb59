/*
 * Editor-mode browser for flat narrative text files. The location is a root directory plus a list
 * of path segments, both kept in PlayerPrefs so the panel reopens where it was. loadFileList turns
 * the combined path into pooled FileButtons, and fileButtonWasPressed changes the segments and
 * reloads. A path ending in .txt lists that file's start sections, and pressing one opens it in
 * nodeDisplay; the panel also switches editor mode and copies roster stats to and from text files.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class EditorToolsMainPanel : MonoBehaviour 
{
    public EditorToolNodeDisplay nodeDisplay;

    public GameObject fileListParent;
    public FileButton firstFileButton;
    public Text breadcrumbs;
    
    /// <summary>
    /// Null means the top level, where only the Resources and Cache entries are listed.
    /// </summary>
    string rootDirectory;
    /// <summary>
    /// Segments below rootDirectory. The last one may be a .txt file, in which case its start
    /// sections are listed.
    /// </summary>
    List<string> directoryList = new List<string>();

    TypedObjectPool<FileButton> fileButtonPool;

    // HACK: If this back string ever matches a real directory name in the wild, we'll be in trouble
    string hackBackString = "<-- BACK";
    /// <summary>
    /// Like the back label, these are matched against button IDs, so a folder with the same name
    /// would act as the fixed entry.
    /// </summary>
    string hackResourcesString = "Resources";
    string hackCacheString = "Cache";

    /// <summary>
    /// Turns on editor mode, pauses time events, restores the saved location and lists it. It also
    /// registers for the refresh-from-away notification, which panelWillMoveOut removes.
    /// </summary>
    public void panelWillMoveIn()
    {
        PlayerPrefs.SetString("esports-editor-mode", "YES");
        fileListParent.SetActive(true);
        NotificationServer.instance.addObserver(this.gameObject, "ApplicationDidRefreshFromAwayNotification", refreshFromAway);
        GameTimeManager.instance.pauseTimeEvents = true;

        if (PlayerPrefs.HasKey("editModeCachedRootDirectory"))
        {
            rootDirectory = PlayerPrefs.GetString("editModeCachedRootDirectory");
        }

        if (PlayerPrefs.HasKey("editModeCachedDirectoryList"))
        {           
            // The list was saved comma-joined, so a segment that contains a comma comes back split
            // in two.
            var data = PlayerPrefs.GetString("editModeCachedDirectoryList", string.Empty).Split(',');
            directoryList.Clear();
            directoryList.AddRange(data);
        }

        loadFileList(); 
    }

    public void panelWillMoveOut()
    {
        NotificationServer.instance.removeObserver(this.gameObject, "ApplicationDidRefreshFromAwayNotification");
    }

    void refreshFromAway()
    {
        reloadFlatFiles();
    }

    /// <summary>
    /// Leaves editor mode: clears the flag, resumes time events, unloads the save and starts normal
    /// play.
    /// </summary>
    public void gameModeButtonWasPressed()
    {
        PlayerPrefs.DeleteKey("esports-editor-mode");
        GameTimeManager.instance.pauseTimeEvents = false;
        GameSaveController.instance.unloadGame();
        PlaytimeController.instance.playtimeShouldBegin();
    }

    public void clearCacheButtonWasPressed()
    {
        ConfigurationController.sandblastCachedNarrative();
        NarrativeController.instance.parseNarratives();
    }

    public void clearRosterButtonWasPressed()
    {
        // RosterDidChangeNotification is posted after the roster is cleared so observers see the
        // empty roster.
        TeamController.instance.clearRoster();

        NotificationServer.instance.postNotification("RosterDidChangeNotification");
    }

    void loadTopLevel()
    {
    }

    /// <summary>
    /// For root "/r" and segments ["a", "b.txt"] this gives "/r/a/b.txt"; with no segments it is
    /// just the root.
    /// </summary>
    string currentPath()
    {
        if (rootDirectory == null)
        {
            return null;
        }

        string combinedPath = rootDirectory; 
        
        if (directoryList.Count > 0)
        {
            combinedPath = System.IO.Path.Combine(combinedPath, System.IO.Path.Combine(directoryList.ToArray()));
        }

        return combinedPath;
    }

    /// <summary>
    /// The location is saved only while inside a subfolder. At a root with no segments both keys
    /// are removed, so the next panelWillMoveIn starts at the top level.
    /// </summary>
    void saveCurrentPath()
    {
        if (directoryList.Count > 0)
        {
            PlayerPrefs.SetString("editModeCachedRootDirectory", rootDirectory);

            PlayerPrefs.SetString("editModeCachedDirectoryList", string.Join(",", directoryList.ToArray()));
        }
        else 
        {
            PlayerPrefs.DeleteKey("editModeCachedDirectoryList");
            PlayerPrefs.DeleteKey("editModeCachedRootDirectory");
        }
    }

    /// <summary>
    /// Hides the node view, resets the pool and rebuilds the list. The back entry comes first
    /// whenever a root is set.
    /// </summary>
    void loadFileList()
    {
        nodeDisplay.gameObject.SetActive(false);

        // populate the file buttons
        if (fileButtonPool == null)
        {
            // Created on first use, with firstFileButton as the template.
            fileButtonPool = new TypedObjectPool<FileButton>(firstFileButton, 15);
        }

        fileButtonPool.reset();

        string path = currentPath();

        if (path == null)
        {
            breadcrumbs.text = string.Empty;

            addFileButton(hackResourcesString, true);
            addFileButton(hackCacheString, true);
        }
        else 
        {
            breadcrumbs.text = path;

            addFileButton(hackBackString, false);

            // are we viewing the text?
            if (path.EndsWithFast(".txt"))
            {
                string fileName = System.IO.Path.GetFileNameWithoutExtension(path);

                string rawFile = SystemHelper.stringWithContentsOfFile(path);

                // The parse result is the key used to list start sections, and
                // fileButtonWasPressed later passes the same result as the file ID.
                string content = NarrativeController.instance.parseFlatNarrativeFile(rawFile, fileName);

                List<NarrativeSection> startNodes = NarrativeController.instance.startNodes(content);

                for (int i = 0; i < startNodes.Count; i++)
                {
                    addFileButton(startNodes[i].sectionID, false);
                }
            }
            // we are looking at a directory
            else 
            {
                // Subfolders are listed before files, and only .txt files are shown.
                string[] directories = System.IO.Directory.GetDirectories(path);

                for (int i = 0; i < directories.Length; i++)
                {
                    addFileButton(System.IO.Path.GetFileName(directories[i]), true);
                }

                string[] files = System.IO.Directory.GetFiles(path);

                for (int i = 0; i < files.Length; i++)
                {
                    if (!files[i].EndsWithFast(".txt"))
                    {
                        continue;
                    }

                    addFileButton(System.IO.Path.GetFileName(files[i]), false);
                }
            }
        }
    }

    void addFileButton(string label, bool dir)
    {
        FileButton theButton = fileButtonPool.nextItem();
        // Moving each button to the end keeps the buttons in the order they were added.
        theButton.transform.SetAsLastSibling();
        theButton.setLabel(label, dir);
    }

    /// <summary>
    /// Button IDs are the labels shown on the buttons. The three fixed labels are checked before
    /// ordinary names.
    /// </summary>
    public void fileButtonWasPressed(string buttonID)
    {
        // we are pressing the back button
        if (buttonID == hackBackString)
        {
            // Back removes one segment; from a root with no segments it returns to the top level.
            if (directoryList.Count > 0)
            {
                directoryList.PopLast();
            }
            else 
            {
                rootDirectory = null;
            }

            saveCurrentPath();
            loadFileList();
        }
        else if (buttonID == hackResourcesString)
        {
            // Gives <dataPath>/Resources/Narrative.
            rootDirectory = System.IO.Path.Combine(Application.dataPath, "Resources", "Narrative");

            saveCurrentPath();
            loadFileList();
        }
        else if (buttonID == hackCacheString)
        {
            // Uses the saved cache folder, and asks for a folder only when none is saved.
            if (PlayerPrefs.HasKey("editModeCacheDirectory"))
            {
                rootDirectory = PlayerPrefs.GetString("editModeCacheDirectory");

                saveCurrentPath();
                loadFileList();
            }
            else 
            {
                setLocalFlatCacheDirectoryButtonWasPressed();   
            }
        }
        else 
        {
            // When a .txt file is open, the pressed ID is a section ID: the file is parsed again
            // for its ID and that section is shown.
            if (directoryList.Count > 0 && directoryList[directoryList.Count - 1].EndsWithFast(".txt"))
            {
                string path = currentPath();

                string fileName = System.IO.Path.GetFileNameWithoutExtension(path);

                string rawFile = SystemHelper.stringWithContentsOfFile(path);

                string fileID = NarrativeController.instance.parseFlatNarrativeFile(rawFile, fileName);

                loadNode(buttonID, fileID);
            }
            // otherwise load the path
            else 
            {
                // Otherwise the name is a folder or a .txt file, and it becomes a new segment.
                directoryList.Add(buttonID);
                saveCurrentPath();
                MDebug.LogGreen("LIST YO: " + SystemHelper.listToString(directoryList));
                loadFileList();
            }
        }
    }

    public void setLocalFlatCacheDirectoryButtonWasPressed()
    {
        // Opens the StandaloneFileBrowser folder picker with single selection; cancelling or an
        // empty result leaves everything unchanged.
        var paths = SFB.StandaloneFileBrowser.OpenFolderPanel("Open Folder", string.Empty, false);
        if (paths == null || paths.Length == 0 || string.IsNullOrEmpty(paths[0]))
        {
            return;
        }

        string fixedPath = paths[0].Replace("file://", string.Empty);

        PlayerPrefs.SetString("editModeCacheDirectory", fixedPath);
        rootDirectory = PlayerPrefs.GetString("editModeCacheDirectory");
        directoryList.Clear();
        saveCurrentPath();
        loadFileList(); 
    }

    /// <summary>
    /// Runs on return to the app. It reloads each .txt file directly inside the cache folder but
    /// not in subfolders, since GetFiles is not recursive.
    /// </summary>
    void reloadFlatFiles()
    {
        string path = PlayerPrefs.GetString("editModeCacheDirectory", string.Empty);

        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        string[] files = System.IO.Directory.GetFiles(path);

        for (int i = 0; i < files.Length; i++)
        {
            if (!files[i].EndsWithFast(".txt"))
            {
                continue;
            }

            MDebug.LogGreen("files: " + files[i]);

            NarrativeController.instance.reloadFlatNarrative(files[i]);
        }
    }

    void unloadNode()
    {
        nodeDisplay.gameObject.SetActive(false);
    }

    void loadNode(string nodeID, string fileID)
    {
        nodeDisplay.gameObject.SetActive(true);
        NarrativeSection theNode = NarrativeController.instance.sectionWithIDs(nodeID, fileID);
        nodeDisplay.setNode(theNode);
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape)) //this fires when the device back button (android) or escape key (pc) is pressed 
        {
            var thisPanel = GetComponent<PanelMover>();
            if (MenuController.instance.topPanel() == thisPanel)
            {
                // do nothing, there aren't any other UI out there
                return;
            }

            MenuController.popUI(null);
        }
    }

    public void loadGameSave()
    {
		MenuController.showUI("LoadPanelForEditor", null);
    }

    /// <summary>
    /// Writes one Athlete_&lt;index&gt;.txt per roster athlete into the cache folder. It first
    /// deletes files whose path contains "Athlete_", so files left from a larger roster don't
    /// remain. Nothing happens when no cache folder is saved.
    /// </summary>
    public void downloadAthleteStats()
    {
        string path = PlayerPrefs.GetString("editModeCacheDirectory", string.Empty);

        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        // remove any potentially old files
        var existingFiles = Directory.GetFiles(path);
        for (int i = 0; i < existingFiles.Length; i++)
        {
            if (existingFiles[i].Contains("Athlete_"))
            {
                File.Delete(existingFiles[i]);
            }
        }

        List<Athlete> roster = TeamController.instance.currentRoster();
        for (int i = 0; i < roster.Count; i++)
        {
            string fileName = "Athlete_" + i + ".txt";

            string fullPath = Path.Combine(path, fileName);

            string data = roster[i].statMapToString() + System.Environment.NewLine;

            SystemHelper.writeStringToFile(fullPath, data, false);
        }
    }

    /// <summary>
    /// The reverse of downloadAthleteStats: file Athlete_i.txt is loaded into roster index i, so
    /// the roster order must match the order used when the files were written. Athletes without a
    /// file keep their current stats.
    /// </summary>
    public void uploadAthleteStats()
    {
        List<Athlete> roster = TeamController.instance.currentRoster();

        string path = PlayerPrefs.GetString("editModeCacheDirectory", string.Empty);

        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        for (int i = 0; i < roster.Count; i++)
        {
            string fileName = "Athlete_" + i.ToString() + ".txt";

            string fullPath = Path.Combine(path, fileName);

            if (File.Exists(fullPath))
            {
                string data = SystemHelper.stringWithContentsOfFile(fullPath);
                roster[i].stringToStatMap(data);
            }
        }
    }
}
