using Xunit;

// The container keeps one instance of each model, so tests that listen to their events run one at
// a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
