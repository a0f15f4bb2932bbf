/*
 * Round-trips one value of each polymorphic union family through MessagePack, using the keyed
 * resolver's options, and through System.Text.Json. Each value is declared as its interface rather
 * than its concrete type, so the concrete type has to be recovered from the serialized form. A
 * second test reads a preset whose tile type name is misspelt and checks the fault's JSON path,
 * its problem text and its first suggestion. It also checks that the plain reader throws on the
 * same preset.
 */
using System.Text;
using System.Text.Json;
using MessagePack;
using Tachyon.Data;

namespace Tachyon.Tests.Data;

public class SerializationTests
{
    /// <summary>
    /// Four fixed, distinct Guids that differ only in their first field, so serialized output is
    /// the same on every run, unlike with Guid.NewGuid.
    /// </summary>
    static readonly Guid[] ids = [.. Enumerable.Range(1, 4).Select(i => new Guid(i, 0, 0, new byte[8]))];
    /// <summary>
    /// A non-zero offset: a format that dropped or normalized the offset would change the
    /// re-serialized output checked below.
    /// </summary>
    static readonly DateTimeOffset at = new(2025, 3, 4, 9, 30, 0, TimeSpan.FromHours(1));

    /// <summary>
    /// One value of each union family; Double and Decimal, DateTime and DateTimeRange differ only by
    /// their concrete type.
    /// </summary>
    public static TheoryData<Type, object> UnionValues => new()
    {
        { typeof(ITraitValue), new DoubleTraitValue(1.5) },
        { typeof(ITraitValue), new DecimalTraitValue(1.5m) },
        { typeof(ITraitValue), new DateTimeTraitValue(at) },
        { typeof(ITraitValue), new DateTimeRangeTraitValue(at, at) },
        { typeof(ITraitValueChange), new DoubleTraitValueChange(null, 2.5) },
        { typeof(ITraitValueChange), new DecimalTraitValueChange(null, 2.5m) },
        { typeof(ITraitValueChange), new DateTimeTraitValueChange(at, null) },
        { typeof(ITraitValueChange), new DateTimeRangeTraitValueChange(at, at, null, null) },
        { typeof(IFormulaNode), new FormulaFunctionCallNode(FormulaFunction.Add, [new FormulaGuidNode(BuiltInType.Person, ids[0]), new FormulaTimeSpanNode(TimeSpan.FromHours(1))]) },
        { typeof(IEntityScope), new TraitEntityScope(ids[0]) },
        { typeof(IValueScope), new EntityValueScope(BuiltInType.WorkItem, ids[0]) },
        { typeof(ITraitSubject), new TraitTraitSubject(ids[0]) },
        { typeof(IDashboardTile), new DashboardChartTile(ids[0], ids[1], new ChartDefinition { CategoryColumnId = ids[2] }) },
        { typeof(IDynamoChangeSet), new ChangeTiming(ids[0], ids[1], ids[2], ids[3], BuiltInType.Assignment) },
    };

    [Theory]
    [MemberData(nameof(UnionValues))]
    public void UnionValueComesBackEqualAsItsOwnType(Type family, object value)
    {
        // Passing the family type as the declared type means the concrete type is never named to
        // the serializer.
        var bytes = MessagePackSerializer.Serialize(family, value, KeyedObjectResolver.Options);
        var fromBytes = MessagePackSerializer.Deserialize(family, bytes, KeyedObjectResolver.Options);
        Assert.IsType(value.GetType(), fromBytes);
        // Comparing re-serialized bytes rather than the objects checks every serialized member
        // without relying on how each type defines equality.
        Assert.Equal(bytes, MessagePackSerializer.Serialize(family, fromBytes, KeyedObjectResolver.Options));

        // Same check through System.Text.Json with default options, comparing the JSON strings.
        var json = JsonSerializer.Serialize(value, family);
        var fromJson = JsonSerializer.Deserialize(json, family);
        Assert.IsType(value.GetType(), fromJson);
        Assert.Equal(json, JsonSerializer.Serialize(fromJson, family));
    }

    [Fact]
    public async Task PresetEnumNameWithTypoFaultsWithNearestNames()
    {
        // With $$, single braces stay literal JSON and only {{...}} interpolates; "Chrat" is not a
        // valid tile type name.
        var preset = $$"""{ "Name": "Mine", "DashboardTiles": [ { "Type": "Chrat", "Id": "{{ids[0]}}", "ViewId": "{{ids[1]}}" } ] }""";

        // TryReadAsync reports the problem as a fault in the returned tuple instead of throwing;
        // the document half is discarded here.
        var (_, fault) = await PresetSerializer.TryReadAsync(new MemoryStream(Encoding.UTF8.GetBytes(preset)));

        Assert.NotNull(fault);
        // The location is a JSON path down to the offending property, with the array index.
        Assert.Equal("$.DashboardTiles[0].Type", fault.Location);
        Assert.Contains("\"Chrat\"", fault.Problem);
        // The first suggestion is expected to be the closest valid name.
        Assert.Equal("Chart", fault.ValidInstead[0]);
        // Read plainly, the same preset throws rather than giving an empty document.
        await Assert.ThrowsAsync<InvalidDataException>(() => PresetSerializer.ReadAsync(new MemoryStream(Encoding.UTF8.GetBytes(preset))));
    }
}
