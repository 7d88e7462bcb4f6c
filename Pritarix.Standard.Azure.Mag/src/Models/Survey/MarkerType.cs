/*
 * Marks where a station lies on its line: start, intermediate or end.
 */
using System;

namespace Pritarix.Standard.Azure.Mag.Models.Survey
{
    [Serializable]
    public enum MarkerType
    {
        START = 0,
        INTERMEDIATE = 1,
        END = 2
    }
}
