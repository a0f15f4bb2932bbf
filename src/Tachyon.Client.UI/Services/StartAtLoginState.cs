/*
 * Whether the app starts at login, including pending-approval and policy-set states.
 */
namespace Tachyon.Client.Services;

public enum StartAtLoginState
{
    Disabled,
    Enabled,
    AwaitingApproval,
    DisabledInSystemSettings,
    DisabledByPolicy,
    EnabledByPolicy
}
