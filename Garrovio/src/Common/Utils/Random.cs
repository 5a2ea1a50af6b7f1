// The studio framework's Random, written from its callers: GameKernelRoot creates one and registers
// it in the Factory, ShootingLogic gets it back. No member of it is called; random numbers come from
// UnityEngine.Random.
namespace Common.Utils
{
    public class Random
    {
    }
}
