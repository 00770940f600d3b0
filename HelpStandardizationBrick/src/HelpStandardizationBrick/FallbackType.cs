/*
 * Two fallback kinds, by help id or by help index, numbered 0 and 1.
 */
using HelpStandardizationBrick.BL;

namespace HelpStandardizationBrick
{
    internal enum FallbackType
    {
        HelpId = 0,
        HelpIndex
    }
}
