/*
 * Why a new folio is made: creating, importing or saving a copy.
 */
namespace Tachyon.Client.Components.Dialogs;

public enum NewFolioPurpose
{
    Creating,
    Importing,
    SavingCopy
}
