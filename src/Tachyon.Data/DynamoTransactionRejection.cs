/*
 * Names rejection codes with None as zero; UnsupportedChangeSetType is set to 2, so AlreadyExists
 * is 3 and each later member counts up by one.
 */
namespace Tachyon.Data;

public enum DynamoTransactionRejection
{
    None,
    UnsupportedChangeSetType = 2,
    AlreadyExists,
    DuplicateEntity,
    AssignmentNotFound,
    ListValueNotFound,
    PersonNotFound,
    TimeSliceNotFound,
    TraitNotFound,
    WorkItemNotFound,
    TraitValueInvalid,
    ConcurrencyViolation,
    TimeSliceOwnershipViolation,
    TraitSubjectInvalid,
    TimingSubjectInvalid,
    AwayInvalid,
    TimeSliceRangeInvalid,
}
