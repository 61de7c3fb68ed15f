/*
 * Tests activation against a license server and checks that a failure never stores the key. One
 * test starts the LicenseServer program on a free local port. The other points at a port where
 * nothing listens.
 */
using System.Net;
using System.Net.Sockets;
using Proper.SharedParameters.Models;
using Proper.SharedParameters.ViewModels;

namespace Proper.SharedParameters.Tests;

/// <summary>Both tests set PROPER_LICENSE_URL, so they share a class and never run at once.</summary>
public class ActivationTests
{
    /// <summary>
    /// Port 0 lets the system pick a free port. The listener is stopped at once so that the port is
    /// open for the server to take, or left unused.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Types a key and clicks Activate, as the window does, then waits for the answer.</summary>
    private static async Task<ActivationViewModel> Activate(string url)
    {
        Environment.SetEnvironmentVariable("PROPER_LICENSE_URL", url);
        var vm = new ActivationViewModel { LicenseKey = " abcd-1234-efgh " };
        vm.ActivateCommand.Execute(null);
        // Polls every 50 ms and gives up after 15 000 ms even if still busy, so a hung request
        // fails the IsBusy or message checks instead of hanging the test.
        for (var waited = 0; vm.IsBusy && waited < 15_000; waited += 50)
            await Task.Delay(50);
        return vm;
    }

    [Fact]
    public async Task RefusedKey_IsNotStored()
    {
        var url = $"http://127.0.0.1:{FreePort()}/";
        new Thread(() => LicenseServer.Program.Main([url])) { IsBackground = true }.Start();
        // Waits until the stand-in listens.
        for (var tries = 0; ; tries++)
        {
            // A successful connection ends the wait. After 100 tries, about 5 s, the
            // SocketException is no longer caught and fails the test.
            try { using var probe = new TcpClient("127.0.0.1", new Uri(url).Port); break; }
            catch (SocketException) when (tries < 100) { await Task.Delay(50); }
        }

        var vm = await Activate(url);

        Assert.StartsWith("That key couldn't be verified.", vm.StatusMessage);
        Assert.False(vm.IsBusy);
        Assert.True(vm.CanActivate);
        Assert.Null(LicenseService.StoredKey());
    }

    [Fact]
    public async Task UnreachableServer_IsSaid()
    {
        var vm = await Activate($"http://127.0.0.1:{FreePort()}/");

        Assert.StartsWith("Couldn't reach the license server.", vm.StatusMessage);
        Assert.False(vm.IsBusy);
        Assert.Null(LicenseService.StoredKey());
    }
}
