// Stand-in for a ClickHouse server: command line host for ClickHouseStubServer (--port N, --schema FILE).
using ClickHouse.Stub;

int port = 8123;
string schema = null;
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--port") port = int.Parse(args[++i]);
    else if (args[i] == "--schema") schema = args[++i];
}
using var server = new ClickHouseStubServer(port, schema);
Console.WriteLine($"ClickHouse stand-in listening on http://127.0.0.1:{server.Port}/");
var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
stop.Wait();
