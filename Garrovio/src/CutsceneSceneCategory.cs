/*
 * The kinds of cut scene (SessionData.CutSceneCategory): INITIAL before a level's match, LEVEL after it.
 */
public static class CutsceneSceneCategory
{
    public const int INITIAL = 0;
    public const int LEVEL = 1;
}
