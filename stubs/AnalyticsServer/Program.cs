// Stand-in for the BelriNor analytics server, which cannot be had here: start it with
// `dotnet run --project stubs/AnalyticsServer -- --urls http://127.0.0.1:5080`.
BelriNor.Stubs.StandInServer.Build(args).Run();
