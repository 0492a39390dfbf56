// Lets the tests set what only a test may set here (Guide.IsTrialMode, StorageDevice.RootPath).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SpaceMiner.Tests")]
