// Stands in for CodeBeam's MudExtensions, which no registry here serves: only what the project calls.
namespace MudExtensions;

/// <summary>Which way a <see cref="MudStepperExtended"/> is asked to move.</summary>
public enum StepChangeDirection
{
    None,
    Forward,
    Backward
}
