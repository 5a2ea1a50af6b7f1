/*
 * Deletes every file inside each direct subfolder of the persistent data folder. Files at the top
 * level, deeper subfolders and the folders themselves are kept. It registers in the Factory at
 * Start rather than Awake.
 */
using Garrovio;
using Common.Extensions;
using Common.Utils;
using UnityEngine;
using System.IO;
public class DeleteLocalData : MonoBehaviour {
    void Start() => Factory.Register<DeleteLocalData>(this);
    void OnDestroy() => Factory.Clean<DeleteLocalData>();
    public void DeleteLocal() {
        var dirs = Directory.GetDirectories(Application.persistentDataPath);
        Debug.Log(Application.persistentDataPath);
        foreach(string dir in dirs) {
            var files = Directory.GetFiles(dir);
            foreach (string file in files) File.Delete(file);
        }
    }
}
