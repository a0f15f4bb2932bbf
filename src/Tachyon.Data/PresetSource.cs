/*
 * Names three sources a preset can come from.
 */
namespace Tachyon.Data;

public enum PresetSource
{
    GeneralTimeTracking,
    BuiltIn,
    Author
}
