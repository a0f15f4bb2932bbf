/*
 * A list value entity that records the trait it belongs to, taking both the trait and its id from
 * the init args.
 */
namespace Tachyon.Services.Dynamo;

public readonly record struct DynamoListValueInitArgs
{
    public Guid Id { get; init; }

    public IDynamoTrait Trait { get; init; }
}

public class DynamoListValue(DynamoListValueInitArgs args) : DynamoEntity(args), IDynamoListValue
{
    readonly IDynamoTrait trait = args.Trait;

    public IDynamoTrait Trait => trait;
}
