// Stand-in for the TouchKit gesture asset: the swipe direction, one flag bit a direction. The game
// boxes it and unboxes it as int, so the underlying type stays int.
using System;

[Flags]
public enum TKSwipeDirection
{
    Left = 1 << 0,
    Right = 1 << 1,
    Up = 1 << 2,
    Down = 1 << 3
}
