/*
 * The directions Layout3D lays its children out in.
 */
using System;

[Flags]
public enum ELayout
{
    Horizontal = 1 << 0,
    Vertical = 1 << 1,
}
