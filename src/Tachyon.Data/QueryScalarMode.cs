/*
 * Names eleven query scalar modes, with population and sample variants of standard deviation and
 * variance.
 */
namespace Tachyon.Data;

public enum QueryScalarMode
{
    First,
    Min,
    Max,
    Count,
    Sum,
    Average,
    StandardDeviationPopulation,
    StandardDeviationSample,
    VariancePopulation,
    VarianceSample,
    Values
}
