using System.Runtime.CompilerServices;

// SDK外观(SDKContext.Transfer.cs)调用内部的下载管理
[assembly: InternalsVisibleTo("lanvoto.sdkContext")]
