using System.Runtime.CompilerServices;

// The SDK facade (SDKContext.Transfer.cs) drives the internal download manager.
[assembly: InternalsVisibleTo("lanvoto.sdkContext")]
