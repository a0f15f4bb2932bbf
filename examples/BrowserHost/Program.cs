using Tachyon.BrowserHost;

// dotnet run --project examples/BrowserHost -- --data <folder> [--support http://127.0.0.1:5080/api/v1/] [--urls http://127.0.0.1:5090]
await BrowserHostApp.Build(args).RunAsync();
