// The component tests wait on Blazor's renderer, which starves when other test classes hold the thread pool at the
// same time; the classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestTimeouts
{
    // On a loaded machine a render can take longer than bUnit's one second.
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Initialize() => Bunit.BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(10);
}
