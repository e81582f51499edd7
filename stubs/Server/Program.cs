// Stand-in for the shop's web service host: start with `--urls http://127.0.0.1:5080`.
ShopServer.Create(args).Run();
