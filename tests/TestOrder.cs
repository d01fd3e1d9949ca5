using Xunit;

// The Android stand-in keeps one app data folder per process (it sets the process's home and
// documents folders), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
