using Xunit;

// The Unity stand-in and the game keep static state (frame loop, services), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
