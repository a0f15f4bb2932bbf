// The component tests wait on Blazor's renderer, which starves when other test classes hold the thread pool at the
// same time; the classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
