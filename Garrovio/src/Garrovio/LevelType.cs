/*
 * The kinds of level. One bit per training module; Training is all of them, so
 * LevelType.Training.Has(type) tells a training level from a 1v1 match.
 */
using System;

namespace Garrovio
{
    [Flags]
    public enum LevelType
    {
        TrainingDribbling = 1 << 0,
        TrainingShooting = 1 << 1,
        TrainingBlocking = 1 << 2,
        TrainingDunking = 1 << 3,
        Training = TrainingDribbling | TrainingShooting | TrainingBlocking | TrainingDunking,
        OneVersusOne = 1 << 4,
    }
}
