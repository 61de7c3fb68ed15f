// Stand-in for the licence server, which can't be had here: it refuses every key. Each request gets
// 200 with {"valid": false}. Start it on a loopback address and point PROPER_LICENSE_URL at it:
//   dotnet run --project stubs/LicenseServer -- http://127.0.0.1:5080/
using System.Net;
using System.Text;

namespace LicenseServer;

public static class Program
{
    public static void Main(string[] args)
    {
        using var listener = new HttpListener();
        listener.Prefixes.Add(args[0]);
        listener.Start();
        Console.WriteLine("Refusing every key at " + args[0]);

        while (true)
        {
            var context = listener.GetContext();
            var body = Encoding.UTF8.GetBytes("{\"valid\": false}");
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }
    }
}
