namespace Tachyon.Services.Dynamo;

/// <summary>
/// Defines a piece of work that people are assigned to and time.
/// </summary>
/// <remarks><see cref="IDynamoWorkItem"/> instances are identified by a unique <see cref="IDynamoEntity.Id"/>; an <see cref="IDynamoAssignment"/> joins one to an <see cref="IDynamoPerson"/>.</remarks>
public partial interface IDynamoWorkItem : global::Tachyon.Services.Dynamo.IDynamoEntity {
}
