using System;
using System.Collections.Generic;
using Epiforge.Extensions.Components;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

public sealed class FormulaPatternAnswer : PropertyChangeNotifier, IFormulaPatternAnswer
{
    /// <summary>
    /// This maps the data types that hold a plain value to the CLR type of that value. Entity-like
    /// types are listed separately below.
    /// </summary>
    private static readonly IReadOnlyDictionary<DataType, Type> valueTypes = new Dictionary<DataType, Type>
    {
        [DataType.Bool] = typeof(bool),
        [DataType.Decimal] = typeof(decimal),
        [DataType.String] = typeof(string),
        [DataType.Long] = typeof(long),
        [DataType.TimeSpan] = typeof(TimeSpan)
    };

    /// <summary>
    /// This is the same mapping as FormulaBuilder uses, from entity data types to built-in types.
    /// </summary>
    private static readonly IReadOnlyDictionary<DataType, BuiltInType> entityTypes = new Dictionary<DataType, BuiltInType>
    {
        [DataType.Application] = BuiltInType.Application,
        [DataType.Entity] = BuiltInType.Entity,
        [DataType.Event] = BuiltInType.Event,
        [DataType.Place] = BuiltInType.Place,
        [DataType.Task] = BuiltInType.Task
    };

    private readonly FormulaPatternApplication application;
    private bool isAnswered;
    private bool isParameterCreated;
    private bool isRelevant;
    private Guid? listTraitId;
    private FormulaPatternOption? option;
    private Guid? parameterId;
    private string? parameterName;
    private Guid? traitId;
    private string? traitName;
    private IFormulaNode? value;

    public IFormulaPatternApplication Application => application;

    public bool IsAnswered
    {
        get => isAnswered;
        private set => SetBackedProperty(ref isAnswered, value);
    }

    public bool IsParameterCreated
    {
        get => isParameterCreated;
        private set => SetBackedProperty(ref isParameterCreated, value);
    }

    public bool IsRelevant
    {
        get => isRelevant;
        internal set => SetBackedProperty(ref isRelevant, value);
    }

    public FormulaPatternOption? Option
    {
        get => option;
        private set => SetBackedProperty(ref option, value);
    }

    public Guid? ParameterId
    {
        get => parameterId;
        private set => SetBackedProperty(ref parameterId, value);
    }

    public string? ParameterName
    {
        get => parameterName;
        private set => SetBackedProperty(ref parameterName, value);
    }

    public Guid? TraitId
    {
        get => traitId;
        private set => SetBackedProperty(ref traitId, value);
    }

    public string? TraitName
    {
        get => traitName;
        private set => SetBackedProperty(ref traitName, value);
    }

    public Guid? ListTraitId
    {
        get => listTraitId;
        internal set => SetBackedProperty(ref listTraitId, value);
    }

    public IFormulaNode? Value
    {
        get => value;
        // The parameter is named value, so this.value is needed to reach the field.
        private set => SetBackedProperty(ref this.value, value);
    }
}
