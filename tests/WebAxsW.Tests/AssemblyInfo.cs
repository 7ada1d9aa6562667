using Xunit;

// The pages share static state (Application.Current, App.Model, the stand-in's host hooks and UI queue): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
