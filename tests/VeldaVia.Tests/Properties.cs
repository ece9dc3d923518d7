using Xunit;

// WinForms and the shared static state of the code under test want one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
