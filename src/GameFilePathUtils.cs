/*
 * Returns a writable data directory, or null on any platform other than the editor or a macOS
 * player. In the editor it is Assets/Resources; in a macOS player it is two levels above the data
 * folder. subDir is appended as is, so it needs a leading slash, e.g. "/levels". autoCreate makes
 * the directory when it is missing.
 */
using UnityEngine;

using pumpkin.swf;
using System.IO;

public class GameFilePathUtils {

    public GameFilePathUtils() {
    }

    public static string getLocalDevRuntimeEditableDataPath(string subDir = "", bool autoCreate = false) {
        string dataPath = null;
        if(Application.isEditor) {
            dataPath = Application.dataPath + "/Resources" + subDir;
            if(autoCreate && !Directory.Exists(dataPath)) {
                Directory.CreateDirectory(dataPath);
            }
        } else if(Application.platform ==  RuntimePlatform.OSXPlayer) {
            dataPath = Application.dataPath + "/../.." + subDir;
            if(autoCreate && !Directory.Exists(dataPath)) {
                Directory.CreateDirectory(dataPath);
            }
        }
        return dataPath;
    }

}
