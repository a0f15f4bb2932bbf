// Stands in for the vendor's support and usage server that EpiforgeApi posts to; see StandIn.cs.
// Usage: dotnet run --project stubs/SupportServer -- --urls http://127.0.0.1:5080
SupportServer.StandIn.Build(args).Run();
