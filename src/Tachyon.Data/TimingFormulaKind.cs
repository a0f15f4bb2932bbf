/*
 * Names the two timing formula kinds, the keys of a person's timing formulas in IDataStore.
 */
namespace Tachyon.Data;

public enum TimingFormulaKind
{
    Readout,

    Label
}
