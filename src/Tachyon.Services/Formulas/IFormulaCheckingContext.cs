using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Defines a static context in which formulas can be checked.
/// </summary>
public interface IFormulaCheckingContext
{
    /// <summary>
    ///   Gets the data type of the parameter with the specified ID in the context.
    /// </summary>
    DataType? GetParameterDataType(Guid parameterId);

    /// <summary>
    ///   Gets the data type of the trait with the specified ID in the context.
    /// </summary>
    DataType? GetTraitDataType(Guid traitId);

    /// <summary>
    ///   Gets the subject of the trait with the specified ID in the context, when the context knows it.
    /// </summary>
    ITraitSubject? GetTraitSubject(Guid traitId) => null;
}
