using Xunit;

// The engine stand-in keeps one world in static state, as the engine does, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
