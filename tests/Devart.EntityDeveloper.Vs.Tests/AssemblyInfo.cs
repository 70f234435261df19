/* The package keeps the designer's services in static state (one IDE per process), so the tests
   run one at a time. */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
