// The service's state is static: its tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
