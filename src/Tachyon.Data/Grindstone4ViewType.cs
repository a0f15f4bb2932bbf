/*
 * Names six Grindstone4 view types, numbered implicitly from zero in declaration order.
 */
namespace Tachyon.Data;

public enum Grindstone4ViewType
{
    Attribute,
    EnumerationValue,
    Interest,
    Item,
    Period,
    Person
}
