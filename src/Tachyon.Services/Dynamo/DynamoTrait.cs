/*
 * A trait entity whose data type and subject come from the init args and are fixed from then on.
 * The subject is either a Type or another trait.
 */
namespace Tachyon.Services.Dynamo;

using Tachyon.Data;
using OneOf;

public readonly record struct DynamoTraitInitArgs
{
    public Guid Id { get; init; }

    public OneOf<Type, IDynamoTrait> Subject { get; init; }

    public DataType DataType { get; init; }
}

public class DynamoTrait(DynamoTraitInitArgs args) : DynamoEntity(args), IDynamoTrait
{
    /// <summary>
    /// When the subject is another trait, the overlay's Remove also removes this trait along with
    /// that one.
    /// </summary>
    readonly OneOf<Type, IDynamoTrait> subject = args.Subject;
    readonly DataType dataType = args.DataType;

    public DataType DataType => dataType;

    public OneOf<Type, IDynamoTrait> Subject => subject;
}
