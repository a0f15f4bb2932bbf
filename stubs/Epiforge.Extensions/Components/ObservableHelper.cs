// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.ComponentModel;
using System.Linq.Expressions;

namespace Epiforge.Extensions.Components;

/// <summary>
/// Builds property change event arguments from a property selector, so the name is checked by the compiler.
/// </summary>
public static class ObservableHelper
{
    /// <summary>
    /// Creates <see cref="PropertyChangedEventArgs"/> for the property that <paramref name="propertySelector"/> reads.
    /// </summary>
    public static PropertyChangedEventArgs CreatePropertyChangedEventArgs<T>(Expression<Func<T, object?>> propertySelector) =>
        new(GetPropertyName(propertySelector));

    /// <summary>
    /// Creates <see cref="PropertyChangingEventArgs"/> for the property that <paramref name="propertySelector"/> reads.
    /// </summary>
    public static PropertyChangingEventArgs CreatePropertyChangingEventArgs<T>(Expression<Func<T, object?>> propertySelector) =>
        new(GetPropertyName(propertySelector));

    static string GetPropertyName(LambdaExpression propertySelector)
    {
        var body = propertySelector.Body;
        // A value-typed property is boxed to object, which wraps the member access in a conversion.
        if (body is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } conversion)
            body = conversion.Operand;
        return body is MemberExpression member
            ? member.Member.Name
            : throw new ArgumentException("The selector must read a property.", nameof(propertySelector));
    }
}
