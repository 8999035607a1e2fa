using Xunit;

// Several tests set the program's shared container and data folder, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
