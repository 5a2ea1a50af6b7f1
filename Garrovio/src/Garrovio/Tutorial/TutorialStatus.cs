/*
 * The saved states of a tutorial (TutorialBase.UpdateTutorialStatus): 0 runs it again, 1 marks it done.
 */
namespace Garrovio.Tutorial
{
    public static class TutorialStatus
    {
        public const int Inactive = 0;
        public const int Complete = 1;
    }
}
