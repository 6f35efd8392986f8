// Stand-in for the app shell's local service, the map store and the management server.
Tormeria.Maps.Stubs.StubHost.Build(args).Run();
