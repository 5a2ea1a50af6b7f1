/*
 * Plain holder for one level's numeric ID, its name and its environment string.
 */
using UnityEngine;
public class GameLevelData {
    public  int      levelID;
    public  string   levelName;
    public  string   levelEnvironment;
}
