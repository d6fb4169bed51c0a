// Stand-in for Microsoft SQL Server (see SqlServer.cs): SqlServer <port> <schema.sql>
var sunucu = SqlServerStub.SqlServer.Start(int.Parse(args[0]), args[1]);
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{sunucu.Port}");
Thread.Sleep(Timeout.Infinite);
