/*
 * Sections of the level map, one bit each (section s is 1 << s); LevelMapCulling ORs an object's groups.
 */
using System;

namespace Garrovio
{
    [Flags]
    public enum CullGroup : byte
    {
    }
}
