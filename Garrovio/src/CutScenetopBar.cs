/*
 * A cut-scene segment's top bar: NO_TOP_BAR is the segment type that shows none.
 */
public static class CutScenetopBar
{
    public const SegmentLinesData.TopBarType NO_TOP_BAR = SegmentLinesData.TopBarType.None;
}
