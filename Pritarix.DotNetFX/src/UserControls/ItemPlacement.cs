/*
 * Five placement modes for an item: default, same row, same cell, next row and manual.
 */
namespace Pritarix.DotNetFX.UserControls
{
    public enum ItemPlacement
    {
        Default,
        SameRow,
        SameCell,
        NextRow,
        Manual
    }
}
