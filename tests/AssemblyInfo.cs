// The tests share the console and the environment variables of the stand-ins.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
