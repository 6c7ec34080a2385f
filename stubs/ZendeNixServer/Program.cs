ZendeNixServer.Build(args).Run();
