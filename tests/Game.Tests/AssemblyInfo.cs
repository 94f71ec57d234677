// The engine stand-in and the framework keep static state (one scene, one Lua state): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
