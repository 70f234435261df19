using Xunit;

// The tests share the provider's connection pool; they run one at a time so that no test picks up
// a pooled session while another test's transaction still holds it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
