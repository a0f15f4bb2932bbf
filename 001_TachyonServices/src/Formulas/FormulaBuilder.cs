using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Epiforge.Extensions.Components;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

public class FormulaBuilder : PropertyChangeNotifier, IFormulaBuilder, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    /// This maps each data type that stands for an entity to its built-in type. Other data types
    /// have no entry.
    /// </summary>
    private static readonly IReadOnlyDictionary<DataType, BuiltInType> entityTypesByDataType = new Dictionary<DataType, BuiltInType>
    {
        [DataType.Application] = BuiltInType.Application,
        [DataType.Entity] = BuiltInType.Entity,
        [DataType.Event] = BuiltInType.Event,
        [DataType.Place] = BuiltInType.Place,
        [DataType.Task] = BuiltInType.Task
    };

    private static readonly IReadOnlyList<BuiltInType> entityTypes = entityTypesByDataType.Values.ToList();

    /// <summary>
    /// These are the parameter types that take an entity or a trait.
    /// </summary>
    private static readonly HashSet<FormulaFunctionOverloadParameterType> entityParameterTypes = [
        FormulaFunctionOverloadParameterType.Entity,
        FormulaFunctionOverloadParameterType.NotTisnTrait,
        FormulaFunctionOverloadParameterType.Trait
    ];

    /// <summary>
    /// This is a fixed id used for exemplar nodes, so they do not clash with real ids.
    /// </summary>
    private static readonly Guid exemplarId = new("3df50ac5-2d0e-4280-8cfb-2a69c629637b");

    private static readonly HashSet<FormulaFunctionOverloadParameterType> intrinsicValueParameterTypes = [
        FormulaFunctionOverloadParameterType.IntrinsicValue,
        FormulaFunctionOverloadParameterType.IntrinsicValueOrTrait,
        FormulaFunctionOverloadParameterType.NotTisnTrait,
        FormulaFunctionOverloadParameterType.RelationshipIntrinsicValueOrTrait,
        FormulaFunctionOverloadParameterType.Trait
    ];

    /// <summary>
    /// These are placeholder nodes, one for each literal kind, used to try an overload before the
    /// user picks a value. The entity placeholder has an empty id and the text "Please Select".
    /// </summary>
    private static readonly IReadOnlyList<IFormulaNode> literalExemplars = [
        new LiteralNode(false),
        new EntityNode(Guid.Empty, "Please Select", []),
        new LiteralNode(0L),
        new FormulaFunctionCallNode(FormulaFunction.DecimalLiteral, [new LiteralNode(string.Empty)]),
        new LiteralNode(Guid.Empty),
        new LiteralNode(string.Empty),
        new FormulaFunctionCallNode(FormulaFunction.TimeSpanLiteral, [new LiteralNode(1L)])
    ];

    /// <summary>
    /// These are the parameter types that a formula parameter can fill.
    /// </summary>
    private static readonly HashSet<FormulaFunctionOverloadParameterType> parameterParameterTypes = [
        FormulaFunctionOverloadParameterType.Bool,
        FormulaFunctionOverloadParameterType.Decimal,
        FormulaFunctionOverloadParameterType.Long,
        FormulaFunctionOverloadParameterType.Text,
        FormulaFunctionOverloadParameterType.TimeSpan
    ];

    /// <summary>
    /// These are the parameter types that take a plain literal value.
    /// </summary>
    private static readonly HashSet<FormulaFunctionOverloadParameterType> plainParameterTypes = [
        FormulaFunctionOverloadParameterType.Bool,
        FormulaFunctionOverloadParameterType.Decimal,
        FormulaFunctionOverloadParameterType.Long,
        FormulaFunctionOverloadParameterType.Text,
        FormulaFunctionOverloadParameterType.TimeSpan
    ];

    /// <summary>
    /// Only text parameters are written in quotes.
    /// </summary>
    private static readonly HashSet<FormulaFunctionOverloadParameterType> quotedParameterTypes = [FormulaFunctionOverloadParameterType.Text];

    /// <summary>
    /// These are the data types a trait may have. Application is not one of them, although it is an
    /// entity type.
    /// </summary>
    private static readonly IReadOnlyList<DataType> traitDataTypes = [DataType.Bool, DataType.Decimal, DataType.Entity, DataType.Event, DataType.Long, DataType.Place, DataType.String, DataType.Task, DataType.TimeSpan];

    private static readonly HashSet<FormulaFunctionOverloadParameterType> traitParameterTypes = [
        FormulaFunctionOverloadParameterType.NotTisnTrait,
        FormulaFunctionOverloadParameterType.Trait
    ];

    private FormulaCheck check;

    private readonly IFormulaCheckingContext context;
    private IFormulaNode formula;
    private readonly FormulaChecker formulaChecker;
    private bool isComplete;
    private bool isValid;
    private readonly IReadOnlyDictionary<Guid, DataType> parameters;
    private readonly FormulaBuilderSlot root;
    private readonly Type? rootType;
    private readonly IRuntimeFormulaFunctionCatalog runtimeFormulaFunctionCatalog;

    public FormulaCheck Check
    {
        get => check;
        private set => SetBackedProperty(ref check, value);
    }

    public IFormulaNode Formula
    {
        get => formula;
        private set => SetBackedProperty(ref formula, value);
    }

    public bool IsComplete
    {
        get => isComplete;
        private set => SetBackedProperty(ref isComplete, value);
    }

    public bool IsRequired { get; }

    public bool IsValid
    {
        get => isValid;
        private set => SetBackedProperty(ref isValid, value);
    }

    public IFormulaBuilderSlot Root => root;

    /// <summary>
    /// This checking context accepts only the given trait data type, so a trial check can ask
    /// whether a trait of that type would fit. It passes the exemplar subjects through from the
    /// wrapped context.
    /// </summary>
    private sealed class ExemplarTraitCheckingContext(IFormulaCheckingContext context, DataType traitDataType) : IFormulaCheckingContext
    {
        bool IFormulaCheckingContext.CanCurrentTraitBe(DataType dataType) => dataType == traitDataType;

        IReadOnlyList<BuiltInType> IFormulaCheckingContext.ExemplarTraitSubjects => context.ExemplarTraitSubjects;
    }
}
