/*
 * Pairs an expression that selects entities with an expression that gives their label.
 */
using System;
using System.Linq.Expressions;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

namespace Tachyon.Services.Formulas;

public readonly record struct EntityOrderingLabel(Expression<Func<IDynamoEntity, bool>> Selects, Expression<Func<IDynamoEntity, object>> Label);
