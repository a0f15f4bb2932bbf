/*
 * Wraps another IEpiforgeApi and passes support requests through to it unchanged. Usage pings are
 * only logged as JSON and reported as Accepted, without reaching the inner API.
 */
using Microsoft.Extensions.Logging;
using Tachyon.Services.Epiforge;

namespace Tachyon.Client.Services;

/// <inheritdoc/>
sealed class UnsentUsagePings(IEpiforgeApi epiforgeApi, ILogger<UnsentUsagePings> logger) : IEpiforgeApi
{
    public Task<EpiforgeApiResult> PostSupportRequestAsync(SupportRequest request, CancellationToken cancellationToken = default) => epiforgeApi.PostSupportRequestAsync(request, cancellationToken);

    public Task<EpiforgeApiResult> PostUsagePingAsync(UsagePing ping, CancellationToken cancellationToken = default)
    {
        // A null ping throws before anything is logged.
        ArgumentNullException.ThrowIfNull(ping);
        logger.LogInformation("Not sending this usage ping from a build that never sends them: {Ping}", ping.ToJson());
        return Task.FromResult(EpiforgeApiResult.Accepted);
    }
}
