using Xunit;

// The add-ins keep the Mandant in statics (AppCore), so tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
