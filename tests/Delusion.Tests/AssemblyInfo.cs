// One stand-in world per test: the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
