// Engine state is global: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
