/*
 * A workspace service that reports failures through Faulted and is ended by TerminateAsync or
 * disposal.
 */
using Autofac;
using Microsoft.Extensions.Logging;
using Microsoft.VisualStudio.Threading;
using Tachyon.Data;

namespace Tachyon.Services;

public interface IListValueTraitConventions : IDisposable
{
    event EventHandler<ListValueTraitConventionsFaultedEventArgs> Faulted;

    ValueTask TerminateAsync();
}
